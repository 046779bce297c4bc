// Stand-in for the Crosstales store asset's string extension methods (only CTToTitleCase is called).
using System.Globalization;

namespace Crosstales.ExtensionMethods
{
    public static class CTStringExtensions
    {
        /// <summary>"MALE" -> "Male", "first contact" -> "First Contact". Null stays null.</summary>
        public static string CTToTitleCase(this string str)
        {
            if (str == null) return null;
            return CultureInfo.InvariantCulture.TextInfo.ToTitleCase(str.ToLowerInvariant());
        }
    }
}

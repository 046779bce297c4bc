// Stand-in for the BestHTTP store asset's string extension methods (only ToInt32 is called).
using System.Globalization;

namespace BestHTTP.Extensions
{
    public static class StringExtensions
    {
        /// <summary>The string as an int (surrounding blanks allowed), or defaultValue when it is not one.</summary>
        public static int ToInt32(this string str, int defaultValue = 0)
        {
            if (str == null) return defaultValue;
            int value;
            return int.TryParse(str.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out value) ? value : defaultValue;
        }
    }
}

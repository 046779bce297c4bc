/// <summary>
/// Text helpers the views share; each also works as an extension method.
/// </summary>
public static class X_General
{
    /// <summary>
    /// The number with its sign: 2 gives "+2", -1 gives "-1" and 0 gives "+0".
    /// </summary>
    public static string ToSignedString(this int value)
    {
        return value >= 0 ? "+" + value : value.ToString();
    }

    /// <summary>
    /// The text with its first letter in upper case: "dex" gives "Dex".
    /// </summary>
    public static string ToUpperFirst(this string text)
    {
        if (string.IsNullOrEmpty(text))
            return text;
        return char.ToUpperInvariant(text[0]) + text.Substring(1);
    }
}

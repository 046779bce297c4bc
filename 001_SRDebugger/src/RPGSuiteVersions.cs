/// <summary>
/// Holds a bundle version and a build label as static read-only strings.
/// </summary>
public static class RPGSuiteVersions {
    public static readonly string bundle = "3.75";
    public static readonly string buildDate = "2021-12-14 (22)";
}

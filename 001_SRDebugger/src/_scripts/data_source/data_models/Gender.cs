namespace _scripts.data_source.data_models
{
    /// <summary>
    /// A character's sex as the sheet offers it; the engine stores its name in title case.
    /// </summary>
    public enum Gender
    {
        MALE,
        FEMALE
    }
}

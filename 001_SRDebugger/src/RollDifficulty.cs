/// <summary>
/// Difficulty values step by two, Simple 2 to Formidable 14; the default is Off.
/// </summary>
public enum RollDifficulty : int {
    Error = -1,
    Off = 0,
    Simple = 2,
    Easy = 4,
    Routine = 6,
    Average = 8,
    Difficult = 10,
    VeryDifficult = 12,
    Formidable = 14,
}

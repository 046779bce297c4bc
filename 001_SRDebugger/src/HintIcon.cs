/// <summary>
/// Hint icon colours backed by int; the zero default maps to Error.
/// </summary>
public enum HintIcon : int {
    Error = 0,
    Green = 1,
    Yellow = 2,
    Red = 3,
}

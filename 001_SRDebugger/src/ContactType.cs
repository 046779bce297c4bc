/// <summary>
/// Contact relationship kinds backed by int; the zero default maps to Error.
/// </summary>
public enum ContactType : int {
    Error = 0,
    Contact = 1,
    Ally = 2,
    Enemy = 3,
    Rival = 4,
}

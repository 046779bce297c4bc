/// <summary>
/// Attribute identifiers backed by int; zero-initialized fields read as Non.
/// </summary>
public enum Attr : int {
    Non = 0,
    Str = 1,
    Dex = 2,
    End = 3,
    Int = 4,
    Edu = 5,
    Soc = 6,
    Ter = 7,
    Cha = 8,
    Cst = 9,
    Chr = 10,
    Psi = 11,
}

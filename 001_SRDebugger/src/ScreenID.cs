/// <summary>
/// Screen identifiers backed by int; the zero default is Error, and None is 1.
/// </summary>
public enum ScreenID : int {
    Error = 0,
    None = 1,
    Login = 2,
    LoginLoading = 3,
    CharacterSelection = 4,
    Sheet = 5,
    AvatarEditor = 6,
}

/// <summary>
/// Audio clip identifiers backed by int; the zero default is Error.
/// </summary>
public enum ClipID : int {
    Error = 0,
    UiTap = 1,
    GameMusic = 2,
}

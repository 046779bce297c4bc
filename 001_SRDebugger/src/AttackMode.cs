/// <summary>
/// Attack modes backed by int; the zero default value is ERROR.
/// </summary>
public enum AttackMode : int {
    ERROR = 0,
    SINGLE = 1,
    BURST = 2,
    AUTO = 3,
    RELOAD = 4,
}

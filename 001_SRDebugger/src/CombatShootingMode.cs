/// <summary>
/// Shooting modes backed by int; the default value 0 maps to Error.
/// </summary>
public enum CombatShootingMode : int {
    Error = 0,
    Single = 1,
    Burst = 2,
    Auto = 3,
}

/// <summary>
/// Minor combat action kinds backed by int; the zero default means Error.
/// </summary>
public enum CombatMinorAction : int {
    Error = 0,
    Draw = 1,
    Reload = 2,
    Aim = 3,
    Move = 4,
    Misc = 5,
    StandCrouchLieProne = 6,
}

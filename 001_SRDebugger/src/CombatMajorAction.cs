/// <summary>
/// Major combat action kinds backed by int; the zero default is ERROR.
/// </summary>
public enum CombatMajorAction : int {
    ERROR = 0,
    ATTACK = 1,
    EQUIPMENT = 2,
    SKILL = 3,
    MISC = 4,
}

/// <summary>
/// UI colour identifiers from 0 to 15; NOT_SET is zero, so unassigned fields read as unset.
/// </summary>
public enum UIColor : int {
    NOT_SET = 0,
    CLEAR = 1,
    NAVY = 2,
    BLUE_DARK = 3,
    BLUE_LIGHT = 4,
    YELLOW = 5,
    RED = 6,
    BLUE_MUTED = 7,
    BLUE_ALT = 8,
    RED_DARK = 9,
    WHITE = 10,
    BLACK = 11,
    GREEN = 12,
    GREEN_DARK = 13,
    VIOLET = 14,
    LIGHT_GREY = 15,
}

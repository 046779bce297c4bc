/// <summary>
/// Attack types backed by int; a zero default value means WEAPON.
/// </summary>
public enum AttackType : int {
    WEAPON = 0,
    NO_EQUIPMENT = 1,
    UNARMED = 2,
    NATURAL = 3,
}

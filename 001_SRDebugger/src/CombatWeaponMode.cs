/// <summary>
/// Weapon modes backed by int; default(CombatWeaponMode) is Error, value 0.
/// </summary>
public enum CombatWeaponMode : int {
    Error = 0,
    Weapon = 1,
    Unarmed = 2,
    Natural = 3,
}

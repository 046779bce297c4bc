/// <summary>
/// Combat damage modes backed by int; unset fields default to Error.
/// </summary>
public enum CombatDamageMode : int {
    Error = 0,
    ArmorPierce = 1,
    Laser = 2,
    Stun = 3,
    Psionic = 4,
    Standard = 5,
    Radiation = 6,
    Energy = 7,
}

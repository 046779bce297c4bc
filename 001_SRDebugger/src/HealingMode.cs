/// <summary>
/// Healing modes backed by int; an unset value reads as Error.
/// </summary>
public enum HealingMode : int {
    Error = 0,
    FirstAid = 1,
    Surgery = 2,
    MedicalCare = 3,
    Natural = 4,
    Brain = 5,
}

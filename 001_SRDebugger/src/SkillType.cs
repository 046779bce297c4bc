/// <summary>
/// Skill kinds backed by int; the zero default is SKILL.
/// </summary>
public enum SkillType : int {
    SKILL = 0,
    TALENT = 1,
    POWER = 2,
}

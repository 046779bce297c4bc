/// <summary>
/// Skill change results backed by int; zero is ERROR and SUCCESS is 5.
/// </summary>
public enum SkillChangeStatus : int {
    ERROR = 0,
    WRONG_VALUE = 1,
    PARENT_SKILL_LIMIT = 2,
    PARENT_SKILL_REQUIRED = 3,
    UNCHANGABLE = 4,
    SUCCESS = 5,
}

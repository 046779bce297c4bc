/// <summary>
/// Tab identifiers backed by int, NONE at 0, with LOG_ENTRY, LOG_EDIT and LOG_NEW last at 11 to 13.
/// </summary>
public enum Tabs : int {
    NONE = 0,
    CHARACTER = 1,
    WORLD = 2,
    LOG = 3,
    NOTES = 4,
    SKILLS = 5,
    WEAPONS = 6,
    EQUIPMENT = 7,
    CONTACTS = 8,
    CAREER = 9,
    COMBAT = 10,
    LOG_ENTRY = 11,
    LOG_EDIT = 12,
    LOG_NEW = 13,
}

/// <summary>
/// Sort modes: nonzero odd values ascend and even values descend, for first through fifth; 0 is
/// ERROR.
/// </summary>
public enum TableSortingMode : int {
    ERROR = 0,
    ASC_FIRST = 1,
    DESC_FIRST = 2,
    ASC_SECOND = 3,
    DESC_SECOND = 4,
    ASC_THIRD = 5,
    DESC_THIRD = 6,
    ASC_FOURTH = 7,
    DESC_FOURTH = 8,
    ASC_FIFTH = 9,
    DESC_FIFTH = 10,
}

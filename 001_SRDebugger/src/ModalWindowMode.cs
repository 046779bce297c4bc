/// <summary>
/// Modal window modes backed by int; the default value 0 is ERROR.
/// </summary>
public enum ModalWindowMode : int {
    ERROR = 0,
    NEXT = 1,
    ON_TOP = 2,
    CLOSE_PREVIOUS = 3,
}

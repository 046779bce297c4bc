/// <summary>
/// Empty message that App sends through the hub when Escape is pressed.
/// </summary>
public class MsgSystemBackButtonWasPressed
{
}


/// <summary>
/// Tab content whose only role is to map itself to the NOTES tab.
/// </summary>
public class NotesTabContentVC : TabContentVC
{
	public override Tabs tab { get { return Tabs.NOTES; } }
}

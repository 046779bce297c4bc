
/// <summary>
/// Tab content whose only role is to map itself to the LOG tab.
/// </summary>
public class LogTabContentVC : TabContentVC
{
	public override Tabs tab { get { return Tabs.LOG; } }
}

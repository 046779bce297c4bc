using com.torbelio.DCS.UI;

/// <summary>
/// Colored toggle for one fire mode of the attack selection panel.
/// </summary>
public class AttackModeToggle : ColoredToggleVC
{
	public AttackMode Mode;
}

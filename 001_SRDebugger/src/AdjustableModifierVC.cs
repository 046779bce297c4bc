/*
 * A value input with plus and minus selectables; SetDisabled passes the same flag to all three, so
 * they are enabled or disabled together.
 */
using UnityEngine;
using com.torbelio.DCS.UI;

/// <summary>
/// Adjustable modifier v c.
/// </summary>
public class AdjustableModifierVC : MonoBehaviour
{
	public ColoredValueInputVC Value;
	
	[SerializeField]
	private ColoredSelectableVC _plus;
	
	[SerializeField]
	private ColoredSelectableVC _minus;
	
	public void SetDisabled(bool disabled)
	{
		Value.SetDisabled(disabled);
		_plus.SetDisabled(disabled);
		_minus.SetDisabled(disabled);
	}
}

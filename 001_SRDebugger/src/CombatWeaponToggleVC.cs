/*
 * Holds a weapon mode for a toggle and exposes the ColoredToggleVC on the same object.
 */
using com.torbelio.DCS.UI;
using UnityEngine;
using UnityEngine.UI;

public class CombatWeaponToggleVC : MonoBehaviour
{
	public CombatWeaponMode Mode;

	public ColoredToggleVC ColoredToggle => GetComponent<ColoredToggleVC>();
}

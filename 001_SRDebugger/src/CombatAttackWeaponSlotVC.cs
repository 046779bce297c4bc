/*
 * Shows one equipped item in a weapon slot. Setup stores the item, displays its name and enables
 * the toggle, while null shows "None" and disables the toggle.
 */
using UnityEngine;
using UnityEngine.UI;
using com.torbelio.DCS.UI;

public class CombatAttackWeaponSlotVC : MonoBehaviour
{
	#region public API

	public EquipmentDM Weapon { get; private set;}

	#endregion

	#region serializable fields

	[SerializeField] private Text _name;
	public ColoredToggleVC ColoredToggle;

	#endregion

	#region public API

	public void Setup ( EquipmentDM weapon )
	{
		Weapon = weapon;
		if ( weapon != null )
		{
			_name.text = weapon.Name;
			ColoredToggle.SetDisabled ( false );
		}
		else
		{
			_name.text = "None";
			ColoredToggle.SetDisabled ( true );
		}
	}

	#endregion
}

/*
 * Shows the character's homeworld name and the first equipped weapon and first armor entry,
 * falling back to "None" when any of them is missing. The finances button opens the finances
 * modal.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class CharacterTabContentVC : TabContentVC
{
	public override Tabs tab
	{
		get{ return Tabs.CHARACTER; }
	}

	// -. ACTIONS

	public void OnFinancesBtn()
	{
		NavManager.ShowModalWindow(ModalID.FINANCES);
	}

	public override void UpdateView()
	{
		base.UpdateView();

		var homeworld = DataModel.Character.HomeWorld;
		var homeworldName = homeworld != null ? homeworld.Name : "None";
		_homeworldInfo.text = "Homeworld: " + homeworldName;

		var weapons = EquipmentFilter.FindWeapons(DataModel.Character.InventoryEquipped());
		var weaponName = weapons.Count > 0 ? weapons[0].Name : "None";
		_equipmentInfo.text = "Weapon: " + weaponName;

		var armors = DataModel.Character.rawCharacter.getArmor();
		var armorName = armors.Count > 0 ? armors[0].Name : "None";
		// The equipment text is set once for the weapon line, and the armor line is then appended
		// after a newline.
		_equipmentInfo.text += "\nArmor: " + armorName;
	}

	public void OnSetHomeworldBtn()
	{
	}

	// -. PRIVATE

	[SerializeField]
	private Text _homeworldInfo;

	[SerializeField]
	private Text _equipmentInfo;

}

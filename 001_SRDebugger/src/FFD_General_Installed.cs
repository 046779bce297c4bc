/*
 * Shows the options installed on the main screen's upgradable item and lets one be removed.
 * LoadList refreshes the rows from the item's Options and labels the action button. Uninstall
 * takes the selected option off the item, adds it to the owner's equipment, and has the main
 * screen reload every list.
 */
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.UI;
using UnityEngine.Events;


using com.torbelio.Traveller;


using com.torbelio.Traveller.DataModel.Equipment;
using com.torbelio.Traveller.DataModel;
using com.torbelio.Traveller.utility;

using _scripts.data_source.data_models;

public class FFD_General_Installed : MonoBehaviour
{
	
	public FFD_ListControl listlink;
	public FFD_TabControl tablink;
	public Text softHard_ButtonText_link;
	
	public FFD_Generic_MainScreen mainScreen;
	
	public List<IEquipmentOption> hardwareList;
	

	public void ListClicked(int _index)
	{
		Debug.Log("List: " + listlink.index);
		Debug.Log("List Clicked: " + _index);
	}

	public void LoadList(int _i)
	{
		LoadHardware(mainScreen.owner);
		softHard_ButtonText_link.text = "UNINSTALL";
	}
	
	/// <summary>
	/// hardwareList is a copy of the item's option list, so list row i is option i.
	/// </summary>
	public void LoadHardware(CharacterDM _owner)
	{
		listlink.ClearData();
		
		IUpgradable upgrade = mainScreen.item.GetUpgradable();
		hardwareList = upgrade.Options;
		
		for(int i=0; i<hardwareList.Count; i++)
		{
			IEquipmentOption att = hardwareList[i];
			
			FFD_ListControl.ListFormat format = new FFD_ListControl.ListFormat();
			format.items = new string[]{att.Name};
			

			listlink.LoadData(format);
			
		}
		
		
	}
	
	public void Uninstall()
	{
		
		int index = listlink.index;
		
		// -1 means no row is selected, so there is nothing to remove.
		if( index == -1)
			return;
		
		IUpgradable _upgrade = mainScreen.item.GetUpgradable();
		
		// The row index maps directly into hardwareList because LoadHardware fills both in the
		// same order.
		IEquipmentOption _option = hardwareList[index];
		
		Debug.Log("Removing Hardware!");
		Debug.Log(_option.InstanceID);
		
		_upgrade.RemoveOption(_option);
		mainScreen.owner.RawCharacter.addEquipment(_option, false);
		
		
		mainScreen.UpdateGUI();
	}
}

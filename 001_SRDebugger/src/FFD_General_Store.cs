/*
 * Runs the buy, sell and install screen for options of the main screen's upgradable item. Tab 0
 * lists store options available to the item, and tab 1 lists matching options from the owner's
 * equipment. Both tabs filter by the search box and show each name with a price computed against
 * the item. upgradeStoreList and upgradeCharacterList mirror the rows of their tabs, so the
 * selected row index picks from whichever list matches tablink.index. Every action ends in
 * mainScreen.UpdateGUI, which reloads both lists.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using System.Linq;

using UnityEngine.UI;
using UnityEngine.Events;


using com.torbelio.Traveller;


using com.torbelio.Traveller.DataModel.Equipment;
using com.torbelio.Traveller.DataModel;
using com.torbelio.Traveller.utility;

using _scripts.data_source.data_models;

public class FFD_General_Store : MonoBehaviour
{
	
	public FFD_ListControl listlink;
	public FFD_TabControl tablink;
	public Text purcSell_ButtonText_link;
	public Text install_ButtonText_link;
	public GameObject InstallButton;
	public GameObject PurchaseAndInstallButtton;
	
	
	public InputField searchString;
	
	public FFD_Generic_MainScreen mainScreen;
	
	/// <summary>
	/// Rows of tab 0 in display order; only LoadStoreUpgrades fills it.
	/// </summary>
	public List<IEquipmentOption> upgradeStoreList = new List<IEquipmentOption>();
	/// <summary>
	/// Rows of tab 1 in display order; only LoadInventoryUpgrades fills it.
	/// </summary>
	public List<IEquipmentOption> upgradeCharacterList = new List<IEquipmentOption>();
	
	public void LoadStoreUpgrades(com.torbelio.Traveller.DataManager _dataManager)
	{
		listlink.ClearData();
		
		IUpgradable upgrade = mainScreen.item.GetUpgradable();
		// Each failed check logs and returns after the rows were cleared, leaving the store tab
		// empty.
		if(mainScreen.item == null)
		{
			Debug.Log("mainScreen.item is null!");
			return;
		}
		else if(upgrade == null)
		{
			Debug.Log("item is null!");
			return;
		}
		else if(upgrade.AllowedUpgradeCategories == null)
		{
			Debug.Log("item.AllowedUpgradeCategories is null!");
			return;
		}
		
		List<IEquipmentOption> availableOptions = Utility.GetAvailableOptions(upgrade, false);
		
		upgradeStoreList.Clear();
		string _search = searchString.text;
		for(int i=0; i<availableOptions.Count; i++)
		{
			// Case-insensitive substring match; an empty search keeps every option.
			if(_search == "" || ( availableOptions[i].Name.ToLower().IndexOf(_search.ToLower()) != -1) )
			{
				upgradeStoreList.Add(availableOptions[i]);
			}
			
		}
		
		LoadSoftwareList(upgradeStoreList);
		
	}
	
	public void LoadInventoryUpgrades(CharacterDM _owner)
	{
		listlink.ClearData();
		
		var upgrade = mainScreen.item.GetUpgradable();

        //display a find string in the inventory
		var allowed    = upgrade.AllowedUpgradeCategories;
		// Keeps only equipment that is an IEquipmentOption. The next step keeps only those whose
		// UpgradeCategories pass anyCommaSeperatedMatches against the item's allowed categories.
		var stuffList  = mainScreen.owner.rawCharacter.Equipment.Where(re => re is IEquipmentOption).Select(se => se as IEquipmentOption).ToList();
		stuffList = stuffList.Where(ieo => allowed.anyCommaSeperatedMatches(ieo.UpgradeCategories)).ToList();
		
		upgradeCharacterList.Clear();
		string _search = searchString.text;
		
		for(int i=0; i<stuffList.Count; i++)
		{
			
			if(_search == "" || ( stuffList[i].Name.ToLower().IndexOf(_search.ToLower()) != -1) )
			{
				upgradeCharacterList.Add(stuffList[i]);

			}
			
		}
		
		LoadSoftwareList(upgradeCharacterList);
		
	}
	
	
	
	/// <summary>
	/// Appends one row per option with its name and "Cr. " plus the price the option computes for
	/// this item; for example, a price of 1500 shows "Cr. 1500". The callers clear the control
	/// first, so rows stay aligned with their list.
	/// </summary>
	public void LoadSoftwareList(List<IEquipmentOption> _upgradeList)
	{
		Debug.Log(_upgradeList.Count);
		
		for(int i=0; i<_upgradeList.Count; i++)
		{
			IEquipmentOption att = _upgradeList[i];
			IUpgradable _upgrade = mainScreen.item.GetUpgradable();
			int price = att.CalculatePrice(_upgrade);
			
			FFD_ListControl.ListFormat format = new FFD_ListControl.ListFormat();
			format.items = new string[]{att.Name, "Cr. " + price};
			
			listlink.LoadData(format);
			
		
		}
	}
	
	public void SearchUpdate()
	{
		LoadList(tablink.index);
	}
	
	public void ListClicked()
	{
		
		Debug.Log("List: " + listlink.index);
		
		// Install is shown only when a row is selected on the inventory tab; otherwise Purchase
		// and Install is shown.
		if(listlink.index > -1 && tablink.index == 1)
		{
			InstallButton.SetActive(true);
			PurchaseAndInstallButtton.SetActive(false);
		}
		else
		{
			InstallButton.SetActive(false);
			PurchaseAndInstallButtton.SetActive(true);
		}
	}
	
	public void TabClicked()
	{
		Debug.Log("Tab: " + tablink.index);
		
		mainScreen.UpdateGUI();
		
		LoadList(tablink.index);
	}
	
	/// <summary>
	/// 0 is the store tab and 1 the inventory tab. Any other value loads nothing but still updates
	/// the buttons.
	/// </summary>
	public void LoadList(int _i)
	{
		if(_i==0)
		{
			LoadStoreUpgrades(mainScreen.dataManager);
			
			purcSell_ButtonText_link.text = "PURCHASE";
		}
		if(_i==1)
		{
			LoadInventoryUpgrades(mainScreen.owner);
			
			
			purcSell_ButtonText_link.text = "SELL";
		}
		
		ListClicked();
	}
	
	public void Purchase_Sell()
	{
		
		if(listlink.index == -1)
		{
			Debug.Log("Nothing Selected");
			return;
		}
		
		if(tablink.index == 0)
		{
			
			// Works on a Clone of the store entry, not the entry itself, and gives it a new
			// InstanceID before adding it.
			IEquipmentOption upgrade = upgradeStoreList[listlink.index].Clone();
			IUpgradable _upgrade = mainScreen.item.GetUpgradable();
			int _price = upgrade.CalculatePrice(_upgrade);
			
			// A price equal to the credits is allowed: with 1000 credits, a 1000 item is bought.
			// Only a higher price shows the hint and stops the purchase.
			if(_price > mainScreen.owner.RawCharacter.Credits)
			{
				Debug.Log("Not enough credits...");
				
				Action<ModalWindow> hintSetup = (window) => 
				{
					((HintModalWindow)window).Setup(HintIcon.Yellow, "Not enough credits to purchase!");
				};
				NavigationManager._instance.ShowModalWindow(ModalID.HINT, hintSetup, ModalWindowMode.ON_TOP);
				
				return;
			}
			upgrade.InstanceID = Guid.NewGuid();
            mainScreen.owner.SubtractCredits(_price);
			mainScreen.owner.RawCharacter.addEquipment(upgrade, false);
			
			mainScreen.UpdateGUI();
		}
		// Selling refunds the full computed price, then removes the option both from the item and
		// from the owner's equipment.
		if(tablink.index == 1)
		{

			IEquipmentOption _upgrade = upgradeCharacterList[listlink.index];
			IUpgradable upgradable = mainScreen.item.GetUpgradable();
			int _price = _upgrade.CalculatePrice(upgradable);
			mainScreen.owner.AddCredits(_price);
			
			upgradable.RemoveOption(_upgrade);
			
			mainScreen.owner.RawCharacter.removeEquipment(_upgrade);
			
			mainScreen.UpdateGUI();
		}

	}
	
	public void Install()
	{
		int index = listlink.index;
		
		if( index == -1)
			return;
		
		IUpgradable _upgrade = mainScreen.item.GetUpgradable();
		
		Debug.Log("upgradable ID: " + _upgrade.InstanceID);
		if(tablink.index == 1)
		{
			IEquipmentOption equip = upgradeCharacterList[index];
			
			Debug.Log(equip.InstanceID);
			// Moves an inventory option onto the item; an option already in Options is left where
			// it is. On tab 0 this method only refreshes.
			if(_upgrade.Options.Contains(equip) == false)
			{
				mainScreen.owner.RawCharacter.removeEquipment(equip);
				_upgrade.AddOption(equip);
			}
		}

		mainScreen.UpdateGUI();
	}
	
	/// <summary>
	/// Follows the purchase path, but the clone goes straight onto the item with AddOption instead
	/// of into the owner's equipment.
	/// </summary>
	public void PurchaseAndInstall()
	{
		if(listlink.index == -1)
		{
			Debug.Log("Nothing Selected");
			return;
		}
		
		IEquipmentOption upgrade = upgradeStoreList[listlink.index].Clone();
		IUpgradable _upgrade = mainScreen.item.GetUpgradable();
		int _price = upgrade.CalculatePrice(_upgrade);
		
		if(_price > mainScreen.owner.RawCharacter.Credits)
		{
			Debug.Log("Not enough credits...");
			
			Action<ModalWindow> hintSetup = (window) => 
			{
				((HintModalWindow)window).Setup(HintIcon.Yellow, "Not enough credits to purchase!");
			};
			NavigationManager._instance.ShowModalWindow(ModalID.HINT, hintSetup, ModalWindowMode.ON_TOP);
				
			return;
		}
		upgrade.InstanceID = Guid.NewGuid();
        mainScreen.owner.SubtractCredits(_price);
		
		_upgrade.AddOption(upgrade);
		
		mainScreen.UpdateGUI();
	}
}

/*
 * Drives a store and inventory screen for the software and hardware options of the character on
 * mainScreen. LoadList picks one of four loaders from the equipment type (0 software, 1 hardware)
 * and the tab (0 store, 1 inventory). Each loader fills one of the four filtered lists and adds
 * one row per entry to listlink in the same order, so listlink.index indexes that list.
 * Purchase_Sell and Install then read the list that matches the current type and tab. They move
 * credits, move items between the character's equipment and the computer, and call
 * mainScreen.UpdateGUI.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using com.torbelio.Traveller.DataModel.Equipment;
using com.torbelio.Traveller.utility;
using UnityEngine.UI;
using com.torbelio.Traveller;
using _scripts.data_source.data_models;
using System;
using UnityEngine.Events;

public class FFD_SoftwareList : MonoBehaviour {

	// Attributes
	public FFD_ListControl listlink;
	public FFD_TabControl tablink;
	public Text purcSell_ButtonText_link;
	public Text install_ButtonText_link;
	public GameObject InstallButton;
	public InputField searchString;
	
	/// <summary>
	/// Each of these four lists mirrors the rows currently in listlink for one type/tab pair. A
	/// list must be rebuilt together with its rows, or listlink.index points at the wrong item.
	/// </summary>
	public List<Software> softwareGameList = new List<Software>();
	public List<Software> softwareCharacterList = new List<Software>();
	
	public List<IEquipmentOption> hardwareGameList = new List<IEquipmentOption>();
	public List<IEquipmentOption> hardwareCharacterList = new List<IEquipmentOption>();
	
	public FFD_MainScreen mainScreen;
	
	public void LoadStoreSoftware(DataManager _dataManager) {
		// New Sorting Scheme
		
		listlink.ClearData();
		
		// Fetches all Software assets with no filter, sorted by name and then tech level, before
		// the search text is applied.
		List<Software> software_old = _dataManager.GetAsset<Software>((Func<Software, bool>)null, false)
			.OrderBy(s=>s.Name).ThenBy(s=>s.TechLevel).ToList();
		
		softwareGameList.Clear();
		
		string searchStringz = searchString.text;
		
		for(int i = 0; i < software_old.Count; i++) {
			// An empty search keeps everything. Otherwise the name must contain the search text,
			// ignoring case, so "scan" keeps "Deep Scan".
			if (searchStringz == "" || software_old[i].Name.ToLower().IndexOf(searchStringz.ToLower()) != -1) {
				softwareGameList.Add(software_old[i]);
			}
		}
		
		LoadSoftwareList(softwareGameList);
	}
	
	public void LoadInventorySoftware(CharacterDM _owner) {
		listlink.ClearData();
		
		// Reads the character from mainScreen.owner rather than the _owner argument, and keeps
		// only the Software items from its equipment.
		var updates = mainScreen.owner.rawCharacter.Equipment
			.Where(e=>e is Software).Select(s=>(Software)s)
			.OrderBy(s=>s.Name).ThenBy(s=>s.TechLevel);
		List<Software> softwareList = updates.ToList();
		
		softwareCharacterList.Clear();
		
		string searchStringz = searchString.text;
		
		for(int i = 0; i < softwareList.Count; i++) {
			if (searchStringz == "" || softwareList[i].Name.ToLower().IndexOf(searchStringz.ToLower()) != -1) {
				softwareCharacterList.Add(softwareList[i]);
			}
		}
		
		LoadSoftwareList(softwareCharacterList);
	}

	public void LoadSoftwareList(List<Software> _softwareList) {
		Debug.Log(_softwareList.Count);
		
		for(int i = 0; i < _softwareList.Count; i++) {
			Software tempItem = _softwareList[i];
			
				var format = new FFD_ListControl.ListFormat();
				string tempString = tempItem.Name;
				// The columns are name, maximum rating, and cost prefixed with "Cr. ".
				format.items = new string[] {tempString, tempItem.MaxRating.ToString(), "Cr. " + tempItem.Cost.ToString()};
				listlink.LoadData(format);
		}
	}

	public void LoadStoreHardware(DataManager _dataManager) {
		// New Sorting Scheme
		Debug.Log("LoadStoreHardware");
		
		listlink.ClearData();
		
		// The store offers only the options that Utility.GetAvailableOptions returns for the
		// current item's computer.
		List<IEquipmentOption> newhardwareGameList = Utility.GetAvailableOptions(mainScreen.item.GetComputer());
		
		hardwareGameList.Clear();
		
		string searchStringz = searchString.text;
		
		Debug.Log("newhardwareGameList length: " + newhardwareGameList.Count.ToString());
		
		for(int i = 0; i < newhardwareGameList.Count; i++) {
			if (searchStringz == "" || newhardwareGameList[i].Name.ToLower().IndexOf(searchStringz.ToLower()) != -1) {
				hardwareGameList.Add(newhardwareGameList[i]);
			}
		}
		 
		LoadHardwareList(hardwareGameList);
	}
								
	public void LoadInventoryHardware(CharacterDM _owner) {
				
		Debug.Log("LoadInventoryHardware");
		
		listlink.ClearData();
		
		List<string> allowed = mainScreen.item.GetComputer().AllowedUpgradeCategories;
		
		Debug.Log("AllowedUpgradeCategories: " + allowed.Count.ToString());
		
		var updates2 = mainScreen.owner.rawCharacter.Equipment
			.Where(re=>re is IEquipmentOption).Select(se=>se as IEquipmentOption)
			.OrderBy(s=>s.Name).ThenBy(s=>s.TechLevel);
			
		List<IEquipmentOption> newhardwareCharacterList = updates2.ToList();
		// Keeps only options for which Utility.anyCommaSeperatedMatches accepts the computer's
		// allowed categories against the option's UpgradeCategories. The name and tech-level sort
		// is applied again before filtering.
		newhardwareCharacterList = newhardwareCharacterList.OrderBy(s=>s.Name).ThenBy(s=>s.TechLevel)
			.Where(ieo => Utility.anyCommaSeperatedMatches(allowed, ieo.UpgradeCategories)).ToList();
		 
		Debug.Log("newhardwareCharacterList: " + newhardwareCharacterList.Count.ToString());
		
		hardwareCharacterList.Clear();
		
		string searchStringz = searchString.text;
		
		for(int i = 0; i < newhardwareCharacterList.Count; i++) {
			if (searchStringz == "" || newhardwareCharacterList[i].Name.ToLower().IndexOf(searchStringz.ToLower()) != -1) {
				hardwareCharacterList.Add(newhardwareCharacterList[i]);
			}
		}
		
		LoadHardwareList(hardwareCharacterList);
	}
	
	public void LoadHardwareList(List<IEquipmentOption> _hardwareList) {
		Debug.Log(_hardwareList.Count);
		
		IComputer computer = mainScreen.item.GetComputer();
		
		for(int i = 0; i < _hardwareList.Count; i++) {
			IEquipmentOption tempItem = _hardwareList[i];
			
				var format = new FFD_ListControl.ListFormat();
				// The displayed price is computed against the current computer. The columns are
				// name, tech level and that price.
				int price = tempItem.CalculatePrice(computer);
				format.items = new string[] {tempItem.Name, tempItem.TechLevel.ToString(), "Cr. " + price.ToString()};
				listlink.LoadData(format);
		}
	}
	
	/// <summary>
	/// Search edits just reload the current type and tab, since each loader reads searchString
	/// itself.
	/// </summary>
	public void SearchUpdate() {
		LoadList(tablink.index);
	}

	public void ListClicked() {
		Debug.Log("List: " + listlink.index.ToString());
		
		// Install is offered only when a row is selected on the inventory tab; store rows can only
		// be bought.
		if (listlink.index > -1 && tablink.index == 1) {
			InstallButton.SetActive(true);
		} else {
			InstallButton.SetActive(false);
		}
		
		
		
	}
	
	public void TabClicked() {
		Debug.Log("Tab: " + tablink.index.ToString());
		
		// Tab changes ask mainScreen to refresh instead of calling LoadList here.
		mainScreen.UpdateGUI();
		
	}
	
	public void LoadList(int _i) {
		if (mainScreen.GetEquipmentType() == 0) {
			if(_i == 0) {
				LoadStoreSoftware(mainScreen.dataManager);
				purcSell_ButtonText_link.text = "PURCHASE";
			}
			if(_i == 1) {
				LoadInventorySoftware(mainScreen.owner);
				purcSell_ButtonText_link.text = "SELL";
			}
		}
		if (mainScreen.GetEquipmentType() == 1) {
			if(_i == 0) {
				LoadStoreHardware(mainScreen.dataManager);
				purcSell_ButtonText_link.text = "PURCHASE";
			}
			if(_i == 1) {
				LoadInventoryHardware(mainScreen.owner);
				purcSell_ButtonText_link.text = "SELL";
			}
		}
		// Syncs the Install button with the current selection and tab after the rows were
		// replaced.
		ListClicked();
	}

	
	public void Purchase_Sell() {
		// -1 means no row is selected, so nothing is bought or sold.
		if (listlink.index == -1) {
			Debug.Log("Nothing Selected");
			return;
		}
		
		if(mainScreen.GetEquipmentType() == 0) {
			if(tablink.index == 0) {
				// The purchase uses the Clone() result, not the store entry itself, and gives it a
				// new InstanceID so each purchase is a distinct instance.
				Software newSoftware = softwareGameList[listlink.index].Clone();
								
				// If the cost exceeds the character's credits, only a hint modal is shown and
				// nothing else changes.
				if(newSoftware.Cost > mainScreen.owner.RawCharacter.Credits) {
					Debug.Log("Not enough credits...");
					Action<ModalWindow> hintWindowAction = (window) =>
					{
						((HintModalWindow)window).Setup(HintIcon.Yellow, "Not enough credits to purchase!");
					};
					NavigationManager._instance.ShowModalWindow(ModalID.HINT, hintWindowAction);
				} else {
					newSoftware.InstanceID = Guid.NewGuid();
					mainScreen.owner.SubtractCredits(newSoftware.Cost);
					mainScreen.owner.RawCharacter.addEquipment(newSoftware);
					mainScreen.UpdateGUI();
				}
				
			}
			if(tablink.index == 1) {
				// Selling refunds the full Cost, unloads the software from the computer, then
				// removes it from the character's equipment.
				Software selected = softwareCharacterList[listlink.index];
								
				mainScreen.owner.AddCredits(selected.Cost);
				mainScreen.item.GetComputer().UnloadSoftware(selected);
                mainScreen.owner.RawCharacter.removeEquipment(selected);
				
				mainScreen.UpdateGUI();
			}
		}
		
		if (mainScreen.GetEquipmentType() == 1) {
			if(tablink.index == 0) {
				IEquipmentOption newHardware = hardwareGameList[listlink.index].Clone();
				IUpgradable upgradable = mainScreen.item.GetUpgradable();
				// The hardware price is computed with CalculatePrice against the upgradable item
				// at purchase time.
				int cost = newHardware.CalculatePrice(upgradable);
				if(cost > mainScreen.owner.RawCharacter.Credits) {
					Debug.Log("Not enough credits...");
					Action<ModalWindow> hintWindowAction = (window) =>
					{
						((HintModalWindow)window).Setup(HintIcon.Yellow, "Not enough credits to purchase!");
					};
					NavigationManager._instance.ShowModalWindow(ModalID.HINT, hintWindowAction);
				} else {
					newHardware.InstanceID = Guid.NewGuid();
					mainScreen.owner.SubtractCredits(cost);
					Debug.Log("Item count: " + mainScreen.owner.RawCharacter.Equipment.Count.ToString());
					mainScreen.owner.RawCharacter.addEquipment(newHardware);
					Debug.Log("Item count: " + mainScreen.owner.RawCharacter.Equipment.Count.ToString());
					mainScreen.UpdateGUI();
				}
			}
			if(tablink.index == 1) {
				IEquipmentOption selected = hardwareCharacterList[listlink.index];
				IUpgradable upgradable = mainScreen.item.GetUpgradable();
				// The refund is recomputed with CalculatePrice; then the option is removed from
				// the computer and from the character's equipment.
				int cost = selected.CalculatePrice(upgradable);
				
				mainScreen.owner.AddCredits(cost);
				mainScreen.item.GetComputer().RemoveOption(selected);
                mainScreen.owner.RawCharacter.removeEquipment(selected);
				
				mainScreen.UpdateGUI();
			}
		}
	
	}
	
	public void Install(){
		int index = listlink.index;

		// Installing acts only on the inventory tab. It moves the selected item out of the
		// character's equipment and onto the current computer.
		if (index == -1) {
			return;
		}
		
		IComputer computer = mainScreen.item.GetComputer();
		
		Debug.Log("Computer ID: " + computer.InstanceID.ToString());

		if (mainScreen.GetEquipmentType() == 0) {
			if(tablink.index == 1) {
				Debug.Log("NormalComputerLoad");
				Software selected = softwareCharacterList[index];
				
				// Software that is already running is left alone. Otherwise it is loaded at the
				// highest rating the computer can run, as returned by MaxRunnableRating.
				if(!computer.RunningSoftware.Contains(selected)){
					int max = computer.MaxRunnableRating(selected);
					selected.CurrentRating = max;
					mainScreen.owner.RawCharacter.removeEquipment(selected);
					computer.LoadSoftware(selected);
					
					// An embedded-skill program whose skill name is empty or null opens the skill
					// picker, so a skill can be assigned.
					if(selected is IEmbeddedSkill) {
						Debug.Log("is IEmbeddedSkill!");
						string tempString = ((IEmbeddedSkill)selected).EmbeddedSkillName;
						if (tempString == "" || tempString == null) {
							Debug.Log("Need to set skill!");
							mainScreen.OpenSkills(selected);
						}
					}
					
				} else {
					Debug.Log("Already loaded?");
				}
			}
			mainScreen.UpdateGUI();
		} else {
			if(mainScreen.GetEquipmentType() == 1) {
				if(tablink.index == 1) {
					IEquipmentOption selected = hardwareCharacterList[index];
					Debug.Log(selected.InstanceID);
					
					if(!computer.Options.Contains(selected)){
						mainScreen.owner.RawCharacter.removeEquipment(selected);
						computer.AddOption(selected);
						
						// Specialized computer options are recognised by a case-insensitive name
						// match. If SpecializedFor is unset, the special window opens and the
						// method returns without calling UpdateGUI.
						if(selected.Name.ToLower().IndexOf("specialized computer") >-1) {
							Debug.Log("Specialized Computer found!");
							SpecializedComputer tempSoftware = selected as SpecializedComputer;
							if (tempSoftware.SpecializedFor == null) {
								mainScreen.OpenSpecial(tempSoftware);
								return;
							}
						}
					}
					
					
				}
				mainScreen.UpdateGUI();
			}
		}
	}
		
}

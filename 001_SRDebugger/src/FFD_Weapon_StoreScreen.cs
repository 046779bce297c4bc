/*
 * Drives a store screen for the upgradable item selected on mainScreen, where the user buys,
 * sells, installs and loads weapons, upgrades and ammunition. LoadList picks a catalog from
 * mainScreen.GetEquipmentType() (0 weapons, 1 upgrades, 2 ammo) and the tab (0 = buy from the
 * item's available options, 1 = the owner's carried equipment). It filters that catalog by the
 * search text, stores the result in weaponList, upgradeList or ammoList, and mirrors it row for
 * row into listlink. Purchase_Sell, Install, BuyAndInstall and UpdateStoreWindow all use
 * listlink.index as an index into those lists, so LoadList must run after every change of type,
 * tab or search. Credit and equipment changes end with mainScreen.UpdateGUI() so the rest of the
 * screen is refreshed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using com.torbelio.Traveller;
using com.torbelio.Traveller.DataModel;
using UnityEngine.UI;
using com.torbelio.Traveller.DataModel.Equipment;
using com.torbelio.Traveller.utility;

public class FFD_Weapon_StoreScreen : MonoBehaviour {
	/// <summary>
	/// Supplies the item being outfitted (item.GetUpgradable()), the owner whose credits and
	/// equipment change, the equipment type selector, and installedListLink, whose tab index picks
	/// the branch in UpdateStoreWindow, Install and BuyAndInstall.
	/// </summary>
	public FFD_MainScreen_Weapons mainScreen = null;
	/// <summary>
	/// Tab index 0 is the buy side and 1 is the sell/install side; nearly every method branches on
	/// this value.
	/// </summary>
	public FFD_TabControl tablink = null;
	/// <summary>
	/// An index of -1 means no row is selected; any other value is a row position in whichever
	/// filtered list was loaded last.
	/// </summary>
	public FFD_ListControl listlink = null;
	public GameObject InstallButton = null;
	public GameObject BuyAndInstallButton = null;
	public InputField searchString = null;
	public Text purcSell_ButtonText_link = null;
	public Text install_ButtonText_link = null;

	/// <summary>
	/// The filtered results, in the same order as the rows pushed into listlink, so a row index
	/// reads the matching entry here; only the list for the current type is refreshed by LoadList.
	/// </summary>
	public List<IWeapon> weaponList = new List<IWeapon> ();
	public List<IEquipmentOption> upgradeList = new List<IEquipmentOption> ();
	public List<IAmmunition> ammoList = new List<IAmmunition> ();

	//Stat Window
	public Text TL = null;
	public Text damage = null;
	public Text range = null;
	public Text traits = null;
	public Text descriptionlink = null;
	public Text namelink = null;
	public RawImage imagelink = null;
	/// <summary>
	/// Shown only by the final fallback in UpdateStoreWindow, when the texture is still null after
	/// a branch has run.
	/// </summary>
	public Texture2D defaultImage = null;
	public GameObject statwindow = null;

	//Load List

	public void LoadList(){
	
		// Only the purchase/sell button label changes here; other tab values leave the previous
		// text.
		if (tablink.index == 0) {
			purcSell_ButtonText_link.text = "PURCHASE";
		} else if (tablink.index == 1) {
			purcSell_ButtonText_link.text = "SELL";
		}

		// The three checks are independent; a type outside 0–2 loads nothing and leaves the old
		// rows, but ListClicked still runs.
		if (mainScreen.GetEquipmentType () == 0) {
			LoadWeaponsList ();
		}

		if (mainScreen.GetEquipmentType () == 1) {
			LoadUpgradesList ();
		}

		if (mainScreen.GetEquipmentType () == 2) {
			LoadAmmoList ();
		}

		// Refreshes the install button and the detail panel against the rows that were just
		// loaded.
		ListClicked ();
	}

	public void LoadWeaponsList(){

		List<IWeapon> tempList = new List<IWeapon> ();

		if (tablink.index == 0) {
			Debug.Log ("LoadWeaponsList: Buy");

			// Buy side lists the weapon-typed options the item offers, found with
			// GetAvailableOptions(false).
			tempList = mainScreen.item.GetUpgradable ().GetAvailableOptions (false).Where (re => re is IWeapon && re != null).Select (se => se as IWeapon).ToList ();
		}

		if (tablink.index == 1) {
			Debug.Log ("LoadWeaponsList: Sell");

			install_ButtonText_link.text = "INSTALL";

			List<string> allowed = mainScreen.item.GetUpgradable().AllowedUpgradeCategories;

			// Sell side takes the owner's equipment that is both a weapon and an equipment option;
			// unlike upgrades, no category filter is applied here.
			tempList = mainScreen.owner.rawCharacter.Equipment.Where (re => re is IWeapon && re is IEquipmentOption).Select(se => se as IWeapon).ToList();
		}

		//Apply search
		weaponList.Clear ();
		// The search is a case-insensitive substring test, and empty text keeps every entry; for
		// example "las" keeps "Laser Rifle" but drops "Cutlass Pistol"? No: "cutlass" contains
		// "las", so both are kept.
		string searchtext = searchString.text;

		for (int i = 0; i < tempList.Count; i++) {
			if (searchtext == "" || tempList [i].Name.ToLower ().IndexOf (searchtext.ToLower ()) != -1) {
				weaponList.Add (tempList [i]);
			}
		}

		//Load List
		listlink.ClearData ();

		for (int i = 0; i < weaponList.Count; i++) {
			IWeapon w = weaponList [i];

			//Fields
			FFD_ListControl.ListFormat equipmentLineItem = new FFD_ListControl.ListFormat ();
			string name = w.Name;
			string tl = w.TechLevel.ToString ();
			// The cost column is formatted as "Cr. " plus the number, e.g. "Cr. 1500".
			string cost = "Cr. " + w.Cost.ToString();

			equipmentLineItem.items = new string[] {name, tl,cost};
			listlink.LoadData (equipmentLineItem);
		}

	}

	public void LoadUpgradesList(){

		List<IEquipmentOption> tempList = new List<IEquipmentOption> ();

		if (tablink.index == 0) {
			Debug.Log ("LoadUpgradesList: Buy");

			// Buy side lists every offered option that is not a weapon.
			tempList = mainScreen.item.GetUpgradable ().GetAvailableOptions (false).Where (re => !(re is IWeapon) && re != null).Select (se => se).ToList ();
		}

		if (tablink.index == 1) {
			Debug.Log ("LoadUpgradesList: Sell");

			install_ButtonText_link.text = "INSTALL";

			IUpgradable u=mainScreen.item.GetUpgradable ();

			List<string> allowed = u.AllowedUpgradeCategories;
			// Candidates are the owner's non-weapon equipment options, then only those for which
			// Utility.anyCommaSeperatedMatches reports a match between the item's
			// AllowedUpgradeCategories and the option's UpgradeCategories are kept.
			tempList = mainScreen.owner.rawCharacter.Equipment.Where (re => !(re is IWeapon) && re is IEquipmentOption).Select(se => se as IEquipmentOption).ToList();
			tempList = tempList.Where (ieo => Utility.anyCommaSeperatedMatches(allowed, ieo.UpgradeCategories)).ToList();
		}

		//Apply search
		upgradeList.Clear ();
		string searchtext = searchString.text;

		for (int i = 0; i < tempList.Count; i++) {
			if (searchtext == "" || tempList [i].Name.ToLower ().IndexOf (searchtext.ToLower ()) != -1) {
				upgradeList.Add (tempList [i]);
			}
		}

		//Load List
		listlink.ClearData ();

		for (int i = 0; i < upgradeList.Count; i++) {
			IEquipmentOption w = upgradeList [i];

			//Fields
			FFD_ListControl.ListFormat equipmentLineItem = new FFD_ListControl.ListFormat ();
			string name = w.Name;
			string tl = w.TechLevel.ToString ();
			// Upgrade prices come from CalculatePrice against the current item rather than a flat
			// Cost; Purchase_Sell uses the same call, so the shown price is the price charged or
			// refunded.
			string cost = "Cr. " + w.CalculatePrice(mainScreen.item.GetUpgradable()).ToString();

			equipmentLineItem.items = new string[] {name, tl,cost};
			listlink.LoadData (equipmentLineItem);
		}
	}

	public void LoadAmmoList(){

		List<IAmmunition> tempList = new List<IAmmunition> ();


		// Ammunition is listed only for an IConsumer item whose ammunition is not unlimited; every
		// other item falls through to the else branch, which empties the list.
		if (mainScreen.item.GetUpgradable() is IConsumer &&
			!(mainScreen.item.GetUpgradable() as IConsumer).UnlimitedAmmunition) {

			if (tablink.index == 0) {
				Debug.Log ("LoadAmmoList: Buy");

				var ammunition = mainScreen.item.GetUpgradable ();

				// Buy-side ammunition is generated by the weapon itself, so a consumer that is not
				// an IMultishotRangedWeapon gets an empty buy list.
				if (ammunition is IMultishotRangedWeapon) {
					var res=(ammunition as IMultishotRangedWeapon).GenerateAmmunition();
					tempList = res.ToList ();
				}
			}

			if (tablink.index == 1) {
				Debug.Log ("LoadAmmoList: Sell");

				install_ButtonText_link.text = "LOAD";

				tempList = mainScreen.owner.rawCharacter.Equipment.Where (re => re is IAmmunition).Select (se => se as IAmmunition).ToList ();

				// Sell side keeps carried ammunition whose ConsumableType contains the item's Id
				// as a case-insensitive substring.
				tempList = tempList.Where (ieo => ieo.ConsumableType.ToLower().Contains(mainScreen.item.GetUpgradable ().Id.ToString().ToLower())).ToList ();
			}

			//Apply search
			ammoList.Clear ();
			string searchtext = searchString.text;

			for (int i = 0; i < tempList.Count; i++) {
				if (searchtext == "" || tempList [i].Name.ToLower ().IndexOf (searchtext.ToLower ()) != -1) {
					ammoList.Add (tempList [i]);
				}
			}

			//Load List
			listlink.ClearData ();

			for (int i = 0; i < ammoList.Count; i++) {
				var item = ammoList [i];

				//Fields
				FFD_ListControl.ListFormat equipmentLineItem = new FFD_ListControl.ListFormat ();
				string name = item.Name;
				string tl = item.TechLevel.ToString ();
				string cost = "Cr. " + item.Cost.ToString();

				equipmentLineItem.items = new string[] {name, tl,cost};
				listlink.LoadData (equipmentLineItem);
			}
		} else {
			// Clearing both the list and the rows keeps a stale selection from indexing old
			// ammunition.
			ammoList.Clear ();
			listlink.ClearData ();
		}
	}


	public void ListClicked(){
		Debug.Log ("List: " + listlink.index.ToString ());

		// Install is offered only on the sell tab and only while a row is selected.
		if (listlink.index > -1 && tablink.index == 1) {
			InstallButton.SetActive (true);
		} else {
			InstallButton.SetActive (false);
		}

		UpdateStoreWindow ();
	}

	public void TabClicked(){

		// Buy-and-install exists only on the buy tab.
		if (tablink.index == 0) {
			BuyAndInstallButton.SetActive (true);
		} else {
			BuyAndInstallButton.SetActive (false);
		}

		Debug.Log ("Tab: " + tablink.index.ToString ());

		mainScreen.UpdateGUI ();

		// The GUI refresh runs before reloading the list, so the list is rebuilt for the tab that
		// was just chosen.
		LoadList ();

	}

	/// <summary>
	/// Hooked to the search field; every edit rebuilds the current list from scratch.
	/// </summary>
	public void SearchUpdate(){
		LoadList ();
	}

	public void Purchase_Sell(){

		int sel_index = listlink.index;

		// With no selection nothing changes and UpdateGUI is not called.
		if (sel_index == -1) {
			Debug.Log ("Nothing Selected");
			return;
		}

		if (mainScreen.GetEquipmentType () == 0) {
			//WEAPONS

			if (tablink.index == 0) {
				//BUY

				IWeapon eq = weaponList [sel_index].Clone ();

				// The check is strictly greater than, so a cost equal to the credits is allowed;
				// for example, a cost of 500 against 500 credits succeeds and leaves 0.
				if (eq.Cost > mainScreen.owner.RawCharacter.Credits) {

					Debug.Log ("Not enough credits...");

					System.Action<ModalWindow> trigger = delegate(ModalWindow window) {
						(window as HintModalWindow).Setup(HintIcon.Yellow, "Not enough credits to purchase!");
					};
					// The hint modal is shown and the method returns before any credit or
					// inventory change.
					NavigationManager._instance.ShowModalWindow(ModalID.HINT, trigger, ModalWindowMode.ON_TOP);

					return;
				}

				eq.InstanceID = Guid.NewGuid ();

				mainScreen.owner.SubtractCredits (eq.Cost);
				mainScreen.owner.RawCharacter.addEquipment (eq);

			}

			if (tablink.index == 1) {
				//SELL

				IWeapon eq = weaponList [sel_index];

				// Weapons refund their full Cost, are detached from the item's options and are
				// dropped from the inventory.
				mainScreen.owner.AddCredits (eq.Cost);
				mainScreen.item.GetUpgradable().RemoveOption (eq as IEquipmentOption);
				mainScreen.owner.RawCharacter.removeEquipment (eq);

			}
		}

		if (mainScreen.GetEquipmentType () == 1) {
			//UPGRADES


			int price = upgradeList [sel_index].CalculatePrice (mainScreen.item.GetUpgradable());

			if (tablink.index == 0) {
				//BUY

				IEquipmentOption eq = upgradeList [sel_index].Clone();

				if (price > mainScreen.owner.RawCharacter.Credits) {

					Debug.Log ("Not enough credits...");

					System.Action<ModalWindow> trigger = delegate(ModalWindow window) {
						(window as HintModalWindow).Setup(HintIcon.Yellow, "Not enough credits to purchase!");
					};
					NavigationManager._instance.ShowModalWindow(ModalID.HINT, trigger, ModalWindowMode.ON_TOP);

					return;
				}

				eq.InstanceID = Guid.NewGuid ();

				mainScreen.owner.SubtractCredits (price);
				mainScreen.owner.RawCharacter.addEquipment (eq);

			}

			if (tablink.index == 1) {
				//SELL

				IEquipmentOption eq = upgradeList [sel_index];

				mainScreen.owner.AddCredits (price);
				mainScreen.item.GetUpgradable().RemoveOption (eq);
				mainScreen.owner.RawCharacter.removeEquipment (eq);

			}
		}

		if (mainScreen.GetEquipmentType () == 2) {
			//AMMO

			if (tablink.index == 0) {
				//BUY

				IAmmunition eq = ammoList [sel_index];

				if (eq.Cost > mainScreen.owner.RawCharacter.Credits) {

					Debug.Log ("Not enough credits...");

					System.Action<ModalWindow> trigger = delegate(ModalWindow window) {
						(window as HintModalWindow).Setup(HintIcon.Yellow, "Not enough credits to purchase!");
					};
					NavigationManager._instance.ShowModalWindow(ModalID.HINT, trigger, ModalWindowMode.ON_TOP);

					return;
				}

				mainScreen.owner.rawCharacter.addEquipment (eq, true);

				mainScreen.owner.SubtractCredits (eq.Cost);

			}

			if (tablink.index == 1) {
				//SELL

				IAmmunition eq = ammoList [sel_index];

				mainScreen.owner.rawCharacter.removeEquipment (eq);

                // The refund scales with the remaining rounds, using double division to avoid
                // integer truncation of the ratio; for example, 15 of 30 rounds at a cost of 200
                // refunds 100, and the int cast truncates any fraction.
                double cost_percent = (double)eq.CurrentAmount / eq.MaxAmount;

                int refund = (int)(cost_percent * eq.Cost);

                mainScreen.owner.AddCredits (refund);
			}


		}
		// Reached after every branch, including when neither tab matched, but not after the early
		// returns.
		mainScreen.UpdateGUI ();
	}

	public void DisplayData(){

		// An empty description means nothing is selected or the selection has no text, so no modal
		// opens.
		if (descriptionlink.text == "") {
			return;
		}

		// The navigation manager is obtained through the Locator here, while the other methods use
		// NavigationManager._instance directly.
		NavigationManager navManager = Locator.L.Request<ReqNavigationManager, NavigationManager>(new ReqNavigationManager());

		System.Action<ModalWindow> trigger = delegate(ModalWindow window) {
			(window as DescriptionModalWindow).Setup(namelink.text, descriptionlink.text);
		};
		navManager.ShowModalWindow(ModalID.DESCRIPTION, trigger, ModalWindowMode.ON_TOP);

	}


	//OBJECTIVE: Update the details panel when an item is selected
	public void UpdateStoreWindow(){
		// Everything is reset before the selection check, so with no selection the panel is left
		// blank with a black image.
		statwindow.SetActive (false);
		TL.text = "";
		damage.text = "";
		range.text = "";
		traits.text = "";

		namelink.text = "";
		descriptionlink.text = "";
		imagelink.texture = Texture2D.blackTexture;

		int sel_index = listlink.index;

		if (sel_index == -1) {
			return;
		}

		//STORE SCREEN
		if (tablink.index == 0) {

			//******************************
			//STAT WINDOW
			//******************************

			//MODS//MOUNT
			if (mainScreen.installedListLink.tablink.index == 0) {
				statwindow.SetActive (true);

				
				var item = weaponList [sel_index] as IEquipmentOption; 
								
				namelink.text = item.Name;
				descriptionlink.text = item.Description;
				imagelink.texture = GetImage (item);

				if (imagelink.texture == null) {
					imagelink.texture = Texture2D.blackTexture;
				}

				// Ranged weapons show their range in meters; other weapons show "---".
				if (item is IRangedWeapon) {
					var w = weaponList [sel_index] as IRangedWeapon;

					damage.text = Utility.GetDamageString(w);
					range.text = w.RangeInMeters.ToString ();
					traits.text = w.Traits;
					TL.text = w.TechLevel.ToString();
				} else {
					var w = weaponList [sel_index];

					damage.text = Utility.GetDamageString(w);
					range.text = "---";
					traits.text = w.Traits;
					TL.text = w.TechLevel.ToString();
				}
			}

			//MODS//UPGRADES
			if (mainScreen.installedListLink.tablink.index == 1) {
				// Upgrades hide the stat window and show only name, description and image; a null
				// image is not replaced here, so the final fallback shows defaultImage.
				statwindow.SetActive (false);

				var item = upgradeList [sel_index]; 

				namelink.text = item.Name;
				descriptionlink.text = item.Description;
				imagelink.texture = GetImage (item);

				TL.text = "";
				damage.text = "";
				range.text = "";
				traits.text = "";

			}

			//MODS//MODS
			if (mainScreen.installedListLink.tablink.index == 2) {
				statwindow.SetActive (true);

				// Ammunition fills the stat window from its own damage string, range, traits and
				// tech level.
				var item = ammoList [sel_index]; 

				TL.text = item.TechLevel.ToString();
				damage.text = item.DamageString;
				range.text = item.RangeInMeters.ToString ();
				traits.text = item.Traits;

				TL.text = item.TechLevel.ToString();
				namelink.text = item.Name;
				descriptionlink.text = item.Description;
				imagelink.texture = GetImage (item);

				if (imagelink.texture == null) {
					imagelink.texture = Texture2D.blackTexture;
				}
			}

		}
		
		//******************************
		//CHARACTER SCREEN
		//******************************

		if (tablink.index == 1) {

			//MODS//MOUNT
			if (mainScreen.installedListLink.tablink.index == 0) {
				// The sell side fills the panel with the same layout as the buy side.
				statwindow.SetActive (true);
				
				var item = weaponList [sel_index] as IEquipmentOption; 
								
				namelink.text = item.Name;
				descriptionlink.text = item.Description;

				imagelink.texture = GetImage (item);

				if (imagelink.texture == null) {
					imagelink.texture = Texture2D.blackTexture;
				}

				if (item is IRangedWeapon) {
					var w = weaponList [sel_index] as IRangedWeapon;

					damage.text = Utility.GetDamageString(w);
					range.text = w.RangeInMeters.ToString ();
					traits.text = w.Traits;
					TL.text = w.TechLevel.ToString();
				} else {
					var w = weaponList [sel_index];

					damage.text = Utility.GetDamageString(w);
					range.text = "---";
					traits.text = w.Traits;
					TL.text = w.TechLevel.ToString();
				}

			}

			//MODS//UPGRADES
			if (mainScreen.installedListLink.tablink.index == 1) {
				statwindow.SetActive (false);

				var item = upgradeList [sel_index]; 

				namelink.text = item.Name;
				descriptionlink.text = item.Description;
				imagelink.texture = GetImage (item);

				TL.text = "";
				damage.text = "";
				range.text = "";
				traits.text = "";

			}

			//MODS//MODS
			if (mainScreen.installedListLink.tablink.index == 2) {
				statwindow.SetActive (true);

				var item = ammoList [sel_index]; 

				TL.text = item.TechLevel.ToString();
				damage.text = item.DamageString;
				range.text = item.RangeInMeters.ToString ();
				traits.text = item.Traits;

				TL.text = item.TechLevel.ToString();
				namelink.text = item.Name;
				descriptionlink.text = item.Description;
				imagelink.texture = GetImage (item);

				if (imagelink.texture == null) {
					imagelink.texture = Texture2D.blackTexture;
				}
			}

		}

		//***********
		//NULL IMAGE?
		//***********

		if (imagelink.texture == null) {
			//Default Image
			imagelink.texture = defaultImage;
		}

	}

	public void Install(){
		
		int sel_index = listlink.index;

		if (sel_index == -1) {
			return;
		}

		// The item receives the selected option; nothing happens on the buy tab, which only
		// refreshes the GUI.
		IUpgradable sel_item = mainScreen.item.GetUpgradable ();

		Debug.Log ("upgradable ID: " + sel_item.InstanceID.ToString ());

		if (tablink.index == 1) {

			if (mainScreen.installedListLink.tablink.index == 0) {
				//MODS//MOUNT

				IWeapon sel_equipment = weaponList [sel_index];

				// An option already present on the item is skipped, so a repeated install neither
				// removes it from the inventory again nor adds it twice.
				if (!sel_item.Options.Contains (sel_equipment as IEquipmentOption)) {

					// The option leaves the inventory first and is then attached to the item.
					mainScreen.owner.RawCharacter.removeEquipment (sel_equipment);
					sel_item.AddOption (sel_equipment as IEquipmentOption);

				
				}
			}


			if (mainScreen.installedListLink.tablink.index == 1) {

				//MODS//UPGRADES
				IEquipmentOption sel_equipment = upgradeList [sel_index];
				
				if (!sel_item.Options.Contains (sel_equipment)) {
					
					mainScreen.owner.RawCharacter.removeEquipment (sel_equipment);
					sel_item.AddOption (sel_equipment);
					
				}
				
			}


			//MODS//MODS
			if (mainScreen.installedListLink.tablink.index == 2) {

                IAmmunition sel_equipment = ammoList [sel_index];
   
                // Any ammunition already loaded is returned to the inventory before the new load,
                // which swaps magazines without losing rounds.
                var loadedConsumable = ((IConsumer)sel_item).ConsumableLoaded;
                if (loadedConsumable is IAmmunition loadedAmmo)
                {
                    // Returned ammunition without an InstanceID gets a new Guid, so it has its own
                    // identity in the inventory.
                    if (loadedAmmo.InstanceID == Guid.Empty)
                    {
                                    Debug.LogWarning("Current consumable: " + loadedAmmo.Name + " ID: " + loadedAmmo.Id + " does not have an instance ID, we are setting a new one");
						loadedAmmo.InstanceID = Guid.NewGuid();
                    }
                    // It is added back before Unload is called, and any exception from Unload is
                    // swallowed, so the new load is still attempted.
                    mainScreen.owner.rawCharacter.addEquipment(loadedAmmo,false);
                    try{
                    ((IConsumer)sel_item).Unload();
                    }
                    catch
                    {
                    }
                }

                // A failed Load is only logged; the selected ammunition is still removed from the
                // inventory on the next line.
                if (!((Consumer)sel_item).Load(sel_equipment))
                {
                                    Debug.LogError("Ammo load failure: " + sel_item.Name + " - " + sel_equipment.Name);
                }

                mainScreen.owner.rawCharacter.removeEquipment(sel_equipment);
            }
			

		}

		mainScreen.UpdateGUI ();
	}


	/// <summary>
	/// Pays for the selected catalog entry, then installs it directly onto the item. Returns before
	/// any install if credits are short.
	/// </summary>
	public void BuyAndInstall(){

		//buy item

		int sel_index = listlink.index;

		if (sel_index == -1) {
			return;
		}
		// Stays null when no purchase branch matches the current type and tab.
		IEquipment bought = null; // what is installed below

		#region COPY OF Purchase_Sell() logic for WEAPONS

		// Weapons and ammunition test the buy tab in this condition, while upgrades test it inside
		// their block; each branch returns early on insufficient credits before anything is
		// installed.
		if (mainScreen.GetEquipmentType () == 0 &&
			tablink.index == 0) {
			//BUY

			IWeapon eq = weaponList [sel_index].Clone ();

			if (eq.Cost > mainScreen.owner.RawCharacter.Credits) {

				Debug.Log ("Not enough credits...");

				System.Action<ModalWindow> trigger = delegate(ModalWindow window) {
					(window as HintModalWindow).Setup(HintIcon.Yellow, "Not enough credits to purchase!");
				};
				NavigationManager._instance.ShowModalWindow(ModalID.HINT, trigger, ModalWindowMode.ON_TOP);

				return;
			}

			eq.InstanceID = Guid.NewGuid ();
			bought = eq;

			mainScreen.owner.SubtractCredits (eq.Cost);

		
		}

		if (mainScreen.GetEquipmentType () == 1) {
			//UPGRADES
			

			int price = upgradeList [sel_index].CalculatePrice (mainScreen.item.GetUpgradable());

			if (tablink.index == 0) {
				//BUY

				IEquipmentOption eq = upgradeList [sel_index].Clone();

				if (price > mainScreen.owner.RawCharacter.Credits) {
					
					Debug.Log ("Not enough credits...");
					
					System.Action<ModalWindow> trigger = delegate(ModalWindow window) {
						(window as HintModalWindow).Setup(HintIcon.Yellow, "Not enough credits to purchase!");
					};
					NavigationManager._instance.ShowModalWindow(ModalID.HINT, trigger, ModalWindowMode.ON_TOP);
					
					return;
				}
				
				eq.InstanceID = Guid.NewGuid ();
				bought = eq;
				
				mainScreen.owner.SubtractCredits (price);
				
			}
		
		}

		if (mainScreen.GetEquipmentType () == 2 &&
			tablink.index == 0) {
			//BUY
			
			IAmmunition eq = ammoList [sel_index];

			if (eq.Cost > mainScreen.owner.RawCharacter.Credits) {

				Debug.Log ("Not enough credits...");

				System.Action<ModalWindow> trigger = delegate(ModalWindow window) {
					(window as HintModalWindow).Setup(HintIcon.Yellow, "Not enough credits to purchase!");
				};
				NavigationManager._instance.ShowModalWindow(ModalID.HINT, trigger, ModalWindowMode.ON_TOP);

				return;
			}

			bought = eq;
			
			mainScreen.owner.SubtractCredits (eq.Cost);
		}

		#endregion

		#region INSTALL LOGIC
		// Installation runs only on the buy tab, and the branch is chosen by the installed list's
		// tab, which casts bought to that tab's type.
		IUpgradable sel_item = mainScreen.item.GetUpgradable ();
		
		if (tablink.index == 0) {
			
			if (mainScreen.installedListLink.tablink.index == 0) {
				//MODS//MOUNT
				
				IWeapon sel_equipment = (IWeapon) bought;
				
				if (!sel_item.Options.Contains (sel_equipment as IEquipmentOption)) {
					
					mainScreen.owner.RawCharacter.removeEquipment (sel_equipment);
					sel_item.AddOption (sel_equipment as IEquipmentOption);
					
					
				}
			}
			
			
			if (mainScreen.installedListLink.tablink.index == 1) {
				
				//MODS//UPGRADES
				IEquipmentOption sel_equipment = (IEquipmentOption) bought;
				
				// The same duplicate guard as Install: an option already on the item is not added
				// again.
				if (!sel_item.Options.Contains (sel_equipment)) {
					
					mainScreen.owner.RawCharacter.removeEquipment (sel_equipment);
					sel_item.AddOption (sel_equipment);
					
				}
				
			}
			
			
			//MODS//MODS
			if (mainScreen.installedListLink.tablink.index == 2) {
				
				IAmmunition sel_equipment = (IAmmunition) bought;
				
				// The load swap mirrors Install but goes through IMultishotRangedWeapon; the
				// bought ammunition was never added to the inventory here, so nothing is removed
				// after loading.
				var loadedConsumable = ((IMultishotRangedWeapon)sel_item).ConsumableLoaded;
				if (loadedConsumable is IAmmunition loadedAmmo)
				{
					if (loadedAmmo.InstanceID == Guid.Empty)
					{
						Debug.LogWarning("Current consumable: " + loadedAmmo.Name + " ID: " + loadedAmmo.Id + " does not have an instance ID, we are setting a new one");
						loadedAmmo.InstanceID = Guid.NewGuid();
					}
			
					mainScreen.owner.rawCharacter.addEquipment(loadedAmmo,false);
					
					try{
						((IMultishotRangedWeapon)sel_item).Unload();
					}
					catch
					{
					}
				}

				if (!((IMultishotRangedWeapon)sel_item).Load(sel_equipment))
				{
					Debug.LogError("Ammo load failure: " + sel_item.Name + " - " + sel_equipment.Name);
				}
			
			}
			
			
		}
		
		// Runs only when no early return happened, refreshing the screen after the purchase and
		// install.
		mainScreen.UpdateGUI ();
		#endregion

		

	}

	/// <summary>
	/// Looks for the first child asset tagged OVERRIDE_MESH and decodes its bytes as an image. The
	/// 4x4 texture is only a starting size, since Unity's LoadImage resizes it to the decoded
	/// image. The method returns null when there is no asset, when decoding fails, or when reading
	/// the asset throws; null Contents is raised as an exception so it is logged along with the
	/// item name.
	/// </summary>
	public Texture2D GetImage(IEquipment item){
		var image = item.GetChildren<LicensedBinaryAsset>(AssetTag.OVERRIDE_MESH, default(AssetTag))
			.FirstOrDefault();

		if (image == null) return null;

		try
		{				
			var data = image.Contents;
			if (data == null)
				throw new Exception("asset.contents is null");

			var texture = new Texture2D(4,4, TextureFormat.ARGB32, false);
			return texture.LoadImage(data) ? texture : null;
		}
		catch(Exception e){
			Log.Error("couldn't read image for equipment: [" + item.Name + "]: " + e);
			return null;
		}
		
	}
}

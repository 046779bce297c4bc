/*
 * Lists parts for the item managed by the parent ManageWeaponWindow. Two flags give four views:
 * inventory or market, and upgrades or ammunition. UpdateView builds candidates, filters them by
 * compatibility and rebuilds toggle rows from two hidden templates. In the market, candidates are
 * the equipment database or the weapons' allowed ammo. In the inventory, they are the character's
 * items plus installed parts and loaded clips. The selection lives on the manager: row toggles and
 * mode switches call SelectComponent, and the buy, sell, drop and equip buttons act on the
 * selected item. Nothing is drawn until the manager has a managed item.
 */
using System;
using System.Collections.Generic;
using com.torbelio.Traveller.utility;
using com.torbelio.Traveller.DataModel.Equipment;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System.Linq;

public class WeaponComponentsListPanel : UpdatableVC
{
    /// <summary>
    /// Both flags start false, which gives the inventory view of upgrades.
    /// </summary>
    bool isMarketMode = false;
    bool isAmmoMode = false;


    ManageWeaponWindow _manager;
    /// <summary>
    /// Looked up in parents with inactive ones included, then cached.
    /// </summary>
    ManageWeaponWindow Manager {
        get {
            if (_manager == null) {
                _manager = this.gameObject.GetComponentInParent<ManageWeaponWindow>(true);
            }
            return _manager;
        }
    }


    [SerializeField] Text _secondColumnLabel;
    Text SecondColumnLabel { get { return _secondColumnLabel; } }

    [SerializeField] Text _thirdColumnLabel;
    Text ThirdColumnLabel { get { return _thirdColumnLabel; } }

    [SerializeField] Toggle _upgradesTgl;
    Toggle UpgradesSwitch { get { return _upgradesTgl; } }

    [SerializeField] Toggle _ammoTgl;
    Toggle AmmunitionSwitch { get { return _ammoTgl; } }


    [SerializeField] Toggle _marketTgl;
    Toggle MarketSwitch { get {return _marketTgl;} }

    [SerializeField] Toggle _inventoryTgl;
    Toggle InventorySwitch { get { return _inventoryTgl; } }

    [SerializeField] Button _dropBtn;
    Button DropButton { get { return _dropBtn;} }

    [SerializeField] Button _equipBtn;
    Button EquipButton { get { return _equipBtn;} }

    [SerializeField] Button _buyBtn;
    Button BuyButton { get {return _buyBtn;} }

    [SerializeField] Button _sellBtn;
    Button SellButton { get {return _sellBtn;} }


    [SerializeField] WeaponPartToggle _marketTglTemplate;
    WeaponPartToggle MarketToggleTemplate { get { return _marketTglTemplate; } }


    [SerializeField] WeaponPartToggle _inventoryTglTemplate;
    WeaponPartToggle InventoryToggleTemplate { get { return _inventoryTglTemplate; } }

    // list items are cells in content if parent of this object
    Transform _partsContainer;
    /// <summary>
    /// Rows live under the inventory template's parent. The lookup runs once and is cached.
    /// </summary>
    Transform Table {
        get {
            if (_partsContainer == null) {
                _partsContainer = InventoryToggleTemplate.transform.parent;
            }

            return _partsContainer;
        }
    }


    public void Refresh() {
        UpdateView(); 
    }

    EquipmentDM Selected { get { return Manager.SelectedComponent; } }

    /// <summary>
    /// An item counts as equipped when it has the same template as the managed item or one of its
    /// subcomponents. Ammo also counts when it is the exact instance loaded in one of those
    /// weapons. Null logs an error and returns false.
    /// </summary>
    bool IsEquipped(EquipmentDM thingToCheck) {
        if (thingToCheck == null) {
            Log.Error("can't check if nothing is equipped");
            return false;
        }


        List<EquipmentDM> toCheck = Manager.Managed.Subcomponents();
        toCheck.Add(Manager.Managed);

        foreach(EquipmentDM installed in toCheck) {

            if (thingToCheck.IsTheSameTemplate(installed)) {
                return true;
            }

          
            // check if checked item is loaded ammo
            if (thingToCheck is AmmoDM && installed is WeaponDM) {
                AmmoDM loaded = (installed as WeaponDM).LoadedAmmo();
                if ((loaded != null) && (loaded.IsTheSameInstance(thingToCheck)))
                {
                    Debug.LogFormat("is equipped [{0}] as is the same as ammo loaded in {1} \n checkedId: {2} \n loadedId: {3} \n[equal instances?= {4}] {5}",
                        thingToCheck.Name, installed.Name,
                        thingToCheck.rawData.InstanceID,
                        loaded.rawData.InstanceID,
                        thingToCheck.rawData.InstanceID == loaded.rawData.InstanceID,
                        loaded.rawData == thingToCheck.rawData);
                    return true;
                }
            }
        }

       

        return false; 



    }

    public override void UpdateView() {

        // Returning here before base.UpdateView leaves the whole view unchanged.
        if (Manager.Managed == null) {
            Log.Warning("Can't update list view before Manager is set up");
            return;
        }

        base.UpdateView();
        // The switches are synced without callbacks, so their listeners, which clear the
        // selection, do not rerun.
        InventorySwitch.SetWithoutCallback(!isMarketMode);
        MarketSwitch.SetWithoutCallback(isMarketMode);
        // Buy and sell appear only in the market, equip and drop only in the inventory. None
        // appear without a selection.
        BuyButton.gameObject.SetActive(isMarketMode && Selected != null);
        SellButton.gameObject.SetActive(isMarketMode && Selected != null);
        EquipButton.gameObject.SetActive(!isMarketMode && Selected != null);
        DropButton.gameObject.SetActive(!isMarketMode && Selected != null);
        AmmunitionSwitch.SetWithoutCallback(isAmmoMode);
        UpgradesSwitch.SetWithoutCallback(!isAmmoMode);

        // may add level
        SecondColumnLabel.text = isMarketMode ? "" : "tech lvl";
        ThirdColumnLabel.text = isMarketMode ? "cost" : "amount";

        // dump in a list
        List<EquipmentDM> managedComponents = Manager.MangedComponents();
        List<WeaponDM> managedWeaponComponents = Manager.ManagedWeaponComponents();
   



        // database
        List<EquipmentDM> stockDb = new List<EquipmentDM>();
        // For ammo, market stock is every type allowed by each managed weapon. A type allowed by
        // two weapons is added twice.
        if (!isAmmoMode) {
            stockDb = DataModel.Equipment();
        }
        else {
            // ammoOnly
            foreach (WeaponDM weapon in managedWeaponComponents) {
                foreach (AmmoDM ammoDm in weapon.AmmoAllowed()) {
                    stockDb.Add(ammoDm); // upcast
                }
            }
        }


        // inventory
        List<EquipmentDM> invt = DataModel.Character.Inventory(true);


        // actually, gun probably needs it's subcomponents too - post process
        invt.AddRange(Manager.Managed.Subcomponents());

        // Logging only. Prints the id and name of each ammo item gathered so far.
        var justAmmo = invt.Where(s => s is AmmoDM);
        Debug.Log("INVENTORY: ");
        foreach (EquipmentDM ammo in justAmmo) {
            Debug.Log(ammo.rawData.InstanceID + " [" + ammo.Name + "]");
        }

        // add ammo clip in gun
        foreach (WeaponDM gun in Manager.ManagedWeaponComponents()) {
            // Clips loaded in the managed weapons join the list too. It now holds the character's
            // inventory, the managed item's subcomponents and the loaded ammo.
            AmmoDM ammoInGun = gun.LoadedAmmo();
            if (ammoInGun != null) {

                Debug.Log("adding clip from gun (" + gun.Name + ")...");
                Debug.Log(ammoInGun.rawData.InstanceID + " [" + ammoInGun.Name + "]");
                invt.Add(ammoInGun);
            }
        }


        // Diagnostic only. Logs an error when an instance id occurs more than once in the combined
        // list, and removes nothing.
        foreach (EquipmentDM stuff in invt) {
            int dups = invt.Where(s => s.rawData.InstanceID == stuff.rawData.InstanceID).Count();
            int real = DataModel.Character.Inventory(true).Where(s => s.rawData.InstanceID == stuff.rawData.InstanceID).Count();
            if (dups > 1) {
                Debug.LogErrorFormat("how on mars can character own {0} instaces of the same thing?!  [{1}] (there was {2} in inventory) [instanceId = ({3})]",
                    dups, stuff.Name, real, stuff.rawData.InstanceID);
            }
        }




        List<EquipmentDM> toShow = isMarketMode ? stockDb : invt;
           
        

        // chosen collects the rows to show. compatibleUpgrades holds the keys they are matched
        // against: each managed weapon's ammo category in ammo mode, otherwise every upgrade
        // category the managed components allow.
        List<EquipmentDM> chosen = new List<EquipmentDM>();
        List<string> compatibleUpgrades = new List<string>();


        // get all compatible upgrades categories for any equipped item
        if (isAmmoMode) {
            foreach(WeaponDM weaponDm in managedWeaponComponents) {
                compatibleUpgrades.Add(weaponDm.AmmoCategoryName);
            }
        }
        else {
            foreach (EquipmentDM component in managedComponents) {
                compatibleUpgrades.AddRange(component.AllowedUpgradeCategories());
            }
        }


        foreach (EquipmentDM item in toShow) {

          
            // In the market ammo view, the whole stock list is shown unfiltered and the loop ends.
            if (isAmmoMode && isMarketMode) {
                // just show all ergo, no compat. check for now
                chosen = stockDb;
                break;
            }
            // check Ammo loads
            if (isAmmoMode) {
                // An ammo item is added once for each compatible weapon, so it can appear more
                // than once.
                foreach (WeaponDM wpn in managedWeaponComponents) {
                    if (item is AmmoDM && (item as AmmoDM).IsCompatible(wpn)) {
                        chosen.Add(item);
                    }
                }
                continue;
            }



            // check if it's upgrade and is applicable to any of the equipped items

            // sampples thorught compatible (we assume here, that any upgrade will not have item-name limit)
            if (item.rawData is IEquipmentOption) {



                // In upgrades mode, only items whose raw data is an IEquipmentOption with a
                // category matching a compatibility key are kept. All other equipment is left out.
                var sample = item.rawData as IEquipmentOption;

                // jitter item is applicable if it's not filled and it's category is the one that's used by installed component
                // basically this is just to filter unrelated stuff


                if (Utility.anyCommaSeperatedMatches(compatibleUpgrades, sample.UpgradeCategories)) {
                    chosen.Add(item);
                }        

            }




        }


        // fill it on
        WeaponPartToggle prefab = isMarketMode ? MarketToggleTemplate : InventoryToggleTemplate;

        // Both templates are hidden rather than destroyed, and every other child row is destroyed.
        foreach (Transform tr in Table) {
            if (tr == MarketToggleTemplate.transform || tr == InventoryToggleTemplate.transform) {
                tr.gameObject.SetActive(false);
            }
            else {
                Destroy(tr.gameObject);
            }
        }

        foreach (EquipmentDM stuff in chosen){

            
            WeaponPartToggle toggle = Instantiate(prefab, Table);
            toggle.gameObject.SetActive(true);
            string hint = "";         
            // In the market, an item whose template matches the inventory list shows its owned
            // count, such as "(2 OWNED)". A count of 0 means the match is an installed part or a
            // loaded clip, so INSTALLED or LOADED is shown instead.
            if (isMarketMode && IsInside(stuff, invt)) { 
                int amt = Manager.Owner.InventoryCount(stuff);
                if (amt > 0)
                {
                    hint = string.Format("({0} OWNED)", amt);
                }
                else
                {
                    hint = isAmmoMode ? "(LOADED) " : "(INSTALLED) ";
                }
               
            }
            else if (IsEquipped(stuff)) {
                hint = isAmmoMode ? "(LOADED) " : "(INSTALLED) ";
            }

            
            
            toggle.SetUp(stuff, hint);
            // Turning a row on makes it the manager's selection. Turning it off clears the
            // selection.
            toggle.AddListener((bool isOn) => {

                Debug.Log("toggle listener -> isOn? = " + isOn);
                if (isOn) {
                    Manager.SelectComponent(stuff);
                }
                else {
                    Manager.SelectComponent(null); // down to vacuum
                }
                    

            });

            // Restores the check mark without firing the listener. Market rows match by template,
            // since they are database entries. Inventory rows match by instance.
            if (isMarketMode && stuff.IsTheSameTemplate(Manager.SelectedComponent)) {
                toggle.SwitchWithoutCallback(true);
            }

            if (!isMarketMode && stuff.IsTheSameInstance(Manager.SelectedComponent)) {
                toggle.SwitchWithoutCallback(true);
            }


        }

        // controllers (disable if our thing is at minimum or max level
        if (Selected != null) {
            // The label shows whether the selected item is already installed or loaded.
            Text buttonText = EquipButton.GetComponentInChildren<Text>();
            if (isAmmoMode) {
                buttonText.text = IsEquipped(Selected) ? "Unload" : "Load"; // or is current
            }
            else {
                buttonText.text = IsEquipped(Selected) ? "Uninstall" : "Install"; // or is current
            }

            if (isMarketMode ) {
                // Buy is enabled only when cash covers the cost. Sell is enabled only when the
                // owner holds at least one.
                BuyButton.interactable = Selected.Cost <= Manager.Owner.Cash;
                SellButton.interactable = Manager.Owner.InventoryCount(Selected) > 0;


            }

        }

    }

    /// <summary>
    /// Membership is by template, not by instance.
    /// </summary>
    bool IsInside(EquipmentDM thing, ICollection<EquipmentDM> set) {

        foreach(EquipmentDM inside in set) {
            if (inside.IsTheSameTemplate(thing)) {
                return true;
            }
        }

        return false;

    }

    protected override void Awake() {
        base.Awake();
        // init assets



        MarketSwitch.onValueChanged.AddListener(delegate (bool isOn) {
            // Each switch listener acts only when its switch turns on. It sets the mode flag and
            // clears the selection.
            if (isOn) {
                isMarketMode = true;
                Manager.SelectComponent(null);
            }



        });

        InventorySwitch.onValueChanged.AddListener(delegate (bool isOn) {
            if (isOn) {
                isMarketMode = false;
                Manager.SelectComponent(null);
            }




        });

        AmmunitionSwitch.onValueChanged.AddListener(delegate (bool isOn) {
            if (isOn) {
                isAmmoMode = true;
                Manager.SelectComponent(null);
            }
                

        });

        UpgradesSwitch.onValueChanged.AddListener(delegate (bool isOn) {
            if (isOn) {
                isAmmoMode = false;
                Manager.SelectComponent(null);
            }
        });



        // Adds the selected item, deducts its cost and keeps the selection.
        BuyButton.onClick.AddListener(delegate {
            DataModel.Character.AddEquipment(Selected);
            DataModel.Character.SubtractCredits(Selected.Cost);

        });

        // Drops the selected raw data, credits its cost back and clears the selection.
        SellButton.onClick.AddListener(delegate {
            DataModel.Character.DropEquipment(Selected.rawData);
            DataModel.Character.AddCredits(Selected.Cost);
            Manager.SelectComponent(null);

        });


        // An installed or loaded item is unequipped before it is dropped, and then the selection
        // is cleared.
        DropButton.onClick.AddListener(delegate {
            if (IsEquipped(Selected)) {
                Manager.UnequipSelectedComponent();
            }

            DataModel.Character.DropEquipment(Manager.SelectedComponent.rawData);
            Manager.SelectComponent(null);
        });

        // Chooses unequip or equip by IsEquipped, the same test that sets the button's label.
        EquipButton.onClick.AddListener(delegate {
            if (IsEquipped(Selected)) {
                Debug.Log("...unequipping...");
                Manager.UnequipSelectedComponent();
            }
            else
            {
                Debug.Log("...equipping...");
                Manager.EquipSelectedComponent();
            }
        });
        

    }
}

/*
 * Runs a store panel for the upgradable item held by mainScreen, listing either upgrade options or
 * battle-dress weapons, from the store catalogue (tab 0) or the owner's equipment (tab 1).
 * LoadList picks one of four loaders based on mainScreen's equipment type and the tab index. Each
 * loader rebuilds one of the four public lists using the search text, then pushes name and price
 * rows into listlink, so row i of the list is element i of that list. Purchase_Sell and Install
 * look up those lists with listlink.index, change the owner's credits, equipment and item options,
 * and then call mainScreen.UpdateGUI.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using com.torbelio.Traveller;
using com.torbelio.Traveller.DataModel.Equipment;
using com.torbelio.Traveller.utility;

public class FFD_Battledress_Store : MonoBehaviour {

	public FFD_ListControl listlink;
    public FFD_TabControl tablink;
    public Text purcSell_ButtonText_link;
    public Text install_ButtonText_link;
    public GameObject InstallButton;
    public GameObject BuyInstallButton;

    public InputField searchString;

    /// <summary>
    /// These hold the filtered rows as last shown. Purchase_Sell and Install index them with
    /// listlink.index, so they must come from the same load that filled listlink.
    /// </summary>
    public List<IEquipmentOption> upgradeStoreList = new List<IEquipmentOption>();
    public List<IEquipmentOption> upgradeCharacterList = new List<IEquipmentOption>();
    public List<IWeapon> weaponStoreList = new List<IWeapon>();
    public List<IWeapon> weaponCharacterList = new List<IWeapon>();

    public FFD_Battledress_MainScreen mainScreen;

    /// <summary>
    /// Reads the catalogue from Utility.GetAvailableOptions for the current upgradable item and
    /// keeps the entries whose name matches the search box.
    /// </summary>
    public void LoadStoreUpgrades(DataManager _dataManager) {
        // Clearing first means that any of the early returns below leaves the list with no rows.
        listlink.ClearData();

        IUpgradable item = mainScreen.item.GetUpgradable();

        if (mainScreen.item == null) {
            Debug.Log("mainScreen.item is null!"); return;
        }

        if (item == null) {
            Debug.Log("item is null!"); return;
        }
        
        if (item.AllowedUpgradeCategories == null) {
            Debug.Log("item.AllowedUpgradeCategories is null!"); return;
        }

        List<string> allowed = item.AllowedUpgradeCategories;

        List<IEquipmentOption> full_upgrade_list = Utility.GetAvailableOptions(item);

        Debug.Log("LoadStoreUpgrades: " + full_upgrade_list.Count);


        upgradeStoreList.Clear();

        string filter = searchString.text;

        for (int i = 0; i < full_upgrade_list.Count; i++)
        {
            // An empty filter keeps every entry. Otherwise the match is a case-insensitive
            // substring test: filter "ARM" becomes "arm", which is found at index 0 of "armor
            // plate", so "Armor Plate" is kept.
            if (filter == "" || full_upgrade_list[i].Name.ToLower().IndexOf(filter.ToLower()) != -1) {
                    upgradeStoreList.Add(full_upgrade_list[i]);
            } 
            
        }

        LoadUpgradeList(upgradeStoreList);

    }

    /// <summary>
    /// Builds the owner's own upgrade options. It takes the equipment entries that are
    /// IEquipmentOption, keeps those whose UpgradeCategories match the item's allowed categories
    /// through Utility.anyCommaSeperatedMatches, and drops weapons, which the weapons view lists
    /// instead.
    /// </summary>
    public void LoadInventoryUpgrades(_scripts.data_source.data_models.CharacterDM _owner)
    {
        listlink.ClearData();

        IUpgradable item = mainScreen.item.GetUpgradable();

        List<string> allowed = item.AllowedUpgradeCategories;

        List<IEquipmentOption> full_upgrade_list = mainScreen.owner.rawCharacter.Equipment
                 .Where(re => re is IEquipmentOption)
                  .Select(se => se as IEquipmentOption)
                   .ToList<IEquipmentOption>();

        full_upgrade_list = full_upgrade_list.Where(ieo => Utility.anyCommaSeperatedMatches(allowed, ieo.UpgradeCategories)).ToList<IEquipmentOption>();


        // The loop walks backwards so that RemoveAt cannot shift an unvisited entry into an index
        // already passed. For [A, W1, W2] it removes W2 at index 2, then W1 at index 1, leaving
        // [A].
        for (int i = full_upgrade_list.Count - 1; i >= 0; i--)
        {
            if (full_upgrade_list[i] is IWeapon)
                full_upgrade_list.RemoveAt(i);
        }

        Debug.Log("LoadInventoryUpgrades: " + full_upgrade_list.Count);


        upgradeCharacterList.Clear();

        string filter = searchString.text;

        for (int i = 0; i < full_upgrade_list.Count; i++)
        {
            if (filter == "" || full_upgrade_list[i].Name.ToLower().IndexOf(filter.ToLower()) != -1)
            {
                upgradeCharacterList.Add(full_upgrade_list[i]);
            }

        }

        LoadUpgradeList(upgradeCharacterList);

    }

    /// <summary>
    /// This appends rows without clearing, so callers call listlink.ClearData first. The price
    /// comes from CalculatePrice against the current item, so the same upgrade can show a different
    /// price on a different item. A price of 1500 shows as the row "Name", "Cr. 1500".
    /// </summary>
    public void LoadUpgradeList(List<IEquipmentOption> _upgradeList)
    {
        Debug.Log("LoadUpgradeList: " + _upgradeList.Count);

        for (int i = 0; i < _upgradeList.Count; i++)
        {
            IEquipmentOption upgrade = _upgradeList[i];
            IUpgradable item = mainScreen.item.GetUpgradable();
            FFD_ListControl.ListFormat l = new FFD_ListControl.ListFormat();
            int price = upgrade.CalculatePrice(item);
            string name = upgrade.Name;

            l.items = new string[] {name, "Cr. " + price };
            listlink.LoadData(l);


        }
    }

    /// <summary>
    /// Weapons use their flat Cost rather than a price worked out for the item.
    /// </summary>
    public void LoadWeaponList(List<IWeapon> _upgradeList)
    {
        
        Debug.Log("LoadWeaponList: " + _upgradeList.Count);

        for (int i = 0; i < _upgradeList.Count; i++)
        {
            IWeapon upgrade = _upgradeList[i];
            FFD_ListControl.ListFormat l = new FFD_ListControl.ListFormat();
            int price = upgrade.Cost;
            string name = upgrade.Name;

            l.items = new string[] { name, "Cr. " + price };
            listlink.LoadData(l);


        }
    }

    /// <summary>
    /// Reloads the current tab so that a changed search text takes effect.
    /// </summary>
    public void SearchUpdate() {
        LoadList(tablink.index);
    }

    /// <summary>
    /// The Install button shows only when a row is selected on the inventory tab (index 1). In
    /// every other case Buy-and-Install shows instead.
    /// </summary>
    public void ListClicked() {

        Debug.Log("List: " + listlink.index);
        if (listlink.index > -1 && tablink.index == 1) {
            InstallButton.SetActive(true);
            BuyInstallButton.SetActive(false);
        }
        else
        {
            InstallButton.SetActive(false);
            BuyInstallButton.SetActive(true);
        }
    }

    /// <summary>
    /// Refreshes the main screen before reloading, so the list is rebuilt after that refresh.
    /// </summary>
    public void TabClicked() {
        Debug.Log("Tab: " + tablink.index);
        
        mainScreen.UpdateGUI();
        LoadList(tablink.index);

    }

    /// <summary>
    /// The store weapons come from Utility.GetBattleDressWeapons for the item's battle dress. The
    /// search filter works the same way as for upgrades.
    /// </summary>
    public void LoadStoreWeapons(DataManager _dataManager)
    {
        listlink.ClearData();

        IUpgradable item = mainScreen.item.GetUpgradable();

        BattleDress bd = mainScreen.item.GetBattleDress();


        if (mainScreen.item == null)
        {
            Debug.Log("mainScreen.item is null!"); return;
        }

        if (item == null)
        {
            Debug.Log("item is null!"); return;
        }

        if (item.AllowedUpgradeCategories == null)
        {
            Debug.Log("item.AllowedUpgradeCategories is null!"); return;
        }

        List<IWeapon> full_upgrade_list = Utility.GetBattleDressWeapons(bd, true);

        Debug.Log("LoadStoreWeapons: " + full_upgrade_list.Count);


        weaponStoreList.Clear();

        string filter = searchString.text;

        for (int i = 0; i < full_upgrade_list.Count; i++)
        {
            if (filter == "" || full_upgrade_list[i].Name.ToLower().IndexOf(filter.ToLower()) != -1)
            {
                weaponStoreList.Add(full_upgrade_list[i]);
            }

        }

        LoadWeaponList(weaponStoreList);

    }

    public void LoadInventoryWeapons(_scripts.data_source.data_models.CharacterDM _owner)
    {
        listlink.ClearData();

        IUpgradable item = mainScreen.item.GetUpgradable();

        BattleDress bd = mainScreen.item.GetBattleDress();
        List<string> allowed = item.AllowedUpgradeCategories;

        // Keeps only equipment that is both a BattleDressMod and an IWeapon. It sorts by name and
        // then by tech level, so weapons with the same name appear in tech-level order.
        List<IWeapon> weaponList = mainScreen.owner.rawCharacter.Equipment
                 .Where(re => re is BattleDressMod && re is IWeapon)
                  .Select(se => se as IWeapon)
                  .OrderBy(w=>w.Name)
                  .ThenBy(w => w.TechLevel)
                   .ToList<IWeapon>();

        Debug.Log("LoadInventoryWeapons: " + weaponList.Count);


        weaponCharacterList.Clear();

        string filter = searchString.text;

        for (int i = 0; i < weaponList.Count; i++)
        {
            if (filter == "" || weaponList[i].Name.ToLower().IndexOf(filter.ToLower()) != -1)
            {
                weaponCharacterList.Add(weaponList[i]);
            }

        }

        LoadWeaponList(weaponCharacterList);
    }

    /// <summary>
    /// The two equipment-type checks and the two tab checks are separate ifs. A tab index other
    /// than 0 or 1 loads nothing and leaves the button text as it was, but ListClicked still
    /// updates the buttons.
    /// </summary>
    public void LoadList(int _i) {

        if (mainScreen.GetEquipmentType() == FFD_Battledress_MainScreen.EQUIPMENT_TYPE.UPGRADES)
        {
            if (_i == 0)
            {
                LoadStoreUpgrades(mainScreen.dataManager);
                purcSell_ButtonText_link.text = "PURCHASE";
            }
            if (_i == 1)
            {
                LoadInventoryUpgrades(mainScreen.owner);
                purcSell_ButtonText_link.text = "SELL";
            }
        }

        if (mainScreen.GetEquipmentType() == FFD_Battledress_MainScreen.EQUIPMENT_TYPE.WEAPONS)
        {
            if (_i == 0)
            {
                LoadStoreWeapons(mainScreen.dataManager);
                purcSell_ButtonText_link.text = "PURCHASE";
            }
            if (_i == 1)
            {
                LoadInventoryWeapons(mainScreen.owner);
                purcSell_ButtonText_link.text = "SELL";
            }
        }

        ListClicked();

    }

    /// <summary>
    /// An index of -1 means no row is selected, so nothing happens. Otherwise the action depends on
    /// the equipment type and the tab: tab 0 buys from the store list, tab 1 sells from the owner's
    /// list.
    /// </summary>
    public void Purchase_Sell()
    {
        if (listlink.index == -1) 
        {
            Debug.Log("Nothing Selected");
            return;
        }
        if (mainScreen.GetEquipmentType() == FFD_Battledress_MainScreen.EQUIPMENT_TYPE.UPGRADES)
        {
            if (tablink.index == 0)
            {
                IEquipmentOption upgradeToBuy = upgradeStoreList[listlink.index].Clone();

                IUpgradable upgradeItem = mainScreen.item.GetUpgradable();

                int calculatedPrice = upgradeToBuy.CalculatePrice(upgradeItem);

                // The check uses strictly greater than, so a price of 1000 with exactly 1000
                // credits is allowed and leaves 0.
                if (calculatedPrice > mainScreen.owner.RawCharacter.Credits)
                {
                    Debug.Log("Not enough credits...");
                    var ShowHint = new System.Action<ModalWindow>((window) =>
                    {
                        ((HintModalWindow)window).Setup(HintIcon.Yellow, "Not enough credits to purchase!");
                    });


                    // When credits are short, a yellow hint modal is shown and nothing else
                    // changes.
                    NavigationManager._instance.ShowModalWindow(ModalID.HINT, ShowHint);

                } else
                {
                    // A new Guid gives the bought entry its own InstanceID, distinct from the
                    // catalogue entry. Credits are taken before the entry is added to the owner's
                    // equipment.
                    upgradeToBuy.InstanceID = System.Guid.NewGuid();
                    mainScreen.owner.SubtractCredits(calculatedPrice);
                    mainScreen.owner.RawCharacter.addEquipment(upgradeToBuy);
                    mainScreen.UpdateGUI();
                }

            }

            if (tablink.index == 1)
            {
                // The sell price is recalculated against the current item, so the refund equals
                // the current purchase price for that item. The option is removed from the item
                // first and then from the owner's equipment.
                IEquipmentOption upgradeToSell = upgradeCharacterList[listlink.index];

                IUpgradable upgradeItem = mainScreen.item.GetUpgradable();

                int calculatedPrice = upgradeToSell.CalculatePrice(upgradeItem);

                mainScreen.owner.AddCredits(calculatedPrice);
                upgradeItem.RemoveOption(upgradeToSell);
                mainScreen.owner.RawCharacter.removeEquipment(upgradeToSell);
                mainScreen.UpdateGUI();

            }
        }

        if (mainScreen.GetEquipmentType() == FFD_Battledress_MainScreen.EQUIPMENT_TYPE.WEAPONS)
        {

            if (tablink.index == 0)
            {
                // Buying a weapon follows the same steps as buying an upgrade, but uses the
                // weapon's flat Cost as both the check and the charge.
                IWeapon weaponToBuy = weaponStoreList[listlink.index].Clone();

                if (weaponToBuy.Cost > mainScreen.owner.RawCharacter.Credits)
                {
                    Debug.Log("Not enough credits...");
                    var ShowHint = new System.Action<ModalWindow>((window) =>
                    {
                        ((HintModalWindow)window).Setup(HintIcon.Yellow, "Not enough credits to purchase!");
                    });


                    NavigationManager._instance.ShowModalWindow(ModalID.HINT, ShowHint);

                }
                else
                {
                    weaponToBuy.InstanceID = System.Guid.NewGuid();

                    mainScreen.owner.SubtractCredits(weaponToBuy.Cost);
                    mainScreen.owner.RawCharacter.addEquipment(weaponToBuy);
                    mainScreen.UpdateGUI();
                }
            }

            if (tablink.index == 1)
            {
                Debug.Log("Selling weapon!");
                IWeapon weaponToSell = weaponCharacterList[listlink.index];

                // The refund is the weapon's full Cost. The weapon is cast to IEquipmentOption so
                // that the item's RemoveOption can take it.
                mainScreen.owner.AddCredits(weaponToSell.Cost);
                mainScreen.item.GetUpgradable().RemoveOption(weaponToSell as IEquipmentOption);
                mainScreen.owner.RawCharacter.removeEquipment(weaponToSell);
                mainScreen.UpdateGUI();
            }
        }
    }

    /// <summary>
    /// Installing works only from the inventory tab (index 1 or above) and only with a row
    /// selected.
    /// </summary>
    public void Install() {

        if (tablink.index <= 0) {
            return;
        }

        int itemIndex = listlink.index;

        if (itemIndex == -1)
        {
            return;
        }

        List<IEquipmentOption> categoryList;


        // The source list follows the tab index of mainScreen.installedListLink: 0 uses the
        // upgrade list, anything else uses the weapon list converted to IEquipmentOption.
        // ConvertAll keeps the order, so itemIndex still points at the same entry.
        categoryList = mainScreen.installedListLink.tablink.index == 0 ? upgradeCharacterList.ConvertAll(x => x as IEquipmentOption) : weaponCharacterList.ConvertAll(x=>(IEquipmentOption)x);

        IEquipmentOption option_ieo = categoryList[itemIndex];

        IUpgradable item = mainScreen.item.GetUpgradable();

        Debug.Log("upgradable ID: " + item.InstanceID.ToString());

        // An option already in the item's Options is not added again; the method skips straight to
        // the final refresh.
        if (!item.Options.Contains(option_ieo))
        {
            Debug.Log("itemIndex: " + itemIndex);
            Debug.Log(categoryList == upgradeCharacterList ? "UpgradeCharacterList " : "WeaponCharacterList length: " + categoryList.Count);
            Debug.Log(option_ieo.InstanceID);

            // The option leaves the owner's equipment before AddOption. If AddOption fails, it is
            // put back into the equipment, so it stays in exactly one of the two places.
            mainScreen.owner.RawCharacter.removeEquipment(option_ieo);

            if (item.AddOption(option_ieo))
            {
                mainScreen.UpdateGUI();
            }
            else
            {

                mainScreen.owner.RawCharacter.addEquipment(option_ieo);
                
                Debug.Log("Unable to Install...");

                string addErrorTest = option_ieo.Name + " couldn't be added. Try removing some equipment first.";


                if (option_ieo is BattleDressMod && item is BattleDress)
                {
                    BattleDressMod mod = option_ieo as BattleDressMod;
                    BattleDress battleDress = item as BattleDress;
                    // The slot message replaces the generic one only when both are battle-dress
                    // types and the slots really fall short. A mod needing 3 slots on a suit with
                    // 2 left gives "Mod requires 3, but Suit has 2 left."
                    if (battleDress.AvailableSlots < mod.Slots)

                        addErrorTest = mod.Name + " requires " + mod.Slots + ", but " + battleDress.Name + " has " + battleDress.AvailableSlots + " left.";
                }

                var ShowHint = new System.Action<ModalWindow>((window) =>
                {
                    ((HintModalWindow)window).Setup(HintIcon.Yellow, addErrorTest);
                });


                NavigationManager._instance.ShowModalWindow(ModalID.HINT, ShowHint);

            }
        }

        // The GUI is refreshed on every path that reaches this line, including a failed or skipped
        // install.
        mainScreen.UpdateGUI();
    }


}

/*
 * Shows and edits the hardware and weapons fitted to the battledress held by mainScreen, through
 * one shared list control and a two-tab control. LoadList rebuilds the visible rows and caches the
 * matching options in hardwareList or weaponList, in row order. Uninstall, Manage and
 * ListButtonClicked then turn a selected row index back into an option through those cached lists.
 * For that reason, each change that alters the fitted options reloads the lists through
 * mainScreen.UpdateGUI or RefreshPanels, which keeps the row indices aligned with the cached
 * entries.
 */
using System.Collections.Generic;
using System.Linq;
using com.torbelio.Traveller.DataModel.Equipment;
using _scripts.character_sheet.modal_windows.combat;
using _scripts.character_sheet.modal_windows;
using _scripts.data_source.data_models;
using DG.Tweening;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using com.torbelio.Traveller.DataModel;

public class FFD_Battledress_Installed : MonoBehaviour {
    public FFD_ListControl listlink;
    public FFD_TabControl tablink;

    public Text softHard_ButtonText_link;

    public FFD_Battledress_MainScreen mainScreen;

    public List<IEquipmentOption> hardwareList;
    public List<IWeapon> weaponList;
    public GameObject guiHardwareItem;
    public GameObject guiWeaponItem;

    public void ListClicked(int _index) {
        Debug.Log("List: " + listlink.index.ToString());
        Debug.Log("List Clicked: " + _index.ToString());
    }

    /// <summary>
    /// Finds the owner's inventory entry for an equipment item. An entry matches only when both
    /// InstanceID and Id are equal. The first match is returned, and null is returned when no entry
    /// matches.
    /// </summary>
    public EquipmentDM GetWeaponDM(IEquipment item) {
        foreach (var t in mainScreen.owner.Inventory()) {
            if (t.rawData.InstanceID.Equals(item.InstanceID)) {
                if (t.rawData.Id.Equals(item.Id)) {
                    return t;
                }
            }
        }

        return null;
    }

    /// <summary>
    /// _index is a row in weaponList, so this method expects the weapons tab to have been loaded.
    /// The button names "reload" and "attack" pick an action, and any other name only refreshes the
    /// display.
    /// </summary>
    public void ListButtonClicked(int _index, string _buttonName) {
        Debug.Log("Index: " + _index.ToString() + " - Name: " + _buttonName);
        mainScreen.item.GetBattleDress();
        IWeapon weapon = weaponList[_index];
        Consumer wep = weapon as Consumer;

        NavigationManager navMan = Locator.L.Request<ReqNavigationManager, NavigationManager>(new ReqNavigationManager());

        if (_buttonName == "reload") {
            Debug.Log(_buttonName);
            // A rechargeable loaded consumable is refilled in place to MaxAmount, and no window
            // opens. A weapon that is not a Consumer, has nothing loaded, or holds a
            // non-rechargeable load goes to the reload window instead.
            if (wep != null && wep.ConsumableLoaded != null && wep.ConsumableLoaded.Rechargable) {
                Debug.Log("Recharging!");
                wep.ConsumableLoaded.CurrentAmount = wep.ConsumableLoaded.MaxAmount;
            }
            else {
                Debug.Log("Reloading!");

                navMan.ShowModalWindow(ModalID.RELOAD, (wnd) =>
                {
                    Debug.Log("calling manage window Setup() for: RELOAD" + weapon.Name);
                    ((ReloadWindow) wnd).Setup(new WeaponDM(weapon), () => mainScreen.RefreshPanels());
                }, ModalWindowMode.ON_TOP);
            }
        }

        if (_buttonName == "attack") {
            // An attack needs the battledress itself to be equipped. If it is not, a hint is shown
            // and the method returns early, which also skips the UpdateDisplayWindow call at the
            // end.
            if (!IsEquiped(mainScreen.item)) {
                Debug.Log("Not equipped...");
                System.Action<ModalWindow> action = (window) =>
                {
                    ((HintModalWindow) window).Setup(
                        HintIcon.Yellow, "You need to equip your battledress first.");
                };

                NavigationManager._instance.ShowModalWindow(ModalID.HINT, action, ModalWindowMode.ON_TOP);
                return;
            }

            Debug.Log("Attacking!");
            Debug.Log("Reloading!");

            navMan.ShowModalWindow(ModalID.ROLL_COMBAT_ATTACK, (wnd) =>
            {
                Debug.Log("calling manage window Setup() for: RELOAD" + weapon.Name);
                ((FFD_AttackWindow) wnd).Setup(0, 0, new WeaponDM(weapon),
                    () => mainScreen.RefreshPanels());
            }, ModalWindowMode.ON_TOP);
        }

        // This runs right after a modal is requested, before that modal has done anything. The
        // modal callbacks refresh the display again afterwards.
        mainScreen.UpdateDisplayWindow();
    }

    /// <summary>
    /// Compares only InstanceID against the equipped inventory of the shared data model, so
    /// mainScreen.Init must have set dataModel first.
    /// </summary>
    public bool IsEquiped(EquipmentDM item) {
        return mainScreen.dataModel.Character.InventoryEquipped()
            .Any(eq => eq.rawData.InstanceID == item.rawData.InstanceID);
    }

    public void TabClicked() {
        Debug.Log("Tab: " + tablink.index.ToString());
        mainScreen.UpdateGUI();
    }

    /// <summary>
    /// Any index other than 0 or 1 leaves the list and the button text unchanged.
    /// </summary>
    public void LoadList(int _i) {
        // 0 - Hardware
        // 1 - Weapons

        if (_i == 0) {
            LoadHardware(mainScreen.owner);
            softHard_ButtonText_link.text = "UNINSTALL";
        }


        if (_i == 1) {
            LoadWeapons(mainScreen.owner);
            softHard_ButtonText_link.text = "UNINSTALL";
        }
    }

    public void LoadHardware(CharacterDM _owner) {
        Debug.Log("LoadHardware" + guiHardwareItem.name);

        listlink.listPrefab = guiHardwareItem;

        listlink.ClearData();
        IUpgradable upgradable = mainScreen.item.GetUpgradable();
        // Walks backwards so RemoveAt does not shift entries that are still to be checked. The
        // removal acts on the copy that Options returns, so the weapons stay fitted to the item.
        hardwareList = upgradable.Options;

        // Weapons are fitted options too, and they are shown on the other tab, so they are
        // filtered out of the hardware list here.
        for (int j = hardwareList.Count - 1; j >= 0; j--) {
            if (hardwareList[j] is IWeapon) {
                hardwareList.RemoveAt(j);
            }
        }

        for (int i = 0; i < hardwareList.Count; i++) {
            var eq = hardwareList[i];
            var tempItem = new FFD_ListControl.ListFormat();
            tempItem.items = new[] {eq.Name};
            listlink.LoadData(tempItem);
        }
    }

    public void LoadWeapons(CharacterDM _owner) {
        Debug.Log("LoadWeapons" + guiWeaponItem.name);

        listlink.listPrefab = guiWeaponItem;

        listlink.ClearData();
        IUpgradable upgradable = mainScreen.item.GetUpgradable();
        weaponList = upgradable.Options
            .Where(re => re is IWeapon)
            .Select(se => se as IWeapon)
            .ToList();
        Debug.Log("Weapons Inventory Length: " + weaponList.Count.ToString());

        for (int i = 0; i < weaponList.Count; i++) {
            IWeapon wep = weaponList[i];
            IConsumer cons = wep as IConsumer;

            var tempItem = new FFD_ListControl.ListFormat();
            tempItem.items = new[] {wep.Name};
            // Each row carries two numbers. data[0] is the fill ratio CurrentAmount / MaxAmount,
            // or 0 when nothing is loaded. data[1] is 0 for a weapon that takes no consumable and
            // 1 for one that does, whether it is loaded or empty.
            tempItem.data = new float[2];
            tempItem.data[0] = 0;
            tempItem.data[1] = 0;

            if (cons == null) {
                Debug.Log(wep.Name + ": null");
                tempItem.data[0] = 0;
                tempItem.data[1] = 0;
            }
            else if (cons.ConsumableLoaded == null) {
                Debug.Log(wep.Name + ": empty");
                tempItem.data[0] = 0;
                tempItem.data[1] = 1;
            }
            else {
                Debug.Log(wep.Name + ": loaded");
                float tempPercent = cons.ConsumableLoaded.CurrentAmount / cons.ConsumableLoaded.MaxAmount;
                tempItem.data[0] = tempPercent;
                tempItem.data[1] = 1;
            }

            listlink.LoadData(tempItem);
        }
    }

    public void Uninstall() {
        // A value of -1 means no row is selected.
        int index = listlink.index;

        if (index == -1) {
            return;
        }

        IUpgradable upgradable = mainScreen.item.GetUpgradable();

        // The tab index picks which cached list the row index refers to, so the tab must not
        // change between LoadList and this call.
        if (tablink.index == 0) // hardware
        {
            IEquipmentOption item = hardwareList[index];

            upgradable.RemoveOption(item);
            // The removed option goes back into the character's equipment, so uninstalling moves
            // the item rather than deleting it.
            mainScreen.owner.RawCharacter.addEquipment(item, false);
        }

        if (tablink.index == 1) // weapons
        {
            IWeapon item = weaponList[index];

            upgradable.RemoveOption(item as IEquipmentOption);
            mainScreen.owner.RawCharacter.addEquipment(item, false);
        }

        // Rebuilds both lists, so the cached lists match the rows again after the removal.
        mainScreen.UpdateGUI();
    }

    public void Manage() {
        Debug.Log("Manage");
        int index = listlink.index;

        if (index == -1) {
            return;
        }

        IUpgradable upgradable = mainScreen.item.GetUpgradable();

        if (tablink.index == 0) // hardware
        {
            var item = hardwareList[index];

            // Only computers have a manage window. Selecting any other hardware row does nothing.
            if (item is IComputer) {
                Debug.Log("Manage computer!");
                Locator.L.Request<ReqNavigationManager, NavigationManager>(new ReqNavigationManager())
                    .ShowModalWindow(ModalID.MANAGE_COMPUTER, (wnd) =>
                    {
                        Debug.Log("calling manage window Setup() for: Computer" + item.Name);
                        ((ManageComputerWindow) wnd).Setup(EquipmentDM.Create(item), mainScreen.owner,
                            mainScreen.dataManager, () => mainScreen.UpdateGUI());
                    }, ModalWindowMode.ON_TOP);
            }
        }

        if (tablink.index == 1) // weapons
        {
            var item = weaponList[index];

            Debug.Log("Manage weapon!");
            Locator.L.Request<ReqNavigationManager, NavigationManager>(new ReqNavigationManager())
                .ShowModalWindow(ModalID.MANAGE_WEAPON, (wnd) =>
                {
                    Debug.Log("calling manage window Setup() for: Weapon" + item.Name);
                    ((ManageWeaponWindow_FFD) wnd).Setup(EquipmentDM.Create(item), mainScreen.owner,
                        mainScreen.dataManager, () => mainScreen.UpdateGUI());
                }, ModalWindowMode.ON_TOP);
        }
    }
}

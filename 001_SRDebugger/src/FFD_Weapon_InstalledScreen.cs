
/*
 * Lists what is installed on the main screen's selected item, one tab at a time: weapon
 * subcomponents, non-weapon options, or the loaded ammunition. Each load clears the list control
 * and refills it in step with a matching list field, so a row's index picks the same entry in
 * weaponList, upgradeList or ammoList, and every action here relies on that. ListClicked shows the
 * manage button only for entries that have options available. Uninstall, Manage and the per-row
 * buttons act on the selected entry, hand items back to the character or open modal windows, then
 * ask the main screen to refresh.
 */
using UnityEngine;
using UnityEngine.UI;

using com.torbelio.Traveller.DataModel.Equipment;

using System.Collections.Generic;
using _scripts.character_sheet.modal_windows;
using _scripts.character_sheet.modal_windows.combat;
using com.torbelio.Traveller.utility;

public class FFD_Weapon_InstalledScreen : MonoBehaviour
{
    public FFD_MainScreen_Weapons mainScreen;

    public FFD_TabControl tablink;
    public FFD_ListControl listlink;

    public Text uninstallButton;
    public GameObject manageButton;

    public GameObject installedWeapon_Prefab;
    public GameObject installedUpgrade_Prefab;
    public GameObject installedAmmo_Prefab;

    /// <summary>
    /// These lists are kept in the same order as the rows loaded into listlink, so listlink.index
    /// and row button indices pick the entry directly; each Load method refills only its own list.
    /// </summary>
    public List<IWeapon> weaponList = new List<IWeapon>();
    public List<IEquipmentOption> upgradeList = new List<IEquipmentOption>();
    public List<IAmmunition> ammoList = new List<IAmmunition>();

    public void LoadList()
    {
        // Tab 0 is weapons, 1 upgrades and 2 ammo; any other index loads nothing, and ListClicked
        // then sets the manage button for whatever is selected.
        if (tablink.index == 0)
        {
            LoadWeaponsList();
        }
        else if (tablink.index == 1)
        {
            LoadUpgradesList();
        }
        else if (tablink.index == 2)
        {
            LoadAmmoList();
        }

        ListClicked();
    }

    public void LoadWeaponsList()
    {
        listlink.listPrefab = installedWeapon_Prefab;

        uninstallButton.text = "UNINSTALL";

        List<IWeapon> installedWeapons = mainScreen.item.GetUpgradable().WeaponSubcomponents;
        // Null entries are removed first, walking backwards so each RemoveAt shifts only entries
        // already checked; the remaining order fixes the row order.
        for (int i = installedWeapons.Count - 1; i >= 0; i--)
        {
            if (installedWeapons[i] == null)
            {
                installedWeapons.RemoveAt(i);
            }
        }

        listlink.ClearData();
        weaponList.Clear();

        for (int i = 0; i < installedWeapons.Count; i++)
        {
            IWeapon installedWeapon = installedWeapons[i];

            weaponList.Add(installedWeapon);

            FFD_ListControl.ListFormat _data = new FFD_ListControl.ListFormat();

            string nameText = installedWeapon.Name;
            string tlText = installedWeapon.TechLevel.ToString();
            string costText = "Cr. " + installedWeapon.Cost.ToString();
            _data.items = new string[] { nameText };

            // data[1] says whether the weapon takes consumables (1) or not (0); data[0] is
            // CurrentAmount over MaxAmount of the loaded consumable, left at 0 when the weapon is
            // not an IConsumer or has nothing loaded.
            _data.data = new float[2];
            _data.data[0] = 0f;
            _data.data[1] = 0f;

            IConsumer consumer = installedWeapon as IConsumer;
            if (consumer == null)
            {
                Debug.Log(installedWeapon.Name + ": null");
                _data.data[0] = 0;
                _data.data[1] = 0f;
            }
            else
            {
                if (consumer.ConsumableLoaded == null)
                {
                    Debug.Log(installedWeapon.Name + ": empty");
                    _data.data[0] = 0;
                    _data.data[1] = 1f;//loaded
                }
                else
                {
                    Debug.Log(installedWeapon.Name + ": loaded");
                    float loaded = consumer.ConsumableLoaded.CurrentAmount / consumer.ConsumableLoaded.MaxAmount;
                    _data.data[0] = loaded;
                    _data.data[1] = 1f;//loaded
                }
            }

            listlink.LoadData(_data);
        }
    }

    public void LoadUpgradesList()
    {
        listlink.listPrefab = installedUpgrade_Prefab;

        uninstallButton.text = "UNINSTALL";

        List<IEquipmentOption> upgrades = mainScreen.item.GetUpgradable().Options;
        // Options that are also IWeapon are dropped, so this tab shows only the non-weapon
        // options.
        for (int i = upgrades.Count - 1; i >= 0; i--)
        {
            if (upgrades[i] is IWeapon)
            {
                upgrades.RemoveAt(i);
            }
        }

        listlink.ClearData();
        upgradeList.Clear();

        for (int i = 0; i < upgrades.Count; i++)
        {
            IEquipmentOption upgrade = upgrades[i];

            upgradeList.Add(upgrade);

            FFD_ListControl.ListFormat _data = new FFD_ListControl.ListFormat();

            string nameText = upgrade.Name;
            _data.items = new string[] { nameText };

            listlink.LoadData(_data);
        }
    }

    public void LoadAmmoList()
    {
        listlink.listPrefab = installedAmmo_Prefab;

        uninstallButton.text = "UNLOAD";

        listlink.ClearData();
        ammoList.Clear();

        IUpgradable con = mainScreen.item.GetUpgradable();

        // An item that is not an IConsumer cannot hold ammunition, so the list stays empty after
        // the clear above.
        if (!(con is IConsumer))
        {
            Debug.Log("It's not an ammo item!");
            return;
        }

        // The loaded consumable of any IConsumer reaching here is cast to IAmmunition. At most one
        // row results.
        IConsumable installedAmmo = ((IConsumer)con).ConsumableLoaded;

        if(installedAmmo != null)
        {
            IAmmunition ammo = (IAmmunition)installedAmmo;

            ammoList.Add(ammo);

            FFD_ListControl.ListFormat _data = new FFD_ListControl.ListFormat();

            string nameText = ammo.Name;
            _data.items = new string[] { nameText };

            listlink.LoadData(_data);
        }
    }

    public void ListClicked()
    {
        int i = listlink.index;

        Debug.Log("List: " + i);

        // The button starts hidden on every call and is shown only when a row is selected (index
        // above -1) in the weapons or upgrades tab and IsManagable finds options for it; ammo rows
        // never show it.
        manageButton.SetActive(false);

        if (i > -1)
        {
            if (tablink.index == 0)//weapons
            {
                IWeapon weapon = weaponList[i];
                if (IsManagable(weapon as IEquipmentOption))
                {
                    manageButton.SetActive(true);
                }
            }
            if (tablink.index == 1)//upgrades
            {
                IEquipmentOption option = upgradeList[i];
                if (IsManagable(option))
                {
                    manageButton.SetActive(true);
                }
            }
            if (tablink.index == 2)//ammo
            {
                manageButton.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Called on a tab change: the main screen is refreshed first, then the list is rebuilt for the
    /// new tab.
    /// </summary>
    public void TabClicked()
    {
        Debug.Log("Tab: " + tablink.index);

        mainScreen.UpdateGUI();
        LoadList();
    }

    //remove the selected item from its parent and return it to the character
    public void Uninstall()
    {
        // An index of -1 means no row is selected, so nothing is removed.
        int index = listlink.index;

        if (index == -1)
        {
            return;
        }
        IUpgradable parent = mainScreen.item.GetUpgradable();

        if (tablink.index == 0)//weapons
        {
            IWeapon weapon = weaponList[index];


            // The weapon is detached from the parent and handed back to the owning character
            // through addEquipment, as the upgrades branch does for options.
            parent.RemoveOption(weapon as IEquipmentOption);
            mainScreen.owner.RawCharacter.addEquipment(weapon, true);
        }
        else if (tablink.index == 1)//upgrades
        {
            IEquipmentOption upgrade = upgradeList[index];

            parent.RemoveOption(upgrade);
            mainScreen.owner.RawCharacter.addEquipment(upgrade, true);
        }
        else if (tablink.index == 2)//amm
        {
            // For ammo the parent item itself is cast to IConsumer; the ammunition is given to the
            // character before Unload empties the weapon, and a false result from Unload is logged
            // as an error.
            IAmmunition amm = ammoList[index];
            IConsumer weapon = (IConsumer)parent;

            mainScreen.owner.rawCharacter.addEquipment(amm, true);

            if (!weapon.Unload())
            {
                Debug.LogError("Ammo unload failure: " + parent.Name + " - " + amm.Name);
            }
        }

        mainScreen.UpdateGUI();
    }

    public void Manage()
    {
        int index = listlink.index;

        if (index == -1)
        {
            return;
        }
        if (tablink.index == 0)//weapons
        {
            IWeapon weapon = weaponList[index];

            if(IsManagable(weapon as IEquipmentOption))
            {
                Debug.Log("Manage Sub-weapon!");

                // Only a managable weapon opens a window; the callback casts the opened window and
                // passes it the weapon wrapper, owner, data manager and RefreshPanels.
                Locator.L.Request<ReqNavigationManager, NavigationManager>(new ReqNavigationManager()).ShowModalWindow(ModalID.MANAGE_WEAPON, (wnd) =>
                {
                    Debug.Log("calling manage window Setup() for: RELOAD" + weapon.Name);
                    ((ManageWeaponWindow_FFD)wnd).Setup(new WeaponDM(weapon), mainScreen.owner, mainScreen.dataManager, mainScreen.RefreshPanels);
                }, ModalWindowMode.ON_TOP);
            }
        }
        else if (tablink.index == 1)//upgrades
        {
            IEquipmentOption upgrade = upgradeList[index];

            if (IsManagable(upgrade))
            {
                Debug.Log("Manage Upgrade!");

                // Among managable upgrades only an IComputer opens a window; other managable
                // upgrades reach the UpdateGUI call below without one.
                if(upgrade is IComputer)
                {
                    Debug.Log("Manage computer!");
                    Locator.L.Request<ReqNavigationManager, NavigationManager>(new ReqNavigationManager()).ShowModalWindow(ModalID.MANAGE_COMPUTER, (wnd) =>
                    {
                        Debug.Log("calling manage window Setup() for: Computer" + upgrade.Name);
                        ((ManageComputerWindow)wnd).Setup(EquipmentDM.Create(upgrade), mainScreen.owner, mainScreen.dataManager, mainScreen.UpdateGUI);
                    }, ModalWindowMode.ON_TOP);
                }
            }

        }

        mainScreen.UpdateGUI();
    }

    /// <summary>
    /// _index is the row whose button was pressed and must be a valid weaponList index, since the
    /// weapon is read before the button name is checked; "reload" and "attack" are matched exactly,
    /// and any other name only reaches the final refresh.
    /// </summary>
    public void ListButtonClicked(int _index, string _buttonName)
    {
        Debug.Log("Index: " + _index + " - Name: " + _buttonName);
        IWeapon weapon = mainScreen.item.GetWeapon();
        var item = mainScreen.item;
        IWeapon installed = weaponList[_index];
        // The cast is to the Consumer type rather than the IConsumer interface used elsewhere, so
        // a weapon implementing only the interface leaves consumer null and takes the
        // reload-window path.
        Consumer consumer = installed as Consumer;


        NavigationManager nav = Locator.L.Request<ReqNavigationManager, NavigationManager>(new ReqNavigationManager());

        if (_buttonName == "reload")
        {
            Debug.Log(_buttonName);

            if (consumer != null && consumer.ConsumableLoaded != null)
            {
                // A rechargeable load is refilled in place by setting CurrentAmount to MaxAmount,
                // with no window; a non-rechargeable load opens the reload window.
                if (consumer.ConsumableLoaded.Rechargable)
                {
                    Debug.Log("Recharging!");
                    consumer.ConsumableLoaded.CurrentAmount = consumer.ConsumableLoaded.MaxAmount;
                }
                else
                {
                    Debug.Log("Reloading!");

                    nav.ShowModalWindow(ModalID.RELOAD, (wnd) =>
                    {
                        Debug.Log("calling manage window Setup() for: RELOAD" + installed.Name);
                        ((ReloadWindow)wnd).Setup(new WeaponDM(installed), mainScreen.RefreshPanels);
                    }, ModalWindowMode.ON_TOP);
                }
            }
            else
            {
                // With no Consumer or nothing loaded, the reload window is opened as well.
                Debug.Log("Reloading!");

                nav.ShowModalWindow(ModalID.RELOAD, (wnd) =>
                {
                    Debug.Log("calling manage window Setup() for: RELOAD" + installed.Name);
                    ((ReloadWindow)wnd).Setup(new WeaponDM(installed), mainScreen.RefreshPanels);
                }, ModalWindowMode.ON_TOP);
            }
        }
        if (_buttonName == "attack")
        {
            Debug.Log("Attacking!");

            Debug.Log("Reloading!");

            nav.ShowModalWindow(ModalID.ROLL_COMBAT_ATTACK, (wnd) =>
            {
                Debug.Log("calling manage window Setup() for: RELOAD" + installed.Name);
                ((FFD_AttackWindow)wnd).Setup(0, 0, new WeaponDM(installed), mainScreen.RefreshPanels);
            }, ModalWindowMode.ON_TOP);
        }

        mainScreen.UpdateDisplayWindow();
    }

    bool IsManagable(IEquipmentOption _item)
    {
        // Only IUpgradable items can be managed, and only when GetAvailableOptions returns a
        // non-null, non-empty list; a null argument fails the type test and gives false.
        if(_item is IUpgradable)
        {
            IReadOnlyList < IEquipmentOption > available = Utility.GetAvailableOptions(_item as IUpgradable, false);

            if(available != null && available.Count > 0)
            {
                return true;
            }
        }

        return false;
    }
}

/*
 * Drives the weapon management screen: it fills the inherited context, loads the store and
 * installed panels, and draws a summary of the item's weapon with its damage, range, traits and
 * ammunition. UpdateGUI repeats the same four steps as Init, so calling it again shows any change
 * to the item. Fire opens an attack window and hands it RefreshPanels, which that window can call
 * to redraw everything. Drawing the summary can also unload a spent consumable that is not
 * rechargeable, so a redraw may change the weapon's state.
 */
using System;
using _scripts.character_sheet.modal_windows.combat;
using _scripts.data_source.data_models;
using com.torbelio.Traveller;
using com.torbelio.Traveller.DataModel;
using com.torbelio.Traveller.DataModel.Equipment;
using com.torbelio.Traveller.utility;
using UnityEngine;
using UnityEngine.UI;

public class FFD_MainScreen_Weapons : FFD_MainScreen_Core
{
    public ManageWeaponWindow_FFD managerLink;
    public FFD_Weapon_StoreScreen storeListLink;
    public FFD_Weapon_InstalledScreen installedListLink;
    public FFD_Weapon_EditScreen editScreen;

    public Text weaponName;
    public Text weaponDescription;
    public Text weaponDamage;
    public Text weaponRange;
    public Text weaponTraits;
    public Text weaponAmmoName;
    public Computer_Bandwidth_Display weaponAmmoMeter;
    public RawImage weaponImage;

    public void Init(EquipmentDM _item, CharacterDM _owner, DataManager _dataManager)
    {
        item = _item;
        owner = _owner;
        dataManager = _dataManager;
        dataModel = Locator.L.Request<ReqSharedDataModel, IDataModel>(new ReqSharedDataModel());

        storeListLink.LoadList();
        installedListLink.LoadList();
        UpdateDisplayWindow();
        storeListLink.UpdateStoreWindow();
    }

    public void DisplayData()
    {
        var navManager = Locator.L.Request<ReqNavigationManager, NavigationManager>(new ReqNavigationManager());
        string traitsStr = string.IsNullOrEmpty(item.Traits) ? "" : "Traits: " + item.Traits + "\n";
        System.Action<ModalWindow> windowOp = (window) =>
        {
            var modalWindow = (DescriptionModalWindow) window;
            modalWindow.Setup(item.Name, "\n" + item.StatsDescription() + "\n" + traitsStr + "\n" + item.Description);
        };
        navManager.ShowModalWindow(ModalID.DESCRIPTION, windowOp, ModalWindowMode.ON_TOP);
    }

    public void UpdateGUI()
    {
        storeListLink.LoadList();
        installedListLink.LoadList();
        UpdateDisplayWindow();
        storeListLink.UpdateStoreWindow();
    }

    /// <summary>
    /// The weapon is tested against each interface separately because one weapon can be ranged,
    /// multishot and a consumer at once. Each reference that does not match stays null, and the
    /// later branches skip it.
    /// </summary>
    public void UpdateDisplayWindow()
    {
        IWeapon weapon = item.GetWeapon();
        IRangedWeapon rangedWeapon = null;
        IMultishotRangedWeapon multishotWeapon = null;
        IConsumer consumer = null;

        if (weapon is IRangedWeapon)
            rangedWeapon = weapon as IRangedWeapon;
        if (weapon is IMultishotRangedWeapon)
            multishotWeapon = weapon as IMultishotRangedWeapon;
        if (weapon is IConsumer)
        {
            consumer = weapon as IConsumer;
            // The ammo meter is visible only for consumers; a null weapon also fails this test, so
            // the meter is hidden.
            weaponAmmoMeter.gameObject.SetActive(true);
        }
        else { weaponAmmoMeter.gameObject.SetActive(false); }

        if (weapon != null)
        {
            weaponImage.texture = item.Image();
            if (weaponImage.texture == null)
                weaponImage.texture = Texture2D.blackTexture;

            weaponName.text = weapon.Name;
            weaponDescription.text = weapon.Description;
            weaponDamage.text = Utility.GetDamageString(weapon);
            // Range defaults to "---" and is replaced only for ranged weapons.
            weaponRange.text = "---";
            weaponTraits.text = weapon.Traits;

            int ammoCount = 0;
            int ammoMax = 0;

            // Capacity is the meter's maximum. It stays 0 for weapons that are not multishot, so
            // such a consumer shows its count against 0.
            if (multishotWeapon != null)
                ammoMax = multishotWeapon.Capacity;

            if (rangedWeapon != null)
                weaponRange.text = rangedWeapon.RangeInMeters.ToString();

            // Unlimited ammunition is checked first and passes -1, -1 to the meter, even when a
            // consumable is loaded.
            if (multishotWeapon != null && multishotWeapon.UnlimitedAmmunition)
            {
                weaponAmmoName.text = "";
                weaponAmmoMeter.SetValue(-1, -1);
            }
            else if (consumer != null && consumer.ConsumableLoaded!=null)
            {
                // Example: a multishot weapon with Capacity 30 whose loaded magazine has 12 left
                // shows 12 of 30 under the magazine's name.
                weaponAmmoName.text = consumer.ConsumableLoaded.Name;
                ammoCount = consumer.ConsumableLoaded.CurrentAmount;
                weaponAmmoMeter.SetValue(ammoCount, ammoMax);
            }
            else
            {
                weaponAmmoName.text = "";
                weaponAmmoMeter.SetValue(0, 0);
            }
            // This runs after the meter is drawn, so an empty consumable is still shown at 0 on
            // this pass. Unloading needs a loaded consumable at or below zero, limited ammunition
            // and a consumable that is not rechargeable.
            if (consumer != null && consumer.ConsumableLoaded!=null)
                if (consumer.ConsumableLoaded.CurrentAmount <= 0)
                    if (!consumer.UnlimitedAmmunition)
                        if (!consumer.ConsumableIsRechargable)
                        {
                            //Get rid of an empty magazine/battery/etc
                            consumer.Unload();
                        }
        }
    }

    public void OpenEdit()
    {
        Debug.Log("OpenSkills");
        editScreen.gameObject.SetActive(true);
        editScreen.Init(item);
        UpdateGUI();
    }

    public void CloseEdit(bool _saved)
    {
        Debug.Log("CloseEdit");
        editScreen.gameObject.SetActive(false);
        UpdateGUI();
    }

    /// <summary>
    /// Returns the installed panel's tab index.
    /// </summary>
    public int GetEquipmentType()
    {
        return installedListLink.tablink.index;
    }

    /// <summary>
    /// Opens the combat attack modal on top of the screen and hands it the item and RefreshPanels.
    /// </summary>
    public void Fire()
    {
        Debug.Log("Fire!");
        var navManager = Locator.L.Request<ReqNavigationManager, NavigationManager>(new ReqNavigationManager());
        navManager.ShowModalWindow(ModalID.ROLL_COMBAT_ATTACK, (wnd) =>
        {
            Debug.Log("calling manage window Setup() for: AttackWindow" + item.Name);
            ((FFD_AttackWindow)wnd).Setup(0,0,item, RefreshPanels);
        }, ModalWindowMode.ON_TOP);

    }

    /// <summary>
    /// UpdateDisplayWindow runs again inside UpdateGUI, so if the first pass unloaded a spent
    /// consumable, the second pass already draws the meter with nothing loaded.
    /// </summary>
    public void RefreshPanels()
    {
        UpdateDisplayWindow();
        UpdateGUI();
    }
}

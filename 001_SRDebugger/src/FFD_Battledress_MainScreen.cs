/*
 * Drives the battledress management screen. Init stores the item, owner and data manager, fetches
 * the shared data model, and loads tab 0 in both the store and installed lists. Init must run
 * before the other methods, since they all read item or owner. UpdateGUI reloads both lists at
 * their current tabs and then redraws the stat panel. The installed list, the edit screen and
 * modal callbacks call back into it after each change.
 */
using com.torbelio.Traveller.DataModel.Equipment;
using _scripts.character_sheet.modal_windows;
using _scripts.data_source.data_models;
using UnityEngine;
using UnityEngine.UI;

public class FFD_Battledress_MainScreen : MonoBehaviour {
    [HideInInspector] public EquipmentDM item, selectedComponent;

    [HideInInspector] public CharacterDM owner;

    [HideInInspector] public com.torbelio.Traveller.DataManager dataManager;
    [HideInInspector] public IDataModel dataModel;


    public ManageBattledressWindow managerLink;

    public FFD_Battledress_Store storeListLink;

    public FFD_Battledress_Installed installedListLink;

    public Computer_Bandwidth_Display slotsLink;

    public Text nameTextLink;
    public Text descriptionTextLink;
    public RawImage imageLink;

    public Text protectionLink;
    public Text techlevelLink;
    public Text strengthLink;
    public Text dexterityLink;
    public Text powerLink;

    public FFD_SkillScreen skillScreen;
    public FFD_Battledress_Edit editScreen;
    public FFD_Computer_SpecialScreen specialScreen;

    public void Init(EquipmentDM _item, CharacterDM _owner,
        com.torbelio.Traveller.DataManager _dataManager) {
        item = _item;
        owner = _owner;
        dataManager = _dataManager;

        dataModel = Locator.L.Request<ReqSharedDataModel, IDataModel>(
            new ReqSharedDataModel());

        storeListLink.LoadList(0);
        installedListLink.LoadList(0);

        skillScreen.gameObject.SetActive(false);
        editScreen.gameObject.SetActive(false);
        UpdateDisplayWindow();
    }

    public void DisplayData() {
        NavigationManager navMan =
            Locator.L.Request<ReqNavigationManager, NavigationManager>(
                new ReqNavigationManager());

        // The traits line and its trailing newline are added only when Traits is non-empty, so an
        // item with no traits gets no blank "Traits:" label.
        string traits = string.IsNullOrEmpty(item.Traits) ? "" : "Traits: " + item.Traits + "\n";


        System.Action<ModalWindow> action = (window) =>
        {
            ((DescriptionModalWindow) window).Setup(item.Name,
                "\n" + item.StatsDescription() + "\n" + traits + "\n" + item.Description);
        };

        navMan.ShowModalWindow(ModalID.DESCRIPTION, action, ModalWindowMode.ON_TOP);
    }

    public void UpdateGUI() {
        storeListLink.LoadList(storeListLink.tablink.index);
        installedListLink.LoadList(installedListLink.tablink.index);

        UpdateDisplayWindow();
    }

    /// <summary>
    /// UpdateGUI also ends with UpdateDisplayWindow, so the stat panel is redrawn twice here.
    /// </summary>
    public void RefreshPanels() {
        UpdateDisplayWindow();
        UpdateGUI();
    }

    public void UpdateDisplayWindow() {
        IUpgradable battledress = item.GetUpgradable();
        BattleDress bd = item.GetBattleDress();

        // The panel is filled only when the item is upgradable. bd is then read with no null
        // check, so it must also be present.
        if (battledress != null) {
            imageLink.texture = item.Image();

            if (imageLink.texture == null) {
                imageLink.texture = Texture2D.blackTexture;
            }

            nameTextLink.text = battledress.Name;
            descriptionTextLink.text = battledress.Description;
            protectionLink.text = bd.ProtectionKinetic.ToString();
            techlevelLink.text = bd.TechLevel.ToString();
            strengthLink.text = bd.statBonus("str").ToString();
            dexterityLink.text = bd.statBonus("dex").ToString();
            powerLink.text = bd.ProtectionRadiation.ToString();

            // The display is given used and total slots. For example, 10 total with 4 available
            // shows 6 of 10.
            slotsLink.SetValue(bd.TotalSlots - bd.AvailableSlots, bd.TotalSlots);
        }
    }

    public void OpenEdit() {
        Debug.Log("OpenEdit");
        editScreen.gameObject.SetActive(true);
        editScreen.Init(item);
        UpdateGUI();
    }

    public void CloseEdit(bool _saved) {
        Debug.Log("CloseEdit");
        editScreen.gameObject.SetActive(false);
        UpdateGUI();
    }

    public enum EQUIPMENT_TYPE { UPGRADES = 0, WEAPONS = 1 }

    public EQUIPMENT_TYPE GetEquipmentType() {
        //0 - hardware
        //1 - weapons

        return (EQUIPMENT_TYPE) installedListLink.tablink.index;
    }

    public void OpenHardware() {
        // Selects installed tab 1, which LoadList loads as weapons, and then reloads both lists.
        installedListLink.tablink.TabClicked(1);
        UpdateGUI();
    }

    public void OpenSoftware() {
        installedListLink.tablink.TabClicked(0);
        UpdateGUI();
    }
}

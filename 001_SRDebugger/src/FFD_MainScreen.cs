/*
 * Coordinates the computer management screen: it holds the equipment item, its owner and the data
 * sources, and drives the two list panels, the bandwidth meter and the skill, edit and special
 * sub-screens. Init stores the context, loads tab 0 of both lists and hides the skill and edit
 * screens, leaving the special screen as it is. Opening or closing a sub-screen ends in UpdateGUI,
 * which reloads both lists at their current tab and redraws the computer summary. Lists and
 * sub-screens read the public item, owner, dataManager and dataModel fields, so Init has to run
 * first.
 */
using System;
using _scripts.data_source.data_models;
using com.torbelio.Traveller;
using com.torbelio.Traveller.DataModel;
using com.torbelio.Traveller.DataModel.Equipment;
using com.torbelio.Traveller.utility;
using UnityEngine;
using UnityEngine.UI;

public class FFD_MainScreen : MonoBehaviour
{
    [HideInInspector] public EquipmentDM item;
    [HideInInspector] public EquipmentDM selectedComponent;
    [HideInInspector] public CharacterDM owner;
    [HideInInspector] public DataManager dataManager;
    [HideInInspector] public IDataModel dataModel;

    public ManageComputerWindow managerLink;
    public FFD_SoftwareList softwareListLink;
    public FFD_InstalledList installedListLink;
    public Computer_Bandwidth_Display bandwidthLink;
    public Text nameTextLink;
    public Text descriptionTextLink;
    public RawImage imageLink;
    public Text protectionLink;
    public Text techlevelLink;
    public Text strengthLink;
    public Text dexterityLink;
    public Text powerLink;
    public FFD_SkillScreen skillScreen;
    public FFD_EditScreen editScreen;
    public FFD_Computer_SpecialScreen specialScreen;
    

    public void Init(EquipmentDM _item, CharacterDM _owner, DataManager _dataManager)
    {
        item = _item;
        owner = _owner;
        dataManager = _dataManager;
        // The shared data model is fetched from the service locator; the skill screen reads skill
        // categories from it.
        dataModel = Locator.L.Request<ReqSharedDataModel, IDataModel>(new ReqSharedDataModel());

        softwareListLink.LoadList(0);
        installedListLink.LoadList(0);
        skillScreen.gameObject.SetActive(false);
        editScreen.gameObject.SetActive(false);
        UpdateComputer();
    }

    public void DisplayData()
    {
        var navManager = Locator.L.Request<ReqNavigationManager, NavigationManager>(new ReqNavigationManager());
        // The traits line is added only when the item has traits, so an item without traits shows
        // no "Traits:" label.
        string traitsStr = string.IsNullOrEmpty(item.Traits) ? "" : "Traits: " + item.Traits + "\n";
        // This setup delegate runs on the window the navigation manager shows, which is cast to a
        // description window.
        Action<ModalWindow> windowOp = (window) =>
        {
            var modalWindow = (DescriptionModalWindow) window;
            modalWindow.Setup(item.Name, "\n" + item.StatsDescription() + "\n" + traitsStr + "\n" + item.Description);
        };
        navManager.ShowModalWindow(ModalID.DESCRIPTION, windowOp, ModalWindowMode.ON_TOP);
    }

    public void UpdateGUI()
    {
        softwareListLink.LoadList(softwareListLink.tablink.index);
        installedListLink.LoadList(installedListLink.tablink.index);
        UpdateComputer();
    }

    /// <summary>
    /// Does nothing when the item has no computer. The meter shows used bandwidth, Rating minus
    /// AvailableRating, against Rating: for example, Rating 5 with 2 available shows 3 of 5.
    /// </summary>
    public void UpdateComputer()
    {
        IComputer computer = item.GetComputer();
        if (computer != null)
        {
            bandwidthLink.SetValue(computer.Rating - computer.AvailableRating, computer.Rating);

            imageLink.texture = item.Image();
            // A missing image falls back to a black texture instead of leaving the RawImage empty.
            if (imageLink.texture == null)
                imageLink.texture = Texture2D.blackTexture;
            nameTextLink.text = computer.Name;
            descriptionTextLink.text = computer.Description;
        }
    }

    /// <summary>
    /// The program is unloaded from the computer while its skill is being chosen. CloseSkills loads
    /// it back only when it is given a program, and the skill screen's Cancel passes null after
    /// returning the program to the owner's equipment.
    /// </summary>
    public void OpenSkills(Software _skillProgram)
    {
        Debug.Log("OpenSkills");

        skillScreen.gameObject.SetActive(true);
        IComputer computer = item.GetComputer();
        computer.UnloadSoftware(_skillProgram);
        skillScreen.Init(_skillProgram);
        UpdateGUI();
    }

    public void OpenEdit()
    {
        Debug.Log("OpenSkills");

        editScreen.gameObject.SetActive(true);
        editScreen.Init(item);
        UpdateGUI();
    }

    public void OpenSpecial(SpecializedComputer _option)
    {
        Debug.Log("OpenSkills");

        specialScreen.gameObject.SetActive(true);
        specialScreen.Init(_option);
        UpdateGUI();
    }

    public void CloseSkills(IEmbeddedSkill _skillProgram)
    {
        Debug.Log("CloseSkills");
        if (_skillProgram != null)
            item.GetComputer().LoadSoftware(_skillProgram as Software);
        skillScreen.gameObject.SetActive(false);
        UpdateGUI();
    }

    /// <summary>
    /// _saved is not read; the edit screen is hidden and the panels are reloaded.
    /// </summary>
    public void CloseEdit(bool _saved)
    {
        Debug.Log("CloseEdit");

        editScreen.gameObject.SetActive(false);
        UpdateGUI();
    }

    public void CloseSpecial(SpecializedComputer _option)
    {
        Debug.Log("CloseEdit");

        specialScreen.gameObject.SetActive(false);
        UpdateGUI();
    }

    /// <summary>
    /// Returns the installed list's tab: 0 for software, 1 for hardware.
    /// </summary>
    public int GetEquipmentType()
    {
        return installedListLink.tablink.index;
    }

    /// <summary>
    /// The tab is switched before reloading because UpdateGUI reads the tab index to choose what to
    /// load.
    /// </summary>
    public void OpenHardware()
    {
        installedListLink.tablink.TabClicked(1);
        UpdateGUI();
    }

    public void OpenSoftware()
    {
        installedListLink.tablink.TabClicked(0);
        UpdateGUI();
    }
}

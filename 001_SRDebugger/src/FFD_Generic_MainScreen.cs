/*
 * Hosts the generic management window for one upgradable item and its owner. Init stores the item,
 * owner and data manager, gets the shared data model from the locator, loads the store and
 * installed lists, hides the skill and edit screens and fills the header. Child screens call
 * UpdateGUI after each change. It reloads both lists for their current tabs and redraws the name,
 * description and image.
 */
using System;
using UnityEngine;

using UnityEngine.UI;
using UnityEngine.Events;



using com.torbelio.Traveller;


using com.torbelio.Traveller.DataModel.Equipment;
using com.torbelio.Traveller.DataModel;

using _scripts.data_source.data_models;

public class FFD_Generic_MainScreen : MonoBehaviour
{
	
	[HideInInspector]
	public EquipmentDM item;
	[HideInInspector]
	public EquipmentDM selectedComponent;

	
	[HideInInspector]
	public CharacterDM owner;
	
	[HideInInspector]
	public com.torbelio.Traveller.DataManager dataManager;
	
	[HideInInspector]
	public IDataModel dataModel;
	
	
	public ManageGenericWindow managerLink;
	
	public FFD_General_Store storeListLink;
	public FFD_General_Installed installedListLink;
	
	
	public Computer_Bandwidth_Display bandwidthLink;
	

	
	public Text nameTextLink;
	public Text descriptionTextLink;
	public RawImage imageLink;
	
	public FFD_SkillScreen skillScreen;
	
	public FFD_Generic_EditScreen editScreen;
	
	public FFD_Computer_SpecialScreen specialScreen;
	
	public void Init(EquipmentDM _item, CharacterDM _owner, com.torbelio.Traveller.DataManager _dataManager)
	{
		item = _item;
		
		owner = _owner;
		dataManager = _dataManager;
		 // Checking Data Model
         dataModel = Locator.L.Request<ReqSharedDataModel, IDataModel>(new ReqSharedDataModel());
		 
		 // Both lists load for index 0 at start.
		 storeListLink.LoadList(0);
		 installedListLink.LoadList(0);
		
		 skillScreen.gameObject.SetActive(false);
		 editScreen.gameObject.SetActive(false);
		 
		 
		 UpdateDisplayWindow();
	}
	
	public void DisplayData()
	{
		var nav = Locator.L.Request<ReqNavigationManager, NavigationManager>(new ReqNavigationManager());

        // The traits line is left out when Traits is null or empty. The modal text is then a blank
        // line, the stats, a blank line and the description.
        string traits = string.IsNullOrEmpty(item.Traits) ? "" : "Traits: " + item.Traits + "\n";
		
		
        Action<ModalWindow> descriptionSetup = (window) => {
            ((DescriptionModalWindow)window).Setup(item.Name, "\n" + item.StatsDescription() + "\n" + traits + "\n" + item.Description);
        };
        nav.ShowModalWindow(ModalID.DESCRIPTION, descriptionSetup,ModalWindowMode.ON_TOP);
		
	}

	public void UpdateGUI()
	{
		storeListLink.LoadList(storeListLink.tablink.index);
		installedListLink.LoadList(installedListLink.tablink.index);
		
		UpdateDisplayWindow();
	}
	
	public void UpdateDisplayWindow()
	{
		// Nothing is redrawn when the item has no upgradable part. The image falls back to the
		// black texture when the item returns none.
		IUpgradable ugrade = item.GetUpgradable();
		if(ugrade != null)
		{
			imageLink.texture = item.Image();
            if ( imageLink.texture == null)
            {
                imageLink.texture = Texture2D.blackTexture;
            }
			nameTextLink.text = ugrade.Name;
			descriptionTextLink.text = ugrade.Description;
		}
	}
	
	public void OpenEdit()
	{
		Debug.Log("OpenEdit");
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
	/// Reports the installed list's current tab index as the equipment type.
	/// </summary>
	public int GetEquipmentType()
	{
		return installedListLink.tablink.index;
	}
	
	/// <summary>
	/// Switches the installed list to tab 1 before refreshing, so UpdateGUI loads the list for the
	/// new tab.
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

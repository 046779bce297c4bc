/*
 * Shows an item's name, description and image on a skill screen and passes the skill the user
 * picks back to whoever opened the window. Setup stores the item, owner, data manager and an
 * optional callback, then fills the skill screen. OpenSkills activates and refills the screen.
 * CloseSkills hides it, hands the chosen ISkill to the callback, refreshes all screens and closes
 * the window. The close button closes without invoking _SkillResponseCallback.
 */
using System;
using com.torbelio.Traveller;
using com.torbelio.Traveller.DataModel;
using UnityEngine;
using UnityEngine.UI;
using _scripts.data_source.data_models;
using _scripts.character_sheet.modal_windows.combat;



public class ManageSkillWindow : ModalWindowInstant {

	public EquipmentDM item;
	public EquipmentDM selectedComponent;
	public CharacterDM owner;

	[SerializeField] private Button _closeButton;
    public com.torbelio.Traveller.DataManager dataManager;
	private System.Action<ISkill> _SkillResponseCallback;

    private WeaponComponentDescriptionPanel _componentDescr;
	/// <summary>
	/// Caches the first child panel found, inactive children included. A destroyed panel reads as
	/// null in Unity and is looked up again.
	/// </summary>
	private WeaponComponentDescriptionPanel ComponentDescriptionPanel {
		get {
			if (_componentDescr == null) {
				_componentDescr = GetComponentInChildren<WeaponComponentDescriptionPanel> (true);
			}
			return _componentDescr;
		}
	}

	private ManagedWeaponPanel _mainDescr;
	private ManagedWeaponPanel WeaponDescriptionPanel {
		get {
			if (_mainDescr == null) {
				_mainDescr = GetComponentInChildren<ManagedWeaponPanel> (true);
			}
			return _mainDescr;
		}
	}

	private WeaponComponentsListPanel _componentsList;

	/// <summary>
	/// No includeInactive flag here, so only an active list panel is found.
	/// </summary>
	private WeaponComponentsListPanel ComponentsListPanel {
		get {
			if (_componentsList == null) {
				_componentsList = GetComponentInChildren<WeaponComponentsListPanel> ();
			}
			return _componentsList;
		}
	}

	private Button CloseBtn{
		get{ return _closeButton; }
	}

	public void Setup(EquipmentDM _equipmentItem, CharacterDM _owner, com.torbelio.Traveller.DataManager _dataManager, System.Action<ISkill> _callback = null)
	{
		Debug.Log("Loading Item: " + _equipmentItem);
		item = _equipmentItem;
		owner = _owner;
        dataManager = _dataManager;
		
		// The callback defaults to null; CloseSkills then reports the chosen skill to no one.
		_SkillResponseCallback = _callback;
		
		RefreshPanels ();
		InitMainScreen ();
	}

    public FFD_SkillScreenWindow skillScreen;

	public void InitMainScreen(){
		// item must be non-null: Setup assigns it just before this call, so a null item throws
		// here. Both calls to skillScreen.Init in this class pass an empty string as the last
		// argument.
		skillScreen.Init(item.Name, item.Description, item.Image(), "");
	}

	public void SelectComponent(EquipmentDM _selectedComponent){
		Debug.Log ("Selected Component: " + _selectedComponent);
		selectedComponent = _selectedComponent;
		RefreshPanels ();
	}

	public void RenameManaged(string _newName){		
		Debug.LogWarning ("NOT_IMPLEMNETED: RenameManaged weapon");
	}

	public void EquipSelectedComponent(){

		Debug.LogWarning("NOT_IMPLEMENTED: Equipping stuff");
	}

	public void UnequipSelectedComponent(){

		Debug.LogWarning("NOT_IMPLEMENTED: removing subcomponents");
	}

	public void OpenSkills(){
		Debug.Log("OpenSkills");
		skillScreen.gameObject.SetActive(true);
		skillScreen.Init(item.Name, item.Description, item.Image(), "");
	}

	/// <summary>
	/// Order matters: the callback receives the skill before the screens update and before the
	/// window closes, and the argument is passed on as is, null included.
	/// </summary>
	public void CloseSkills(ISkill _skillProgram){
		Debug.Log("CloseSkills");
		skillScreen.gameObject.SetActive(false);
		_SkillResponseCallback?.Invoke(_skillProgram);
		FFD_MasterLink.Instance.UpdateAllScreens ();
		OnCloseBtn();
	}

	protected override void Awake(){
		base.Awake ();
		CloseBtn.onClick.AddListener (() => {
			OnCloseBtn ();
			FFD_MasterLink.Instance.UpdateAllScreens ();
		});
	}

	public void RefreshPanels(){
		Debug.Log ("refreshing panels in weapon managment window, managed stuff set?= " + (item != null));
	}

}

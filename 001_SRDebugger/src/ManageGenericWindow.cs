/*
 * Binds an equipment item, its owner and a data manager to a generic main screen assigned in the
 * inspector. Setup stores the three values, logs via RefreshPanels whether an item is set, then
 * calls InitMainScreen. So mainScreen must be assigned, and Setup called, before the screen shows
 * the item. The close button closes the window first and then has FFD_MasterLink update all
 * screens.
 */
using com.torbelio.Traveller;
using com.torbelio.Traveller.DataModel;
using com.torbelio.Traveller.DataModel.Equipment;
using UnityEngine;
using UnityEngine.UI;
using _scripts.data_source.data_models;
using _scripts.character_sheet.modal_windows.combat;



public class ManageGenericWindow : ModalWindowInstant {

	public EquipmentDM item;
	public EquipmentDM selectedComponent;
	public CharacterDM owner;

	[SerializeField] private Button _closeButton;
    public com.torbelio.Traveller.DataManager dataManager;

    private WeaponComponentDescriptionPanel _componentDescr;
	/// <summary>
	/// Finds the panel among children, inactive ones included, on first use and reuses it
	/// afterwards. Unity reports a destroyed panel as null, which forces a new lookup.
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
	/// This search omits includeInactive, so an inactive list panel is not found and null comes
	/// back until the panel is active.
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

	public void Setup(EquipmentDM _equipmentItem, CharacterDM _owner, com.torbelio.Traveller.DataManager _dataManager)
	{
		Debug.Log("Loading Item: " + _equipmentItem);
		item = _equipmentItem;
		owner = _owner;
        dataManager = _dataManager;
		
		RefreshPanels ();
		InitMainScreen ();
	}

    public FFD_Generic_MainScreen mainScreen;

	public void InitMainScreen(){
		mainScreen.Init(item, owner, dataManager);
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

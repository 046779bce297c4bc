/*
 * Holds an equipment item, its owner character and a data manager, and hands all three to the main
 * screen assigned in the inspector. Setup stores them, logs through RefreshPanels and then calls
 * InitMainScreen, so mainScreen must be assigned before Setup runs. SelectComponent only records
 * the chosen component and logs. The close button closes the window and then asks FFD_MasterLink
 * to update every screen.
 */
using com.torbelio.Traveller;
using com.torbelio.Traveller.DataModel;
using com.torbelio.Traveller.DataModel.Equipment;
using UnityEngine;
using UnityEngine.UI;
using _scripts.data_source.data_models;
using _scripts.character_sheet.modal_windows.combat;



public class ManageBattledressWindow : ModalWindowInstant {

	public EquipmentDM item;
	public EquipmentDM selectedComponent;
	public CharacterDM owner;

	[SerializeField] private Button _closeButton;
    public com.torbelio.Traveller.DataManager dataManager;

    private WeaponComponentDescriptionPanel _componentDescr;
	/// <summary>
	/// Looks the panel up once among children, inactive ones included, and caches it. Unity reports
	/// a destroyed panel as null, which triggers a fresh lookup.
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
	/// Unlike the two getters above, this lookup passes no includeInactive flag, so it finds the
	/// list panel only while it is active.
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

    public FFD_Battledress_MainScreen mainScreen;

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

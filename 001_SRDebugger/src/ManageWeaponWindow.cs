/*
 * Lets the user manage one piece of equipment belonging to the shared character: list its
 * subcomponents, fit or remove them, load or unload ammunition and open an attack roll.
 * ManageWeaponWindow gets the owner in Awake, so Setup must run after Awake. It keeps the managed
 * item and the current selection, and after each change it saves the owner and refreshes three
 * child panels. WeaponPartToggle is a list row that shows one item in three text columns, in
 * either a market layout or an owned-item layout.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using com.torbelio.Traveller;
using com.torbelio.Traveller.DataModel;
using com.torbelio.Traveller.DataModel.Equipment;
using UnityEngine;
using UnityEngine.UI;
using _scripts.data_source.data_models;
using _scripts.character_sheet.modal_windows.combat;


[RequireComponent(typeof(UnityEngine.UI.Toggle))]
public class WeaponPartToggle : MonoBehaviour{
	[SerializeField] private UnityEngine.UI.Text[] _columns;
	[SerializeField] private bool _isMarket;

	private UnityEngine.UI.Text[] Columns{ get { return _columns; } }
	private bool IsMarket { get { return _isMarket; } }

	private WeaponComponentsListPanel _manager;
	private WeaponComponentsListPanel Manager{ get {
			if (_manager == null) {
				_manager = gameObject.GetComponentInParent<WeaponComponentsListPanel> (true);
			}
			return _manager;
		} }

	private UnityEngine.UI.Toggle _toggle;
	private Toggle Self{ get {
			if (_toggle == null) {
				_toggle = GetComponent<UnityEngine.UI.Toggle> ();
			}
			return _toggle;
		} }

	/// <summary>
	/// Set at the very start of SetUp, so it holds the item even when the column check below fails.
	/// </summary>
	public EquipmentDM displayed{ get; private set; }
	
	public void SetUp(EquipmentDM toBeDisplayed, string prefix = ""){
		displayed = toBeDisplayed;
		if (Columns.Length != 3) {
			Debug.LogError ("assing 3 columns for MangeWeaponListCell in inspector, " + transform.Path ());
			return;
		}
		// Market rows: "Scope" with TL 8 and cost 500 gives "Scope (TL: 8)", an empty column, then
		// "Cr. 500". Owned rows give "Scope", "8" and an empty column.
		if (IsMarket) {
			Columns [0].text = prefix + toBeDisplayed.Name + " (TL: " + toBeDisplayed.TechLevel + ")";
			Columns [1].text = "";
			Columns [2].text = "Cr. " + toBeDisplayed.Cost;
		} else {
			Columns [0].text = prefix + toBeDisplayed.Name;
			Columns [1].text = toBeDisplayed.TechLevel.ToString ();
			Columns [2].text = "";
		}
		// Requires a ColoredToggle on the same object. Rows with no prefix get the default text
		// color; rows with a prefix are forced to white.
		var colLabel = GetComponent<ColoredToggle> ();
		if (string.IsNullOrEmpty (prefix)) {
			colLabel.ForceTextColor ();
		} else {
			colLabel.ForceTextColor (UIColorValues.Color (UIColor.WHITE));
		}
	}

	public void SwitchWithoutCallback(bool isToBeOn){
		Self.SetWithoutCallback (isToBeOn);
	}

	public void AddListener(UnityEngine.Events.UnityAction<bool> listener){
		Self.onValueChanged.AddListener (listener);
	}

	public bool IsOn{ get { return Self.isOn; } }
}


public class ManageWeaponWindow : ModalWindowInstant {


	public EquipmentDM Managed{ get; private set; }
	public EquipmentDM SelectedComponent{ get; private set; }
	public CharacterDM Owner{ get; private set; }

	[SerializeField] private Button _closeButton;

	private WeaponComponentDescriptionPanel _componentDescr;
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

	/// <summary>
	/// Managed comes first, then its subcomponents; this throws if nothing is managed yet.
	/// </summary>
	public List<EquipmentDM> MangedComponents(){
		var comps = new List<EquipmentDM> () { Managed };
		comps.AddRange (Managed.Subcomponents ());
		return comps;
	}

	public List<WeaponDM> ManagedWeaponComponents(){
		var weapons = new List<WeaponDM> ();
		foreach (var wpnComp in MangedComponents().Where(c => c is WeaponDM)) {
			weapons.Add (wpnComp as WeaponDM);
		}
		return weapons;
	}

	/// <summary>
	/// Managed becomes the matching object from the owner's inventory, not the argument itself, and
	/// matching is by instance. If no entry matches, Managed keeps its old value and no refresh
	/// happens.
	/// </summary>
	public void Setup(EquipmentDM withStuff) {
		Debug.Log (">>>>>> > > setting managed stuff: " + withStuff + " < < <<<<<<<<");
		foreach (var eq in Owner.Inventory(false)) {
			if (eq.IsTheSameInstance(withStuff)) {
				Managed = eq;
				RefreshPanels ();
				return;
			}
		}
		Debug.LogError ("couldn't find thing to manage in inventory");
	}

	/// <summary>
	/// Wraps the weapon in a new EquipmentDM without looking it up in the owner's inventory.
	/// </summary>
	public void Setup(IWeapon withStuff) {
		Managed = EquipmentDM.Create (withStuff);
		RefreshPanels ();
	}

	public void SelectComponent(EquipmentDM newSelection){
		SelectedComponent = newSelection;
		RefreshPanels ();
	}

	/// <summary>
	/// Compares by template, not instance, so any loaded clip of the same kind counts. That covers
	/// the managed item and every subweapon that can hold ammo.
	/// </summary>
	public bool IsLoaded(AmmoDM ammo){
		foreach (var eqp in AllWeapons(true)) {
			var chip = eqp.LoadedAmmo ();
			if (chip != null && chip.IsTheSameTemplate (ammo)) {
				return true;
			}
		}
		return false;
	}

	public void ReneameManaged(string newName){
		Debug.LogError ("NOT_IMPLEMNETED: RenameManged weapon");
	}

	public void EquipSelectedComponent(){
		// Only the first compatible weapon, in AllWeapons(true) order, takes the clip. If none is
		// compatible, only the save and refresh below run.
		if (SelectedComponent is AmmoDM) {
			var weapons = AllWeapons (true);
			var ammo = SelectedComponent as AmmoDM;
			Debug.LogError (ammo.RawAmmunition.InstanceID + " -> loading this clip");
			foreach (var wpn in weapons) {
				if (wpn.IsCompatible (ammo)) {
					var chip = wpn.LoadedAmmo ();
					Debug.Log ((chip == null ? "null" : chip.RawAmmunition.InstanceID.ToString ()) + " -> removing this clip");
					// With a clip in, the first LoadAmmo only unloads it.
					if (chip != null) wpn.LoadAmmo (ammo);
					wpn.LoadAmmo (ammo);
					Debug.Log (wpn.LoadedAmmo ().RawAmmunition.InstanceID + " -> now loaded");
					// The new clip leaves the inventory. A clip taken out of the weapon goes back
					// into it, while an empty weapon stops here.
					Owner.DropEquipment (ammo.rawData);
					if (chip == null)
						break;
					Debug.Log (" -> adding to inventory this clip from gun");
					Owner.AddEquipment (chip);
					break;
				}
			}
		} else {
			// AddSubsytem reports success; on failure the component stays in the owner's
			// inventory.
			bool didAdd = Managed.AddSubsytem (SelectedComponent);
			if (didAdd) {
				Owner.DropEquipment (SelectedComponent.rawData);
			}
			Debug.Log ("adding subcomponent resulted in success?= " + didAdd);
		}
		Owner.Save (false);
		RefreshPanels ();
	}

	public void UnequipSelectedComponent(){
		if(SelectedComponent is AmmoDM){
			foreach(var wpn in AllWeapons(true)){
				var currentAmmo = wpn.LoadedAmmo();
				// Unloads only the first weapon whose clip matches by template and puts that clip
				// into the inventory. The log shows true when the weapon is empty afterwards.
				if(SelectedComponent.IsTheSameTemplate(currentAmmo)){
					wpn.LoadAmmo(null);
					Owner.AddEquipment(currentAmmo);
					Debug.LogFormat("unloaded: [{0}] from {1}", wpn.LoadedAmmo() == null, wpn.Name);
					break;
				}
			}
		}else{
			if (Owner == null || SelectedComponent == null) {
				Debug.LogErrorFormat ("owner is null ({0}) or selected is null ({1})", Owner == null, SelectedComponent == null);
			}
			Managed.RemoveSubsytem(SelectedComponent);
			Owner.AddEquipment(SelectedComponent);
		}
		Owner.Save(false);
		RefreshPanels ();
	}

	protected override void Awake(){
		base.Awake ();
		CloseBtn.onClick.AddListener (() => {
			OnCloseBtn ();
			FFD_MasterLink.Instance.UpdateAllScreens ();
		});
		// Setup(EquipmentDM) and both equip methods use Owner, so they depend on this line having
		// run.
		Owner = Locator.L.Request (new ReqSharedDataModel ()).Character;
	}

	public void FireWeapon(){
		Locator.L.Request (new ReqNavigationManager ()).ShowModalWindow (
			ModalID.ROLL_COMBAT_ATTACK,
			delegate (ModalWindow wnd) {
				(wnd as _scripts.character_sheet.modal_windows.combat.FFD_AttackWindow).Setup (0,0,Managed,	delegate {return;});
		},
			ModalWindowMode.ON_TOP
		);
		// The attack window is given Managed and a callback that does nothing. The watchdog
		// refreshes the panels once that window goes away.
		StartCoroutine (AttackWindowWatchdog ());
	}

	private IEnumerator AttackWindowWatchdog(){		
		_scripts.character_sheet.modal_windows.combat.FFD_AttackWindow watched;
		// Polls every frame until an active FFD_AttackWindow exists, then waits frame by frame
		// until it is destroyed or deactivated, then refreshes once.
		do {
			yield return null;
			watched = FindObjectOfType<_scripts.character_sheet.modal_windows.combat.FFD_AttackWindow> ();
		} while(watched == null);
		do {
			yield return new WaitForEndOfFrame ();
		} while(watched != null && watched.gameObject.activeSelf);
		RefreshPanels ();
	}

	public void RefreshPanels(){
		Debug.Log ("---------- refreshing panels in weapon managment window, managed stuff set?= " + (Managed != null)+ "------------");
		WeaponDescriptionPanel.Refresh ();
		ComponentsListPanel.Refresh ();
		ComponentDescriptionPanel.Refresh ();
	}

	private List<WeaponDM> AllWeapons(bool onlyWithAmmoCapacity = false){
		List<WeaponDM> weapons = new List<WeaponDM> ();
		// Managed is added whenever it is a WeaponDM, even when onlyWithAmmoCapacity is true; only
		// subcomponents are filtered by IMultishotRangedWeapon. Example: a managed weapon holding
		// one IMultishotRangedWeapon subweapon and one other subweapon yields the managed weapon
		// and the multishot one.
		if (Managed is WeaponDM) {
			weapons.Add (Managed as WeaponDM);
		}
		foreach (var eqp in Managed.Subcomponents()) {
			if (eqp is WeaponDM) {
				if (!onlyWithAmmoCapacity || eqp.rawData is IMultishotRangedWeapon) {
					weapons.Add (eqp as WeaponDM);
				}
			}
		}
		return weapons;
	}

}

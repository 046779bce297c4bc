using System;
using _scripts.data_source.data_models;
using com.torbelio.Traveller;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Weapon management dialog of the FFD screens: passes the weapon, its owner and the data manager
/// to the weapon main screen. The optional callback runs when the window closes.
/// </summary>
public class ManageWeaponWindow_FFD : ModalWindowInstant {

	public EquipmentDM item;
	public CharacterDM owner;
	public DataManager dataManager;

	[SerializeField] private Button _closeButton;

	public FFD_MainScreen_Weapons mainScreen;

	public void Setup(EquipmentDM _equipmentItem, CharacterDM _owner, DataManager _dataManager, Action _callback = null)
	{
		Debug.Log("Loading Item: " + _equipmentItem);
		item = _equipmentItem;
		owner = _owner;
		dataManager = _dataManager;
		_callbackOnClose = _callback;

		mainScreen.Init(item, owner, dataManager);
	}

	protected override void Awake(){
		base.Awake ();
		_closeButton.onClick.AddListener (() => {
			OnCloseBtn ();
			if (FFD_MasterLink.Instance != null) FFD_MasterLink.Instance.UpdateAllScreens ();
		});
	}
}

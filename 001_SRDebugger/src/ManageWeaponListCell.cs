/*
 * Shows one piece of equipment as a list cell backed by a Toggle on the same object. SetUp only
 * stores the item and logs a debug message. The parent WeaponComponentsListPanel and the Toggle
 * are each looked up on first use and then cached.
 */
using com.torbelio.DCS.UI;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Toggle))]
public class ManageWeaponListCell : MonoBehaviour
{
    public EquipmentDM displayed { get; private set; }

    [SerializeField] Text[] _columns;
    Text[] Columns { get { return _columns; } }

    WeaponComponentsListPanel _manager;
    /// <summary>
    /// Searches parents with inactive ones included, and caches the result once found.
    /// </summary>
    WeaponComponentsListPanel Manager {
        get {
            if (_manager == null) {
                _manager = this.gameObject.GetComponentInParent<WeaponComponentsListPanel>(true);
            }
            return _manager;
        }
    }

    Toggle _toggle;
    Toggle SelfToggle {
        get {
            if (_toggle == null) {
                _toggle = this.GetComponent<Toggle>();
            }

            return _toggle;
        }
    }

    public void SetUp(EquipmentDM toBeDisplayed) {
        this.displayed = toBeDisplayed;

        Log.Debug("NOT_IMPLEMENTED: ManageWeaponListCell.SetUp");




    }

    
    /// <summary>
    /// Changes the toggle through SetWithoutCallback, for selection set from code.
    /// </summary>
    public void SwitchWithoutCallback(bool isToBeOn) {

        SelfToggle.SetWithoutCallback(isToBeOn);
    }

    public bool IsOn { get {return SelfToggle.isOn; } }

    void Awake() {
        Log.Debug("NOT_IMPLEMENTED: ManageWeaponListCell... change colors and callback on Toggle for Manager");
    }


    
  
}

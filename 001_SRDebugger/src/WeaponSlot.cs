/*
 * One selectable slot in an attack panel. It shows a piece of equipment or a fixed attack type.
 * The slot's toggle joins the parent's ToggleGroup, and switching it on reports the slot's content
 * to the AttackPanelVC found in its parents. The title, toggle and manager are looked up lazily
 * and cached.
 */
using UnityEngine;
using UnityEngine.UI;

public class WeaponSlot : MonoBehaviour {
    [SerializeField]
    private bool _isSubsytem;

    public bool IsSubsytem => _isSubsytem;
    public EquipmentDM Content { get; private set; }

    /// <summary>
    /// The title is the first Text found among the children and is cached after the first access.
    /// </summary>
    private Text Title {
        get {
            if (_title == null) {
                _title = GetComponentInChildren<Text>();
            }

            return _title;
        }
    }
    
    private Toggle Switch {
        get {
            if (_toggle == null) {
                // Passing true also finds a toggle on an inactive child.
                _toggle = GetComponentInChildren<Toggle>(true);
            }

            return _toggle;
        }
    }

    private AttackPanelVC Manager {
        get {
            if (_manager == null) {
                _manager = gameObject.GetComponentInParent<AttackPanelVC>(true);
            }

            return _manager;
        }
    }
    
    private AttackType type;
    private Text _title;
    private Toggle _toggle;
    private AttackPanelVC _manager;
    
    private void Awake() {
        var theSwitch = GetComponentInChildren<Toggle>(true);
        // Slots share their parent's ToggleGroup, so turning one on turns the others off.
        theSwitch.group = transform.parent.GetComponent<ToggleGroup>();
        theSwitch.onValueChanged.AddListener(
            isOn => {
                // Only switching on is reported. Subsystem slots pass their content as a WeaponDM
                // together with the slot type, and other slots pass the equipment as it is.
                if (isOn) {
                    if(IsSubsytem) { Manager.SetWeaponSubsystem(Content as WeaponDM, type);}
                    else { Manager.SetWeaponizedEquipment(Content); }
                }
            });
    }

    public void Setup(EquipmentDM equipmentOrNull, AttackType slotType = AttackType.WEAPON) {
        Content = equipmentOrNull;
        type = slotType;
        // An empty slot of type WEAPON is hidden: its title is blanked and its toggle cannot be
        // used.
        var hiddenSlot = Content == null && type == AttackType.WEAPON;
        
        Switch.interactable = !hiddenSlot;
        if (hiddenSlot) {
            Title.text = "";
            return;
        }

        if (Content != null) {
            Title.text = Content.Name;
        } else if (type == AttackType.NO_EQUIPMENT) {
            Title.text = "Witout Weapon";
        } else if (type == AttackType.UNARMED) {
            Title.text = "Unarmed";
        } else if (type == AttackType.NATURAL) {
            Title.text = "Natural Weapons";
        }
    }

    public void TurnOn(bool isToBeOn) {
        // Setting isOn runs the Awake listener, so the manager is notified when the slot turns on.
        Switch.isOn = isToBeOn;
    }

    public void TurnOnWithoutCallback(bool isToBeOn) {
        // Goes through SetWithoutCallback instead of setting isOn directly.
        Switch.SetWithoutCallback(isToBeOn);
    }
    
    public void SetInteractable(bool isToBeInteractable) {
        Switch.interactable = isToBeInteractable;
    }
}

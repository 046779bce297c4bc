/*
 * An equipment list limited to weapons, with use, equip, drop and manage buttons that act on the
 * selected item. The category dropdown offers each equipment category whose name mentions weapon
 * or wpn. The filter keeps weapons in the chosen category and drops ammunition other than
 * grenades. The buttons change the character's inventory and redraw the list, or open a modal
 * window.
 */
using System.Collections.Generic;
using com.torbelio.Traveller.DataModel.Equipment;
using UnityEngine;
using UnityEngine.UI;

public class WeaponsListVC : BaseEquipmentListVC
{
    [SerializeField]
    private Button _manageBtn;
    [SerializeField]
    private Button _useBtn;
    [SerializeField]
    private Button _equipBtn;
    [SerializeField]
    private Button _dropBtn;

    protected override void SetCategories()
    {
        Debug.Log("SetCategories");
        _categoryDropdown.options.Clear();
        _categoryDropdown.options.Add(new Dropdown.OptionData("All Categories"));
        foreach (var cat in DataModel.EquipmentCategories())
        {
            var loweredCat = cat.ToLowerInvariant();
            if(loweredCat.Contains("weapon") || loweredCat.Contains("wpn"))
            {
                _categoryDropdown.options.Add(new Dropdown.OptionData(cat));
            }
        }
    }

    protected override void FilterEquipement()
    {
        allEquipment = EquipmentFilter.FindWeapons(allEquipment);

        // Index 0 is the All Categories entry, so only a later index narrows the list to the
        // chosen category's text.
        if (_categoryDropdown.value > 0)
        {
            var selectedCategory = _categoryDropdown.options[_categoryDropdown.value].text;
            allEquipment = EquipmentFilter.FindCategory(allEquipment, selectedCategory);
        }
        
        // Remove ALL Ammo. If user wants these, they can access them from the gear list manualy.
        var forRemoval = new List<EquipmentDM>();
        // Items are gathered first and removed afterwards, because removing from a List while
        // enumerating it with foreach throws.
        foreach(var eq in allEquipment)
        {
            if (eq.rawData == null)
            {
                Debug.LogError("got this error");
            }
            // Grenades count as ammunition here but are kept.
            if (eq.rawData is IAmmunition && !(eq.rawData is Grenade))
            {
                forRemoval.Add(eq);
            }
        }
        foreach(var eq in forRemoval)
        {
            allEquipment.Remove(eq);
        }
    }

    protected override void AssignControlMethods()
    {
        // Use equips the item first if it is not already equipped, then opens the attack roll
        // window for it.
        _useBtn.onClick.AddListener(() =>
        {
            if (!IsEquiped(selected))
            {
                DataModel.Character.Equip(selected);
            }
            NavManager.ShowModalWindow(ModalID.ROLL_COMBAT_ATTACK, (wnd) =>
            {
               (wnd as _scripts.character_sheet.modal_windows.combat.FFD_AttackWindow)
                   .Setup(0,0, selected, ()=>{});
            }, ModalWindowMode.NEXT);
        });
        // Equip toggles the selected item's equipped state and redraws the list so the
        // highlighting and buttons follow.
        _equipBtn.onClick.AddListener(() =>
        {
            if (IsEquiped(selected))
            {
                DataModel.Character.Unequip(selected);
            }
            else
            {
                DataModel.Character.Equip(selected);
            }
            UpdateView();
        });
        // Drop removes the underlying raw item from the character and clears the selection before
        // redrawing.
        _dropBtn.onClick.AddListener(() =>
        {
            DataModel.Character.DropEquipment(selected.rawData);
            selected = null;
            UpdateView();
        });
        _manageBtn.onClick.AddListener(() =>
        {
            var nav = Locator.L.Request<ReqNavigationManager, NavigationManager>(new ReqNavigationManager());
            Debug.Log("manageBtn click, launching, ShowModalWindow(MANAGE_WEAPON)");
            nav.ShowModalWindow(ModalID.MANAGE_WEAPON, (wnd)=>
            {
                Debug.Log("calling manage window Setup() for: "+selected.Name);
                (wnd as ManageWeaponWindow_FFD).Setup(selected, DataModel.Character, DataModel.DataManager);
            }, ModalWindowMode.NEXT);
        });
    }

    /// <summary>
    /// Visibility first follows the enable flag and whether the selection is weaponized. Drop needs
    /// only the flag.
    /// </summary>
    protected override void UpdateOwnedItemControls(bool areToBeEnabled)
    {
        var isWeapon = selected != null && selected.IsWeaponized();

        _equipBtn.gameObject.SetActive(areToBeEnabled && isWeapon);
        _dropBtn.gameObject.SetActive(areToBeEnabled);
        _useBtn.gameObject.SetActive(areToBeEnabled && isWeapon);
        _manageBtn.gameObject.SetActive(areToBeEnabled && isWeapon);
        _manageBtn.interactable = areToBeEnabled && isWeapon;

        if (!areToBeEnabled)
        {
            return;
        }

        

        var gear = EquipmentFilter.FindWeapons(DataModel.Character.InventoryEquipped());
        // A new weapon can be equipped only while fewer than four are equipped, but an equipped
        // selection can always be unequipped. The button also requires possessed-only mode, and
        // its label follows the current state.
        var canEquip = IsEquiped(selected) || gear.Count < 4;

        _equipBtn.gameObject.SetActive(_onlyPosessedMode && canEquip && isWeapon);
        _equipBtn.GetComponentInChildren<Text>(true).text = IsEquiped(selected) ? "UNEQUIP" : "EQUIP";
    }
}

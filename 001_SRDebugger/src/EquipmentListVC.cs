/*
 * Specialises the equipment list for the character's own gear. The category dropdown skips weapon,
 * software and ammunition categories, and the filter strips those items while keeping
 * augmentations. The selected item drives three buttons: drop removes it with no refund, upgrade
 * opens a management window chosen by item type, and equip toggles whether it is equipped.
 * Equipping an item whose embedded skill is still empty opens a skill chooser, and its result
 * comes back through SkillSetReturn.
 */
using com.torbelio.DCS.UI;
using com.torbelio.Traveller.DataModel.Equipment;
using com.torbelio.Traveller.DataModel;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System;

/// <summary>
/// Equipment List View Controller for inventory management
/// Provides functionality for dropping, upgrading, and equipping character gear
/// </summary>
public class EquipmentListVC : BaseEquipmentListVC
{
    [SerializeField] private Button _dropBtn;
    [SerializeField] private Button _upgradeBtn;
    [SerializeField] private Button _equipBtn;

    /// <summary>
    /// Populates the category dropdown with available equipment categories
    /// </summary>
    protected override void SetCategories()
    {
        Debug.Log("SetCategories");
        _categoryDropdown.options.Clear();
        // Option 0 means no category filter; FilterEquipement only filters when the dropdown value
        // is above 0.
        _categoryDropdown.options.Add(new Dropdown.OptionData("All Categories"));
        foreach (string category in DataModel.EquipmentCategories())
        {
            string lower = category.ToLowerInvariant();
            // A category is skipped if its lowercase name contains any of these fragments, so for
            // example "Heavy Weapons" never appears.
            if (!(lower.Contains("weapon") || lower.Contains("wpn") || lower.Contains("software") || lower.Contains("ammunition")))
            {
                _categoryDropdown.options.Add(new Dropdown.OptionData(category));
            }
        }
    }

    /// <summary>
    /// Handles the upgrade button click, opening the appropriate equipment modification window
    /// </summary>
    public void UpgradeButtonClick()
    {
        NavigationManager nm = Locator.L.Request<ReqNavigationManager, NavigationManager>(new ReqNavigationManager());
        if (selected == null)
        {
            Debug.Log("manageBtn click, launching, ShowModalWindow(MANAGE_GENERAL)");
            nm.ShowModalWindow(ModalID.MANAGE_GENERAL, delegate (ModalWindow wnd) {
                Debug.Log("calling manage window Setup() for: " + selected.Name);
                (wnd as ManageGenericWindow).Setup(selected, DataModel.Character, DataModel.DataManager);
            }, ModalWindowMode.NEXT);
            return;
        }
        else if (selected.IsBattleDress)
        {
            // Battledress is checked before computer-related items, so an item that is both opens
            // the battledress window.
            Debug.Log("manageBtn click, launching, ShowModalWindow(MANAGE_COMPUTER)");
            nm.ShowModalWindow(ModalID.MANAGE_BATTLEDRESS, delegate (ModalWindow wnd) {
                Debug.Log("calling manage window Setup() for: " + selected.Name);
                (wnd as ManageBattledressWindow).Setup(selected, DataModel.Character, DataModel.DataManager);
            }, ModalWindowMode.NEXT);
        } else if (selected.IsComputerRelated())
        {
            Debug.Log("manageBtn click, launching, ShowModalWindow(MANAGE_COMPUTER)");
            nm.ShowModalWindow(ModalID.MANAGE_COMPUTER, delegate (ModalWindow wnd) {
                Debug.Log("calling manage window Setup() for: " + selected.Name);
                (wnd as ManageComputerWindow).Setup(selected, DataModel.Character, DataModel.DataManager, null);
            }, ModalWindowMode.NEXT);
        } else
        {
            Debug.Log("manageBtn click, launching, ShowModalWindow(MANAGE_GENERAL)");
            nm.ShowModalWindow(ModalID.MANAGE_GENERAL, delegate (ModalWindow wnd) {
                Debug.Log("calling manage window Setup() for: " + selected.Name);
                (wnd as ManageGenericWindow).Setup(selected, DataModel.Character, DataModel.DataManager);
            }, ModalWindowMode.NEXT);
        }
    }

    /// <summary>
    /// Configures event handlers for the drop, upgrade, and equip buttons
    /// </summary>
    protected override void AssignControlMethods()
    {
        Debug.Log("AssignControlMethods");
        // Dropping gives no credits back, unlike the shop's sell button.
        _dropBtn.onClick.AddListener(() => {
            DataModel.Character.DropEquipment(selected.rawData);
            selected = null;
            UpdateView();
        });
        _upgradeBtn.onClick.AddListener(UpgradeButtonClick);
        _equipBtn.onClick.AddListener(() => {
            // Equip acts as a toggle: an equipped item is unequipped; otherwise the raw item is
            // equipped and the model is told it changed.
            if (IsEquiped(selected))
            {
                DataModel.Character.Unequip(selected);
            } else
            {
                DataModel.Character.RawCharacter.Equip(selected.rawData, false);
                DataModel.Character.OnModelUpdated();

                Debug.Log("Equipping: " + selected.Name);
                // Items with an embedded skill but no skill name yet open a skill chooser, whose
                // answer arrives in SkillSetReturn.
                if (selected.rawData is IEmbeddedSkill)
                {
                    Debug.Log("is IEmbeddedSkill!");
                    if (string.IsNullOrEmpty((selected.rawData as IEmbeddedSkill).EmbeddedSkillName))
                    {
                        Debug.Log("Needs Skill!");

                        Locator.L.Request<ReqNavigationManager, NavigationManager>(new ReqNavigationManager()).ShowModalWindow(ModalID.MANAGE_CHOOSESKILL,
                            delegate (ModalWindow wnd) {
                                Debug.Log("calling manage window Setup() for: " + selected.Name);
                                (wnd as ManageSkillWindow).Setup(selected, DataModel.Character, DataModel.DataManager, SkillSetReturn);
                            }, ModalWindowMode.NEXT);
                    }
                }

            }
            // The view is rebuilt in both cases, so the button label and highlights follow the new
            // state.
            UpdateView();
        });
    }

    public void SkillSetReturn(ISkill _skill)
    {
        // A null skill means none was chosen, so the item is unequipped again. Otherwise the skill
        // name is stored and the item is renamed from its original name; for example, skill
        // "Pilot" on "Expert" gives "(Pilot) Expert".
        if (_skill == null)
        {
            DataModel.Character.Unequip(selected);
        } else
        {
            (selected.rawData as IEmbeddedSkill).EmbeddedSkillName = _skill.Name;
            (selected.rawData as IDescribable).Name = "(" + _skill.Name + ") " + (selected.rawData as ICustomDescribable).OriginalName;
        }
    }

    /// <summary>
    /// Handles category selection changes from the dropdown
    /// </summary>
    public override void OnCategoryDropdownChanged()
    {
        Debug.Log("OnCategoryDropdownChanged");
        selected = null;
        UpdateView();
    }

    /// <summary>
    /// Filters equipment based on the selected category and type criteria
    /// </summary>
    protected override void FilterEquipement()
    {
        Debug.Log("FilterEquipement");
        // Augmentations are captured before the exclusions and added back if they were removed, so
        // they survive the weapon, Software and Ammunition filters. They still go through the
        // ammunition, option and category steps below.
        List<EquipmentDM> augmentations = allEquipment.Where(e => (e.rawData is IAugmentation)).ToList();

        allEquipment = EquipmentFilter.ExcludeWeapons(allEquipment);
        allEquipment = EquipmentFilter.ExcludeCategory(allEquipment, "Software");
        allEquipment = EquipmentFilter.ExcludeCategory(allEquipment, "Ammunition");
        allEquipment.AddRange(augmentations.Where(a => !allEquipment.Contains(a)));

        //remove ammo
        List<EquipmentDM> allToRemove = new List<EquipmentDM>();
        // Ammunition is also removed by type, which catches items not tagged with the Ammunition
        // category. Removal happens in a second loop because the list cannot change while it is
        // being enumerated.
        foreach (EquipmentDM item in allEquipment)
        {
            if (item.rawData is IAmmunition)
            {
                allToRemove.Add(item);
            }
        }

        foreach (EquipmentDM item in allToRemove)
        {
            allEquipment.Remove(item);
        }

        // Equipment options are dropped; the loop walks a copy because items are removed from the
        // live list.
        List<EquipmentDM> options = new List<EquipmentDM>(allEquipment);
        foreach (EquipmentDM item in options)
        {
            if (item.rawData is IEquipmentOption)
            {
                allEquipment.Remove(item);
            }
        }

        // The chosen option's display text is used as the category name.
        if (_categoryDropdown.value > 0)
        {
            string category = _categoryDropdown.options[_categoryDropdown.value].text;
            allEquipment = EquipmentFilter.FindCategory(allEquipment, category);
        }
    }

    /// <summary>
    /// Updates the state of drop, upgrade, and equip buttons based on the selected item
    /// </summary>
    /// <param name="areToBeEnabled">True if buttons should be enabled</param>
    protected override void UpdateOwnedItemControls(bool areToBeEnabled)
    {
        Debug.Log("UpdateOwnedItemControls: " + areToBeEnabled);
        bool isUpgradable = false;
        if (selected != null && selected.IsUpgradable())
        {
            Debug.Log("Is Upgradable!");
            isUpgradable = true;
        }
        // All three buttons are shown only when enabled; upgrade stays visible but non-interactive
        // for items that cannot be upgraded.
        _dropBtn.gameObject.SetActive(areToBeEnabled == true);
        _upgradeBtn.gameObject.SetActive(areToBeEnabled == true);
        _upgradeBtn.interactable = isUpgradable == true;
        _equipBtn.gameObject.SetActive(areToBeEnabled == true);
        // Returning here also keeps IsEquiped from running when there may be no selection.
        if (areToBeEnabled == false) { return; }

        _upgradeBtn.GetComponent<ColoredItemVC>().SetDisabled(!isUpgradable);
        Text equipText = _equipBtn.GetComponentInChildren<Text>();
        bool isEquiped = IsEquiped(selected);
        // The label reflects whether the selected piece is currently equipped.
        equipText.text = isEquiped? "UNEQUIP" : "EQUIP";
    }

    protected override void OnEnable()
    {
        Debug.Log("OnEnable");
        base.OnEnable();
        // The toggle state of both buttons is reset after the base enable step.
        _upgradeBtn.GetComponent<ColoredSelectableVC>().IsOn = false;
        _dropBtn.GetComponent<ColoredSelectableVC>().IsOn = false;
    }
}

/*
 * Drives an equipment table that lists either the whole catalogue for buying and selling or only
 * the character's own gear, depending on the owned-only flag kept by the base listing controller.
 * Each UpdateView reloads the source list, lets the subclass filter it, sorts it by the current
 * column and splits it into rows of nine. It then refreshes the buttons, the description panel,
 * the column switcher and the owned or equipped highlighting. The selected item is shared state:
 * row clicks set it, and buying, selling and category changes clear it before the view is rebuilt.
 * Subclasses supply the category list, the filter and the owned-item buttons, which Awake wires up
 * after the purchase and sell listeners.
 */
using com.torbelio.DCS.UI;
using com.torbelio.Traveller.DataModel;
using com.torbelio.Traveller.DataModel.Equipment;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Base Equipment List View Controller
/// Provides shared functionality for both shopping and inventory management modes
/// <para>
/// Manages equipment display, filtering, and basic interactions like selection and categorization.
/// </para>
/// <para>
/// The controller has two primary modes:
/// - Shopping mode: Shows all available equipment that can be purchased
/// - Inventory mode: Shows only owned equipment with management options
/// </para>
/// </summary>
public abstract class BaseEquipmentListVC : ListingBaseVC
{
    /// <summary>
    /// Toggles for the name and cost sort columns; outside shop mode UpdateView forces the cost one
    /// off and disables it.
    /// </summary>
    [SerializeField] private ColoredToggleVC _nameSortingSwitch;
    [SerializeField] private ColoredToggleVC _costSortingSwitch;
    [SerializeField] protected Dropdown _categoryDropdown;
    [SerializeField] private EquipmentImage _descriptionImage;
    [SerializeField] private Text _descriptionTitle;
    [SerializeField] private Text _descriptionStats;
    [SerializeField] private Text _descriptionSkillReq;
    [SerializeField] private TextWithEllipsis _descriptionText;
    [SerializeField] private Button purchaseBtn;
    [SerializeField] private Button sellBtn;
    [SerializeField] private Text priceLbl;
    [SerializeField] private Scrollbar _horizontalScrollbar;

    protected abstract void AssignControlMethods();

    /// <summary>
    /// Updates the state of owned item management controls (Drop, Upgrade, Equip)
    /// </summary>
    /// <param name="areToBeEnabled">Whether the controls should be interactive</param>
    protected abstract void UpdateOwnedItemControls(bool areToBeEnabled);

    /// <summary>
    /// Shop mode is the inverse of the owned-only flag held by the base class.
    /// </summary>
    public bool isShopMode { get { return !_onlyPosessedMode; } private set { _onlyPosessedMode = value; } }

    /// <summary>
    /// Filters the equipment list based on the currently selected category
    /// </summary>
    protected abstract void FilterEquipement();
    /// <summary>
    /// Rebuilt on each UpdateView, then filtered and sorted; the row count and SetupCell both read
    /// it by index.
    /// </summary>
    protected List<EquipmentDM> allEquipment;
    /// <summary>
    /// The current pick, or null; it is cleared after any purchase, sale or category change.
    /// </summary>
    protected EquipmentDM selected;

    // Shows the horizontal scrollbar and hides the column switcher
    public void ShowScrollBar()
    {
        _horizontalScrollbar.GetComponent<Image>().enabled = true;
        _horizontalScrollbar.targetGraphic.enabled = true;
        columnSwitcher.gameObject.SetActive(false);
    }

    // Hides the horizontal scrollbar and shows the column switcher
    public void ShowCellSwitcherToggles()
    {
        _horizontalScrollbar.GetComponent<Image>().enabled = false;
        _horizontalScrollbar.targetGraphic.enabled = false;
        columnSwitcher.gameObject.SetActive(true);
    }

    protected override void Awake()
    {
        base.Awake();
        // Buys only when cash covers the cost: credits are taken, the item is added, and the
        // selection is cleared before the view is rebuilt. Otherwise a hint window reports the
        // shortfall and nothing changes.
        purchaseBtn.onClick.AddListener(() => {
            if (DataModel.Character.Cash >= selected.Cost)
            {
                DataModel.Character.SubtractCredits(selected.Cost);
                DataModel.Character.AddEquipment(selected);
                selected = null;
                UpdateView();
            } else
            {
                Action<ModalWindow> hintCallback = delegate (ModalWindow window) {
                    HintModalWindow hintWindow = (window as HintModalWindow);
                    hintWindow.Setup(HintIcon.Yellow, "Not enough credits to purchase!");
                };
                NavManager.ShowModalWindow(ModalID.HINT, hintCallback, ModalWindowMode.NEXT);
            }
        });
        // Selling refunds the full listed cost and drops that item's raw data from the character.
        sellBtn.onClick.AddListener(() => {
            DataModel.Character.AddCredits(selected.Cost);
            DataModel.Character.DropEquipment(selected.rawData);
            selected = null;
            UpdateView();
        });

        // Runs after the base listeners are added, so subclasses hook up their own buttons once
        // per instance.
        AssignControlMethods();

        // Re-applies highlighting whenever the column switcher moves the table.
        columnSwitcher.onTableMoved += HighlightCells;
    }

    protected override void OnEnable()
    {
        // Categories are filled before the base enable step, so the dropdown already has its
        // options when that step runs; controls are refreshed last.
        SetCategories();
        base.OnEnable();
        UpdateControls();
    }

    /// <summary>
    /// Initialize category dropdown options
    /// To be implemented by derived classes
    /// </summary>
    protected virtual void SetCategories()
    {
    }

    // Shopping and Inventory have different displays.
    // Take care of that here.
    public override void UpdateView()
    {
        base.UpdateView();

        // Shop mode lists the full catalogue. Inventory mode lists owned items and removes any
        // entry without raw data, looping over a copy because the list changes inside the loop.
        if (isShopMode)
        {
            allEquipment = DataModel.Equipment();
        }
        else
        {
            allEquipment = DataModel.Character.Inventory(false);

            foreach (EquipmentDM item in new List<EquipmentDM>(allEquipment))
            {
                if (item.rawData == null)
                {
                    Debug.LogError("how it's possible to have inventory stuff without rawData");
                    allEquipment.Remove(item);
                }
            }
        }

        // SortEquipment also runs the subclass filter, so the list is final before the table
        // reloads and reads it.
        SortEquipment();
        table.ReloadData();
        UpdateControls();
        UpdateDescription();
        columnSwitcher.UpdateSwitches();

        // The scrollbar replaces the toggles only when the switcher reports more menus than
        // toggles.
        if (columnSwitcher.moreMenuThanToggles())
        {
            ShowScrollBar();
        }else
        {
            ShowCellSwitcherToggles();
        }

        // Inventory mode has no cost sort, so an active cost sort is moved to the name sort; the
        // blocking flag stays true only while the two toggles are being switched.
        if (!isShopMode && _costSortingSwitch.IsOn)
        {
            _blockSortingToggles = true;
            _costSortingSwitch.IsOn = false;
            _nameSortingSwitch.IsOn = true;
            _blockSortingToggles = false;
        }

        _costSortingSwitch.SetDisabled(!isShopMode);
        HighlightCells();
    }

    /// <summary>
    /// Updates the description panel with detailed information about the selected equipment
    /// Shows: name, image, stats, skill requirements, and full description
    /// </summary>
    protected override void UpdateDescription()
    {
        if (selected != null)
        {
            _descriptionImage.gameObject.SetActive(true);
            _descriptionImage.ShowEquipment(selected.rawData);
            _descriptionTitle.text = selected.Name;
            _descriptionText.SetText(selected.Description);
            _descriptionStats.text = selected.StatsDescription();
            _descriptionSkillReq.text = UpdateSkillReq();
        } else
        {
            // With no selection, every text field is blanked and the image is hidden.
            _descriptionImage.gameObject.SetActive(false);
            _descriptionTitle.text = string.Empty;
            _descriptionStats.text = string.Empty;
            _descriptionText.SetText(string.Empty);
            _descriptionSkillReq.text = string.Empty;
        }
    }

    /// <summary>
    /// Formats the skill requirement text based on the selected equipment
    /// </summary>
    /// <returns>Formatted skill requirement string</returns>
    private string UpdateSkillReq()
    {
        // SubSkill takes priority over Skill; if both are empty, the whole label is empty, not
        // just the prefix.
        string skillReqText = "Skill Required: ";
        IEquipment eqDB = selected.rawData;
        if (eqDB.SubSkill != string.Empty)
        {
            skillReqText = skillReqText + eqDB.SubSkill;
        }else if (eqDB.Skill != string.Empty)
        {
            skillReqText = skillReqText + eqDB.Skill;
        }
        else
        {
            skillReqText = string.Empty;
        }
        return skillReqText;
    }

    public override void Unselect()
    {
        selected = null;
    }

    /// <summary>
    /// Returns the number of equipment rows needed for the table
    /// Calculated as Ceiling(EquipmentCount / ItemsPerCell) where ItemsPerCell is 9
    /// </summary>
    public override int NumberOfSectionsForTable(TableVC table)
    {
        // Nine items per row. For example, 20 items give ceil(20 / 9f) = 3 rows, and the last row
        // holds items 18 and 19. An empty list gives 0 rows.
        return Mathf.CeilToInt(allEquipment.Count / 9f);
    }

    /// <summary>
    /// Configures a single equipment table cell with up to 9 pieces of equipment
    /// Each cell represents a row containing multiple columns of equipment
    /// </summary>
    /// <param name="cell">The table cell to configure</param>
    /// <param name="index">The row index in the table</param>
    /// <returns>The configured table cell</returns>
    protected override TableCellVC SetupCell(TableCellVC cell, int index)
    {
        EquipmentTableCellVC equipmentCell = (EquipmentTableCellVC)cell;
        List<EquipmentDM> rowItems = new List<EquipmentDM>();
        // Row index n takes the slice n*9 to n*9+8; slots past the end are skipped, so the last
        // row may be short.
        for (int i = 0; i < 9; i++)
        {
            int itemIndex = i + index * 9;
            if (itemIndex < allEquipment.Count)
            {
                EquipmentDM item = allEquipment[itemIndex];
                if (item == null)
                {
                    Debug.LogError("why creating cell with no data?!");
                }
                rowItems.Add(item);
            }
        }
        // IndexOf returns -1 when the selection is null or sits in another row, so no subcell is
        // marked.
        int selectedRow = rowItems.IndexOf(selected);
        equipmentCell.Setup(_tableRowsGroup, OnRowWasSelected, rowItems, selectedRow);
        equipmentCell.HighlightColumn(FindSortedColumnIndex());
        // Column index 3 is hidden outside shop mode, matching the disabled cost sort.
        equipmentCell.HideColumn(3, !isShopMode);
        return cell;
    }

    private void HighlightCells()
    {
        // In shop mode rows mark items the character owns; in inventory mode they mark items that
        // are equipped. The rows are looked up among child objects on every call.
        var rows = GetComponentsInChildren<EquipmentTableCellRowVC>();
        foreach (EquipmentTableCellRowVC row in rows)
        {
            if (isShopMode)
            {
                row.HighlightIfOwned();
            } else
            {
                row.HighlightIfEquipped();
            }
        }
    }

    /// <summary>
    /// Highlighting is re-run every frame, so it follows equip and ownership changes made outside
    /// this controller.
    /// </summary>
    private void Update()
    {
        HighlightCells();
    }

    // Turns on / off all inventory transaction buttons
    private void UpdateControls()
    {
        // The owned-item buttons need inventory mode and a selection. Purchase needs shop mode and
        // a selection, and sell also needs IsOwned. The price reads, for example, "250 Cr." and is
        // blank when nothing is selected.
        UpdateOwnedItemControls(!isShopMode && selected != null);
        purchaseBtn.gameObject.SetActive(isShopMode && selected != null);
        sellBtn.gameObject.SetActive(isShopMode && selected != null && IsOwned(selected));
        priceLbl.gameObject.SetActive(isShopMode);
        priceLbl.text = (selected == null)? "" : selected.Cost.ToString() + " Cr.";
    }

    public override void OnRowWasSelected(SegmentedTableCellSubcellVC row)
    {
        EquipmentTableCellRowVC equipmentRow = (EquipmentTableCellRowVC)row;
        // A null row clears the selection. Only the description and buttons refresh here, not the
        // table.
        selected = (equipmentRow != null) ? equipmentRow.Presented : null;
        UpdateDescription();
        UpdateControls();
    }

    public virtual void OnCategoryDropdownChanged()
    {
        selected = null;
        UpdateView();
    }

    public void OnFullDescriptionBtn()
    {
        if (selected != null)
        {
            // The traits line is left out entirely when traits are null or empty. The modal text
            // is stats, skill requirement, traits and description, separated by line breaks.
            string traitsLine = string.IsNullOrEmpty(selected.Traits) ? "" : "Traits: " + selected.Traits + "\n";
            Action<ModalWindow> descriptionCallback = delegate (ModalWindow window) {
                DescriptionModalWindow descriptionWindow = (window as DescriptionModalWindow);
                descriptionWindow.Setup(selected.Name, "\n" + selected.StatsDescription() + "\n"
                    + UpdateSkillReq() + "\n" + traitsLine + "\n" + selected.Description);
            };
            NavManager.ShowModalWindow(ModalID.DESCRIPTION, descriptionCallback, ModalWindowMode.NEXT);
        }
    }

    public bool IsEquiped(EquipmentDM item)
    {
        // Matches by instance ID, so only this exact owned piece counts, not another copy of the
        // same item.
        return DataModel.Character.InventoryEquipped().Any(eq => eq.rawData.InstanceID == item.rawData.InstanceID);
    }

    public bool IsOwned(EquipmentDM item)
    {
        // Ownership matches on name, tech level and cost, so any owned copy of a catalogue entry
        // counts as owned.
        foreach (EquipmentDM equipment in DataModel.Character.Inventory(false))
        {
            if (equipment.Name == item.Name && equipment.TechLevel == item.TechLevel && equipment.Cost == item.Cost)
            {
                return true;
            }
        }
        return false;
    }

    private void SortEquipment()
    {
        // Filtering runs first, and each branch builds a new list; an unmatched sort mode keeps
        // the filtered order. The first column sorts by the raw data's describable name, and the
        // others sort by weight, tech level and cost.
        FilterEquipement();
        if (_sortingMode == TableSortingMode.ASC_FIRST)
        {
            allEquipment = allEquipment.OrderBy(eq => ((IDescribable)eq.rawData).Name).ToList();
        }
        else if (_sortingMode == TableSortingMode.DESC_FIRST)
        {
            allEquipment = allEquipment.OrderByDescending(eq => ((IDescribable)eq.rawData).Name).ToList();
        }
        else if(_sortingMode == TableSortingMode.ASC_SECOND)
        {
            allEquipment = allEquipment.OrderBy(eq => eq.rawData.Weight).ToList();
        }
        else if (_sortingMode == TableSortingMode.DESC_SECOND)
        {
            allEquipment = allEquipment.OrderByDescending(eq => eq.rawData.Weight).ToList();
        }
        else if (_sortingMode == TableSortingMode.ASC_THIRD)
        {
            allEquipment = allEquipment.OrderBy(eq => eq.rawData.TechLevel).ToList();
        }
        else if (_sortingMode == TableSortingMode.DESC_THIRD)
        {
            allEquipment = allEquipment.OrderByDescending(eq => eq.rawData.TechLevel).ToList();
        }
        else if (_sortingMode == TableSortingMode.ASC_FOURTH)
        {
            allEquipment = allEquipment.OrderBy(eq => eq.rawData.Cost).ToList();
        }
        else if (_sortingMode == TableSortingMode.DESC_FOURTH)
        {
            allEquipment = allEquipment.OrderByDescending(eq => eq.rawData.Cost).ToList();
        }

        foreach (EquipmentDM item in allEquipment)
        {
            if (item.rawData == null)
            {
                Debug.LogError("got ya");
            }
        }
    }

    public List<EquipmentDM> GetAllEquipment()
    {
        // Replaces the working list with the full catalogue, unfiltered and unsorted, whatever the
        // mode.
        allEquipment = DataModel.Equipment();
        return allEquipment;
    }

}

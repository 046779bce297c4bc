/*
 * Lists the character's skills in a paged table, where each table section shows up to nine rows.
 * UpdateView rebuilds the list: it takes the category skills and appends their children, drops
 * skills whose governing attribute is missing or disabled, then filters and sorts. SetupCell later
 * slices that list into sections. The selected skill feeds the description text, the roll, plus
 * and minus buttons, and the level-change handler. When SetupForModal has been called, rolling
 * hands the skill to the combat callback instead of opening a roll modal.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using com.torbelio.DCS.UI;
using DG.Tweening;
using com.torbelio.Traveller.DataModel;

public class SkillsListingVC : ListingBaseVC
{
    [SerializeField] private Dropdown _categoryDropdown;
    [SerializeField] private Toggle _sortByCategoryToggle;
    [SerializeField] private Text _descriptionTitle;
    [SerializeField] private Text _descriptionText;

    [SerializeField] private ColoredSelectableVC _plusBtn;
    [SerializeField] private ColoredSelectableVC _minusBtn;
    [SerializeField] private ColoredSelectableVC _rollBtn;

    [SerializeField] private GameObject _closeBtnObject;
    [SerializeField] private Button _closeBtn;

    /// <summary>
    /// When set, the roll button passes the selected skill to this callback and opens no modal.
    /// </summary>
    private Action<SkillDM> _combatCallback;

    /// <summary>
    /// Flattened, filtered and sorted list that the sections index into, nine per section.
    /// </summary>
    private List<SkillDM> _skills;
    private SkillDM _selectedSkill;

    protected override void OnEnable()
    {
        Debug.Log("In OnEnable()"); Console.WriteLine("In OnEnable()");
        // Options are rebuilt on each enable. Index 0 is "All Categories", so a dropdown value N
        // maps to SkillCategories()[N - 1] in FilterAndSortSkills.
        _categoryDropdown.options.Clear();
        _categoryDropdown.options.Add(new Dropdown.OptionData("All Categories"));
        foreach (string category in DataModel.SkillCategories())
        {
            _categoryDropdown.options.Add(new Dropdown.OptionData(category));
        }

        // Removing the old listeners first keeps repeated enables from stacking duplicate refresh
        // handlers.
        _sortByCategoryToggle.onValueChanged.RemoveAllListeners();
        _sortByCategoryToggle.onValueChanged.AddListener((bool b) =>
        {
            UpdateView();
        });

        base.OnEnable();

        // Hidden on enable; SetupForModal must run after this to show it, or the button stays
        // hidden.
        _closeBtnObject.SetActive(false);
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        // Drops the close-modal listener, so SetupForModal has to be called again on each modal
        // use.
        _closeBtn.onClick.RemoveAllListeners();
    }

    public override void UpdateView()
    {
        base.UpdateView();

        // Data
        _skills = DataModel.Character.CategorySkills;
        // Children are collected separately and appended after all parents, because adding to
        // _skills while enumerating it would throw.
        List<SkillDM> childSkills = new List<SkillDM>();
        foreach (SkillDM parentSkill in _skills)
        {
            foreach (SkillDM childSkill in parentSkill.children)
            {
                childSkills.Add(childSkill);
            }
        }
        _skills.AddRange(childSkills);

        // A skill is removed only if its attribute is neither Soc nor Non and the character lacks
        // that attribute or has it disabled; every other skill is kept.
        List<SkillDM> skillsToRemove = new List<SkillDM>();
        foreach (SkillDM skill in _skills)
        {
            if (skill.attribute != Attr.Soc)
            {
                AttributeDM att = DataModel.Character.FindAttribute(skill.attribute);
                if (skill.attribute != Attr.Non)
                {
                    if (att == null || !att.IsEnabled)
                    {
                        skillsToRemove.Add(skill);
                    }
                    else
                    {
                        continue;
                    }
                }
                else
                {
                    continue;
                }
            }
            else
            {
                continue;
            }
        }
        // Removal happens after the scan because removing inside the foreach over _skills would
        // throw.
        foreach (SkillDM skillToRemove in skillsToRemove)
        {
            _skills.Remove(skillToRemove);
        }

        FilterAndSortSkills();

        // resize content offset
        float contentOffset = table.ScrollCoord;
        table.ReloadData();
        table.ScrollCoord = contentOffset;

        // update control btns
        UpdateRowControls(true);
        UpdateDescription();
        columnSwitcher.UpdateSwitches();

        foreach (SkillsTableCellRowVC cellRowVC in this.GetComponentsInChildren<SkillsTableCellRowVC>())
        {
            // Child rows are indented only while sorting by category.
            cellRowVC.UpdateView(_sortingMode == TableSortingMode.DESC_FIRST || _sortingMode == TableSortingMode.ASC_FIRST);
        }
    }

    // Unselected to the table... this happens when you tap elsewhere other than row selection.
    public override void Unselect()
    {
        _selectedSkill = null;
    }

    public override int NumberOfSectionsForTable(TableVC table)
    {
        // Nine skills per section, rounded up: 20 skills give ceil(20 / 9) = 3 sections.
        return Mathf.CeilToInt(((float)_skills.Count / 9f));
    }

    protected override TableCellVC SetupCell(TableCellVC cell, int index)
    {
        // cast
        SkillsTableCellVC skillsCell = (SkillsTableCellVC)cell;

        // Exercise the data into a table for UI.
        List<SkillDM> skills = new List<SkillDM>();
        // Section index 2 reads indices 18 to 26; with 20 skills only 18 and 19 exist, so that
        // section holds two rows.
        for (int i = 0; i < 9; ++i)
        {
            int dataIndex = i + index * 9;
            if (dataIndex < _skills.Count)
            {
                SkillDM skill = _skills[dataIndex];
                skills.Add(skill);
            }
        }

        // This is -1 when the selected skill is not in this section.
        int selectedIndex = skills.IndexOf(_selectedSkill);

        skillsCell.Setup(_tableRowsGroup, OnRowWasSelected, skills, selectedIndex);

        skillsCell.HighlightColumn(FindSortedColumnIndex());

        return skillsCell;
    }

    private void UpdateRowControls(bool instantly)
    {
        Action updateAction = () =>
        {
            _rollBtn.SetDisabled(_selectedSkill == null);

            // A learned SKILL that has children is treated as a category, so its level cannot be
            // raised.
            bool isChildOfRoot = _selectedSkill != null && _selectedSkill.type == SkillType.SKILL && _selectedSkill.IsLearned && _selectedSkill.children.Count > 0;
            // The null check comes first and short-circuits, so the type is read only when a skill
            // is selected.
            _plusBtn.SetDisabled(_selectedSkill == null || isChildOfRoot || (_selectedSkill.type == SkillType.POWER));
            _minusBtn.SetDisabled(_selectedSkill == null || _selectedSkill.type == SkillType.POWER);
        };

        if (instantly)
        {
            updateAction();
        }
        else
        {
            // Delay enough to update UI.
            DOVirtual.DelayedCall(0.1f, () =>
            {
                updateAction();
            });
        }
    }

    public override void OnRowWasSelected(SegmentedTableCellSubcellVC row)
    {
        SkillsTableCellRowVC cellRow = (SkillsTableCellRowVC)row;
        _selectedSkill = cellRow != null ? cellRow.Skill : null;

        UpdateDescription();
        UpdateRowControls(false);
    }

    protected override void UpdateDescription()
    {
        if (_selectedSkill != null)
        {
            _descriptionTitle.text = _selectedSkill.title + " " + _selectedSkill.LevelText;
            _descriptionText.text = _selectedSkill.description;
        }
        else
        {
            _descriptionTitle.text = string.Empty;
            _descriptionText.text = string.Empty;
        }
    }

    /// <summary>
    /// Order is: possessed-only filter, then category filter, then sort. Category sorting is
    /// ascending or descending, and any other mode is passed through to SortBySkills.
    /// </summary>
    private void FilterAndSortSkills()
    {
        if (this._onlyPosessedMode)
        {
            _skills = SkillFilter.FindPosessed(_skills);
        }

        if (_categoryDropdown.value > 0)
        {
            string category = DataModel.SkillCategories()[_categoryDropdown.value - 1];
            _skills = SkillFilter.FindCategory(_skills, category);
        }

        if (_sortingMode == TableSortingMode.ASC_FIRST)
        {
            SkillFilter.SortByCategories(_skills, false);
        }
        else if (_sortingMode == TableSortingMode.DESC_FIRST)
        {
            SkillFilter.SortByCategories(_skills, true);
        }
        else
        {
            SkillFilter.SortBySkills(_skills, _sortingMode);
        }
    }

    #region Touch Events
    public void OnRollBtn()
    {
        if (_selectedSkill == null)
        {
            Log.Warning("roll button should be disabled when no skill is selected");
            return;
        }

        // In modal (combat) use, the selection is handed back to the caller instead of rolling.
        if (_combatCallback != null)
        {
            _combatCallback(_selectedSkill);
            return;
        }

        // Show skill rolling modal.
        NavigationManager navManager = Locator.L.Request<ReqNavigationManager, NavigationManager>(new ReqNavigationManager());
        // SKILL opens the skill roll modal, and POWER or TALENT opens the psi roll modal; any
        // other type does nothing.
        if (_selectedSkill.type == SkillType.SKILL)
        {
            Action<ModalWindow> initAction = delegate (ModalWindow window)
            {
                SkillRollingModalWindow skillModal = (SkillRollingModalWindow)window;
                skillModal.SetupRoll(_selectedSkill);
            };

            navManager.ShowModalWindow(ModalID.ROLL_SKILL, initAction, ModalWindowMode.NEXT);
        }
        else if (_selectedSkill.type == SkillType.POWER || _selectedSkill.type == SkillType.TALENT)
        {
            Action<ModalWindow> initAction = delegate (ModalWindow window)
            {
                PsiRollModalWindow skillModal = (PsiRollModalWindow)window;
                skillModal.Setup(_selectedSkill);
            };

            navManager.ShowModalWindow(ModalID.ROLL_PSI, initAction, ModalWindowMode.NEXT);
        }
    }

    public void OnCategoryDropdownChanged()
    {
        Unselect();
        UpdateView();
    }

    public void OnChangeSelectedSkillValueBtn(bool increase)
    {
        if (_selectedSkill == null)
            return;

        // Free-form skills are edited in the custom-skill modal, which is set up with the skill's
        // parent and refreshes the list when done.
        if (_selectedSkill.rawSkill is FreeFormSkill)
        {
            Action<ModalWindow> initAction = delegate (ModalWindow window)
            {
                CustomSkillModalWindow skillModal = (CustomSkillModalWindow)window;
                skillModal.Setup(_selectedSkill.parent, DataModel.Character, UpdateView);
            };

            this.NavManager.ShowModalWindow(ModalID.CUSTOM_SKILL, initAction, ModalWindowMode.NEXT);
            return;
        }

        int? targetLevel = null;
        Debug.Log("In OnChangeSelectedSkillValueBtn(). _selectedSkill: " + _selectedSkill);

        if (increase)
        {
            // Increase level.
            if (_selectedSkill.parent != null && _selectedSkill.parent.Level == null)
            {
                // parent is available and not learned.
                _selectedSkill = _selectedSkill.parent;
                OnChangeSelectedSkillValueBtn(true);
                return;
            }

            // Target skill
            targetLevel = _selectedSkill.Level == null ? 0 : (_selectedSkill.Level + 1);
        }
        else
        {
            // Decrease skill level.
            if (_selectedSkill.Level > 0 && _selectedSkill.Level != null)
            {
                targetLevel = (_selectedSkill.Level != 0) ? (_selectedSkill.Level - 1) : null;
            }
        }

        if (targetLevel != _selectedSkill.Level)
        {
            SkillChangeStatus result = _selectedSkill.TryChangeLevel(targetLevel);
            if (result == SkillChangeStatus.SUCCESS)
            {
                // An unlearned skill is deselected, so the description and buttons clear.
                if (targetLevel == null)
                {
                    _selectedSkill = null;
                }
                UpdateView();
            }
            else if (result == SkillChangeStatus.PARENT_SKILL_REQUIRED)
            {
                // A failed decrease because child skills still need the parent shows a hint to
                // lower the children first.
                ShowRankHint();
            }
        }
    }
    #endregion

    /// <summary>
    /// Switches the listing into modal use: it hides plus and minus, stores the combat callback,
    /// and wires and shows the close button.
    /// </summary>
    public void SetupForModal(UnityEngine.Events.UnityAction closeModalCallback, System.Action<SkillDM> combatCallback)
    {
        _plusBtn.gameObject.SetActive(false);
        _minusBtn.gameObject.SetActive(false);

        _combatCallback = combatCallback;

        _closeBtnObject.SetActive(true);
        _closeBtn.onClick.AddListener(closeModalCallback);
    }

    // Hints
    private void ShowRankHint()
    {
        // Shows a yellow hint telling the user to lower child skills before the root skill.
        Action<ModalWindow> initAction = delegate (ModalWindow window)
        {
            HintModalWindow hintModalWindow = (HintModalWindow)window;
            hintModalWindow.Setup(HintIcon.Yellow, "Decrease child skill values before decreasing the root skill value!");
        };

        this.NavManager.ShowModalWindow(ModalID.HINT, initAction, ModalWindowMode.NEXT);
    }
}

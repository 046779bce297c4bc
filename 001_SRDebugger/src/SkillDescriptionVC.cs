/*
 * Shows the character's category skills in a table, with a title and description panel for the
 * selected skill. It acts as the table's data source, reloads on UpdateView, and listens to the
 * table's selection and visibility events while enabled. After each enable, Update waits until the
 * table is awake and non-empty, then scrolls once to the selected skill. When that skill's cell
 * becomes visible its toggle is turned on, which comes back through the selection handler. Held
 * scroll buttons move the table one unit per frame.
 */
using System.Collections.Generic;
using com.torbelio.DCS.UI;
using UnityEngine;
using UnityEngine.UI;

public class SkillDescriptionVC : UpdatableVC, ITableDataSource
{
    [SerializeField]
    private TableVC  _skillsTable;
    [SerializeField]
    private SkillDescriptionTableCellVC _cellPrefab;
    [SerializeField]
    private Button _scrollUpBtn;
    [SerializeField]
    private Button _scrollDownBtn;
    [SerializeField]
    private Text _title;
    [SerializeField]
    private Text _description;

    private int _selectedSkillIndex;
    public SkillDM SelectedSkill { get; set; }
    private List<SkillDM> _skills;

    bool _upBtnPressed;
    bool _downBtnPressed;
    bool _waitingForTable;

    /// <summary>
    /// Assigning the list recomputes the selected index from SelectedSkill, so SelectedSkill needs
    /// to be set first. IndexOf gives -1 when the skill is absent.
    /// </summary>
    private List<SkillDM> Skills
    {
        get { return _skills; }
        set
        {
            _skills = value;
            _selectedSkillIndex = _skills.IndexOf(SelectedSkill);
        }
    }

    #region UpdatableVC

    protected override void Awake()
    {
        base.Awake();
        _skillsTable.DataSource = this;
        _waitingForTable = false;
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        _upBtnPressed = false;
        _downBtnPressed = false;
        // Arms the one-time scroll to the selected skill each time the view is shown.
        _waitingForTable = true;
        _skillsTable.SectionVisibilityChanged.AddListener(OnSectionVisibilityChanged);
        _skillsTable.SectionSelectionChanged.AddListener(OnSectionSelectionChanged);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        _waitingForTable = false;
        _skillsTable.SectionVisibilityChanged.RemoveListener(OnSectionVisibilityChanged);
        _skillsTable.SectionSelectionChanged.RemoveListener(OnSectionSelectionChanged);
    }

    /// <summary>
    /// The order matters here. The list, and with it the selected index, is replaced before the
    /// table asks for its sections, and the info panel then reads SelectedSkill, which has to be
    /// set.
    /// </summary>
    public override void UpdateView()
    {
        base.UpdateView();
        Skills = DataModel.Character.CategorySkills;
        _skillsTable.ReloadData();
        UpdateSkillInfo();
    }

    #endregion

    #region Button Callbacks

    public void OnScrollBtnPressed(bool up)
    {
        if(up)
        {
            _upBtnPressed = true;
        }
        else
        {
            _downBtnPressed = true;
        }
    }

    public void OnScrollBtnReleased(bool up)
    {
        if(up)
        {
            _upBtnPressed = false;
        }
        else
        {
            _downBtnPressed = false;
        }
    }

    #endregion

    #region Unity Callbacks

    /// <summary>
    /// Up takes priority when both buttons are held. The step is applied per frame, so the scroll
    /// speed depends on the frame rate.
    /// </summary>
    private void Update()
    {
        if(_upBtnPressed)
        {
            ScrollTable(true);
        }
        else if(_downBtnPressed)
        {
            ScrollTable(false);
        }

        if(_waitingForTable && _skillsTable.Awaken && !_skillsTable.IsEmpty)
        {
            _waitingForTable = false;
            ScrollTableToSelectedSkill();
        }
    }

    #endregion

    #region TableView Callbacks

    private void ScrollTable(bool up)
    {
        var prevY = _skillsTable.ScrollCoord;
        var speed = 1.0f;
        var dir = 1;

        if(up)
        {
            dir = -1;
        }

        _skillsTable.ScrollCoord = prevY + (speed * dir);
    }

    private void ScrollTableToSelectedSkill()
    {
        var cellSize = SizeForSectionInTable(_skillsTable, 0);
        // Scrolls to the selected row's start minus 105. With 50-unit rows, index 3 gives 3 * 50 -
        // 105 = 45.
        var scrollToY = _selectedSkillIndex * cellSize - 105f;
        _skillsTable.ScrollCoord = scrollToY;
    }

    /// <summary>
    /// The cell is selected only once it is visible. Turning its toggle on raises
    /// SectionSelectionChanged, which refreshes the info panel.
    /// </summary>
    private void OnSectionVisibilityChanged(int index, bool visible)
    {
        if(index == _selectedSkillIndex && visible)
        {
            _skillsTable.GetCellAtSection(_selectedSkillIndex).Toggle.isOn = true;
        }
    }

    /// <summary>
    /// Every selection change, including the toggle set on visibility, makes this cell's skill the
    /// selected one and rewrites the title and description.
    /// </summary>
    private void OnSectionSelectionChanged(TableCellVC cell, bool selected)
    {
        var index = cell.Index ?? -1;
        SelectedSkill = Skills[index];
        _selectedSkillIndex = index;
        UpdateSkillInfo();
    }

    private void UpdateSkillInfo()
    {
        _title.text = SelectedSkill.title + ": " + SelectedSkill.LevelText;
        _description.text = SelectedSkill.description;
    }

    #endregion

    #region ITableDataSource

    public int NumberOfSectionsForTable(TableVC tableView)
    {
        return Skills.Count;
    }

    /// <summary>
    /// Every row has the prefab's height, so the index is not used.
    /// </summary>
    public float SizeForSectionInTable(TableVC tableView, int index)
    {
        var prefabRect = _cellPrefab.transform as RectTransform;
        return prefabRect.rect.height;
    }

    public TableCellVC CellForSectionInTable(TableVC tableView, int index)
    {
        // Reuses a pooled cell with the prefab's reuse identifier when one is available; otherwise
        // a new one is instantiated.
        var cell = _skillsTable.GetReusableCell(_cellPrefab.ReuseIdentifier) as SkillDescriptionTableCellVC;

        if (cell == null)
        {
            cell = Instantiate(_cellPrefab);
        }

        // Compares by reference, so a different SkillDM object with equal content does not count
        // as selected.
        var selected = (object)SelectedSkill == (object)_skills[index];
        cell.Toggle.isOn = selected;

        cell.Setup(tableView, Skills[index]);

        return cell;
    }

    #endregion
}

/*
 * Keeps a row of toggles in step with a horizontally scrolling TableVC: choosing a toggle scrolls
 * the table, and table scrolling reselects the matching toggle. In page mode each toggle covers a
 * page of _visibleColums sections; otherwise each toggle is one possible first visible section.
 * _blockToggles is raised while code sets toggles, so OnToggleSwitched doesn't scroll in response.
 */
using DG.Tweening;
using System;
using UnityEngine;
using UnityEngine.UI;
using com.torbelio.DCS.UI;

public class TableCellSwitcherVC : MonoBehaviour {
	
	#region Fields

	[SerializeField] bool _switchPages = true;
	[SerializeField] int _visibleColums = 3;
	[SerializeField] private TableVC _table;
	[SerializeField] private System.Collections.Generic.List<Toggle> _allToggles;
	[SerializeField] private Scrollbar horizontalScroll;

	BaseEquipmentListVC baseEquipment;
	ToggleGroup _group;
	System.Collections.Generic.List<Toggle> _currentToggles;
	bool _updateRequired;
	bool _blockToggles;

	#endregion
	
	#region Mechanism

	void Awake () {
		_group = GetComponent<ToggleGroup>();
	}

	void OnEnable()
	{
		_updateRequired = true;
		_blockToggles = false;
		_table.SectionVisibilityChanged.AddListener(OnTableSectionVisibilityChanged);
	}

	void OnDisable() {
		_table.SectionVisibilityChanged.RemoveListener(OnTableSectionVisibilityChanged);
	}

	bool IsInSwitchPagesMode () {
		return (_switchPages && _visibleColums > 1);
	}	

	private void OnTableSectionVisibilityChanged(int sectionIndex, bool visible) {
		// Selection is updated 0.1 s later on unscaled time, and each visibility change schedules
		// its own call.
		DOVirtual.DelayedCall(0.1f, UpdateSelection, true);
	}

	public event VoidDelegate onTableMoved;

	void UpdateSelection() {
		int from = _table.VisibleSectionRange.from;
		int to = from + _table.VisibleSectionRange.count;
		int count = _table.DataSource.NumberOfSectionsForTable(_table);
		int prevIndex = -1;

		if(IsInSwitchPagesMode()) {
			if (moreMenuThanToggles())
			{
				prevIndex = GetToggleIndexByColumnIndex(from);
			} else {
				// Scans visible sections from the end for a page start that is the last or
				// second-last section, or is not the last visible one; with 3 columns, 7 sections
				// and sections 3 to 5 visible, section 3 qualifies and toggle 1 is chosen.
				for (int i = to - 1; i >= from; i--) {
					if (i % _visibleColums == 0) {
						if (i == count || i + 1 == count || (i + 1) < to) {
							prevIndex = Mathf.CeilToInt((float)i / _visibleColums);
							break;
						}
					}
				}
			}
		} else {
			prevIndex = from;
		}

		if(prevIndex >= 0 && prevIndex < _currentToggles.Count) {
			_blockToggles = true;
			_currentToggles[prevIndex].isOn = true;
			_blockToggles = false;
		}
	}

	void Update() {
		if(_updateRequired && _table.DataSource != null) {
			_updateRequired = false;
			UpdateSwitches();
		}
	}

	public void UpdateSwitches () {
		_blockToggles = true;
		int toggleCount = (IsInSwitchPagesMode())? NumberOfPages() : _table.DataSource.NumberOfSectionsForTable(_table);
		_currentToggles = new System.Collections.Generic.List<Toggle>(toggleCount);
		for (int i = 0; i < _allToggles.Count; i++) {
			// Page mode shows one toggle per page, so 7 sections over 3 columns gives 3; otherwise
			// it shows sections minus columns plus one, so 5 sections gives 3 start positions.
			bool shouldDisplay = (IsInSwitchPagesMode())? (i < toggleCount) : (i < toggleCount - (_visibleColums - 1));
			_allToggles[i].gameObject.SetActive(shouldDisplay);
			if(shouldDisplay) {
	            _allToggles[i].isOn = false;
				_currentToggles.Add(_allToggles[i]);
			}
		}
        // After reversing, the list runs opposite to _allToggles, so index 0 is the last shown
        // toggle and the one selected first.
        _currentToggles.Reverse();

		if(_currentToggles.Count > 0) {
        	_currentToggles[0].isOn = true;
		}
		_blockToggles = false;
	}

	public void OnToggleSwitched() {
		if(_blockToggles) return;

		if(_group == null) return;
		Toggle toggle = _group.ActiveToggle();

		if(toggle == null) return;

        int i = _currentToggles.IndexOf(toggle);
        if(i == -1) return;

        float coord;

        if(IsInSwitchPagesMode()) {
            int _cCount = _table.DataSource.NumberOfSectionsForTable(_table);
			i = GetColumnIndexByToggleIndex(i);
            // The last page is clamped so the table never scrolls past its end: toggle 2 with 3
            // columns and 7 sections maps to column 6, clamped to 4.
            if(i >= _cCount - _visibleColums)
            {
                i = _cCount - _visibleColums;
            }
			coord = _table.GetScrollCoordForSection(i);
			_table.ScrollCoord = coord;
            if(onTableMoved != null)
			    onTableMoved();
        } else {
            coord = _table.GetScrollCoordForSection(i);
			_table.ScrollCoord = coord;
            if(onTableMoved != null)
			    onTableMoved();
        }
	}

	private int GetColumnIndexByToggleIndex(int _tIndex) {
		return _tIndex * _visibleColums;
	}

	private int GetToggleIndexByColumnIndex(int _cIndex)
	{
		float colIndex = 0;
		float c_Count = (float)_table.DataSource.NumberOfSectionsForTable(_table);
		colIndex = 0;
		// Returns the first toggle whose page starts at or after the column, so column 4 with 3
		// columns gives toggle 2; 0 if none does.
		for (; colIndex < _currentToggles.Count; colIndex++) {
			if(GetColumnIndexByToggleIndex((int)colIndex) >= _cIndex) {
				return Mathf.Clamp((int)colIndex, 0, 999999);
			}
		}
		return 0;
	}

	public bool moreMenuThanToggles () {
		float c_Count = (float)_table.DataSource.NumberOfSectionsForTable(_table);
		float pages = c_Count / _visibleColums;

		float prevPages = c_Count / ((float)(_currentToggles.Count - 1) * (pages / _currentToggles.Count) * _visibleColums);

		return _currentToggles.Count < pages;
	}

	private int NumberOfPages() {
		return Mathf.CeilToInt((float)_table.DataSource.NumberOfSectionsForTable(_table) / _visibleColums);
	}
	#endregion
}

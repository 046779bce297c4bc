/*
 * Base for a sortable table listing that acts as its TableVC's data source and builds every cell
 * from one prefab; subclasses supply the section count, cell contents, details pane, row selection
 * and unselect, which throw NotImplementedException here. Sorting toggles and the owned-only
 * filter change shared state, clear the selection and redraw through UpdateView.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using com.torbelio.DCS.UI;

public class ListingBaseVC : UpdatableVC, ITableDataSource {

	#region Fields

	[SerializeField] private SegmentedTableCellVC cellPrefab;
	[SerializeField] protected TableVC table;
	[SerializeField] protected TableCellSwitcherVC columnSwitcher;

	protected TableSortingMode _sortingMode;
	protected bool _onlyPosessedMode;
	protected ToggleGroup _tableRowsGroup;
	/// <summary>
	/// While true, sorting-toggle events are dropped before DetermineState runs, so a switch's
	/// reversed state is left untouched.
	/// </summary>
	protected bool _blockSortingToggles;

	#endregion

	#region Hub

	protected override void Awake() {
		base.Awake();
		table.DataSource = this;
		_tableRowsGroup = GetComponent<ToggleGroup>();
		_onlyPosessedMode = true;
		_sortingMode = TableSortingMode.ASC_FIRST;
	}

	#endregion
	

	//===========================================================================
	// Table
	//===========================================================================


	#region ITableDataSource implementation

	public virtual int NumberOfSectionsForTable (TableVC table) {
		throw new NotImplementedException();
	}

	public float SizeForSectionInTable (TableVC table, int index) {
		// Every section has the prefab's rect width, so all columns are the same size.
		return (cellPrefab.transform as RectTransform).rect.width;
	}

	public TableCellVC CellForSectionInTable (TableVC tableView, int index) {
		// A pooled cell with the prefab's reuse identifier is taken first; a new one is
		// instantiated only when the pool returns none.
		SegmentedTableCellVC cell = table.GetReusableCell(cellPrefab.ReuseIdentifier) as SegmentedTableCellVC;
		if (cell == null) {
			cell = Instantiate(cellPrefab);
		}
		return SetupCell(cell, index);
	}

	protected virtual TableCellVC SetupCell(TableCellVC cell, int index) {
		throw new NotImplementedException ();
	}

	#endregion

	//===========================================================================
	// Details pane
	//===========================================================================


	protected virtual void UpdateDescription() {
		throw new NotImplementedException();
	}

	public virtual void OnRowWasSelected(SegmentedTableCellSubcellVC row) {
		throw new NotImplementedException();
	}

	//===========================================================================
	// Sorting mechanism
	//===========================================================================

	public void OnChangeSortingModeBtn(TableSortingSwitchVC tableSwitch) {
		if(_blockSortingToggles) return;

		tableSwitch.DetermineState();
		_sortingMode = tableSwitch.IsReversed ? tableSwitch.ReversedMode : tableSwitch.NormalMode;
		Unselect();
		UpdateView();
	}

	public void OnDisplayOnlyPosessedBtn(bool onlyPosessed) {
		// Repeating the current value does nothing, so the selection survives and no redraw
		// happens.
		if(_onlyPosessedMode != onlyPosessed) {
			_onlyPosessedMode = onlyPosessed;
			Unselect();
			UpdateView();
		}
	}

	public virtual void Unselect () {
		throw new NotImplementedException();
	}

	// Utilities
	protected int FindSortedColumnIndex() {
		// Sorting mode values come in consecutive pairs per column: values 1 and 2 give column 0,
		// 3 and 4 give column 1, and a value of 0 gives -1.
		return Mathf.FloorToInt((((int)_sortingMode) - 1f) / 2f);
	}
}

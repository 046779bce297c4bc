/*
 * Lays list data out across a fixed set of subcell toggles. The cell's own toggle is disabled, and
 * the subcells share a `ToggleGroup`, which gives one-of-many selection. `Setup` shows as many
 * subcells as there are data items, and derived classes fill each shown subcell in `SetupSubcell`.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace com.torbelio.DCS.UI
{

	public abstract class SegmentedTableCellVC : TableCellVC
	{
		[SerializeField]
		protected List<SegmentedTableCellSubcellVC> _subcells;


		protected override void Awake()
		{
			base.Awake();
			// Segmented cells aren't normal toggles
			Toggle.enabled = false;
		}

		public void Setup<T>(ToggleGroup subcellToggleGroup, Action<SegmentedTableCellSubcellVC> onSubcellWasSelected, List<T> data, int selectedSubcell)
		{



			// For example, 3 items with 4 subcells shows subcells 0 to 2 and hides subcell 3; 5
			// items throws before any subcell changes.
			if (data.Count > _subcells.Count)
			{
				throw new Exception("Too much data for a columned table cell!");
			}

			for (int i = 0; i < _subcells.Count; i++)
			{
				if (data.Count > i)
				{
					_subcells[i].gameObject.SetActive(true);
					// Clears listeners from an earlier `Setup`, so callbacks don't pile up on a
					// reused cell.
					_subcells[i].SegmentedTableCellSubcellWasSelected.RemoveAllListeners();
					_subcells[i].Toggle.group = subcellToggleGroup;
					// Set before the new listener is attached, so the initial selection does not
					// report to `onSubcellWasSelected`; a `selectedSubcell` of -1 selects none.
					_subcells[i].Toggle.isOn = (i == selectedSubcell);
					_subcells[i].SegmentedTableCellSubcellWasSelected.AddListener(delegate(SegmentedTableCellSubcellVC subcell)
						{
							onSubcellWasSelected.Invoke(subcell);
						});	
					// Throws unless a derived class overrides it.
					SetupSubcell(i, data);
				}
				else
				{
					_subcells[i].gameObject.SetActive(false);
				}
			}
		}

		protected virtual void SetupSubcell<T>(int index, List<T> data)
		{
			throw new NotImplementedException();
		}
	}
}

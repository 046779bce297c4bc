/*
 * Fills one career table row from a term: its number, name, assignment, and title followed by
 * rank.
 */
using System.Collections.Generic;
using com.torbelio.DCS.UI;
using TMPro;
using UnityEngine;

public class CareerTableCellVC : SegmentedTableCellWithTextColumnsVC
{
	protected override void SetupSubcell<T>(int index, List<T> data)
	{
		if( !( data[index] is TermDM ) )
		{
			Log.Error("ahh... inheritance...");
		}

		var item = data[index] as TermDM;
		var castedSubcell = (CareerTableCellRowVC)_subcells[index];

		// D2 pads to two digits, so term 3 shows as 03.
		castedSubcell.Columns[0].text = string.Format("{0:D2}", item.Number);
		castedSubcell.Columns[1].text = item.Name;
		castedSubcell.Columns[2].text = item.Assignment;
		castedSubcell.Columns[3].text = item.Title + " " + item.Rank;
		castedSubcell.Term = item;
	}
}

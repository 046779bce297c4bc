/*
 * Fills one subcell row of a segmented equipment cell from the EquipmentDM at the given index.
 * Name, rounded mass, tech level and formatted cost go into columns 0 to 3, and the item is stored
 * on the row so that row can highlight it later.
 */
using System.Collections.Generic;
using com.torbelio.DCS.UI;
using com.torbelio.Traveller.utility;
using UnityEngine;

public class EquipmentTableCellVC : SegmentedTableCellWithTextColumnsVC
{
    protected override void SetupSubcell<T>(int index, List<T> data)
    {
        var equipment = data[index] as EquipmentDM;
        var rowToSetup = (EquipmentTableCellRowVC)_subcells[index];

        foreach (var d in data)
        {
            if (d == null)
            {
                Debug.LogError("setting up multicell with null element");
            }
        }

        rowToSetup.Columns[0].text = equipment.Name;
        // Zero mass or cost shows a dash instead of a number. Mathf.RoundToInt rounds halves to
        // even, so a mass of 2.5 is shown as 2.
        rowToSetup.Columns[1].text = equipment.Mass != 0
            ? Mathf.RoundToInt(equipment.Mass).ToString()
            : "-";
        rowToSetup.Columns[2].text =  equipment.TechLevel.ToString();
        rowToSetup.Columns[3].text = equipment.Cost != 0 ? Utility.formatCost(equipment.Cost) : "-";
        rowToSetup.Presented = equipment;

    }
}

/*
 * A row inside a segmented equipment table cell that keeps the EquipmentDM it shows. It restyles
 * its first text column according to whether the nearest parent BaseEquipmentListVC reports that
 * item as equipped or owned. The base class's per-column highlight hook is left empty, so only
 * these checks change the styling.
 */
using com.torbelio.DCS.UI;
using UnityEngine.UI;
using UnityEngine;

public class EquipmentTableCellRowVC : SegmentedTableCellSubcellWithTextColumnsVC
{
    public EquipmentDM Presented
    {
        get;
        set;
    }

    private BaseEquipmentListVC _manager;

    /// <summary>
    /// Searches up the hierarchy on first use and caches the result. While no parent list is found,
    /// each access searches again and returns null.
    /// </summary>
    private BaseEquipmentListVC Manager
    {
        get
        {
            if (_manager == null)
            {
                _manager = GetComponentInParent<BaseEquipmentListVC>();
            }

            return _manager;
        }
    }

    public void HighlightIfEquipped()
    {
        if (Presented == null || Manager == null)
        {
            Debug.LogWarning("wrong game");
            return;
        }

        Highlight(Manager.IsEquiped(Presented));
    }

    public void HighlightIfOwned()
    {
        var thePresented = Presented;
        var isOwned = Manager.IsOwned(thePresented);
        Highlight(isOwned);
    }

    /// <summary>
    /// Picks one of four colors from two inputs: the row's Toggle state chooses the dark or light
    /// pair, and the flag chooses within that pair. Highlighted rows are also set to italic. A
    /// Toggle must be on the same object.
    /// </summary>
    private void Highlight(bool highlighted)
    {
        var column = Columns[0];

        if (GetComponent<Toggle>().isOn)
        {
            column.color = highlighted ? UIColorValues.Color(UIColor.BLACK) : UIColorValues.Color(UIColor.NAVY);
        }
        else
        {
            column.color = highlighted ? UIColorValues.Color(UIColor.WHITE) : UIColorValues.Color(UIColor.BLUE_LIGHT);
        }

        column.fontStyle = highlighted ? FontStyle.Italic : FontStyle.Normal;
    }

    public override void HighlightColumn(int index)
    {
        // Do nothing here, using Highlight() methods in concrete implementation.
    }
}

/*
 * Fills the row at an index from the contact at the same index. Name, location and type go into
 * the first three text columns, and the row keeps the contact so selection can return it.
 */
using System.Collections.Generic;
using UnityEngine;
using com.torbelio.DCS.UI;

public class ContactsTableCellVC : SegmentedTableCellWithTextColumnsVC
{
    public ContactDM Contact { get; private set; }

    protected override void SetupSubcell<T>(int index, List<T> data)
    {
        if (!(data[index] is ContactDM))
        {
            Log.Error("SegmentedTableCellWithTextColumnsVC... even this name sounds weird. Anyway this should be generic thing");
        }

        ContactDM contact = data[index] as ContactDM;

        // The cast throws if the subcell is not a ContactsTableCellRowVC.
        ContactsTableCellRowVC row = (ContactsTableCellRowVC)_subcells[index];

        row.Columns[0].text = contact.Name;
        row.Columns[1].text = contact.Location;
        row.Columns[2].text = contact.Type.ToString();
        row.Contact = contact;
    }
}

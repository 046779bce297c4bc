/*
 * Table row that keeps the contact it shows, read back on selection.
 */
using com.torbelio.DCS.UI;

public class ContactsTableCellRowVC : SegmentedTableCellSubcellWithTextColumnsVC
{
    public ContactDM Contact { get; set; }
}

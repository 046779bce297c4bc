/*
 * A table row that keeps the term it displays, which is read back when the row is selected.
 */
using com.torbelio.DCS.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CareerTableCellRowVC : SegmentedTableCellSubcellWithTextColumnsVC {

	public TermDM Term{ get; set; }

}

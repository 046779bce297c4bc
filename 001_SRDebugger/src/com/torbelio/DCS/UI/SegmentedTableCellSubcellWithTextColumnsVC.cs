using UnityEngine;
using UnityEngine.UI;

namespace com.torbelio.DCS.UI
{

	/// <summary>
	/// A segment of a table cell that shows its item as a row of text columns.
	/// </summary>
	public class SegmentedTableCellSubcellWithTextColumnsVC : SegmentedTableCellSubcellVC
	{
		[SerializeField]
		private Text[] _columns;

		public Text[] Columns { get { return _columns; } }

		/// <summary>
		/// The column the table is sorted by is bold, the others normal; -1 leaves all normal.
		/// </summary>
		public virtual void HighlightColumn(int index)
		{
			for (int i = 0; i < Columns.Length; i++)
			{
				Columns[i].fontStyle = (i == index) ? FontStyle.Bold : FontStyle.Normal;
			}
		}

		public void HideColumn(int index, bool hide)
		{
			Columns[index].gameObject.SetActive(!hide);
		}
	}
}

namespace com.torbelio.DCS.UI
{

	/// <summary>
	/// A segmented cell whose segments are rows of text columns; column changes apply to every
	/// segment alike.
	/// </summary>
	public abstract class SegmentedTableCellWithTextColumnsVC : SegmentedTableCellVC
	{
		public virtual void HighlightColumn(int index)
		{
			foreach (SegmentedTableCellSubcellVC subcell in _subcells)
			{
				((SegmentedTableCellSubcellWithTextColumnsVC)subcell).HighlightColumn(index);
			}
		}

		public void HideColumn(int index, bool hide)
		{
			foreach (SegmentedTableCellSubcellVC subcell in _subcells)
			{
				((SegmentedTableCellSubcellWithTextColumnsVC)subcell).HideColumn(index, hide);
			}
		}
	}
}

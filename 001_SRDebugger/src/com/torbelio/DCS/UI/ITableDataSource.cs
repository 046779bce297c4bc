namespace com.torbelio.DCS.UI
{

	/// <summary>
	/// Feeds a TableVC: how many sections it has, how long each is along the scroll axis, and the
	/// cell that shows a section.
	/// </summary>
	public interface ITableDataSource
	{
		int NumberOfSectionsForTable(TableVC table);

		float SizeForSectionInTable(TableVC table, int index);

		TableCellVC CellForSectionInTable(TableVC table, int index);
	}
}

namespace Prinovio
{
	/// <summary>
	/// Gives a TableView its rows: how many, how high, and the cell that shows each.
	/// </summary>
	public interface ITableViewDataSource
	{
		int GetNumberOfRowsForTableView(TableView tableView);
		float GetHeightForRowInTableView(TableView tableView, int row);
		TableViewCell GetCellForRowInTableView(TableView tableView, int row);
	}
}

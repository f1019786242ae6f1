namespace SyriFen.Controls.ListViewControl
{
	/// <summary>
	/// The controller half of a list view: it owns the rows, the selection and the top row.
	/// </summary>
	public interface IListViewController
	{
		int RowCount { get; }

		int TopRow { get; set; }

		int IndexOf(IRowData row);

		bool GetRowAt(int index, ref IRowData row);

		bool GetRowsAt(int index, int count, ref IRowData[] rows);

		bool GetRowFromId(string id, ref IRowData row);

		void Select(IRowData row);

		void SelectTo(IRowData row, bool clearSelected);

		void AppendToSelected(IRowData row, bool deSelectSelected);

		void ClearSelected();

		void SetFocused(IRowData row);

		IRowData GetFocused();

		string[] GetSelected();
	}
}

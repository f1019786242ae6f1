using System;
using System.Windows.Forms;

namespace SyriFen.Controls.ListViewControl
{
	/// <summary>
	/// The view half of a list view: it shows the rows its controller gives it, one row control
	/// per visible row, and reports scrolling back to the controller.
	/// </summary>
	public interface IListView
	{
		event ScrollEventHandler Scroll;

		event ListViewRowEventHandler RowAdded;

		event ListViewRowEventHandler RowRemoved;

		IListViewController Controller { get; set; }

		Control Control { get; }

		Type RowType { get; set; }

		int RowsVisible { get; }

		int CompleteRowsVisible { get; }

		IRowData GetRow(int x, int y);

		void UpdateView();
	}
}

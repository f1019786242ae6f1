using System.Windows.Forms;

namespace SyriFen.Controls.ListViewControl
{
	/// <summary>
	/// A control that shows one IRowData in a list view; the view creates it from its RowType and
	/// hands it a new row with Update whenever the visible rows change.
	/// </summary>
	public interface IRowControl
	{
		IRowData Data { get; }

		Control Control { get; }

		void Update(IRowData row);
	}
}

using System.Windows.Forms;

namespace SyriFen.Controls
{
	/// <summary>
	/// Supplies a ListControl with its item count and with one control per visible slot.
	/// </summary>
	public interface IListControlRowSource
	{
		int Count { get; }

		Control CreateControl(int index);

		void DestroyControl(Control control);

		void PopulateControl(Control control, int index);
	}
}

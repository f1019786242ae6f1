using System;
using System.Windows.Forms;

namespace SyriFen.Controls
{
	/// <summary>
	/// One cell of a ListRow: the row lays out ItemControl, sizes it unless FixedSize, and calls
	/// Paint with the row's paint data.
	/// </summary>
	public interface IListRowItem : IDisposable
	{
		Control ItemControl { get; }

		bool FixedSize { get; }

		void Paint(ListPaintData paintData);
	}
}

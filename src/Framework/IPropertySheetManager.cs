using System.Windows.Forms;

namespace SyriFen.Framework
{
	/// <summary>
	/// Holds the property sheets of a settings window; sheets use its window as the owner of
	/// the dialogs they open.
	/// </summary>
	public interface IPropertySheetManager
	{
		Form Owner { get; }
	}
}

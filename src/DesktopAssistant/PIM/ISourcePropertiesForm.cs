using System.Windows.Forms;
using SyriFen.PIM;

namespace SyriFen.DesktopAssistant.PIM
{
	/// <summary>
	/// An interface for a derived class of UserControl that 
	/// will handle PIM application configuration.
	/// </summary>
	public interface ISourcePropertiesForm
	{
		/// <summary>
		/// Gets a PIMConfig to describe the configuration state.
		/// </summary>
		/// <returns>
		/// A PIMConfig object
		/// </returns>
		PIMConfig GetConfig();
	}
}

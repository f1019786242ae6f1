using System.Windows.Forms;

namespace SyriFen.PIM.OutlookEx
{
	/// <summary>
	/// Represents an Outlook extended data folder.
	/// </summary>
	public interface IOutlookExFolder : IFolder
	{
		/// <summary>
		/// A flag specific to Outlook folders.
		/// </summary>
		bool Shadow
		{
			get;
		}
	}
}

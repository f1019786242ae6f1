using System.Windows.Forms;

namespace SyriFen.KMUserInterface.PropertySheet
{
	/// <summary>
	/// Receives the result of the Outlook folder browser when the user closes it.
	/// </summary>
	public delegate void ProcessOutlookFolderBrowserResult(DialogResult result);
}

using System.Windows.Forms;

namespace SyriFen.KMUserInterface.PropertySheet
{
	/// <summary>
	/// Receives the result of the index criteria dialog when the user closes it.
	/// </summary>
	public delegate void ProcessIndexCriteriaResult(DialogResult result);
}

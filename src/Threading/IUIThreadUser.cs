using System.Windows.Forms;

namespace SyriFen.Threading
{
	/// <summary>
	/// Encapsulates the notion of a thread safe invocation to be made on a Control.
	/// </summary>
	public interface IUIThreadUser
	{
		/// <summary>
		/// Control whose thread is used for calls onto the UI thread.
		/// </summary>
		Control Control
		{
			get;
		}
	}
}

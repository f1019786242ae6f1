using System.Windows.Forms;

namespace SyriFen.Library
{
	/// <summary>
	/// The window that becomes active comes to the front, as the active window does on Windows.
	/// The client brings a window it opens to the front by making it top-most, showing and
	/// activating it, then making it top-most no longer. Under a window manager that last step
	/// arrives before the new window has the focus, and openbox then stacks the window below the
	/// one that still has it (its owner, the main window). So each UI thread's message loop
	/// raises a form once the window manager has made it the active window.
	/// </summary>
	internal class ActiveWindowFilter : IMessageFilter
	{
		private const int WM_ACTIVATE = 0x0006;

		public bool PreFilterMessage(ref Message m)
		{
			Form form = m.Msg == WM_ACTIVATE && ((int)m.WParam & 0xFFFF) != 0 ? Control.FromHandle(m.HWnd) as Form : null;
			if (form != null)
				form.BringToFront();
			return false;
		}
	}
}

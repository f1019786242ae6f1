using System;
using System.Reflection;
using System.Windows.Forms;

namespace SyriFen.Library
{
	/// <summary>
	/// F1 asks for help as it does on Windows, where the key gives the control with focus a help
	/// request that goes on to its parents until one handles it. Mono raises no help request for
	/// F1, so each UI thread's message loop hands the key to the windows' OnHelpRequested here.
	/// The key itself goes on to the control as before.
	/// </summary>
	internal class HelpKeyFilter : IMessageFilter
	{
		private const int WM_KEYDOWN = 0x0100;

		private static readonly MethodInfo onHelpRequested = typeof(Control).GetMethod("OnHelpRequested", BindingFlags.Instance | BindingFlags.NonPublic);

		public bool PreFilterMessage(ref Message m)
		{
			if (m.Msg != WM_KEYDOWN || ((Keys)(int)m.WParam & Keys.KeyCode) != Keys.F1 || Control.ModifierKeys != Keys.None)
				return false;

			HelpEventArgs help = new HelpEventArgs(Control.MousePosition);
			for (Control control = Control.FromChildHandle(m.HWnd); control != null && !help.Handled; control = control.Parent)
				onHelpRequested.Invoke(control, new object[] { help });
			return false;
		}
	}
}

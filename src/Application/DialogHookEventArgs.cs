using System;
using System.Windows.Forms;

namespace SyriFen.Application
{
	/// <summary>
	/// Tells which dialog was hooked or unhooked.
	/// </summary>
	public class DialogHookEventArgs : EventArgs
	{
		private readonly Form dialog;
		private readonly DialogHookState state;

		public DialogHookEventArgs(Form dialog, DialogHookState state)
		{
			this.dialog = dialog;
			this.state = state;
		}

		public Form Dialog
		{
			get
			{
				return this.dialog;
			}
		}

		public DialogHookState State
		{
			get
			{
				return this.state;
			}
		}
	}
}

using System;
using System.Windows.Forms;

namespace SyriFen.Application
{
	/// <summary>
	/// Holds the one dialog a property sheet shows at a time, so that its window can bring the
	/// dialog to the front instead of taking input while it is open.
	/// </summary>
	public class DialogHolder
	{
		private Form dialog;

		/// <summary>
		/// The dialog being shown; it is let go when it closes.
		/// </summary>
		public Form Dialog
		{
			get
			{
				return this.dialog;
			}
			set
			{
				if (this.dialog != null)
					this.dialog.Closed -= new EventHandler(OnDialogClosed);
				this.dialog = value;
				if (this.dialog != null)
					this.dialog.Closed += new EventHandler(OnDialogClosed);
			}
		}

		public bool ShowingDialog
		{
			get
			{
				return this.dialog != null && !this.dialog.IsDisposed;
			}
		}

		public void Activate()
		{
			if (ShowingDialog)
				this.dialog.Activate();
		}

		private void OnDialogClosed(object sender, EventArgs e)
		{
			if (sender == this.dialog)
				Dialog = null;
		}
	}
}

using System;
using System.Windows.Forms;

namespace SyriFen.Framework
{
	/// <summary>
	/// Holds the dialog a settings window's page has open, so the window can bring it back to the
	/// front while it is up; the dialog is let go when it closes. The dialog becomes a window of the
	/// settings window and so stays above it: a window manager need not make a shown dialog active,
	/// and the settings window, still the active one, does not call it back when clicked or shown.
	/// </summary>
	public class DialogHolder
	{
		private readonly Form owner;
		private Form dialog;

		public DialogHolder(Form owner)
		{
			this.owner = owner;
		}

		public Form Dialog
		{
			get { return dialog; }
			set
			{
				if (dialog != null)
				{
					dialog.Closed -= new EventHandler(OnDialogClosed);
				}
				dialog = value;
				if (dialog != null)
				{
					dialog.Owner = owner;
					dialog.Closed += new EventHandler(OnDialogClosed);
				}
			}
		}

		/// <summary>
		/// True while the held dialog is on screen.
		/// </summary>
		public bool ShowingDialog
		{
			get { return dialog != null && dialog.Visible; }
		}

		public void Activate()
		{
			if (dialog != null)
			{
				dialog.Activate();
			}
		}

		private void OnDialogClosed(object sender, EventArgs e)
		{
			if (sender == dialog)
			{
				Dialog = null;
			}
		}
	}
}

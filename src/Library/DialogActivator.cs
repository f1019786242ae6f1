using System;
using System.Drawing;
using System.Windows.Forms;

namespace SyriFen.Library
{
	/// <summary>
	/// Brings a dialog window on screen and gives it the focus.
	/// </summary>
	public sealed class DialogActivator
	{
		private DialogActivator()
		{
		}

		/// <summary>
		/// Shows the dialog if it is hidden, restores it if minimized, and activates it.
		/// </summary>
		public static void Activate(Form dialog)
		{
			if (!dialog.Visible)
			{
				dialog.Show();
			}
			if (dialog.WindowState == FormWindowState.Minimized)
			{
				dialog.WindowState = FormWindowState.Normal;
			}
			dialog.Activate();
		}

		/// <summary>
		/// Makes the dialog a window of the owner, so it stays above it, and activates it.
		/// </summary>
		public static void Activate(Form owner, Form dialog)
		{
			if (owner != null && owner != dialog && dialog.Owner != owner)
			{
				dialog.Owner = owner;
			}
			Activate(dialog);
		}

		/// <summary>
		/// Makes the dialog a window of the owner and activates it; when centerOnOwner is set, a
		/// dialog not yet on screen opens centred over the owner, inside the owner's screen.
		/// </summary>
		public static void Activate(Form owner, Form dialog, bool centerOnOwner)
		{
			if (centerOnOwner && owner != null && !dialog.Visible)
			{
				Rectangle area = Screen.FromControl(owner).WorkingArea;
				int x = owner.Left + (owner.Width - dialog.Width) / 2;
				int y = owner.Top + (owner.Height - dialog.Height) / 2;
				x = Math.Max(area.Left, Math.Min(x, area.Right - dialog.Width));
				y = Math.Max(area.Top, Math.Min(y, area.Bottom - dialog.Height));
				dialog.StartPosition = FormStartPosition.Manual;
				dialog.Location = new Point(x, y);
			}
			Activate(owner, dialog);
		}

		/// <summary>
		/// Activates the window and puts it above the others even while another application has
		/// the focus.
		/// </summary>
		public static void ForceActivate(Form form)
		{
			Activate(form);
			bool topMost = form.TopMost;
			form.TopMost = true;
			form.TopMost = topMost;
			form.Activate();
		}

		/// <summary>
		/// Shows the dialog modally and brings it above the other windows once it is shown.
		/// </summary>
		public static DialogResult ForceActivateModal(Form dialog)
		{
			dialog.Shown += delegate { ForceActivate(dialog); };
			return dialog.ShowDialog();
		}
	}
}

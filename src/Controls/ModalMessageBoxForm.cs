using System.Windows.Forms;
using SyriFen.Library;

namespace SyriFen.Controls
{
	/// <summary>
	/// Message box with a single OK button that stays on top of other windows. OK and the close
	/// button only hide it, so its owner can keep one form and show it again whenever the
	/// condition it reports comes back.
	/// </summary>
	public class ModalMessageBoxForm : MessageBoxForm
	{
		public ModalMessageBoxForm(string text)
			: base(string.Empty, string.Empty, text, string.Empty, string.Empty, string.Empty, 1)
		{
			SetRightButton(LocalizationHelper.LoadString("ok", ResourceHelper.GetResourceManager()), DialogResult.OK);
			AcceptButton = RightButton;
			CancelButton = RightButton;
			ShowInTaskbar = true;
			TopMost = true;
		}

		/// <summary>
		/// A close by the user hides the form instead of disposing it; closes by the system (logoff,
		/// application exit) go through.
		/// </summary>
		protected override void OnFormClosing(FormClosingEventArgs e)
		{
			if (e.CloseReason == CloseReason.UserClosing)
			{
				e.Cancel = true;
				Hide();
			}
			base.OnFormClosing(e);
		}
	}
}

using System;
using System.Windows.Forms;

using SyriFen.Library;
using SyriFen.Presence;
using SyriFen.Presence.WiredRedService;

namespace SyriFen.YA3.PopupWindow
{
	/// <summary>
	/// Popup raised when a contact invites the user to a web or video collaboration session.
	/// Clicking it joins the session (opens its URL) and hides the popup; the close button only
	/// hides it. The controller keeps a pool of these and reuses hidden ones.
	/// </summary>
	internal class CollabPopupWindow : SyriFen.YA3.PopupWindow.PopupWindow
	{
		private string sessionURL;
		private CollaborationType collaborationType = CollaborationType.None;
		private IWiredRedContact contact;

		public CollabPopupWindow()
		{
			this.dialogBackgroundControl1.Click += new EventHandler(this.OnDialogClick);
			this.nameLabel.Click += new EventHandler(this.OnDialogClick);
		}

		public string SessionURL
		{
			get { return sessionURL; }
			set { sessionURL = value; }
		}

		public CollaborationType CollaborationType
		{
			get { return collaborationType; }
			set { collaborationType = value; }
		}

		public IWiredRedContact Contact
		{
			get { return contact; }
			set
			{
				contact = value;
				nameLabel.Text = (contact != null) ? contact.DisplayName : string.Empty;
			}
		}

		public void Exit()
		{
			Close();
			// Ends the message loop of the thread that runs this popup after closing it.
			System.Windows.Forms.Application.ExitThread();
		}

		private void OnDialogClick(object sender, EventArgs e)
		{
			Hide();
			if (sessionURL == null || sessionURL.Length == 0)
				return;
			try
			{
				SyriFen.Collaboration.CollaborationServiceProxy.Instance.OpenURL(sessionURL);
			}
			catch (Exception ex)
			{
				SyriFen.Application.Log.LogError("CollabPopupWindow", "Could not join collaboration session " + sessionURL, ex);
			}
		}
	}
}

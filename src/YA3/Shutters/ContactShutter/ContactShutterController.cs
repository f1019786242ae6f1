using System;
using System.Windows.Forms;
using System.Xml.Serialization;
using SyriFen.BootStrapper;
using SyriFen.Contacts;
using static SyriFen.Framework.App;
using SyriFen.Framework;
using SyriFen.Controls;
using SyriFen.Library;
using SyriFen.MSN;
using SyriFen.Presence;
using SyriFen.Presence.WiredRedService;
using SyriFen.YA3.Services;

namespace SyriFen.YA3.Shutters.ContactShutter
{
	/// <summary>
	/// Class that acts as an intermediary between the container and the ContactShutterWindow
	/// </summary>
	[Bootable(BootableType.DockingManager)]
	[MainUIThreadMember]
	[Prerequisite("SyriFen.YA3.Services.FeatureEnablerService")]
	[Prerequisite("SyriFen.Framework.ActionListService")]
	[Prerequisite("SyriFen.Contacts.ContactsService")]
	[Prerequisite("SyriFen.Presence.WiredRedService.WiredRedClientService")]
	[Prerequisite("SyriFen.MSN.MSNMessengerService")]
	[Prerequisite("SyriFen.YA3.AdvisoryMessageService")]
	[Prerequisite("SyriFen.YA3.AppSettingsService")]
	[Prerequisite("SyriFen.YA3.Services.CorporateContactsSynchronizer.CorporateContactsSynchService")]
	[Prerequisite("SyriFen.Collaboration.CollaborationServiceProxy")]
	[Prerequisite("SyriFen.YA3.Services.PresenceService")]
	[Prerequisite("SyriFen.YA3.MainWindowController")]
	public class ContactShutterController
	{
		public string ID{get{return "People Shutter";}}

		#region Private&Protected Members
		/// <summary>
		/// The YAShell window in which this contact shutter lives
		/// </summary>
		private ContactShutter myWindow;

		/// <summary>
		/// This class's interface to the WiredRed service
		/// </summary>
		private readonly IWiredRedService wrs;

		private readonly PresenceService myPresenceService;
		private readonly AdvisoryMessageService advisoryMessageService;
		private readonly OfflineService offlineService;
		#endregion

		#region Constructor

		/// <summary>
		/// Called when the YAShell starts up.  Does any window management tasks that need to be done in the front end
		/// </summary>
		public ContactShutterController()
		{
			// The Changed handler is attached before the window exists, so a message change during
			// startup reaches the handler while the window is still being built.
			offlineService = (OfflineService)App.ServiceRegistry.Lookup(typeof(OfflineService).FullName);
			advisoryMessageService = (AdvisoryMessageService) App.ServiceRegistry.Lookup(typeof(AdvisoryMessageService).FullName);
			advisoryMessageService.Changed += OnAdvisoryMessageService_Changed;

			WiredRedClientService wrClientService = (WiredRedClientService) App.ServiceRegistry.Lookup(typeof(WiredRedClientService).FullName);
			wrs = wrClientService.WiredRedService;

			myPresenceService = (PresenceService) App.ServiceRegistry.Lookup(typeof(PresenceService).FullName);

			// Create the main contact window
			myWindow = new ContactShutter();

			// locate the main docking manager & add the dockable as a child
			IDockingManager mainDManager = (IDockingManager) App.DockingManagerRegistry.Lookup("YADockingManager");
			mainDManager.Add(myWindow.DockablePanel);
			ContactInformationWindow.ResetWindowPlacements();

			myWindow.LoadSettings();
			myWindow.Init();
			// This control needs to be explicitly shown since its initial visible property is set to false by default.
			if (MainClass.YASettings["StartInTray"] != bool.TrueString)
				myWindow.DockablePanel.Show();

			// Covers a connection that finished before this controller was built; the handler is
			// subscribed only afterwards, so without this call that completion would never be
			// seen.
			if (wrs.Connected)
				OnWrsConnectComplete(this, true, string.Empty);

			// Subscribing after the direct call means a connection completing between the check
			// and this line is not handled here.
			wrs.ConnectComplete += OnWrsConnectComplete;
		}
		#endregion

		/// <summary>
		/// Called when the YAShell is closing.  Releases any references or cleans up any resources taken by this class
		/// </summary>
		public void Shutdown()
		{				
			// Prevents exceptions if logged off whilst moving a contact.
			lock (this)
			{	
				// Unhooked first so no status change arrives while the window is being torn down.
				advisoryMessageService.Changed -= OnAdvisoryMessageService_Changed;
				ContactListViewController.CleanupContactInformationWindows();
				// Save the docking settings for contacts
				myWindow.SaveState();

				// Save the view settings
				myWindow.SaveSettings();

				// hide the contact form & dispose of it
				myWindow.Hide();
				myWindow.Dispose();
				// Cleared so any later use of the window fails at once rather than touching a
				// disposed control.
				myWindow = null;

				// Unhooked inside the same lock the handler takes, so a completion cannot run
				// halfway through shutdown.
				wrs.ConnectComplete -= OnWrsConnectComplete;
			}
		}


		/// <summary>
		/// Mirrors the active advisory message into the presence status note, except while away,
		/// appearing offline or working offline.
		/// </summary>
		private void OnAdvisoryMessageService_Changed(object sender, AdvisoryMessageChangedEventArgs args)
		{
			// Don't change the status message if the user is away or appearing offline.
			if (wrs.LocalStatus == PresenceStatus.away
				|| wrs.LocalStatus == PresenceStatus.appearoffline)
			{
				return;
			}

			if (offlineService.GetOffline())
				return;

			// A null message is sent as an empty string, which clears the note.
			string msg = args.Message ?? string.Empty;

			// WiredRedService doesn't want a null status message.
			bool success = wrs.SetStatusMessage(msg);

			if (!success)
			{
				// The return value is not kept; only the shown form is brought forward so the
				// failure is seen.
				MessageBoxForm frm = MessageHelper.ShowMessage("setadvisoryfailed", "setadvisoryfailed", "unabletosetadvisory", "", ResourceHelper.GetResourceManager());
				frm.BringToFront();
			}
		}

		private void OnWrsConnectComplete(object sender, bool succeeded, string error)
		{
			// Prevents exceptions if logged off whilst moving a contact.
			lock (this)
			{	
				// A failed connection leaves the status untouched.
				if (succeeded)
				{
					wrs.SetStatus(PresenceStatus.online);
					// GetActiveMessage is called twice, so the value set may differ from the one
					// tested if it changes in between.
					if (advisoryMessageService.GetActiveMessage() != null)
						wrs.SetStatusMessage(advisoryMessageService.GetActiveMessage().Trim());

					// Checked after SetStatus, so this reads whatever LocalStatus holds once the
					// Online request has been made.
					if (wrs.LocalStatus != PresenceStatus.away
						&& wrs.LocalStatus != PresenceStatus.appearoffline)
					{
						// Now that we are really signed in, ask for all the statuses again.
						myPresenceService.RequestStatusForSubscriptions();
					}
				}
			}
		}
	}
}

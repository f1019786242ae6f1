/*
 * Shows a popup for an incoming chat session: the initiator's name and phone number, the first
 * message text or a file notice, and telephony, MSN and LCS presence icons that start a call or a
 * messenger chat when clicked. Setting Session after the window handle exists resolves the
 * initiator to a contact, fills the labels and icons, and subscribes to the session's text and
 * file events and to presence changes. Service and session events can arrive on other threads, so
 * each handler returns once disposed is set and otherwise marshals its work to the UI thread with
 * Invoke. Only the first text or file event after a session is set is shown; clicking the popup
 * after that opens the chat window and hides the popup. Hiding clears the labels and icons and
 * drops the session and messenger subscriptions, and Dispose detaches the handlers still held by
 * the services.
 */
using System;
using System.Drawing;
using System.Collections;
using System.ComponentModel;
using System.Drawing.Drawing2D;
using System.Resources;
using System.Windows.Forms;

using Microsoft.Win32;

using SyriFen.Framework;
using SyriFen.Audio;
using SyriFen.Library;
using SyriFen.Library.Advisory;
using SyriFen.Text;

using SyriFen.Presence;
using SyriFen.Presence.WiredRedService;

using SyriFen.Contacts;


using SyriFen.Controls.Library;

using SyriFen.YA3.Services;
using SyriFen.YA3.Services.DialService;

using SyriFen.MSN;

namespace SyriFen.YA3.PopupWindow
{
	[SoundAttribute("YA_ChatPopup", "IncomingChatSoundLabel")]
	internal class ChatPopupWindow : PopupWindow, ISoundScheme
	{
		public ChatPopupWindow()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			Icon = App.AppIcon;
			Text = LocalizationHelper.ReplaceProductName(Text);

			// The underline font is set here because OnChatPopupWindowFontChanged is attached only
			// on the next line, so it does not run for the starting font.
			chatMessageLabel.Font = new Font(Font, FontStyle.Underline);

			this.FontChanged += new EventHandler(OnChatPopupWindowFontChanged);

			// The three icons are added in the order telephony, LCS, MSN, and each keeps its own
			// click handler.
			telephonyPresenceIcon = expandablePanelOfIcons1.AddIcon();
			telephonyPresenceIcon.Click += new EventHandler(OnTelephonyPresenceIconClick);

			lcsPresenceIcon = expandablePanelOfIcons1.AddIcon();
			lcsPresenceIcon.Click += new EventHandler(OnLcsPresenceIconClick);

			msnPresenceIcon = expandablePanelOfIcons1.AddIcon();
			msnPresenceIcon.Click += new EventHandler(OnMsnPresenceIconClick);

			// The MSN service and the WiredRed client service are optional: both are null-checked
			// here, and every later use of msnService or wiredRedService is guarded by a null
			// check or by a matched messenger contact.
			msnService = (IMSNMessengerService)App.ServiceRegistry.Lookup(typeof(MSNMessengerService).FullName);
			if (msnService != null)
			{
				msnService.ContactAdded += new StatusChangeHandler(OnMsnServiceContactAdded);
				msnService.ContactRemoved += new StatusChangeHandler(OnMsnServiceContactRemoved);
			}

			WiredRedClientService wrcs = (WiredRedClientService)App.ServiceRegistry.Lookup(typeof(WiredRedClientService).FullName);
			if (wrcs != null)
			{
				wiredRedService = wrcs.WiredRedService;
			}

			resourceManager = ResourceHelper.GetResourceManager();

			contactdisplayservice = (ContactDisplaySettingsService)App.ServiceRegistry.Lookup(typeof(ContactDisplaySettingsService).FullName);

			appsettingsservice = (AppSettingsService)App.ServiceRegistry.Lookup(typeof(AppSettingsService).FullName);

			appsettingsservice.Changed += new AppSettingsService.AppSettingsChangedEventHandler(OnAppSettingsServiceChanged);

			presenceService = (PresenceService)App.ServiceRegistry.Lookup(typeof(PresenceService).FullName);

			// The popup does not get its own taskbar button.
			ShowInTaskbar = false;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Set before anything is detached, so cross-thread handlers that run during or
				// after disposal return early instead of calling Invoke on a disposed form.
				disposed = true;

				if (components != null)
				{
					components.Dispose();
				}

				if (msnService != null)
				{
					// The messenger status handler is attached only while at least one messenger
					// contact is matched (see GetMessengerContacts), so it is removed under the
					// same condition.
					if (msnMessengerContact != null || lcsMessengerContact != null)
					{
						msnService.ContactStatusChanged -= new StatusChangeHandler(OnMessengerContactStatusChanged);
					}

					// The services hold delegates to this form, and leaving any of them attached
					// would keep raising events into a disposed window.
					msnService.ContactAdded -= new StatusChangeHandler(OnMsnServiceContactAdded);
					msnService.ContactRemoved -= new StatusChangeHandler(OnMsnServiceContactRemoved);
				}

				if (presenceService != null)
				{
					presenceService.ContactStatusChanged -= new StatusChangeHandler(OnPresenceServiceContactStatusChanged);
				}

				if (session != null)
				{
					session.Text -= new ChatTextHandler(OnSessionText);
					session.Files -= new ChatFilesHandler(OnSessionFiles);
				}
			
				if (appsettingsservice != null)
				{
					appsettingsservice.Changed -= new AppSettingsService.AppSettingsChangedEventHandler(OnAppSettingsServiceChanged);
					appsettingsservice = null;
				}
				// Images are cleared so the picture boxes no longer reference the status images
				// they were given.
				if (telephonyPresenceIcon != null)
				{
					telephonyPresenceIcon.Image = null;
				}
				if (msnPresenceIcon != null)
				{
					msnPresenceIcon.Image = null;
				}
				if (lcsPresenceIcon != null)
				{
					lcsPresenceIcon.Image = null;
				}
			}
			base.Dispose(disposing);
		}

		public bool UserIsHovering
		{
			get
			{
				return userIsHovering;
			}
		}

		private void UpdateName(IContact contact)
		{
			if (contact != null)
			{
				string temp = contactdisplayservice.DisplayName(contact);
            
				temp = temp.Replace("\\", @"\\");
            
				string formattedstring = @"\b";

				if (contact.ContactType != ContactType.Person)
				{
					formattedstring += @"\u";
				}
				formattedstring += temp;

				if (contact.ContactType != ContactType.Person)
				{
					formattedstring += @"\u";
				}
				formattedstring += @"\b";

				nameLabel.Text = formattedstring;
                
				if (contact.DefaultPhone != null)
				{
					numberLabel.Text = "(" + contact.DefaultPhone.Number + ")";
				}
			}
			// Repaints even when contact is null, in which case the labels are left unchanged.
			Invalidate();
		}

		/// <summary>
		/// Needs a non-null session and must run on the UI thread; the Session setter calls it
		/// through Invoke.
		/// </summary>
		private void DoSessionRelatedUIStuff()
		{
			IContact contact = GetContact(session.Initiator);

			// For MSN messenger callback when message comes in online and client is going to load.
			savedContact = contact;

			// Must follow the savedContact assignment, because the MSN ContactAdded and
			// ContactRemoved handlers re-match against savedContact.
			UpdateName(contact);
            
			UpdatePresenceIcons(contact);
			if (presenceService != null)
			{
				presenceService.ContactStatusChanged += new StatusChangeHandler(OnPresenceServiceContactStatusChanged);
			}

			// Cleared so that the next text or files event from this session flashes the chat
			// window and fills the message label.
			textDisplayed = false;
			session.Text += new ChatTextHandler(OnSessionText);
			session.Files += new ChatFilesHandler(OnSessionFiles);
			Invalidate();
		}

		public IChatSession Session
		{
			get
			{
				return session;
			}
			set
			{
				// Setting null only clears the field and subscribes nothing.
				session = value;
				// DONT SUBSCRIBE UNTIL VISIBLE
				if (session == null)
				{
					return;
				}
			
				// Before the handle exists Invoke cannot be used, so the session is stored but no
				// labels are filled and no events are subscribed here.
				if (IsHandleCreated)
				{
					this.Invoke(new MethodInvoker(DoSessionRelatedUIStuff));
				}
			}
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChatPopupWindow));
			this.chatMessageLabel = new SyriFen.Controls.EllipsisLabel();
			this.numberLabel = new SyriFen.Controls.EllipsisLabel();
			this.dialogBackgroundControl1.SuspendLayout();
			this.SuspendLayout();
			// 
			// dialogBackgroundControl1
			// 
			this.dialogBackgroundControl1.Controls.Add(this.numberLabel);
			this.dialogBackgroundControl1.Controls.Add(this.chatMessageLabel);
			this.dialogBackgroundControl1.MouseLeave += new System.EventHandler(this.OnDialogMouseLeave);
			this.dialogBackgroundControl1.Click += new System.EventHandler(this.OnDialogClick);
			this.dialogBackgroundControl1.MouseEnter += new System.EventHandler(this.OnDialogMouseEnter);
			this.dialogBackgroundControl1.Controls.SetChildIndex(this.chatMessageLabel, 0);
			this.dialogBackgroundControl1.Controls.SetChildIndex(this.nameLabel, 0);
			this.dialogBackgroundControl1.Controls.SetChildIndex(this.expandablePanelOfIcons1, 0);
			this.dialogBackgroundControl1.Controls.SetChildIndex(this.numberLabel, 0);
			// 
			// nameLabel
			// 
			this.nameLabel.TabStop = false;
			this.nameLabel.MouseLeave += new System.EventHandler(this.OnDialogMouseLeave);
			this.nameLabel.Click += new System.EventHandler(this.OnNameClick);
			this.nameLabel.MouseEnter += new System.EventHandler(this.OnDialogMouseEnter);
			// 
			// chatMessageLabel
			// 
			resources.ApplyResources(this.chatMessageLabel, "chatMessageLabel");
			this.chatMessageLabel.Name = "chatMessageLabel";
			this.chatMessageLabel.WordWrap = true;
			this.chatMessageLabel.MouseLeave += new System.EventHandler(this.OnDialogMouseLeave);
			this.chatMessageLabel.Click += new System.EventHandler(this.OnDialogClick);
			this.chatMessageLabel.MouseEnter += new System.EventHandler(this.OnDialogMouseEnter);
			// 
			// numberLabel
			// 
			resources.ApplyResources(this.numberLabel, "numberLabel");
			this.numberLabel.Name = "numberLabel";
			this.numberLabel.WordWrap = false;
			this.numberLabel.Click += new System.EventHandler(this.OnDialogClick);
			// 
			// ChatPopupWindow
			// 
			resources.ApplyResources(this, "$this");
			this.Name = "ChatPopupWindow";
			this.dialogBackgroundControl1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Returns the contact that FindIContact finds for the initiator, or otherwise a temporary
		/// Person contact built from the display name for dialing. Each call without a match builds
		/// a new contact with a new id from IDMaker. An empty or null display name gives empty
		/// first, middle and last names.
		/// </summary>
		private IContact GetContact(IWiredRedContact wrc)
		{
			IContact contact = FindIContact(wrc);
            
			if (contact == null)
			{

				// create a temp contact for dialing
				string fname = "";
				string lname = "";
				string mname = "";
				if (wrc.DisplayName != null && wrc.DisplayName.Length != 0)
				{
					// The parsed list holds first, middle and last name at indexes 0, 1 and 2.
					ArrayList names = StringTools.ParseNameToFirstMiddleLast(wrc.DisplayName);
					fname = names[0] as string;
					mname = names[1] as string;
					lname = names[2] as string;
				}

				contact = new Contact(IDMaker.GetNextId(), fname, lname);
				contact.ContactType = ContactType.Person;
				contact.MiddleName = mname;
			}

			return contact;
		}

		/// <summary>
		/// Does nothing for a null contact. The telephony image is taken from the session initiator
		/// rather than from the contact, and is recoloured with ReplaceColor before it is shown.
		/// </summary>
		private void UpdatePresenceIcons(IContact contact)
		{
			if (contact == null)
			{
				return;
			}

			if (wiredRedService != null)
			{
				telephonyPresenceIcon.Image = SyriFen.Controls.Library.AppColors.FlatControl.ReplaceColor(wiredRedService.GetTelephonyStatusImage(session.Initiator));
			}
			GetMessengerContacts(contact);
			UpdateMsnMessengerImage();
			UpdateLcsMessengerImage();
		}

		/// <summary>
		/// A null image empties the icon. Reposition lets the panel rearrange its icons after one
		/// gains or loses an image.
		/// </summary>
		private void UpdateMsnMessengerImage()
		{
			if (msnMessengerContact != null)
			{
				msnPresenceIcon.Image = msnService.GetStatusImage(msnMessengerContact);
			}
			else
			{
				msnPresenceIcon.Image = null;
			}
			expandablePanelOfIcons1.Reposition();
			expandablePanelOfIcons1.Invalidate();
		}

		private void UpdateLcsMessengerImage()
		{
			if (lcsMessengerContact != null)
			{
				// LCS status images also come from the MSN service, which serves both providers.
				lcsPresenceIcon.Image = msnService.GetStatusImage(lcsMessengerContact);
			}
			else
			{
				lcsPresenceIcon.Image = null;
			}
			expandablePanelOfIcons1.Reposition();
			expandablePanelOfIcons1.Invalidate();
		}

		/// <summary>
		/// Re-matches the contact against both messenger providers. The status handler is removed
		/// first and added back only when a match exists, so it is never attached twice and is
		/// attached only while msnMessengerContact or lcsMessengerContact is non-null. Dispose,
		/// OnVisibleChanged and the ContactRemoved handler all rely on this.
		/// </summary>
		private void GetMessengerContacts(IContact contact)
		{
			if (msnService == null)
			{
				return;
			}
			if (msnMessengerContact != null || lcsMessengerContact != null)
			{
				msnService.ContactStatusChanged -= new StatusChangeHandler(OnMessengerContactStatusChanged);
			}

			msnMessengerContact = msnService.MatchMessengerContact(contact, PresenceProvider.MSN);
			lcsMessengerContact = msnService.MatchMessengerContact(contact, PresenceProvider.LCS);
			if (msnMessengerContact != null || lcsMessengerContact != null)
			{
				msnService.ContactStatusChanged += new StatusChangeHandler(OnMessengerContactStatusChanged);
			}
		}

		private void OnMessengerContactStatusChanged(object sender, StatusChangeEventArgs args)
		{
			if (disposed)
			{
				return;
			}
			if (IsHandleCreated)
			{
				// Invoke blocks the raising thread until the UI thread has run the update. Events
				// that arrive before the handle exists are dropped.
				Invoke(new StatusChangeHandler(OnMessengerContactStatusChangedImpl), new object[]{sender, args});
			}
		}

		/// <summary>
		/// Matches the changed contact by provider and login name and stores the event's contact,
		/// so later image reads use the new status. Events for other contacts, or for a provider
		/// with no match, are ignored.
		/// </summary>
		private void OnMessengerContactStatusChangedImpl(object sender, StatusChangeEventArgs args)
		{
			if (args.contact == null)
			{
				return;
			}

			if (args.contact.PresenceProvider == PresenceProvider.MSN)
			{
				if (msnMessengerContact == null)
				{
					return;
				}
				if (msnMessengerContact.LoginName == args.contact.LoginName)
				{
					msnMessengerContact = args.contact;
					UpdateMsnMessengerImage();
				}
			}
			else if (args.contact.PresenceProvider == PresenceProvider.LCS)
			{
				if (lcsMessengerContact == null)
				{
					return;
				}
				if (lcsMessengerContact.LoginName == args.contact.LoginName)
				{
					lcsMessengerContact = args.contact;
					UpdateLcsMessengerImage();
				}
			}
		}

		private void OnPresenceServiceContactStatusChanged(object sender, StatusChangeEventArgs args)
		{
			if (disposed)
			{
				return;
			}
			if (IsHandleCreated)
			{
				Invoke(new StatusChangeHandler(presenceService_ContactStatusChangedImpl), new object[]{sender, args});
			}
		}
	
		/// <summary>
		/// Only a status change whose login name equals the session initiator's updates the
		/// telephony icon. The panel is repositioned on every event that gets past the null checks.
		/// </summary>
		private void presenceService_ContactStatusChangedImpl(object sender, StatusChangeEventArgs args)
		{
			if (args.contact == null)
			{
				return;
			}

			if (session.Initiator == null)
			{
				return;
			}
			if (session.Initiator.LoginName == args.contact.LoginName && wiredRedService != null)
			{
				telephonyPresenceIcon.Image = SyriFen.Controls.Library.AppColors.FlatControl.ReplaceColor(wiredRedService.GetTelephonyStatusImage(session.Initiator));
			}
			expandablePanelOfIcons1.Reposition();
		}

		private void OnDialogClick(object sender, EventArgs e)
		{
			// Until the first message or file notice has been shown, clicks on the popup do
			// nothing.
			if (textDisplayed)
			{
				ActionListService als = (ActionListService)App.ServiceRegistry.Lookup(typeof(ActionListService).FullName);
				// The chat window is shown before the popup hides: a clicked popup hidden first hands
				// the focus back to the main window, whose late activation under Mono raises it over
				// the chat window.
				als.ExecuteAction("ShowChatWindow", this, session);
				// Hide() can destroy popup window
				Hide();
			}
		}

		private void OnNameClick(object sender, EventArgs e)
		{
			// Contacts built by GetContact are always of type Person, so the EditContact branch
			// runs only for a contact that FindIContact returned.
			IContact contact = GetContact(session.Initiator);

			if (contact.ContactType == ContactType.Person)
			{
				// Identical to OnDialogClick
				if (textDisplayed)
				{
					ActionListService als = (ActionListService)App.ServiceRegistry.Lookup(typeof(ActionListService).FullName);
					als.ExecuteAction("ShowChatWindow", this, session);
					// Hide() can destroy popup window
					Hide();
				}
			}
			else
			{
				ActionListService als = (ActionListService)App.ServiceRegistry.Lookup(typeof(ActionListService).FullName);
				if (als != null)
				{
					als.ExecuteAction("EditContact", this, contact);
				}
			}
		}

		/// <summary>
		/// UserIsHovering is read from outside this class; the name label and message label raise
		/// the same enter and leave events as the background.
		/// </summary>
		private void OnDialogMouseEnter(object sender, EventArgs e)
		{
			userIsHovering = true;
		}

		private void OnDialogMouseLeave(object sender, EventArgs e)
		{
			userIsHovering = false;
		}

		/// <summary>
		/// ExitThread ends the message loop of the calling thread after the window is closed.
		/// </summary>
		public void Exit()
		{
			Close();
			System.Windows.Forms.Application.ExitThread();
		}

		private void FlashChatWindow()
		{
			// Activate is marshalled to the UI thread, before the Invoke.
			if (IsHandleCreated)
			{
				Invoke(new MethodInvoker(Activate));
			}
			ActionListService als = (ActionListService)App.ServiceRegistry.Lookup(typeof(ActionListService).FullName);
			// Runs on the calling thread, which can be the thread that raised the session event.
			als.ExecuteAction("FlashChatWindow", this, session);
		}

		private void OnSessionText(IChatSession sender, ChatTextEventArgs args)
		{
			if (disposed)
			{
				return;
			}
			// textDisplayed is tested here on the raising thread, but it is set only inside
			// session_TextImpl on the UI thread.
			if (!textDisplayed)
			{
				FlashChatWindow();
				if (IsHandleCreated)
				{
					Invoke(new ChatTextHandler(session_TextImpl), new object[]{sender, args});
				}
			}
		}

		// runs on UI thread
		private void session_TextImpl(IChatSession sender, ChatTextEventArgs args)
		{
			textDisplayed = true;
			chatMessageLabel.Text = args.Text;
			Refresh();
		}

		private void OnSessionFiles(IChatSession sender, ChatFileEventArgs args)
		{
			if (disposed)
			{
				return;
			}
			if (!textDisplayed)
			{
				FlashChatWindow();
				if (IsHandleCreated)
				{
					Invoke(new ChatFilesHandler(session_FilesImpl), new object[]{sender, args});
				}
			}
		}

		// runs on UI thread
		private void session_FilesImpl(IChatSession sender, ChatFileEventArgs args)
		{
			textDisplayed = true;
			// A count above one shows the plural notice, and one or zero shows the single-file
			// notice: three files give "issendingyoufiles" and one gives "issendingafile".
			lock (Font)
			{
				if (args.Filenames.Count > 1)
				{
					chatMessageLabel.Text = LocalizationHelper.LoadString("issendingyoufiles", resourceManager);
				}
				else
				{
					chatMessageLabel.Text = LocalizationHelper.LoadString("issendingafile", resourceManager);
				}
			}
			Refresh();
		}

		protected override void OnVisibleChanged(EventArgs e)
		{
			//
			// cleanup callstuff
			//
			if (!Visible)
			{
				nameLabel.Text = "";
				chatMessageLabel.Text = "";
				// Hidden under the pointer (a click on it), Mono raises no MouseLeave: a popup left
				// hovering would never reach the end of its time when shown again.
				userIsHovering = false;
				if (session != null)
				{
					session.Text -= new ChatTextHandler(OnSessionText);
					session.Files -= new ChatFilesHandler(OnSessionFiles);
				}
				// Removed under the same condition it was added, before both matched contacts are
				// cleared.
				if (msnMessengerContact != null || lcsMessengerContact != null)
				{
					msnService.ContactStatusChanged -= new StatusChangeHandler(OnMessengerContactStatusChanged);
				}
				msnMessengerContact = null;
				msnPresenceIcon.Image = null;
				lcsMessengerContact = null;
				lcsPresenceIcon.Image = null;
				if (session != null && session.Initiator != null && presenceService != null)
				{
					presenceService.ContactStatusChanged -= new StatusChangeHandler(OnPresenceServiceContactStatusChanged);
				}
				telephonyPresenceIcon.Image = null;
				expandablePanelOfIcons1.Reposition();
			}
			base.OnVisibleChanged(e);
		}

		/// <summary>
		/// Keeps the derived bold and underline fonts in step with the form's font.
		/// </summary>
		private void OnChatPopupWindowFontChanged(object sender, EventArgs e)
		{
			nameLabel.Font = new Font(Font, FontStyle.Bold);
			chatMessageLabel.Font = new Font(Font, FontStyle.Underline);
		}

		private void OnTelephonyPresenceIconClick(object sender, EventArgs e)
		{ 
			if (session == null)
			{
				return;
			}

			if (session.Initiator == null)
			{
				return;
			}

			IContact contact = GetContact(session.Initiator);

			if (contact.DefaultPhone == null)
			{
				return;
			}

			DialService ds = (DialService)App.ServiceRegistry.Lookup(typeof(DialService).FullName);
			IDialHandler dh;
			// When PrepareToDial returns true, the user first edits the number in a dialog. The
			// dial handler is dialed whether or not the dialog was shown.
			if (ds.PrepareToDial(contact, out dh))
			{
				dh.EditedNumber = ds.ShowEditPhoneDialog(dh.EditedNumber);
			}
			ds.Dial(dh);
		}

		private void OnMsnPresenceIconClick(object sender, EventArgs e)
		{
			// Don't have to restrict based on presence	
			if (msnMessengerContact == null)
			{
				return;
			}

			ActionListService als = (ActionListService)App.ServiceRegistry.Lookup(typeof(ActionListService).FullName);

			if (als != null)
			{
				als.ExecuteAction("ChatMessengerContact", this, msnMessengerContact);
			}
		}
		
		private void OnLcsPresenceIconClick(object sender, EventArgs e)
		{
			// Don't have to restrict based on presence	
			if (lcsMessengerContact == null)
			{
				return;
			}

			ActionListService als = (ActionListService)App.ServiceRegistry.Lookup(typeof(ActionListService).FullName);

			if (als != null)
			{
				als.ExecuteAction("ChatMessengerContact", this, lcsMessengerContact);
			}
		}

		private void RefreshColors()
		{
			expandablePanelOfIcons1.BackColor = SyriFen.Controls.Library.AppColors.FlatArea.Basis.Color;
			Invalidate();
		}

		protected override void OnStockPaintObjectsChanged()
		{
			base.OnStockPaintObjectsChanged();
			// Marshals the colour refresh to the UI thread.
			Invoke(new MethodInvoker(RefreshColors));
		}

		protected override void OnHelpRequested(HelpEventArgs hevent)
		{
			if (disposed)
			{
				return;
			}
			ActionListService als = (ActionListService)App.ServiceRegistry.Lookup(typeof(ActionListService).FullName);
			if (als != null)
			{
				// Opens the help page for chat sessions, then lets the base class handle the
				// request.
				als.ExecuteAction("ShowHelp", this, "ChatSessWithOnDemand.html");
			}
			base.OnHelpRequested(hevent);
		}

		/// <summary>
		/// Rebuilds the name label when application settings change, since the display name comes
		/// from the contact display settings service.
		/// </summary>
		private void OnAppSettingsServiceChanged(object sender, AppSettingsChangedEventArgs args)
		{
			if (session != null)
			{
				IContact contact = GetContact(session.Initiator);
				UpdateName(contact);
			}
		}

		// for the ISoundScheme interface
		public bool HandlePlaySound(string appkey, string sndkey, string wavfile)
		{
			// for now, by default return always true for required sounds.
			return true;
		}

		// for MSN messengr callback when message comes in online and client is going to load.
		private void OnMsnServiceContactAdded(object sender, StatusChangeEventArgs args)
		{
			if (disposed)
			{
				return;
			}
			if (args.contact == null)
			{
				return;
			}
			if (IsHandleCreated)
			{
				Invoke(new StatusChangeHandler(msnService_ContactAddedImpl), new object[]{sender, args});
			}
		}

		/// <summary>
		/// A messenger contact added after the popup was shown may now match the saved initiator,
		/// so matching and both icons are redone.
		/// </summary>
		private void msnService_ContactAddedImpl(object sender, StatusChangeEventArgs args)
		{
			if (savedContact == null)
			{
				return;
			}

			GetMessengerContacts(savedContact);
			UpdateMsnMessengerImage();
			UpdateLcsMessengerImage();
		}

		private void OnMsnServiceContactRemoved(object sender, StatusChangeEventArgs args)
		{
			if (disposed)
			{
				return;
			}
			if (args.contact == null)
			{
				return;
			}
			if (IsHandleCreated)
			{
				Invoke(new StatusChangeHandler(msnService_ContactRemovedImpl), new object[]{sender, args});
			}
		}

		/// <summary>
		/// When the removed contact is the matched one, matching is redone for that provider, so
		/// another contact can take its place or the icon is cleared. If neither provider still has
		/// a match, the status handler is detached so that it stays attached only while a matched
		/// contact exists.
		/// </summary>
		private void msnService_ContactRemovedImpl(object sender, StatusChangeEventArgs args)
		{
			bool updated = false;

			if (args.contact.PresenceProvider == PresenceProvider.MSN)
			{
				if (msnMessengerContact == null)
				{
					return;
				}
				if (msnMessengerContact.LoginName == args.contact.LoginName)
				{
					msnMessengerContact = msnService.MatchMessengerContact(savedContact, PresenceProvider.MSN);
					updated = true;
					UpdateMsnMessengerImage();
				}
			}
			else if (args.contact.PresenceProvider == PresenceProvider.LCS)
			{
				if (lcsMessengerContact == null)
				{
					return;
				}
				if (lcsMessengerContact.LoginName == args.contact.LoginName)
				{
					lcsMessengerContact = msnService.MatchMessengerContact(savedContact, PresenceProvider.LCS);
					updated = true;
					UpdateLcsMessengerImage();
				}
			}
			if (updated && msnMessengerContact == null && lcsMessengerContact == null)
			{
				msnService.ContactStatusChanged -= new StatusChangeHandler(OnMessengerContactStatusChanged);
			}
		}

		#region Data

		/// <summary>
		/// The presence icons are created by the panel in the constructor. Their images are cleared
		/// on hide and on dispose.
		/// </summary>
		private readonly PictureBox telephonyPresenceIcon;
		private readonly PictureBox msnPresenceIcon;
		private readonly PictureBox lcsPresenceIcon;
		private bool userIsHovering;
		/// <summary>
		/// True once the first message or file notice is shown for the current session. It gates
		/// the click handlers and suppresses later flashes.
		/// </summary>
		private bool textDisplayed;
		private IChatSession session;
		private readonly IWiredRedService wiredRedService;
		private readonly PresenceService presenceService;
		private readonly IMSNMessengerService msnService;

		private SyriFen.Controls.EllipsisLabel chatMessageLabel;
		private System.ComponentModel.IContainer components;
		private SyriFen.Controls.EllipsisLabel numberLabel;
		// For MSN messenger callback when message comes in online and client is going to load.
		private IContact savedContact;
		private IPresenceContact msnMessengerContact;
		private IPresenceContact lcsMessengerContact;

		// Chat across thread, bah.
		private bool disposed;
		private readonly ResourceManager resourceManager;
		private readonly ContactDisplaySettingsService contactdisplayservice;
		private AppSettingsService appsettingsservice;

		#endregion

	}
}

/*
 * Shows an incoming-call popup and turns its buttons into call actions: answer, send to voicemail,
 * forward to a typed number, or cancel a callback. Callers set Call, CallId, IsCallback and the
 * party, then call SetupButtons; each public setter and worker takes the lock on the window, and
 * UI updates are passed to the UI thread through Invoke only once the handle exists. The party is
 * resolved through the contact resolver, and the resolved contact then drives which presence icons
 * are shown and which presence events the window listens to. Hiding the window drops those
 * subscriptions and clears the per-call state.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using SyriFen.Controls;
using SyriFen.Contacts;
using SyriFen.Library;

using SyriFen.Framework;
using SyriFen.Audio;
using SyriFen.Presence;
using SyriFen.Telephony;
using SyriFen.YA3.ContactResolver;
using SyriFen.YA3.Acceleration;
using SyriFen.Library.Advisory;
using SyriFen.YA3.Services;
using SyriFen.Presence.WiredRedService;


namespace SyriFen.YA3.PopupWindow
{
	internal class TelephonyPopupWindow : SyriFen.YA3.PopupWindow.PopupWindow, SyriFen.YA3.Acceleration.IAccelerate, ISoundScheme
	{
		/// <summary>
		/// Runs a forward redirect on a worker thread so a slow Redirect call does not block the UI
		/// thread.
		/// </summary>
		private class RedirectThreadClass 
		{   
			private ICall        call;
			private string       num;
			private bool	     answered;
        
			/// <summary>
			/// The answered argument is passed by ref, but it is copied into a bool field.
			/// </summary>
			public RedirectThreadClass(ICall call, string num, ref bool answered)
			{
				this.call = call;
				this.num  = num;
				this.answered = answered;
			}
        
			/// <summary>
			/// Locks the call object while redirecting, so redirects on one call run one at a time.
			/// The finally block runs the "SetQuickConnectDisplay" action whether or not Redirect
			/// succeeded or threw.
			/// </summary>
			public void DoIt()
			{
				try
				{
					lock(call)
					{
						if ( call.Redirect(num) ) 
						{
							answered = true;
						}
					}
				}
				finally
				{
					SyriFen.Framework.ActionListService actionListService = (SyriFen.Framework.ActionListService)SyriFen.Framework.App.ServiceRegistry.Lookup(typeof (SyriFen.Framework.ActionListService).FullName);

					if (null != actionListService)
					{
						actionListService.ExecuteAction("SetQuickConnectDisplay", this, num, null, true);
					}
				}
			}
		}

	
		/// <summary>
		/// Set at the start of Dispose so the MSN ContactAdded and ContactRemoved handlers, which
		/// can fire on other threads, return early instead of invoking on a disposed form.
		/// </summary>
		private bool                    disposed;
		private readonly IMSNMessengerService		msnService;
		private readonly SyriFen.Presence.WiredRedService.WiredRedService wiredRedService;
		private readonly ContactResolverService contactResolver;
		/// <summary>
		/// Latest resolver result for the current party. ContactResolvedImpl replaces it only when
		/// the number matches.
		/// </summary>
		private Result                  resolvedContact;
		/// <summary>
		/// MSN and LCS contacts matched to the resolved contact. While either one is non-null, the
		/// window is subscribed to the MSN service's ContactStatusChanged event.
		/// </summary>
		private IPresenceContact        msnMessengerContact;
		private IPresenceContact	lcsMessengerContact;

		/// <summary>
		/// Non-null only while the window is subscribed to the WiredRed ContactStatusChanged event.
		/// </summary>
		private IWiredRedContact	wiredRedContact;
		private readonly AppSettingsService     appSettingsService;
		private readonly PresenceService        presenceService;

		private string                  callId;    
		private ICall                   call;
        
		private bool                    m_isCallback = false;
		private ForwardPhoneEntryForm   dialog;

        


		// required component holder
		private readonly System.ComponentModel.IContainer components;
		private readonly PictureBox msnPresenceIcon;
		private readonly PictureBox lcsPresenceIcon;
		private readonly PictureBox computerPresenceIcon;
		private ButtonControl callForwardButton;
		private ButtonControl voiceMailButton;
		private ButtonControl answerButton;
	    private DialogInnerPanel dialogInnerPanel2;
		private EllipsisLabel lineLabel;
		private EllipsisLabel numberLabel;
	    private EllipsisLabel notificationLabel;
		/// <summary>
		/// Map each control to its designer top and height; the callback map holds the shifted
		/// values used by the call-me-back layout.
		/// </summary>
		private readonly Hashtable normalLocations;
		private readonly Hashtable callmebackLocations;
		
		/// <summary>
		/// Once true, the voicemail, forward and MSN-icon handlers do nothing.
		/// </summary>
		private bool answered = false;
		/// <summary>
		/// -1 is the value OnVisibleChanged writes back when the popup is hidden.
		/// </summary>
		private int	m_lineId = -1;
		private string			m_ACDGroupName = string.Empty;
		
		public TelephonyPopupWindow()
			: base()
		{
			// InitializeComponent must run first, because InitializeNotificationLabel and the
			// location tables read positions that the resources set.
			InitializeComponent();
		    InitializeNotificationLabel();
			Icon = SyriFen.Framework.App.AppIcon;
			
			this.Text = SyriFen.Library.LocalizationHelper.ReplaceProductName(this.Text);

			// Each required service is looked up by its type's full name. A missing service throws
			// ApplicationException, so the popup is never built half-wired.
			presenceService = (PresenceService)SyriFen.Framework.App.ServiceRegistry.Lookup(typeof (PresenceService).FullName);
			if (null == presenceService) 
			{
				throw new ApplicationException("Lookup of presence service failed");
			}

			contactResolver = (SyriFen.YA3.ContactResolver.ContactResolverService)SyriFen.Framework.App.ServiceRegistry.Lookup(typeof (SyriFen.YA3.ContactResolver.ContactResolverService).FullName);
			if (null == contactResolver) 
			{
				throw new ApplicationException("Lookup of contact resolver service failed");
			}

			this.msnService = (SyriFen.Presence.IMSNMessengerService)SyriFen.Framework.App.ServiceRegistry.Lookup(typeof(SyriFen.MSN.MSNMessengerService).FullName);
			if (null == msnService)
			{
				throw new ApplicationException("Lookup of MSN Messenger service failed");
			}

			this.msnService.ContactAdded += new SyriFen.Presence.StatusChangeHandler(this.OnMsnServiceContactAdded);
			this.msnService.ContactRemoved += new SyriFen.Presence.StatusChangeHandler(this.OnMsnServiceContactRemoved);

			appSettingsService = (AppSettingsService)SyriFen.Framework.App.ServiceRegistry.Lookup(typeof (AppSettingsService).FullName);
			if (null == appSettingsService)
			{
				throw new ApplicationException("Lookup of AppSettingsService failed");
			}
			appSettingsService.Changed +=new AppSettingsService.AppSettingsChangedEventHandler(this.OnAppSettingsServiceChanged);


			WiredRedClientService wiredRedClientService = (WiredRedClientService) SyriFen.Framework.App.ServiceRegistry.Lookup(typeof(WiredRedClientService).FullName);
			if (null == wiredRedClientService) 
			{
				throw new ApplicationException("Lookup of WiredRedService failed");
			}
			wiredRedService = wiredRedClientService.WiredRedService;


			// Voicemail is enabled only for a number longer than two characters: "123" enables it,
			// "12" does not.
			this.voiceMailButton.Enabled = this.appSettingsService.VoicemailNumber.Length > 2;
			
			// Icons are added to the panel in this order: computer, LCS, MSN.
			this.computerPresenceIcon = this.expandablePanelOfIcons1.AddIcon();
			this.computerPresenceIcon.Click += new EventHandler(this.computerPresenceIcon_Click);

			this.lcsPresenceIcon = this.expandablePanelOfIcons1.AddIcon();
			this.lcsPresenceIcon.Click += new EventHandler(this.OnLcsPresenceIconClick);

			this.msnPresenceIcon = this.expandablePanelOfIcons1.AddIcon();
			this.msnPresenceIcon.Click += new EventHandler(this.OnMsnPresenceIconClick);

			this.ShowInTaskbar = false;

			this.normalLocations = new Hashtable();
			AddControlToNormalLocations(this.nameLabel);
			this.AddControlToNormalLocations(this.numberLabel);
			this.AddControlToNormalLocations(this.lineLabel);
			this.AddControlToNormalLocations(this.dialogInnerPanel2);

			// Anchoring answer to the top and forward to the bottom keeps them at the panel's
			// edges when the call-me-back layout shrinks dialogInnerPanel2.
			this.answerButton.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
			this.voiceMailButton.Anchor = this.answerButton.Anchor;
			this.callForwardButton.Anchor = AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;

			this.callmebackLocations = new Hashtable();
			// One row step. For example, with numberLabel at 30 and lineLabel at 48 it is 18, so
			// name, number and line each move down 18 and the notification label takes the name's
			// old place. The panel's top moves down by the gap between the voicemail and forward
			// buttons (say 26), and its height shrinks by the same amount, so its bottom edge
			// stays put.
			int topOffsetPanel = this.lineLabel.Top - this.numberLabel.Top;
			int heightOffsetPanel = this.callForwardButton.Top - this.voiceMailButton.Top;
			this.AddControlToCallmebackLocations(this.notificationLabel, 0, 0);
			this.AddControlToCallmebackLocations(this.nameLabel, topOffsetPanel, 0);
            this.AddControlToCallmebackLocations(this.numberLabel, topOffsetPanel, 0);
            this.AddControlToCallmebackLocations(this.lineLabel, topOffsetPanel, 0);
            this.AddControlToCallmebackLocations(this.dialogInnerPanel2, heightOffsetPanel, -heightOffsetPanel);

			this.notificationLabel.Text = LocalizationHelper.LoadString("callmebackfrom", ResourceHelper.GetResourceManager());
		}

        /// <summary>
        /// Builds the notification label with the line label's resources, places it at nameLabel's
        /// position, hides it, and moves it to the front of the z-order with child index 0.
        /// </summary>
        void InitializeNotificationLabel()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TelephonyPopupWindow));

            this.notificationLabel = new SyriFen.Controls.EllipsisLabel();
            
            resources.ApplyResources(this.notificationLabel, "lineLabel");
            this.notificationLabel.Visible = false;
            this.notificationLabel.Location = this.nameLabel.Location;
            this.dialogBackgroundControl1.Controls.Add(this.notificationLabel);
            this.dialogBackgroundControl1.Controls.SetChildIndex(this.notificationLabel, 0);
		}

		private void AddControlToNormalLocations(Control c)
		{
			this.normalLocations.Add(c, new ControlPosition(c.Top, c.Height));
		}

		/// <summary>
		/// Stores the position the control takes in the call-me-back layout: its current top and
		/// height plus the given offsets.
		/// </summary>
		private void AddControlToCallmebackLocations(Control c, int topOffset, int heightOffset)
		{
			this.callmebackLocations.Add(c, new ControlPosition(c.Top + topOffset, c.Height + heightOffset));
		}

		/// <summary>
		/// Returns true only when the default device is not the soft phone.
		/// </summary>
		public bool HandlePlaySound(string appkey, string sndkey, string wavfile)
		{
			return (appSettingsService.DefaultDevice != SyriFen.Telephony.DeviceType.SoftPhone);
		}
		
		public string ACDGroupName
		{
			get
			{
				return m_ACDGroupName;
			}
			set
			{
				m_ACDGroupName = value;
			}
		}	
		/// <summary>
		/// Unsubscribes every event handler this window added, using new delegates that compare
		/// equal to the ones added because they share target and method. It then disposes the
		/// forward dialog. base.Dispose runs in finally, so it still runs if any of those steps
		/// throws.
		/// </summary>
		protected override void Dispose(bool disposing) 
		{
			try 
			{
				if (disposing) 
				{
					this.disposed = true;

					if (null != components) 
					{
						components.Dispose();
					}

					if ( null != this.msnService) 
					{
						this.msnService.ContactAdded -= new SyriFen.Presence.StatusChangeHandler(this.OnMsnServiceContactAdded);
						this.msnService.ContactRemoved -= new SyriFen.Presence.StatusChangeHandler(this.OnMsnServiceContactRemoved);
					}
					this.computerPresenceIcon.Click -= new EventHandler(this.computerPresenceIcon_Click);
					this.lcsPresenceIcon.Click -= new EventHandler(this.OnLcsPresenceIconClick);
					this.msnPresenceIcon.Click -= new EventHandler(this.OnMsnPresenceIconClick);

					appSettingsService.Changed -=new AppSettingsService.AppSettingsChangedEventHandler(this.OnAppSettingsServiceChanged);

					this.contactResolver.Unsubscribe(new SyriFen.YA3.ContactResolver.ResolvedDelegate(this.OnContactResolved));

					this.msnPresenceIcon.Image = null;
					this.lcsPresenceIcon.Image = null;
					this.computerPresenceIcon.Image = null;

					if (null != dialog) 
					{
						dialog.PhoneEntryClosed -= new PhoneEntryClosedEventHandler(OnPhoneEntryClosed);
						dialog.Dispose();
						dialog = null;
					}
				}
			}
			finally 
			{
				base.Dispose(disposing);
			}
		}

	
		public int LineId
		{
			get	{ return m_lineId; }
			set { m_lineId = value; }
		}

		// The CallId of the call we are currently displaying.
		public string CallId
		{
			get 
			{
				// Locks on the window, the same monitor the UI-thread workers take, so reads and
				// writes line up with the layout and party updates.
				lock(this) 
				{
					return callId;
				}
			}
			set 
			{
				lock(this) 
				{
					this.callId = value;
				}
			}
		}

		// Gets and sets a boolean whether the call is a callback
		public bool IsCallback 
		{
			get
			{
				lock(this)
				{
					return m_isCallback;
				}
			}
			set
			{
				lock(this)
				{
					this.m_isCallback = value;
				}
			}
		}

		/// <summary>
		/// Does nothing until the handle exists. Invoke blocks until SetupCallbackButtonsImpl has
		/// run on the UI thread.
		/// </summary>
		public void SetupButtons()
		{
			if (IsHandleCreated) 
			{
				this.Invoke(new SetupPopupButtonsDelegate(SetupCallbackButtonsImpl), new object[] {IsCallback});
			}

		}

	    /// <summary>
	    /// Looks the control up in the given table and applies its stored top and height. The
	    /// control must be a key in that table.
	    /// </summary>
	    static void RestoreControlPosition(Control c, IDictionary locations) 
		{
			 ControlPosition position = (ControlPosition) locations[c];
			 c.Top = position.top;
			 c.Height = position.height;
		}

		void SetNormalLayout() 
		{
            this.notificationLabel.Visible = false;
            
			foreach (Control c in this.normalLocations.Keys) 
			{
				RestoreControlPosition(c, this.normalLocations);
			}
			this.voiceMailButton.Visible = true;
		}

		void SetCallMeBackLayout() 
		{
		    this.notificationLabel.Visible = true;
		    
			foreach (Control c in this.callmebackLocations.Keys) 
			{
				RestoreControlPosition(c, this.callmebackLocations);
			}
			this.voiceMailButton.Visible = false;
		}

		// SetupButtons() worker performed by mainline thread
		private void SetupCallbackButtonsImpl( bool bIsCallback )
		{
			lock(this)
			{
				// Need to setup call me back layout
				if ( bIsCallback )
				{
					if (this.call.CallData.StatusDetail == LineStatusDetail.CALL_CONSULTED && this.call.Line.LineNumber == 0) 
					{
						SetCallMeBackLayout();
					} 
					else 
					{
                        SetNormalLayout();
						voiceMailButton.Text = LocalizationHelper.LoadString("cancel", ResourceHelper.GetResourceManager());
					}
				} 
				else 
				{
					SetNormalLayout();
					voiceMailButton.Text = LocalizationHelper.LoadString("sendtovoicemail", ResourceHelper.GetResourceManager());
				}

				this.callForwardButton.Enabled = this.call.CanRedirect;
			}
		}

		public ICall Call 
		{
			get 
			{
				lock(this) 
				{
					return call;
				}
			}
			// The lock is released before Invoke, so the UI-thread worker can take it again
			// without waiting on this thread.
			set 
			{
				lock(this) 
				{
					call = value;
				}
				if (IsHandleCreated) 
				{
					this.Invoke(new MethodInvoker(setLineLableImpl));
				}
			}

		}

		private void setLineLableImpl()
		{
			lock (this) 
			{
				// The call's extension is appended to the resource key before the string is
				// loaded.
				lineLabel.Text = SyriFen.Library.LocalizationHelper.LoadString("contactiscallingonline%%" + call.Extension, ResourceHelper.GetResourceManager());
			}
		}

		/// <summary>
		/// ResolveParty returns a result straight away and later reports improved results through
		/// OnContactResolved. The display is refreshed once now with the immediate result.
		/// </summary>
		public void UpdateParty(SyriFen.Telephony.Party party) 
		{
			lock(this) 
			{
				this.resolvedContact = this.contactResolver.ResolveParty(party, new SyriFen.YA3.ContactResolver.ResolvedDelegate(OnContactResolved));
			}

			UpdateParty();
		}

		/// <summary>
		/// Errors from the resolver are logged and swallowed, so callers can unsubscribe
		/// unconditionally.
		/// </summary>
		public void Unsubscribe() 
		{
			lock(this)
			{
			    try 
				{
					if (null != this.contactResolver)
					{
						this.contactResolver.Unsubscribe(new SyriFen.YA3.ContactResolver.ResolvedDelegate(OnContactResolved));
					}
				} 
				catch (Exception exception) 
				{
					SyriFen.Application.Log.LogError("TelephonyPopupWindow", "Problem unsubscribing contact resolver", exception);
				}
			}
		}

		public bool Answered 
		{
			set 
			{
				lock(this) 
				{
					answered = value; 
				}
			}
		}

		#region InitializeComponent
		/// <summary>
		/// Designer layout: creates the buttons and labels, nests the three buttons in
		/// dialogInnerPanel2, and wires their click handlers. Each SetChildIndex(…, 0) moves that
		/// control in front of the ones set before it.
		/// </summary>
		private void InitializeComponent() 
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TelephonyPopupWindow));

			this.callForwardButton = new SyriFen.Controls.ButtonControl();
			this.voiceMailButton = new SyriFen.Controls.ButtonControl();
			this.answerButton = new SyriFen.Controls.ButtonControl();
			this.dialogInnerPanel2 = new SyriFen.Controls.DialogInnerPanel();
            this.lineLabel = new SyriFen.Controls.EllipsisLabel();
            this.numberLabel = new SyriFen.Controls.EllipsisLabel();

            this.dialogBackgroundControl1.SuspendLayout();
            this.dialogInnerPanel2.SuspendLayout();
			this.SuspendLayout();
			// 
			// dialogBackgroundControl1
			// 
			this.dialogBackgroundControl1.Controls.Add(this.numberLabel);
			this.dialogBackgroundControl1.Controls.Add(this.lineLabel);
			this.dialogBackgroundControl1.Controls.Add(this.dialogInnerPanel2);
			resources.ApplyResources(this.dialogBackgroundControl1, "dialogBackgroundControl1");
			this.dialogBackgroundControl1.Controls.SetChildIndex(this.expandablePanelOfIcons1, 0);
			this.dialogBackgroundControl1.Controls.SetChildIndex(this.dialogInnerPanel2, 0);
			this.dialogBackgroundControl1.Controls.SetChildIndex(this.lineLabel, 0);
			this.dialogBackgroundControl1.Controls.SetChildIndex(this.nameLabel, 0);
			this.dialogBackgroundControl1.Controls.SetChildIndex(this.numberLabel, 0);
			// 
			// nameLabel
			// 
			resources.ApplyResources(this.nameLabel, "nameLabel");
			this.nameLabel.TabStop = false;
			this.nameLabel.Click += new System.EventHandler(this.OnNameLabelClick);
			// 
			// expandablePanelOfIcons1
			// 
			resources.ApplyResources(this.expandablePanelOfIcons1, "expandablePanelOfIcons1");
			this.expandablePanelOfIcons1.TabStop = false;
			// 
			// callForwardButton
			// 
			this.callForwardButton.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(232)), ((System.Byte)(235)), ((System.Byte)(240)));
			this.callForwardButton.DialogResult = System.Windows.Forms.DialogResult.None;
			resources.ApplyResources(this.callForwardButton, "callForwardButton");
			this.callForwardButton.Image = null;
			this.callForwardButton.Look = SyriFen.Controls.ButtonLookStyle.Metallic;
			this.callForwardButton.Name = "callForwardButton";
			this.callForwardButton.Click += new System.EventHandler(this.OnForwardButtonClick);
			// 
			// voiceMailButton
			// 
			this.voiceMailButton.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(232)), ((System.Byte)(235)), ((System.Byte)(240)));
			this.voiceMailButton.DialogResult = System.Windows.Forms.DialogResult.None;
			resources.ApplyResources(this.voiceMailButton, "voiceMailButton");
			this.voiceMailButton.Image = null;
			this.voiceMailButton.Look = SyriFen.Controls.ButtonLookStyle.Metallic;
			this.voiceMailButton.Name = "voiceMailButton";
			this.voiceMailButton.Click += new System.EventHandler(this.OnButton2Click);
			// 
			// answerButton
			// 
			this.answerButton.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(232)), ((System.Byte)(235)), ((System.Byte)(240)));
			this.answerButton.DialogResult = System.Windows.Forms.DialogResult.None;
			resources.ApplyResources(this.answerButton, "answerButton");
            this.answerButton.Image = null;
			this.answerButton.Look = SyriFen.Controls.ButtonLookStyle.Metallic;
			this.answerButton.Name = "answerButton";
			this.answerButton.Click += new System.EventHandler(this.OnAnswerButtonClick);
			// 
			// dialogInnerPanel2
			// 
			this.dialogInnerPanel2.Controls.Add(this.callForwardButton);
			this.dialogInnerPanel2.Controls.Add(this.voiceMailButton);
			this.dialogInnerPanel2.Controls.Add(this.answerButton);
			this.dialogInnerPanel2.CurveHeight = 5;
			resources.ApplyResources(this.dialogInnerPanel2, "dialogInnerPanel2");
			this.dialogInnerPanel2.Name = "dialogInnerPanel2";
			// 
			// lineLabel
			// 
            resources.ApplyResources(this.lineLabel, "lineLabel");
            this.lineLabel.Name = "lineLabel";
            this.lineLabel.WordWrap = false;
			// 
			// numberLabel
			// 
            resources.ApplyResources(this.numberLabel, "numberLabel");
            this.numberLabel.Name = "numberLabel";
            this.numberLabel.WordWrap = false;
			// 
			// TelephonyPopupWindow
			// 
			resources.ApplyResources(this, "$this");
			this.Name = "TelephonyPopupWindow";
			this.dialogBackgroundControl1.ResumeLayout(false);
			this.dialogInnerPanel2.ResumeLayout(false);
            this.ResumeLayout(false);
		}
		#endregion

		#region private functions
		private void OnMsnServiceContactStatusChanged(object sender, SyriFen.Presence.StatusChangeEventArgs args)
		{
			if (IsHandleCreated) 
			{
				this.Invoke(new SyriFen.Presence.StatusChangeHandler(this.msnService_ContactStatusChangedImpl), new object[] { sender, args });
			}
		}

		/// <summary>
		/// Ignores events for other logins. On a match for MSN or LCS, it replaces the stored
		/// contact with the event's contact object and redraws only that provider's icon.
		/// </summary>
		private void msnService_ContactStatusChangedImpl(object sender, SyriFen.Presence.StatusChangeEventArgs args)
		{
			lock(this) 
			{
				if (null == args.contact) 
				{
					return;
				}

				if (args.contact.PresenceProvider == PresenceProvider.MSN) 
				{

					if (null == this.msnMessengerContact)
					{
						return;
					}

					if (this.msnMessengerContact.LoginName == args.contact.LoginName && this.msnMessengerContact.PresenceProvider == args.contact.PresenceProvider)
					{
						this.msnMessengerContact = args.contact;
						UpdateMsnPresenceIcon();
					}
				}
				else if(args.contact.PresenceProvider == PresenceProvider.LCS) 
				{
					if (null == this.lcsMessengerContact)
					{
						return;
					}
	
					if (this.lcsMessengerContact.LoginName == args.contact.LoginName && this.lcsMessengerContact.PresenceProvider == args.contact.PresenceProvider)
					{
						this.lcsMessengerContact = args.contact;
						UpdateLcsPresenceIcon();
					}
				}
			}
		}

		private void wiredRedService_ContactStatusChanged(object sender, SyriFen.Presence.StatusChangeEventArgs args)
		{
			if (IsHandleCreated) 
			{
				this.Invoke(new SyriFen.Presence.StatusChangeHandler(wiredRedServiceContactStatusChangedImpl), new object[] { sender, args });
			}
		}

		/// <summary>
		/// The icon is redrawn from the stored WiredRed contact, not the event's contact, and the
		/// icon panel is repositioned because the image size may change.
		/// </summary>
		private void wiredRedServiceContactStatusChangedImpl(object sender, SyriFen.Presence.StatusChangeEventArgs args)
		{
			lock(this) 
			{
				if (null == args.contact) 
				{
					return;
				}

				if (null == this.wiredRedContact)
				{
					return;
				}

				if (this.wiredRedContact.LoginName == args.contact.LoginName)
				{
					this.computerPresenceIcon.Image = this.wiredRedService.GetStatusImageOverlay(this.wiredRedContact);
					this.expandablePanelOfIcons1.Reposition();
					this.expandablePanelOfIcons1.Invalidate();
				}
			}
		}

		/// <summary>
		/// The number comparison drops late results for a party that has since been replaced. For
		/// example, a result for number B that arrives after the window has switched from A to B is
		/// applied, and a late result for A is ignored.
		/// </summary>
		private void ContactResolvedImpl(SyriFen.YA3.ContactResolver.Result result)
		{
			lock(this) 
			{
				if (this.resolvedContact.Number == result.Number) 
				{
					this.resolvedContact = result;
					UpdateParty();
				}
			}
		}

		private void OnContactResolved(SyriFen.YA3.ContactResolver.Result result) 
		{
			if (IsHandleCreated) 
			{
				this.Invoke(new SyriFen.YA3.ContactResolver.ResolvedDelegate(ContactResolvedImpl), new object[] { result });
			}
		}

		/// <summary>
		/// The Accelerate attribute names the keyboard command that Accelerator routes to this
		/// handler through ProcessCmdKey.
		/// </summary>
		[SyriFen.YA3.Acceleration.Accelerate("PhonePopupAnswer")]
		public void OnAnswerButtonClick(object sender, EventArgs e)
		{
			lock(this) 
			{
				// An unanswerable call only logs a warning, and answered stays false.
				if (!this.call.CanAnswer)
				{
					SyriFen.Application.Log.LogWarning("PopupWindow", "Cannot answer call");
					return;
				}

				this.call.Answer();
				this.answered = true;
			}
		}


		/// <summary>
		/// In callback mode this button means cancel: the popup hides, the call is answered, and it
		/// is put on hold unless its status is consulted. Otherwise it sends the call to voicemail.
		/// </summary>
		private void OnButton2Click(object sender, EventArgs e)
		{
			lock(this)
			{
				if (this.IsCallback)
				{
					this.OnCancelButtonClick();
					this.call.Answer();
					if (this.call.CallData.StatusDetail != LineStatusDetail.CALL_CONSULTED)
					{
						this.call.Hold();
					}
				} 
				else
				{
					this.onVoiceMailButtonClick(sender, e);
				}
			}
		}

		private void OnCancelButtonClick()
		{
			lock(this)
			{
				this.Hide();
			}
		}


		[SyriFen.YA3.Acceleration.Accelerate("PhonePopupVoiceMail")]
		public void onVoiceMailButtonClick(object sender, EventArgs e)
		{
			// Checks run in this order: already answered, button disabled, call not redirectable,
			// empty voicemail number. answered is set only when Redirect reports success.
			lock(this) 
			{
				if (this.answered) 
				{
					return;
				}

				if (!this.voiceMailButton.Enabled) 
				{
					return;
				}

				if (!this.call.CanRedirect) 
				{
					SyriFen.Application.Log.LogWarning("TelephonyPopupWindow", "Redirect to voicemail: Cannot redirect call");
					return;
				}

				if (this.appSettingsService.VoicemailNumber == String.Empty) 
				{
					SyriFen.Application.Log.LogWarning("TelephonyPopupWindow", "Redirect to voicemail: Voicemail number not found");
					return;
				}

				if (this.call.Redirect(this.appSettingsService.VoicemailNumber))
				{
					this.answered = true;
				}
			}
		}
	
		[SyriFen.YA3.Acceleration.Accelerate("PhonePopupForward")]
		public void OnForwardButtonClick(object sender, EventArgs e)
		{
			lock(this)
			{
				if (this.answered) 
				{
					return;
				}

				if (!this.callForwardButton.Enabled) 
				{
					return;
				}

				// The forward dialog is created once and reused while the popup stays visible. A
				// minimized dialog is restored before it is shown and activated.
				if (null == this.dialog) 
				{
					this.dialog = new ForwardPhoneEntryForm();
					this.dialog.StoreKey = "DialedNumbers";
					this.dialog.Caption = SyriFen.Library.LocalizationHelper.LoadString("forward", ResourceHelper.GetResourceManager());
					this.dialog.PhoneEntryClosed += new PhoneEntryClosedEventHandler(this.OnPhoneEntryClosed);
				} 
				else if (this.dialog.WindowState == FormWindowState.Minimized) 
				{
					this.dialog.WindowState = FormWindowState.Normal;
				}

				this.dialog.Show();
				this.dialog.BringToFront();
				this.dialog.Activate();
			}
		}

		private void OnLcsPresenceIconClick(object sender, EventArgs e) 
		{
			lock(this)
			{
				// Passes the resolved LCS contact to the "ChatMessengerContact" action. The action
				// service is not null-checked here.
				if (null != this.resolvedContact.LcsMessengerContact) 
				{
					SyriFen.Framework.ActionListService actionListService = (SyriFen.Framework.ActionListService)SyriFen.Framework.App.ServiceRegistry.Lookup(typeof (SyriFen.Framework.ActionListService).FullName);
					actionListService.ExecuteAction("ChatMessengerContact", this, this.resolvedContact.LcsMessengerContact);
				}
			}
		}

		private void OnMsnPresenceIconClick(object sender, EventArgs e)
		{
			lock(this) 
			{
				if (this.answered) 
				{
					return;
				}

				if (null != this.resolvedContact.MsnMessengerContact)
				{
					SyriFen.Framework.ActionListService actionListService = (SyriFen.Framework.ActionListService)SyriFen.Framework.App.ServiceRegistry.Lookup(typeof (SyriFen.Framework.ActionListService).FullName);
					actionListService.ExecuteAction("ChatMessengerContact", this, this.resolvedContact.MsnMessengerContact);
				}
			}
		}

		private void computerPresenceIcon_Click(object sender, EventArgs e)
		{
			lock(this)
			{
				// Opens a WiredRed chat only when the contact exists, has chat enabled and is
				// online.
				if ((null != this.resolvedContact.WiredRedContact) && this.resolvedContact.WiredRedContact.ChatEnabled && this.resolvedContact.WiredRedContact.IsOnline) 
				{
					this.wiredRedService.CreateChatSession( new IWiredRedContact[] { this.resolvedContact.WiredRedContact } );
				}

			}
		}

		/// <summary>
		/// Passes the whole resolver result to the "ShowContactDetails" action.
		/// </summary>
		private void OnNameLabelClick(object sender, EventArgs e)
		{
			lock(this)
			{
				if (null != this.resolvedContact)
				{
					SyriFen.Framework.ActionListService actionListService = (SyriFen.Framework.ActionListService)SyriFen.Framework.App.ServiceRegistry.Lookup(typeof (SyriFen.Framework.ActionListService).FullName);
					actionListService.ExecuteAction("ShowContactDetails", this, this.resolvedContact);
				}
			}
		}


		private void UpdateParty()
		{
			if (IsHandleCreated) 
			{
				this.Invoke(new MethodInvoker(UpdatePartyImplementation));
			}
		}

		/// <summary>
		/// In callback mode with a consulted call, the name gets the "callbackcontact%%" prefix,
		/// and the tooltip uses the same prefix with the plain display name. The computer icon is
		/// shown only when the party resolved to a selected contact that the presence service
		/// reports as subscribed and a WiredRed contact exists. The handler is removed before it
		/// may be added again, so at most one WiredRed subscription exists.
		/// </summary>
		private void UpdatePartyImplementation()
		{
			lock(this) 
			{
				this.nameLabel.Text = string.Empty;
				string callbackText = string.Empty;
				if (this.IsCallback && this.call.CallData.StatusDetail == LineStatusDetail.CALL_CONSULTED) 
				{
					callbackText = LocalizationHelper.LoadString("callbackcontact%%", ResourceHelper.GetResourceManager());
					this.nameLabel.Text = callbackText + this.resolvedContact.RichDisplayName;
				} 
				else 
				{
					this.nameLabel.Text = this.resolvedContact.RichDisplayName;
				}
				ToolTips.SetToolTip(this.nameLabel, callbackText + this.resolvedContact.DisplayName);

				this.numberLabel.Text = this.resolvedContact.DisplayNumber;

				if (null != this.wiredRedContact) 
				{
					this.wiredRedService.ContactStatusChanged -= new SyriFen.Presence.StatusChangeHandler(this.wiredRedService_ContactStatusChanged);
				}

				bool isSubscribed = false;
				if (this.resolvedContact.Resolved) 
				{
					if (null != this.resolvedContact.SelectedContact) 
					{
						isSubscribed = this.presenceService.AreSubscribed(new SyriFen.Contacts.IContact[] { this.resolvedContact.SelectedContact });
					} 
					else 
					{
						isSubscribed = false;
					}
				}

				if ((null != this.resolvedContact.WiredRedContact) && isSubscribed != false) 
				{
					this.wiredRedContact = this.resolvedContact.WiredRedContact;
					this.computerPresenceIcon.Image = this.wiredRedService.GetStatusImageOverlay(this.resolvedContact.WiredRedContact);
					this.wiredRedService.ContactStatusChanged += new SyriFen.Presence.StatusChangeHandler(this.wiredRedService_ContactStatusChanged);
				} 
				else 
				{
					this.wiredRedContact = null;
					this.computerPresenceIcon.Image = null;
				}

				this.GetMessengerContacts();

				this.expandablePanelOfIcons1.Reposition();
				this.Refresh();
			}
		}

		private void GetMessengerContacts()
		{
			// The handler is removed before re-matching and added back only if a contact matches,
			// so the MSN status subscription is never doubled. Without a selected contact, both
			// matches are cleared.
			if ((null != this.msnMessengerContact) || (null != this.lcsMessengerContact)) 
			{
				this.msnService.ContactStatusChanged -= new SyriFen.Presence.StatusChangeHandler(this.OnMsnServiceContactStatusChanged);
			}

			if (null != this.resolvedContact.SelectedContact) 
			{
				this.msnMessengerContact = this.msnService.MatchMessengerContact(this.resolvedContact.SelectedContact, PresenceProvider.MSN);
				this.lcsMessengerContact = this.msnService.MatchMessengerContact(this.resolvedContact.SelectedContact, PresenceProvider.LCS);
			} 
			else 
			{
				this.msnMessengerContact = null;
				this.lcsMessengerContact = null;
			}

			if ((null != this.msnMessengerContact) || (null != this.lcsMessengerContact)) 
			{
				this.msnService.ContactStatusChanged += new SyriFen.Presence.StatusChangeHandler(this.OnMsnServiceContactStatusChanged);
			}

			UpdateMsnPresenceIcon();
			UpdateLcsPresenceIcon();
		}
	
		/// <summary>
		/// Shows the contact's status image, or no image when the contact is null. The panel is
		/// then repositioned so the icons close up.
		/// </summary>
		private void UpdateMsnPresenceIcon()
		{
			if (null != this.msnMessengerContact)
			{
				this.msnPresenceIcon.Image = this.msnService.GetStatusImage(this.msnMessengerContact);
			} 
			else 
			{
				this.msnPresenceIcon.Image = null;
			}

			this.expandablePanelOfIcons1.Reposition();
			this.expandablePanelOfIcons1.Invalidate();
		}

		private void UpdateLcsPresenceIcon()
		{
			if (null != this.lcsMessengerContact)
			{
				this.lcsPresenceIcon.Image = this.msnService.GetStatusImage(this.lcsMessengerContact);
			} 
			else 
			{
				this.lcsPresenceIcon.Image = null;
			}

			this.expandablePanelOfIcons1.Reposition();
			this.expandablePanelOfIcons1.Invalidate();
		}
		#endregion

		#region overrides
		/// <summary>
		/// Opens the "CallRecv.html" help page through the action service, if the service is
		/// registered, before the default help handling.
		/// </summary>
		protected override void OnHelpRequested(HelpEventArgs hevent) 
		{
			SyriFen.Framework.ActionListService actionListService = (SyriFen.Framework.ActionListService)SyriFen.Framework.App.ServiceRegistry.Lookup(typeof (SyriFen.Framework.ActionListService).FullName);
			if (null != actionListService) 
			{
				actionListService.ExecuteAction("ShowHelp", this, "CallRecv.html");
			}

			base.OnHelpRequested (hevent);
		}
		/// <summary>
		/// Moves focus to the answer button before the base class handles the close.
		/// </summary>
		protected override void OnCloseButtonClick()
		{
			this.answerButton.Focus();
			base.OnCloseButtonClick();	
		}

		/// <summary>
		/// Hiding ends the per-call state: both presence subscriptions are dropped, the line id
		/// goes back to -1, contacts and icons are cleared, and an open forward dialog is closed.
		/// The unsubscribes read the contact fields before they are nulled, so they must stay ahead
		/// of the clearing.
		/// </summary>
		protected override void OnVisibleChanged(EventArgs e) 
		{
			lock(this)
			{
				if (!this.Visible) 
				{
					if ((null != this.msnMessengerContact) || (null != this.lcsMessengerContact)) 
					{
						this.msnService.ContactStatusChanged -= new SyriFen.Presence.StatusChangeHandler(this.OnMsnServiceContactStatusChanged);
					}
					
					if (null != this.wiredRedContact) 
					{
						this.wiredRedService.ContactStatusChanged -= new SyriFen.Presence.StatusChangeHandler(this.wiredRedService_ContactStatusChanged);
					}

					this.m_lineId = -1;
					this.msnMessengerContact = null;
					this.msnPresenceIcon.Image = null;
					this.lcsMessengerContact = null;
					this.lcsPresenceIcon.Image = null;
					this.wiredRedContact = null;
					this.computerPresenceIcon.Image = null;
					
					this.expandablePanelOfIcons1.Reposition();
					
					if (null != this.dialog) 
					{
						this.dialog.Close();
						this.dialog = null;
					}

					ToolTips.ClearToolTip(this.nameLabel);
				} 
				else 
				{
					this.expandablePanelOfIcons1.BackColor = SyriFen.Controls.Library.AppColors.FlatArea.Basis.Color;
				}

				base.OnVisibleChanged(e);
			}
		}

		private void OnPhoneEntryClosed(object sender, PhoneEntryClosedEventArgs args)
		{
			lock(this)
			{
				// On OK, the redirect to the typed number runs on a background thread, so it does
				// not keep the process alive at exit.
				if (this.dialog.DialogResult == DialogResult.OK) 
				{
					if (!this.call.CanRedirect) 
					{
						SyriFen.Application.Log.LogWarning("TelephonyPopupWindow", "OnPhoneEntryClosed: Cannot redirect call");
						return;
					}

					// Start a thread to do the redirect
					System.Threading.Thread th = new System.Threading.Thread( new System.Threading.ThreadStart( new RedirectThreadClass(this.call, args.InputText, ref this.answered).DoIt ) );
					th.IsBackground = true;
					th.Start();

				}

				// The dialog is unhooked and disposed after it closes, so the next forward click
				// builds a fresh one.
				if (null != this.dialog) 
				{
					this.dialog.PhoneEntryClosed -= new PhoneEntryClosedEventHandler(this.OnPhoneEntryClosed);
					this.dialog.Dispose();
					this.dialog = null;
				}

			}

		}

		/// <summary>
		/// Any settings change redraws the party display through the same path as a new resolver
		/// result.
		/// </summary>
		private void OnAppSettingsServiceChanged(object sender, AppSettingsChangedEventArgs args)
		{
			if (this.IsHandleCreated) 
			{
				UpdateParty();
			}
		}
		
		protected override bool ProcessCmdKey(ref Message msg,Keys keyData)
		{
			// The form's own key handling runs first. The accelerator table is consulted only when
			// the base does not handle the key.
			return base.ProcessCmdKey(ref msg, keyData) || SyriFen.YA3.Acceleration.Accelerator.ProcessCommandKey(this, ref msg, keyData);
		}

		#endregion

		#region IAccelerate implementation
		/// <summary>
		/// Lets the acceleration framework send keys into this form's ProcessCmdKey.
		/// </summary>
		public bool RouteCommandKey(ref Message msg, Keys keyData)
		{
			return ProcessCmdKey(ref msg, keyData);
		}
		#endregion
		
		private void OnMsnServiceContactAdded(object sender, SyriFen.Presence.StatusChangeEventArgs args)
		{
			if (this.disposed) 
			{
				return;
			}

			if (null == args.contact) 
			{
				return;
			}

			if (this.IsHandleCreated) 
			{
				this.Invoke(new SyriFen.Presence.StatusChangeHandler(this.msnService_ContactAddedImpl), new object[] { sender, args });
			}
		}

		/// <summary>
		/// A newly added messenger contact may now match the resolved contact, so the MSN and LCS
		/// matches are rebuilt.
		/// </summary>
		private void msnService_ContactAddedImpl(object sender, SyriFen.Presence.StatusChangeEventArgs args)
		{
			this.GetMessengerContacts();
		}

		private void OnMsnServiceContactRemoved(object sender, SyriFen.Presence.StatusChangeEventArgs args)
		{
			if (this.disposed) 
			{
				return;
			}

			if (null == args.contact) 
			{
				return;
			}

			if (this.IsHandleCreated) 
			{
				this.Invoke(new SyriFen.Presence.StatusChangeHandler(this.msnService_ContactRemovedImpl), new object[] { sender, args });
			}
		}

		/// <summary>
		/// When the removed login is the one displayed, the provider is re-matched, which may find
		/// another contact or null. If both matches end up null after a removal, the status
		/// subscription is dropped, keeping the rule that it exists only while a contact is held.
		/// </summary>
		private void msnService_ContactRemovedImpl(object sender, SyriFen.Presence.StatusChangeEventArgs args)
		{
			bool bRemoved = false;
			switch(args.contact.PresenceProvider)
			{
				case PresenceProvider.MSN:
					if (null == this.msnMessengerContact) 
					{
						return;
					}
									
					if (this.msnMessengerContact.LoginName == args.contact.LoginName)
					{
						this.msnMessengerContact = this.msnService.MatchMessengerContact(this.resolvedContact.SelectedContact, PresenceProvider.MSN);
						bRemoved = true;
						UpdateMsnPresenceIcon();
					}
					break;
				case PresenceProvider.LCS:
					if (null == this.lcsMessengerContact) 
					{
						return;
					}
									
					if (this.lcsMessengerContact.LoginName == args.contact.LoginName)
					{
						this.lcsMessengerContact = this.msnService.MatchMessengerContact(this.resolvedContact.SelectedContact, PresenceProvider.LCS);
						bRemoved = true;
						UpdateLcsPresenceIcon();
					}
					break;
			};

			if (bRemoved && null == this.msnMessengerContact && null == this.lcsMessengerContact)
			{
				this.msnService.ContactStatusChanged -= new SyriFen.Presence.StatusChangeHandler(this.OnMsnServiceContactStatusChanged);
			}
		}

		/// <summary>
		/// Immutable top and height pair stored in the layout tables.
		/// </summary>
		class ControlPosition 
		{
			public readonly int top;
			public readonly int height;
			public ControlPosition(int top, int height) 
			{
				this.top = top;
				this.height = height;
			}
		}
	}
}

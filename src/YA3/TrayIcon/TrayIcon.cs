/*
 * Shows a system tray icon and context menu that reflect the phone's line states, do-not-disturb,
 * auto-answer, message waiting and call forwarding. The constructor looks up services and devices,
 * builds the fixed menu, adds one submenu per line and a call forwarding profile menu, then
 * subscribes to device, line, call and service events and reads the starting line statuses. Event
 * handlers write each line's status into the lineStatus and lineStatusDetail arrays, relabel the
 * matching LineMenuItem and call UpdateIcon. UpdateIcon picks the highest-priority row from the
 * lineStates table to choose the tray icon and tooltip. Handlers take guiLock and return early
 * once disposed is set. A lines-changed event rebuilds the line menu and the status arrays from
 * scratch.
 */
using System;
using System.Resources;
using System.Windows.Forms;
using System.Reflection;
using System.Drawing;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using SyriFen.Library;
using SyriFen.Telephony;
using SyriFen.Telephony.Management;
using SyriFen.Framework;
using SyriFen.YA3.Services.DialService;

namespace SyriFen.YA3.TrayIcon
{
	/// <summary>
	/// Control that manages the tray icon site.
	/// It parses the event triggered by the available lines from the ElderixPhone API to change the site icon.
	/// </summary>
	public class TrayIcon : System.Windows.Forms.Control, ICallHandler
	{
		/// <summary>
		/// Created in InitializeNotifyIcon; UpdateIcon replaces its Icon and Text on every refresh,
		/// and Dispose clears the icon before disposing it.
		/// </summary>
		internal System.Windows.Forms.NotifyIcon notifyIcon;
		private System.Windows.Forms.ContextMenu contextMenu;
		private System.Windows.Forms.MenuItem menuItemShowMainWindow;
		private System.Windows.Forms.MenuItem menuItemDivider1;
		private System.Windows.Forms.MenuItem menuItemDivider2;
		private System.Windows.Forms.MenuItem menuItemVoicemail;
		private System.Windows.Forms.MenuItem menuItemDND;
		private System.Windows.Forms.MenuItem menuItemCallForwarding;
		private System.Windows.Forms.MenuItem menuItemDivider3;
		private System.Windows.Forms.MenuItem menuItemLogin;
		private System.Windows.Forms.MenuItem menuItemDivider4;
		private System.Windows.Forms.MenuItem menuItemExit;
		/// <summary>
		/// Supplies the profiles listed in the forwarding submenu and the active profile that
		/// UpdateIcon checks for unconditional forwarding; set to null in Dispose after its Changed
		/// handler is removed.
		/// </summary>
		private CallForwardProfilesService callForwardingProfileService;
		private Framework.ActionListService actionListService;
		private OfflineService offlineService;
		/// <summary>
		/// Snapshot of the offline flag taken once in InitializeServices and never refreshed; only
		/// SetMenuItemsForOfflineState reads it, while UpdateIcon and OnOfflineServiceChanged query
		/// offlineService directly.
		/// </summary>
		private bool offline;

		private readonly ResourceManager resourceManager;
		// devices are set to the default, or IP, by the application settings (see YAApplication)
		private Device device;
		/// <summary>
		/// Device whose message-waiting flag drives the voicemail menu text and the message-waiting
		/// icon; InitializeServices makes it either device itself or the hard phone.
		/// </summary>
		private IDevice deviceForVoiceMail;
		/// <summary>
		/// Set at the start of Dispose; each event and click handler checks it so that calls
		/// arriving during or after teardown do nothing.
		/// </summary>
		private bool disposed;

		#region LineState
		/// <summary>
		/// One row of the status-to-icon table: the LineStatus it matches, a resource key for its
		/// label, a priority UpdateIcon uses to choose among lines, and an icon the row owns and
		/// disposes.
		/// </summary>
		private class LineState : IDisposable
		{
			private readonly LineStatus status;
			private readonly string displayName;
			private readonly int priority;
			private readonly Icon icon;
			private bool disposed;
            /// <summary>
            /// The only mutable member. GetLineState hands the same instance to every line in that
            /// status, so callers reset it to false and read it straight away; its value only
            /// describes the line being processed at that moment.
            /// </summary>
            private bool useFeatureStatus;

			public LineState(LineStatus status, string displayName, int priority, Icon icon)
			{
				this.status = status;
				this.displayName = displayName;
				this.priority = priority;
				this.icon = icon;
			}
			
			public LineStatus Status
			{
				get { return status; }
			}

            public bool UseFeatureStatus
            {
                get { return useFeatureStatus; }
                set { useFeatureStatus = value; }
            }
			
			public string DisplayName
			{
				get { return displayName; }
			}
			
			public int Priority
			{
				get { return priority; }
			}

			public Icon Icon
			{
				get { return icon; }
			}

			public void Dispose()
			{
				this.Dispose(true);
			}

			private void Dispose(bool disposing)
			{
				// A second Dispose call returns here, so the owned icon is released once.
				if (this.disposed)
					return;

				this.disposed = true;
				if (disposing)
				{
					this.icon.Dispose();
				}
			}
		}

		/// <summary>
		/// Filled once by InitializeLineStates and searched by GetLineState; row order matters
		/// because the search returns the first row whose status matches.
		/// </summary>
		private LineState[] lineStates;

		#endregion

		#region FeatureState
		/// <summary>
		/// Pairs a feature flag with the resource key shown in a line's menu label when DND or
		/// auto-answer overrides the line state; it owns its icon the same way LineState does.
		/// </summary>
		private class FeatureState : IDisposable
		{
			private readonly FeatureStatus featureStatus;
			private readonly string displayName; 
			private readonly Icon icon;
			private bool disposed;

			public FeatureState(FeatureStatus featureStatus, string displayName, Icon icon)
			{
				this.featureStatus = featureStatus;
				this.displayName = displayName;
				this.icon = icon;
			}
			
			public FeatureStatus FeatureStatus
			{
				get { return this.featureStatus; }
			}
			
			public string DisplayName
			{
				get { return this.displayName; }
			}

			public void Dispose()
			{
				this.Dispose(true);
			}

			private void Dispose(bool disposing)
			{
				if (this.disposed)
					return;

				this.disposed = true;
				if (disposing)
				{
					this.icon.Dispose();
				}
			}
		}

		private FeatureState[] featureStates;

		#endregion

		#region LineStatus data

		/// <summary>
		/// Current status per line, indexed by the line position that StatusChangeEventArgs.Line
		/// carries; sized in InitializeLinesStatuses and read by UpdateIcon. lineStatusDetail is a
		/// parallel array of the same length.
		/// </summary>
		private LineStatus[] lineStatus;
		private LineStatusDetail[] lineStatusDetail;
		/// <summary>
		/// Maps a LineStatusDetail to a resource key naming the failure reason; filled in
		/// InitializeLineStates and read through StatusDetailToString.
		/// </summary>
		private readonly Hashtable statusStrings = new Hashtable();

		#endregion

		#region Initialization

		/// <summary>
		/// Control constructor, to initialize the elements of the tray icon site.
		/// </summary>
		public TrayIcon()
		{
			// The calls below depend on their order: device must be set by InitializeServices
			// before the menus read its lines, PopulateMenu must create contextMenu before
			// InitializeMenuItems inserts into it, SetMenuItemsForOfflineState needs the
			// forwarding item that InitializeMenuItems creates, and lineStatus must be filled
			// before UpdateIcon reads it.
			this.resourceManager = ResourceHelper.GetResourceManager();

			// Get Services
			this.InitializeServices();
			// Initialize things for line state to icon transformation
			this.InitializeLineStates();
			// Generate menu and elements
			this.PopulateMenu();
			// Initialize the line elements
			this.InitializeMenuItems();
			//Generate the tray icon
			this.InitializeNotifyIcon();
			// Set the elements enabled status
			this.SetMenuItemsForOfflineState();
			// Subscribe to line event changes
			this.SubscribeToEvents();
			// Get the initial status of the system
			this.InitializeLinesStatuses();
			// Update the icon
			this.UpdateIcon();
		}

		/// <summary>
		/// Attaches OnLineStatusChange to the call's status changes; OnLineStatusChange removes
		/// that handler again once the call's status reads Idle.
		/// </summary>
		public void OnNewCall(ICall call)
		{
			call.StatusChanged += OnLineStatusChange;
		}

		public bool DefaultPhoneOnly
		{
			get { return true; }
		}

		/// <summary>
		/// Public entry that runs the managed teardown in Dispose(true).
		/// </summary>
		public void DisposeTrayIcon()
		{
			Dispose(true);
		}

		protected override void Dispose(bool disposing)
		{
			// The flag is set before any unsubscribing, so a handler that checks it afterwards
			// returns without touching menus that are being released.
			disposed = true;
			if (disposing)
			{
				// Unsubscribe from service events
				if (device != null)
				{
					// Unsubscribe from line events
					((Phone<MitaiLine>)device).LinesChanged -= OnPhoneLinesChanged;
					deviceForVoiceMail.MessageWaitingChanged -= OnMsgWaiting;
					deviceForVoiceMail = null;
					device.DndChanged -= OnDND;

					// Removes the status handler from calls that are still active, including calls
					// attached through OnNewCall that never reached Idle.
					ICall[] calls = ((Phone<MitaiLine>)device).GetActiveCalls();
					foreach (ICall call in calls)
					{
						call.StatusChanged -= OnLineStatusChange;
					}

					// Lines were attached through SubscribeToLineEvents; each current line is
					// detached here.
					IMitaiLine[] lines = ((Phone<MitaiLine>)device).GetLines();
					foreach (IMitaiLine line in lines)
					{
						line.ExtensionInUse -= OnLineStatusChange;
					}

					device = null;
				}

				if (callForwardingProfileService != null)
				{
					callForwardingProfileService.Changed -= new CallForwardProfilesService.CallForwardProfilesChangedEventHandler(this.OnCallForwardingProfileChanged);
					callForwardingProfileService = null;
				}

				if (offlineService != null)
				{
					offlineService.Change -= new OfflineService.OfflineChanged(OnOfflineServiceChanged);
					offlineService = null;
				}

				// Releases the icon owned by each row of the lineStates table.
				for (int i = 0; i < lineStates.Length; i++)
				{
					lineStates[i].Dispose();
				}
				notifyIcon.Icon = null;
				notifyIcon.Dispose();
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the fixed part of the context menu: show main window, two dividers, voicemail,
		/// DND, a divider, login, a divider and exit. Line submenus are later inserted between the
		/// two leading dividers, and the forwarding menu is placed before the last divider.
		/// </summary>
		private void PopulateMenu()
		{
			contextMenu = new ContextMenu();
			menuItemShowMainWindow = new MenuItem();
			menuItemDivider1 = new MenuItem();
			menuItemDivider2 = new MenuItem();
			menuItemVoicemail = new MenuItem();
			menuItemDND = new MenuItem();
			menuItemDivider3 = new MenuItem();
			menuItemLogin = new MenuItem();
			menuItemDivider4 = new MenuItem();
			menuItemExit = new MenuItem();
			
			//
			// ContextMenu1
			//
			this.contextMenu.MenuItems.AddRange(new MenuItem[] {
																   this.menuItemShowMainWindow,
																   this.menuItemDivider1,
																   this.menuItemDivider2,
																   this.menuItemVoicemail,
																   this.menuItemDND,
																   this.menuItemDivider3,
																   this.menuItemLogin,
																   this.menuItemDivider4,
																   this.menuItemExit});
			//
			// MenuItemShowMainWindow
			//
			this.menuItemShowMainWindow.Index = 0;
			this.menuItemShowMainWindow.Text = LocalizationHelper.LoadString("showyourassistant", resourceManager);
			this.menuItemShowMainWindow.Click += new System.EventHandler(this.OnMenuItemShowMainWindowClick);			
			//
			// MenuItemDivider1
			//
			this.menuItemDivider1.Index = 1;
			this.menuItemDivider1.Text = "-";
			//
			// MenuItemDivider2
			//
			this.menuItemDivider2.Index = 2;
			this.menuItemDivider2.Text = "-";
			//
			// MenuItemVoicemail
			//
			this.menuItemVoicemail.Index = 3;
			this.menuItemVoicemail.Text = LocalizationHelper.LoadString("voicemail", resourceManager);
			this.menuItemVoicemail.Click += new System.EventHandler(this.OnMenuItemVoicemailClick);
			//
			// MenuItemDND
			//
			this.menuItemDND.Index = 4;
			this.menuItemDND.Text = LocalizationHelper.LoadString("donotdisturb", resourceManager);	
			this.menuItemDND.Click += new System.EventHandler(this.OnMenuItemDNDClick);
			//
			// MenuItemDivider3
			//
			this.menuItemDivider3.Index = 5;
			this.menuItemDivider3.Text = "-";
			//
			// MenuItemLogin
			//
			this.menuItemLogin.Index = 6;
			this.menuItemLogin.Text = LocalizationHelper.LoadString("login", resourceManager);
			this.menuItemLogin.Click += new System.EventHandler(this.OnMenuItemLoginClick);
			// Login starts disabled; OnOfflineServiceChanged turns it on when the offline service
			// reports AppState 3.
			this.menuItemLogin.Enabled = false;
			//
			// MenuItemDivider4
			//
			this.menuItemDivider4.Index = 7;
			this.menuItemDivider4.Text = "-";
			//
			// MenuItemExit
			//
			this.menuItemExit.Index = 8;
			this.menuItemExit.Text = LocalizationHelper.LoadString("exit", resourceManager);
			this.menuItemExit.Click += new System.EventHandler(this.OnMenuItemExitClick);
		}

		/// <summary>
		/// Resolves services from App.ServiceRegistry by full type name and chooses the voicemail
		/// device. With a softphone default, voicemail follows device. Otherwise it follows the
		/// hard phone when the switch at SwitchIP reports the DPExtension available, and falls back
		/// to device when it does not.
		/// </summary>
		private void InitializeServices()
		{
		    this.actionListService = (ActionListService) App.ServiceRegistry.Lookup(typeof(ActionListService).FullName);

            ITelephonyService telephonyService = (ITelephonyService)App.ServiceRegistry.Lookup(typeof(TelephonyService).FullName);
            AppSettingsService appSettingsService = (AppSettingsService)App.ServiceRegistry.Lookup(typeof(AppSettingsService).FullName);

			// this device phone is set by application in YAApplication
			this.device = YAApplication.Phone;

			if (appSettingsService.DefaultDevice == DeviceType.SoftPhone)
				{
					this.deviceForVoiceMail = this.device;
					// if default phone is computer, we don't have MitaiTelephony available	
				}
			else if (telephonyService.GetSwitch(appSettingsService.SwitchIP).IsDeviceAvailable(appSettingsService.DPExtension))
			{				
				this.deviceForVoiceMail = YAApplication.HardPhone;					
			}
			else
			{
				this.deviceForVoiceMail = this.device;						
			}
			this.callForwardingProfileService = (CallForwardProfilesService)App.ServiceRegistry.Lookup(typeof(CallForwardProfilesService).FullName);
			this.offlineService = (OfflineService)App.ServiceRegistry.Lookup(typeof(OfflineService).FullName);
			// The offline value read here is cached in the offline field and not read again from
			// the service by this class.
			this.offline = this.offlineService.GetOffline();
		}

		private void InitializeLineStates()
		{

			// Higher priority wins in UpdateIcon: out of service 200, ringing-type states 100,
			// hold and failure 80, talking 60, dial tone 40, busy and unknown 30, idle and
			// disconnected 20. LineStatus.Failed appears twice, and GetLineState returns the first
			// match, so Failed resolves to the priority-80 row.
			lineStates = new [] {
			                 	new LineState(LineStatus.OutOfService, "yaoutofservice", 200, GetIconFromResource("icon_tray_offline.ico")),
								
								// higher priority states
			                 	new LineState(LineStatus.Ringing, "yaringing", 100, GetIconFromResource("icon_tray_ringing.ico")),
			                 	new LineState(LineStatus.Offering, "yaringing", 100, GetIconFromResource("icon_tray_ringing.ico")),
								new LineState(LineStatus.Ringback, "yaringing", 100, GetIconFromResource("icon_tray_ringing.ico")),
								new LineState(LineStatus.TransConfRingback, "yaringing", 100, GetIconFromResource("icon_tray_ringing.ico")),

								new LineState(LineStatus.ConversationHold, "yaonhold", 80, GetIconFromResource("icon_tray_onhold.ico")),
								new LineState(LineStatus.HoldLine, "yaheldby", 80, GetIconFromResource("icon_tray_onhold.ico")),
								new LineState(LineStatus.Failed, "yafailed", 80, GetIconFromResource("icon_tray_onhold.ico")),
								new LineState(LineStatus.TransConfFailed, "yafailed", 80, GetIconFromResource("icon_tray_onhold.ico")),

								// lower priority states
								new LineState(LineStatus.Conferenced, "yaconferenced", 60, GetIconFromResource("icon_tray_talking.ico")),
								new LineState(LineStatus.Connected, "yatalking", 60, GetIconFromResource("icon_tray_talking.ico")),
								new LineState(LineStatus.TransConfIdle, "yaconnected", 60, GetIconFromResource("icon_tray_talking.ico")),

								new LineState(LineStatus.Dialtone, "yadialtone", 40, GetIconFromResource("icon_tray_offhook.ico")),
								new LineState(LineStatus.TransConfDialtone, "yadialtone", 40, GetIconFromResource("icon_tray_offhook.ico")),

			                 	new LineState(LineStatus.Busy, "yainuse", 30, GetIconFromResource("icon_inuse.ico")),
			                 	new LineState(LineStatus.Unknown, "yainuse", 30, GetIconFromResource("icon_inuse.ico")),
			                 	new LineState(LineStatus.Disconnected, "yaidle", 20, GetIconFromResource("icon_tray_idle.ico")),
			                 	new LineState(LineStatus.Idle, "yaidle", 20, GetIconFromResource("icon_tray_idle.ico")),
			                 	new LineState(LineStatus.Failed, "yafailed", 20, GetIconFromResource("icon_tray_idle.ico"))
							};

			// Only DisplayName is read from these rows, for the line menu labels when DND or
			// auto-answer applies.
			featureStates = new [] {
			                       	new FeatureState(FeatureStatus.AutoAnswer, "yaautoanswer", GetIconFromResource("icon_tray_idle.ico")),
			                       	new FeatureState(FeatureStatus.Dnd, "yadnd", GetIconFromResource("icon_tray_idle.ico")),
									new FeatureState(FeatureStatus.Forwarding, "yaforward", GetIconFromResource("icon_tray_idle.ico")),
									new FeatureState(FeatureStatus.MessageWaiting, "yamessagewaiting", GetIconFromResource("icon_tray_msgwaiting.ico"))
			                       };

			// Populate the status detail strings
			this.statusStrings[LineStatusDetail.INVALID_ADDRESS] = "yainvalidnumber";
			this.statusStrings[LineStatusDetail.NETWORK_CONGESTION] = "yablocked";
			this.statusStrings[LineStatusDetail.BUSY] = "yabusy";
			this.statusStrings[LineStatusDetail.RING_TIMEOUT] = "yacancelled";
			this.statusStrings[LineStatusDetail.NO_ANSWER] = "yanoanswer";
			this.statusStrings[LineStatusDetail.BAD_TRUNK] = "yanodialtone";
            this.statusStrings[LineStatusDetail.RETRANSFER_ABORTED] = "";
		}

		/// <summary>
		/// Returns the resource key for a failure detail; for example, BUSY gives "yabusy", and a
		/// detail not in statusStrings, such as None, gives "yaidle".
		/// </summary>
		private string StatusDetailToString(LineStatusDetail statusDetail)
		{
			if (this.statusStrings.ContainsKey(statusDetail))
				return (string)this.statusStrings[statusDetail];
			return "yaidle";
		}

		/// <summary>
		/// Rebuilds the per-line submenus from the device's current lines, then refreshes the DND
		/// check mark, the voicemail text and the forwarding menu. It can run again: line items
		/// from a previous build are removed first, which is how OnPhoneLinesChanged reuses it.
		/// </summary>
		private void InitializeMenuItems()
		{
			// Remove the previous menuItems if any
			if (lineMenuItems != null)
			{
				for (int i = 0; i < this.lineMenuItems.Length; i++)
				{
					this.contextMenu.MenuItems.Remove(lineMenuItems[i]);
				}
			}

			// Get the reference to each mitaiLine
			IMitaiLine[] lines = ((Phone<MitaiLine>)device).GetLines();
			this.lineMenuItems = new LineMenuItem[lines.Length];
			// Divider2 may have been removed by an earlier build with zero lines, so it is put
			// back right after divider1 before line items are inserted above it.
			if (lines.Length > 0 && !this.contextMenu.MenuItems.Contains(this.menuItemDivider2))
				this.contextMenu.MenuItems.Add(this.menuItemDivider1.Index + 1, this.menuItemDivider2);

			bool dnd = device.DND;
			bool autoAnswer = device.AutoAnswer;
			
			for (int i = lines.Length - 1; i >= 0; i--)
			{
				// Get the initial status of the line
				LineState newLineState;
				if (lines[i].Call == null)
				{
					newLineState = this.GetLineState(LineStatus.Idle);
				}
				else
				{
					newLineState = GetLineState(lines[i].Call.CallData.Status);
				}

				// The flag is reset because the row is shared. Unlike the event handlers, this
				// build applies DND or auto-answer to every line whatever its state, and DND takes
				// precedence over auto-answer.
				newLineState.UseFeatureStatus = false;
				if (dnd)
				{
					newLineState.UseFeatureStatus = true;
					dominantFeatureState = GetFeatureState(FeatureStatus.Dnd);
				}
				else if (autoAnswer)
				{
					newLineState.UseFeatureStatus = true;
					dominantFeatureState = GetFeatureState(FeatureStatus.AutoAnswer);
				}

				string tipText = null;

				if (newLineState.UseFeatureStatus)
				{
					// The label joins the "line" text, the one-based line number and the localized
					// state with spaces; for example, index 1 with DND on yields the "line" text,
					// then "2", then the "yadnd" text.
					tipText = LocalizationHelper.LoadString("line", resourceManager) + " " + (i + 1) + " " + LocalizationHelper.LoadString(dominantFeatureState.DisplayName, resourceManager);
				}
				else
				{
					// For a failed call, the label shows the failure reason from
					// StatusDetailToString instead of the state name.
					if (lines[i].Call != null && (lines[i].Call.CallData.Status == LineStatus.Failed || lines[i].Call.CallData.Status == LineStatus.Failed))
					{
						tipText = LocalizationHelper.LoadString("line", resourceManager) + " " + (i + 1) + " " + LocalizationHelper.LoadString(this.StatusDetailToString(lines[i].Call.CallData.StatusDetail), resourceManager);
					}
					else
						tipText = LocalizationHelper.LoadString("line", resourceManager) + " " + (i + 1) + " " + LocalizationHelper.LoadString(newLineState.DisplayName, resourceManager);
				}
			
			
				//The LineMenuItem ocupies the first place at index
                LineMenuItem lineMenuItem = new LineMenuItem(tipText);
				// The parent item is enabled only while the line has a call whose status and
				// detail are not an idle combination. A Connected call with a detail set enables
				// it; a Connected call with detail None does not.
				lineMenuItem.Enabled = (lines[i].Call != null && !IsIdleStatus(lines[i].Call.CallData.Status, lines[i].Call.CallData.StatusDetail));
				lineMenuItem.Line = lines[i];
				lineMenuItem.LineIndex = i;

				// Set its submenuitems
				LineMenuItem menuItemShowCom = new LineMenuItem(LocalizationHelper.LoadString("showcommunicationwindow", resourceManager));
				menuItemShowCom.Line = lines[i];
				menuItemShowCom.LineIndex = i;
				// Submenu positions matter, because OnLineStatusChange addresses hang-up as
				// MenuItems[1] and call-me-back as MenuItems[2].
				menuItemShowCom.Index = 0;
				menuItemShowCom.Click += new System.EventHandler(this.OnMenuItemShowCommClick);
				lineMenuItem.MenuItems.Add(menuItemShowCom);

				LineMenuItem menuItemHangUp = new LineMenuItem(LocalizationHelper.LoadString("hangup", resourceManager));
				menuItemHangUp.Line = lines[i];
				menuItemHangUp.LineIndex = i;
				menuItemHangUp.Index = 1;
				menuItemHangUp.Click += new System.EventHandler(this.OnMenuItemHangUpClick);
				lineMenuItem.MenuItems.Add(menuItemHangUp);

				LineMenuItem menuItemCallMeBack = new LineMenuItem(LocalizationHelper.LoadString("callmeback", resourceManager));
				menuItemCallMeBack.Line = lines[i];
				menuItemCallMeBack.LineIndex = i;
				menuItemCallMeBack.Index = 2;
				// Call-me-back stays hidden until OnLineStatusChange sees a status for which a
				// callback can be set.
				menuItemCallMeBack.Visible = false;
				menuItemCallMeBack.Click += new System.EventHandler(this.OnMenuItemCallMeBackClick);
				lineMenuItem.MenuItems.Add(menuItemCallMeBack);

				lineMenuItem.Visible = true;
				this.contextMenu.MenuItems.Add(this.menuItemDivider2.Index, lineMenuItem);
				this.lineMenuItems[i] = lineMenuItem;
			}

			// With no lines, divider2 is dropped, leaving divider1 directly before the voicemail
			// item.
			if (lines.Length == 0)
			{
				this.contextMenu.MenuItems.Remove(menuItemDivider2);
			}

			//
			// MenuItemDND
			//
			this.menuItemDND.Enabled = App.FeatureTable[(int)YAFeature.DoNotDisturb].Enabled;
			// The check mark mirrors device.DND here and in OnDND; OnMenuItemDNDClick reads it to
			// decide which way to toggle.
			this.menuItemDND.Checked = dnd;

			//
			// MenuItemVoicemail
			//
			this.menuItemVoicemail.Enabled = !offlineService.GetOffline();
			// The text switches to the new-messages wording while the voicemail device reports a
			// waiting message; OnMsgWaiting keeps it current afterwards.
			this.menuItemVoicemail.Text = deviceForVoiceMail.HasMessageWaiting ? LocalizationHelper.LoadString("voicemailnewmessages", resourceManager) : LocalizationHelper.LoadString("voicemail", resourceManager);

			// Generate Call Forward Profiles menu
			this.PopulateCallForwardingProfileMenu();
		}

		/// <summary>
		/// Resizes lineStatus and lineStatusDetail to the current line count and seeds them. A line
		/// without a call counts as Busy when its state is Comp and as Idle otherwise, with detail
		/// None. A line with a call copies the call's status and detail.
		/// </summary>
		private void InitializeLinesStatuses()
		{			
			IMitaiLine[] lines = ((Phone<MitaiLine>)device).GetLines();
			this.lineStatus = new LineStatus[lines.Length];
			this.lineStatusDetail = new LineStatusDetail[lines.Length];
			for (int i = 0; i < this.lineStatus.Length; i++)
			{				
				if (lines[i].Call == null)
				{
					if (lines[i].State == MitaiLineState.Comp)
					{
						this.lineStatus[i] = LineStatus.Busy;
					}
					else
					{
						this.lineStatus[i] = LineStatus.Idle;
					}
					this.lineStatusDetail[i] = LineStatusDetail.None;
				}
				else
				{
					this.lineStatus[i] = lines[i].Call.CallData.Status;
					this.lineStatusDetail[i] = lines[i].Call.CallData.StatusDetail;
				}
			}
		}

		/// <summary>
		/// Routes each current line's ExtensionInUse event into OnLineStatusChange;
		/// OnPhoneLinesChanged detaches the old lines before calling this again.
		/// </summary>
		private void SubscribeToLineEvents()
		{
			foreach (IMitaiLine line in ((Phone<MitaiLine>)device).GetLines())
			{
				line.ExtensionInUse += this.OnLineStatusChange;
			}
		}		
		
		/// <summary>
		/// Hooks message waiting on the voicemail device, DND, auto-answer, forwarding and line-set
		/// changes on the main device, each line's events, and the forwarding-profile and offline
		/// services.
		/// </summary>
		private void SubscribeToEvents()
		{
			deviceForVoiceMail.MessageWaitingChanged += new EventHandler(OnMsgWaiting);
			device.DndChanged += new EventHandler(OnDND);
			device.AutoAnswerChanged += new EventHandler(OnAutoAnswer);
			device.ForwardingChanged += new EventHandler(OnForward);
			((Phone<MitaiLine>)device).LinesChanged += new EventHandler<LinesChangedEventArgs<MitaiLine>>(OnPhoneLinesChanged);
			SubscribeToLineEvents();

			this.callForwardingProfileService.Changed += new CallForwardProfilesService.CallForwardProfilesChangedEventHandler(this.OnCallForwardingProfileChanged);
			this.offlineService.Change += new OfflineService.OfflineChanged(OnOfflineServiceChanged);			
		}

		/// <summary>
		/// The icon is made visible before it has an image; the constructor's final UpdateIcon
		/// assigns the first one.
		/// </summary>
		private void InitializeNotifyIcon()
		{
			this.notifyIcon = new NotifyIcon();
			this.notifyIcon.ContextMenu = this.contextMenu;
			this.notifyIcon.DoubleClick += new EventHandler(this.OnDoubleClick);
			this.notifyIcon.Visible = true;
		}

		#endregion

		#region Helper Methods
		/// <summary>
		/// Get the icon from the application assembly
		/// </summary>
		/// <param name="iconFilename">Filename of icon resource</param>
		/// <returns>Icon found from embedded resources or null</returns>
		private static Icon GetIconFromResource(string iconFilename)
		{
			// Icons are embedded resources named "SyriFen.YA3.Resources." followed by the file
			// name. A name that does not resolve gives a null stream, and the Icon constructor
			// then throws.
			System.Reflection.Assembly ownInstance = System.Reflection.Assembly.GetAssembly(typeof (TrayIcon));
			Stream iconStrm = ownInstance.GetManifestResourceStream("SyriFen.YA3.Resources." + iconFilename);
			return new Icon(iconStrm);
		}

		/// <summary>
		/// Check if an status should be taken into account or not to monitor the status of the tray icon
		/// </summary>
		/// <param name="status">Status to check</param>
		/// <returns>True if the status is one of the refused status, false otherwise</returns>
		private static bool IsIdleStatus(LineStatus status, LineStatusDetail statusDetail)
		{
			// These combinations count as idle. They are idle with no detail, or connected with no
			// detail. In these cases the icon may show message
			// waiting, forwarding or DND instead of the line state.
			return ((status == LineStatus.Idle && statusDetail == LineStatusDetail.None) ||
				(status == LineStatus.Connected && statusDetail == LineStatusDetail.None));
		}

		/// <summary>
		/// Offline short-circuits everything and shows the offline icon. Otherwise the loop picks
		/// the line whose state row has the highest priority, and the chosen row, status and detail
		/// decide the icon and tooltip. Every icon set here is a 16 by 16 copy built from a
		/// resource or a row's icon.
		/// </summary>
		private void UpdateIcon()
		{
		    bool isOffline = this.offlineService.GetOffline();
		    if (isOffline)
            {
                this.notifyIcon.Icon = new Icon(GetIconFromResource("icon_tray_offline.ico"), 16, 16);
                this.notifyIcon.Text = LocalizationHelper.LoadString("workingoffline", this.resourceManager);
                return;
            }

			// wP starts at 0, below every table priority, so the first line always becomes the
			// candidate; with no lines wPLineState stays null, and the icon and text are left
			// unchanged.
			int wP = 0;
			LineState wPLineState = null;
			LineStatus wPStatus = LineStatus.Idle;
			LineStatusDetail wPStatusDetail = LineStatusDetail.None;

			//Gets the highest priority status from all the lines
			for (int i = 0; i < this.lineStatus.Length; i++)
			{	 
				LineStatus status = this.lineStatus[i];
				// Each stored status needs a row in lineStates, because Priority is read from the
				// result directly.
				LineState newLineState = this.GetLineState(status);

				if (newLineState.Priority > wP)
				{
					wPLineState = newLineState;
					wPStatus = this.lineStatus[i];
					wPStatusDetail = this.lineStatusDetail[i];
					wP = newLineState.Priority;
				}
                else if (newLineState.Priority == wP)
                {
                    // On a tie, a later Failed line with a detail replaces the candidate, so its
                    // failure reason can be shown.
                    if(status == LineStatus.Failed || status == LineStatus.Failed)
                    {
                        if (this.lineStatusDetail[i] != LineStatusDetail.None)
                        {
                            wPLineState = newLineState;
                            wPStatus = this.lineStatus[i];
                            wPStatusDetail = this.lineStatusDetail[i];
                        }
                        wP = newLineState.Priority;
                    }
                }
			}

			if (null != wPLineState)
			{
				// When the winner is an idle combination, overlays take precedence in this order:
				// message waiting, unconditional forwarding on the active profile while the
				// CallForwarding feature is on, DND, and finally the plain line icon.
				if (IsIdleStatus(wPStatus, wPStatusDetail))
				{
					if (deviceForVoiceMail.HasMessageWaiting)
					{
						this.notifyIcon.Icon = new Icon(GetIconFromResource("icon_tray_msgwaiting.ico"), 16, 16);
						this.notifyIcon.Text = LocalizationHelper.LoadString("newmessages", this.resourceManager);
						return;
					}
					else if (App.FeatureTable[(int)YAFeature.CallForwarding].Enabled &&
						this.callForwardingProfileService != null &&
						this.callForwardingProfileService.ActiveProfile != null &&
						this.callForwardingProfileService.ActiveProfile.LineForwardInfo.State == LineForwardState.Unconditional)
					{
						this.notifyIcon.Icon = new Icon(GetIconFromResource("icon_tray_forwardalways.ico"), 16, 16);
						this.notifyIcon.Text = LocalizationHelper.LoadString("alwaysforwarding", this.resourceManager);
						return;
					}
					else if (device.DND)
					{
						this.notifyIcon.Icon = new Icon(GetIconFromResource("icon_tray_dnd.ico"), 16, 16);
						this.notifyIcon.Text = LocalizationHelper.LoadString("yadnd", this.resourceManager);
						return;
					}
					else
					{
						this.notifyIcon.Icon = new Icon(wPLineState.Icon, 16, 16);
						this.notifyIcon.Text = LocalizationHelper.LoadString(wPLineState.DisplayName, this.resourceManager);
						return;
					}
				}
				else
				{
                    // A failure with a detail shows the Dialtone row's icon with the failure
                    // reason as text; without a detail, the row's own icon and label are used.
                    if (wPStatus == LineStatus.Failed || wPStatus == LineStatus.Failed)
                    {
                        if (wPStatusDetail != LineStatusDetail.None)
                        {
                            this.notifyIcon.Icon = new Icon(GetLineState(LineStatus.Dialtone).Icon, 16, 16);
                            this.notifyIcon.Text = LocalizationHelper.LoadString(this.StatusDetailToString(wPStatusDetail), this.resourceManager);
                            return;
                        }
                    }
					this.notifyIcon.Icon = new Icon(wPLineState.Icon, 16, 16);
					this.notifyIcon.Text = LocalizationHelper.LoadString(wPLineState.DisplayName, this.resourceManager);
				}
			}
		}

		/// <summary>
		/// Linear search that returns the first row whose Status matches, or null when none does;
		/// table order decides which row a duplicated status gets.
		/// </summary>
		private LineState GetLineState(LineStatus status)
		{
			foreach (LineState lineState in this.lineStates)
			{
				if (lineState.Status == status)
					return lineState;
			}
			return null;
		}
		
		/// <summary>
		/// Same first-match search over featureStates, returning null for a feature with no row.
		/// </summary>
		private FeatureState GetFeatureState(FeatureStatus status)
		{
			foreach (FeatureState featureState in this.featureStates)
			{
				if (featureState.FeatureStatus == status)
					return featureState;
			}
			return null;
		}

		/// <summary>
		/// Replaces the forwarding submenu. The old item is removed, a new one is inserted two
		/// places from the end, just before the last divider and exit, and one child per profile is
		/// added. Children are added only when there is at least one profile and the CallForwarding
		/// feature is on.
		/// </summary>
		private void PopulateCallForwardingProfileMenu()
		{
			// Clear the menu
			if (this.menuItemCallForwarding != null)
			{
				this.contextMenu.MenuItems.Remove(this.menuItemCallForwarding);
			}

			this.menuItemCallForwarding = new MenuItem();
			this.menuItemCallForwarding.Text = LocalizationHelper.LoadString("callforwarding", this.resourceManager);
			this.menuItemCallForwarding.Visible = true;
			this.contextMenu.MenuItems.Add(this.contextMenu.MenuItems.Count - 2, this.menuItemCallForwarding);

			// Get profile names
			ForwardProfileList profiles = this.callForwardingProfileService.Profiles;
			this.menuItemCallForwarding.Enabled = profiles.Count > 0 && App.FeatureTable[(int)YAFeature.CallForwarding].Enabled;
			if (this.menuItemCallForwarding.Enabled)
			{
				this.itemsToProfileNames = new Dictionary<MenuItem, string>();
				foreach (ForwardProfile profile in profiles)
				{
					// Names over 40 characters are cut: a 45-character name keeps its first 40
					// characters, loses trailing spaces and gains "...". itemsToProfileNames keeps
					// the full name so the click selects the right profile.
					MenuItem menuItem = new MenuItem(profile.Name.Length > 40 ? profile.Name.Substring(0, 40).TrimEnd() + "..." : profile.Name);
					menuItem.Click += new EventHandler(this.OnCallForwardingProfileClick);
					this.menuItemCallForwarding.MenuItems.Add(menuItem);

					this.itemsToProfileNames.Add(menuItem, profile.Name);
					// The active profile's entry is checked by comparing full names.
					if (this.callForwardingProfileService.ActiveProfile != null && profile.Name == this.callForwardingProfileService.ActiveProfile.Name)
						menuItem.Checked = true;
				}
			}
		}

		/// <summary>
		/// Disables DND and forwarding while the cached offline flag is set. Otherwise each item
		/// follows its feature flag alone, which overwrites the Enabled value that
		/// PopulateCallForwardingProfileMenu derived from the profile count.
		/// </summary>
		private void SetMenuItemsForOfflineState()
		{
			if (this.offline)
			{
				this.menuItemDND.Enabled = false;
				this.menuItemCallForwarding.Enabled = false;
			}
			else
			{
				this.menuItemDND.Enabled = App.FeatureTable[(int)YAFeature.DoNotDisturb].Enabled;
				this.menuItemCallForwarding.Enabled = App.FeatureTable[(int)YAFeature.CallForwarding].Enabled;
			}
		}

		#endregion
		
		#region Event Handlers
		private void OnMenuItemShowCommClick(object sender, System.EventArgs e)
		{
			if (this.disposed) return;

			LineMenuItem item = (LineMenuItem)sender;
			// Opens the communication window for the line's call only when the call is not in an
			// idle combination and the line is not in the Comp state.
			if (item != null && item.Line != null && !IsIdleStatus(item.Line.Call.CallData.Status, item.Line.Call.CallData.StatusDetail) && item.Line.State != MitaiLineState.Comp)
			{
				this.actionListService.ExecuteAction("ShowCommunicationWindow", this, new object[] { item.Line.Call });
			}
		}

		private void OnMenuItemHangUpClick(object sender, System.EventArgs e)
		{
			if (this.disposed) return;

			LineMenuItem item = (LineMenuItem)sender;
			if (item != null && item.Line != null)
			{
                // Takes the line's current call off hold if needed and ends it.
                item.Line.Call.UnholdAndHangup();
			}
		}

		private void OnMenuItemCallMeBackClick(object sender, System.EventArgs e)
		{
			if (!disposed)
			{
				LineMenuItem item = (LineMenuItem) sender;
				// Call-me-back is requested only when the current call reports that it can be set.
				if ((item != null) && (item.Line != null) && (item.Line.Call.CanSetCallMeBack))
				{
					item.Line.Call.SetCallMeBack();
				}
			}
		}

		private void OnMenuItemVoicemailClick(object sender, System.EventArgs e)
		{
			if (this.disposed) return;

            // Both services are looked up on each click, and the configured VoicemailNumber is
            // dialled through DialService.
            AppSettingsService appsettingsvc = (AppSettingsService)App.ServiceRegistry.Lookup(typeof(AppSettingsService).FullName);
			DialService dialService = (DialService) App.ServiceRegistry.Lookup(typeof(DialService).FullName);
            if (appsettingsvc != null)
            {
                dialService.Dial(appsettingsvc.VoicemailNumber);
            }
		}

		private void OnMenuItemDNDClick(object sender, System.EventArgs e)
		{
			if (this.disposed) return;

			MenuItem dndMenu = (MenuItem)sender;
			
			// Sets the device's DND to the opposite of the check mark; the mark itself changes
			// later in OnDND, when the device raises DndChanged.
			if (dndMenu.Checked)
			{
                this.device.DND = false;
			}
			else
			{
                this.device.DND = true;
			}
		}
		
		private void OnMenuItemLoginClick(object sender, System.EventArgs e)
		{
			if (this.disposed) return;

			this.actionListService.ExecuteAction("LogIn", this);
		}

		private void OnMenuItemExitClick(object sender, System.EventArgs e)
		{
			if (this.disposed) return;

			this.actionListService.ExecuteAction("Exit", this);
		}

		/// <summary>
		/// Serializes the handlers that may arrive on worker threads, so only one at a time changes
		/// menu items, the status arrays, dominantFeatureState and the tray icon.
		/// </summary>
		private readonly object guiLock = new object();

		private void OnCallForwardingProfileClick(object sender, System.EventArgs e)
		{
			if (this.disposed) return;

			MenuItem menuItem = (MenuItem)sender;
			// Sends the full profile name stored for the clicked item; the menu is rebuilt in
			// OnCallForwardingProfileChanged when the service raises Changed.
			this.callForwardingProfileService.SetActiveProfileByName(this.itemsToProfileNames[menuItem]);
		}

		private void OnCallForwardingProfileChanged(object sender, CallForwardProfilesChangedEventArgs e)
		{
			// Event handlers are called from worker thread...
			lock (this.guiLock)
			{
				try
				{
					if (this.disposed) return;

					// Rebuilds the submenu and then reapplies the offline and feature gating to
					// DND and forwarding; any exception is logged and rethrown.
					this.PopulateCallForwardingProfileMenu();

					this.SetMenuItemsForOfflineState();
				}
				catch (Exception ex)
				{
					Application.Log.LogError("TrayIcon", "OnCallForwardingProfileChanged", ex);
					throw;
				}
			}
		}

		private void OnMsgWaiting(object sender, EventArgs e)
		{
			// Event handlers are called from worker thread...
			lock (this.guiLock)
			{
				try
				{
					if (this.disposed) return;

					// Refreshes the voicemail text, then the icon, since message waiting is the
					// first overlay UpdateIcon checks on an idle winner.
					this.menuItemVoicemail.Text = this.deviceForVoiceMail.HasMessageWaiting ? LocalizationHelper.LoadString("voicemailnewmessages", this.resourceManager) : LocalizationHelper.LoadString("voicemail", this.resourceManager);

					this.UpdateIcon();
				}
				catch (Exception ex)
				{
					Application.Log.LogError("TrayIcon", "MessageWaitingChanged", ex);
					throw;
				}
			}
		}

		private void OnDND(object sender, EventArgs e)
		{
			// Event handlers are called from worker thread...
			lock (this.guiLock)
			{
				try
				{
					if (this.disposed) return;

					// Updates the check mark, then relabels every line, because a DND change can
					// swap a line's label between its state and the DND text.
					this.menuItemDND.Checked = device.DND;

					foreach (IMitaiLine line in device.GetMitaiLines())
					{
						int lineNumber = line.LineNumber;
						// lineMenuItems is indexed by LineNumber, so LineNumber must equal the
						// zero-based position used when InitializeMenuItems built the menu.
						LineMenuItem lineMenuItem = this.lineMenuItems[lineNumber];
						ICall call = line.Call;

						LineStatus status = LineStatus.Idle;
						// The status is recomputed from the line itself: Comp gives Busy, a call
						// with data gives its status, and anything else gives Idle.
						if (line.State == MitaiLineState.Comp)
							status = LineStatus.Busy;
						else if (call != null && call.CallData != null)
							status = call.CallData.Status;
						LineState newLineState = GetLineState(status);

						newLineState.UseFeatureStatus = false;
						// The override uses the stored lineStatus rather than the status just
						// computed. Priority at or below LineStatePriorityThreshold means an idle
						// or disconnected line, so a Ringing line (100) keeps its own label even
						// with DND on.
						if (device.DND && GetLineState(lineStatus[lineNumber]).Priority <= LineStatePriorityThreshold)
						{
							newLineState.UseFeatureStatus = true;
							dominantFeatureState = GetFeatureState(FeatureStatus.Dnd);
						}
						else if (device.AutoAnswer && GetLineState(lineStatus[lineNumber]).Priority <= LineStatePriorityThreshold)
						{
							newLineState.UseFeatureStatus = true;
							dominantFeatureState = GetFeatureState(FeatureStatus.AutoAnswer);
						}

						if (newLineState.UseFeatureStatus)
						{
							lineMenuItem.Text = LocalizationHelper.LoadString("line", this.resourceManager) + " " + (lineMenuItem.LineIndex + 1) + " " + LocalizationHelper.LoadString(dominantFeatureState.DisplayName, this.resourceManager);
						}
						else if (newLineState.Status == LineStatus.Failed || newLineState.Status == LineStatus.Failed)
						{
							lineMenuItem.Text = LocalizationHelper.LoadString("line", this.resourceManager) + " " + (lineMenuItem.LineIndex + 1) + " " + LocalizationHelper.LoadString(this.StatusDetailToString(lineStatusDetail[lineNumber]), this.resourceManager);
						}
						else
						{
							lineMenuItem.Text = LocalizationHelper.LoadString("line", this.resourceManager) + " " + (lineMenuItem.LineIndex + 1) + " " + LocalizationHelper.LoadString(newLineState.DisplayName, this.resourceManager);
						}
					}
					this.UpdateIcon();
				}
				catch (Exception ex)
				{
					Application.Log.LogError("TrayIcon", "OnDnd", ex);
					throw;
				}
			}
		}

		private void OnForward(object sender, EventArgs e)
		{
			// Event handlers are called from worker thread...
			lock (this.guiLock)
			{
				if (this.disposed) return;

				// Forwarding affects only the icon, through the unconditional-forwarding overlay,
				// so no menu text changes here.
				this.UpdateIcon();
			}
		}

		private void OnAutoAnswer(object sender, EventArgs e)
		{
			// Event handlers are called from worker thread...
			lock (this.guiLock)
			{
				try
				{						
					if (this.disposed) return;

					// Same relabel pass as OnDND, because an auto-answer change can swap idle
					// lines between their state label and the auto-answer label.
					foreach (IMitaiLine line in device.GetMitaiLines())
					{
						int lineNumber = line.LineNumber;
						LineMenuItem lineMenuItem = this.lineMenuItems[lineNumber];
						ICall call = line.Call;

						LineStatus status = LineStatus.Idle;
						if (line.State == MitaiLineState.Comp)
							status = LineStatus.Busy;
						else if (call != null && call.CallData != null)
							status = call.CallData.Status;
						LineState newLineState = GetLineState(status);

						newLineState.UseFeatureStatus = false;
						if (device.DND && GetLineState(lineStatus[lineNumber]).Priority <= LineStatePriorityThreshold)
						{
							newLineState.UseFeatureStatus = true;
							dominantFeatureState = GetFeatureState(FeatureStatus.Dnd);
						}
						else if (device.AutoAnswer && GetLineState(lineStatus[lineNumber]).Priority <= LineStatePriorityThreshold)
						{
							newLineState.UseFeatureStatus = true;
							dominantFeatureState = GetFeatureState(FeatureStatus.AutoAnswer);
						}

						if (newLineState.UseFeatureStatus)
						{
							lineMenuItem.Text = LocalizationHelper.LoadString("line", this.resourceManager) + " " + (lineMenuItem.LineIndex + 1) + " " + LocalizationHelper.LoadString(dominantFeatureState.DisplayName, this.resourceManager);
						}
						else if (newLineState.Status == LineStatus.Failed || newLineState.Status == LineStatus.Failed)
						{
							lineMenuItem.Text = LocalizationHelper.LoadString("line", this.resourceManager) + " " + (lineMenuItem.LineIndex + 1) + " " + LocalizationHelper.LoadString(this.StatusDetailToString(lineStatusDetail[lineNumber]), this.resourceManager);
						}
						else
						{
							lineMenuItem.Text = LocalizationHelper.LoadString("line", this.resourceManager) + " " + (lineMenuItem.LineIndex + 1) + " " + LocalizationHelper.LoadString(newLineState.DisplayName, this.resourceManager);
						}
					}
					this.UpdateIcon();															
				}
				catch (Exception ex)
				{
					Application.Log.LogError("TrayIcon", "AutoAnswerChanged", ex);
					throw;
				}
			}
		}

		/// <summary>
		/// Rows at or below this value are Idle and Disconnected, both with priority 20; only lines
		/// in those states get DND or auto-answer labels from the event handlers.
		/// </summary>
		private const int LineStatePriorityThreshold = 20;

		/// <summary>
		/// Scratch value set just before a label that needs it is built; it is shared across lines
		/// and handlers and means something only right after assignment, under guiLock.
		/// </summary>
		private FeatureState dominantFeatureState;
		
		private void OnMenuItemShowMainWindowClick(object sender, System.EventArgs e)
		{
			if (this.disposed) return;

			this.actionListService.ExecuteAction("ShowMainWindow", this);
		}

		#region Line Events Handlers

		/// <summary>
		/// Receives both call StatusChanged and line ExtensionInUse events. Stores the new status
		/// and detail at e.Line, relabels that line's item, adjusts its enabled state and submenu,
		/// and refreshes the icon.
		/// </summary>
		private void OnLineStatusChange(object sender, StatusChangeEventArgs e)
		{
			// Event handlers are called from worker thread...
			lock (this.guiLock)
			{
				try
				{
					if (this.disposed) return;

					// e.Line indexes both status arrays and lineMenuItems, so it must lie within
					// the current line count.
					lineStatus[e.Line] = e.Status;
					lineStatusDetail[e.Line] = e.StatusDetail;

					LineMenuItem lineMenuItem = this.lineMenuItems[e.Line];
					LineState newLineState = GetLineState(e.Status);

					// if DND or AutoAnswer are set, and line is idle, display the corresponding state
					newLineState.UseFeatureStatus = false;
					if (device.DND && GetLineState(lineStatus[e.Line]).Priority <= LineStatePriorityThreshold)
					{
						newLineState.UseFeatureStatus = true;
						dominantFeatureState = GetFeatureState(FeatureStatus.Dnd);
					}
					else if (device.AutoAnswer && GetLineState(lineStatus[e.Line]).Priority <= LineStatePriorityThreshold)
					{
						newLineState.UseFeatureStatus = true;
						dominantFeatureState = GetFeatureState(FeatureStatus.AutoAnswer);
					}
          
					string tipText;
					if (newLineState.UseFeatureStatus)
					{
						tipText = LocalizationHelper.LoadString("line", this.resourceManager) + " " + (lineMenuItem.LineIndex + 1) + " " + LocalizationHelper.LoadString(dominantFeatureState.DisplayName, this.resourceManager);
					}
					else if (newLineState.Status == LineStatus.Failed || newLineState.Status == LineStatus.Failed)
					{
						tipText = LocalizationHelper.LoadString("line", this.resourceManager) + " " + (lineMenuItem.LineIndex + 1) + " " + LocalizationHelper.LoadString(this.StatusDetailToString(e.StatusDetail), this.resourceManager);
					}
					else
					{
						tipText = LocalizationHelper.LoadString("line", this.resourceManager) + " " + (lineMenuItem.LineIndex + 1) + " " + LocalizationHelper.LoadString(newLineState.DisplayName, this.resourceManager);
					}

					lineMenuItem.Text = tipText;

					// Update Contextual menu
					if (newLineState.Status != LineStatus.Busy)
					{
						ICall call = (ICall)sender;

						if (!IsIdleStatus(newLineState.Status, e.StatusDetail) && newLineState.Status != LineStatus.OutOfService)
						{
							lineMenuItem.Enabled = true;
							// Hang-up is enabled when the call can be hung up or unheld, matching
							// what UnholdAndHangup does.
							lineMenuItem.MenuItems[1].Enabled = (call.CanHangup || call.CanUnhold); // ShowCommunicationWindow (hangup), hangup, callmeback
							lineMenuItem.MenuItems[2].Visible = false;
							// && binds tighter than ||, so call-me-back shows for Ringing, or for
							// Failed with the BUSY detail, and in either case only when the call
							// allows it.
							if ((e.Status == LineStatus.Ringing || e.Status == LineStatus.Failed && e.StatusDetail == LineStatusDetail.BUSY) && call.CanSetCallMeBack)
							{
								lineMenuItem.MenuItems[2].Visible = true;
							}
						}
						else
						{
							lineMenuItem.Enabled = false;
						}

						// Once the call reports Idle, this handler detaches from it; a later call
						// is attached through OnNewCall.
						if (call.CallData.Status == LineStatus.Idle)
						{
							call.StatusChanged -= OnLineStatusChange;
						}
					}
					else
					{
						lineMenuItem.Enabled = false;
					}

					this.UpdateIcon();
				}
				catch (Exception ex)
				{
					Application.Log.LogError("TrayIcon", "OnLineStatusChange", ex);
					throw;
				}
			}
		}


		#endregion

		/// <summary>
		/// Double-clicking the tray icon runs the same action as the show-main-window menu item.
		/// </summary>
		private void OnDoubleClick(object sender, System.EventArgs e)
		{
			if (this.disposed) return;

			this.actionListService.ExecuteAction("ShowMainWindow", this);
		}

		/// <summary>
		/// Menu item that carries its line and zero-based index; click handlers read Line from the
		/// sender, and LineIndex + 1 is the number shown in labels.
		/// </summary>
		private class LineMenuItem : System.Windows.Forms.MenuItem
		{
			private IMitaiLine line;
			private int lineIndex;

			public LineMenuItem(String text) : base(text)
			{
			}

			public IMitaiLine Line
			{
				get { return this.line; }
				set { this.line = value; }
			}

			public int LineIndex
			{

				get { return lineIndex; }
				set { lineIndex = value; }
			}
		}

		/// <summary>
		/// Zero-based by line position and rebuilt by InitializeMenuItems; the handlers index it by
		/// e.Line or LineNumber.
		/// </summary>
		private LineMenuItem[] lineMenuItems;

		/// <summary>
		/// Maps each forwarding submenu item to its full profile name; a new map is built each time
		/// the submenu is rebuilt with profiles.
		/// </summary>
		private Dictionary<MenuItem, string> itemsToProfileNames;

		private void OnOfflineServiceChanged()
		{
			// Event handlers are called from worker thread...
			lock (this.guiLock)
			{
				if (this.disposed) return;

				// Login is enabled only when the offline service's AppState is 3; the other items
				// follow the live offline state instead of the cached offline field.
				this.menuItemLogin.Enabled = (this.offlineService.AppState == 3);
				
				this.menuItemVoicemail.Enabled = !this.offlineService.GetOffline();

				if (this.offlineService.GetOffline())
				{					
					this.menuItemDND.Enabled = false;
					this.menuItemCallForwarding.Enabled = false;
				}
				else
				{
					this.menuItemDND.Enabled = App.FeatureTable[(int)YAFeature.DoNotDisturb].Enabled;
					this.menuItemCallForwarding.Enabled = App.FeatureTable[(int)YAFeature.CallForwarding].Enabled;
				}
				
				this.UpdateIcon();
			}
		}

		private void OnPhoneLinesChanged(object sender, LinesChangedEventArgs<MitaiLine> e)
		{
			// Old lines are detached before the rebuild, so lines that are gone stop feeding
			// OnLineStatusChange. The menu is then rebuilt and all current lines are attached. The
			// status arrays must be resized before UpdateIcon so they match the new line count.
			foreach (MitaiLine line in e.OldLines)
			{
				line.ExtensionInUse -= OnLineStatusChange;
			}
			InitializeMenuItems();
			
			SubscribeToLineEvents();
			InitializeLinesStatuses();
			UpdateIcon();
		}

		#endregion
	}
}

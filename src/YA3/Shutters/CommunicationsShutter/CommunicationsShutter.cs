/*
 * Shows every phone line the application's phone reports as one row in a static list, plus a small
 * status icon in a top panel for each of the first five lines, and keeps both in step with line
 * and call state. The constructor looks up required services, loads status icons tinted for two
 * color schemes, builds one Line record per device line, and subscribes to phone, call, settings,
 * contacts, offline and appearance events; Dispose detaches them. Call status events update the
 * icon, tooltip and party text of the matching Line and start a PartyResolverJob for the line,
 * whose contact result comes back asynchronously and is applied on the main UI thread. Drag-drop
 * and the DialContact action pick a line and dial it, through a number chooser dialog when there
 * are several numbers, or by joining the existing call into a conference when the line is busy.
 * Each line's context menu is rebuilt on every popup from the call's state and its resolved
 * contact.
 */
#region Using directives

using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Reflection;
using System.Resources;
using System.Runtime.Remoting.Messaging;
using System.Windows.Forms;

using Microsoft.Win32;

using SyriFen.Application;
using SyriFen.Contacts;
using SyriFen.Controls;
using SyriFen.Controls.Library;
using SyriFen.Controls.Services;
using SyriFen.Framework;
using App = SyriFen.Framework.App;
using SyriFen.Library;
using SyriFen.Presence.WiredRedService;
using SyriFen.Telephony;
using SyriFen.Telephony.Management;
using SyriFen.YA3.Calllog;
using ConferenceMaker = SyriFen.YA3.CommunicationWindow.ConferenceMaker;
using SyriFen.YA3.ContactResolver;
using SyriFen.YA3.Library;
using SyriFen.YA3.Services;
using SyriFen.YA3.Services.DialService;

#endregion //Using directives

namespace SyriFen.YA3.Shutters.CommunicationsShutter
{
	/// <summary>
	/// Shutter that shows the state of the phone lines and lets the user act on their calls.
	/// </summary>
	public class CommunicationsShutter : ShutterWindow, ICallHandler
	{
		/// <summary>
		/// Set on the first Dispose so later calls return at once, and checked by OnDeviceLineAll
		/// so call events arriving after disposal are ignored.
		/// </summary>
		private bool disposed = false;
		private ActionListService actionListService;
		private AppSettingsService appSettingsService;
		private ContactsService contactsService;
		private ContactResolverService contactResolverService;
		private OfflineService offlineService;
		private SyriFen.Controls.StaticListContainer staticListContainer1;
		private System.Windows.Forms.Panel panel1;

		/// <summary>
		/// One Line per device line, at the same position as in the phone's GetLines array; rebuilt
		/// whenever the phone's lines change. Event line numbers (e.Line) and context menu LineId
		/// values index into it.
		/// </summary>
		private Line[] lines;
		/// <summary>
		/// Parallel to lines: slot i holds the resolver job for the first party of line i's call,
		/// or null when nothing is being resolved for that line.
		/// </summary>
		private PartyResolverJob[] partyResolveJobs;

		/// <summary>
		/// Untinted images keyed by status key; the two tinted maps below are always derived from
		/// these, so tinting never starts from an already tinted copy.
		/// </summary>
		private System.Collections.Generic.Dictionary<string, System.Drawing.Image> originalStatusIcons;
		/// <summary>
		/// Surface-tinted copies are used for top icons unless the surface style is SilverMetal;
		/// the flat-control copies are always used for list item icons.
		/// </summary>
		private Dictionary<String, Image> surfaceStatusIcons;
		private Dictionary<String, Image> flatControlStatusIcons;

		/// <summary>
		/// These two tables mirror each other so an open number chooser dialog can be found from
		/// its line and the line from its dialog; every add and remove below touches both.
		/// </summary>
		private readonly Hashtable contactNumberChooserDialogToLine = new Hashtable(1);
		private readonly Hashtable lineToContactNumberChooserDialog = new Hashtable(1);

		private readonly ResourceManager resourceManager;

		/// <summary>
		/// Both are replaced on every drop and read later by DialPhones and the chooser dialog;
		/// when dialing a single number, a call log entry takes precedence over the contact.
		/// </summary>
		private IContact dragContact = null;
		private SyriFen.YA3.Calllog.ICallLogEntry2 dragEntry = null;

		private DialService dialservice = null;
	
		public CommunicationsShutter()
		{
			InitializeComponent();
			resourceManager = ResourceHelper.GetResourceManager();
			// Turns row selection off, overriding the Multi mode set in InitializeComponent.
			this.staticListContainer1.SelectionMode = SyriFen.Controls.ListContainer.RowSelection.None;

			SetColors();

			// Runtime sizing and the title are skipped in the designer so the stored layout is
			// shown there unchanged.
			if (!DesignMode)
			{
				this.Size = new System.Drawing.Size(300, 116);
				this.MaximumSize = new System.Drawing.Size(500, 436);
				this.DockablePanel.Height = Height - 4;
				this.staticListContainer1.Height = 65;
				this.Text = yaGrabPanel1.DisplayName + " - " +
					LocalizationHelper.LoadString("productname", ResourceHelper.GetResourceManager()).Trim();
			}

			AppearanceService.Instance.Change += OnStockPaintObjectChanged;

			// Order matters: InitializeLineInfo reads the icon maps filled by LoadStatusIcons and
			// the resolver service found by InitializeServices, and SetOfflineSettings needs both
			// the offline service and the lines array.
			InitializeServices();
			LoadStatusIcons();
			InitializeLineInfo();

			// Subscribed only after lines exists, because the handler walks that array.
			YAApplication.Phone.DialingLineChanged += Phone_DialingLineChanged;

			UpdateTopIconCursors();
			LoadState();
			// Either fills the list with one row per line or, when offline, clears it and hides
			// every line.
			SetOfflineSettings();

			// The shutter's dockable panel is handed to the docking manager registered under the
			// name YADockingManager.
			IDockingManager manager = (IDockingManager) App.DockingManagerRegistry.Lookup("YADockingManager");
			manager.Add(this.DockablePanel);

		    // Routes the DialContact action to DialContactHandler; Dispose unregisters it again.
		    ActionListService.Instance.RegisterAction("DialContact", this.DialContactHandler);
		}

		/// <summary>
		/// Each new call's status changes are routed to OnDeviceLineAll, which detaches itself
		/// again once that call reports Idle.
		/// </summary>
		public void OnNewCall(ICall call)
		{
			call.StatusChanged += OnDeviceLineAll;
		}

		public bool DefaultPhoneOnly
		{
			get { return true; }
		}

		protected override void Dispose(bool disposing)
		{
		    // The flag is set before any cleanup so a second Dispose, or an event handler running
		    // during cleanup, sees the shutter as already disposed.
		    if (this.disposed)
		    {
				return;
		    }
		    this.disposed = true;
		    if (disposing)
		    {
				// Resolver jobs are unsubscribed first, before the list items and top icons they
				// update are disposed.
				DisposeResolvers();

				DisposeListContainer();

				DisposeShutterLines();

				DisposeChooserDialogs();
		    }  //if (disposing)
		    // Service handlers and the DialContact action are released on both the disposing and
		    // the finalizer path.
		    DisposeServiceHandlers();
		    ActionListService.Instance.UnregisterAction("DialContact");
		    base.Dispose (disposing);
		}


		/// <summary>
		/// Each service field is nulled after its handler is removed, so a repeated call skips it;
		/// the phone's LinesChanged handler is removed unconditionally.
		/// </summary>
		private void DisposeServiceHandlers()
		{
			YAApplication.Phone.LinesChanged -= OnPhoneLinesChanged;

			if (this.offlineService != null)
			{
				this.offlineService.Change -= new OfflineService.OfflineChanged(OnOfflineServiceChanged);
				this.offlineService = null;
			}

			if (appSettingsService != null)
			{
				appSettingsService.Changed -= new AppSettingsService.AppSettingsChangedEventHandler(OnAppSettingsServiceChanged);
				appSettingsService = null;
			}

			if (contactsService != null)
			{
				contactsService.PIMChanged -= new SyriFen.Contacts.PIMChangedEventHandler(OnContactsServicePIMChanged);
				contactsService = null;
			}
		}

		/// <summary>
		/// List items and top icons are disposed per line; the top icon's image reference is
		/// cleared first because that image belongs to the shared icon dictionaries.
		/// </summary>
		private void DisposeShutterLines()
		{
			if (lines != null)
			{
				foreach (Line line in lines)
				{
					line.ListItem.Dispose();

					if (line.TopIcon != null)
					{
						line.TopIcon.Image = null;
						line.TopIcon.Dispose();
					}
				}
			}
		}

		/// <summary>
		/// Each live job is unsubscribed from the resolver service so no further contact results
		/// are delivered to it, then its slot is cleared.
		/// </summary>
		private void DisposeResolvers()
		{
			if (partyResolveJobs != null)
			{
				for (int i = 0; i < partyResolveJobs.Length; ++i)
				{
					if (partyResolveJobs[i] != null)
					{
						partyResolveJobs[i].UnsubscribeContactResolverJob(contactResolverService);
						partyResolveJobs[i] = null;
					}
				}
			}
		}

		/// <summary>
		/// Each dialog's closed handler is detached before the dialog is closed, so closing it here
		/// cannot reach OnContactNumberChooserDialogClosed and start a dial.
		/// </summary>
		private void DisposeChooserDialogs()
		{
			if (contactNumberChooserDialogToLine != null)
			{
				foreach (DictionaryEntry entry in contactNumberChooserDialogToLine)
				{
					ContactNumberChooserDialog dialog = (ContactNumberChooserDialog) entry.Key;
					dialog.DialogClosed -= new ContactNumberChooserDialog.DialogClosedHandler(OnContactNumberChooserDialogClosed);
					dialog.Close();
				}
				contactNumberChooserDialogToLine.Clear();
			}

			if (lineToContactNumberChooserDialog != null)
			{
				lineToContactNumberChooserDialog.Clear();
			}
		}

		/// <summary>
		/// Rows are removed one at a time until none remain, and each row's items are removed
		/// before the row is disposed; the list items themselves are disposed in
		/// DisposeShutterLines.
		/// </summary>
		private void DisposeListContainer()
		{
			if (this.staticListContainer1 != null)
			{
				while (staticListContainer1.GetRows().Length > 0)
				{
					ListRow lr = staticListContainer1.RemoveRow();

					if (null != lr)
					{
						while (lr.Items.Length > 0)
						{
							lr.RemoveItemAt(0);
						}
						lr.Dispose();
					}
				}
			}
		}

		#region Windows Form Designer generated code

		/// <summary>
		/// Designer code: most layout comes from the form's resources. Each SetChildIndex(..., 0)
		/// moves a control to the front, so panel1, set last, ends up in front of the list and the
		/// shutter control.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CommunicationsShutter));
			this.staticListContainer1 = new SyriFen.Controls.StaticListContainer();
			this.panel1 = new System.Windows.Forms.Panel();
			this.yaGrabPanel1.SuspendLayout();
			this.dockablePanel.SuspendLayout();
			this.SuspendLayout();
			// 
			// sideBarControl1
			// 
			resources.ApplyResources(this.sideBarControl1, "sideBarControl1");
			// 
			// yaGrabPanel1
			// 
			this.yaGrabPanel1.Controls.Add(this.panel1);
			this.yaGrabPanel1.Controls.Add(this.staticListContainer1);
			this.yaGrabPanel1.Controls.Add(this.shutterControl1);
			resources.ApplyResources(this.yaGrabPanel1, "yaGrabPanel1");
			this.yaGrabPanel1.DisplayNameX = 29;
			this.yaGrabPanel1.HasGrabHandleOnLeftSide = true;
			this.yaGrabPanel1.Name = "yaGrabPanel1";
			this.yaGrabPanel1.Controls.SetChildIndex(this.shutterControl1, 0);
			this.yaGrabPanel1.Controls.SetChildIndex(this.staticListContainer1, 0);
			this.yaGrabPanel1.Controls.SetChildIndex(this.panel1, 0);
			// 
			// shutterControl1
			// 
			resources.ApplyResources(this.shutterControl1, "shutterControl1");
			// 
			// dockablePanel
			// 
			this.dockablePanel.HelpString = "CommManag.html";
			resources.ApplyResources(this.dockablePanel, "dockablePanel");
			// 
			// staticListContainer1
			// 
			this.staticListContainer1.AllowDrop = true;
			resources.ApplyResources(this.staticListContainer1, "staticListContainer1");
			this.staticListContainer1.IsDragSource = false;
			this.staticListContainer1.Name = "staticListContainer1";
			this.staticListContainer1.RowHeight = 19;
			this.staticListContainer1.SelectedIndex = -1;
			this.staticListContainer1.SelectionMode = SyriFen.Controls.ListContainer.RowSelection.Multi;
			// 
			// panel1
			// 
			resources.ApplyResources(this.panel1, "panel1");
			this.panel1.BackColor = System.Drawing.Color.Transparent;
			this.panel1.Name = "panel1";
			// 
			// CommunicationsShutter
			// 
			resources.ApplyResources(this, "$this");
			this.Name = "CommunicationsShutter";
			this.ExpandCollapse += new System.EventHandler(this.OnExpandCollapse);
			this.yaGrabPanel1.ResumeLayout(false);
			this.dockablePanel.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		
		#region Methods
		
		/// <summary>
		/// Every lookup that finds no service throws ApplicationException, so the shutter cannot be
		/// constructed unless all six services are registered.
		/// </summary>
		private void InitializeServices()
		{			
			// need to get the app settings for coloring and such
			appSettingsService = (AppSettingsService) App.ServiceRegistry.Lookup(typeof(AppSettingsService).FullName);
			if (appSettingsService == null)
			{
				throw new ApplicationException("Cannot find " + typeof(AppSettingsService).FullName + " service.");
			}
			appSettingsService.Changed += new AppSettingsService.AppSettingsChangedEventHandler(OnAppSettingsServiceChanged);

			actionListService = (ActionListService) App.ServiceRegistry.Lookup(typeof(ActionListService).FullName);
			if (actionListService == null)
			{
				throw new ApplicationException("Cannot find " + typeof(ActionListService).FullName + " service.");
			}

			contactResolverService = (ContactResolverService) App.ServiceRegistry.Lookup(typeof(ContactResolverService).FullName);
			if (contactResolverService == null)
			{
				throw new ApplicationException("Cannot find " + typeof(ContactResolverService).FullName + " service.");
			}
            
			contactsService = (ContactsService)App.ServiceRegistry.Lookup(typeof(ContactsService).FullName);
			if (contactsService == null)
			{
				throw new ApplicationException("Cannot find " + typeof(ContactsService).FullName + " service.");
			}
			contactsService.PIMChanged += new SyriFen.Contacts.PIMChangedEventHandler(OnContactsServicePIMChanged);

            offlineService = (OfflineService) App.ServiceRegistry.Lookup(typeof(OfflineService).FullName);
			if (offlineService == null)
			{
				throw new ApplicationException("Cannnot find " + typeof(OfflineService).FullName + " service.");
			}
			offlineService.Change += new OfflineService.OfflineChanged(OnOfflineServiceChanged);

		    dialservice = (DialService) App.ServiceRegistry.Lookup(typeof(DialService).FullName);
		    if (dialservice == null)
		    {
		        throw new ApplicationException("Can not find" + typeof(DialService).FullName + " service.");
		    }

		    // Fires when the set of device lines changes; OnPhoneLinesChanged then rebuilds
		    // everything from scratch.
		    YAApplication.Phone.LinesChanged += new EventHandler<LinesChangedEventArgs<MitaiLine>>(OnPhoneLinesChanged);
		}

		/// <summary>
		/// Clears the rows and the top icons, then rebuilds lines, resolver slots and rows from the
		/// phone's current lines; cursors and offline visibility are reapplied because the new
		/// icons and items start with default settings.
		/// </summary>
		private void OnPhoneLinesChanged(object sender, LinesChangedEventArgs<MitaiLine> e)
		{
			this.staticListContainer1.Reset();
			this.panel1.Controls.Clear();

			InitializeLineInfo();

			this.UpdateTopIconCursors();
			this.SetOfflineSettings();
		}

		/// <summary>
		/// Loads six status images; each tinted map is built with the same keys, so every key
		/// either GetStatusIconKey overload can return is present in all three maps.
		/// </summary>
		private void LoadStatusIcons()
		{
			const string onHoldIconKey = "onhold";
			const string ringingIconKey = "ringing";
			const string talkingIconKey = "talking";
			const string offhookIconKey = "offhook";
			const string idleIconKey = "idle";
			const string inuseIconKey = "inuse";

			originalStatusIcons = new Dictionary<string, Image>(10);
			originalStatusIcons.Add(onHoldIconKey, LoadIcon("icon_onhold.gif"));
			originalStatusIcons.Add(ringingIconKey, LoadIcon("icon_ringing.gif"));
			originalStatusIcons.Add(talkingIconKey, LoadIcon("icon_talking.gif"));
			originalStatusIcons.Add(offhookIconKey, LoadIcon("icon_offhook.gif"));
			originalStatusIcons.Add(idleIconKey, LoadIcon("icon_idle.gif"));
            originalStatusIcons.Add(inuseIconKey, LoadIcon("icon_inuse.gif"));


			surfaceStatusIcons = new Dictionary<string, Image>(originalStatusIcons.Count);
			foreach (KeyValuePair<string, Image> pair in this.originalStatusIcons)
			{
				surfaceStatusIcons.Add(pair.Key, AppColors.Surface.ReplaceColor(pair.Value));
			}

			flatControlStatusIcons = new Dictionary<string, Image>(originalStatusIcons.Count);
			foreach (KeyValuePair<string, Image> pair in this.originalStatusIcons)
			{
				flatControlStatusIcons.Add(pair.Key, AppColors.FlatControl.ReplaceColor(pair.Value));
			}
		}

		private void InitializeLineInfo()
		{
		    // Both arrays are sized to the device line count and replaced wholesale, dropping any
		    // earlier Line objects and resolver jobs from these fields.
		    IMitaiLine[] input = YAApplication.Phone.GetLines();
		    lines = new Line[input.Length];
		    partyResolveJobs = new PartyResolverJob[input.Length];

		    const int iconSpacing = 3;
		    const int iconWidth = 16;
		    const int maxTopIcons = 5;
		    int rightPanelLocation = panel1.Right;
		    // Worked sizes: with 3 lines the panel is 3*16 + 2*3 = 54 pixels wide; with 7 lines
		    // only 5 icons fit, giving 5*16 + 4*3 = 92. The left edge is moved so the panel keeps
		    // its right edge and grows to the left.
		    int topIconCount = Math.Min(maxTopIcons, input.Length);
		    panel1.Width = (topIconCount * iconWidth) + ((topIconCount - 1) * iconSpacing);
		    panel1.Left = rightPanelLocation - panel1.Width;

		    for (int i = 0; i < input.Length; ++i)
		    {
				// Subscribed on every run of this method, including each rebuild after
				// LinesChanged.
				input[i].ExtensionInUse += new StatusChangeEventHandler(MitaiLine_ExtensionInUse);

		    	Line newLine = new Line();
		    	newLine.DeviceLine = input[i];
		    	newLine.ListItem = new CommunicationsListItem();
		    	newLine.ListItem.AllowDrop = true;
		    	newLine.ListItem.Line = LocalizationHelper.LoadString("line", ResourceHelper.GetResourceManager()) + " " + input[i].Extension;
		    	newLine.ListItem.Party = string.Empty;
		    	newLine.ListItem.BackColor = AppColors.FlatControl.Basis.Color;
		    	newLine.ListItem.DragEnter += OnListItemDragEnter;
		    	newLine.ListItem.DragDrop += new DragEventHandler(OnListItemDragDrop);
		    	newLine.ListItem.PartyClicked += OnListItemPartyClicked;
		    	newLine.ListItem.LineClicked += OnListItemLineClicked;
		    	newLine.ListItem.IconClicked += OnListItemIconClicked;
		    	newLine.ListItem.LineSelected += OnListItemLineSelected;
		    	// The menu remembers the index i so its click handlers can find this Line in lines
		    	// and partyResolveJobs.
		    	newLine.ListItem.ContextMenu = new CommunicationsContextMenu(i);
		    	newLine.ListItem.ContextMenu.Popup += new EventHandler(OnCommContextMenuPopup);

				if (i < maxTopIcons)
				{
					newLine.TopIcon = new PictureBox();
					// Icon i sits at x = i * 19: 0, 19, 38, 57, 76 for the five possible icons;
					// later lines get no top icon.
					newLine.TopIcon.Left = (i * iconWidth) + (i * iconSpacing);
					newLine.TopIcon.Top = 0;
					newLine.TopIcon.Width = iconWidth;
					newLine.TopIcon.Height = iconWidth;
					newLine.TopIcon.Click += new EventHandler(OnTopIconClicked);
					newLine.TopIcon.BackColor = Color.Transparent;
					this.panel1.Controls.Add(newLine.TopIcon);
					this.panel1.Controls.SetChildIndex(newLine.TopIcon, i);
				}

				// Without a call the icon comes from the device line's state; with a call it comes
				// from the call's status.
				if (input[i].Call == null)
		    	{
		    		string key = GetStatusIconKey(input[i]);
					newLine.SetIcon(this.GetShutterIcon(key), this.flatControlStatusIcons[key]);
		    	}
		    	else
		    	{
		    		string key = GetStatusIconKey(input[i].Call.CallData);
		    		newLine.SetIcon(this.GetShutterIcon(key), this.flatControlStatusIcons[key]);
		    	}

				newLine.Index = i;
		    	lines[i] = newLine;
		    	// UpdateLine sets the tooltip and may start a resolver job for an existing call;
		    	// it runs before the rows are built by PopulateListContainer.
		    	UpdateLine(newLine.Index, newLine, newLine.DeviceLine.Call);
		    }

			PopulateListContainer();
		}

		/// <summary>
		/// Builds one row per line holding that line's list item, at the container's row height,
		/// and replaces any existing rows in one AddRows call.
		/// </summary>
		private void PopulateListContainer()
		{
			ListRow[] lrs = new ListRow[lines.Length];

			for (int i = 0; i < lines.Length; ++i)
			{
				ListRow lr = new ListRow();
				lr.Height = this.staticListContainer1.RowHeight;
				lr.AddItem(lines[i].ListItem);
				lrs[i] = lr;
			}

			this.staticListContainer1.Reset();
			this.staticListContainer1.AddRows(lrs);
			this.staticListContainer1.TabStop = false;
		}

		/// <summary>
		/// Top icons use the flat-control tint under the SilverMetal surface style and the surface
		/// tint otherwise; list icons always use flat-control.
		/// </summary>
		private Image GetShutterIcon(string key)
		{
			if (AppearanceService.Instance.SurfaceStyle == SyriFen.Controls.SurfaceStyle.SilverMetal)
			{
				return flatControlStatusIcons[key];
			}
			return surfaceStatusIcons[key];
		}
	    /// <summary>
	    /// Compared by reference, so at most one list item is flagged: the one whose device line is
	    /// the phone's current dialing line.
	    /// </summary>
	    private void Phone_DialingLineChanged(object sender, EventArgs e)
		{
            foreach (Line line in lines)
            {
                line.ListItem.IsDialingLine = ReferenceEquals(line.DeviceLine, YAApplication.Phone.DialingLine);
            }
        }
		
		/// <summary>
		/// To change the cursor while the shutter is expanded to a little ^ symbol
		/// </summary>
		private void UpdateTopIconCursors()
		{
			// i hate this, but whatever, it works
			foreach (Line line in lines)
			{
				if (line.TopIcon != null)
				{
					// The hand cursor appears only while collapsed, where clicking a top icon
					// expands the shutter through OnTopIconClicked; when expanded the icons keep
					// the default cursor.
					if (this.Collapsed)
					{
						line.TopIcon.Cursor = Cursors.Hand;
					}
					else
					{
						line.TopIcon.Cursor = Cursors.Default;
					}
				}
			}
		}

		/// <summary>
		/// e.Line indexes lines directly. The tooltip reads as the line label plus the localized
		/// in-use text; Update repaints at once.
		/// </summary>
		private void MitaiLine_ExtensionInUse(object sender, StatusChangeEventArgs e)
		{
			Line line = lines[e.Line];
			line.SetIcon(this.GetShutterIcon("inuse"), this.flatControlStatusIcons["inuse"]);
			const string statustips = "yainuse";
			string statusLocalized = LocalizationHelper.LoadString(statustips, resourceManager);
			ToolTips.SetToolTip(line.TopIcon, line.ListItem.Line + " " + statusLocalized);
			Update();
		}

        /// <summary>
        /// Only two device line states are distinguished: Idle maps to "idle",
        /// BusyWith3rdPartyPhoneSet to "inuse", and every other state to "offhook".
        /// </summary>
        private static string GetStatusIconKey(IMitaiLine line)
		{
			const string onHoldIconKey = "onhold";
			const string ringingIconKey = "ringing";
			const string talkingIconKey = "talking";
			const string offhookIconKey = "offhook";
			const string idleIconKey = "idle";
			const string inuseIconKey = "inuse";

			switch (line.State)
			{
				case  MitaiLineState.Idle:
					return idleIconKey;
				case MitaiLineState.BusyWith3rdPartyPhoneSet:
					return inuseIconKey;
				default:
					return offhookIconKey;
			}
		}

		/// <summary>
		/// Applies a line's current call to its party text and tooltip, following the same
		/// resolution steps as OnDeviceLineAll; with no call the tooltip is the line label and the
		/// idle text.
		/// </summary>
		private void UpdateLine(int lineNumber, Line line, ICall call)
		{
			string tips = string.Empty;
			string statusLocalized = LocalizationHelper.LoadString("yaidle", resourceManager);

			if (call != null)
			{
				ICallData callData = call.CallData;
				if (callData != null && callData.Parties != null && callData.Parties.Length > 0)
				{
					// A new job replaces the old one only when NeedToResolve reports the cached
					// result as missing, unresolved or for a different party; the old job is
					// unsubscribed first so its late result cannot overwrite the new one.
					if (NeedToResolve(partyResolveJobs[lineNumber], callData.Parties[0]))
					{
						if (partyResolveJobs[lineNumber] != null)
						{
							partyResolveJobs[lineNumber].UnsubscribeContactResolverJob(contactResolverService);
							partyResolveJobs[lineNumber] = null;
						}

						partyResolveJobs[lineNumber] = new SyriFen.YA3.Shutters.CommunicationsShutter.CommunicationsShutter.PartyResolverJob(line, this,
							callData.Parties[0].Number);

						// ResolveParty returns a Result at once; the callback may later deliver a
						// filled-in result through the job's OnContactResolved.
						Result result = contactResolverService.ResolveParty(
							callData.Parties[0], partyResolveJobs[lineNumber].OnContactResolved);
						partyResolveJobs[lineNumber].Result = result;
					}

					if (partyResolveJobs[lineNumber] != null)
					{
						if (partyResolveJobs[lineNumber].Result != null)
						{
							// Sets party text and a tooltip here; the tooltip is then written
							// again below with the name, number and status text.
							UpdateParticipantsInfo(line, callData.Status, callData.StatusDetail, partyResolveJobs[lineNumber].Result);

							tips = partyResolveJobs[lineNumber].Result.DisplayName + " " + partyResolveJobs[lineNumber].Result.DisplayNumber;
							statusLocalized = this.GetStatustips(callData.Status);
						}
					}
				}
				else
				{
					// No parties: party text is cleared, and the status text is chosen only when
					// the line has a top icon, since only the tooltip uses it.
					line.ListItem.Party = string.Empty;
					if (line.TopIcon != null)
					{
						if (callData != null && callData.Status == LineStatus.Idle)
						{
							statusLocalized = LocalizationHelper.LoadString("yaidle", resourceManager);
						}
						else if (callData != null && callData.Status == LineStatus.Unknown)
						{
							statusLocalized = LocalizationHelper.LoadString("yainuse", resourceManager);
						}
						else if (callData != null && callData.Status == LineStatus.ConversationHold && callData.StatusDetail == LineStatusDetail.SITE_OPEN)
						{
							line.ListItem.Party = LocalizationHelper.LoadString("callonhold", resourceManager);
							statusLocalized = LocalizationHelper.LoadString("yaonhold", resourceManager);
						}
						else
						{
							statusLocalized = LocalizationHelper.LoadString("yadialtone", resourceManager);
						}
					}
				}
			}

			// With tips empty this gives "<line label> <status>", otherwise "<name number>
			// <status>".
			SetTopIconToolTip(line, statusLocalized, tips);
		}
		
		private void OnExpandCollapse(object sender, EventArgs e)
		{
			UpdateTopIconCursors();
		}

		/// <summary>
		/// Keeps the icon panel transparent and repaints; called again after each appearance
		/// change.
		/// </summary>
		private void SetColors()
		{
			this.panel1.BackColor = Color.Transparent;
			this.Invalidate();
		}

	    /// <summary>
	    /// Offline hides every line's icon and item, clears the rows and puts an offline tooltip on
	    /// the grab panel, loaded from the SyriFen.YA3.Messages resources; online refills the rows
	    /// and clears that tooltip.
	    /// </summary>
	    private void SetOfflineSettings()
	    {
	        bool isOffline = this.offlineService.GetOffline();
	        foreach (Line line in lines)
	        {
	            line.Show(!isOffline);
	        }

	        if (isOffline)
	        {
	            staticListContainer1.Reset();
	            System.Resources.ResourceManager resmgr = new System.Resources.ResourceManager(
	                "SyriFen.YA3.Messages", System.Reflection.Assembly.GetExecutingAssembly());
	            ToolTips.SetToolTip(this.yaGrabPanel1, LocalizationHelper.LoadString("tooltipofflinecommunications", resmgr));
	        }
	        else
	        {
	            PopulateListContainer();
	            ToolTips.SetToolTip(this.yaGrabPanel1, string.Empty);
	        }
	    }

		/// <summary>
		/// Icons are recomputed from each device line's state only, not from a call's status.
		/// </summary>
		private void UpdateAllLineIcons()
		{
			string key;
		    foreach (Line line in lines)
			{
				key = GetStatusIconKey(line.DeviceLine);
				line.SetIcon(this.GetShutterIcon(key), flatControlStatusIcons[key]);
			}
		}

		/// <summary>
		/// Images are embedded resources under the SyriFen.YA3.Resources prefix in this assembly.
		/// </summary>
		private static Image LoadIcon(string filename)
		{
			return Gfx.LoadImage(Assembly.GetAssembly(typeof(CommunicationsShutter)), "SyriFen.YA3.Resources." + filename);
		}

		/// <summary>
		/// A result with empty name and number leaves the party blank. Otherwise the rich name is
		/// shown, and for Busy or Disconnected a known detail is appended: Busy with NO_ANSWER
		/// gives "&lt;rich name&gt; &lt;no answer text&gt;" and tooltip "&lt;name&gt;
		/// &lt;number&gt; &lt;no answer text&gt;". An unlisted detail blanks the party text.
		/// </summary>
		private void UpdateParticipantsInfo(Line line, LineStatus status, LineStatusDetail statusDetail, Result party)
		{
			string tips = string.Empty;
			string statustips = this.GetStatustips(status);

			if (party.DisplayName.Length == 0 && party.DisplayNumber.Length == 0)
			{
				line.ListItem.Party = string.Empty;
			}
			else
			{
				tips = party.DisplayName + " " + party.DisplayNumber;
				line.ListItem.Party = party.RichDisplayNameNumber;

				if (status == LineStatus.Busy || status == LineStatus.Disconnected)
				{
					switch (statusDetail)
					{
						case LineStatusDetail.BUSY:
							line.ListItem.Party = line.ListItem.Party + " " + LocalizationHelper.LoadString("busy", resourceManager);
							statustips = LocalizationHelper.LoadString("busy", resourceManager);
							break;
						case LineStatusDetail.INVALID_ADDRESS:
							line.ListItem.Party = line.ListItem.Party + " " + LocalizationHelper.LoadString("invalidnumber", resourceManager);
							statustips = LocalizationHelper.LoadString("invalidnumber", resourceManager);
							break;
						case LineStatusDetail.BAD_TRUNK:
							line.ListItem.Party = line.ListItem.Party + " " + LocalizationHelper.LoadString("blocked", resourceManager);
							statustips = LocalizationHelper.LoadString("blocked", resourceManager);
							break;
						case LineStatusDetail.NO_ANSWER:
							line.ListItem.Party = line.ListItem.Party + " " + LocalizationHelper.LoadString("noanswer", resourceManager);
							statustips = LocalizationHelper.LoadString("noanswer", resourceManager);
							break;
						case LineStatusDetail.NETWORK_CONGESTION:
							line.ListItem.Party = line.ListItem.Party + " " + LocalizationHelper.LoadString("nodialtone", resourceManager);
							statustips = LocalizationHelper.LoadString("nodialtone", resourceManager);
							break;
						case LineStatusDetail.GENERAL_FAILURE:
							line.ListItem.Party = line.ListItem.Party + " " + LocalizationHelper.LoadString("rejected", resourceManager);
							statustips = LocalizationHelper.LoadString("rejected", resourceManager);
							break;
						case LineStatusDetail.RING_TIMEOUT:
							line.ListItem.Party = line.ListItem.Party + " " + LocalizationHelper.LoadString("timeout", resourceManager);
							statustips = LocalizationHelper.LoadString("timeout", resourceManager);
							break;
						case LineStatusDetail.NormalClearing:
							line.ListItem.Party = line.ListItem.Party + " " + LocalizationHelper.LoadString("disconnected", resourceManager);
							statustips = LocalizationHelper.LoadString("disconnected", resourceManager);
							break;
						default:
							line.ListItem.Party = string.Empty;
							break;
					}
				}
			}

			SetTopIconToolTip(line, statustips, tips);
		}

		/// <summary>
		/// Does nothing for lines without a top icon, which are all lines after the fifth.
		/// </summary>
		private static void SetTopIconToolTip(Line line, string statustips, string tips)
		{
			if (tips.Length == 0 && line.TopIcon != null)
			{
				ToolTips.SetToolTip(line.TopIcon, line.ListItem.Line + " " + statustips);
			}
			else if (line.TopIcon != null)
			{
				ToolTips.SetToolTip(line.TopIcon, tips + " " + statustips);
			}
		}

		/// <summary>
		/// Statuses not listed here, such as Busy and Disconnected, give an empty string;
		/// UpdateParticipantsInfo supplies text for those when their detail is known.
		/// </summary>
		private string GetStatustips(LineStatus status)
		{
			switch (status)
			{
				case LineStatus.Conferenced:
					{
						return LocalizationHelper.LoadString("yaconferenced", resourceManager);
					}
				case LineStatus.Connected:
					{
						return LocalizationHelper.LoadString("yatalking", resourceManager);
					}
				case LineStatus.Dialtone:
					{
						return LocalizationHelper.LoadString("yadialtone", resourceManager);
					}
				case LineStatus.Idle:
					{
						return LocalizationHelper.LoadString("yaidle", resourceManager);
					}
				case LineStatus.HoldLine:
					{
						return LocalizationHelper.LoadString("yaheldby", resourceManager);
					}
				case LineStatus.ConversationHold:
					{
						return LocalizationHelper.LoadString("yaonhold", resourceManager);
					}
				case LineStatus.OutOfService:
					{
						return LocalizationHelper.LoadString("yaoutofservice", resourceManager);
					}
				case LineStatus.Ringing:
				case LineStatus.Ringback:
				case LineStatus.Offering:
					{
						return LocalizationHelper.LoadString("yaringing", resourceManager);
					}
				case LineStatus.Unknown:
					{
						return LocalizationHelper.LoadString("yainuse", resourceManager);
					}
				default:
					{
						return string.Empty;
					}
			}
		}

		/// <summary>
		/// A null call data counts as idle. Busy shares the on-hold icon, Disconnected shares the
		/// off-hook icon with Dialtone, and any unlisted status falls back to idle.
		/// </summary>
		private static string GetStatusIconKey(ICallData callData)
		{
			const string onHoldIconKey = "onhold";
			const string ringingIconKey = "ringing";
			const string talkingIconKey = "talking";
			const string offhookIconKey = "offhook";
			const string idleIconKey = "idle";
			const string inuseIconKey = "inuse";

			if (callData == null)
			{
				return idleIconKey;
			}

			switch (callData.Status)
			{
				case LineStatus.Busy:
				case LineStatus.HoldLine:
				case LineStatus.ConversationHold:
					return onHoldIconKey;

				case LineStatus.Conferenced:
				case LineStatus.Connected:
					return talkingIconKey;

				case LineStatus.Ringback:
				case LineStatus.Offering:
				case LineStatus.Ringing:
					return ringingIconKey;

				case LineStatus.Dialtone:
					return offhookIconKey;

				case LineStatus.Idle:
					return idleIconKey;

				case LineStatus.Disconnected:
					return offhookIconKey;

				case LineStatus.Unknown:
					return inuseIconKey;

				default:
					return idleIconKey;
			}
		}

		private static bool IsIdleStatus(IMitaiLine callData)
		{
			return callData.State == MitaiLineState.Idle;
		}

		private static bool IsInUse(IMitaiLine callData)
		{
			return callData.State == MitaiLineState.BusyWith3rdPartyPhoneSet;
		}

		/// <summary>
		/// True only when a result exists and either has several matches or is a Corporate, Global
		/// or Personal contact; the party click, context menu and contact info item use this to
		/// decide whether contact actions apply.
		/// </summary>
		private bool IsResolvable(int lineId)
		{
			PartyResolverJob prj = (PartyResolverJob) partyResolveJobs[lineId];
			if (prj != null && prj.Result != null)
			{
				if (prj.Result.MultipleMatches || prj.Result.ContactType == ContactType.Corporate || prj.Result.ContactType == ContactType.Global || prj.Result.ContactType == ContactType.Personal)
				{
					return true;
				}
			}
			return false;
		}

		private void ShowCommunicationWindow(Line line)
		{
			// Idle lines and lines busy on another phone set have no call window to open, so the
			// click is ignored.
			if (IsIdleStatus(line.DeviceLine) || IsInUse(line.DeviceLine))
			{
				return;
			}

			actionListService.ExecuteAction("ShowCommunicationWindow", this, new object[] { line.DeviceLine.Call });
		}

		/// <summary>
		/// Returns -1 when the item belongs to no line; OnListItemPartyClicked uses the result as
		/// an index without checking.
		/// </summary>
		private int GetLineId(CommunicationsListItem item)
		{
			for (int i = 0; i < lines.Length; ++i)
			{
				if (lines[i].ListItem == item)
				{
					return i; // found
				}
			}
			return -1;
		}

		/// <summary>
		/// Expects the line to have a call; the context menu reaches this only after ruling out
		/// idle and in-use lines.
		/// </summary>
		private ICallData GetCall(int lineId)
		{
			Line line = (Line) lines[lineId];
			return line.DeviceLine.Call.CallData;
		}

		private IMitaiLine GetLine(int lineId)
		{
			Line line = lines[lineId];
			return line.DeviceLine;
		}
		#endregion // methods

		#region dragging/dropping/dailing
		/// <summary>
		/// Given a list of phones, choose one and dial it as long as the given line is a valid choice...
		/// </summary>
		private void DialPhones(ArrayList phones, Line theLine)
		{
			if (phones.Count == 0)
			{
				return;
			}

		    // Only one chooser may be open per line: a leftover dialog is unhooked, removed from
		    // both tables and closed before any new dial starts on this line.
		    ContactNumberChooserDialog leftoverDialogOnLine = (ContactNumberChooserDialog)this.lineToContactNumberChooserDialog[theLine];
		    if (leftoverDialogOnLine != null)
		    {
		        leftoverDialogOnLine.DialogClosed -= new ContactNumberChooserDialog.DialogClosedHandler(OnContactNumberChooserDialogClosed);
		        this.contactNumberChooserDialogToLine.Remove(leftoverDialogOnLine);
		        this.lineToContactNumberChooserDialog.Remove(theLine);
		        leftoverDialogOnLine.Close();
		    }

		    // With one number, PrepareToDial returning true means the number must first be shown
		    // in the edit dialog, whose result replaces EditedNumber before dialing.
		    if (phones.Count == 1)
			{
			    IDialHandler dialHandler;
			    bool needToEdit;
			    if (dragEntry != null)
			    {
			        needToEdit = dialservice.PrepareToDial(dragEntry, out dialHandler);
			    }
			    else
			    {
			        needToEdit = dialservice.PrepareToDial(dragContact, (SyriFen.Contacts.IPhone) phones[0], out dialHandler);
			    }
			    
                if (needToEdit)
			    {
                    dialHandler.EditedNumber = dialservice.ShowEditPhoneDialog(dialHandler.EditedNumber);
			    }
			    DoDial(theLine, dialHandler);
			}
			else
			{
				// With several numbers, dialing waits for the user: the dialog is recorded in both
				// tables, shown on the main UI thread, and OnContactNumberChooserDialogClosed
				// dials the chosen number.
				ContactNumberChooserDialog dialog = new ContactNumberChooserDialog(phones, dragContact);
				this.contactNumberChooserDialogToLine.Add(dialog, theLine);
				this.lineToContactNumberChooserDialog.Add(theLine, dialog);
				dialog.DialogClosed += new ContactNumberChooserDialog.DialogClosedHandler(OnContactNumberChooserDialogClosed);
				dialog.TopMost = true;
				App.MainUIThread.Execute(new MethodInvoker(dialog.Show));
				dialog.TopMost = false;
			}
		}

        private void DialContactHandler(object initiator, params object[] args)
        {
            // args[0] must be an IContact with at least one phone; anything else falls through to
            // the warning branch.
            IContact contact = args[0] as IContact;
            if (contact != null && contact.Phones != null && contact.Phones.Length > 0)
            {
                ArrayList phones = new ArrayList(contact.Phones);
                Line theLine = null;

                // use the first line that's idle
                for (int i = 0; i < lines.Length; ++i)
                {
                    if (lines[i].DeviceLine.IsIdle)
                    {
                        theLine = lines[i];
                        break;
                    }
                    if (i == lines.Length - 1)
                    {
                        theLine = lines[0];
                    }
                }
                DialPhones(phones, theLine);
            }
            else
            {
                // hmmm, this shouldn't ever happen, but if it did maybe give user a pop-up explaination?
				ContactDisplaySettingsService contactDisplaySettingsService = (ContactDisplaySettingsService) App.ServiceRegistry.Lookup(typeof(ContactDisplaySettingsService).FullName);
                // The warning names the contact, so it is shown only when there is a contact and
                // the display settings service is registered; otherwise nothing happens.
                if (contactDisplaySettingsService != null && contact != null)
                {
                    MessageHelper.ShowMessage("warninglowercase", "warninguppercase", "nophonewithcontact%%" + contactDisplaySettingsService.DisplayName(contact), null, ResourceHelper.GetResourceManager());
                }
            }
        }

		/// <summary>
		/// Disposes only the tinted copies, rebuilds them from the untouched originals with the
		/// current colors, then reapplies every line's icons and repaints.
		/// </summary>
		[OneWay]
		private void OnStockPaintObjectChanged()
		{
			foreach (Image image in surfaceStatusIcons.Values)
			{
				image.Dispose();
			}
			foreach (Image image in flatControlStatusIcons.Values)
			{
				image.Dispose();
			}

			surfaceStatusIcons = new Dictionary<string, Image>(originalStatusIcons.Count);
			foreach (KeyValuePair<string, Image> pair in this.originalStatusIcons)
			{
				surfaceStatusIcons.Add(pair.Key, AppColors.Surface.ReplaceColor(pair.Value));
			}

			flatControlStatusIcons = new Dictionary<string, Image>(originalStatusIcons.Count);
			foreach (KeyValuePair<string, Image> pair in this.originalStatusIcons)
			{
				flatControlStatusIcons.Add(pair.Key, AppColors.FlatControl.ReplaceColor(pair.Value));
			}

			UpdateAllLineIcons();
			SetColors();
			this.Refresh();
		}
		#endregion //drag drop


		#region event handlers

		#region Service event handlers
		/// <summary>
		/// The application settings were changed; refresh the participant info
		/// of every line that has an active call.
		/// </summary>
		private void OnAppSettingsServiceChanged(object sender, AppSettingsChangedEventArgs args)
		{
            // Only lines whose current call is not idle and that have a resolver job are
            // refreshed, using that job's cached result.
            for (int i = 0; i < lines.Length; i++)
            {
                Line line = lines[i];
                if (line.DeviceLine != null && line.DeviceLine.Call != null && line.DeviceLine.Call.CallData != null &&
                    line.DeviceLine.Call.CallData.Status != LineStatus.Idle)
                {
                    if (this.partyResolveJobs != null && partyResolveJobs[i] != null)
                    {
                        UpdateParticipantsInfo(line, line.DeviceLine.Call.CallData.Status, line.DeviceLine.Call.CallData.StatusDetail,
                            this.partyResolveJobs[i].Result);
                    }
                }
            }
		}

		/// <summary>
		/// Contact create, update or delete refreshes every line whose call has parties and a
		/// cached resolver result.
		/// </summary>
		private void OnContactsServicePIMChanged(object sender, SyriFen.Contacts.PIMChangedEventArgs args)
		{
			if (args.Operation == SyriFen.Contacts.Operation.DestroyContact ||
				args.Operation == SyriFen.Contacts.Operation.UpdateContact ||
				args.Operation == SyriFen.Contacts.Operation.CreateContact)
			{
                foreach (Line line in this.lines)
                {    
                    bool resolve = false;

                    if (line.DeviceLine != null && 
                        line.DeviceLine.Call != null && 
                        line.DeviceLine.Call.CallData.Parties != null &&
                        line.DeviceLine.Call.CallData.Parties.Length > 0)
                    {

                        PartyResolverJob job = this.partyResolveJobs[line.Index];
                        if (job != null && job.Result != null)
                        {
                            // A result tied to a contact is re-resolved only when an update names
                            // that contact's ID; for example, an update of IDs 12 and 40
                            // re-resolves a line matched to contact 40.
                            if (job.Result.SelectedContact != null)
                            {
                                if (args.Operation == SyriFen.Contacts.Operation.UpdateContact)
                                {
                                    foreach (int id in args.IDs)
                                    {
                                        if (job.Result.SelectedContact.ID == id)
                                        {
                                            resolve = true;
                                            break;
                                        }
                                    }
                                }
                            }
                            else if (args.Operation == SyriFen.Contacts.Operation.CreateContact || args.Operation == SyriFen.Contacts.Operation.UpdateContact)
                            {
                                resolve = true;
                            }

                            if (resolve)
                            {
                                // Marking the result unresolved makes NeedToResolve return true,
                                // so the UpdateLine call below starts a fresh resolver job.
                                job.Result.SetResolved(false);
                            }
                            UpdateLine(line.Index, line, line.DeviceLine.Call);
                        }
                    }
                }
			}
		}
		#endregion

		#region Device event handlers
		/// <summary>
		/// Handles every status change of a subscribed call: sets the line's icon, closes a stale
		/// chooser dialog, resolves or clears the party, sets the tooltip, and detaches itself when
		/// the call goes idle.
		/// </summary>
		private void OnDeviceLineAll(object sender, StatusChangeEventArgs e)
		{
			try
			{
			    if (this.disposed)
			    {
			        return;
			    }

                Line line = lines[e.Line];
				string key = GetStatusIconKey(e.CallData);
				line.SetIcon(this.GetShutterIcon(key), this.flatControlStatusIcons[key]);

				//If the line is no longer idle, be sure to close the number chooser dialog in case it's open...
				ContactNumberChooserDialog lineDialogIfAny = (ContactNumberChooserDialog)this.lineToContactNumberChooserDialog[line];
				// Idle and Dialtone still leave the line free to dial, so the chooser stays open
				// in those two states.
				if (lineDialogIfAny != null && e.CallData != null && e.CallData.Status != LineStatus.Idle && e.CallData.Status != LineStatus.Dialtone)
				{
					lineDialogIfAny.DialogClosed -= new ContactNumberChooserDialog.DialogClosedHandler(OnContactNumberChooserDialogClosed);
					this.contactNumberChooserDialogToLine.Remove(lineDialogIfAny);
					this.lineToContactNumberChooserDialog.Remove(line);
					lineDialogIfAny.Close();
				}

				// The same resolution steps as UpdateLine, but the status and detail come from the
				// event rather than from the call data.
				if (e.CallData != null && e.CallData.Parties != null && e.CallData.Parties.Length > 0)
				{
					if (NeedToResolve(partyResolveJobs[e.Line], e.CallData.Parties[0]))
					{
						if (partyResolveJobs[e.Line] != null)
						{
							partyResolveJobs[e.Line].UnsubscribeContactResolverJob(contactResolverService);
							partyResolveJobs[e.Line] = null;
						}

						partyResolveJobs[e.Line] = new PartyResolverJob(line, this, e.CallData.Parties[0].Number);

						Result result = contactResolverService.ResolveParty(
							e.CallData.Parties[0], partyResolveJobs[e.Line].OnContactResolved);
						partyResolveJobs[e.Line].Result = result;
					}

					if (partyResolveJobs[e.Line] != null && partyResolveJobs[e.Line].Result != null)
					{
						UpdateParticipantsInfo(line, e.Status, e.StatusDetail, partyResolveJobs[e.Line].Result);
					}
				}
				else
				{
                    line.ListItem.Party = string.Empty;
					// Status text is chosen only for lines with a top icon, since it is used only
					// in the tooltip.
					if (line.TopIcon != null)
					{
						string statustips;
						if (e.CallData != null && e.CallData.Status == LineStatus.Idle)
						{
							statustips = "yaidle";
						}
						else if (e.CallData != null && e.CallData.Status == LineStatus.Unknown)
						{
							statustips = "yainuse";
						}
						else if (e.CallData != null && e.CallData.Status == LineStatus.ConversationHold && e.CallData.StatusDetail == LineStatusDetail.SITE_OPEN)
						{
							line.ListItem.Party = LocalizationHelper.LoadString("callonhold", resourceManager);
							statustips = "yaonhold";
						}
						else
						{
							statustips = "yadialtone";
						}
						string statusLocalized = LocalizationHelper.LoadString(statustips, resourceManager);
						ToolTips.SetToolTip(line.TopIcon, line.ListItem.Line + " " + statusLocalized);
					}

					// With no parties the line's resolver job is dropped, so the next party seen
					// is always resolved afresh.
					if (partyResolveJobs[e.Line] != null)
					{
						partyResolveJobs[e.Line].UnsubscribeContactResolverJob(contactResolverService);
						partyResolveJobs[e.Line] = null;
					}
				}

				// The sender is the call itself; once it is idle its events are no longer needed,
				// and the next call subscribes through OnNewCall.
				if (e.CallData != null && e.CallData.Status == LineStatus.Idle)
				{
					((ICall) sender).StatusChanged -= new StatusChangeEventHandler(OnDeviceLineAll);
				}

				Update();
			}
			catch (Exception ex)
			{
				// Logged with the class and method name, then rethrown to the event's raiser.
				Log.LogError("CommunicationsShutter", "OnDeviceLineAll", ex);
				throw;
			}
		}
		#endregion

		#region Offline Event handlers

		private void OnOfflineServiceChanged()
		{
			SetOfflineSettings();
		}

		#endregion Offline Event Handlers

		#region list item event handlers


		/// <summary>
		/// A missing job, missing result or unresolved result always needs resolving; a null party
		/// never does. Otherwise the comparisons below decide whether the cached result belongs to
		/// a different party.
		/// </summary>
		private static bool NeedToResolve(PartyResolverJob prj, Party p)
		{
			if ((prj == null) || (prj.Result == null) || (!prj.Result.Resolved))
			{
				return true;
			}
			else if (p == null)
			{
				return false;
			}
			else
			{
				return (prj.Result.Number != p.Number ||
					prj.Result.RedirectingNumber != p.RedirectingNumber ||
					prj.Result.RedirectingName != p.RedirectingName ||
					prj.Result.SwitchName != p.RedirectingName);
			}
		}

		/// <summary>
		/// Drops are refused when the data carries no numbers, when offline, or on a line busy on
		/// another phone set. Link is offered only when the allowed effect is exactly Link; any
		/// other allowed effect gets Copy.
		/// </summary>
		private void OnListItemDragEnter(object sender, DragEventArgs e)
		{
			ArrayList phones = DragTools.NumbersFromDragEventArgs(e);
			if (phones.Count > 0 && !this.offlineService.GetOffline())
			{
				CommunicationsListItem item = (CommunicationsListItem) sender;
				Line line = null;
				foreach (Line l in this.lines)
				{
					if (l.ListItem == item)
					{
						line = l;
						break;
					}
				}
				if (line != null && line.DeviceLine.State == MitaiLineState.BusyWith3rdPartyPhoneSet)
				{
					e.Effect = DragDropEffects.None;
				}
				else if (e.AllowedEffect == DragDropEffects.Link)
				{						
					e.Effect = DragDropEffects.Link;
				}
                else
                {
                    e.Effect = DragDropEffects.Copy;
                }
			}
			else
			{
				e.Effect = DragDropEffects.None;
			}
		}

		private void OnListItemDragDrop(object sender, DragEventArgs e)
		{
			CommunicationsListItem item = (CommunicationsListItem) sender;
			Line theLine = null;
			foreach (Line l in this.lines)
			{
				if (l.ListItem == item)
				{
					theLine = l; //Found it...
					break;
				}
			}

			ArrayList phones = DragTools.NumbersFromDragEventArgs(e);
            // Kept in fields so DialPhones and the chooser dialog can use the dragged contact and
            // call log entry after this handler returns.
            this.dragContact = DragTools.ContactFromDragEventArgs(e);
		    this.dragEntry = DragTools.CallLogEntryFromDragEventArgs(e);
			this.DialPhones(phones, theLine);
		}

		private void DoDial(Line theLine, IDialHandler handler)
		{
			// When this extension's setting does not open a communication window for outgoing
			// calls, the shutter's own form is activated.
			if (!this.appSettingsService.ScreenPopInfoTable[theLine.DeviceLine.Extension].ComWindowOnOutgoingCall)
			{
				Form formOnMyCommunicationsShutterAndNoWhereElse = this.yaGrabPanel1.FindForm();
				if (formOnMyCommunicationsShutterAndNoWhereElse != null)
				{
					formOnMyCommunicationsShutterAndNoWhereElse.Activate();
				}
			}

			// An empty edited number dials nothing.
			if (handler.EditedNumber != String.Empty)
			{
				// An idle line is dialed directly through the dial service.
				if (theLine.DeviceLine.State == MitaiLineState.Idle)
				{
					this.dialservice.Dial(handler, (MitaiLine) theLine.DeviceLine);
				}
				else
				{
					//The given line is busy with a call, so overtake it after creating a...wait for it...
					//...Conference Call.  Very clever!
					ICall call = theLine.DeviceLine.Call;
					// ConferenceMaker runs on its own; RememberEdit ties the edited number to the
					// existing call.
					ConferenceMaker dialer = new ConferenceMaker(call, handler.EditedNumber);
					dialer.Completed += OnConferenceMakerComplete;
					dialer.Start();
                    this.dialservice.RememberEdit(handler, call);
				}
			}
		}

		/// <summary>
		/// Only detaches itself from the finished ConferenceMaker; nothing else happens on
		/// completion.
		/// </summary>
		private static void OnConferenceMakerComplete(object sender, EventArgs e)
		{
			ConferenceMaker cm = (ConferenceMaker) sender;
			cm.Completed -= new EventHandler(OnConferenceMakerComplete);
		}

		private void OnContactNumberChooserDialogClosed(object sender, IContact contact, SyriFen.Contacts.IPhone phone)
		{
			ContactNumberChooserDialog senderAsDialog = sender as ContactNumberChooserDialog;
			if (senderAsDialog == null)
			{
				return;
			}

			// On Cancel the dialog stays in both tables until DialPhones, OnDeviceLineAll or
			// Dispose removes it.
			if (senderAsDialog.DialogResult == DialogResult.Cancel)
			{
				return;
			}

			//Find time to dial, according to any needed confirmation/edit:
			Line line = (Line) this.contactNumberChooserDialogToLine[sender];
			this.contactNumberChooserDialogToLine.Remove(sender);
			this.lineToContactNumberChooserDialog.Remove(line);
		    IDialHandler dialHandler;
		    if (this.dialservice.PrepareToDial(contact, phone, out dialHandler))
		    {
                dialHandler.EditedNumber = this.dialservice.ShowEditPhoneDialog(dialHandler.EditedNumber);
            }
		    this.DoDial(line, dialHandler);
		}

		private void OnListItemPartyClicked(object sender, EventArgs e)
		{
			// find the line id
			CommunicationsListItem item = (CommunicationsListItem) sender;
			// A resolvable party with several matches opens the contact chooser, one with a single
			// match opens its contact details, and any other party opens the call's communication
			// window.
			int lineId = GetLineId(item);
			Line line  = (Line) lines[lineId];
			PartyResolverJob prj = (PartyResolverJob) partyResolveJobs[lineId];

			if (IsResolvable(lineId))
			{
				if (prj.Result.MultipleMatches)
				{
					prj.Result.ShowContactChooserDialog();
				}
				else
				{
					ActionListService ads = (ActionListService) App.ServiceRegistry.Lookup(typeof(ActionListService).FullName);
					ads.ExecuteAction("ShowContactDetails", this, new object[] { prj.Result });
				}
			}
			else
			{
				ShowCommunicationWindow(line);
			}
		}

		private void OnListItemLineClicked(object sender, EventArgs e)
		{
			// find the line id
			CommunicationsListItem item = (CommunicationsListItem) sender;
			// Stops at the first item match; the window opens only when ShowCommunicationWindow's
			// state check allows it.
			foreach (Line line in lines)
			{
				if (line.ListItem == item)
				{
					ShowCommunicationWindow(line);
	                break;
				}
			}
		}

		private void OnListItemLineSelected(object sender, EventArgs e)
		{
			// find the line id
			CommunicationsListItem item = (CommunicationsListItem) sender;
			// Selecting a line's item makes its device line the phone's dialing line.
			foreach (Line line in lines)
			{
				if (line.ListItem == item)
				{
                    YAApplication.Phone.DialingLine = line.DeviceLine;
				}
			}
		}

		private void OnListItemIconClicked(object sender, EventArgs e)
		{
			// find the line id
			CommunicationsListItem item = (CommunicationsListItem) sender;
			foreach (Line line in lines)
			{
				if (line.ListItem == item)
				{
					ShowCommunicationWindow(line);
					break;
				}
			}
		}

		
		/// <summary>
		/// Clicking any top icon expands the shutter, the case where UpdateTopIconCursors shows the
		/// hand cursor.
		/// </summary>
		private void OnTopIconClicked(object sender, EventArgs e)
		{
			ShutterControl.Expand();
		}

		/// <summary>
		/// With several contact matches the menu is emptied and the contact chooser opens in its
		/// place; otherwise the menu is rebuilt for the line's current state.
		/// </summary>
		private void OnCommContextMenuPopup(object sender, EventArgs e)
		{
			CommunicationsContextMenu menu = (CommunicationsContextMenu) sender;
			PartyResolverJob prj = (PartyResolverJob) partyResolveJobs[menu.LineId];
			if (this.IsResolvable(menu.LineId) && prj.Result.MultipleMatches)
			{
				menu.MenuItems.Clear();
				prj.Result.ShowContactChooserDialog ();
				return;
			}
			menu.Update(this);
		}

		/// <summary>
		/// A held call that cannot be hung up directly is unheld and hung up in one step.
		/// </summary>
		private void menuItemHangupClick(object sender, EventArgs e)
		{
			CommunicationsContextMenu menu = (CommunicationsContextMenu) ((MenuFormMenuItem)sender).ContextMenu;
			Line line = lines[menu.LineId];
			if (line.DeviceLine.Call.CanHangup)
			{
				line.DeviceLine.Call.Hangup();
			}
			else if (line.DeviceLine.Call.CanUnhold)
			{
				line.DeviceLine.Call.UnholdAndHangup();
			}
		}

		private void menuItemCallMeBackClick(object sender, EventArgs e)
		{
			CommunicationsContextMenu menu = (CommunicationsContextMenu) ((MenuFormMenuItem)sender).ContextMenu;
			Line line = lines[menu.LineId];
			if (line.DeviceLine.Call.CanSetCallMeBack)
			{
				line.DeviceLine.Call.SetCallMeBack();
			} 
		}

		/// <summary>
		/// Same state check as ShowCommunicationWindow: idle or in-use lines open nothing.
		/// </summary>
		private void menuItemOpenClick(object sender, EventArgs e)
		{
			CommunicationsContextMenu menu = (CommunicationsContextMenu) ((MenuFormMenuItem)sender).ContextMenu;
			Line line = lines[menu.LineId];

			if (IsIdleStatus(line.DeviceLine) || IsInUse(line.DeviceLine))
			{
				return;
			}

			actionListService.ExecuteAction("ShowCommunicationWindow", this, new object[] { line.DeviceLine.Call });
		}
		
		/// <summary>
		/// Acts as a toggle: a call in ConversationHold that can be unheld is retrieved, any other
		/// call is held if the call allows it.
		/// </summary>
		private void menuItemHoldClick(object sender, EventArgs e)
		{
			CommunicationsContextMenu menu = (CommunicationsContextMenu) ((MenuFormMenuItem)sender).ContextMenu;
			Line line = lines[menu.LineId];
			LineStatus status = line.DeviceLine.Call.CallData.Status;
			if (status == LineStatus.ConversationHold && line.DeviceLine.Call.CanUnhold)
			{
				line.DeviceLine.Call.Unhold();
			}
			else if (line.DeviceLine.Call.CanHold)
			{
				line.DeviceLine.Call.Hold();
			}
		}
		
		/// <summary>
		/// Starts a chat with the resolved chat contact only while that contact is online.
		/// </summary>
		private void menuItemChatClick(object sender, EventArgs e)
		{
			CommunicationsContextMenu menu = (CommunicationsContextMenu) ((MenuFormMenuItem)sender).ContextMenu;
			Result result = ((PartyResolverJob) partyResolveJobs[menu.LineId]).Result;

			if (result.WiredRedContact != null && result.WiredRedContact.IsOnline)
			{
				WiredRedClientService service = (WiredRedClientService) App.ServiceRegistry.Lookup(typeof(WiredRedClientService).FullName);
				WiredRedService wrs = service.WiredRedService;
				wrs.CreateChatSession(new IWiredRedContact[] { result.WiredRedContact });
			}
		}

		/// <summary>
		/// Passes the resolved messenger contact to the ChatMessengerContact action.
		/// </summary>
		private void menuItemMsnClick(object sender, EventArgs e)
		{
			CommunicationsContextMenu menu = (CommunicationsContextMenu) ((MenuFormMenuItem)sender).ContextMenu;
			Result result = ((PartyResolverJob) partyResolveJobs[menu.LineId]).Result;

			ActionListService service = (ActionListService) App.ServiceRegistry.Lookup(typeof(ActionListService).FullName);
			service.ExecuteAction("ChatMessengerContact", this, new object[] {result.MsnMessengerContact});
		}

		/// <summary>
		/// Same action as the previous handler, passed the result's other messenger contact.
		/// </summary>
		private void menuItemLcsClick(object sender, EventArgs e)
		{
			CommunicationsContextMenu menu = (CommunicationsContextMenu) ((MenuFormMenuItem)sender).ContextMenu;
			Result result = ((PartyResolverJob) partyResolveJobs[menu.LineId]).Result;

			ActionListService service = (ActionListService) App.ServiceRegistry.Lookup(typeof(ActionListService).FullName);
			service.ExecuteAction("ChatMessengerContact", this, new object[] {result.LcsMessengerContact});
		}


		private void menuItemContactInfoClick(object sender, EventArgs e)
		{
			CommunicationsContextMenu menu = (CommunicationsContextMenu) ((MenuFormMenuItem)sender).ContextMenu;
			PartyResolverJob prj = (PartyResolverJob) partyResolveJobs[menu.LineId];

			// Contact details are shown only for a resolvable result, matching the Enabled state
			// set when the menu was built.
			if (IsResolvable(menu.LineId))
			{
				ActionListService service = (ActionListService) App.ServiceRegistry.Lookup(typeof(ActionListService).FullName);
				service.ExecuteAction("ShowContactDetails", this, new object[] { prj.Result });
			}
		}

		/// <summary>
		/// Passes the result's selected contact to the ShowKMWindow action.
		/// </summary>
		private void menuItemKMClick(object sender, EventArgs e)
		{
			CommunicationsContextMenu menu = (CommunicationsContextMenu) ((MenuFormMenuItem)sender).ContextMenu;
			Result result = ((PartyResolverJob) partyResolveJobs[menu.LineId]).Result;

			ActionListService service = (ActionListService) App.ServiceRegistry.Lookup(typeof(ActionListService).FullName);
			service.ExecuteAction("ShowKMWindow", this, new object[] { result.SelectedContact });
		}
		#endregion

		#endregion event handlers

		#region context menu class

		/// <summary>
		/// Context menu bound to one line through the index given at construction; its items are
		/// rebuilt by Update on every popup.
		/// </summary>
		internal class CommunicationsContextMenu : ContextMenu
		{
			private readonly int lineId;
			public int LineId
			{
				get
				{
					return this.lineId;
				}
			}
			public CommunicationsContextMenu(int lineId)
			{
				this.lineId = lineId;
			}

			/// <summary>
			/// Idle and in-use lines get an empty menu. Otherwise the order is Open, Hold, Hangup
			/// and, when offered, Call me back; then a divider and any chat items; then a divider
			/// and the ShowKMWindow item; then a divider and Contact information, which is always
			/// added but enabled only when the result is resolvable.
			/// </summary>
			public void Update(CommunicationsShutter commShutter)
			{
				this.MenuItems.Clear();

		        IMitaiLine line = commShutter.GetLine(this.lineId);
		        if (CommunicationsShutter.IsIdleStatus(line) || CommunicationsShutter.IsInUse(line))
		        {
                    return;
                }

		        Result result = null;

                if (commShutter.partyResolveJobs[this.lineId] != null)
				{
					result = commShutter.partyResolveJobs[this.lineId].Result;
				}

                ResourceManager rm = ResourceHelper.GetResourceManager();

				ICallData callData = commShutter.GetCall(this.lineId);

				AddStandardItems(callData, commShutter, rm);

				bool showChat = false;
				bool showMsn = false;
				bool showLcs = false;
				if (result != null)
				{
					// Each chat item needs its feature enabled in the feature table and a matching
					// contact on the result; the first also needs that contact online and
					// chat-enabled.
					showChat = App.FeatureTable[(int) YAFeature.Chat].Enabled && result.WiredRedContact != null && result.WiredRedContact.IsOnline && result.WiredRedContact.ChatEnabled;
					showMsn = App.FeatureTable[(int) YAFeature.MSN].Enabled && result.MsnMessengerContact != null;
					showLcs = App.FeatureTable[(int) YAFeature.LCSPresence].Enabled && result.LcsMessengerContact != null;
				}

				bool showKM = false;
				if (result != null)
				{

					showKM = App.FeatureTable[(int) YAFeature.KnowledgeManagement].Enabled && result.SelectedContact != null;
				}

				if (showChat || showMsn || showLcs)
				{
					this.AddDivider();
				}

				if (showChat)
				{
					MenuFormMenuItem chat = this.GetMenuItem("chat", rm);
					chat.Click += new EventHandler(commShutter.menuItemChatClick);
				}


				if (showMsn)
				{
					MenuFormMenuItem msnChat = this.GetMenuItem("msnchat", rm);
					msnChat.Click += new EventHandler(commShutter.menuItemMsnClick);
				}

				if (showLcs)
				{
					MenuFormMenuItem lcsChat = this.GetMenuItem("officecommunicatorchat", rm);
					lcsChat.Click += new EventHandler(commShutter.menuItemLcsClick);
				}

				if (showKM)
				{
					this.AddDivider();
					MenuFormMenuItem kmChat = this.GetMenuItem("knowledgemanagement", rm);
					kmChat.Click += new EventHandler(commShutter.menuItemKMClick);
				}

				this.AddDivider();
				MenuFormMenuItem itemContactInfo = this.GetMenuItem("contactinformation", rm);
				itemContactInfo.Click += new EventHandler(commShutter.menuItemContactInfoClick);
				itemContactInfo.Enabled = commShutter.IsResolvable(this.lineId);
				commShutter.InitializeMenu(this);
			}

		    /// <summary>
		    /// Hold is relabelled as retrieve while the call is on hold. Hold is enabled when the
		    /// call can be held or unheld, and Hangup when it can be hung up or unheld, matching
		    /// menuItemHangupClick's unhold-and-hang-up path.
		    /// </summary>
		    private void AddStandardItems(ICallData callData, CommunicationsShutter commShutter, ResourceManager rm)
		    {
                string holdTitle = LocalizationHelper.LoadString("hold", rm);
                if (callData.Status == LineStatus.ConversationHold)
                {
                    holdTitle = LocalizationHelper.LoadString("retrieveheld", rm);
                }
                MenuFormMenuItem open = new MenuFormMenuItem(LocalizationHelper.LoadString("open", rm));
                open.ContextMenu = this;
                open.Click += new EventHandler(commShutter.menuItemOpenClick);
                open.DefaultItem = true;

                MenuFormMenuItem hold = new MenuFormMenuItem(holdTitle);
                hold.ContextMenu = this;
                hold.Click += new EventHandler(commShutter.menuItemHoldClick);
                hold.Enabled = commShutter.lines[this.lineId].DeviceLine.Call.CanHold || commShutter.lines[this.lineId].DeviceLine.Call.CanUnhold;

                MenuFormMenuItem hangup = new MenuFormMenuItem(LocalizationHelper.LoadString("hangup", rm));
                hangup.ContextMenu = this;
                hangup.Click += new EventHandler(commShutter.menuItemHangupClick);
                hangup.Enabled = commShutter.lines[this.lineId].DeviceLine.Call.CanHangup || commShutter.lines[this.lineId].DeviceLine.Call.CanUnhold;

                MenuFormMenuItem callMeBack = null;
                // Call me back is offered only while ringing, or busy with detail BUSY, and only
                // when the call allows it.
                if (callData.Status == LineStatus.Ringing || (callData.Status == LineStatus.Busy && callData.StatusDetail == LineStatusDetail.BUSY))
                {
                    if (commShutter.lines[this.lineId].DeviceLine.Call.CanSetCallMeBack)
                    {
                        callMeBack = new MenuFormMenuItem(LocalizationHelper.LoadString("callmeback", rm));
                        callMeBack.ContextMenu = this;
                        callMeBack.Click += new EventHandler(commShutter.menuItemCallMeBackClick);
                        callMeBack.Enabled = true;
                    }
                }

                if (callMeBack == null)
                {
                    this.MenuItems.AddRange(new MenuItem[] { open, hold, hangup });
                }
                else
                {
                    this.MenuItems.AddRange(new MenuItem[] { open, hold, hangup, callMeBack });
                }
		    }

		    private void AddDivider()
			{
				// A "-" caption makes the item a separator line.
				this.MenuItems.Add(new MenuFormMenuItem("-"));
			}

			/// <summary>
			/// Appends a localized item bound to this menu and returns it so the caller can attach
			/// its Click handler.
			/// </summary>
			private MenuFormMenuItem GetMenuItem(string resourceName, ResourceManager rm)
			{
				MenuFormMenuItem item = new MenuFormMenuItem(LocalizationHelper.LoadString(resourceName, rm));
				item.ContextMenu = this;
				this.MenuItems.Add(item);
				return item;
			}
		}
		#endregion // context menu class

        /// <summary>
        /// Per-line record pairing a device line with its list item, its top icon (null after the
        /// fifth line) and its position in lines.
        /// </summary>
        class Line
        {

            public CommunicationsListItem ListItem
            {
                get
                {
                    return listItem;
                }
                set
                {
                    listItem = value;
                }
            }

            public IMitaiLine DeviceLine
            {
                get
                {
                    return line;
                }
                set
                {
                    line = value;
                }
            }

            /// <summary>
            /// The top image may use the surface tint while the list image is always the
            /// flat-control tint, which is why two images are passed.
            /// </summary>
            public void SetIcon(Image topImage, Image listImage)
            {
                if (this.ListItem != null)
                {
                    this.ListItem.Icon = listImage;
                }
                if (this.TopIcon != null)
                {
                    this.TopIcon.Image = topImage;
                }
            }

            /// <summary>
            /// Hides or shows both the top icon, when there is one, and the list item.
            /// </summary>
            public void Show(bool show)
            {
                if (this.TopIcon != null)
                {
                    this.TopIcon.Visible = show;
                }
                this.listItem.Show(show);
            }

            public System.Windows.Forms.PictureBox TopIcon
            {
                get
                {
                    return topIcon;
                }
                set
                {
                    topIcon = value;
                }
            }

            /// <summary>
            /// Equals the line's position in lines and partyResolveJobs;
            /// OnContactsServicePIMChanged uses it to find the line's resolver job.
            /// </summary>
            public int Index
            {
                get
                {
                    return index;
                }
                set
                {
                    index = value;
                }
            }
            private CommunicationsListItem listItem;
            private IMitaiLine line;
            private System.Windows.Forms.PictureBox topIcon;
            private int index;
        }

        /// <summary>
        /// Receives the contact resolver's callback for one line and applies the result to that
        /// line through the shutter.
        /// </summary>
        class PartyResolverJob
        {
            private readonly Line line;
            private readonly CommunicationsShutter shutter;
            private Result result;

            public Result Result
            {
                get
                {
                    return this.result;
                }
                set
                {
                    this.result = value;
                }
            }

            public PartyResolverJob(Line line, CommunicationsShutter shutter, string phoneNumber)
            {
                this.shutter = shutter;
                this.line = line;
            }

            /// <summary>
            /// Hands the result to HandleContactResolved through App.MainUIThread.Execute, so the
            /// UI is updated on the main UI thread.
            /// </summary>
            internal void OnContactResolved(Result theResult)
            {
                App.MainUIThread.Execute(new ContactResolvedDelegate(HandleContactResolved), new object[] { theResult });
            }

            private delegate void ContactResolvedDelegate(SyriFen.YA3.ContactResolver.Result theResult);

            /// <summary>
            /// The result is applied only while the line's current first party still has the
            /// result's number, so a result for an earlier call is dropped.
            /// </summary>
            private void HandleContactResolved(Result theResult)
            {
                if (line.DeviceLine != null && line.DeviceLine.Call != null && line.DeviceLine.Call.CallData != null &&
                    line.DeviceLine.Call.CallData.Parties != null && line.DeviceLine.Call.CallData.Parties.Length > 0 &&
                    line.DeviceLine.Call.CallData.Parties[0].Number == theResult.Number)
                {
                    this.shutter.UpdateParticipantsInfo(line, line.DeviceLine.Call.CallData.Status, line.DeviceLine.Call.CallData.StatusDetail, theResult);
                    this.shutter.Update();
                }
            }

            /// <summary>
            /// Uses the same method group passed to ResolveParty, so this job's callback is removed
            /// from the resolver service.
            /// </summary>
            public void UnsubscribeContactResolverJob(ContactResolverService contactResolverService)
            {
                contactResolverService.Unsubscribe(this.OnContactResolved);

            }
        }

	}
}

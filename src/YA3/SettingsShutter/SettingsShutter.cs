/*
 * A docked settings panel that lets the user view and change their presence status, active call
 * forwarding profile, advisory message, Do Not Disturb and auto-answer. The constructor looks up
 * the shared services, reads the current state from them, and builds one SettingsListData per row
 * that an ArrayListViewController renders through a ListViewContainer. Combo box choices, icon
 * double-clicks and accelerated commands write changes back to the services or the telephony
 * device. Change events from those services refresh the rows, icons and tooltips. The disposed
 * flag and the unsubscribes in Dispose keep late events from touching controls that have been torn
 * down.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;

namespace SyriFen.YA3.SettingsShutter
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Reflection;
	using System.Resources;
	using System.Text;

	using SyriFen.Application;
	using SyriFen.Framework;
	using App = SyriFen.Framework.App;
	using SyriFen.Library;
	using SyriFen.Controls;
	using ResourceHelper = SyriFen.YA3.ResourceHelper; // SyriFen.Controls has an internal ResourceHelper of its own
	using SyriFen.Controls.Library;
	using SyriFen.Controls.Services;
	using SyriFen.Controls.ListViewControl;
	using SyriFen.Contacts;
	using SyriFen.Telephony;
	using SyriFen.Presence;
	using WiredRedService = SyriFen.Presence.WiredRedService;
	using SyriFen.YA3.Acceleration;

	/// <summary>
	/// Shutter window with three top icons for forwarding, Do Not Disturb and auto-answer, plus a
	/// list holding five settings rows: status, call forwarding, advisory, Do Not Disturb and
	/// auto-answer, in that order.
	/// </summary>
	public class SettingsShutter : ShutterWindow
	{
		/// <summary>
		/// Indices into App.FeatureTable. Each gates one row, its top icon, its tooltip and its
		/// toggle; Enabled decides whether the feature may be changed.
		/// </summary>
		private const int AutoAnswerFeature = 5;
		private const int DoNotDisturbFeature = 6;
		private const int CallForwardingFeature = 7;
		/// <summary>
		/// Unlike the others, this index is read through Available rather than Enabled, and it
		/// gates both the status row and the advisory row.
		/// </summary>
		private const int EditWorkgroupSettingFeature = 19;

		/// <summary>
		/// Set first thing in Dispose. Every event handler checks it so that callbacks arriving
		/// during or after teardown return without touching released controls or nulled services.
		/// </summary>
		private bool disposed = false;

		private AppSettingsService appSrv;
		private CallForwardProfilesService profileSrv;
		private ITelephonyService telephonySrv;
		private OfflineService offlineService;
		private WiredRedService.WiredRedService wiredRedService;
		private IdleService idleService;
		private AdvisoryMessageService advisoryMessageService;

		/// <summary>
		/// Device for the default extension on the configured switch. The Do Not Disturb and
		/// auto-answer state is read from it and written to it.
		/// </summary>
		private IDevice activeDevice;
		private ForwardProfile activeProfile;
		private ForwardProfileList profiles;
		private AdvisoryMessageHolder advisoryHolder;
		/// <summary>
		/// Localized display texts for the two fixed advisory choices. They sit in the advisory
		/// list like ordinary messages and are recognised by string equality when selected.
		/// </summary>
		private readonly string noAdvisoryMessageAdvisoryMessage;
		private readonly string useOutlookAdvisory;
		private EditAdvisoryForm editAdvisoryForm;

		/// <summary>
		/// Pairs a presence value with its localized label. ToString returns the label, so the
		/// status combo box shows the text while selection handlers read Status.
		/// </summary>
		private class PresenceStatus
		{
			private readonly SyriFen.Contacts.PresenceStatus status;
			private readonly string statusString;

			public PresenceStatus(SyriFen.Contacts.PresenceStatus status, string statusString)
			{
				this.status = status;
				this.statusString = statusString;
			}

			public SyriFen.Contacts.PresenceStatus Status
			{
				get { return status; }
			}

			public override string ToString()
			{
				return statusString;
			}
		}

		/// <summary>
		/// Fixed list of four choices in the order online, away, busy, appear offline. CycleStatus
		/// steps through it in this order.
		/// </summary>
		private readonly List<PresenceStatus> presenceStatuses;

		// Data
		private readonly SettingsListData statusRowData;
		private readonly SettingsListData autoAnswerRowData;
		private readonly SettingsListData callForwardRowData;
		private readonly SettingsListData dndRowData;
		private readonly SettingsListData advisoryRowData;

		// Controls
		private SyriFen.Controls.IconControl autoAnswerIcon;
		private SyriFen.Controls.IconControl dndIcon;
		private SyriFen.Controls.IconControl forwardIcon;
		private ListViewContainer listViewContainer1;
		private ArrayListViewController listViewController;

		// Localized strings
		private readonly ResourceManager rm;
		private string onStringValue;
		private string offStringValue;
		private string offlineMessage;
		private string notAvailableMessage;
		private string dndOnMessage;
		private string dndOffMessage;
		private string aaOnMessage;
		private string aaOffMessage;

		/// <summary>
		/// Copies of whether DnD and auto-answer may be used from the icons. EnableDisableControls
		/// clears them while unconditional forwarding is set, and the double-click handlers and
		/// tooltips respect them.
		/// </summary>
		private bool dndIconEnabled;
		private bool aaIconEnabled;

		// Methods
		public SettingsShutter()
		{
			// The designer code has to run first because the icons and list container it creates
			// are used by everything that follows.
			InitializeComponent();

			this.rm = ResourceHelper.GetResourceManager();

			LoadLocalizableStrings();

			// In the designer, sizing, state loading and capturing the icons' enabled flags are
			// skipped. Service setup still runs below.
			if (!DesignMode)
			{
				this.Height = 136;
				this.MaximumSize = new Size(500, 152);  // This needs resizing if another row becomes available
				this.dockablePanel.Height = this.Height - 4;
				listViewContainer1.Height = 86;  // This needs resizing if another row becomes available
				Text = yaGrabPanel1.DisplayName + " - " + LocalizationHelper.LoadString("productname", ResourceHelper.GetResourceManager()).Trim();

				LoadState();

				// Taken after LoadState so that the flags start from the icons' state as restored
				// by it.
				dndIconEnabled = dndIcon.Enabled;
				aaIconEnabled = autoAnswerIcon.Enabled;
			}

			// Must precede the device lookup, profile reads and LoadAdvisoryMessages, which all go
			// through the services fetched here.
			InitServices();

			this.activeDevice = telephonySrv.GetSwitch(appSrv.SwitchIP).GetDevice(appSrv.DefaultExtension);

			this.profiles = profileSrv.Profiles;
			this.activeProfile = profileSrv.ActiveProfile;
			// Both sentinel texts have to be loaded before LoadAdvisoryMessages, which inserts
			// them at the top of the advisory list.
			this.noAdvisoryMessageAdvisoryMessage = LocalizationHelper.LoadString("noadvisory", rm);
			this.useOutlookAdvisory = LocalizationHelper.LoadString("useOutlookAdvisory", rm);
			// Runs while advisoryRowData is still null. That is why LoadAdvisoryMessages only
			// assigns the row items when the row exists; the row takes its items from the holder
			// further down.
			LoadAdvisoryMessages();

			presenceStatuses = new List<PresenceStatus>(4);
			presenceStatuses.Add(new PresenceStatus(SyriFen.Contacts.PresenceStatus.online, LocalizationHelper.LoadString("messengeronline", rm)));
			presenceStatuses.Add(new PresenceStatus(SyriFen.Contacts.PresenceStatus.away, LocalizationHelper.LoadString("messengeraway", rm)));
			presenceStatuses.Add(new PresenceStatus(SyriFen.Contacts.PresenceStatus.busy, LocalizationHelper.LoadString("messengerbusy", rm)));
			presenceStatuses.Add(new PresenceStatus(SyriFen.Contacts.PresenceStatus.appearoffline, LocalizationHelper.LoadString("messengerappearoffline", rm)));


			// Defaults to online when there is no local contact or when the contact's status
			// matches none of the four choices.
			PresenceStatus activeStatus = presenceStatuses[0];
			// callRImage is the image that goes with the 'call R: <status>'
			Image callRImage = null;
			// statusImage is the image in the 'status' dropdown
			Image statusImage = null;
			IPresenceContact contact = this.wiredRedService.GetLocalContact();
			if (contact != null)
			{
				// The loop does not break, so on duplicate matches the last one wins. With four
				// distinct values at most one can match.
				foreach (PresenceStatus status in presenceStatuses)
				{
					if (status.Status == contact.PresenceStatus)
					{
						activeStatus = status;
					}
				}

				callRImage = wiredRedService.GetStatusImage(contact);
				statusImage = wiredRedService.GetStatusImageOverlay(contact);
			}

			// These three reads depend on activeDevice and activeProfile, which were set just
			// above.
			this.forwardIcon.On = Forward;
			this.dndIcon.On = DndOn;
			this.autoAnswerIcon.On = AutoAnswerOn;

			this.dndIcon.Color = (AppearanceService.Instance.SurfaceStyle == SurfaceStyle.BlackGlass) ? AppColors.Surface : AppColors.FlatArea;
			this.forwardIcon.Color = (AppearanceService.Instance.SurfaceStyle == SurfaceStyle.BlackGlass) ? AppColors.Surface : AppColors.FlatArea;
			this.autoAnswerIcon.Color = (AppearanceService.Instance.SurfaceStyle == SurfaceStyle.BlackGlass) ? AppColors.Surface : AppColors.FlatArea;
			// Removed in Dispose. Without that, the shared AppearanceService instance would keep
			// this control alive and would call it after disposal.
			AppearanceService.Instance.Change += new AppearanceService.AppearanceChanged(OnAppearanceServiceChanged);

			Assembly thisAssembly = Assembly.GetExecutingAssembly();

			ArrayList settings = new ArrayList(5);

			this.callForwardRowData = new SettingsListData();
			// The swap editable area will always be available, it's a per client thing
			bool swapEditable = App.FeatureTable[EditWorkgroupSettingFeature].Available;
			statusRowData = new SettingsListData();
			statusRowData.IconOn = true;
			statusRowData.Items = new ArrayList(presenceStatuses);
			statusRowData.ActiveItem = activeStatus;
			if (callRImage != null)
			{
				statusRowData.OnImage = callRImage;
				this.callForwardRowData.OffImage = callRImage;
			}
			if (statusImage != null)
			{
				statusRowData.Overlay = statusImage;
			}
			statusRowData.Label = LocalizationHelper.LoadString("status", rm);
			statusRowData.OnOffComboBox = false;
			statusRowData.RowType = SettingsRowTypes.status;
			statusRowData.Enabled = swapEditable;
			settings.Add(statusRowData);

			// If either is null, the row keeps its defaults, and EnableDisableControls at the end
			// of the constructor leaves the DnD and auto-answer rows as they are.
			if (profiles != null)
			{
				callForwardRowData.Items = profiles;
			}
			if (activeProfile != null)
			{
				callForwardRowData.ActiveItem = activeProfile;
			}
			callForwardRowData.IconOn = Forward;
			callForwardRowData.Label = LocalizationHelper.LoadString("callforwardingprofile", rm);
			callForwardRowData.OnImage = Gfx.LoadImage(thisAssembly, "SyriFen.YA3.Resources.icon_call_forwarding_on.gif");
			callForwardRowData.OffImage = Gfx.LoadImage(thisAssembly, "SyriFen.YA3.Resources.icon_call_forwarding_off.gif");
			callForwardRowData.Editable = true;
			callForwardRowData.LastItem = LocalizationHelper.LoadString("edit", rm);
			callForwardRowData.OnOffComboBox = false;
			callForwardRowData.RowType = SettingsRowTypes.callForward;
			callForwardRowData.Enabled = App.FeatureTable[CallForwardingFeature].Enabled;
			callForwardRowData.AllowClickOnDisabled = false;
			settings.Add(callForwardRowData);

			this.advisoryRowData = new SettingsListData();
			advisoryRowData.Items = new ArrayList(this.advisoryHolder.AdvisoryMessages);
			// A placeholder only. UpdateActiveAdvisoryMessage below replaces it with the item
			// matching the service's current advisory.
			advisoryRowData.ActiveItem = noAdvisoryMessageAdvisoryMessage;
			advisoryRowData.Label = LocalizationHelper.LoadString("advisory", rm);
			advisoryRowData.Editable = true;
			advisoryRowData.LastItem = LocalizationHelper.LoadString("newadvisory", rm);
			advisoryRowData.OnOffComboBox = false;
			advisoryRowData.RowType = SettingsRowTypes.advisory;
			advisoryRowData.Enabled = swapEditable;
			settings.Add(advisoryRowData);

			// The DnD and auto-answer rows share this one list instance as their items.
			ArrayList onOffArrayList = new ArrayList(2);
			onOffArrayList.Add(this.onStringValue);
			onOffArrayList.Add(this.offStringValue);

			this.dndRowData = new SettingsListData();
			dndRowData.IconOn = DndOn;
			dndRowData.Items = onOffArrayList;
			dndRowData.Label = LocalizationHelper.LoadString("donotdisturb", rm);
			dndRowData.OnImage = Gfx.LoadImage(thisAssembly, "SyriFen.YA3.Resources.icon_dnd_on.gif");
			dndRowData.OffImage = Gfx.LoadImage(thisAssembly, "SyriFen.YA3.Resources.icon_dnd_off.gif");
			dndRowData.RowType = SettingsRowTypes.dnd;
			dndRowData.Enabled = App.FeatureTable[DoNotDisturbFeature].Enabled;
			settings.Add(dndRowData);

			this.autoAnswerRowData = new SettingsListData();
			autoAnswerRowData.IconOn = AutoAnswerOn;
			autoAnswerRowData.Items = onOffArrayList;
			autoAnswerRowData.Label = LocalizationHelper.LoadString("autoanswer", rm);
			autoAnswerRowData.OnImage = Gfx.LoadImage(thisAssembly, "SyriFen.YA3.Resources.icon_autoanswer_on.gif");
			autoAnswerRowData.OffImage = Gfx.LoadImage(thisAssembly, "SyriFen.YA3.Resources.icon_autoanswer_off.gif");
			autoAnswerRowData.RowType = SettingsRowTypes.autoAnswer;
			autoAnswerRowData.Enabled = App.FeatureTable[AutoAnswerFeature].Enabled;
			settings.Add(autoAnswerRowData);

			// Must exist before SetEnabledState and UpdateActiveAdvisoryMessage, because both end
			// with listViewController.UpdateView.
			listViewController = new ArrayListViewController();
			listViewController.RowData = settings;

			SetEnabledState();
			UpdateActiveAdvisoryMessage();

			this.idleService.TimeToIdle = new TimeSpan(0, this.appSrv.MinutesToIdle, 0);
			this.idleService.Enabled = true;

			// Subscriptions are made only after every row and the controller exist, so a handler
			// fired right away finds them populated.
			InitEventSubscriptions();

			// Hooked before the container is added as a view, so the RowAdded events raised while
			// the rows are created wire up each SettingsListItem.
			AttachToList();
			listViewContainer1.RowType = typeof(SettingsListItem);
			// Updates are paused while the view is configured and attached. A single UpdateView
			// then draws the finished list.
			listViewController.DisableViewUpdates();
			listViewController.SelectionMode = SelectionMode.SingleSelection;
			listViewController.TopRow = 0;
			listViewController.AddView(listViewContainer1);
			listViewController.EnableViewUpdates();
			listViewController.UpdateView();

			// Applied last so that an active profile with an unconditional destination disables
			// the DnD and auto-answer rows before the user interacts.
			EnableDisableControls(this.activeProfile);
		}

		/// <summary>
		/// Recomputes the icon background for the new surface style, using the same BlackGlass rule
		/// as the constructor, then repaints.
		/// </summary>
		private void OnAppearanceServiceChanged()
		{
			AppColor background = (AppearanceService.Instance.SurfaceStyle == SurfaceStyle.BlackGlass) ? AppColors.Surface : AppColors.FlatArea;
			dndIcon.Color = background;
			forwardIcon.Color = background;
			autoAnswerIcon.Color = background;

			Refresh();
		}

		/// <summary>
		/// Each subscription is removed before its reference is nulled. The null checks let a
		/// second call pass through safely.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			this.disposed = true;

			if (disposing)
			{
				// A new delegate instance removes the handler because delegates compare equal by
				// target and method.
				AppearanceService.Instance.Change -= new AppearanceService.AppearanceChanged(OnAppearanceServiceChanged);

				if (profileSrv != null)
				{
					profileSrv.Changed -= new CallForwardProfilesService.CallForwardProfilesChangedEventHandler(OnProfileSrvChanged);
				}
				profileSrv = null;

				if (activeDevice != null)
				{
					activeDevice.DndChanged -= new EventHandler(OnActiveDeviceOnDND);
					activeDevice.AutoAnswerChanged -= new EventHandler(OnActiveDeviceOnAutoAnswer);
					activeDevice = null;
				}

				if (forwardIcon != null)
				{
					forwardIcon.Click -= new EventHandler(OnIconClick);
					forwardIcon.DoubleClick -= new EventHandler(OnCFIconDoubleClick);
					forwardIcon.Dispose();
					forwardIcon = null;
				}

				if (dndIcon != null)
				{
					dndIcon.Click -= new EventHandler(OnIconClick);
					dndIcon.DoubleClick -= new EventHandler(OnDndIconDoubleClick);
					dndIcon.Dispose();
					dndIcon = null;
				}

				if (autoAnswerIcon != null)
				{
					autoAnswerIcon.Click -= new EventHandler(OnIconClick);
					autoAnswerIcon.DoubleClick -= new EventHandler(OnAaIconDoubleClick);
					autoAnswerIcon.Dispose();
					autoAnswerIcon = null;
				}

				if (offlineService != null)
				{
					offlineService.Change -= new OfflineService.OfflineChanged(OnOfflineServiceChanged);
					offlineService = null;
				}

				if (appSrv != null)
				{
					appSrv.Changed -= new AppSettingsService.AppSettingsChangedEventHandler(OnAppSettingsChanged);
					appSrv = null;
				}

				if (wiredRedService != null)
				{
					wiredRedService.MyStatusChanged -= new StatusChangeHandler(OnWiredRedServiceMyStatusChanged);
					wiredRedService = null;
				}

				if (idleService != null)
				{
					idleService.UserIdle -= new EventHandler(OnIdleServiceUserIdle);
					idleService.UserActive -= new EventHandler(OnIdleServiceUserActive);
					idleService = null;
				}

				if (listViewController != null)
				{
					listViewController.Dispose();
					listViewController = null;
				}

				// DetachFromList must run while listViewContainer1 is still set, because it reads
				// the field.
				if (this.listViewContainer1 != null)
				{
					DetachFromList();
					this.listViewContainer1.Dispose();
					this.listViewContainer1 = null;
				}

				if (editAdvisoryForm != null)
				{
					// Unhooked before Close so that OnEditAdvisoryFormDisposed, which nulls this
					// field, does not run during the close.
					editAdvisoryForm.Disposed -= new EventHandler(OnEditAdvisoryFormDisposed);
					editAdvisoryForm.Close();
					editAdvisoryForm = null;
				}
			}

			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SettingsShutter));
			this.forwardIcon = new SyriFen.Controls.IconControl();
			this.dndIcon = new SyriFen.Controls.IconControl();
			this.autoAnswerIcon = new SyriFen.Controls.IconControl();
			this.listViewContainer1 = new ListViewContainer();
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
			this.yaGrabPanel1.Controls.Add(this.listViewContainer1);
			this.yaGrabPanel1.Controls.Add(this.autoAnswerIcon);
			this.yaGrabPanel1.Controls.Add(this.dndIcon);
			this.yaGrabPanel1.Controls.Add(this.forwardIcon);
			this.yaGrabPanel1.Controls.Add(this.shutterControl1);
			resources.ApplyResources(this.yaGrabPanel1, "yaGrabPanel1");
			this.yaGrabPanel1.DisplayNameX = 29;
			this.yaGrabPanel1.HasGrabHandleOnLeftSide = true;
			this.yaGrabPanel1.Name = "yaGrabPanel1";
			this.yaGrabPanel1.Controls.SetChildIndex(this.shutterControl1, 0);
			this.yaGrabPanel1.Controls.SetChildIndex(this.forwardIcon, 0);
			this.yaGrabPanel1.Controls.SetChildIndex(this.dndIcon, 0);
			this.yaGrabPanel1.Controls.SetChildIndex(this.autoAnswerIcon, 0);
			this.yaGrabPanel1.Controls.SetChildIndex(this.listViewContainer1, 0);
			// 
			// dockablePanel
			// 
			this.dockablePanel.HelpString = "CallRSettings.html";
			resources.ApplyResources(this.dockablePanel, "dockablePanel");
			// 
			// forwardIcon
			// 
			resources.ApplyResources(this.forwardIcon, "forwardIcon");
			this.forwardIcon.BackColor = System.Drawing.Color.Transparent;
			this.forwardIcon.Color = null;
			this.forwardIcon.Cursor = System.Windows.Forms.Cursors.Hand;
			this.forwardIcon.Name = "forwardIcon";
			this.forwardIcon.OffImage = ((System.Drawing.Image)(resources.GetObject("forwardIcon.OffImage")));
			this.forwardIcon.On = false;
			this.forwardIcon.OnImage = ((System.Drawing.Image)(resources.GetObject("forwardIcon.OnImage")));
			this.forwardIcon.TabStop = false;
			this.forwardIcon.DoubleClick += new System.EventHandler(this.OnCFIconDoubleClick);
			this.forwardIcon.Click += new System.EventHandler(this.OnIconClick);
			// 
			// dndIcon
			// 
			resources.ApplyResources(this.dndIcon, "dndIcon");
			this.dndIcon.BackColor = System.Drawing.Color.Transparent;
			this.dndIcon.Color = null;
			this.dndIcon.Cursor = System.Windows.Forms.Cursors.Hand;
			this.dndIcon.Name = "dndIcon";
			this.dndIcon.OffImage = ((System.Drawing.Image)(resources.GetObject("dndIcon.OffImage")));
			this.dndIcon.On = false;
			this.dndIcon.OnImage = ((System.Drawing.Image)(resources.GetObject("dndIcon.OnImage")));
			this.dndIcon.TabStop = false;
			this.dndIcon.DoubleClick += new System.EventHandler(this.OnDndIconDoubleClick);
			this.dndIcon.Click += new System.EventHandler(this.OnIconClick);
			// 
			// autoAnswerIcon
			// 
			resources.ApplyResources(this.autoAnswerIcon, "autoAnswerIcon");
			this.autoAnswerIcon.BackColor = System.Drawing.Color.Transparent;
			this.autoAnswerIcon.Color = null;
			this.autoAnswerIcon.Cursor = System.Windows.Forms.Cursors.Hand;
			this.autoAnswerIcon.Name = "autoAnswerIcon";
			this.autoAnswerIcon.OffImage = ((System.Drawing.Image)(resources.GetObject("autoAnswerIcon.OffImage")));
			this.autoAnswerIcon.On = false;
			this.autoAnswerIcon.OnImage = ((System.Drawing.Image)(resources.GetObject("autoAnswerIcon.OnImage")));
			this.autoAnswerIcon.TabStop = false;
			this.autoAnswerIcon.DoubleClick += new System.EventHandler(this.OnAaIconDoubleClick);
			this.autoAnswerIcon.Click += new System.EventHandler(this.OnIconClick);
			// 
			// listViewContainer1
			// 
			this.listViewContainer1.AllowDrop = true;
			this.listViewContainer1.AllowMultiItemDragDrop = false;
			resources.ApplyResources(this.listViewContainer1, "listViewContainer1");
			this.listViewContainer1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(248)))), ((int)(((byte)(161)))), ((int)(((byte)(114)))));
			this.listViewContainer1.Controller = null;
			this.listViewContainer1.DefaultColorScheme = true;
			this.listViewContainer1.DisableScrolling = false;
			this.listViewContainer1.EverAllowTabStop = false;
			this.listViewContainer1.GridLineColor = System.Drawing.Color.FromArgb(((int)(((byte)(246)))), ((int)(((byte)(245)))), ((int)(((byte)(242)))));
			this.listViewContainer1.GridLines = true;
			this.listViewContainer1.IsDragSource = false;
			this.listViewContainer1.Name = "listViewContainer1";
			this.listViewContainer1.RowColor = System.Drawing.Color.FromArgb(((int)(((byte)(239)))), ((int)(((byte)(235)))), ((int)(((byte)(222)))));
			this.listViewContainer1.RowCount = 0;
			this.listViewContainer1.RowHeight = 19;
			this.listViewContainer1.RowType = null;
			this.listViewContainer1.ScrollingEnabled = true;
			this.listViewContainer1.TopIndex = 0;
			// 
			// SettingsShutter
			// 
			resources.ApplyResources(this, "$this");
			this.Name = "SettingsShutter";
			this.ExpandCollapse += new System.EventHandler(this.OnExpandCollapse);
			this.yaGrabPanel1.ResumeLayout(false);
			this.dockablePanel.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Must run before the tooltip keys are built, because those keys append the loaded on and
		/// off texts to a prefix.
		/// </summary>
		private void LoadLocalizableStrings()
		{
			this.onStringValue = LocalizationHelper.LoadString("on", rm);
			this.offStringValue = LocalizationHelper.LoadString("off", rm);

			this.offlineMessage = LocalizationHelper.LoadString("tooltipofflinesettings", rm);
			this.notAvailableMessage = LocalizationHelper.LoadString("tooltipnotavailable", rm);
			this.dndOnMessage = LocalizationHelper.LoadString("tooltipdnd%%" + this.onStringValue, rm);
			this.dndOffMessage = LocalizationHelper.LoadString("tooltipdnd%%" + this.offStringValue, rm);
			this.aaOnMessage = LocalizationHelper.LoadString("tooltipautoanswer%%" + this.onStringValue, rm);
			this.aaOffMessage = LocalizationHelper.LoadString("tooltipautoanswer%%" + this.offStringValue, rm);
		}

		private void AttachToList()
		{
			this.listViewContainer1.RowAdded += new ListViewRowEventHandler(ListRowAddedHandler);
			this.listViewContainer1.RowRemoved += new ListViewRowEventHandler(ListRowRemovedHandler);
		}

		private void DetachFromList()
		{
			this.listViewContainer1.RowAdded -= new ListViewRowEventHandler(ListRowAddedHandler);
			this.listViewContainer1.RowRemoved -= new ListViewRowEventHandler(ListRowRemovedHandler);
		}

		/// <summary>
		/// Each row control created by the container is wired here so that combo selections, the
		/// trailing edit item and drop-down state reach this shutter. ListRowRemovedHandler undoes
		/// the same three subscriptions.
		/// </summary>
		private void ListRowAddedHandler(object sender, ListViewRowEventArgs e)
		{
			// We need to be able to get a handle to the combo box when we show it
			SettingsListItem control = e.RowControl.Control as SettingsListItem;
			if (control != null)
			{
				control.Selected += new SettingsListItem.SelectedHandler(RowComboBoxSelection);
				control.LastItemSelected += new SettingsListItem.LastItemSelectedHandler(RowComboBoxEditSelection);
				control.OnComboBoxDropDownChanged += new SettingsListItem.DropDownAction(UpdateListContainerScrolling);
			}
		}

		private void ListRowRemovedHandler(object sender, ListViewRowEventArgs e)
		{
			SettingsListItem control = e.RowControl.Control as SettingsListItem;
			if (control != null)
			{
				control.Selected -= new SettingsListItem.SelectedHandler(RowComboBoxSelection);
				control.LastItemSelected -= new SettingsListItem.LastItemSelectedHandler(RowComboBoxEditSelection);
				control.OnComboBoxDropDownChanged -= new SettingsListItem.DropDownAction(UpdateListContainerScrolling);
			}
		}

		/// <summary>
		/// The container's scrolling is turned off while a row's combo box list is dropped down,
		/// and turned back on when it closes.
		/// </summary>
		private void UpdateListContainerScrolling(bool droppedDown)
		{
			listViewContainer1.ScrollingEnabled = !droppedDown;
		}

		/// <summary>
		/// Each service is looked up by its type's full name and cast, so an entry of another type
		/// throws InvalidCastException. The telephony entry is registered under TelephonyService
		/// but used through ITelephonyService.
		/// </summary>
		private void InitServices()
		{
			this.profileSrv = (CallForwardProfilesService)App.ServiceRegistry.Lookup(typeof(CallForwardProfilesService).FullName);
			this.telephonySrv = (ITelephonyService)App.ServiceRegistry.Lookup(typeof(TelephonyService).FullName);
			this.appSrv = (AppSettingsService)App.ServiceRegistry.Lookup(typeof(AppSettingsService).FullName);
			this.offlineService = (OfflineService)App.ServiceRegistry.Lookup(typeof(OfflineService).FullName);
			// The presence service is reached through the client service registered in the
			// registry rather than looked up directly.
			this.wiredRedService = ((WiredRedService.WiredRedClientService)App.ServiceRegistry.Lookup(typeof(WiredRedService.WiredRedClientService).FullName)).WiredRedService;
			this.idleService = (IdleService)App.ServiceRegistry.Lookup(typeof(IdleService).FullName);
			this.advisoryMessageService = (AdvisoryMessageService)App.ServiceRegistry.Lookup(typeof(AdvisoryMessageService).FullName);
		}

		/// <summary>
		/// Each subscription needs its service or the device to be non-null. Dispose removes them.
		/// </summary>
		private void InitEventSubscriptions()
		{
			this.profileSrv.Changed += new CallForwardProfilesService.CallForwardProfilesChangedEventHandler(OnProfileSrvChanged);
			this.offlineService.Change += new OfflineService.OfflineChanged(OnOfflineServiceChanged);
			this.activeDevice.DndChanged += new EventHandler(OnActiveDeviceOnDND);
			this.activeDevice.AutoAnswerChanged += new EventHandler(OnActiveDeviceOnAutoAnswer);
			this.appSrv.Changed += new AppSettingsService.AppSettingsChangedEventHandler(OnAppSettingsChanged);
			this.wiredRedService.MyStatusChanged += new StatusChangeHandler(OnWiredRedServiceMyStatusChanged);
			this.idleService.UserIdle += new EventHandler(OnIdleServiceUserIdle);
			this.idleService.UserActive += new EventHandler(OnIdleServiceUserActive);
			this.advisoryMessageService.Changed += new AdvisoryMessageService.AdvisoryMessageChangedEventHandler(OnAdvisoryMessageServiceChanged);
		}

		/// <summary>
		/// Opens the call forwarding profiles property sheet through the action list, with this
		/// shutter as the source and no arguments.
		/// </summary>
		private void Edit()
		{
			ActionListService als = (ActionListService)App.ServiceRegistry.Lookup(typeof(ActionListService).FullName);
			als.ExecuteAction("ShowCallForwardProfilesPropertySheet", this, new object[0]);
		}

		/// <summary>
		/// Brings every visual to the current offline state. Offline: the status image is cleared,
		/// all three icons show off, the advisory row cannot be edited, and every tooltip becomes
		/// the offline text. Online: the status images are refreshed from the presence service and
		/// each icon's tooltip is chosen by feature availability and the current state.
		/// </summary>
		private void SetEnabledState()
		{
			bool offline = this.offlineService.GetOffline();

			if (offline)
			{
				this.statusRowData.OnImage = null;
			}
			else
			{
				// Images are assigned only when non-null, so a missing image keeps the previous
				// one rather than blanking the row.
				Image callRImage = wiredRedService.GetStatusImage(wiredRedService.GetLocalContact());
				if (callRImage != null)
				{
					this.statusRowData.OnImage = statusRowData.OffImage = callRImage;
				}

				Image statusImage = wiredRedService.GetStatusImageOverlay(wiredRedService.GetLocalContact());
				if (statusImage != null)
				{
					this.statusRowData.Overlay = statusImage;
				}
			}

			this.autoAnswerIcon.On = (!offline ? AutoAnswerOn : false);
			this.dndIcon.On = (!offline ? DndOn : false);
			this.forwardIcon.On = (!offline ? Forward : false);

			this.advisoryRowData.Editable = !offline;

			if (offline)
			{
				SyriFen.Controls.ToolTips.SetToolTip(yaGrabPanel1, this.offlineMessage);
				SyriFen.Controls.ToolTips.SetToolTip(forwardIcon, this.offlineMessage);
				SyriFen.Controls.ToolTips.SetToolTip(dndIcon, this.offlineMessage);
				SyriFen.Controls.ToolTips.SetToolTip(autoAnswerIcon, this.offlineMessage);
			}
			else
			{
				SyriFen.Controls.ToolTips.SetToolTip(yaGrabPanel1, string.Empty);

				if (App.FeatureTable[CallForwardingFeature].Enabled)
				{
					// The tooltip resource key is built from a fixed prefix plus the active
					// profile's string form.
					SyriFen.Controls.ToolTips.SetToolTip(forwardIcon, LocalizationHelper.LoadString("tooltipactivecallforwarding%%" + this.activeProfile, rm));
				}
				else
				{
					SyriFen.Controls.ToolTips.SetToolTip(forwardIcon, this.notAvailableMessage);					
				}

				// DnD and auto-answer also fall back to "not available" while unconditional
				// forwarding has disabled them.
				if (App.FeatureTable[DoNotDisturbFeature].Enabled && dndIconEnabled)
				{
					SyriFen.Controls.ToolTips.SetToolTip(dndIcon, (DndOn ? dndOnMessage : dndOffMessage));
				}
				else
				{					
					SyriFen.Controls.ToolTips.SetToolTip(dndIcon, this.notAvailableMessage);
				}

				if (App.FeatureTable[AutoAnswerFeature].Enabled && aaIconEnabled)
				{
					SyriFen.Controls.ToolTips.SetToolTip(autoAnswerIcon, AutoAnswerOn ? aaOnMessage : aaOffMessage);
				}
				else
				{
					SyriFen.Controls.ToolTips.SetToolTip(autoAnswerIcon, this.notAvailableMessage);
				}
			}

			UpdateTopIconCursors();
			this.listViewController.UpdateView();
		}

		/// <summary>
		/// When collapsed, all icons show the hand cursor because a click expands the shutter. When
		/// expanded, an icon gets the default cursor if offline or its feature is disabled;
		/// otherwise its cursor keeps its current value.
		/// </summary>
		private void UpdateTopIconCursors()
		{
			if (this.Collapsed)
			{
				this.forwardIcon.Cursor = Cursors.Hand;
				this.dndIcon.Cursor = Cursors.Hand;
				this.autoAnswerIcon.Cursor = Cursors.Hand;
				return;
			}

			if (this.offlineService.GetOffline() || !App.FeatureTable[CallForwardingFeature].Enabled)
			{
				this.forwardIcon.Cursor = Cursors.Default;
			}

			if (this.offlineService.GetOffline() || !App.FeatureTable[DoNotDisturbFeature].Enabled)
			{
				this.dndIcon.Cursor = Cursors.Default;
			}
			
			if (this.offlineService.GetOffline() || !App.FeatureTable[AutoAnswerFeature].Enabled)
			{
				this.autoAnswerIcon.Cursor = Cursors.Default;
			}
		}

		/// <summary>
		/// Handles a choice made in a row's combo box. The sender must be a row control whose data
		/// wraps a SettingsListData, and the row type decides what arg is: a ForwardProfile, an
		/// advisory string, a PresenceStatus, or, for DnD and auto-answer, a boxed bool.
		/// </summary>
		private void RowComboBoxSelection(object sender, object arg)
		{
			if (this.disposed)
			{
				return;
			}

			IRowControl row = sender as IRowControl;
			if (row == null)
			{
				return;
			}

			IRowData data = row.Data;
			if (data == null)
			{
				return;
			}

			SettingsListData sld = data.Data as SettingsListData;
			if (sld == null)
			{
				return;
			}

			lock (this)
			{
				if (sld.RowType == SettingsRowTypes.callForward)
				{
					ForwardProfile profile = arg as ForwardProfile;
					
					// Choosing the profile that is already active does nothing, which avoids a
					// redundant set on the profile service.
					if (this.activeProfile == profile)
					{
						return;
					}
					
					this.profileSrv.SetActiveProfile(profile);
					
					EnableDisableControls(profile);
				}
				else if (sld.RowType == SettingsRowTypes.advisory)
				{
					string advisory = arg as string;

					// Matching is by string value, so a stored message whose text equals one of
					// the two sentinel labels is treated as that sentinel.
					if (advisory == this.noAdvisoryMessageAdvisoryMessage)
					{
						this.advisoryMessageService.SetAdvisory(AdvisoryType.NoAdvisory);
					}
					else if (advisory == this.useOutlookAdvisory)
					{
						this.advisoryMessageService.SetAdvisory(AdvisoryType.OutlookCalendar);
					}
					else
					{
						this.advisoryMessageService.SetAdvisory(advisory);
					}
				}
				else if (sld.RowType == SettingsRowTypes.status)
				{
					PresenceStatus status = arg as PresenceStatus;

					if (status != null)
					{
						// A false return from SetStatus means the presence service rejected the
						// change. A modal message reports it and the row is then refreshed from
						// the contact's actual status.
						if (!this.wiredRedService.SetStatus(status.Status))
						{
							MessageHelper.ShowModalMessage("setstatusfailed", "setstatusfailed", "unabletosetstatus", string.Empty, rm);
						}
					}

					// The status icon shows as on for every choice except appear offline.
					sld.IconOn = status.Status != SyriFen.Contacts.PresenceStatus.appearoffline;

					// Update the now status
					IPresenceContact contact = wiredRedService.GetLocalContact();
					if (contact != null)
					{
						UpdateMessengerStatus(contact);
					}					
				}
				else if (sld.RowType == SettingsRowTypes.dnd)
				{
					UpdateDND((bool)arg);
				}
				else if (sld.RowType == SettingsRowTypes.autoAnswer)
				{
					UpdateAutoAnswer((bool)arg);
				}
			}
		}

		/// <summary>
		/// A profile whose unconditional destination number is the empty string leaves DnD and
		/// auto-answer usable. Any other number disables both rows and both icons. A null profile
		/// leaves all four flags as they were.
		/// </summary>
		private void EnableDisableControls(ForwardProfile profile)
		{
			if (profile != null)
			{
				if (profile.UnconditionalDestination.Number.Equals(""))
				{
					this.autoAnswerRowData.Enabled = true;
					this.dndRowData.Enabled = true;
					this.dndIconEnabled = true;
					this.aaIconEnabled = true;
				}
				else
				{
					this.autoAnswerRowData.Enabled = false;
					this.dndRowData.Enabled = false;
					this.dndIconEnabled = false;
					this.aaIconEnabled = false;
				}
			}
		}

		/// <summary>
		/// Runs when the trailing item is chosen: "edit" on the forwarding row opens the profile
		/// sheet, and "new advisory" on the advisory row opens the edit form.
		/// </summary>
		private void RowComboBoxEditSelection(object sender, EventArgs args)
		{
			if (this.disposed)
			{
				return;
			}

			IRowControl row = sender as IRowControl;
			if (row == null)
			{
				return;
			}

			IRowData data = row.Data;
			if (data == null)
			{
				return;
			}

			SettingsListData sld = data.Data as SettingsListData;

			lock (this)
			{
				if (sld != null && sld.RowType == SettingsRowTypes.callForward)
				{
					Edit();
				}
				else if (sld != null && sld.RowType == SettingsRowTypes.advisory)
				{
					// Only one edit form exists at a time. While it is open, a second request
					// activates it instead of creating another one.
					if (this.editAdvisoryForm == null)
					{
						this.editAdvisoryForm = new EditAdvisoryForm();
						this.editAdvisoryForm.Disposed += new EventHandler(OnEditAdvisoryFormDisposed);
						this.editAdvisoryForm.Show();
						this.editAdvisoryForm.BringToFront();
					}
					else
					{
						this.editAdvisoryForm.Activate();
					}
				}
			}
		}

		/// <summary>
		/// Only the device is written here. The icon and row refresh in UpdateDNDDisplay when the
		/// device raises DndChanged.
		/// </summary>
		private void UpdateDND(bool on)
		{
			this.activeDevice.DND = on;
		}

		private void UpdateAutoAnswer(bool on)
		{
			this.activeDevice.AutoAnswer = on;
		}

		private void UpdateAutoAnswerDisplay()
		{
			// The chained assignment keeps the top icon and the row showing the same value.
			this.autoAnswerIcon.On = this.autoAnswerRowData.IconOn = AutoAnswerOn;
			SyriFen.Controls.ToolTips.SetToolTip(this.autoAnswerIcon, AutoAnswerOn ? aaOnMessage : aaOffMessage);
			this.listViewController.UpdateView();
		}

		private void UpdateDNDDisplay()
		{
			this.dndIcon.On = this.dndRowData.IconOn = DndOn;
			SyriFen.Controls.ToolTips.SetToolTip(this.dndIcon, (DndOn ? dndOnMessage : dndOffMessage));
			this.listViewController.UpdateView();
		}

		/// <summary>
		/// Reloads the advisory list from the service, drops empty entries, and puts the two
		/// sentinels first. Example: ["a", "", "", "b"] loses both blanks, since the index only
		/// advances on a kept entry, and ends as [no advisory, use Outlook, "a", "b"].
		/// </summary>
		private void LoadAdvisoryMessages()
		{
			this.advisoryHolder = advisoryMessageService.GetAdvisoryInfo();

			List<string> messages = this.advisoryHolder.AdvisoryMessages;
			// Remove empty messages
			for (int i = 0; i < messages.Count; )
			{
				if (messages[i].Length <= 0)
				{
					messages.RemoveAt(i);
				}
				else
				{
					++i;
				}
			}

			messages.Insert(0, this.noAdvisoryMessageAdvisoryMessage);
			messages.Insert(1, this.useOutlookAdvisory);

			if (this.advisoryRowData != null)
			{
				this.advisoryRowData.Items = new ArrayList(messages);
			}
		}

		/// <summary>
		/// Converts the service's advisory type into the item to show: each special type maps to
		/// its sentinel text, and any other type shows the holder's active message.
		/// </summary>
		private void UpdateActiveAdvisoryMessage()
		{
			AdvisoryMessageHolder holder = advisoryMessageService.GetAdvisoryInfo();

			string activeMessage;
			if (holder.Type == AdvisoryType.NoAdvisory)
			{
				activeMessage = this.noAdvisoryMessageAdvisoryMessage;
			}
			else if (holder.Type == AdvisoryType.OutlookCalendar)
			{
				activeMessage = this.useOutlookAdvisory;
			}
			else
			{
				activeMessage = holder.ActiveMessage;
			}

			this.advisoryRowData.ActiveItem = activeMessage;
			this.listViewController.UpdateView();
		}

		/// <summary>
		/// Profile changes are ignored while call forwarding is disabled or the client is offline.
		/// Otherwise the row items, active profile, icon, row enabling and tooltips are all
		/// refreshed from the service.
		/// </summary>
		private void OnProfileSrvChanged(object sender, CallForwardProfilesChangedEventArgs args)
		{
			lock (this)
			{
				if (this.disposed)
				{
					return;
				}

				if (!App.FeatureTable[CallForwardingFeature].Enabled)
				{
					return;
				}

				if (this.offlineService.GetOffline())
				{
					return;
				}

				this.profiles = profileSrv.Profiles;
				this.activeProfile = profileSrv.ActiveProfile;

				this.callForwardRowData.Items = profiles;
				this.callForwardRowData.ActiveItem = activeProfile;
				this.callForwardRowData.IconOn = Forward;
				EnableDisableControls(this.activeProfile);
				SetEnabledState();
				this.listViewController.UpdateView();
			}
		}

		/// <summary>
		/// Any failure is logged under this class's name and then rethrown to the device's event
		/// raiser.
		/// </summary>
		private void OnActiveDeviceOnDND(object sender, System.EventArgs e)
		{
			lock (this)
			{
				try
				{
					if (this.disposed)
					{
						return;
					}

					UpdateDNDDisplay();
				}
				catch (Exception exc)
				{
					Log.LogError("SettingsShutter", "ActiveDeviceOnDnd", exc);
					throw;
				}
			}
		}

		private void OnActiveDeviceOnAutoAnswer(object sender, System.EventArgs e)
		{
			lock (this)
			{
				try
				{
					if (this.disposed)
					{
						return;
					}

					UpdateAutoAnswerDisplay();
				}
				catch (Exception exc)
				{
					Log.LogError("SettingsShutter", "OnActiveDeviceOnAutoAnswer", exc);
					throw;
				}
			}
		}

		private void OnAppSettingsChanged(object sender, AppSettingsChangedEventArgs args)
		{
			if (this.disposed)
			{
				return;
			}

			lock (this)
			{
				// The idle timeout is rebuilt only when the setting differs from the current
				// Minutes component, and the advisory row is then refreshed as well.
				if (this.idleService.TimeToIdle.Minutes != this.appSrv.MinutesToIdle)
				{
					this.idleService.TimeToIdle = new TimeSpan(0, this.appSrv.MinutesToIdle, 0);
				}

				try
				{
					UpdateActiveAdvisoryMessage();
				}
				catch (Exception exc)
				{
					Log.LogError("SettingsShutter", "OnAppSettingsChanged", exc);
					throw;
				}
			}
		}

		private void OnWiredRedServiceMyStatusChanged(object sender, SyriFen.Presence.StatusChangeEventArgs args)
		{
			if (this.disposed)
			{
				return;
			}

			// Status events with no args or no contact change nothing.
			if (this.statusRowData != null && args != null && args.contact != null)
			{
				UpdateMessengerStatus(args.contact);
			}
		}

		/// <summary>
		/// Idling moves only an online user to away, and UserActive moves only away back to online.
		/// Busy and appear offline are never changed by idleness.
		/// </summary>
		private void OnIdleServiceUserIdle(object sender, EventArgs e)
		{
			if (this.disposed)
			{
				return;
			}

			if (wiredRedService.GetLocalContact() != null && wiredRedService.GetLocalContact().PresenceStatus == SyriFen.Contacts.PresenceStatus.online)
			{
				wiredRedService.SetStatus(SyriFen.Contacts.PresenceStatus.away);
			}
		}

		private void OnIdleServiceUserActive(object sender, EventArgs e)
		{
			if (this.disposed)
			{
				return;
			}

			if (wiredRedService.GetLocalContact() != null && wiredRedService.GetLocalContact().PresenceStatus == SyriFen.Contacts.PresenceStatus.away)
			{
				wiredRedService.SetStatus(SyriFen.Contacts.PresenceStatus.online);
			}
		}

		/// <summary>
		/// The list has to be reloaded before the active item is picked, so the active item is one
		/// of the refreshed entries.
		/// </summary>
		private void OnAdvisoryMessageServiceChanged(object sender, AdvisoryMessageChangedEventArgs args)
		{
			if (this.disposed)
			{
				return;
			}

			LoadAdvisoryMessages();

			UpdateActiveAdvisoryMessage();
		}

		/// <summary>
		/// Marks the matching choice as active in the status row and refreshes the images. A null
		/// contact only triggers a redraw.
		/// </summary>
		private void UpdateMessengerStatus(IPresenceContact localContact)
		{
			if (localContact != null)
			{
				foreach (PresenceStatus status in presenceStatuses)
				{
					if (status.Status == localContact.PresenceStatus)
					{
						statusRowData.ActiveItem = status;
					}
				}

				Image callRImage = wiredRedService.GetStatusImage(localContact);
				if (callRImage != null)
				{
					this.statusRowData.OnImage = statusRowData.OffImage = callRImage;
				}

				Image statusImage = wiredRedService.GetStatusImageOverlay(localContact);
				if (statusImage != null)
				{
					this.statusRowData.Overlay = statusImage;
				}
			}

			listViewController.UpdateView();
		}

		/// <summary>
		/// A single click on any top icon expands a collapsed shutter; it has no effect otherwise.
		/// </summary>
		private void OnIconClick(object sender, EventArgs e)
		{
			lock (this)
			{
				if (this.disposed)
				{
					return;
				}

				if (ShutterControl.Collapsed)
				{
					ShutterControl.Expand();
				}
			}
		}

		/// <summary>
		/// Double-clicking an icon acts only when online and its feature is enabled. DnD and
		/// auto-answer also need their flags not cleared by forwarding.
		/// </summary>
		private void OnCFIconDoubleClick(object sender, EventArgs e)
		{
			lock (this)
			{
				if (this.disposed)
				{
					return;
				}

				if (this.offlineService.GetOffline())
				{
					return;
				}

				if (!App.FeatureTable[CallForwardingFeature].Enabled)
				{
					return;
				}

				Edit();
			}
		}

		private void OnDndIconDoubleClick(object sender, EventArgs e)
		{
			lock (this)
			{
				if (this.disposed || !this.dndIconEnabled)
				{
					return;
				}

				if (this.offlineService.GetOffline())
				{
					return;
				}

				if (!App.FeatureTable[DoNotDisturbFeature].Enabled)
				{
					return;
				}

				// Toggles from DndOn, which reads false whenever the feature is disabled. That
				// case has already returned above.
				UpdateDND(!DndOn);
			}
		}

		private void OnAaIconDoubleClick(object sender, EventArgs e)
		{
			lock (this)
			{
				if (this.disposed || !this.aaIconEnabled)
				{
					return;
				}

				if (this.offlineService.GetOffline())
				{
					return;
				}

				if (!App.FeatureTable[AutoAnswerFeature].Enabled)
				{
					return;
				}

				UpdateAutoAnswer(!AutoAnswerOn);
			}
		}

		/// <summary>
		/// Offline changes only affect presentation, so recomputing the enabled state covers them.
		/// </summary>
		private void OnOfflineServiceChanged()
		{
			lock (this)
			{
				if (this.disposed)
				{
					return;
				}

				SetEnabledState();
			}
		}

		/// <summary>
		/// Clears the reference once the form is gone, so the next edit request creates a new form.
		/// </summary>
		private void OnEditAdvisoryFormDisposed(object sender, EventArgs e)
		{
			this.editAdvisoryForm.Disposed -= new EventHandler(OnEditAdvisoryFormDisposed);
			this.editAdvisoryForm = null;
		}

		/// <summary>
		/// Collapsing or expanding changes which cursor each top icon should show.
		/// </summary>
		private void OnExpandCollapse(object sender, EventArgs e)
		{
			if (this.disposed)
			{
				return;
			}

			UpdateTopIconCursors();
		}

		/// <summary>
		/// Moves a row to its next item, wrapping at the end, and redraws. With four items and the
		/// active one at index 3, (3 + 1) % 4 = 0 selects the first. An active item not in the list
		/// restarts at index 0.
		/// </summary>
		[Accelerate]
		private void CycleThrough(SettingsListData data)
		{
			int index = data.Items.IndexOf(data.ActiveItem);
			if (index < 0)
			{
				// Not found
				index = 0;
			}
			else
			{
				index = (index + 1) % data.Items.Count;
			}

			// Select it.
			data.ActiveItem = data.Items[index];
			this.listViewController.UpdateView();
		}

		/// <summary>
		/// Steps the status through online, away, busy and appear offline, pushes the new choice to
		/// the presence service, then re-reads the contact so the row shows what the service
		/// actually applied.
		/// </summary>
		[Accelerate]
		public void CycleStatus()
		{
			if (!this.statusRowData.Enabled)
			{
				return;
			}

			CycleThrough(this.statusRowData);

			{
				PresenceStatus status = statusRowData.ActiveItem as PresenceStatus;
				if (status != null)
				{
					if (!this.wiredRedService.SetStatus(status.Status))
					{
						MessageHelper.ShowModalMessage("setstatusfailed", "setstatusfailed", "unabletosetstatus", string.Empty, rm);
					}
				}
			}

			IPresenceContact contact = wiredRedService.GetLocalContact();
			if (contact != null)
			{
				UpdateMessengerStatus(contact);
			}
		}

		/// <summary>Accelerated method - cycles through the available call forwarding profiles.</summary>
		[Accelerate]
		public void CycleCallForwardProfile()
		{
			if (!this.callForwardRowData.Enabled)
			{
				return;
			}

			CycleThrough(this.callForwardRowData);

			{
				ForwardProfile profile = this.callForwardRowData.ActiveItem as ForwardProfile;

				// If cycling lands on the already active profile, for example when only one
				// profile exists, nothing is sent.
				if (this.activeProfile == profile)
				{
					return;
				}

				this.profileSrv.SetActiveProfile(profile);
			}
		}

		/// <summary>Accelerated method - cycles through the available advisory messages.</summary>
		[Accelerate]
		public void CycleAdvisory()
		{
			// Also skipped when the advisory list is empty; it normally holds at least the two
			// sentinels.
			if (!this.advisoryRowData.Enabled || this.advisoryHolder.AdvisoryMessages.Count <= 0)
			{
				return;
			}

			CycleThrough(this.advisoryRowData);

			{
				string advisory = this.advisoryRowData.ActiveItem as string;

				if (advisory == this.noAdvisoryMessageAdvisoryMessage)
				{
					this.advisoryMessageService.SetAdvisory(AdvisoryType.NoAdvisory);
				}
				else if (advisory == this.useOutlookAdvisory)
				{
					this.advisoryMessageService.SetAdvisory(AdvisoryType.OutlookCalendar);
				}
				else
				{
					this.advisoryMessageService.SetAdvisory(advisory);
				}
			}
		}

		/// <summary>Accelerated method - toggles the "Do Not Disturb" setting.</summary>
		[Accelerate]
		public void ToggleDoNotDisturb()
		{
			// Gated only by the row's enabled flag, which tracks both the feature table and the
			// forwarding state.
			if (!this.dndRowData.Enabled)
			{
				return;
			}

			activeDevice.DND = !activeDevice.DND;
		}

		/// <summary>Accelerated method - toggles the "Auto Answer" setting.</summary>
		[Accelerate]
		public void ToggleAutoAnswer()
		{
			if (!this.autoAnswerRowData.Enabled)
			{
				return;
			}

			this.activeDevice.AutoAnswer = !this.activeDevice.AutoAnswer;
		}

		/// <summary>
		/// False when the auto-answer feature is disabled, whatever the device reports. The same
		/// holds for DndOn with its own feature.
		/// </summary>
		bool AutoAnswerOn
		{
			get
			{
				return (App.FeatureTable[AutoAnswerFeature].Enabled && activeDevice.AutoAnswer);
			}
		}

		bool DndOn
		{
			get
			{
				return (App.FeatureTable[DoNotDisturbFeature].Enabled && activeDevice.DND);
			}
		}

		/// <summary>
		/// True when forwarding is enabled and either the active profile's line forwarding is not
		/// off or its policies count as forwarding. In the designer it is always true once the
		/// feature is enabled.
		/// </summary>
		bool Forward
		{
			get
			{
				// only show CF enabled if we can enable it
				if (!App.FeatureTable[CallForwardingFeature].Enabled)
				{
					return false;
				}

				try
				{
					if (this.DesignMode)
					{
						return true;
					}

					if (this.activeProfile != null && this.activeProfile.LineForwardInfo != null)
					{
						if (this.activeProfile.LineForwardInfo.State != SyriFen.Telephony.LineForwardState.Off)
						{
							return true;
						}
					}

					// Reached when no line forwarding is active. Policies count as forwarding only
					// when they are switched on and at least one exists. A null activeProfile
					// counts as no forwarding. Only ArgumentOutOfRangeException is caught below
					// and falls through to false.
					return this.activeProfile != null &&
						this.activeProfile.PoliciesActive &&
						this.activeProfile.Policies != null &&
						this.activeProfile.Policies.Count > 0;
				}
				catch (ArgumentOutOfRangeException) { }

				return false;
			}
		}
	}
}

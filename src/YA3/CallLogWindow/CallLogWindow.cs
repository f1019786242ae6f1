/*
 * Shows the call log in a single reusable window, where the user can filter entries by call type
 * and caller name, sort them by column header, and view, annotate, play, dial or delete the
 * selected entries. The constructor first looks up services and loads saved settings from
 * StoreService. It then builds one shared filter from those settings and hooks up event handlers
 * only at the end. FilterBy, SortBy, DoSearch, header clicks and app-settings changes all change
 * that filter in place and hand it to the CallLogListViewController, usually between
 * DisableViewUpdates and EnableViewUpdates. Selection events fill the details panel and set the
 * button states, and call-log service events re-run that same selection logic. Closing the window
 * saves the current filter, location and size, then cancels the close and hides the form instead
 * of destroying it.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Collections.Generic;
using System.Drawing;
using System.Resources;
using System.Threading;
using System.Windows.Forms;

using SyriFen.Application;
using SyriFen.Branding;
using SyriFen.BootStrapper;
using SyriFen.Controls;
using SyriFen.Controls.Library;
using SyriFen.Controls.ListViewControl;
using SyriFen.Framework;
using App = SyriFen.Framework.App;
using SyriFen.Library;
using SyriFen.Text;
using SyriFen.Telephony;
using SyriFen.YA3.Calllog;
using SyriFen.YA3.Services.DialService;
using System.IO;

using SortOrder = SyriFen.YA3.Calllog.SortOrder;

namespace SyriFen.YA3.CallLogWindow
{
	/// <summary>
	/// These attributes name three services by full type name, but InitServices also looks up
	/// AppSettingsService, ActionListService, OfflineService, DialService and LanguageService.
	/// </summary>
	[Prerequisite("SyriFen.YA3.Calllog.CallLogService")]
	[Prerequisite("SyriFen.Framework.HelpService.HelpService")]
	[Prerequisite("SyriFen.Framework.StoreService")]
	public class CallLogWindow : Form
	{
		#region Designer generated code
		private ButtonControl buttonDelete;
		private ButtonControl buttonDial;
		private ButtonControl buttonNotesCancel;
		private ButtonControl buttonNotesSave;
		private ButtonControl buttonPlay;
		private ComboBoxControl comboBoxCallType;
		private ControlBackground controlBackground;
		private DialogBackgroundControl dialogBackgroundControl;
		private DialogInnerPanel dialogInnerPanel1;
		private DialogInnerPanel dialogInnerPanel3;
		private DialogInnerPanel dialogInnerPanel4;
		private DialogInnerPanel dialogInnerPanel5;
		private DialogInnerPanel dialogInnerPanel7;
		private GradientPanel gradientPanel;
		private IconControl iconNotes;
		private IconControl iconRecording;
		private IconControl iconStopwatch;
		private FlatLabel labelSearchCriteria;
		private FlatLabel labelDetails;
		private FlatLabel labelType;
		private FlatLabel labelName;
		private FlatLabel labelNotes;
		private FlatLabel labelRecordingLength;
		private FlatLabel labelStopwatch;
		private FlatLabel labelCallDuration;
		private FlatLabel labelAnnotationHeading;
		private FlatLabel labelCurrentNumber;
		private FlatLabel labelDurationValue;
		private FlatLabel labelNameHeading;
		private FlatLabel labelNumberHeading;
		private FlatLabel labelSeparator;
		private FlatLabel labelStopwatchValue;
		private FlatLabel labelRecordingLengthValue;
		private FlatLabel labelResultsCounter;
		private FlatLabel labelTypeHeading;
		private FlatLabel labelWhenHeading;
		/// <summary>
		/// Holds the header label currently drawn with fontunderlined. InitSort sets it, and
		/// OnColumnHeaderClicked compares the clicked sender against it by reference and then moves
		/// it to that sender.
		/// </summary>
		private Label underlined;
		private EllipsisLabel labelCurrentCaller;
		private MirrorablePanel panelListHeader;
		private SideBarControl sideBarControl;
		private TextBoxControl textBoxNotes;
		private TextBoxControl textBoxName;
		private TitlebarControl titlebarControl;
		private ButtonControl buttonClear;
		private ButtonControl buttonClose;
		private EllipsisLabel ellipsisLabelFilter;
		private ListViewContainer listViewContainer1;
		private FlatLabel labelResultListSingular;
		private FlatLabel labelResultList;
		private FlatLabel labelExtensionHeading;
		private MirrorablePanel panel1;
		private System.ComponentModel.Container components;
		#endregion

		/// <summary>
		/// These are the standard Win32 identifiers for the WM_CHAR, WM_MENUSELECT and WM_MENUCHAR
		/// messages, which WndProc handles.
		/// </summary>
		private const int WM_CHAR = 0x0102;
		private const int WM_MENUSELECT = 0x011F;
		private const int WM_MENUCHAR = 0x0120;

		/// <summary>
		/// Created lazily on first access and created again after Dispose clears the field.
		/// </summary>
		static public CallLogWindow Instance
		{
			get
			{
				if(instance == null)
				{
					instance = new CallLogWindow();
				}
				return instance;
			}
		}
		/// <summary>
		/// Reading returns the filter's current call type. Setting it rebuilds the extension
		/// restriction, stores the type in settings, re-syncs the combo box and refreshes the list
		/// once.
		/// </summary>
		public CallType FilterBy
		{
			get {return filter.Type;}
			set
			{
				// The combo box is re-synced below from settings.type, and this check makes any
				// re-entry from that assignment return at once.
				if(value == filter.Type)
				{
					return;
				}

				filter.Type = value;

				// The extension restriction is cleared on every type change and re-applied only
				// for RECEIVED or ALL.
				filter.DPExtension = null;
				filter.SPExtension = null;

				// Example: switching to Missed or Outgoing leaves both extensions null, so that
				// list is not restricted by extension at all.
				if(filter.Type == CallType.Incoming || filter.Type == CallType.Unspecified)
				{
					if(appSettings.DisplayOnlyMainExtensionsMissedCalls)
					{
						// An empty setting leaves its extension null, while any other value is
						// assigned to the filter.
						if(appSettings.DPExtension != string.Empty)
						{
							filter.DPExtension = appSettings.DPExtension;
						}

						if(appSettings.SPExtension != string.Empty)
						{
							filter.SPExtension = appSettings.SPExtension;
						}
					}
				}

				// settings.type must be updated before InitCallTypeComboBox, because that method
				// takes the index from settings.type and not from the filter.
				settings.type = filter.Type;
				InitCallTypeComboBox();
				
				// Changes are batched between Disable and Enable so that UpdateView refreshes the
				// list once. TopRow 0 scrolls back to the top.
				viewController.DisableViewUpdates();
				viewController.TopRow = 0;
				viewController.Filter = filter;
				viewController.ClearFocused();
				viewController.ClearSelected();
				viewController.EnableViewUpdates();
				viewController.UpdateView();
			}
		}
		public SortOrder SortBy
		{
			get {return filter.SortOrder[0];}
			// Replaces the whole sort order with this single key, dropping any secondary keys. It
			// does not refresh the list, so callers must assign the filter to viewController
			// afterwards.
			set
			{
				if(filter.SortOrder[0].Equals(value))
				{
					return;
				}
				// Example: the default order calldatetime, dialablenumber, calltype, callername
				// becomes the single key callername after the Name header is clicked.
				filter.SortOrder = new SortOrder[1];
				filter.SortOrder[0] = value;
			}
		}

        /// <summary>
        /// Created in InitListView once the filter is complete, and set to null in Dispose.
        /// </summary>
        CallLogListViewController viewController;
		/// <summary>
		/// The one filter object that every handler shares. It is changed in place and then
		/// assigned to viewController.Filter again so that the list picks up the change.
		/// </summary>
		private ICallLogFilter filter = new CallLogFilter();
        private SyriFen.YA3.Calllog.CallLogService calllogservice;
		/// <summary>
		/// Matches what TimespanToString produces for a zero span.
		/// </summary>
		private readonly string zero = "00:00:00";
		AppSettingsService appSettings;
		ActionListService actionlistservice;
		OfflineService offlineService;
		LanguageService languageService;
		/// <summary>
		/// Checked by OnClosing, OnDeactivate, OnHelpRequested, OnOfflineServiceChanged,
		/// RowControlDoubleClick, OnAppSettingsChanged and OnCalllogserviceChanged.
		/// </summary>
		private bool disposed;
		/// <summary>
		/// Bold copies of the Name heading's font. fontunderlined marks the sort column and
		/// fontplain restores a header that loses it. Dispose disposes both.
		/// </summary>
		private Font fontplain;
		private Font fontunderlined;
		private static CallLogWindow instance;
		/// <summary>
		/// Set only in SelectedIndexChangedHandler and read by makeSelectedLabelString for the
		/// "(selected/total)" counter.
		/// </summary>
		private int selectedCount;
		/// <summary>
		/// The search text after blank compression, without the '*' that DoSearch appends to the
		/// filter's caller name.
		/// </summary>
		private string lastSearchName;
		private readonly string resultListStringSingular;
		private readonly string resultListStringPlural;
		/// <summary>
		/// Maps each sort key to the header label that shows it. InitSort uses it to find the label
		/// to underline for the saved primary key.
		/// </summary>
		private Hashtable sortordertolabel;
		StoreService storeservice;
		CallLogWindowSettings settings;
		/// <summary>
		/// Holds the last non-modal message box shown by a handler, so that OnActivated can pass
		/// activation to it while it is visible.
		/// </summary>
		MessageBoxForm messageBox;
		/// <summary>
		/// Whether the selected entry allows dialing. SetDialEnabled combines it with the offline
		/// state to set the Dial button.
		/// </summary>
		bool callLogWindowDialEnabled;
		/// <summary>
		/// Read by SetEntryControls and SelectedIndexChangedHandler so that Delete stays off during
		/// a removal.
		/// </summary>
		bool deletingContacts;
		Hashtable oldCursors;
		DialService dialService;
		bool displayMainExtensionsMissedCalls;

		/// <summary>
		/// Marked serializable because it is stored in StoreService under the window's full type
		/// name.
		/// </summary>
		[Serializable]
		internal class CallLogWindowSettings
		{
			public bool ascending;
			public CallType type;
			/// <summary>
			/// Kept in the form DoSearch produces, with a trailing asterisk, for example "ab*".
			/// </summary>
			public string callername;
			public SortOrder[] sortorder;
			public Point location;
			public Size size;
		}

		/// <summary>
		/// Private, so the window is only ever obtained through Instance.
		/// </summary>
		private CallLogWindow()
		{
			InitializeComponent();

			textBoxName.Focus();
			Icon = App.AppIcon;
			// Double buffering, painting everything in WM_PAINT and redrawing on resize are the
			// standard WinForms styles for reducing flicker in custom-painted forms.
			SetStyle(ControlStyles.DoubleBuffer, true); 
			SetStyle(ControlStyles.UserPaint, true); 
			SetStyle(ControlStyles.AllPaintingInWmPaint,true); 
			SetStyle(ControlStyles.ResizeRedraw,true); 
			
			// The label texts are captured as format strings before DataChangedHandler overwrites
			// labelResultList. They must contain a {0} placeholder for the row count.
			resultListStringPlural = labelResultList.Text;
			resultListStringSingular = labelResultListSingular.Text;
			
			// Both fonts are derived after InitializeComponent has applied the localized
			// resources, so they follow the heading's localized font.
			fontplain = new Font(labelNameHeading.Font, FontStyle.Bold);			
			fontunderlined = new Font(labelNameHeading.Font, FontStyle.Bold|FontStyle.Underline);			
			
			// The size limits are set before LoadSettings because the default settings take
			// MinimumSize as the window size.
			MaximumSize = new Size(800, 602);
			MinimumSize = new Size(647, 507);

			// The three detail durations show zero until exactly one row is selected.
			labelDurationValue.Text = zero;
			labelRecordingLengthValue.Text = zero;
			labelStopwatchValue.Text = zero;

			// InitServices must run before LoadSettings, which reads from storeservice.
			InitServices();
			LoadSettings();

			// These are either the saved values or the defaults from LoadSettings: location 50,50
			// and size 647 by 507.
			Location = settings.location;
			Size = settings.size;

			Gfx.ForceLocationOnScreen(this, 50);

			InitServices();
			// Every action button and the notes controls start disabled, because no row is
			// selected yet.
			InitButtons();
			InitNotes();
			InitSortOrderToLabelHash();
			// Order matters here. InitFilter needs appSettings and the loaded settings, InitSort
			// needs the label map and the filter's sort order, and the list view is built only
			// after the filter is complete.
			InitFilter();
			InitCallTypeComboBox();
			InitSort();
			InitListView();
			// Handlers are attached only after the combo box index and filter are initialised, so
			// the initial values do not run through the change handlers.
			SetupEventSubscriptions();
			// With callLogWindowDialEnabled still false, Dial stays disabled whether the phone is
			// offline or not.
			SetOfflineStatus();
			// Applies the current application colors now. The AppColors.Changed subscription made
			// above handles later changes.
			OnStockPaintObjectsChanged();

			oldCursors = null;
		}

		private void InitSort()
		{
			// InitFilter has already assigned settings.sortorder to the filter, so this setter
			// sees an equal key and returns, keeping every saved secondary key. The saved primary
			// key must be one of the six keys mapped in InitSortOrderToLabelHash, or the cast
			// below gets no label.
			SortBy = settings.sortorder[0];
			underlined = (Label)sortordertolabel[SortBy];
			// The other headers keep their designer font until the sort moves to them, and
			// OnColumnHeaderClicked restores fontplain on the header the sort leaves.
			underlined.Font = fontunderlined;
		}

		private void InitCallTypeComboBox()
		{
			// Any call type outside the four mapped ones selects index 0, the all-calls item.
			comboBoxCallType.SelectedIndex = CallTypeToIndex(settings.type);
		}

		private void InitButtons()
		{
			callLogWindowDialEnabled = false;
			buttonDial.Enabled = false;
			buttonDelete.Enabled = false;
			buttonClear.Enabled = false;
			buttonPlay.Enabled = false;
		}
		
		
		private void InitNotes()
		{
			textBoxNotes.Enabled = false;
			buttonNotesSave.Enabled = false;
			buttonNotesCancel.Enabled = false;
		}

        /// <summary>
        /// calldate and calldatetime share the When header, and callername and callid share the
        /// Name header.
        /// </summary>
        private void InitSortOrderToLabelHash()
        {
			// The keys are boxed SortOrder values, and Hashtable compares boxed enums by value, so
			// the lookup with SortBy in InitSort finds the matching entry.
			sortordertolabel = new Hashtable();

			sortordertolabel.Add(SortOrder.calldate,			labelWhenHeading);
			sortordertolabel.Add(SortOrder.calldatetime,		labelWhenHeading);
			sortordertolabel.Add(SortOrder.callername,			labelNameHeading);
			sortordertolabel.Add(SortOrder.callid,				labelNameHeading);
			sortordertolabel.Add(SortOrder.calltype,			labelTypeHeading);
			sortordertolabel.Add(SortOrder.dialablenumber,		labelNumberHeading);
		}

		void InitListView()
		{
			viewController = new CallLogListViewController();
			// The filter is assigned before the view is attached, so the first Update below
			// already uses the restored type, name and sort.
			viewController.Filter = filter;
			viewController.SelectionMode = SyriFen.Controls.ListViewControl.SelectionMode.MultiSelection;
			// Dispose detaches these two handlers again before it disposes the controller.
			viewController.SelectedRowsChanged += new EventHandler(SelectedIndexChangedHandler);
			viewController.DataChanged += new EventHandler(DataChangedHandler);
			// The row add and remove hooks give each row control the double-click dial handler.
			listViewContainer1.RowAdded += new ListViewRowEventHandler(ListRowAddedHandler);
			listViewContainer1.RowRemoved += new ListViewRowEventHandler(ListRowRemovedHandler);
			// A row item is created only to obtain its type for the container, and is then
			// disposed.
			CallLogListRowItem dummy = new CallLogListRowItem();
			listViewContainer1.RowType = dummy.GetType();
			dummy.Dispose();
			viewController.AddView(listViewContainer1);
			viewController.Update();
		}

		private void InitFilter()
		{
			filter.Ascending	= settings.ascending;
			filter.CallerName	= settings.callername;
			filter.SortOrder	= settings.sortorder;
			filter.Type			= settings.type;

			// This is the same extension restriction as in FilterBy, applied here for the saved
			// call type.
			if(filter.Type == CallType.Incoming || filter.Type == CallType.Unspecified)
			{
				if(appSettings.DisplayOnlyMainExtensionsMissedCalls)
				{
					if(appSettings.DPExtension != string.Empty)
					{
						filter.DPExtension = appSettings.DPExtension;
					}

					if(appSettings.SPExtension != string.Empty)
					{
						filter.SPExtension = appSettings.SPExtension;
					}
				}
			}
			
			
			// Saved caller names carry the trailing '*' added by DoSearch. TrimEnd removes every
			// trailing asterisk, so the default "*" gives an empty box and "ab**" gives "ab".
			textBoxName.Text = settings.callername.TrimEnd('*');
			if(textBoxName.Text.Length > 0)
			{
				buttonClear.Enabled = true;
			}
			lastSearchName = textBoxName.Text;

			// makeFilterString reads lastSearchName, so lastSearchName must be assigned before
			// this line.
			ellipsisLabelFilter.Text = makeFilterString();
		}

		/// <summary>
		/// If nothing is stored, the defaults are newest-first, all call types, no name filter, and
		/// a four-key sort order.
		/// </summary>
		void LoadSettings()
		{
			// OnClosing writes under this same key. A stored object of another type would make
			// this cast throw InvalidCastException.
			settings = (CallLogWindowSettings)storeservice[typeof(CallLogWindow).FullName];
			if(settings == null)
			{
				settings = new CallLogWindowSettings();
				settings.ascending = false;
				settings.type = CallType.Unspecified;
				settings.callername = "*";
				settings.location = new Point(50, 50);
				settings.sortorder = new SortOrder[4];
				settings.sortorder[0] = SortOrder.calldatetime;
				settings.sortorder[1] = SortOrder.dialablenumber;
				settings.sortorder[2] = SortOrder.calltype;
				settings.sortorder[3] = SortOrder.callername;
				// The constructor has already set MinimumSize, so the default size is 647 by 507.
				settings.size = MinimumSize;
			}
		}

		/// <summary>
		/// The five services checked here throw when missing. appSettings is used immediately after
		/// lookup.
		/// </summary>
		void InitServices()
		{
			appSettings = (AppSettingsService)App.ServiceRegistry.Lookup(typeof(AppSettingsService).FullName);

			// This snapshot lets OnAppSettingsChanged detect when the flag flips.
			displayMainExtensionsMissedCalls = appSettings.DisplayOnlyMainExtensionsMissedCalls;

			calllogservice = (CallLogService)App.ServiceRegistry.Lookup(typeof(CallLogService).FullName);
			if(calllogservice == null)
			{
				throw new Exception("Could not find Call Log Service.");
			}
			storeservice = (StoreService)App.ServiceRegistry.Lookup(typeof(StoreService).FullName);
			if(storeservice == null)
			{
				throw new Exception("Could not find Store Service.");
			}
			actionlistservice = (ActionListService)App.ServiceRegistry.Lookup(typeof(ActionListService).FullName);
			if(actionlistservice == null)
			{
				throw new Exception("Could not find ActionList Service.");
			}
			offlineService = (OfflineService)App.ServiceRegistry.Lookup(typeof(OfflineService).FullName);
			if(offlineService == null)
			{
				throw new Exception("Could not find OfflineService.");
			}
			dialService = (DialService)App.ServiceRegistry.Lookup(typeof(DialService).FullName);
			if(dialService == null)
			{
				throw new Exception("Could not find DialService.");
			}

			languageService = (LanguageService)App.ServiceRegistry.Lookup(typeof(LanguageService).FullName);
		}

		void SetupEventSubscriptions()
		{
			comboBoxCallType.SelectedIndexChanged	+= new EventHandler(OnComboBoxSelectedIndexChanged);
			textBoxNotes.TextChanged				+= new EventHandler(OnTextBoxNotesTextChanged);
			textBoxName.KeyUp						+= new KeyEventHandler(OnTextBoxNameKeyUp);
			sideBarControl.CloseButtonClick			+= new SideBarControl.SideBarButtonClickHandler(OnSideBarCloseClicked);
			sideBarControl.MinimizeButtonClick		+= new SideBarControl.SideBarButtonClickHandler(OnSideBarMinimizeClicked);
			// The four sortable headers share one handler, which tells them apart by sender.
			// labelAnnotationHeading and labelExtensionHeading get no click handler, so they do
			// not sort.
			labelWhenHeading.Click					+= new EventHandler(OnColumnHeaderClicked);
			labelNumberHeading.Click				+= new EventHandler(OnColumnHeaderClicked);
			labelNameHeading.Click					+= new EventHandler(OnColumnHeaderClicked);
			labelTypeHeading.Click					+= new EventHandler(OnColumnHeaderClicked);
			buttonClose.Click						+= new EventHandler(OnCloseClicked);
			buttonNotesCancel.Click					+= new EventHandler(OnNotesCancelClicked);
			buttonNotesSave.Click					+= new EventHandler(OnNotesSaveClicked);
			buttonPlay.Click						+= new EventHandler(OnPlayRecording);
			buttonDelete.Click						+= new EventHandler(OnDeleteClicked);
			buttonDial.Click						+= new EventHandler(OnDial);
			buttonClear.Click						+= new EventHandler(OnButtonClearClick);

			AppColors.Changed						+= new MethodInvoker(OnStockPaintObjectsChanged);

			calllogservice.Changed					+= new ChangeHandler(OnCalllogserviceChanged);
			offlineService.Change					+= new OfflineService.OfflineChanged(OnOfflineServiceChanged);
			appSettings.Changed						+= new AppSettingsService.AppSettingsChangedEventHandler(OnAppSettingsChanged);

			// Form.KeyUp also sees keys pressed in child controls, because InitializeComponent
			// sets KeyPreview to true.
			this.KeyUp								+= new KeyEventHandler(MyKeyPress);

		}

		/// <summary>
		/// Uses the first selected row and throws if nothing is selected. Callers rely on their
		/// buttons being enabled only while exactly one row is selected.
		/// </summary>
		ICallLogEntry2 GetActiveEntry()
		{
			List<IRowData> rows = viewController.GetSelectedRows();
			return (ICallLogEntry2)rows[0].Data;
		}

		void SetEntryControls(ICallLogEntry2 entry)
		{
			if(entry == null)
			{
				return;
			}

			// IsInProgress queries the phone on each call, so this reflects the calls that are
			// active at this moment.
			bool callinprogress = IsInProgress(entry.Id);

			// Calls still in progress cannot be deleted, dialed or annotated. Delete also stays
			// off while a deletion is running.
			buttonDelete.Enabled = (!callinprogress && (!deletingContacts));
			// Example: a finished call whose number is "" leaves Dial disabled, and so does a live
			// call with any number.
			callLogWindowDialEnabled = (!callinprogress && (entry.Number != null) && (entry.Number != string.Empty) );
			SetDialEnabled();
			
			// Play needs a non-empty recording path here. Whether the file exists is checked only
			// when Play is clicked.
			buttonPlay.Enabled = ((entry.Recording != null) && (entry.Recording.Length > 0));

			iconNotes.On = ((entry.Annotation != null) && (entry.Annotation.Length > 0));
			iconRecording.On = ((entry.Recording != null) && (entry.Recording.Length > 0));
			// Any positive stopwatch time lights the icon.
			iconStopwatch.On = ((entry.StopWatch.TotalHours > 0.0));

			labelCurrentCaller.Text = entry.Name;
			labelCurrentNumber.Text = entry.Number;

			// Example: a duration of 1 h 2 min 3 s shows as "01:02:03".
			labelDurationValue.Text = TimespanToString(entry.Duration);
			labelRecordingLengthValue.Text = TimespanToString(entry.RecordingLength);
			labelStopwatchValue.Text = TimespanToString(entry.StopWatch);

			// A live call still shows its annotation, but the notes box stays disabled.
			textBoxNotes.Enabled = !callinprogress;

			// A null annotation is shown as empty, which keeps the Length check below valid.
			textBoxNotes.Text = entry.Annotation == null ? string.Empty : entry.Annotation;
			if(textBoxNotes.Text.Length > 0)
			{
				iconNotes.On = true;
			}
			else
			{
				iconNotes.On = false;
			}
		}

		void ResetEntryControls()
		{
			// Runs when zero or several rows are selected, so no single entry's details are shown.
			callLogWindowDialEnabled = false;
			SetDialEnabled();
			
			buttonPlay.Enabled = false;

			iconNotes.On = false;
			iconRecording.On = false;
			iconStopwatch.On = false;

			labelCurrentCaller.Text = string.Empty;
			labelCurrentNumber.Text = string.Empty;
			labelDurationValue.Text = zero;
			labelRecordingLengthValue.Text = zero;
			labelStopwatchValue.Text = zero;

			textBoxNotes.Text = string.Empty;
			textBoxNotes.Enabled = false;

			iconNotes.On = false;

			// These come after the notes text is cleared, because clearing it enables both
			// buttons.
			buttonNotesCancel.Enabled = false;
			buttonNotesSave.Enabled = false;
		}

		void SetOfflineStatus()
		{
			SetDialEnabled();
		}

		/// <summary>
		/// Offline always disables Dial, whatever the selected entry allows.
		/// </summary>
		void SetDialEnabled()
		{
			if(offlineService.GetOffline())
			{
				buttonDial.Enabled = false;
			}
			else
			{
				buttonDial.Enabled = callLogWindowDialEnabled;
			}
		}

		/// <summary>
		/// A null input gives an empty array. List.Remove drops only the first match, so incoming
		/// [a, a, b] with active [a] gives [a, b].
		/// </summary>
		static string[] GetIdsNotInProgress(string[] incomingIds)
		{
			if(incomingIds == null)
			{
				return new string[0];
			}

			List<string> activeids = GetCallsInProgress();
			List<string> notInProgress = new List<string>(incomingIds);
			activeids.ForEach(delegate(string s) { notInProgress.Remove(s); });
			return notInProgress.ToArray();
		}

		/// <summary>
		/// Returns false for null or empty input, and true as soon as one id is not an active call.
		/// </summary>
		static bool ContainsNotInProgress(IEnumerable<string> incomingIds)
		{
			if(incomingIds == null)
			{
				return false;
			}

			List<string> activeids = GetCallsInProgress();

			foreach(string s in incomingIds)
			{
				if(!activeids.Contains(s)) return true;
			}
			return false;
		}

		/// <summary>
		/// This queries the phone on every call. The cast throws InvalidCastException if the device
		/// is not a Phone&lt;MitaiLine&gt;.
		/// </summary>
		static List<string> GetCallsInProgress()
		{
			Device device = YAApplication.Phone;
			ICall[] calls = ((Phone<MitaiLine>)device).GetActiveCalls();

			List<string> ret = new List<string>();
			foreach(ICall call in calls)
			{
				// Each active call adds its CallID, and those ids are compared as strings with the
				// entry ids from the list.
				ret.Add(call.CallData.CallID);
			}
			return ret;
		}

		/// <summary>
		/// A null id returns false without querying the phone.
		/// </summary>
		static bool IsInProgress(string id)
		{
			if(id == null)
			{
				return false;
			}

			return GetCallsInProgress().Contains(id);
		}

		private string makeSelectedLabelString()
		{
			// viewController is null before InitListView runs and after Dispose.
			if(viewController == null)
			{
				return "(0/0)";
			}
			// Example: 2 selected out of 15 rows gives "(2/15)".
			return string.Concat("(", selectedCount, "/", viewController.RowCount, ")");
		}

		private string makeResultsListString()
		{
			int rows = 0;
			if(viewController != null)
			{
				rows = viewController.RowCount;
			}
			// The singular form is used only for exactly one row, so zero rows use the plural.
			// Example: 15 rows gives the plural string formatted with 15.
			return string.Format
			(
				(rows == 1 ? resultListStringSingular : resultListStringPlural),
				rows
			);
		}

		/// <summary>
		/// In right-to-left layouts the name comes before the localized word. lastSearchName must
		/// not be null.
		/// </summary>
		private string makeFilterString()
		{
			// Example: for the search "ab" in a left-to-right layout, the result is three spaces,
			// the localized "filteredby" text, a space, "ab" and a period.
			if(lastSearchName.Length > 0)
			{
				if(RightToLeft == RightToLeft.Yes)
				{
					return "   " + lastSearchName + ' ' + LocalizationHelper.LoadString("filteredby", ResourceHelper.GetResourceManager()) + '.';
				}
				else
				{
					return "   " + LocalizationHelper.LoadString("filteredby", ResourceHelper.GetResourceManager()) + ' ' + lastSearchName + '.';
				}
			}
			else
			{
				return string.Empty;
			}
		}

		/// <summary>
		/// Formats as hh:mm:ss with whole days folded into hours, then reduced below 99. Example: 4
		/// days 5 h 6 min 7 s gives 101 hours, which becomes 2, so the result is "02:06:07".
		/// Exactly 99 hours shows as "00".
		/// </summary>
		static string TimespanToString(TimeSpan span)
		{
			int hours = (span.Days * 24) + span.Hours;
			// This works as repeated subtraction, so any hour count of 99 or more ends up in the
			// range 0 to 98.
			while(99 <= hours)
			{
				hours -= 99;
			}
			// Minutes and seconds come straight from the span's components, so they stay between 0
			// and 59 for a non-negative span.
			return string.Format
				(
					"{0}:{1}:{2}",
					hours.ToString("00"),
					span.Minutes.ToString("00"),
					span.Seconds.ToString("00")
				);
		}

		/// <summary>
		/// Must match the combo item order: all, dialed, missed, received. Any other index maps to
		/// ALL.
		/// </summary>
		static CallType IndexToCallType(int index)
		{
			if(index == 0)
			{
				return CallType.Unspecified;
			}
			else if(index == 1)
			{
				return CallType.Outgoing;
			}
			else if(index == 2)
			{
				return CallType.Missed;
			}
			else if(index == 3)
			{
				return CallType.Incoming;
			}
			else
			{
				return CallType.Unspecified;
			}
		}

		/// <summary>
		/// This is the inverse of IndexToCallType. Any other type maps to index 0.
		/// </summary>
		static int CallTypeToIndex(CallType callType)
		{
			if(callType == CallType.Unspecified)
			{
				return 0;
			}
			else if(callType == CallType.Outgoing)
			{
				return 1;
			}
			else if(callType == CallType.Missed)
			{
				return 2;
			}
			else if(callType == CallType.Incoming)
			{
				return 3;
			}

			return 0;
		}

		

		/// <summary>
		/// disposed is set first so that service and row events arriving during teardown return
		/// early. Handlers on static and service events are removed so these no longer call into
		/// this form. Clearing instance makes the next Instance access build a new window.
		/// </summary>
		protected override void  Dispose( bool disposing )
		{
            try
            {
                disposed = true;

                if (disposing)
                {
                    if (components != null)
                    {
                        components.Dispose();
                    }
                    AppColors.Changed -= new MethodInvoker(OnStockPaintObjectsChanged);
                    this.KeyUp -= new KeyEventHandler(MyKeyPress);

                    if(appSettings != null)
					{
						appSettings.Changed -= new AppSettingsService.AppSettingsChangedEventHandler(OnAppSettingsChanged);
                    }

                    if (offlineService != null)
                    {
                        offlineService.Change -= new OfflineService.OfflineChanged(OnOfflineServiceChanged);
                    }

                    if (calllogservice != null)
                    {
                        calllogservice.Changed -= new ChangeHandler(OnCalllogserviceChanged);
                    }

                    if (viewController != null)
                    {
						// These are the two handlers added in InitListView, and they are detached
						// before the controller is disposed.
						viewController.SelectedRowsChanged -= new EventHandler(SelectedIndexChangedHandler);
						viewController.DataChanged -= new EventHandler(DataChangedHandler);
                        viewController.Dispose();
                    }
                    viewController = null;

                    if(listViewContainer1 != null)
					{
						listViewContainer1.RowRemoved -= new ListViewRowEventHandler(ListRowRemovedHandler);
						listViewContainer1.RowAdded -= new ListViewRowEventHandler(ListRowAddedHandler);
						listViewContainer1.Dispose();
                    }
                    listViewContainer1 = null;

					this.calllogservice = null;
                    actionlistservice = null;
                    storeservice = null;
                    settings = null;
                    // Because filter and settings are null from here on, any handler that uses
                    // them after this point relies on the disposed check coming first.
                    filter = null;
                    if (fontplain != null)
                    {
                        fontplain.Dispose();
                    }
                    fontplain = null;
                    if (fontunderlined != null)
                    {
                        fontunderlined.Dispose();
                    }
                    fontunderlined = null;
                    instance = null;
                    sortordertolabel = null;
                }
            }
            finally
            {
                // The base form is disposed even if the cleanup above throws.
                base.Dispose(disposing);
            }
		}

		#region Form protected and private overrides
		
		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams createParams = base.CreateParams;
				// The form is borderless (FormBorderStyle.None). This getter ORs the first mask
				// into the base style and clears the bits of the second mask before the window
				// handle is created.
				createParams.Style |= 0x000A0000;
				createParams.Style &= ~0x00010000;
				return createParams;
			}
		}

		/// <summary>
		/// While a message box opened from this window is visible, activation is passed to it and
		/// base activation is skipped.
		/// </summary>
		protected override void  OnActivated(EventArgs e)
		{
			// A message box that was shown earlier and then closed fails the Visible check, so
			// normal activation goes ahead.
			if(messageBox != null && messageBox.Visible)
			{
				messageBox.Activate();
			}
			else
			{
				sideBarControl.Dimmed = false;
				base.OnActivated (e);
			}
		}

		/// <summary>
		/// Closing only saves settings and hides the form, so the single Instance is reused. If the
		/// form is already disposed, it returns without cancelling. If saving throws, the exception
		/// propagates and the close is not cancelled.
		/// </summary>
		protected override void  OnClosing(CancelEventArgs e)
		{
			try
			{
				if(disposed)
				{
					return;
				}

				// Re-reads the stored object, or defaults, and overwrites its fields with the
				// current state.
				LoadSettings();
				
                settings.ascending	= filter.Ascending;
				settings.callername	= filter.CallerName;
				settings.sortorder	= filter.SortOrder;
				settings.type		= filter.Type;
                // A minimized form does not report its restored location and size, so the last
                // saved values are kept.
                if (WindowState != FormWindowState.Minimized)
                {
                    settings.location = Location;
                    settings.size = Size;
                }
				
                // Written back under the same key that LoadSettings reads.
                storeservice[typeof(CallLogWindow).FullName] = settings;
			}
			catch(Exception ex)
			{
				Log.LogError("CallLogWindow", "OnClosing", ex);
				throw;
			}
			e.Cancel = true;
			Hide();
		}
		
		protected override void  OnDeactivate(EventArgs e)
		{
			if(!disposed)
			{
				// The sidebar is dimmed while another window is active, and OnActivated clears the
				// dimming again.
				sideBarControl.Dimmed = true;
			}
			base.OnDeactivate (e);
		}

		protected override void  OnHelpRequested(HelpEventArgs hevent)
		{
			if(disposed)
			{
				return;
			}
			// If the lookup returns null, the help action is skipped and only the base handler
			// runs.
			ActionListService actions = (ActionListService)App.ServiceRegistry.Lookup(typeof(ActionListService).FullName);
			if(actions != null)
			{
				// The help page name is passed as the single argument of the ShowHelp action.
				actions.ExecuteAction("ShowHelp", this, new object[]{"CallLog.html"});
			}
			base.OnHelpRequested (hevent);
		}

		#endregion

		#region Event Handlers

		/// <summary>
		/// Close goes through OnClosing, which saves settings and hides the form.
		/// </summary>
		void OnCloseClicked(object sender, EventArgs e)
		{
			//Save settings
			Close();
		}

		/// <summary>
		/// Clicking the header that is already underlined flips the direction. Clicking another
		/// header sorts ascending and moves the underline to it.
		/// </summary>
		void OnColumnHeaderClicked(object sender, EventArgs e)
		{
			try
			{
				if(sender == underlined)
				{
					// Example: when When is underlined and descending, a click makes it ascending
					// and a second click makes it descending again.
					filter.Ascending = !filter.Ascending;
				}
				else
				{
					filter.Ascending = true;
					underlined.Font = fontplain;
					((Label)sender).Font = fontunderlined;
					underlined = ((Label) sender);
				}

				if(sender == labelNameHeading)
				{
					SortBy = SortOrder.callername;
				}
				else if(sender == labelNumberHeading)
				{
					SortBy = SortOrder.dialablenumber;
				}
				else if(sender == labelTypeHeading)
				{
					SortBy = SortOrder.calltype;
				}
				else if(sender == labelWhenHeading)
				{
					SortBy = SortOrder.calldatetime;
				}

				// Unlike FilterBy and DoSearch, this keeps the current selection and only clears
				// the focus, because re-sorting leaves the set of rows unchanged.
				viewController.DisableViewUpdates();
				viewController.ClearFocused();
				viewController.Filter = filter;
				viewController.TopRow = 0;
				viewController.EnableViewUpdates();
				viewController.UpdateView();
			}
			catch(Exception ex)
			{
				Log.LogError("CallLogWindow", "OnColumnHeaderClicked", ex);
				messageBox = MessageHelper.ShowMessage("errorlowercase", "erroruppercase", "calllogerror", ex.ToString(), ResourceHelper.GetResourceManager());
			}
		}

		void OnComboBoxSelectedIndexChanged(object sender, EventArgs e)
		{
			try
			{
				// IndexToCallType maps an index of -1 or above 3 to Unspecified.
				FilterBy = IndexToCallType(comboBoxCallType.SelectedIndex);
			}
			catch(Exception ex)
			{
				Log.LogError("CallLogWindow", "OnComboBoxSelectedIndexChanged", ex);
				messageBox = MessageHelper.ShowMessage("errorlowercase", "erroruppercase", "calllogerror", ex.ToString(), ResourceHelper.GetResourceManager());
			}
		}

		void OnDeleteClicked(object sender, EventArgs e)
		{
            // The active control is captured before the list takes focus, so that the finally
            // block can give focus back to it.
            Control currentControl = this.ActiveControl;
			// The finally block resumes the suspended updates on every path.
			listViewContainer1.SuspendUpdates();
			listViewContainer1.Focus();
			buttonDelete.Enabled = false;
			// DataChangedHandler re-enables the combo box once the service reports the change, and
			// the catch re-enables it after a failure.
			comboBoxCallType.Enabled = false;

			// This stays set, keeping Delete disabled, until DataChangedHandler clears it or the
			// catch below does.
			deletingContacts = true;
            try {
                Cursor.Current = Cursors.WaitCursor;
                // Pumps messages so the wait cursor and disabled controls are painted before the
                // removal blocks the thread.
                System.Windows.Forms.Application.DoEvents();
                
                // Example: with 5 rows in the list the notes box is enabled, and with 1 row it is
                // disabled.
                textBoxNotes.Enabled = viewController.RowCount > 1;

                // The selected values are treated as ids and compared with the CallIDs of active
                // calls.
                string[] ids = viewController.GetSelected();
                // Calls in progress are dropped from the selection and never removed.
                ids = GetIdsNotInProgress(ids);
                // RemoveRange still receives the array when filtering has left it empty.
                calllogservice.RemoveRange(ids, false);
            }
			catch(Exception ex)
			{
				Log.LogError("CallLogWindow", "OnDeleteClicked", ex);
				messageBox = MessageHelper.ShowMessage("errorlowercase", "erroruppercase", "calllogwindowdelete", ex.ToString(), ResourceHelper.GetResourceManager());

				buttonDelete.Enabled = true;
				comboBoxCallType.Enabled = true;
				deletingContacts = false;
			}
			finally
			{
                Cursor.Current = Cursors.Default;
                System.Windows.Forms.Application.DoEvents();
                // If the captured control can no longer take focus, the Close button gets it
                // instead.
                if (currentControl.CanFocus)
                {
                    currentControl.Focus();
                }
                else
                {
                    buttonClose.Focus();
                }

				listViewContainer1.ResumeUpdates();		
			}
		}

		/// <summary>
		/// An ApplicationException is shown to the user. Any other failure is logged and rethrown
		/// wrapped.
		/// </summary>
		void OnDial(object sender, EventArgs e)
		{
			try
			{
				// With nothing selected, GetActiveEntry throws an ArgumentOutOfRangeException,
				// which is not an ApplicationException, so it lands in the general catch and is
				// rethrown wrapped.
				ICallLogEntry2 entry = GetActiveEntry();
				IDialHandler dialHandler;
				// Unlike the double-click path, this ignores PrepareToDial's return value, so no
				// edit dialog is offered before dialing.
				dialService.PrepareToDial(entry, out dialHandler);
				dialService.Dial(dialHandler);
			}
			catch(ApplicationException ex)
			{
				Log.LogError("CallLogWindow", "Error dialing", ex);				
				messageBox = MessageHelper.ShowMessage("errordialnumber", "erroruppercase", "nomorelines", ex.ToString(), ResourceHelper.GetResourceManager());
			}
			catch(Exception ex)
			{
				Log.LogError("CallLogWindow", "Error dialing", ex);				
				throw new Exception("CallLogWindow: Error dialing", ex);
			}
		}

		/// <summary>
		/// Every key except Tab and Shift re-runs the search. Return also selects the whole text so
		/// the next typing replaces it.
		/// </summary>
		void OnTextBoxNameKeyUp(object sender, KeyEventArgs e)
		{
			// Example: typing "a" runs a search, while Tab or Shift alone do not. Return runs a
			// search and then selects the text.
			if(e.KeyCode != Keys.Tab && e.KeyCode != Keys.ShiftKey)
			{
				DoSearch();
			}
			if(e.KeyCode == Keys.Return)
			{
				TextBoxControl tb = sender as TextBoxControl;
				if(tb != null)
				{
					tb.Select(0, tb.Text.Length);
				}
			}
		}

		void DoSearch()
		{
			try
			{
				string name = textBoxName.Text;
				// Because StringTools.CompressBlanks runs before storing, lastSearchName holds the
				// compressed text, which can differ from what the box shows.
				name = StringTools.CompressBlanks(name);
				// The stored name always ends in '*'. An empty search stores just "*", and
				// InitFilter strips the asterisk again when the window is restored.
				filter.CallerName = name + "*";
				lastSearchName = name;
                
                ellipsisLabelFilter.Text = makeFilterString();
				// Clear is enabled only while there is search text.
				buttonClear.Enabled = (lastSearchName.Length > 0);
						
                viewController.DisableViewUpdates();
                viewController.TopRow = 0;
                viewController.Filter = filter;
				// Both selection and focus are cleared, because the set of rows changes with the
				// new name.
				viewController.ClearSelected();
                viewController.ClearFocused();
                viewController.EnableViewUpdates();
				viewController.UpdateView();
			}
			catch(Exception ex)
			{
				Log.LogError("CallLogWindow", "DoSearch", ex);
				messageBox = MessageHelper.ShowMessage("errorlowercase", "erroruppercase", "calllogerror", ex.ToString(), ResourceHelper.GetResourceManager());
			}
		}

		void SelectedIndexChangedHandler(object sender, EventArgs e)
		{
			List<IRowData> rows = viewController.GetSelectedRows();
			// selectedCount must be updated before makeSelectedLabelString formats it.
			selectedCount = rows.Count;
			labelResultsCounter.Text = makeSelectedLabelString();

			// Here Delete is enabled only for multiple selections that include at least one
			// finished call. For a single row, SetEntryControls decides instead.
			if
			(
				(1 < rows.Count)
				&&
				(ContainsNotInProgress(viewController.GetSelected()))
				&&
				(!deletingContacts)
			)
			{
				buttonDelete.Enabled = true;
			}
			else
			{
				buttonDelete.Enabled = false;
			}


			if(rows.Count == 1)
			{
				// The row's data is cast to ICallLogEntry2, and any other data type throws
				// InvalidCastException here.
				ICallLogEntry2 entry = (ICallLogEntry2)rows[0].Data;
				SetEntryControls(entry);

				// SetEntryControls sets the notes text, which enables Save and Cancel through
				// OnTextBoxNotesTextChanged, so they are turned off again here.
				buttonNotesCancel.Enabled = false;
				buttonNotesSave.Enabled = false;
			}
			else
			{
				ResetEntryControls();
			}
		}

		void DataChangedHandler(object sender, EventArgs e)
		{
			// The current language is set on the raising thread before any localized text is
			// produced.
			languageService.SetCurrentLanguageOnThread(Thread.CurrentThread);
			if(oldCursors != null) 
			{
				FormTools.RestoreCursor(oldCursors);
				oldCursors = null;
			}

			if(labelResultList != null)
			{
				labelResultList.Text = makeResultsListString();
			}

			if(labelResultsCounter != null)
			{
				labelResultsCounter.Text = makeSelectedLabelString();
			}

			// This clears the delete-in-progress state and re-enables the combo box that
			// OnDeleteClicked disabled. Here Delete is enabled for any non-empty selection.
			deletingContacts = false;
			if(viewController.GetSelected().Length > 0)
			{
				buttonDelete.Enabled = true;
			}
			comboBoxCallType.Enabled = true;
		}

		private void OnNotesCancelClicked(object sender, EventArgs e)
		{
			// GetActiveEntry reads the first selected row, so Cancel restores that entry's stored
			// annotation.
			ICallLogEntry2 entry = GetActiveEntry();
			textBoxNotes.Text = entry.Annotation;
			// Puts the caret at the end of the restored text.
			textBoxNotes.Select(textBoxNotes.Text.Length, 0);
			if(textBoxNotes.Text.Length > 0)
			{
				iconNotes.On = true;
			}
			else
			{
				iconNotes.On = false;
			}

			// Setting the text above enabled both buttons through the TextChanged handler, so they
			// are reset last.
			buttonNotesCancel.Enabled = false;
			buttonNotesSave.Enabled = false;

		}

		private void OnNotesSaveClicked(object sender, EventArgs e)
		{
			try
			{
				ICallLogEntry2 entry = GetActiveEntry();
				entry.Annotation = textBoxNotes.Text;

				// Save and Cancel are turned off only after Update returns. If Update throws, they
				// stay enabled and the edited text remains in the box.
				calllogservice.Update(entry);
				if(textBoxNotes.Text.Length > 0)
				{
					iconNotes.On = true;
				}
				else
				{
					iconNotes.On = false;
				}

				buttonNotesCancel.Enabled = false;
				buttonNotesSave.Enabled = false;

			}
			catch(Exception ex)
			{
				Log.LogError("CallLogWindow", "Error while saving notes", ex);
				messageBox = MessageHelper.ShowMessage("errorlowercase", "erroruppercase", "notessave", ex.ToString(), ResourceHelper.GetResourceManager());
			}
		}

		/// <summary>
		/// A missing file is reported before any launch. Otherwise the system sound recorder is
		/// used if present, or the file is opened through its shell association.
		/// </summary>
		void OnPlayRecording(object sender, EventArgs e)
		{
			ICallLogEntry2 entry = GetActiveEntry();

			// File.Exists returns false for a null or empty path, so an entry without a recording
			// name also gets this message.
			if(!File.Exists(entry.Recording))
			{
				MessageHelper.ShowModalMessage
				(
					"errorplayrecording",
					"erroruppercase",
					"unabletoplayrecording#recordfilenotfound",
					string.Empty,
					ResourceHelper.GetResourceManager()
				);
				return;
			}

			try
			{
				// The path is built from the system directory, and this branch runs only where
				// that program exists.
				string soundrecpath = System.Environment.SystemDirectory + "\\sndrec32.exe";
				if(File.Exists(soundrecpath))
				{
					// The recording path is quoted so that a path with spaces stays one argument.
					System.Diagnostics.Process.Start
					(
						soundrecpath,
						"/play /close \"" + entry.Recording + "\""
					);
				}
				else if(System.Environment.OSVersion.Platform == PlatformID.Unix)
				{
					// Mono opens no document by itself: the desktop's opener plays it, as Help's pages open.
					System.Diagnostics.Process.Start("xdg-open", "\"" + entry.Recording + "\"");
				}
				else
				{
					System.Diagnostics.Process.Start
					(
						entry.Recording
					);
				}
			}
			catch(System.ComponentModel.Win32Exception ee)
			{
				// A Win32Exception from Process.Start is reported as a warning with no detail
				// text. Any other failure is shown as an error that includes the exception text.
				Log.LogError("CallLogWindow", "Wave files have no association", ee);
				messageBox = MessageHelper.ShowMessage("warninglowercase", "warninguppercase", "unabletoplayrecording#soundrecordernotfound", null, ResourceHelper.GetResourceManager());
			}
			catch(System.Exception ee)
			{
				Log.LogError("CallLogWindow", "Could not find or open the file", ee);
				messageBox = MessageHelper.ShowMessage("errorplayrecording", "erroruppercase", "unabletoplayrecording#WAVE_OPEN_FILE", ee.ToString(), ResourceHelper.GetResourceManager());
			}
		}
		
		void OnOfflineServiceChanged()
		{
			if(disposed)
			{
				return;
			}
			SetOfflineStatus();
		}

		void OnButtonClearClick(object sender, EventArgs e)
		{
			try
			{
				// Clearing both values first means DoSearch stores "*" as the caller name and
				// disables Clear.
				textBoxName.Text = string.Empty;
				lastSearchName = string.Empty;
				DoSearch();
				ellipsisLabelFilter.Text = makeFilterString();
				buttonClear.Enabled = false;
			}
			catch(Exception ex)
			{
				Log.LogError("CallLogWindow", "OnButtonClearClick", ex);
				messageBox = MessageHelper.ShowMessage("errorlowercase", "erroruppercase", "calllogerror", ex.ToString(), ResourceHelper.GetResourceManager());
			}
		}

		void OnSideBarCloseClicked()
		{
			// This goes through the same Close path as the Close button, so the settings are saved
			// and the form is hidden.
			OnCloseClicked(this, EventArgs.Empty);
		}

		void OnSideBarMinimizeClicked()
		{
			WindowState = FormWindowState.Minimized;
		}
			
		/// <summary>
		/// The icon images are recolored from their current images each time the application colors
		/// change.
		/// </summary>
		[System.Runtime.Remoting.Messaging.OneWay]
		void OnStockPaintObjectsChanged()
		{
			// Backgrounds take the flat-area basis color, and the combo box takes the flat-control
			// basis color.
			labelSeparator.BackColor = AppColors.FlatArea.Basis.Color;
			listViewContainer1.BackColor = AppColors.FlatArea.Basis.Color;
			comboBoxCallType.BackColor = AppColors.FlatControl.Basis.Color;
			dialogBackgroundControl.BackColor = AppColors.FlatArea.Basis.Color;
			// Each icon's on image is recolored with the normal text color and its off image with
			// the disabled text color.
			iconNotes.OnImage = AppColors.FlatArea.ReplaceColor(iconNotes.OnImage, AppColors.FlatArea.Text.Color);
			iconNotes.OffImage = AppColors.FlatArea.ReplaceColor(iconNotes.OffImage, AppColors.FlatArea.DisabledText.Color);
			iconRecording.OnImage = AppColors.FlatArea.ReplaceColor(iconRecording.OnImage, AppColors.FlatArea.Text.Color);
			iconRecording.OffImage = AppColors.FlatArea.ReplaceColor(iconRecording.OffImage, AppColors.FlatArea.DisabledText.Color);
			iconStopwatch.OnImage = AppColors.FlatArea.ReplaceColor(iconStopwatch.OnImage, AppColors.FlatArea.Text.Color);
			iconStopwatch.OffImage = AppColors.FlatArea.ReplaceColor(iconStopwatch.OffImage, AppColors.FlatArea.DisabledText.Color);
			panel1.BackColor = AppColors.FlatArea.Basis.Color;

			// Refresh repaints the whole form with the new colors.
			Refresh();
		}

		void OnTextBoxNotesTextChanged(object sender, EventArgs e)
		{
			// Any text change enables both buttons, including changes made in code. Callers that
			// set the text themselves turn the buttons off again afterwards.
			buttonNotesCancel.Enabled = true;
			buttonNotesSave.Enabled = true;
		}

		/// <summary>
		/// Each row control gets the double-click handler when added and loses it when removed, so
		/// reused controls do not collect duplicate handlers.
		/// </summary>
		void ListRowAddedHandler(object sender, ListViewRowEventArgs e)
		{
			e.RowControl.Control.DoubleClick += new EventHandler(RowControlDoubleClick);
		}

		void ListRowRemovedHandler(object sender, ListViewRowEventArgs e)
		{
			e.RowControl.Control.DoubleClick -= new EventHandler(RowControlDoubleClick);
		}

		/// <summary>
		/// Double-click dialing is ignored while offline or for a call in progress. When
		/// PrepareToDial returns true, the number is offered for editing first, but it is dialed
		/// either way.
		/// </summary>
		void RowControlDoubleClick(object sender, EventArgs e)
		{
			if(disposed)
			{
				return;
			}
			if(offlineService.GetOffline())
			{
				return;
			}
			// The handler is attached to the row's inner control, so that control must itself
			// implement IRowControl or this throws.
			IRowControl rowControl = sender as IRowControl;
			if(rowControl == null)
			{
				throw new Exception("Unexpected RowControlDoubleClick from unknown sender");
			}
			IRowData rowData = rowControl.Data;
			// Rows that carry no data, or data that is not a call-log entry, are ignored.
			if(rowData == null)
			{
				return;
			}
			ICallLogEntry2 entry = rowData.Data as ICallLogEntry2;
			if(entry == null)
			{
				return;
			}
			if(IsInProgress(entry.Id))
			{
				return;
			}

			IDialHandler dialHandler;
			
			if(dialService.PrepareToDial(entry, out dialHandler))
			{
				dialHandler.EditedNumber = dialService.ShowEditPhoneDialog(dialHandler.EditedNumber);
			}

			dialService.Dial(dialHandler);
		}

		void OnAppSettingsChanged(object sender, AppSettingsChangedEventArgs args)
		{
			if(disposed)
			{
				return;
			}
			// This only reacts when the main-extensions flag changes. For other call types the
			// filter is left alone, and FilterBy applies the flag on the next switch back.
			if(appSettings.DisplayOnlyMainExtensionsMissedCalls != displayMainExtensionsMissedCalls)
			{
				displayMainExtensionsMissedCalls = appSettings.DisplayOnlyMainExtensionsMissedCalls;

				if(filter.Type == CallType.Incoming || filter.Type == CallType.Unspecified)
				{
					if(appSettings.DisplayOnlyMainExtensionsMissedCalls)
					{
						if(appSettings.DPExtension != string.Empty)
						{
							filter.DPExtension = appSettings.DPExtension;
						}

						if(appSettings.SPExtension != string.Empty)
						{
							filter.SPExtension = appSettings.SPExtension;
						}
					}
					else
					{
						filter.DPExtension = null;
						filter.SPExtension = null;
					}

					// Switching the restriction on resets scroll position and selection. Switching
					// it off only hands the filter over.
					if(appSettings.DisplayOnlyMainExtensionsMissedCalls)
					{
						viewController.DisableViewUpdates();
						viewController.TopRow = 0;
						viewController.Filter = filter;
						viewController.ClearFocused();
						viewController.ClearSelected();
						viewController.EnableViewUpdates();
						viewController.UpdateView();
					}
					else
					{
						viewController.Filter = filter;
					}
				}
			}
		}

		/// <summary>
		/// Reruns the selection logic so the details and button states follow changes such as a
		/// call ending.
		/// </summary>
		void OnCalllogserviceChanged(object sender, ChangeEventArgs args)
		{
			if(disposed)
			{
				return;
			}
			SelectedIndexChangedHandler(this, EventArgs.Empty);
		}
		
		/// <summary>
		/// Character and menu-select messages are swallowed with result 0. WM_MENUCHAR never
		/// reaches the base handler: for the two listed wParam values the result is set to 0,
		/// otherwise it is returned as received.
		/// </summary>
		protected override void WndProc( ref Message m )
		{
			if(m.Msg == WM_CHAR || m.Msg == WM_MENUSELECT)
			{
				m.Result = (IntPtr)0;
				return;
			}
			else if(m.Msg == WM_MENUCHAR)
			{
				int wParam = m.WParam.ToInt32();
				// Both wParam values are compared as full 32-bit values.
				if(wParam == 0x20000064 || wParam == 0x20000061)
				{
					m.Result = (IntPtr)0;
				}
				return;
			}
			
			base.WndProc (ref m);
		}
		#endregion

		/// <summary>
		/// Builds the control tree and applies the localized resources. Most labels and panels
		/// route MouseDown to GiveFocusToSidebar, and the four combo box items are loaded from
		/// resource strings in the order all, dialed, missed, received that IndexToCallType
		/// expects.
		/// </summary>
		private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SyriFen.YA3.CallLogWindow.CallLogWindow));
            this.sideBarControl = new SyriFen.Controls.SideBarControl();
            this.gradientPanel = new SyriFen.Controls.GradientPanel();
            this.controlBackground = new SyriFen.Controls.ControlBackground();
            this.buttonClose = new SyriFen.Controls.ButtonControl();
            this.dialogBackgroundControl = new SyriFen.Controls.DialogBackgroundControl();
            this.panel1 = new SyriFen.Controls.MirrorablePanel();
            this.labelResultListSingular = new SyriFen.Controls.FlatLabel();
            this.ellipsisLabelFilter = new SyriFen.Controls.EllipsisLabel();
            this.labelResultList = new SyriFen.Controls.FlatLabel();
            this.labelResultsCounter = new SyriFen.Controls.FlatLabel();
            this.labelDetails = new SyriFen.Controls.FlatLabel();
            this.labelSearchCriteria = new SyriFen.Controls.FlatLabel();
            this.dialogInnerPanel7 = new SyriFen.Controls.DialogInnerPanel();
            this.buttonNotesCancel = new SyriFen.Controls.ButtonControl();
            this.buttonNotesSave = new SyriFen.Controls.ButtonControl();
            this.dialogInnerPanel5 = new SyriFen.Controls.DialogInnerPanel();
            this.labelRecordingLength = new SyriFen.Controls.FlatLabel();
            this.labelCallDuration = new SyriFen.Controls.FlatLabel();
            this.labelRecordingLengthValue = new SyriFen.Controls.FlatLabel();
            this.labelStopwatchValue = new SyriFen.Controls.FlatLabel();
            this.labelDurationValue = new SyriFen.Controls.FlatLabel();
            this.labelCurrentNumber = new SyriFen.Controls.FlatLabel();
            this.labelCurrentCaller = new SyriFen.Controls.EllipsisLabel();
            this.iconRecording = new SyriFen.Controls.IconControl();
            this.iconStopwatch = new SyriFen.Controls.IconControl();
            this.labelStopwatch = new SyriFen.Controls.FlatLabel();
            this.iconNotes = new SyriFen.Controls.IconControl();
            this.textBoxNotes = new SyriFen.Controls.TextBoxControl();
            this.labelNotes = new SyriFen.Controls.FlatLabel();
            this.buttonPlay = new SyriFen.Controls.ButtonControl();
            this.dialogInnerPanel4 = new SyriFen.Controls.DialogInnerPanel();
            this.buttonDelete = new SyriFen.Controls.ButtonControl();
            this.buttonDial = new SyriFen.Controls.ButtonControl();
            this.dialogInnerPanel3 = new SyriFen.Controls.DialogInnerPanel();
            this.listViewContainer1 = new SyriFen.Controls.ListViewControl.ListViewContainer();
            this.panelListHeader = new SyriFen.Controls.MirrorablePanel();
            this.labelExtensionHeading = new SyriFen.Controls.FlatLabel();
            this.labelAnnotationHeading = new SyriFen.Controls.FlatLabel();
            this.labelWhenHeading = new SyriFen.Controls.FlatLabel();
            this.labelNumberHeading = new SyriFen.Controls.FlatLabel();
            this.labelNameHeading = new SyriFen.Controls.FlatLabel();
            this.labelTypeHeading = new SyriFen.Controls.FlatLabel();
            this.labelSeparator = new SyriFen.Controls.FlatLabel();
            this.dialogInnerPanel1 = new SyriFen.Controls.DialogInnerPanel();
            this.buttonClear = new SyriFen.Controls.ButtonControl();
            this.textBoxName = new SyriFen.Controls.TextBoxControl();
            this.labelName = new SyriFen.Controls.FlatLabel();
            this.comboBoxCallType = new SyriFen.Controls.ComboBoxControl();
            this.labelType = new SyriFen.Controls.FlatLabel();
            this.titlebarControl = new SyriFen.Controls.TitlebarControl();
            this.gradientPanel.SuspendLayout();
            this.controlBackground.SuspendLayout();
            this.dialogBackgroundControl.SuspendLayout();
            this.panel1.SuspendLayout();
            this.dialogInnerPanel7.SuspendLayout();
            this.dialogInnerPanel5.SuspendLayout();
            this.dialogInnerPanel4.SuspendLayout();
            this.dialogInnerPanel3.SuspendLayout();
            this.panelListHeader.SuspendLayout();
            this.dialogInnerPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // sideBarControl
            // 
            this.sideBarControl.BackColor = System.Drawing.Color.White;
            this.sideBarControl.CloseButton_ToolTip = "";
            this.sideBarControl.CollapseButton_ToolTip = "";
            this.sideBarControl.Collapsed = false;
            this.sideBarControl.Dimmed = false;
            resources.ApplyResources(this.sideBarControl, "sideBarControl");
            this.sideBarControl.ExpandButton_ToolTip = "";
            this.sideBarControl.HasCloseButton = true;
            this.sideBarControl.HasCollapseExpandButton = false;
            this.sideBarControl.HasMinimizeButton = true;
            this.sideBarControl.MinimizeButton_ToolTip = "";
            this.sideBarControl.Name = "sideBarControl";
            this.sideBarControl.Resizable = true;
            this.sideBarControl.TabStop = false;
            this.sideBarControl.UserMovable = true;
            // 
            // gradientPanel
            // 
            this.gradientPanel.Controls.Add(this.controlBackground);
            this.gradientPanel.Controls.Add(this.dialogBackgroundControl);
            this.gradientPanel.Controls.Add(this.titlebarControl);
            resources.ApplyResources(this.gradientPanel, "gradientPanel");
            this.gradientPanel.Name = "gradientPanel";
            this.gradientPanel.PanelBorderStyle.Bottom = true;
            this.gradientPanel.PanelBorderStyle.Dark = false;
            this.gradientPanel.PanelBorderStyle.Left = true;
            this.gradientPanel.PanelBorderStyle.Right = true;
            this.gradientPanel.PanelBorderStyle.Top = false;
            // 
            // controlBackground
            // 
            resources.ApplyResources(this.controlBackground, "controlBackground");
            this.controlBackground.BackColor = System.Drawing.SystemColors.Control;
            this.controlBackground.Controls.Add(this.buttonClose);
            this.controlBackground.Name = "controlBackground";
            // 
            // buttonClose
            // 
            this.buttonClose.BackColor = System.Drawing.Color.Transparent;
            this.buttonClose.DialogResult = System.Windows.Forms.DialogResult.None;
            this.buttonClose.Image = null;
            resources.ApplyResources(this.buttonClose, "buttonClose");
            this.buttonClose.Look = SyriFen.Controls.ButtonLookStyle.Flat;
            this.buttonClose.Name = "buttonClose";
            // 
            // dialogBackgroundControl
            // 
            resources.ApplyResources(this.dialogBackgroundControl, "dialogBackgroundControl");
            this.dialogBackgroundControl.Controls.Add(this.panel1);
            this.dialogBackgroundControl.Controls.Add(this.labelDetails);
            this.dialogBackgroundControl.Controls.Add(this.labelSearchCriteria);
            this.dialogBackgroundControl.Controls.Add(this.dialogInnerPanel7);
            this.dialogBackgroundControl.Controls.Add(this.dialogInnerPanel5);
            this.dialogBackgroundControl.Controls.Add(this.dialogInnerPanel4);
            this.dialogBackgroundControl.Controls.Add(this.dialogInnerPanel3);
            this.dialogBackgroundControl.Controls.Add(this.dialogInnerPanel1);
            this.dialogBackgroundControl.Dark = false;
            this.dialogBackgroundControl.Name = "dialogBackgroundControl";
            this.dialogBackgroundControl.MouseDown += new System.Windows.Forms.MouseEventHandler(this.GiveFocusToSidebar);
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this.labelResultListSingular);
            this.panel1.Controls.Add(this.ellipsisLabelFilter);
            this.panel1.Controls.Add(this.labelResultList);
            this.panel1.Controls.Add(this.labelResultsCounter);
            this.panel1.Name = "panel1";
            this.panel1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.GiveFocusToSidebar);
            // 
            // labelResultListSingular
            // 
            resources.ApplyResources(this.labelResultListSingular, "labelResultListSingular");
            this.labelResultListSingular.Name = "labelResultListSingular";
            this.labelResultListSingular.WordWrap = false;
            this.labelResultListSingular.MouseDown += new System.Windows.Forms.MouseEventHandler(this.GiveFocusToSidebar);
            // 
            // ellipsisLabelFilter
            // 
            resources.ApplyResources(this.ellipsisLabelFilter, "ellipsisLabelFilter");
            this.ellipsisLabelFilter.Name = "ellipsisLabelFilter";
            this.ellipsisLabelFilter.WordWrap = false;
            this.ellipsisLabelFilter.MouseDown += new System.Windows.Forms.MouseEventHandler(this.GiveFocusToSidebar);
            // 
            // labelResultList
            // 
            resources.ApplyResources(this.labelResultList, "labelResultList");
            this.labelResultList.Name = "labelResultList";
            this.labelResultList.WordWrap = false;
            this.labelResultList.MouseDown += new System.Windows.Forms.MouseEventHandler(this.GiveFocusToSidebar);
            // 
            // labelResultsCounter
            // 
            resources.ApplyResources(this.labelResultsCounter, "labelResultsCounter");
            this.labelResultsCounter.Name = "labelResultsCounter";
            this.labelResultsCounter.WordWrap = false;
            this.labelResultsCounter.MouseDown += new System.Windows.Forms.MouseEventHandler(this.GiveFocusToSidebar);
            // 
            // labelDetails
            // 
            resources.ApplyResources(this.labelDetails, "labelDetails");
            this.labelDetails.Name = "labelDetails";
            this.labelDetails.WordWrap = false;
            this.labelDetails.MouseDown += new System.Windows.Forms.MouseEventHandler(this.GiveFocusToSidebar);
            // 
            // labelSearchCriteria
            // 
            resources.ApplyResources(this.labelSearchCriteria, "labelSearchCriteria");
            this.labelSearchCriteria.Name = "labelSearchCriteria";
            this.labelSearchCriteria.WordWrap = false;
            this.labelSearchCriteria.MouseDown += new System.Windows.Forms.MouseEventHandler(this.GiveFocusToSidebar);
            // 
            // dialogInnerPanel7
            // 
            resources.ApplyResources(this.dialogInnerPanel7, "dialogInnerPanel7");
            this.dialogInnerPanel7.Controls.Add(this.buttonNotesCancel);
            this.dialogInnerPanel7.Controls.Add(this.buttonNotesSave);
            this.dialogInnerPanel7.CurveHeight = 5;
            this.dialogInnerPanel7.Name = "dialogInnerPanel7";
            this.dialogInnerPanel7.MouseDown += new System.Windows.Forms.MouseEventHandler(this.GiveFocusToSidebar);
            // 
            // buttonNotesCancel
            // 
            this.buttonNotesCancel.BackColor = System.Drawing.Color.FromArgb(((byte)(239)), ((byte)(235)), ((byte)(222)));
            this.buttonNotesCancel.DialogResult = System.Windows.Forms.DialogResult.None;
            resources.ApplyResources(this.buttonNotesCancel, "buttonNotesCancel");
            this.buttonNotesCancel.Image = null;
            this.buttonNotesCancel.Look = SyriFen.Controls.ButtonLookStyle.Metallic;
            this.buttonNotesCancel.Name = "buttonNotesCancel";
            // 
            // buttonNotesSave
            // 
            this.buttonNotesSave.BackColor = System.Drawing.Color.FromArgb(((byte)(239)), ((byte)(235)), ((byte)(222)));
            this.buttonNotesSave.DialogResult = System.Windows.Forms.DialogResult.None;
            resources.ApplyResources(this.buttonNotesSave, "buttonNotesSave");
            this.buttonNotesSave.Image = null;
            this.buttonNotesSave.Look = SyriFen.Controls.ButtonLookStyle.Metallic;
            this.buttonNotesSave.Name = "buttonNotesSave";
            // 
            // dialogInnerPanel5
            // 
            resources.ApplyResources(this.dialogInnerPanel5, "dialogInnerPanel5");
            this.dialogInnerPanel5.Controls.Add(this.labelRecordingLength);
            this.dialogInnerPanel5.Controls.Add(this.labelCallDuration);
            this.dialogInnerPanel5.Controls.Add(this.labelRecordingLengthValue);
            this.dialogInnerPanel5.Controls.Add(this.labelStopwatchValue);
            this.dialogInnerPanel5.Controls.Add(this.labelDurationValue);
            this.dialogInnerPanel5.Controls.Add(this.labelCurrentNumber);
            this.dialogInnerPanel5.Controls.Add(this.labelCurrentCaller);
            this.dialogInnerPanel5.Controls.Add(this.iconRecording);
            this.dialogInnerPanel5.Controls.Add(this.iconStopwatch);
            this.dialogInnerPanel5.Controls.Add(this.labelStopwatch);
            this.dialogInnerPanel5.Controls.Add(this.iconNotes);
            this.dialogInnerPanel5.Controls.Add(this.textBoxNotes);
            this.dialogInnerPanel5.Controls.Add(this.labelNotes);
            this.dialogInnerPanel5.Controls.Add(this.buttonPlay);
            this.dialogInnerPanel5.CurveHeight = 5;
            this.dialogInnerPanel5.Name = "dialogInnerPanel5";
            this.dialogInnerPanel5.MouseDown += new System.Windows.Forms.MouseEventHandler(this.GiveFocusToSidebar);
            // 
            // labelRecordingLength
            // 
            resources.ApplyResources(this.labelRecordingLength, "labelRecordingLength");
            this.labelRecordingLength.Name = "labelRecordingLength";
            this.labelRecordingLength.WordWrap = false;
            this.labelRecordingLength.MouseDown += new System.Windows.Forms.MouseEventHandler(this.GiveFocusToSidebar);
            // 
            // labelCallDuration
            // 
            resources.ApplyResources(this.labelCallDuration, "labelCallDuration");
            this.labelCallDuration.Name = "labelCallDuration";
            this.labelCallDuration.WordWrap = false;
            this.labelCallDuration.MouseDown += new System.Windows.Forms.MouseEventHandler(this.GiveFocusToSidebar);
            // 
            // labelRecordingLengthValue
            // 
            resources.ApplyResources(this.labelRecordingLengthValue, "labelRecordingLengthValue");
            this.labelRecordingLengthValue.Name = "labelRecordingLengthValue";
            this.labelRecordingLengthValue.WordWrap = false;
            this.labelRecordingLengthValue.MouseDown += new System.Windows.Forms.MouseEventHandler(this.GiveFocusToSidebar);
            // 
            // labelStopwatchValue
            // 
            resources.ApplyResources(this.labelStopwatchValue, "labelStopwatchValue");
            this.labelStopwatchValue.Name = "labelStopwatchValue";
            this.labelStopwatchValue.WordWrap = false;
            this.labelStopwatchValue.MouseDown += new System.Windows.Forms.MouseEventHandler(this.GiveFocusToSidebar);
            // 
            // labelDurationValue
            // 
            resources.ApplyResources(this.labelDurationValue, "labelDurationValue");
            this.labelDurationValue.Name = "labelDurationValue";
            this.labelDurationValue.WordWrap = false;
            this.labelDurationValue.MouseDown += new System.Windows.Forms.MouseEventHandler(this.GiveFocusToSidebar);
            // 
            // labelCurrentNumber
            // 
            resources.ApplyResources(this.labelCurrentNumber, "labelCurrentNumber");
            this.labelCurrentNumber.Name = "labelCurrentNumber";
            this.labelCurrentNumber.WordWrap = false;
            this.labelCurrentNumber.MouseDown += new System.Windows.Forms.MouseEventHandler(this.GiveFocusToSidebar);
            // 
            // labelCurrentCaller
            // 
            resources.ApplyResources(this.labelCurrentCaller, "labelCurrentCaller");
            this.labelCurrentCaller.Name = "labelCurrentCaller";
            this.labelCurrentCaller.WordWrap = false;
            this.labelCurrentCaller.MouseDown += new System.Windows.Forms.MouseEventHandler(this.GiveFocusToSidebar);
            // 
            // iconRecording
            // 
            resources.ApplyResources(this.iconRecording, "iconRecording");
            this.iconRecording.Color = null;
            this.iconRecording.Name = "iconRecording";
            this.iconRecording.OffImage = ((System.Drawing.Image)(resources.GetObject("iconRecording.OffImage")));
            this.iconRecording.On = false;
            this.iconRecording.OnImage = ((System.Drawing.Image)(resources.GetObject("iconRecording.OnImage")));
            this.iconRecording.TabStop = false;
            this.iconRecording.MouseDown += new System.Windows.Forms.MouseEventHandler(this.GiveFocusToSidebar);
            // 
            // iconStopwatch
            // 
            resources.ApplyResources(this.iconStopwatch, "iconStopwatch");
            this.iconStopwatch.Color = null;
            this.iconStopwatch.Name = "iconStopwatch";
            this.iconStopwatch.OffImage = ((System.Drawing.Image)(resources.GetObject("iconStopwatch.OffImage")));
            this.iconStopwatch.On = false;
            this.iconStopwatch.OnImage = ((System.Drawing.Image)(resources.GetObject("iconStopwatch.OnImage")));
            this.iconStopwatch.TabStop = false;
            this.iconStopwatch.MouseDown += new System.Windows.Forms.MouseEventHandler(this.GiveFocusToSidebar);
            // 
            // labelStopwatch
            // 
            resources.ApplyResources(this.labelStopwatch, "labelStopwatch");
            this.labelStopwatch.Name = "labelStopwatch";
            this.labelStopwatch.WordWrap = false;
            this.labelStopwatch.MouseDown += new System.Windows.Forms.MouseEventHandler(this.GiveFocusToSidebar);
            // 
            // iconNotes
            // 
            resources.ApplyResources(this.iconNotes, "iconNotes");
            this.iconNotes.Color = null;
            this.iconNotes.Name = "iconNotes";
            this.iconNotes.OffImage = ((System.Drawing.Image)(resources.GetObject("iconNotes.OffImage")));
            this.iconNotes.On = false;
            this.iconNotes.OnImage = ((System.Drawing.Image)(resources.GetObject("iconNotes.OnImage")));
            this.iconNotes.TabStop = false;
            this.iconNotes.MouseDown += new System.Windows.Forms.MouseEventHandler(this.GiveFocusToSidebar);
            // 
            // textBoxNotes
            // 
            resources.ApplyResources(this.textBoxNotes, "textBoxNotes");
            this.textBoxNotes.Cursor = System.Windows.Forms.Cursors.IBeam;
            this.textBoxNotes.Name = "textBoxNotes";
            // 
            // labelNotes
            // 
            resources.ApplyResources(this.labelNotes, "labelNotes");
            this.labelNotes.Name = "labelNotes";
            this.labelNotes.WordWrap = false;
            this.labelNotes.MouseDown += new System.Windows.Forms.MouseEventHandler(this.GiveFocusToSidebar);
            // 
            // buttonPlay
            // 
            resources.ApplyResources(this.buttonPlay, "buttonPlay");
            this.buttonPlay.BackColor = System.Drawing.Color.FromArgb(((byte)(239)), ((byte)(235)), ((byte)(222)));
            this.buttonPlay.DialogResult = System.Windows.Forms.DialogResult.None;
            this.buttonPlay.Image = null;
            this.buttonPlay.Look = SyriFen.Controls.ButtonLookStyle.Metallic;
            this.buttonPlay.Name = "buttonPlay";
            // 
            // dialogInnerPanel4
            // 
            resources.ApplyResources(this.dialogInnerPanel4, "dialogInnerPanel4");
            this.dialogInnerPanel4.Controls.Add(this.buttonDelete);
            this.dialogInnerPanel4.Controls.Add(this.buttonDial);
            this.dialogInnerPanel4.CurveHeight = 5;
            this.dialogInnerPanel4.Name = "dialogInnerPanel4";
            this.dialogInnerPanel4.MouseDown += new System.Windows.Forms.MouseEventHandler(this.GiveFocusToSidebar);
            // 
            // buttonDelete
            // 
            resources.ApplyResources(this.buttonDelete, "buttonDelete");
            this.buttonDelete.BackColor = System.Drawing.Color.FromArgb(((byte)(239)), ((byte)(235)), ((byte)(222)));
            this.buttonDelete.DialogResult = System.Windows.Forms.DialogResult.None;
            this.buttonDelete.Image = null;
            this.buttonDelete.Look = SyriFen.Controls.ButtonLookStyle.Metallic;
            this.buttonDelete.Name = "buttonDelete";
            // 
            // buttonDial
            // 
            this.buttonDial.BackColor = System.Drawing.Color.FromArgb(((byte)(239)), ((byte)(235)), ((byte)(222)));
            this.buttonDial.DialogResult = System.Windows.Forms.DialogResult.None;
            resources.ApplyResources(this.buttonDial, "buttonDial");
            this.buttonDial.Image = null;
            this.buttonDial.Look = SyriFen.Controls.ButtonLookStyle.Metallic;
            this.buttonDial.Name = "buttonDial";
            // 
            // dialogInnerPanel3
            // 
            resources.ApplyResources(this.dialogInnerPanel3, "dialogInnerPanel3");
            this.dialogInnerPanel3.Controls.Add(this.listViewContainer1);
            this.dialogInnerPanel3.Controls.Add(this.panelListHeader);
            this.dialogInnerPanel3.Controls.Add(this.labelSeparator);
            this.dialogInnerPanel3.CurveHeight = 5;
            this.dialogInnerPanel3.Name = "dialogInnerPanel3";
            this.dialogInnerPanel3.MouseDown += new System.Windows.Forms.MouseEventHandler(this.GiveFocusToSidebar);
            // 
            // listViewContainer1
            // 
            this.listViewContainer1.AllowDrop = true;
            this.listViewContainer1.AllowMultiItemDragDrop = false;
            resources.ApplyResources(this.listViewContainer1, "listViewContainer1");
            this.listViewContainer1.BackColor = System.Drawing.Color.FromArgb(((byte)(248)), ((byte)(161)), ((byte)(114)));
            this.listViewContainer1.Controller = null;
            this.listViewContainer1.DefaultColorScheme = true;
            this.listViewContainer1.DisableScrolling = false;
            this.listViewContainer1.EverAllowTabStop = true;
            this.listViewContainer1.GridLineColor = System.Drawing.Color.FromArgb(((byte)(246)), ((byte)(245)), ((byte)(242)));
            this.listViewContainer1.GridLines = true;
            this.listViewContainer1.IsDragSource = true;
            this.listViewContainer1.Name = "listViewContainer1";
            this.listViewContainer1.RowColor = System.Drawing.Color.FromArgb(((byte)(239)), ((byte)(235)), ((byte)(222)));
            this.listViewContainer1.RowCount = 0;
            this.listViewContainer1.RowHeight = 18;
            this.listViewContainer1.RowType = null;
            this.listViewContainer1.ScrollingEnabled = true;
            this.listViewContainer1.TopIndex = 0;
            // 
            // panelListHeader
            // 
            this.panelListHeader.Controls.Add(this.labelExtensionHeading);
            this.panelListHeader.Controls.Add(this.labelAnnotationHeading);
            this.panelListHeader.Controls.Add(this.labelWhenHeading);
            this.panelListHeader.Controls.Add(this.labelNumberHeading);
            this.panelListHeader.Controls.Add(this.labelNameHeading);
            this.panelListHeader.Controls.Add(this.labelTypeHeading);
            resources.ApplyResources(this.panelListHeader, "panelListHeader");
            this.panelListHeader.Name = "panelListHeader";
            // 
            // labelExtensionHeading
            // 
            this.labelExtensionHeading.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.labelExtensionHeading, "labelExtensionHeading");
            this.labelExtensionHeading.Name = "labelExtensionHeading";
            this.labelExtensionHeading.WordWrap = false;
            // 
            // labelAnnotationHeading
            // 
            resources.ApplyResources(this.labelAnnotationHeading, "labelAnnotationHeading");
            this.labelAnnotationHeading.BackColor = System.Drawing.Color.Transparent;
            this.labelAnnotationHeading.Name = "labelAnnotationHeading";
            this.labelAnnotationHeading.WordWrap = false;
            // 
            // labelWhenHeading
            // 
            resources.ApplyResources(this.labelWhenHeading, "labelWhenHeading");
            this.labelWhenHeading.BackColor = System.Drawing.Color.Transparent;
            this.labelWhenHeading.Name = "labelWhenHeading";
            this.labelWhenHeading.WordWrap = false;
            // 
            // labelNumberHeading
            // 
            resources.ApplyResources(this.labelNumberHeading, "labelNumberHeading");
            this.labelNumberHeading.BackColor = System.Drawing.Color.Transparent;
            this.labelNumberHeading.Name = "labelNumberHeading";
            this.labelNumberHeading.WordWrap = false;
            // 
            // labelNameHeading
            // 
            resources.ApplyResources(this.labelNameHeading, "labelNameHeading");
            this.labelNameHeading.BackColor = System.Drawing.Color.Transparent;
            this.labelNameHeading.Cursor = System.Windows.Forms.Cursors.Default;
            this.labelNameHeading.Name = "labelNameHeading";
            this.labelNameHeading.WordWrap = false;
            // 
            // labelTypeHeading
            // 
            this.labelTypeHeading.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.labelTypeHeading, "labelTypeHeading");
            this.labelTypeHeading.Name = "labelTypeHeading";
            this.labelTypeHeading.WordWrap = false;
            // 
            // labelSeparator
            // 
            resources.ApplyResources(this.labelSeparator, "labelSeparator");
            this.labelSeparator.BackColor = System.Drawing.Color.FromArgb(((byte)(248)), ((byte)(161)), ((byte)(114)));
            this.labelSeparator.Name = "labelSeparator";
            this.labelSeparator.WordWrap = false;
            // 
            // dialogInnerPanel1
            // 
            resources.ApplyResources(this.dialogInnerPanel1, "dialogInnerPanel1");
            this.dialogInnerPanel1.Controls.Add(this.buttonClear);
            this.dialogInnerPanel1.Controls.Add(this.textBoxName);
            this.dialogInnerPanel1.Controls.Add(this.labelName);
            this.dialogInnerPanel1.Controls.Add(this.comboBoxCallType);
            this.dialogInnerPanel1.Controls.Add(this.labelType);
            this.dialogInnerPanel1.CurveHeight = 5;
            this.dialogInnerPanel1.Name = "dialogInnerPanel1";
            this.dialogInnerPanel1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.GiveFocusToSidebar);
            // 
            // buttonClear
            // 
            this.buttonClear.BackColor = System.Drawing.Color.FromArgb(((byte)(239)), ((byte)(235)), ((byte)(222)));
            this.buttonClear.DialogResult = System.Windows.Forms.DialogResult.None;
            resources.ApplyResources(this.buttonClear, "buttonClear");
            this.buttonClear.Image = null;
            this.buttonClear.Look = SyriFen.Controls.ButtonLookStyle.Metallic;
            this.buttonClear.Name = "buttonClear";
            // 
            // textBoxName
            // 
            resources.ApplyResources(this.textBoxName, "textBoxName");
            this.textBoxName.Cursor = System.Windows.Forms.Cursors.IBeam;
            this.textBoxName.Name = "textBoxName";
            // 
            // labelName
            // 
            resources.ApplyResources(this.labelName, "labelName");
            this.labelName.Name = "labelName";
            this.labelName.WordWrap = false;
            this.labelName.MouseDown += new System.Windows.Forms.MouseEventHandler(this.GiveFocusToSidebar);
            // 
            // comboBoxCallType
            // 
            this.comboBoxCallType.AcceptKeyboardInput = true;
            this.comboBoxCallType.BackColor = System.Drawing.Color.FromArgb(((byte)(248)), ((byte)(175)), ((byte)(135)));
            this.comboBoxCallType.Border = true;
            this.comboBoxCallType.Cursor = System.Windows.Forms.Cursors.Hand;
            this.comboBoxCallType.DisplayMode = SyriFen.Controls.ComboBoxControlDisplayMode.Short;
            this.comboBoxCallType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboBoxCallType.DropDownWidth = 130;
            this.comboBoxCallType.Items.AddRange(new object[] {
            resources.GetString("comboBoxCallType.Items"),
            resources.GetString("comboBoxCallType.Items1"),
            resources.GetString("comboBoxCallType.Items2"),
            resources.GetString("comboBoxCallType.Items3")});
            this.comboBoxCallType.ItemStyle = SyriFen.Controls.ComboBoxItemBackgroundStyle.MultiColor;
            resources.ApplyResources(this.comboBoxCallType, "comboBoxCallType");
            this.comboBoxCallType.MaxTextLength = 32767;
            this.comboBoxCallType.Name = "comboBoxCallType";
            this.comboBoxCallType.SelectionStart = 0;
            this.comboBoxCallType.Style = SyriFen.Controls.ComboBoxControlStyle.Flat;
            this.comboBoxCallType.TextAlignment = System.Drawing.StringAlignment.Near;
            // 
            // labelType
            // 
            resources.ApplyResources(this.labelType, "labelType");
            this.labelType.Name = "labelType";
            this.labelType.WordWrap = false;
            this.labelType.MouseDown += new System.Windows.Forms.MouseEventHandler(this.GiveFocusToSidebar);
            // 
            // titlebarControl
            // 
            this.titlebarControl.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.titlebarControl, "titlebarControl");
            this.titlebarControl.LogoImage = ((System.Drawing.Image)(resources.GetObject("titlebarControl.LogoImage")));
            this.titlebarControl.Name = "titlebarControl";
            this.titlebarControl.TabStop = false;
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.gradientPanel);
            this.Controls.Add(this.sideBarControl);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.KeyPreview = true;
            this.Name = "CallLogWindow";
            this.gradientPanel.ResumeLayout(false);
            this.controlBackground.ResumeLayout(false);
            this.dialogBackgroundControl.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.dialogInnerPanel7.ResumeLayout(false);
            this.dialogInnerPanel5.ResumeLayout(false);
            this.dialogInnerPanel4.ResumeLayout(false);
            this.dialogInnerPanel3.ResumeLayout(false);
            this.panelListHeader.ResumeLayout(false);
            this.dialogInnerPanel1.ResumeLayout(false);
            this.ResumeLayout(false);

		}

		#region Hotkeys

		/// <summary>
		/// Clicking any background area moves focus away from the text boxes.
		/// </summary>
		private void GiveFocusToSidebar(object sender, MouseEventArgs e)
		{
			sideBarControl.Focus();
		}		

		private void MyKeyPress(object sender, KeyEventArgs e)
		{
			// Writes the active control's name to the console on every key release that reaches
			// the form.
			Console.WriteLine( this.ActiveControl.Name );
			
			// Only Alt combinations are handled here, and every other key passes through
			// unchanged.
			if (e.Alt)
			{
				//alt-t show the drop down menu
				ResourceManager resources = new ResourceManager(typeof(CallLogWindow));
				if (e.KeyCode == Keys.T)
				{
					// Alt+T toggles the call-type drop-down open or closed.
					comboBoxCallType.DroppedDown = !comboBoxCallType.DroppedDown;
					e.Handled = true;
				}
					
				//alt-a select "all calls"				
				if (e.KeyCode == Keys.A)
				{
					// Each Alt shortcut sets the combo text to the same resource string
					// InitializeComponent loaded for that item: Items for all, Items1 for dialed,
					// Items2 for missed and Items3 for received.
					comboBoxCallType.Text = resources.GetString("comboBoxCallType.Items");
					e.Handled = true;
				}

				//alt-d select "calls made"
				if (e.KeyCode == Keys.D)
				{
					comboBoxCallType.Text = resources.GetString("comboBoxCallType.Items1");
					e.Handled = true;
				}

				// alt-r select "calls received"
				if (e.KeyCode == Keys.R)
				{
					comboBoxCallType.Text = resources.GetString("comboBoxCallType.Items3");
					e.Handled = true;
				}

				// alt-m select "missed calls"
				if (e.KeyCode == Keys.M)
				{
					comboBoxCallType.Text = resources.GetString("comboBoxCallType.Items2");
					e.Handled = true;
				}
				
			}
			
		}
			
		#endregion


	}
}

/*
 * Implements a collapsible shutter window that shows one of three call-history lists (missed,
 * received, dialed) and keeps, for each list, the ids of calls that arrived while that list was
 * not on screen. The call log service's Changed event feeds those id lists. The three header icons
 * switch the displayed list through the list controller, and tooltips plus a red overlay on the
 * missed icon report the pending counts. The displayed type and the three id lists are read from
 * the store service in LoadSettings and written back in SaveState. Showing a list, by selecting it
 * or by expanding the shutter, clears that list's pending ids. Row clicks, double-clicks and a
 * context menu send the selected entry to the dial service or to named actions on the action list
 * service.
 */
using System;
using System.Collections;
using System.Resources;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using SyriFen.Framework;
using SyriFen.YA3.Calllog;
using SyriFen.YA3.Services.DialService;

using YA3 = SyriFen.YA3;
using Contacts= SyriFen.Contacts;
using Controls = SyriFen.Controls;
using ListViewControl = SyriFen.Controls.ListViewControl;
using Library = SyriFen.Library;


namespace SyriFen.YA3.Shutters.HistoryShutter
{
    public class HistoryShutter : ShutterWindow
    {
        private SyriFen.Controls.IconControl listIcon;
        private SyriFen.Controls.IconControl missedCallsIcon;
        /// <summary>
        /// Overlay drawn on the missed-calls icon while new missed calls are pending and the missed
        /// list is not on screen; it is loaded once from an embedded resource in the constructor.
        /// </summary>
        private readonly System.Drawing.Image redMissedCallsImage;
        private SyriFen.Controls.IconControl incomingCallsIcon;
        private SyriFen.Controls.IconControl outgoingCallsIcon;
        private SyriFen.Controls.FlatLabel missedLabel;
        private SyriFen.Controls.FlatLabel incomingLabel;
        private SyriFen.Controls.FlatLabel outgoingLabel;
        private System.ComponentModel.Container components = null;
        private System.Windows.Forms.ContextMenuStrip contextMenu;
        private System.Windows.Forms.ToolStripMenuItem menuItemCall;
        private System.Windows.Forms.ToolStripMenuItem menuRemove;
        private System.Windows.Forms.ToolStripMenuItem menuAdd;
        private System.Windows.Forms.ToolStripMenuItem menuSearch;
        /// <summary>
        /// Holds the row data and selection for listView. Its DisplayedList picks the call type
        /// shown, and changes are batched between DisableViewUpdates and EnableViewUpdates,
        /// followed by UpdateView.
        /// </summary>
        private HistoryListViewController controller = new HistoryListViewController();
        private ListViewControl.ListViewContainer listView;
        private readonly SyriFen.Framework.ActionListService actionlistservice;
        private YA3.Calllog.CallLogService calllogservice;
        private SyriFen.Framework.OfflineService offlineService;
        /// <summary>
        /// The call type the shutter shows. It starts as Missed, LoadSettings may replace it, and
        /// Init and ListIconClick copy it into controller.DisplayedList.
        /// </summary>
        YA3.Calllog.CallType displayedCallListType = YA3.Calllog.CallType.Missed;
        /// <summary>
        /// Maps each CallType to a boxed ListSettings value. InitListSettings fills all three keys,
        /// and StoreListSettings and LoadListSettings unbox without a null check, so neither may
        /// run before it.
        /// </summary>
        private readonly Hashtable listSettings = new Hashtable();
        private System.Windows.Forms.Panel panel1;
        /// <summary>
        /// A value type, so changing TopIndex means reading the struct out of listSettings,
        /// changing it and writing the whole struct back.
        /// </summary>
        private struct ListSettings
        {
            public int TopIndex;
        }
        /// <summary>
        /// Set at the start of Dispose so that a call log event arriving afterwards returns at once
        /// in OnCallLogServiceChanged.
        /// </summary>
        private bool disposed;
        private readonly ResourceManager resourceManager;
        private readonly DialService dialservice;
        /// <summary>
        /// Ids (strings) of missed calls not yet seen; the next two lists do the same for dialed
        /// and received calls. Their counts drive the tooltips, and SaveState persists them as
        /// whole ArrayList objects.
        /// </summary>
        private ArrayList newMissedList = new ArrayList();
        private ArrayList newDialedList = new ArrayList();
        private ArrayList newReceivedList = new ArrayList();

        /// <summary>
        /// Constructor
        /// </summary>
        public HistoryShutter()
        {
            // Creates the child controls first, because every statement below touches them.
            this.InitializeComponent();

            this.resourceManager = YA3.ResourceHelper.GetResourceManager();

            // Sizing applies only at run time. With the 136-pixel height, the dockable panel
            // becomes 132 pixels and the list panel 88 pixels high.
            if(!base.DesignMode)
            {
                this.Size = new System.Drawing.Size(360, 136);
                this.MaximumSize = new System.Drawing.Size(500, 471);
                this.dockablePanel.Height = this.Height - 4;
                this.panel1.Height = this.Height - 48;
                // The title is the grab panel's display name, a dash, and the trimmed localized
                // product name.
                this.Text = this.yaGrabPanel1.DisplayName + " - " + SyriFen.Library.LocalizationHelper.LoadString( "productname", YA3.ResourceHelper.GetResourceManager() ).Trim();
            }
            this.missedLabel.Font = SyriFen.Controls.Library.AppFonts.BoldTextFont;
            this.incomingLabel.Font = SyriFen.Controls.Library.AppFonts.BoldTextFont;
            this.outgoingLabel.Font = SyriFen.Controls.Library.AppFonts.BoldTextFont;
            this.redMissedCallsImage = SyriFen.Library.Images.getImage( this.GetType().Assembly, "SyriFen.YA3.Resources.icon_callsmissed_red.gif" );
            // Sets the initial icon state for the missed list. newMissedList is still empty here,
            // so its tooltip shows a count of 0 until Init runs.
            this.InitShutterForMissed();

            // A required service. Construction throws if it is not registered, as it also does for
            // the offline and call log services below.
            this.actionlistservice = (SyriFen.Framework.ActionListService)SyriFen.Framework.App.ServiceRegistry.Lookup( typeof( SyriFen.Framework.ActionListService ).FullName );

            if( this.actionlistservice == null )
            {
                throw new Exception( "Could not find Action List Service." );
            }

            this.LoadState();

            // The menu must exist before SetOfflineStatus, which inserts or removes the call item,
            // and before rows are added, since ListViewRowAdded gives this menu to each new row.
            this.contextMenu = this.CreateContextMenu();
            this.contextMenu.Opening += new CancelEventHandler(this.OnContextMenuOpening);

            // Hooked before the controller is given the view, so rows created by AddView and
            // UpdateView already get click handlers and the context menu.
            this.AttachToList();

            // The row type is assigned before AddView connects the controller to this view.
            this.listView.RowType = new ListViewControl.HistoryListRowItem().GetType();
            this.controller.DisableViewUpdates();
            // GetSelectedRowData relies on single selection, since it takes only the first
            // selected row.
            this.controller.SelectionMode = SyriFen.Controls.ListViewControl.SelectionMode.SingleSelection;
            this.controller.TopRow = 0;
            // The view is attached while updates are disabled, so EnableViewUpdates followed by
            // UpdateView renders it once.
            this.controller.AddView( this.listView );
            controller.EnableViewUpdates();
            controller.UpdateView();

            // Fills the per-type scroll positions that ListIconClick reads and writes.
            this.InitListSettings();

            this.offlineService = (SyriFen.Framework.OfflineService)SyriFen.Framework.App.ServiceRegistry.Lookup( typeof( OfflineService ).FullName );
            if( offlineService == null )
            {
                throw new Exception( "Could not find Offline Service." );
            }
            // Applies the current offline state once at start; later changes arrive through the
            // Change event subscribed next.
            this.SetOfflineStatus();
            this.offlineService.Change += new OfflineService.OfflineChanged( this.OnOfflineServiceChanged);

            this.listIcon.Color = SyriFen.Controls.Library.AppColors.FlatControl;
            // Under the BlackGlass surface style the three list icons use the Surface color,
            // otherwise FlatArea. OnAppearanceServiceChanged repeats the same choice when the
            // style changes.
            this.missedCallsIcon.Color = SyriFen.Controls.Services.AppearanceService.Instance.SurfaceStyle == SyriFen.Controls.SurfaceStyle.BlackGlass ? SyriFen.Controls.Library.AppColors.Surface : SyriFen.Controls.Library.AppColors.FlatArea;
            this.incomingCallsIcon.Color = SyriFen.Controls.Services.AppearanceService.Instance.SurfaceStyle == SyriFen.Controls.SurfaceStyle.BlackGlass ? SyriFen.Controls.Library.AppColors.Surface : SyriFen.Controls.Library.AppColors.FlatArea;
            this.outgoingCallsIcon.Color = SyriFen.Controls.Services.AppearanceService.Instance.SurfaceStyle == SyriFen.Controls.SurfaceStyle.BlackGlass ? SyriFen.Controls.Library.AppColors.Surface : SyriFen.Controls.Library.AppColors.FlatArea;

            // hook appearance service
            SyriFen.Controls.Services.AppearanceService.Instance.Change += new SyriFen.Controls.Services.AppearanceService.AppearanceChanged( OnAppearanceServiceChanged );

            calllogservice = ( CallLogService )SyriFen.Framework.App.ServiceRegistry.Lookup( typeof( CallLogService ).FullName );
            if( calllogservice != null )
            {
                calllogservice.Changed += new ChangeHandler( this.OnCallLogServiceChanged );
            }
            else
            {
                throw new Exception( "Could not find Call Log Service." );
            }

            this.ExpandCollapse += new System.EventHandler(this.OnHistoryShutterExpandCollapse);
            
            // Used by Call, the row double-click handler and Send2QCbox to prepare and place
            // calls.
            dialservice = (DialService)App.ServiceRegistry.Lookup( typeof( DialService ).FullName );

            // LoadSettings must run before Init, because Init pushes the loaded
            // displayedCallListType into the controller and uses the loaded id lists for the
            // tooltips.
            this.LoadSettings();
            this.Init();
        }

        /// <summary>
        /// Handler that does some check and create a logic for opening context menu.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void OnContextMenuOpening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // Call, Remove, Search and Add all need a selected entry that has a number. The
            // open-call-logs item is never changed here and stays enabled.
            ListViewControl.IRowData rowData = this.GetSelectedRowData();
            if ( rowData == null )
            {
                this.menuItemCall.Enabled = false;
                this.menuRemove.Enabled = false;
                this.menuSearch.Enabled = false;
                this.menuAdd.Enabled = false;
                return;
            }
            
            YA3.Calllog.ICallLogEntry2 entry = ((HistoryData) rowData.Data).Entry;
            // An entry whose Number is null or empty disables the same four items as an empty
            // selection.
            if ( String.IsNullOrEmpty( entry.Number ) == true )
            {
                this.menuItemCall.Enabled = false;
                this.menuRemove.Enabled = false;
                this.menuSearch.Enabled = false;
                this.menuAdd.Enabled = false;
                return;
            }
            this.menuItemCall.Enabled = true;
            this.menuRemove.Enabled = true;
            this.menuSearch.Enabled = true;
            this.menuAdd.Enabled = true;
        }

        /// <summary>
        /// Recomputes the icon color from the current surface style, applies it to the three list
        /// icons and repaints the window.
        /// </summary>
        private void OnAppearanceServiceChanged()
        {
            Controls.Library.AppColor color = SyriFen.Controls.Services.AppearanceService.Instance.SurfaceStyle == SyriFen.Controls.SurfaceStyle.BlackGlass ? SyriFen.Controls.Library.AppColors.Surface : SyriFen.Controls.Library.AppColors.FlatArea;
            this.missedCallsIcon.Color = color;
            this.incomingCallsIcon.Color = color;
            this.outgoingCallsIcon.Color = color;
            this.Refresh();
        }

        /// <summary>
        /// Private method for attaching an Adding/Removing handlers to a list.
        /// </summary>
		private void AttachToList()
		{
			// Hook up events
			this.listView.RowAdded += new ListViewControl.ListViewRowEventHandler( this.ListViewRowAdded );
			// Only row creation and removal are tracked here; ListViewRowAdded attaches the
			// handlers for each row.
			this.listView.RowRemoved += new ListViewControl.ListViewRowEventHandler( this.ListViewRowRemoved );
		}

        /// <summary>
        /// Private method for detaching the handlers from the list.
        /// </summary>
		private void DetachFromList()
		{
			// UnHook events
			this.listView.RowAdded -= new ListViewControl.ListViewRowEventHandler( this.ListViewRowAdded );
			// Removes handlers using new delegate instances. This works because delegates compare
			// equal when their target and method match.
			this.listView.RowRemoved -= new ListViewControl.ListViewRowEventHandler( this.ListViewRowRemoved );
		}

        /// <summary>
        /// Public methods for initiallization.
        /// </summary>
        public void Init()
        {
            // Pushes the displayed type into the controller and resets the scroll to the top in
            // one batched update.
            controller.DisableViewUpdates();
            controller.DisplayedList = displayedCallListType;
            controller.TopRow = 0;
            controller.EnableViewUpdates();
            controller.UpdateView();

            // Refreshes icons, labels and the selected list's tooltip for the displayed type; a
            // value outside the three types leaves them as they are.
            if( displayedCallListType == YA3.Calllog.CallType.Missed )
            {
                this.InitShutterForMissed();
            }
            else if( displayedCallListType == YA3.Calllog.CallType.Incoming )
            {
                this.InitShutterForIncoming();
            }
            else if( displayedCallListType == YA3.Calllog.CallType.Outgoing )
            {
                this.InitShutterForOutgoing();
            }

            // Get offline entries and append them to the list
            YA3.Calllog.ICallLogEntry2[] entries = calllogservice.OfflineEntries;
            // tool tip setup
            this.SetToolTip(this.missedCallsIcon, this.newMissedList.Count, "tooltipclicktoshowmissedcalls");
            this.SetToolTip(this.outgoingCallsIcon, this.newDialedList.Count, "tooltipclicktoshowdialedcalls");
            this.SetToolTip(this.incomingCallsIcon, this.newReceivedList.Count, "tooltipclicktoshowreceivedcalls");

            // Offline entries are replayed as one Add change so they are counted as new calls by
            // the same rule as live events. Example: entries with ids a and b become one event
            // with ids {a, b}, and OnCallLogServiceChanged looks each one up again through
            // GetCall.
            if (entries != null && entries.Length > 0)
            {
                string[] ids = new string[entries.Length];
                for (int j = 0; j < entries.Length; j++)
                {
                    ids[j] = entries[j].Id;
                }
                this.OnCallLogServiceChanged(this, new ChangeEventArgs(Status.Add, ids));
            }

            // When the shutter starts expanded, the ids of the list already on screen are cleared,
            // since those calls are visible.
            if (this.ShutterControl.Collapsed == false)
            {
                this.ClearActiveList();
            }
            // Re-evaluates the red missed-calls overlay after the lists may have changed above.
            this.UpdateCallCountsToolTip(CallType.Missed);
        }

        /// <summary>
        /// Public method for loading settings from Store.
        /// </summary>
        public void LoadSettings()
        {
            // Without a store service the defaults stay in place: the Missed list and empty id
            // lists.
            SyriFen.Framework.StoreService store = (SyriFen.Framework.StoreService)SyriFen.Framework.App.ServiceRegistry.Lookup("SyriFen.Framework.StoreService");
            if( store != null )
            {
                Object value = store["HistoryShutterSettings:DisplayedCallListType"];
                if( value != null )
                {
                    // A stored value that is not a CallType makes the cast throw. The exception is
                    // swallowed and the current type is kept.
                    try
                    {
                        displayedCallListType = (YA3.Calllog.CallType) value;
                    }
                    catch{}
                }

                value = store["HistoryShutterSettings:NewMissedCalls"];
                if (value != null)
                {
                    // A value that is not an ArrayList keeps the existing list object and empties
                    // it. The received and dialed lists below follow the same rule.
                    try
                    {
                        this.newMissedList = (ArrayList)value;
                    }
                    catch
                    {
                        this.newMissedList.Clear();
                    }
                }

                value = store["HistoryShutterSettings:NewReceivedCalls"];
                if (value != null)
                {
                    try
                    {
                        this.newReceivedList = (ArrayList)value;
                    }
                    catch
                    {
                        this.newReceivedList.Clear();
                    }
                }

                value = store["HistoryShutterSettings:NewDialedCalls"];
                if (value != null)
                {
                    try
                    {
                        this.newDialedList = (ArrayList)value;
                    }
                    catch
                    {
                        this.newDialedList.Clear();
                    }
                }
            }
        }

        /// <summary>
        /// Public method for storing settings to Store.
        /// </summary>
        public override void SaveState()
        {
            // Base state is saved first. A missing store service skips only the shutter-specific
            // keys.
            base.SaveState();

            SyriFen.Framework.StoreService store = (SyriFen.Framework.StoreService)SyriFen.Framework.App.ServiceRegistry.Lookup("SyriFen.Framework.StoreService");
            if( store != null )
            {
                // Saves the controller's DisplayedList, which Init and ListIconClick keep equal to
                // displayedCallListType.
                store["HistoryShutterSettings:DisplayedCallListType"] = controller.DisplayedList;
                // The live ArrayList objects are handed to the store; LoadSettings expects to read
                // ArrayLists back under these same keys.
                store["HistoryShutterSettings:NewMissedCalls"] = this.newMissedList;
                store["HistoryShutterSettings:NewReceivedCalls"] = this.newReceivedList;
                store["HistoryShutterSettings:NewDialedCalls"] = this.newDialedList;
            }
        }

        /// <summary>
        /// Builds the shared row menu. menuItemCall is created and wired here but not added,
        /// because SetOfflineStatus inserts it at the top only while online.
        /// </summary>
        private ContextMenuStrip CreateContextMenu()
        {
            this.menuRemove = CreateMenuItem("removefromlist");
            this.menuRemove.Click += new System.EventHandler(this.ContextMenuRemoveHandler);

            this.menuAdd = CreateMenuItem("addtopersonalcontactlist");
            this.menuAdd.Click += new System.EventHandler(this.ContextMenuAddHandler);


            ToolStripMenuItem menuOpenCalllogs = CreateMenuItem("opencalllogs");
            menuOpenCalllogs.Click += new System.EventHandler(this.ContextMenuOpenHandler);

            this.menuSearch = CreateMenuItem("contactsearch");
            this.menuSearch.Click += new System.EventHandler(this.ContextMenuSearchHandler);

            ToolStripSeparator seperator1 = new ToolStripSeparator();

            ToolStripSeparator seperator2 = new ToolStripSeparator();

            this.menuItemCall = this.CreateMenuItem("call");
            this.menuItemCall.Click += new System.EventHandler(this.ContextMenuCallHandler);

            ContextMenuStrip starContextMenu = new ContextMenuStrip();
            starContextMenu.ShowCheckMargin = false;
            starContextMenu.ShowImageMargin = false;
            // The order is open call logs, separator, add contact, remove, separator, search; the
            // call item sits above these when it is inserted at index 0.
            starContextMenu.Items.AddRange(new ToolStripItem[] {
                menuOpenCalllogs,
                seperator1,
                this.menuAdd,
                this.menuRemove,
                seperator2,
                this.menuSearch
                });
            return starContextMenu;
        }

        /// <summary>
        /// Creates an item with a caption localized from resourceKey and a fixed size of 175 by 18.
        /// </summary>
        private ToolStripMenuItem CreateMenuItem(string resourceKey)
        {
            ToolStripMenuItem menu = new ToolStripMenuItem(SyriFen.Library.LocalizationHelper.LoadString(resourceKey, this.resourceManager));
            menu.Size = new Size(175, 18);
            return menu;
        }

        /// <summary>
        /// Saves the controller's current top row under the given type. Unboxing throws if
        /// InitListSettings has not added that key.
        /// </summary>
        private void StoreListSettings( YA3.Calllog.CallType type )
        {
            ListSettings tmpListSettings = (ListSettings) this.listSettings[type];
            tmpListSettings.TopIndex = this.controller.TopRow;
            this.listSettings[type] = tmpListSettings;
        }

        /// <summary>
        /// Restores the saved top row for callType into the controller; the caller runs this inside
        /// a DisableViewUpdates batch.
        /// </summary>
        private void LoadListSettings( YA3.Calllog.CallType callType )
        {
            ListSettings tmpListSettings = (ListSettings) this.listSettings[callType];
            this.controller.TopRow = tmpListSettings.TopIndex;
        }

        /// <summary>
        /// Adds one entry per call type, each with TopIndex 0. Hashtable.Add throws on a duplicate
        /// key, so this runs once, from the constructor.
        /// </summary>
        private void InitListSettings()
        {
            ListSettings tmpMissedSettings = new ListSettings();
            ListSettings tmpIncomingSettings = new ListSettings();
            ListSettings tmpOutgoingSettings = new ListSettings();

            tmpMissedSettings.TopIndex = 0;
            tmpIncomingSettings.TopIndex = 0;
            tmpOutgoingSettings.TopIndex = 0;

            this.listSettings.Add(  YA3.Calllog.CallType.Missed, tmpMissedSettings );
            this.listSettings.Add(  YA3.Calllog.CallType.Incoming, tmpIncomingSettings );
            this.listSettings.Add(  YA3.Calllog.CallType.Outgoing, tmpOutgoingSettings );
        }

        /// <summary>
        /// Marks the missed list as selected. Its icon is switched off while the other two stay on,
        /// and only the missed label shows. All three overlays are cleared, and the header list
        /// icon copies the missed icon's on-image.
        /// </summary>
        private void InitShutterForMissed()
        {
			this.outgoingLabel.Hide();
			this.outgoingCallsIcon.OverlayImage = null;
			this.outgoingCallsIcon.On = true;
			this.incomingLabel.Hide();
			this.incomingCallsIcon.OverlayImage = null;
			this.incomingCallsIcon.On = true;
			this.missedLabel.Show();
			this.missedCallsIcon.OverlayImage = null;
			this.missedCallsIcon.On = false;
			this.listIcon.OnImage = this.missedCallsIcon.OnImage;
			this.SetToolTip(this.missedCallsIcon, this.newMissedList.Count, "tooltipclicktoshowmissedcalls");
        }

        /// <summary>
        /// Same as the missed variant but for the received list. Overlays are left as they are, so
        /// a pending red missed overlay stays visible.
        /// </summary>
        private void InitShutterForIncoming()
        {
			this.outgoingLabel.Hide();
			this.outgoingCallsIcon.On = true;
			this.missedLabel.Hide();
			this.missedCallsIcon.On = true;
			this.incomingLabel.Show();
			this.incomingCallsIcon.On = false;
			this.listIcon.OnImage = this.incomingCallsIcon.OnImage;
			this.SetToolTip(this.incomingCallsIcon, this.newReceivedList.Count, "tooltipclicktoshowreceivedcalls");
        }

        /// <summary>
        /// Selects the dialed list; like the incoming variant, it leaves overlays untouched.
        /// </summary>
        private void InitShutterForOutgoing()
        {
			this.missedLabel.Hide();
			this.missedCallsIcon.On = true;
			this.incomingLabel.Hide();
			this.incomingCallsIcon.On = true;
			this.outgoingLabel.Show();
			this.outgoingCallsIcon.On = false;
			this.listIcon.OnImage = this.outgoingCallsIcon.OnImage;
			this.SetToolTip(this.outgoingCallsIcon, this.newDialedList.Count, "tooltipclicktoshowdialedcalls");
        }

		/// <summary>
		/// Show dialed calls window
		/// </summary>
		[SyriFen.YA3.Acceleration.Accelerate()]
		public void ShowDialedCalls()
		{
            // Runs the same path as clicking the icon, so switching the list, expanding the
            // shutter and resetting the count all happen. The missed and received variants below
            // do the same.
            this.ListIconClick(this.outgoingCallsIcon, EventArgs.Empty);
		}

		/// <summary>
		/// Show missed calls window
		/// </summary>
		[SyriFen.YA3.Acceleration.Accelerate()]
		public void ShowMissedCalls()
		{
            this.ListIconClick(missedCallsIcon, EventArgs.Empty);
		}

		/// <summary>
		/// Show received calls window
		/// </summary>
		[SyriFen.YA3.Acceleration.Accelerate()]
		public void ShowReceivedCalls()
		{
            this.ListIconClick(this.incomingCallsIcon, EventArgs.Empty);
		}

        /// <summary>
        /// Eventhandler for list icon's click.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ListIconClick( object sender, System.EventArgs e )
        {
            Controls.IconControl icon;
            YA3.Calllog.CallType newActiveList;

            // The sender tells which list was chosen; any other sender is ignored and nothing
            // changes.
            if ( sender == this.missedCallsIcon )
            {
                icon = this.missedCallsIcon;
                newActiveList = CallType.Missed;
                this.InitShutterForMissed();
            }
            else if ( sender == this.incomingCallsIcon )
            {
                icon = this.incomingCallsIcon;
                newActiveList = CallType.Incoming;
                this.InitShutterForIncoming();
            }
            else if ( sender == this.outgoingCallsIcon )
            {
                icon = this.outgoingCallsIcon;
                newActiveList = CallType.Outgoing;
                this.InitShutterForOutgoing();
            }
            else
            {
                // should never get to here.
                return;
            }

            // The new type is set before ClearActiveList, so the pending ids cleared are those of
            // the list now shown.
            displayedCallListType = newActiveList;
            this.ClearActiveList();

            // Selecting a list always leaves the shutter expanded.
            if (this.ShutterControl.Collapsed == true)
            {
                this.ShutterControl.Expand();
            }

            // Drops the hand cursor that ListIconMouseEnter set, since this icon's list is now on
            // screen.
            icon.Cursor = Cursors.Arrow;

            // Both this call and LoadListSettings below use the new type. The current top row is
            // saved under it and then read back from the same entry, so the scroll position
            // carries over to the new list.
            this.StoreListSettings(displayedCallListType);
            
            this.controller.DisableViewUpdates();
            this.controller.DisplayedList = displayedCallListType; 
            this.LoadListSettings(displayedCallListType);
            this.controller.EnableViewUpdates();
            this.controller.UpdateView();

            // Refreshes the new list's tooltip, which now shows zero pending calls. For Missed,
            // the overlay branch is skipped because the list is shown expanded.
            this.UpdateCallCountsToolTip(newActiveList);
        }

        /// <summary>
        /// Empties the pending ids of the displayed list. It does not update tooltips, so callers
        /// refresh them afterwards.
        /// </summary>
        private void ClearActiveList()
        {
            if (displayedCallListType == CallType.Missed)
            {
                newMissedList.Clear();
            }
            else if (displayedCallListType == CallType.Incoming)
            {
                newReceivedList.Clear();
            }
            else if (displayedCallListType == CallType.Outgoing)
            {
                newDialedList.Clear();
            }
        }

        private void ListIconMouseEnter( object sender, System.EventArgs e )
        {
            Controls.IconControl icon;
            YA3.Calllog.CallType newActiveList;

            // Maps the hovered icon to its call type the same way ListIconClick does.
            if ( sender == this.missedCallsIcon )
            {
                icon = this.missedCallsIcon;
                newActiveList = CallType.Missed;
            }
            else if ( sender == this.incomingCallsIcon )
            {
                icon = this.incomingCallsIcon;
                newActiveList = CallType.Incoming;
            }
            else if ( sender == this.outgoingCallsIcon )
            {
                icon = this.outgoingCallsIcon;
                newActiveList = CallType.Outgoing;
            }
            else
            {
                // should never get to here.
                return;
            }
            // Don't update the curson when the currently displayed call list is visible.
            if ( displayedCallListType == newActiveList  &&  this.ShutterControl.Collapsed == false )
            {
                return;
            }
            // Any other icon, or any icon while the shutter is collapsed, shows a hand because
            // clicking it switches or opens the list.
            icon.Cursor = Cursors.Hand;
        }

        /// <summary>
        /// Resets the current cursor on leaving any list icon; each icon's own Cursor property
        /// keeps whatever was last set.
        /// </summary>
        private void ListIconMouseLeave( object sender, System.EventArgs e )
        {
            Cursor.Current = Cursors.Arrow;
        }
        
        /// <summary>
        /// Double click eventhandler for list icon.
        /// Show CallLog shutter on double click.
        /// </summary>
        private void OnListIconDoubleClick(object sender, EventArgs e)
        {
            // Opens the full call log window on the type currently shown; the context menu's open
            // item runs the same action.
            this.actionlistservice.ExecuteAction( "ShowCallLogWindow", this, new object[] {new YA3.CallLogWindow.ShowCallLogWindowEventArgs( this.displayedCallListType )} );
        }

        /// <summary>
        /// Attached to the grab panel, the header icons and the labels in InitializeComponent.
        /// </summary>
        private void ShutterMouseDownHandler(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // Clicking the title section should clear any selections
            controller.DisableViewUpdates();
            controller.ClearSelected();
            controller.ClearFocused();
            controller.EnableViewUpdates();
            controller.UpdateView();
        }

        /// <summary>
        /// Get selected IRowData and return a call log entry.
        /// </summary>
        private YA3.Calllog.ICallLogEntry2 GetSelectedCallLogEntry()
        {
            // Returns null when nothing is selected or the selected row has no data. Otherwise the
            // row data is cast to HistoryData, which throws for any other data type.
            ListViewControl.IRowData rowData = this.GetSelectedRowData();
            if ( rowData == null )
            {
                return null;
            }

            if( rowData.Data == null )
            {
                return null;
            }
            
            return ( (HistoryData) rowData.Data ).Entry;
        }

        /// <summary>
        /// Get the selected row data from the list via the controller
        /// </summary>
        /// <returns>
        /// The row data object or null if no valid row is selected
        /// </returns>
        private ListViewControl.IRowData GetSelectedRowData()
        {
            // Returns the first selected row; with single selection that is the only one.
            List<ListViewControl.IRowData> sel = this.controller.GetSelectedRows();
            if(sel.Count > 0)
               return this.controller.GetSelectedRows()[0];
           return null;
        }

        /// <summary>
		/// Dials the call log entry given.
		/// </summary>
        private void Call( ListViewControl.IRowData rowData )
        {
            // Exit if no valid row is selected
            if ( rowData == null )
            {
                // A null row does nothing, so the call item has no effect when nothing is
                // selected.
                return;
            }

            // Dial number
            YA3.Calllog.ICallLogEntry2 entry = ( ( HistoryData ) rowData.Data ).Entry;
            IDialHandler handler;
            // When PrepareToDial returns true, the user may edit the number first. Dial runs in
            // both cases, with the handler that PrepareToDial produced.
            if(dialservice.PrepareToDial(entry, out handler))
            {
                handler.EditedNumber = dialservice.ShowEditPhoneDialog(handler.EditedNumber);
            }
            dialservice.Dial(handler);
        }

        /// <summary>
        /// Hook up rows when they are added.
        /// </summary>
        private void ListViewRowAdded( object sender, ListViewControl.ListViewRowEventArgs e )
        {
            // Every row control shares the one context menu, so the menu's item state is set at
            // opening time from the selected row.
            lock( this )
            {
                e.RowControl.Control.Click += new System.EventHandler(this.RowControlClickHandler);
                e.RowControl.Control.DoubleClick += new System.EventHandler(this.RowControlDoubleClickHandler);

                // we assign the same context menu strip each time to every row when it's added
                e.RowControl.Control.ContextMenuStrip = this.contextMenu;
            }
        }

        /// <summary>
        /// Remove the event handlers from rows when they are removed.
        /// </summary>
        private void ListViewRowRemoved( object sender, ListViewControl.ListViewRowEventArgs e )
        {
            // Only the click handlers are removed; the shared ContextMenuStrip reference stays on
            // the control.
            lock( this )
            {
                e.RowControl.Control.Click -= new System.EventHandler(this.RowControlClickHandler);
                e.RowControl.Control.DoubleClick -= new System.EventHandler(this.RowControlDoubleClickHandler);
            }
        }

        /// <summary>
        /// When the user clicks on the list, but is currently not over
        /// a row, just clear the focus & selection.
        /// </summary>
        private void ProcessEmptyRowClick()
        {
            // The same batched clear of selection and focus as ShutterMouseDownHandler.
            this.controller.DisableViewUpdates();
            this.controller.ClearSelected();
            this.controller.ClearFocused();
            this.controller.EnableViewUpdates();
            this.controller.UpdateView();
        }

        /// <summary>
        /// Handle rows being clicked.
        /// </summary>
        private void RowControlClickHandler( object sender, System.EventArgs e )
        {
            lock( this )
            {
                // While offline, all row clicks are ignored, including clicks on rows without
                // data.
                if (this.offlineService.GetOffline() == true)
                {
                    return;
                }

                ListViewControl.IRowControl rowControl = ( ListViewControl.IRowControl ) sender;
                // A row control whose Data is null counts as an empty click, which clears
                // selection and focus.
                if ( rowControl.Data == null )
                {
                    this.ProcessEmptyRowClick();
                }
                else
                {
                    // A data row sends the controller's selected entry, not this control's own
                    // data, to the quick-connect display.
                    this.Send2QCbox();
                }
            }
        }

        /// <summary>
        /// Handle list row double click.
        /// </summary>
        private void RowControlDoubleClickHandler( object sender, System.EventArgs e )
        {
            lock( this )
            {
                if (this.offlineService.GetOffline() == true)
                {
                    return;
                }

                ListViewControl.IRowControl rowControl = ( ListViewControl.IRowControl ) sender;
                if ( rowControl.Data == null )
                {
                    this.ProcessEmptyRowClick();
                }
                else
                {
                    // A double-click dials the clicked control's own entry, bypassing the
                    // selection. The edit dialog appears only when PrepareToDial returns true.
                    YA3.Calllog.ICallLogEntry2 entry = ( ( HistoryData ) rowControl.Data.Data ).Entry;
                    IDialHandler handler;
                    if(dialservice.PrepareToDial(entry, out handler))
                    {
                        handler.EditedNumber = dialservice.ShowEditPhoneDialog(handler.EditedNumber);
                    }
                    dialservice.Dial(handler);
                }
            }
        }

        /// <summary>
        /// Eventhandler for Remove sstteing of melu item in context menu
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ContextMenuRemoveHandler( object sender, System.EventArgs e )
        {
            // Get calllog Entry
            YA3.Calllog.CallLogService calllogservice = ( CallLogService ) SyriFen.Framework.App.ServiceRegistry.Lookup( typeof( CallLogService ).FullName );
            // This local lookup shadows the calllogservice field.
            if( calllogservice == null )
            {
                throw new Exception( "Could not find Call Log Service." );
            }

            // Relies on OnContextMenuOpening having disabled this item when no entry is selected,
            // since entry is used without a null check.
            ICallLogEntry2 entry = this.GetSelectedCallLogEntry();
            ICallLogFilter filter = new CallLogFilter();
            filter.Type = entry.Type;
            filter.CallerNumber = entry.Number;
            // The filter spans the entry's whole calendar day: for an entry at 14:30 on day D,
            // MinDate is D at 00:00 and MaxDate is D+1 at 00:00. Every call of the same type from
            // the same number in that window is removed, not only the selected one.
            DateTime entryDate = entry.Date.Date;
            filter.MinDate = entryDate;
            filter.MaxDate = entryDate.AddDays(1);
            
            YA3.Calllog.ICallLogView iCallLogView = null;
            try
            {
                iCallLogView = calllogservice.Get(filter);
                // The view's full length is requested as one window, so all matching entries are
                // removed in one call. The view is disposed in finally even if removal throws.
                calllogservice.RemoveRange(iCallLogView.GetWindow(0, (int) iCallLogView.GetLength() ), false);
            }
            finally
            {
                if( iCallLogView != null )
                {
                    iCallLogView.Dispose();
                }
            }
        }

        /// <summary>
        /// Eventhandler for Add sstteing of melu item in context menu
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ContextMenuAddHandler( object sender, System.EventArgs e )
        {
            // Builds a personal contact from the selected entry, with one phone labelled with the
            // localized phone caption and holding the entry's number.
            ICallLogEntry2 entry = this.GetSelectedCallLogEntry();
            Contacts.IContact newContact = new Contacts.Contact();
            newContact.Phones = new Contacts.IPhone[]{new Contacts.Phone( SyriFen.Library.LocalizationHelper.LoadString( "phone", this.resourceManager ), entry.Number )};
            // The parsed list is read by index 0, 1 and 2 as first, middle and last name; the as
            // casts give null for elements that are not strings.
            ArrayList subtypeName = SyriFen.Text.StringTools.ParseNameToFirstMiddleLast(entry.Name);
            newContact.FirstName = subtypeName[0] as string;
            newContact.MiddleName = subtypeName[1] as string;
            newContact.LastName = subtypeName[2] as string;
            newContact.ContactType = Contacts.ContactType.Personal;
            newContact.Phones[0].ContactType = Contacts.ContactType.Personal;

            // Hands the new, unsaved contact to the CreateContact action.
            this.actionlistservice.ExecuteAction("CreateContact", this, new object[]{ (Contacts.IContact) newContact} );
        }

        /// <summary>
        /// Eventhandler for Open steting of melu item in context menu
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ContextMenuOpenHandler( object sender, System.EventArgs e )
		{
			this.actionlistservice.ExecuteAction( "ShowCallLogWindow", this, new object[] {new YA3.CallLogWindow.ShowCallLogWindowEventArgs( this.displayedCallListType )} );
        }


        /// <summary>
        /// Eventhandler for Search steting of melu item in context menu
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ContextMenuSearchHandler( object sender, System.EventArgs e )
        {
            ICallLogEntry2 entry = this.GetSelectedCallLogEntry();
            // Searches contacts by the selected entry's number; OnContextMenuOpening disables this
            // item when the entry has no number.
            this.actionlistservice.ExecuteAction( "SearchContactsByPhoneNumber", this, new object[]{ entry.Number } );
        }

        /// <summary>
        /// Eventhandler for Dialing steting of melu item in context menu
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void ContextMenuCallHandler( object sender, System.EventArgs e )
        {
            lock( this )
            {
                // GetSelectedRowData may return null, and Call then does nothing.
                this.Call( this.GetSelectedRowData() );
            }
        }

        /// <summary>
        /// Event handler for offline service change event.
        /// </summary>
        private void OnOfflineServiceChanged()
        {
            // Adds or removes the call menu item to match the new offline state.
            this.SetOfflineStatus();
        }

        /// <summary>
        /// Updates the tool tips for new missed calls
        /// should also be able to update the tool tips for other call lists
        /// as well. (for tracking how many calls we've missed)
        /// </summary>
        private void UpdateCallCountsToolTip(YA3.Calllog.CallType type)
        {
            // Each case refreshes only the given list's tooltip; only the Missed case also handles
            // the red overlay.
            switch ( type )
            {
                case YA3.Calllog.CallType.Missed:
                    // If the shutter is collapsed, or the currntly shown call list is not the 'Missed' call list, then
                    // show the red overlay image

                    if( ShutterControl.Collapsed == true ||
                        (ShutterControl.Collapsed == false && displayedCallListType != YA3.Calllog.CallType.Missed ))
                    {
                        // The condition above reduces to the shutter being collapsed or another
                        // list being shown. Example: expanded on Incoming with 2 pending missed
                        // ids, the red overlay appears and the missed icon is switched on.
                        if ( this.newMissedList.Count > 0 )
                        {
                            this.missedCallsIcon.OverlayImage = this.redMissedCallsImage;
                            this.missedCallsIcon.On = true;
                        }
                        else
                        {
                            // Move on, the call list is now being shown, so the red overlay disappears.
                            this.missedCallsIcon.OverlayImage = null;
                        }
                    }
		    // always update count
                    this.SetToolTip( this.missedCallsIcon, this.newMissedList.Count, "tooltipclicktoshowmissedcalls" );
                    break;
                case YA3.Calllog.CallType.Outgoing:
                    this.SetToolTip( this.outgoingCallsIcon, this.newDialedList.Count, "tooltipclicktoshowdialedcalls" );
                    break;
                case YA3.Calllog.CallType.Incoming:
                    this.SetToolTip( this.incomingCallsIcon, this.newReceivedList.Count, "tooltipclicktoshowreceivedcalls" );
                    break;
            }
        }

		/// <summary>
		/// Picks the resource key by count. A count of 1 uses resource + "#onenewcall"; any other
		/// count, 0 included, uses resource + "#xnewcalls%%" + count, so 3 pending missed calls
		/// look up "tooltipclicktoshowmissedcalls#xnewcalls%%3".
		/// </summary>
		private void SetToolTip( Control icon, int count, string resource )
		{
			if( count == 1 )
			{
				SyriFen.Controls.ToolTips.SetToolTip( icon, SyriFen.Library.LocalizationHelper.LoadString( resource + "#onenewcall", this.resourceManager ) );
			}
			else
			{
				SyriFen.Controls.ToolTips.SetToolTip( icon, SyriFen.Library.LocalizationHelper.LoadString( resource + "#xnewcalls%%" + count, this.resourceManager ) );
			}
		}

        private void OnCallLogServiceChanged(object sender, ChangeEventArgs args)
        {
		// Events arriving after Dispose has begun are ignored, because fields such as
		// calllogservice are already cleared.
		if (this.disposed)
			return;

            // The event carries no type, so removed ids are dropped from all three lists.
            // ArrayList.Remove drops one occurrence and ignores ids that are not present.
            if (args.status == Status.Remove)
            {
                foreach (string id in args.ids)
                {
                    this.newMissedList.Remove(id);
                    this.newDialedList.Remove(id);
                    this.newReceivedList.Remove(id);
                }

                this.UpdateCallCountsToolTip(CallType.Missed);
                this.UpdateCallCountsToolTip(CallType.Incoming);
                this.UpdateCallCountsToolTip(CallType.Outgoing);
            }
            else if (args.status == Status.Add)
            {
                foreach (string id in args.ids)
                {
                    // Ids that the service no longer resolves to an entry are skipped.
                    ICallLogEntry2 iCallLogEntry = this.calllogservice.GetCall(id);
                    if (iCallLogEntry != null)
                    {
		    
				if( iCallLogEntry.Type != this.displayedCallListType || iCallLogEntry.Type == CallType.Missed ) // Update new items if they are not going into the currently displayed list or if they are a missed call
				{
					// Example: while Incoming is displayed, a new incoming call is not counted,
					// but a new missed call is counted even while Missed is displayed. Ids are
					// appended without a duplicate check, so an id reported twice counts twice.
					switch (iCallLogEntry.Type)
					{
					    case CallType.Missed:
						this.newMissedList.Add(id);
						break;

					    case CallType.Outgoing:
						this.newDialedList.Add(id);
						break;

					    case CallType.Incoming:
						this.newReceivedList.Add(id);
						break;
					}

				}
                    }
                }
                // Tooltips are refreshed only for lists not on screen, so the displayed list's
                // tooltip keeps its last text. A missed id added while Missed is shown expanded
                // stays in the list until the next expand or list switch clears it.
                if (this.ShutterControl.Collapsed == true || (this.ShutterControl.Collapsed == false && displayedCallListType != CallType.Missed))
                {
                    this.UpdateCallCountsToolTip(CallType.Missed);
                }
                
                if (this.ShutterControl.Collapsed == true || (this.ShutterControl.Collapsed == false && displayedCallListType != CallType.Outgoing))
                {
                    this.UpdateCallCountsToolTip(CallType.Outgoing);
                }

                if (this.ShutterControl.Collapsed == true || (this.ShutterControl.Collapsed == false && displayedCallListType != CallType.Incoming))
                {
                    this.UpdateCallCountsToolTip(CallType.Incoming);
                }
            }
        }

        /// <summary>
        /// Removes the call menu item while offline and puts it back when online.
        /// </summary>
        private void SetOfflineStatus()
        {
            // menuItemCall is removed while offline and inserted at the top while online; the
            // constructor's call is the first to add it.
            if( this.offlineService.GetOffline() == true )
            {
                this.contextMenu.Items.Remove(this.menuItemCall);
            }
            else
            {
                this.contextMenu.Items.Insert(0, this.menuItemCall);
            }
        }

        /// <summary>
        /// Event handler for Expand Event
        /// </summary>
        private void OnHistoryShutterExpandCollapse(object sender, System.EventArgs e)
        {
            // On expand, the shown list's pending ids are cleared and its tooltip refreshed;
            // collapsing changes nothing.
            if( this.shutterControl1.Collapsed == false )
            {
                if ( this.displayedCallListType == YA3.Calllog.CallType.Missed )
                {
                    this.newMissedList.Clear();
                    this.UpdateCallCountsToolTip(YA3.Calllog.CallType.Missed);
                    // UpdateCallCountsToolTip leaves the overlay alone when Missed is shown
                    // expanded, so the icon state and overlay are reset here directly.
                    this.missedCallsIcon.On = false;
                    this.missedCallsIcon.OverlayImage = null;
                }
                else if ( this.displayedCallListType == YA3.Calllog.CallType.Incoming )
                {
                    this.newReceivedList.Clear();
                    this.UpdateCallCountsToolTip(YA3.Calllog.CallType.Incoming);
                }
                else if ( this.displayedCallListType == YA3.Calllog.CallType.Outgoing)
                {
                    this.newDialedList.Clear();
                    this.UpdateCallCountsToolTip(YA3.Calllog.CallType.Outgoing);
                }
            }
        }

        /// <summary>
        /// Key up event handler for the call list 
        /// </summary>
        private void OnListView_KeyUp(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            // Keyboard navigation sends the newly selected entry to the quick-connect display, as
            // a single click does.
            this.Send2QCbox();
        }

        /// <summary>
        /// Sends the selected entry to SetQuickConnectDisplay with a handler from PrepareToDial.
        /// The return value of PrepareToDial is ignored, no edit dialog is shown, and entries
        /// without a number are skipped.
        /// </summary>
        private void Send2QCbox()
        {
            ListViewControl.IRowData rowData = this.GetSelectedRowData();
            if (rowData == null || rowData.Data == null)
            {
                return;
            }

            YA3.Calllog.ICallLogEntry2 entry = ( ( HistoryData ) rowData.Data ).Entry;
            if(entry != null && entry.Number != null && entry.Number.Length > 0) 
            {
                IDialHandler handler;
                this.dialservice.PrepareToDial(entry, out handler);
                this.actionlistservice.ExecuteAction( "SetQuickConnectDisplay", this, new object[]{null, handler, false});
            }
        }

        /// <summary>
        /// Clean up
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            try
            {
		// Set before anything is torn down, so OnCallLogServiceChanged stops using the services.
		this.disposed = true;

            if( disposing )
            {
                if( components != null )
                {
                    components.Dispose();
                }

                if( offlineService != null )
                {
                    // Unsubscribing stops the services from calling back into this window after it
                    // is disposed.
                    this.offlineService.Change -= new OfflineService.OfflineChanged( this.OnOfflineServiceChanged);
                    this.offlineService = null;
                }

                if ( calllogservice != null )
                {
                    calllogservice.Changed -= new ChangeHandler( this.OnCallLogServiceChanged );
                    this.calllogservice = null;
                }

                if( controller != null )
                {
                    controller.Dispose();
                    controller = null;
                }
                if( listView != null )
                {
                    // Row handlers are detached before the view is disposed.
                    this.DetachFromList();
                    this.listView.Dispose();
                    this.listView = null;
                }
            }
            }
            finally
            {
            // Runs even if the cleanup above throws.
            base.Dispose( disposing );
            }
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( HistoryShutter ) );
            this.listIcon = new SyriFen.Controls.IconControl();
            this.missedLabel = new SyriFen.Controls.FlatLabel();
            this.missedCallsIcon = new SyriFen.Controls.IconControl();
            this.incomingCallsIcon = new SyriFen.Controls.IconControl();
            this.outgoingCallsIcon = new SyriFen.Controls.IconControl();
            this.incomingLabel = new SyriFen.Controls.FlatLabel();
            this.outgoingLabel = new SyriFen.Controls.FlatLabel();
            this.listView = new SyriFen.Controls.ListViewControl.ListViewContainer();
            this.panel1 = new System.Windows.Forms.Panel();
            this.yaGrabPanel1.SuspendLayout();
            this.dockablePanel.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // sideBarControl1
            // 
            resources.ApplyResources(this.sideBarControl1, "sideBarControl1");
            // 
            // yaGrabPanel1
            // 
            this.yaGrabPanel1.Controls.Add(this.panel1);
            this.yaGrabPanel1.Controls.Add(this.outgoingCallsIcon);
            this.yaGrabPanel1.Controls.Add(this.incomingCallsIcon);
            this.yaGrabPanel1.Controls.Add(this.missedCallsIcon);
            this.yaGrabPanel1.Controls.Add(this.shutterControl1);
            resources.ApplyResources(this.yaGrabPanel1, "yaGrabPanel1");
            this.yaGrabPanel1.DisplayNameX = 29;
            this.yaGrabPanel1.HasGrabHandleOnLeftSide = true;
            this.yaGrabPanel1.Name = "yaGrabPanel1";
            this.yaGrabPanel1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ShutterMouseDownHandler);
            this.yaGrabPanel1.Controls.SetChildIndex(this.shutterControl1, 0);
            this.yaGrabPanel1.Controls.SetChildIndex(this.missedCallsIcon, 0);
            this.yaGrabPanel1.Controls.SetChildIndex(this.incomingCallsIcon, 0);
            this.yaGrabPanel1.Controls.SetChildIndex(this.outgoingCallsIcon, 0);
            this.yaGrabPanel1.Controls.SetChildIndex(this.panel1, 0);
            // 
            // dockablePanel
            // 
            this.dockablePanel.HelpString = "Histlists.html";
            resources.ApplyResources(this.dockablePanel, "dockablePanel");
            // 
            // listIcon
            // 
            this.listIcon.BackColor = System.Drawing.Color.Transparent;
            this.listIcon.Color = null;
            this.listIcon.Cursor = System.Windows.Forms.Cursors.Hand;
            resources.ApplyResources(this.listIcon, "listIcon");
            this.listIcon.Name = "listIcon";
            this.listIcon.OffImage = null;
            this.listIcon.On = true;
            this.listIcon.OnImage = ((System.Drawing.Image)(resources.GetObject("listIcon.OnImage")));
            this.listIcon.TabStop = false;
            this.listIcon.DoubleClick += new System.EventHandler(this.OnListIconDoubleClick);
            this.listIcon.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ShutterMouseDownHandler);
            // 
            // missedLabel
            // 
            resources.ApplyResources(this.missedLabel, "missedLabel");
            this.missedLabel.Name = "missedLabel";
            this.missedLabel.WordWrap = true;
            this.missedLabel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ShutterMouseDownHandler);
            // 
            // missedCallsIcon
            // 
            resources.ApplyResources(this.missedCallsIcon, "missedCallsIcon");
            this.missedCallsIcon.BackColor = System.Drawing.Color.Transparent;
            this.missedCallsIcon.Color = null;
            this.missedCallsIcon.Name = "missedCallsIcon";
            this.missedCallsIcon.OffImage = ((System.Drawing.Image)(resources.GetObject("missedCallsIcon.OffImage")));
            this.missedCallsIcon.On = true;
            this.missedCallsIcon.OnImage = ((System.Drawing.Image)(resources.GetObject("missedCallsIcon.OnImage")));
            this.missedCallsIcon.TabStop = false;
            this.missedCallsIcon.MouseLeave += new System.EventHandler(this.ListIconMouseLeave);
            this.missedCallsIcon.Click += new System.EventHandler(this.ListIconClick);
            this.missedCallsIcon.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ShutterMouseDownHandler);
            this.missedCallsIcon.MouseEnter += new System.EventHandler(this.ListIconMouseEnter);
            // 
            // incomingCallsIcon
            // 
            resources.ApplyResources(this.incomingCallsIcon, "incomingCallsIcon");
            this.incomingCallsIcon.BackColor = System.Drawing.Color.Transparent;
            this.incomingCallsIcon.Color = null;
            this.incomingCallsIcon.Name = "incomingCallsIcon";
            this.incomingCallsIcon.OffImage = ((System.Drawing.Image)(resources.GetObject("incomingCallsIcon.OffImage")));
            this.incomingCallsIcon.On = true;
            this.incomingCallsIcon.OnImage = ((System.Drawing.Image)(resources.GetObject("incomingCallsIcon.OnImage")));
            this.incomingCallsIcon.TabStop = false;
            this.incomingCallsIcon.MouseLeave += new System.EventHandler(this.ListIconMouseLeave);
            this.incomingCallsIcon.Click += new System.EventHandler(this.ListIconClick);
            this.incomingCallsIcon.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ShutterMouseDownHandler);
            this.incomingCallsIcon.MouseEnter += new System.EventHandler(this.ListIconMouseEnter);
            // 
            // outgoingCallsIcon
            // 
            resources.ApplyResources(this.outgoingCallsIcon, "outgoingCallsIcon");
            this.outgoingCallsIcon.BackColor = System.Drawing.Color.Transparent;
            this.outgoingCallsIcon.Color = null;
            this.outgoingCallsIcon.Name = "outgoingCallsIcon";
            this.outgoingCallsIcon.OffImage = ((System.Drawing.Image)(resources.GetObject("outgoingCallsIcon.OffImage")));
            this.outgoingCallsIcon.On = true;
            this.outgoingCallsIcon.OnImage = ((System.Drawing.Image)(resources.GetObject("outgoingCallsIcon.OnImage")));
            this.outgoingCallsIcon.TabStop = false;
            this.outgoingCallsIcon.MouseLeave += new System.EventHandler(this.ListIconMouseLeave);
            this.outgoingCallsIcon.Click += new System.EventHandler(this.ListIconClick);
            this.outgoingCallsIcon.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ShutterMouseDownHandler);
            this.outgoingCallsIcon.MouseEnter += new System.EventHandler(this.ListIconMouseEnter);
            // 
            // incomingLabel
            // 
            resources.ApplyResources(this.incomingLabel, "incomingLabel");
            this.incomingLabel.Name = "incomingLabel";
            this.incomingLabel.WordWrap = true;
            this.incomingLabel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ShutterMouseDownHandler);
            // 
            // outgoingLabel
            // 
            resources.ApplyResources(this.outgoingLabel, "outgoingLabel");
            this.outgoingLabel.Name = "outgoingLabel";
            this.outgoingLabel.WordWrap = true;
            this.outgoingLabel.MouseDown += new System.Windows.Forms.MouseEventHandler(this.ShutterMouseDownHandler);
            // 
            // listView
            // 
            this.listView.AllowDrop = true;
            this.listView.AllowMultiItemDragDrop = false;
            resources.ApplyResources(this.listView, "listView");
            this.listView.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(205)))), ((int)(((byte)(219)))), ((int)(((byte)(239)))));
            this.listView.Controller = null;
            this.listView.DefaultColorScheme = true;
            this.listView.DisableScrolling = false;
            this.listView.EverAllowTabStop = true;
            this.listView.GridLineColor = System.Drawing.Color.FromArgb(((int)(((byte)(246)))), ((int)(((byte)(245)))), ((int)(((byte)(242)))));
            this.listView.GridLines = true;
            this.listView.IsDragSource = true;
            this.listView.Name = "listView";
            this.listView.RowColor = System.Drawing.Color.FromArgb(((int)(((byte)(239)))), ((int)(((byte)(235)))), ((int)(((byte)(222)))));
            this.listView.RowCount = 0;
            this.listView.RowHeight = 19;
            this.listView.RowType = null;
            this.listView.ScrollingEnabled = true;
            this.listView.TopIndex = 0;
            this.listView.KeyUp += new System.Windows.Forms.KeyEventHandler(this.OnListView_KeyUp);
            // 
            // panel1
            // 
            resources.ApplyResources(this.panel1, "panel1");
            this.panel1.Controls.Add(this.listView);
            this.panel1.Controls.Add(this.incomingLabel);
            this.panel1.Controls.Add(this.outgoingLabel);
            this.panel1.Controls.Add(this.missedLabel);
            this.panel1.Controls.Add(this.listIcon);
            this.panel1.Name = "panel1";
            // 
            // HistoryShutter
            // 
            resources.ApplyResources(this, "$this");
            this.Name = "HistoryShutter";
            this.yaGrabPanel1.ResumeLayout(false);
            this.dockablePanel.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion
    }
}

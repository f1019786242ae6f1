using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Threading;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

using SyriFen;
using SyriFen.YA3;
using SyriFen.Library;
using SyriFen.Framework;
using SyriFen.Controls;
using SyriFen.Controls.ListViewControl;
using SyriFen.Controls.Services;

namespace SyriFen.Collaboration
{
	public class ConferencesWindow : SyriFen.Controls.MenuForm
	{
        public delegate void ConferencesInitEventHandler(ConferencesInitErrorEventArgs args);
        public event ConferencesInitEventHandler ErrorGettingConferences;

		public ConferencesWindow()
		{
			InitializeComponent();
            Text = LocalizationHelper.ReplaceProductName(Text);
            Icon = App.AppIcon;

            // Restore size and location
            StoreService storeSvc = (StoreService)App.ServiceRegistry.Lookup("SyriFen.Framework.StoreService");
            object data;
            if (storeSvc != null)
            {
                data = storeSvc[this.GetType().FullName + ":WindowLocation"];

                if (data != null)
                {
                    this.Location = (Point)data;
                    Gfx.ForceLocationOnScreen(this, 50);

                    // Use the restored location
                    this.StartPosition = FormStartPosition.Manual;
                }

                data = storeSvc[this.GetType().FullName + ":WindowSize"];
                if (data != null)
                    this.Size = (Size)data;
            }

            appSettingsService = (AppSettingsService)App.ServiceRegistry.Lookup(
                typeof(AppSettingsService).FullName);
            if (appSettingsService == null)
                throw new ApplicationException("Cannnot find " + typeof(AppSettingsService).FullName + " service.");
            appearanceService = (AppearanceService)App.ServiceRegistry.Lookup(typeof(AppearanceService).FullName);
            if (appearanceService == null)
                throw new ApplicationException("Cannnot find " + typeof(AppearanceService).FullName + " service.");

            // hook up Appearance change event handle 
            appearanceService.Change += new AppearanceService.AppearanceChanged(OnAppearanceChanged);

            // Handle login changes
            appSettingsService.Changed += new SyriFen.YA3.AppSettingsService.AppSettingsChangedEventHandler(OnAppSettingsChanged);

            // Get a ref to the Collab web service proxy
            collabSvcProxy = (CollaborationServiceProxy)App.ServiceRegistry.Lookup(typeof(CollaborationServiceProxy).FullName);
            if (collabSvcProxy == null)
                throw new ApplicationException("Cannnot find " + typeof(CollaborationServiceProxy).FullName + " service.");

            this.conferenceRowContextMenu = new ContextMenu();
            this.conferenceRowContextMenu.Popup += new EventHandler(this.OnConferenceRowContextMenuPopup);
            conferencesListViewContainer.RowAdded += new ListViewRowEventHandler(this.OnConferencesListViewContainerRowAdded);
            conferencesListViewContainer.RowRemoved += new ListViewRowEventHandler(this.OnConferencesListViewContainerRowRemoved);

            this.conferencesListViewController = new ConferencesListViewController();

            conferencesListViewContainer.RowType = typeof(ConferenceRowControl);
            this.conferencesListViewController.DisableViewUpdates();
            this.conferencesListViewController.AddView(conferencesListViewContainer);
            this.conferencesListViewController.TopRow = 0;
            this.conferencesListViewController.SelectionMode = SyriFen.Controls.ListViewControl.SelectionMode.SingleSelection;
            this.conferencesListViewController.EnableViewUpdates();
            this.conferencesListViewController.UpdateView();
            this.conferencesListViewController.SelectedRowsChanged += new System.EventHandler(this.OnConferencesListViewControllerSelectedRowsChanged);

            MaximumSize = new Size(800, 600);
            conferencesListViewContainer.KeyPress += new KeyPressEventHandler(this.OnTextEntryKeyPress);

            //Populate the window with server-side data
            GetConferencesDelegate getConferences = new GetConferencesDelegate(this.GetConferences);
            getConferences.BeginInvoke(new AsyncCallback(this.OnGetConferencesCompleted), getConferences);
        }
        
        delegate string GetConferencesDelegate();

        // This is called on a ThreadPool thread.
        private string GetConferences()
        {
            try
            {
                conferencesListViewController.GetConferences();
                return string.Empty;
            }
            catch (Exception err)
            {
                Application.Log.LogError("ConferencesWindow", "Error getting conference list: " + err);
                return err.ToString();
            }
        }

        // Should be called on a ThreadPool thread (not the same one that called GetConferences
        // but it won't make a difference in this case).
        private void OnGetConferencesCompleted(IAsyncResult result)
        {
            GetConferencesDelegate getConferences = (GetConferencesDelegate)result.AsyncState;
            string errorMessage = getConferences.EndInvoke(result);
            // Call back on the UI thread
            App.MainUIThread.Execute(
                new HandleGetConferencesDelegate(this.HandleGetConferencesCompleted), errorMessage);
        }

        delegate void HandleGetConferencesDelegate(string errorMessage);

        // errorMessage: empty if there was no error; otherwise a string describing the error.
        private void HandleGetConferencesCompleted(string errorMessage)
        {
            if (disposed)
                return;

            if (errorMessage != string.Empty)
            {
                SyriFen.Library.Events.Fire(ErrorGettingConferences, new ConferencesInitErrorEventArgs(errorMessage));
                return;
            }

            labelInProgress.Visible = false;
            refreshButton.Enabled = true;

            LanguageService language = (LanguageService)App.ServiceRegistry.Lookup(
                typeof(LanguageService).FullName);
            language.SetCurrentLanguageOnThread(Thread.CurrentThread);

            conferencesListViewContainer.SuspendUpdates();
            conferencesListViewController.Update();
            RestoreFocusToPreviouslyFocusedControl();
            conferencesListViewContainer.ResumeUpdates();
        }

        private void RestoreFocusToPreviouslyFocusedControl()
        {
            if (this.PreviouslyFocusedControl != null && this.PreviouslyFocusedControl.Enabled)
            {
                //if we had focus on the list and there are no conferences, focus the refresh button
                if (PreviouslyFocusedControl == conferencesListViewContainer && conferencesListViewController.RowCount == 0)
                    refreshButton.Focus();
                else
                    PreviouslyFocusedControl.Focus();
            }
            else
                closeButton.Focus();
        }

        // Appearance service change event handle, this is for theme changing
        private void OnAppearanceChanged()
        {
            if (disposed)
                return;

            Refresh();
        }

        // AppSettings service change event handle
        private void OnAppSettingsChanged(object sender, SyriFen.YA3.AppSettingsChangedEventArgs args)
        {
            if (disposed)
                return;

            conferencesListViewController.RenderOwnerDisplayNames();
            conferencesListViewContainer.UpdateView();
        }

        /// <summary>
        /// Occurs when the window is activated.
        /// </summary>
        protected override void OnActivated(EventArgs e)
        {
            sideBar.Dimmed = false;
            base.OnActivated(e);
        }

        protected override void Dispose(bool disposing)
        {
            disposed = true;
            if (disposing)
            {
                if (components != null)
                    components.Dispose();

                if (conferencesListViewController != null)
                {
                    conferencesListViewController.SelectedRowsChanged -= new System.EventHandler(this.OnConferencesListViewControllerSelectedRowsChanged);
                    conferencesListViewController.Dispose();
                    conferencesListViewController = null;
                }

                if (appearanceService != null)
                {
                    // remove the Appearance changed handle
                    appearanceService.Change -= new AppearanceService.AppearanceChanged(this.OnAppearanceChanged);

                    // remove AppSettingsService change event handler
                    appSettingsService.Changed -= new SyriFen.YA3.AppSettingsService.AppSettingsChangedEventHandler(this.OnAppSettingsChanged);
                    appearanceService = null;
                }
            }

            base.Dispose(disposing);
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            if (disposed)
                return;
            // reset if we're closing it
            if (WindowState != FormWindowState.Minimized)
            {
                // Save size and location
                StoreService storeSvc = (StoreService)App.ServiceRegistry.Lookup("SyriFen.Framework.StoreService");
                if (storeSvc != null)
                {
                    storeSvc[this.GetType().FullName + ":WindowLocation"] = this.Location;
                    storeSvc[this.GetType().FullName + ":WindowSize"] = this.Size;
                }
            }

            base.OnClosing(e);
        }

        protected override void OnDeactivate(System.EventArgs e)
        {
            if (disposed)
                return;
            sideBar.Dimmed = true;
            base.OnDeactivate(e);
        }

        protected override System.Windows.Forms.CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;

                // turn on WS_SYSMENU and WS_MINIMIZEBOX
                cp.Style |= 0x000A0000;

                // turn off WS_MAXIMIZEBOX
                cp.Style &= ~0x00010000;
                return cp;
            }
        }

        protected override void OnHelpRequested(HelpEventArgs hevent)
        {
            if (disposed)
                return;

            ActionListService actionListSvc = (ActionListService)App.ServiceRegistry.Lookup(typeof(ActionListService).FullName);
            if (actionListSvc != null)
            {
                actionListSvc.ExecuteAction(
                    "ShowHelp",
                    this, new object[] { "CollabView.html" });
            }

            base.OnHelpRequested(hevent);
        }

        #region Designer Generated Code (SideBar, Title)
		
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConferencesWindow));
            this.sideBar = new SyriFen.Controls.SideBarControl();
            this.titleBar = new SyriFen.Controls.TitlebarControl();
            this.gradientPanel1 = new SyriFen.Controls.GradientPanel();
            this.controlBackground1 = new SyriFen.Controls.ControlBackground();
            this.refreshButton = new SyriFen.Controls.ButtonControl();
            this.closeButton = new SyriFen.Controls.ButtonControl();
            this.deleteButton = new SyriFen.Controls.ButtonControl();
            this.dialogBackgroundControl1 = new SyriFen.Controls.DialogBackgroundControl();
            this.dialogInnerPanel1 = new SyriFen.Controls.DialogInnerPanel();
            this.conferencesListHeaderPanel = new System.Windows.Forms.Panel();
            this.headerDetailsLabel = new SyriFen.Controls.EllipsisLabel();
            this.headerUrlLabel = new SyriFen.Controls.EllipsisLabel();
            this.headerTopicLabel = new SyriFen.Controls.EllipsisLabel();
            this.headerOwnerLabel = new SyriFen.Controls.EllipsisLabel();
            this.labelInProgress = new SyriFen.Controls.FlatLabel();
            this.conferencesListViewContainer = new SyriFen.Controls.ListViewControl.ListViewContainer();
            this.label1 = new SyriFen.Controls.FlatLabel();
            this.gradientPanel1.SuspendLayout();
            this.controlBackground1.SuspendLayout();
            this.dialogBackgroundControl1.SuspendLayout();
            this.dialogInnerPanel1.SuspendLayout();
            this.conferencesListHeaderPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // sideBar
            // 
            this.sideBar.BackColor = System.Drawing.Color.White;
            this.sideBar.CloseButton_ToolTip = "";
            this.sideBar.CollapseButton_ToolTip = "";
            this.sideBar.Collapsed = false;
            this.sideBar.Dimmed = false;
            resources.ApplyResources(this.sideBar, "sideBar");
            this.sideBar.ExpandButton_ToolTip = "";
            this.sideBar.HasCloseButton = true;
            this.sideBar.HasCollapseExpandButton = false;
            this.sideBar.HasMinimizeButton = true;
            this.sideBar.MinimizeButton_ToolTip = "";
            this.sideBar.Name = "sideBar";
            this.sideBar.Resizable = true;
            this.sideBar.TabStop = false;
            this.sideBar.UserMovable = true;
            this.sideBar.MinimizeButtonClick += new SyriFen.Controls.SideBarControl.SideBarButtonClickHandler(this.OnSideBarMinimizeButtonClick);
            this.sideBar.CloseButtonClick += new SyriFen.Controls.SideBarControl.SideBarButtonClickHandler(this.OnSideBarCloseButtonClick);
            // 
            // titleBar
            // 
            this.titleBar.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.titleBar, "titleBar");
            this.titleBar.LogoImage = ((System.Drawing.Image)(resources.GetObject("titleBar.LogoImage")));
            this.titleBar.Name = "titleBar";
            this.titleBar.TabStop = false;
            // 
            // gradientPanel1
            // 
            this.gradientPanel1.Controls.Add(this.controlBackground1);
            this.gradientPanel1.Controls.Add(this.dialogBackgroundControl1);
            resources.ApplyResources(this.gradientPanel1, "gradientPanel1");
            this.gradientPanel1.Name = "gradientPanel1";
            this.gradientPanel1.PanelBorderStyle.Bottom = true;
            this.gradientPanel1.PanelBorderStyle.Dark = false;
            this.gradientPanel1.PanelBorderStyle.Left = true;
            this.gradientPanel1.PanelBorderStyle.Right = true;
            this.gradientPanel1.PanelBorderStyle.Top = false;
            // 
            // controlBackground1
            // 
            resources.ApplyResources(this.controlBackground1, "controlBackground1");
            this.controlBackground1.BackColor = System.Drawing.SystemColors.Control;
            this.controlBackground1.Controls.Add(this.refreshButton);
            this.controlBackground1.Controls.Add(this.closeButton);
            this.controlBackground1.Controls.Add(this.deleteButton);
            this.controlBackground1.Name = "controlBackground1";
            // 
            // refreshButton
            // 
            this.refreshButton.BackColor = System.Drawing.Color.Transparent;
            this.refreshButton.DialogResult = System.Windows.Forms.DialogResult.None;
            resources.ApplyResources(this.refreshButton, "refreshButton");
            this.refreshButton.Image = null;
            this.refreshButton.Look = SyriFen.Controls.ButtonLookStyle.Flat;
            this.refreshButton.Name = "refreshButton";
            this.refreshButton.Click += new System.EventHandler(this.OnRefreshButtonClick);
            // 
            // closeButton
            // 
            this.closeButton.BackColor = System.Drawing.Color.Transparent;
            this.closeButton.DialogResult = System.Windows.Forms.DialogResult.None;
            this.closeButton.Image = null;
            resources.ApplyResources(this.closeButton, "closeButton");
            this.closeButton.Look = SyriFen.Controls.ButtonLookStyle.Flat;
            this.closeButton.Name = "closeButton";
            this.closeButton.Click += new System.EventHandler(this.OnCloseButtonClick);
            // 
            // deleteButton
            // 
            this.deleteButton.BackColor = System.Drawing.Color.Transparent;
            this.deleteButton.DialogResult = System.Windows.Forms.DialogResult.None;
            resources.ApplyResources(this.deleteButton, "deleteButton");
            this.deleteButton.Image = null;
            this.deleteButton.Look = SyriFen.Controls.ButtonLookStyle.Flat;
            this.deleteButton.Name = "deleteButton";
            this.deleteButton.Click += new System.EventHandler(this.DeleteSelectedConferences);
            // 
            // dialogBackgroundControl1
            // 
            resources.ApplyResources(this.dialogBackgroundControl1, "dialogBackgroundControl1");
            this.dialogBackgroundControl1.Controls.Add(this.dialogInnerPanel1);
            this.dialogBackgroundControl1.Controls.Add(this.label1);
            this.dialogBackgroundControl1.Dark = false;
            this.dialogBackgroundControl1.Name = "dialogBackgroundControl1";
            // 
            // dialogInnerPanel1
            // 
            resources.ApplyResources(this.dialogInnerPanel1, "dialogInnerPanel1");
            this.dialogInnerPanel1.Controls.Add(this.conferencesListHeaderPanel);
            this.dialogInnerPanel1.Controls.Add(this.labelInProgress);
            this.dialogInnerPanel1.Controls.Add(this.conferencesListViewContainer);
            this.dialogInnerPanel1.CurveHeight = 5;
            this.dialogInnerPanel1.Name = "dialogInnerPanel1";
            // 
            // conferencesListHeaderPanel
            // 
            resources.ApplyResources(this.conferencesListHeaderPanel, "conferencesListHeaderPanel");
            this.conferencesListHeaderPanel.Controls.Add(this.headerDetailsLabel);
            this.conferencesListHeaderPanel.Controls.Add(this.headerUrlLabel);
            this.conferencesListHeaderPanel.Controls.Add(this.headerTopicLabel);
            this.conferencesListHeaderPanel.Controls.Add(this.headerOwnerLabel);
            this.conferencesListHeaderPanel.Name = "conferencesListHeaderPanel";
            // 
            // headerDetailsLabel
            // 
            resources.ApplyResources(this.headerDetailsLabel, "headerDetailsLabel");
            this.headerDetailsLabel.BackColor = System.Drawing.Color.Transparent;
            this.headerDetailsLabel.Name = "headerDetailsLabel";
            this.headerDetailsLabel.WordWrap = false;
            // 
            // headerUrlLabel
            // 
            resources.ApplyResources(this.headerUrlLabel, "headerUrlLabel");
            this.headerUrlLabel.Name = "headerUrlLabel";
            this.headerUrlLabel.WordWrap = false;
            // 
            // headerTopicLabel
            // 
            resources.ApplyResources(this.headerTopicLabel, "headerTopicLabel");
            this.headerTopicLabel.Name = "headerTopicLabel";
            this.headerTopicLabel.WordWrap = false;
            // 
            // headerOwnerLabel
            // 
            resources.ApplyResources(this.headerOwnerLabel, "headerOwnerLabel");
            this.headerOwnerLabel.Name = "headerOwnerLabel";
            this.headerOwnerLabel.WordWrap = false;
            // 
            // labelInProgress
            // 
            resources.ApplyResources(this.labelInProgress, "labelInProgress");
            this.labelInProgress.Name = "labelInProgress";
            this.labelInProgress.WordWrap = true;
            // 
            // conferencesListViewContainer
            // 
            this.conferencesListViewContainer.AllowDrop = true;
            this.conferencesListViewContainer.AllowMultiItemDragDrop = false;
            resources.ApplyResources(this.conferencesListViewContainer, "conferencesListViewContainer");
            this.conferencesListViewContainer.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(205)))), ((int)(((byte)(219)))), ((int)(((byte)(239)))));
            this.conferencesListViewContainer.Controller = null;
            this.conferencesListViewContainer.DefaultColorScheme = true;
            this.conferencesListViewContainer.DisableScrolling = false;
            this.conferencesListViewContainer.EverAllowTabStop = true;
            this.conferencesListViewContainer.GridLineColor = System.Drawing.Color.FromArgb(((int)(((byte)(246)))), ((int)(((byte)(245)))), ((int)(((byte)(242)))));
            this.conferencesListViewContainer.GridLines = true;
            this.conferencesListViewContainer.IsDragSource = false;
            this.conferencesListViewContainer.Name = "conferencesListViewContainer";
            this.conferencesListViewContainer.RowColor = System.Drawing.Color.FromArgb(((int)(((byte)(239)))), ((int)(((byte)(235)))), ((int)(((byte)(222)))));
            this.conferencesListViewContainer.RowCount = 0;
            this.conferencesListViewContainer.RowHeight = 19;
            this.conferencesListViewContainer.RowType = null;
            this.conferencesListViewContainer.ScrollingEnabled = true;
            this.conferencesListViewContainer.TopIndex = 0;
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            this.label1.WordWrap = true;
            // 
            // ConferencesWindow
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.titleBar);
            this.Controls.Add(this.gradientPanel1);
            this.Controls.Add(this.sideBar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "ConferencesWindow";
            this.gradientPanel1.ResumeLayout(false);
            this.controlBackground1.ResumeLayout(false);
            this.dialogBackgroundControl1.ResumeLayout(false);
            this.dialogInnerPanel1.ResumeLayout(false);
            this.conferencesListHeaderPanel.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        #region Methods for handling SideBar buttons.
        private void OnSideBarCloseButtonClick()
        {
            OnCloseButtonClick(this, EventArgs.Empty);
        }
		#endregion

        private void OnCloseButtonClick(object sender, EventArgs e)
        {
            Close();
        }

        private readonly AppSettingsService appSettingsService;
        private readonly CollaborationServiceProxy collabSvcProxy;
        private AppearanceService appearanceService;
        private ConferencesListViewController conferencesListViewController;
        private bool disposed = false;
        private Control PreviouslyFocusedControl = null;
        private readonly ContextMenu conferenceRowContextMenu;

        private void OnConferenceRowControlMouseDown(object sender, MouseEventArgs e)
        {
            IRowControl rowCont = (IRowControl)sender;
            if (rowCont.Data == null)
                ClearConferenceListViewSelections();
        }

        private void OnConferencesListViewContainerRowAdded(object sender, ListViewRowEventArgs e)
        {
            e.RowControl.Control.MouseDown += new MouseEventHandler(this.OnConferenceRowControlMouseDown);
            e.RowControl.Control.DoubleClick += new EventHandler(this.OnConferenceRowControlDoubleClick);
            e.RowControl.Control.ContextMenu = conferenceRowContextMenu;
        }

        private void OnConferencesListViewContainerRowRemoved(object sender, ListViewRowEventArgs e)
        {
            e.RowControl.Control.MouseDown -= new MouseEventHandler(this.OnConferenceRowControlMouseDown);
            e.RowControl.Control.DoubleClick -= new EventHandler(this.OnConferenceRowControlDoubleClick);
        }

        private void OnConferenceRowControlDoubleClick(object sender, EventArgs e)
        {
            JoinConference();
        }

        private void OnSideBarMinimizeButtonClick()
        {
            WindowState = FormWindowState.Minimized;
        }

        private void OnTextEntryKeyPress(object sender, KeyPressEventArgs e)
        {
            // Ctrl+C
            if (e.KeyChar == (char)3)
            {
                CopyConferenceURLToClipboard();
            }
        }

        private void OnRefreshButtonClick(object sender, System.EventArgs e)
        {
            PreviouslyFocusedControl = this.ActiveControl;
            refreshButton.Enabled = false;
            conferencesListViewController.ClearConferences();
            conferencesListViewContainer.Invalidate();
            labelInProgress.Visible = true;
            GetConferencesDelegate getConferences = new GetConferencesDelegate(this.GetConferences);
            getConferences.BeginInvoke(new AsyncCallback(this.OnGetConferencesCompleted), getConferences);
        }

        private void OnConferenceRowContextMenuPopup(object sender, EventArgs e)
        {
            this.conferenceRowContextMenu.MenuItems.Clear();

            ConferenceRowData[] rows = GetSelectedConferenceRowData();
            if (rows.Length <= 0)
                return;

            if (rows.Length == 1)
            {
                MenuFormMenuItem copy = new MenuFormMenuItem(SyriFen.Library.LocalizationHelper.LoadString("copy", YA3.ResourceHelper.GetResourceManager()));
                copy.Click += new System.EventHandler(this.CopyConferenceURL);
                this.conferenceRowContextMenu.MenuItems.Add(copy);
            }

            if (appSettingsService.CollabIsAdministrator || OwnsPartConferences(rows))
            {
                MenuFormMenuItem remove = new MenuFormMenuItem(SyriFen.Library.LocalizationHelper.LoadString("remove", YA3.ResourceHelper.GetResourceManager()));
                remove.Click += new System.EventHandler(this.DeleteSelectedConferences);
                this.conferenceRowContextMenu.MenuItems.Add(remove);
            }

            if (rows.Length == 1)
            {
                MenuFormMenuItem join = new MenuFormMenuItem(SyriFen.Library.LocalizationHelper.LoadString("rs_join", YA3.ResourceHelper.GetResourceManager()));
                join.Click += new System.EventHandler(this.OnJoinContextMenuItemClick);
                this.conferenceRowContextMenu.MenuItems.Add(join);
            }

            if (this.conferenceRowContextMenu.MenuItems.Count > 0)
            {
                InitializeMenu(conferenceRowContextMenu);

                // Start the context menu highlight state.
                ContextMenu cMenu = sender as ContextMenu;
                ConferenceRowControl rowCont = null;
                ConferenceRowData rowData = null;
                IRowData iRowData = null;
                if (cMenu != null)
                    rowCont = cMenu.SourceControl as ConferenceRowControl;
                if (rowCont != null)
                    rowData = rowCont.Data as ConferenceRowData;
                if (rowData != null)
                    iRowData = rowData.Data as IRowData;
                if (iRowData != null)
                    iRowData.IsContextMenuShowing = true;
            }
        }

        private ConferenceRowData[] GetSelectedConferenceRowData()
        {
            List<IRowData> rows = this.conferencesListViewController.GetSelectedRows();

            try
            {
                ConferenceRowData[] userRows = new ConferenceRowData[rows.Count];
                rows.CopyTo(userRows);
                return userRows;
            }
            catch (Exception)
            {
                return new ConferenceRowData[0];
            }
        }

        private void OnJoinContextMenuItemClick(object sender, System.EventArgs e)
        {
            JoinConference();
        }

        private void OnConferencesListViewControllerSelectedRowsChanged(object sender, System.EventArgs e)
        {
            ConferenceRowData[] confRows = GetSelectedConferenceRowData();

            if (confRows != null && confRows.Length > 0 &&
                (appSettingsService.CollabIsAdministrator || OwnsPartConferences(confRows)))
            {
                deleteButton.Enabled = true;
            }
            else
            {                
                deleteButton.Enabled = false;
            }
        }

        private void CopyConferenceURL(object sender, EventArgs e)
        {
            CopyConferenceURLToClipboard();
        }

        /// <summary>
        /// Lets the client & server know the user is deleting the selected rows.
        /// </summary>
        private void DeleteSelectedConferences(object sender, System.EventArgs e)
        {
            bool clearFocus = deleteButton.ContainsFocus;
            ConferenceRowData[] confRows = GetSelectedConferenceRowData();
            if (confRows.Length <= 0)
                return;

            int previousClosestIndex = conferencesListViewController.GetIndexOfFocusedRow();

            string userName = appSettingsService.CollabUserName;
            ArrayList toDelete = new ArrayList();
            foreach (ConferenceRowData rowData in confRows)
            {
                if (userName == rowData.Owner || appSettingsService.CollabIsAdministrator)
                    toDelete.Add(rowData.DN);
            }
            conferencesListViewController.RemoveConferences((string[])toDelete.ToArray(typeof(string)));

            conferencesListViewController.FocusMostAppropriateRow(previousClosestIndex);
            conferencesListViewController.UpdateView();

            foreach (object dn in toDelete)
                collabSvcProxy.DeleteCollaboration(dn as String);
            
            if (clearFocus)
                deleteButton.Focus();
        }

        private void CopyConferenceURLToClipboard()
        {
            ConferenceRowData[] rows = GetSelectedConferenceRowData();
            if (rows.Length != 1)
                return;

            Clipboard.SetDataObject(rows[0].JoinCollabPublicURL);
        }

        private void ClearConferenceListViewSelections()
        {
            conferencesListViewController.DisableViewUpdates();
            conferencesListViewController.ClearSelected();
            conferencesListViewController.ClearFocused();
            conferencesListViewController.EnableViewUpdates();
            conferencesListViewController.UpdateView();            
        }

        private void JoinConference()
        {
            ConferenceRowData[] rows = GetSelectedConferenceRowData();
            if (rows.Length != 1)
                return;
            
            collabSvcProxy.OpenURL(rows[0].JoinCollabURL);
        }

        private bool OwnsPartConferences(IEnumerable<ConferenceRowData> confs)
        {
            string userName = appSettingsService.CollabUserName;
            foreach (ConferenceRowData rowData in confs)
            {
                if (userName == rowData.Owner)
                {
                    return true;
                }
            }
            return false;
        }

        private readonly System.ComponentModel.Container components = null;

        SyriFen.Controls.SideBarControl sideBar;
        SyriFen.Controls.TitlebarControl titleBar;
        SyriFen.Controls.GradientPanel gradientPanel1;
        SyriFen.Controls.DialogBackgroundControl dialogBackgroundControl1;
        SyriFen.Controls.ButtonControl closeButton;
        SyriFen.Controls.FlatLabel label1;
        SyriFen.Controls.DialogInnerPanel dialogInnerPanel1;
        SyriFen.Controls.ListViewControl.ListViewContainer conferencesListViewContainer;
        System.Windows.Forms.Panel conferencesListHeaderPanel;
        SyriFen.Controls.EllipsisLabel headerOwnerLabel;
        SyriFen.Controls.EllipsisLabel headerTopicLabel;
        SyriFen.Controls.EllipsisLabel headerUrlLabel;
        SyriFen.Controls.EllipsisLabel headerDetailsLabel;
        SyriFen.Controls.ControlBackground controlBackground1;
        SyriFen.Controls.FlatLabel labelInProgress;
        SyriFen.Controls.ButtonControl deleteButton;
        SyriFen.Controls.ButtonControl refreshButton;
    }
}

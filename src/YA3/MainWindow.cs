/*
 * Hosts the borderless top-level window that holds the quick-connect dial box, the dial pad
 * toggle, the status line, the main menu, a docking area for shutter windows and an optional web
 * window. The constructor builds the controls and resolves shared services from
 * App.ServiceRegistry. It then registers named handlers with the action list service, so other
 * parts of the program drive this window through actions such as ShowMainWindow,
 * SetQuickConnectDisplay or Exit rather than through direct calls. Offline, PIM, MSN, phone and
 * HID events feed back into the window's state. The disposed and started flags are shared by the
 * handlers, so no UI work happens before construction finishes or once teardown begins.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Resources;
using System.Threading;
using System.Windows.Forms;
using SyriFen.Application;
using App = SyriFen.Framework.App;
using SyriFen.Branding;
using SyriFen.Collaboration;
using SyriFen.Contacts;
using SyriFen.Controls;
using SyriFen.Controls.Library;
using SyriFen.Controls.Services;
using SyriFen.Framework;
using SyriFen.Library;
using SyriFen.Text;
using SyriFen.Library.Advisory;
using SyriFen.MSN;
using SyriFen.PIMSearch;
using SyriFen.Presence;
using SyriFen.Search;
using SyriFen.Search.Engine;
using SyriFen.Search.PIMSearch;
using SyriFen.Telephony;
using Application=System.Windows.Forms.Application;

namespace SyriFen.YA3
{
    using Acceleration;
    using QuickConference;
    using Services;
    using Services.DialService;
    using WebWindow;

    /// <summary>
    /// Summary description for MainWindow.
    /// </summary>
    public class MainWindow : DockingForm, IAccelerate
    {
        #region MainWindow Variables

        /// <summary>
        /// Appended to the branded product name to build the window's Text in the constructor; the
        /// leading space separates the two parts.
        /// </summary>
        public const string MainWindowName = " Main Window";
        /// <summary>
        /// Created in the constructor with this form and a fixed offset. The dial pad is attached
        /// and detached through it, and it is disposed in Dispose when it implements IDisposable.
        /// </summary>
        readonly IAttachSite attachSite;
        /// <summary>
        /// Stays null until the dial pad button is first clicked, so every use checks for null
        /// first. After that the same instance is shown and hidden rather than recreated.
        /// </summary>
        DialPad dialPad;
        SyriFen.Controls.GradientPanel gradientPanel1;
        /// <summary>
        /// Message forms opened by the ShowMessage and AskUser actions. Each is removed by
        /// OnMessageBoxClosed, and while any remain, OnActivated hands activation to the first one.
        /// </summary>
        ArrayList modalDialogs = new ArrayList();
        System.ComponentModel.IContainer components;
        private System.Windows.Forms.Panel panelBottom;
        private BorderPanel panelTop;
        private SyriFen.Controls.ButtonControl buttonDial;
        private YAComboBoxControl quickConnectComboBox;
        private SyriFen.Controls.IconControl dialPadButton;
        SyriFen.Controls.FlatLabel labelStatus;
        SyriFen.Controls.TitlebarControl titlebar;
        SyriFen.Controls.SideBarControl sideBar;
        SyriFen.Controls.ControlBackground controlBackground1;
        SyriFen.YA3.WebWindow.WebBrowserWindow webWindow;

        /// <summary>
        /// Source of the localized tooltip, status and message strings used throughout this form.
        /// </summary>
        readonly ResourceManager resourceManager;
        /// <summary>
        /// Set at the very start of Dispose, so service callbacks that arrive during or after
        /// teardown skip their UI work.
        /// </summary>
        bool disposed;
        /// <summary>
        /// Guards ExitActionHandler against re-entry while the exit confirmation is open or
        /// shutdown is running; it is cleared again only when the user cancels the confirmation.
        /// </summary>
        bool exiting;

        /// <summary>
        /// A URL must be strictly longer than this to show the web window: a seven-character string
        /// is rejected, while an eight-character one passes.
        /// </summary>
        const int minimumUrlLength = 7;
        /// <summary>
        /// Captured straight after InitializeComponent, so it holds the resource-supplied combobox
        /// text and not the localized prompt written later in the constructor. The dropdown handler
        /// uses it as a placeholder item.
        /// </summary>
        readonly string dialNumberDefaultText;
        /// <summary>
        /// True after the user opened the dial pad with the button and false after closing it;
        /// OnVisibleChanged uses it to hide and re-show the pad along with this window.
        /// </summary>
        bool restore_dialpad;

        //-- Services

        ActionListService actionListService;
        AppSettingsService appSettingsService;
        SyriFen.Controls.Services.AppearanceService m_appearance;
        OfflineService offlineService;
        ContactsService pimService;
        CollaborationServiceProxy collabSvcProxy;
        PIMIndexService indexService;
        ConferencesWindow conferencesWindow;

        AboutWindow aboutWindow;
        ITelephonyService telephonyService;
        /// <summary>
        /// Read once from the default-device setting; Shutdown hangs up calls only when this is the
        /// softphone type.
        /// </summary>
        readonly SyriFen.Telephony.DeviceType devType;
        DialService dialService;
        /// <summary>
        /// Wraps the combobox so dial pad, HID and dropdown input all insert or replace text in the
        /// same way.
        /// </summary>
        readonly QuickConnectSelectionHelper quickHelper;
        HidActionService hidActionService;
        MSNMessengerService msn;
        QCSettingsService qcService;

        /// <summary>
        /// True while the dial pad form is the active window, so OnDeactivate can tell that focus
        /// only moved to the pad.
        /// </summary>
        bool dialPadActivated;

        /// <summary>
        /// Set when a call connects and cleared either when no active calls remain or once the
        /// warning has been shown, so the warning appears at most once per call.
        /// </summary>
        bool displayDPWarning;

        /// <summary>
        /// Lets ToolTips.SetToolTip be run through Control.Invoke on this form's thread.
        /// </summary>
        private delegate void SetToolTipDelegate(Control control, string text);
        /// <summary>
        /// These tooltip and status strings are empty until the constructor loads them from
        /// resources.
        /// </summary>
        readonly string closedialpadtip = string.Empty;
        readonly string opendialpadtip = string.Empty;
        readonly string offlinediapadtip = string.Empty;
        readonly string offlineMessage = string.Empty;
        readonly string loggedoutMessage = string.Empty;
        CollabStartNowWindow collabStartNowWindow;
        CollabSettingsWindow collabSettingsWindow;
        /// <summary>
        /// Arguments passed to the CustomizeCollab action, held until the settings window closes
        /// and then forwarded to StartCollaboration. Null when none were given.
        /// </summary>
        object[] collabActionArgs;
        MainMenuStrip mainMenu;

        /// <summary>
        /// Becomes true as the constructor's last step and false at the start of Dispose;
        /// ShowMainWindowActionHandler does nothing while it is false.
        /// </summary>
        bool started;        
        #endregion
        #region MainWindow Constructor

        /// <summary>
        /// Builds the window and wires it to the services. It throws through InitializeServices
        /// when the telephony service, the default phone or the collaboration proxy cannot be
        /// found, so no window exists in those cases.
        /// </summary>
        public MainWindow()
        {
            InitializeComponent();
            Icon = App.AppIcon;

            resourceManager = ResourceHelper.GetResourceManager();

            // Because this form is standalone.
            TopLevel = true;
            // Must be read before the localized prompt replaces the combobox text further down.
            dialNumberDefaultText = quickConnectComboBox.Text;

            UpdateTitleBar();

            // Has to run before the menu is initialized and the actions are registered, because
            // both use actionListService and appSettingsService. The later steps also rely on
            // pimService, offlineService and indexService being set here.
            InitializeServices();
            mainMenu.InitializeMainMenu(appSettingsService, actionListService, this);
            RegisterActions();
            
            InitializeAppearanceStuff();
            quickHelper = new QuickConnectSelectionHelper(quickConnectComboBox);


            // Leave a space for the dock panel to expand into.
            Height -= dockPanel.Height;
            // The dock panel's height is taken out of the form's height. For example, a 150-pixel
            // form with a 50-pixel dock panel becomes 100 pixels tall with an empty dock panel,
            // which later grows as shutters dock.
            dockPanel.Height = 0;

           
            attachSite = new AttachSite(this, 85);
            // Dragging or resizing by the sidebar refreshes the attach site so an attached dial
            // pad follows the window; the end of a resize also re-fits the combobox dropdown.
            sideBar.MouseDrag += new MouseMoveEventHandler(OnFormMoveOrResize);
            sideBar.MouseResize += new MouseMoveEventHandler(OnFormMoveOrResize);
            sideBar.MouseResizeFinished += new MouseMoveEventHandler(OnFormResizeFinished);

            dialPadButton.Color = AppColors.Sidebar;

            // Initialize tooltips for top bar. 
            offlineMessage = LocalizationHelper.LoadString("workingoffline", resourceManager);
            loggedoutMessage = LocalizationHelper.LoadString("loggedout", resourceManager);
            sideBar.MinimizeButton_ToolTip = LocalizationHelper.LoadString("tooltipminimizeya", resourceManager);
            sideBar.CollapseButton_ToolTip = LocalizationHelper.LoadString("tooltipcloseallshutters", resourceManager);
            sideBar.ExpandButton_ToolTip = LocalizationHelper.LoadString("tooltipopenallshutters", resourceManager);
            sideBar.CloseButton_ToolTip = LocalizationHelper.LoadString("tooltipcloseya", resourceManager);
            closedialpadtip = LocalizationHelper.LoadString("tooltipclosedialpad", resourceManager);
            opendialpadtip = LocalizationHelper.LoadString("tooltipopendialpad", resourceManager);
            offlinediapadtip = LocalizationHelper.LoadString("tooltipofflinedialpad", resourceManager);

            SetStyle(ControlStyles.DoubleBuffer, true);
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.ResizeRedraw, true);

            // Restore my saved settings.
            LoadState();
            CheckLocation();

            // Caps the height at 99 after the saved state is restored, for example taking a
            // restored height of 140 down to 99. LayoutWebWindow and mainMenu_SizeChanged later
            // reset both the minimum and maximum height to the gradient panel's height.
            MaximumSize = new Size(Width, 99);
            // Mono does not shrink a form to a lower maximum by itself (a restored height).
            Height = Math.Min(Height, 99);

            // Makes the dropdown list as wide as the box; this is repeated after each user resize.
            quickConnectComboBox.DropDownWidth = quickConnectComboBox.Width;

            // Places the sidebar buttons for the height just fixed above; the same step reruns on
            // every resize.
            UpdateSidebarButtonLayout();
            // The MSN service is cast without a null check. Its contact-ready and status events
            // both rebuild the favorites menu.
            msn = (MSNMessengerService) App.ServiceRegistry.Lookup(typeof (MSNMessengerService).FullName);

            msn.ContactsReady += OnMsnContactsChanged;
            msn.ContactStatusChanged += OnMsnContactsChanged;

            pimService.PIMChanged += OnPIMChanged;

            // Applies the current online or offline state once, then follows each later change
            // through OnOfflineServiceChanged.
            SetOfflineStatus();
            offlineService.Change += OnOfflineServiceChanged;

            devType = appSettingsService.DefaultDevice;

            // Creates the web window only when its feature is enabled; otherwise webWindow stays
            // null. The control is not placed on the form until LayoutWebWindow adds it.
            InitializeWebWindow();

            // At startup the web window is shown only when the feature is enabled, the setting
            // asks for it and the saved URL is longer than minimumUrlLength. NotNull turns a
            // missing URL into an empty string for the length test.
            if ( App.FeatureTable[(int)YAFeature.WebWindow].Enabled  &&
                 appSettingsService.WebShowWebWindow                      &&
                 StringTools.NotNull(appSettingsService.WebURL).Length > minimumUrlLength )
            {
                LayoutWebWindow(LayoutType.Add);

                if (0 < appSettingsService.WebURL.Length )
                {
                    webWindow.WebBrowserPanel.Navigate(appSettingsService.WebURL);
                }
            }

            // The same localized prompt is compared against in
            // QuickConnectSelectionHelper.UpdateQuickText, so the first digit typed replaces it.
            quickConnectComboBox.Text = LocalizationHelper.LoadString("enteranumber", resourceManager);

            AudibleAlerts.InspectAssembly();
            // Indexing errors are reported through a static handler, which is unsubscribed in
            // Dispose.
            indexService.PIMIndex.IndexingFinished += new PIMIndex.IndexingFinishedHandler(indexingService_IndexingFinished);

            Text = (string)AppBrand.GetElement("Product Name", CultureInfo.InvariantCulture.Name) + MainWindowName;

            // From here on, the ShowMainWindow action may show and activate the form.
            started = true;
        }

        /// <summary>
        /// Rebuilds the favorites menu from the contacts service whenever MSN reports its contacts
        /// ready or a contact's status changes.
        /// </summary>
        private void OnMsnContactsChanged(object sender, EventArgs e)
        {
            IContact[] favorites = pimService.GetFavoriteContacts();
            mainMenu.RefreshFavouritesMenu(favorites);
            
        }

        /// <summary>
        /// Appends the edition name to the designer-set title text. It runs once in the
        /// constructor; a second call would append a second suffix.
        /// </summary>
        private void UpdateTitleBar()
        {
            if ( App.IsLite )
            {
                titlebar.Text += " Lite";
            }
            else
            {
                titlebar.Text += " Premium";
            }
        }

        #endregion

        #region Windows Form Designer generated code

        /// <summary>
        /// Designer layout. The dial pad button sits inside the sidebar, and gradientPanel1 stacks
        /// the dock panel, top panel, bottom panel and title bar. The top panel holds the menu and
        /// a strip with the dial button and the combobox, and the bottom panel holds the red status
        /// label. It also wires the dial, key press, dropdown, selection, help, drag and focus
        /// events to this form's handlers.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager( typeof( MainWindow ) );
            this.sideBar = new SyriFen.Controls.SideBarControl();
            this.dialPadButton = new SyriFen.Controls.IconControl();
            this.gradientPanel1 = new SyriFen.Controls.GradientPanel();
            this.panelTop = new BorderPanel();
            this.controlBackground1 = new SyriFen.Controls.ControlBackground();
            this.buttonDial = new SyriFen.Controls.ButtonControl();
            this.quickConnectComboBox = new YAComboBoxControl();
            this.mainMenu = new MainMenuStrip();
            this.panelBottom = new System.Windows.Forms.Panel();
            this.labelStatus = new SyriFen.Controls.FlatLabel();
            this.titlebar = new SyriFen.Controls.TitlebarControl();
            this.sideBar.SuspendLayout();
            this.gradientPanel1.SuspendLayout();
            this.panelTop.SuspendLayout();
            this.controlBackground1.SuspendLayout();
            this.panelBottom.SuspendLayout();
            this.SuspendLayout();
            // 
            // dockPanel
            // 
            this.dockPanel.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources( this.dockPanel, "dockPanel" );
            // 
            // sideBar
            // 
            this.sideBar.BackColor = System.Drawing.SystemColors.Control;
            this.sideBar.CloseButton_ToolTip = "";
            this.sideBar.CollapseButton_ToolTip = "";
            this.sideBar.Collapsed = false;
            this.sideBar.Controls.Add( this.dialPadButton );
            this.sideBar.Dimmed = false;
            resources.ApplyResources( this.sideBar, "sideBar" );
            this.sideBar.ExpandButton_ToolTip = "";
            this.sideBar.HasCloseButton = true;
            this.sideBar.HasCollapseExpandButton = true;
            this.sideBar.HasMinimizeButton = true;
            this.sideBar.MinimizeButton_ToolTip = "";
            this.sideBar.Name = "sideBar";
            this.sideBar.Resizable = true;
            this.sideBar.TabStop = false;
            this.sideBar.UserMovable = true;
            this.sideBar.HelpRequested += new System.Windows.Forms.HelpEventHandler( this.OnMainWindowHelpRequested );
            this.sideBar.MouseDown += new System.Windows.Forms.MouseEventHandler( this.OnMainWindowFocus );
            this.sideBar.MinimizeButtonClick += new SyriFen.Controls.SideBarControl.SideBarButtonClickHandler( this.OnSideBarMinimizeButtonClick );
            this.sideBar.CloseButtonClick += new SyriFen.Controls.SideBarControl.SideBarButtonClickHandler( this.OnSideBarCloseButtonClick );
            this.sideBar.CollapseExpandButtonClick += new SyriFen.Controls.SideBarControl.SideBarButtonClickHandler( this.OnCollapseExpandButtonClick );
            // 
            // dialPadButton
            // 
            this.dialPadButton.BackColor = System.Drawing.Color.Transparent;
            this.dialPadButton.Color = null;
            resources.ApplyResources( this.dialPadButton, "dialPadButton" );
            this.dialPadButton.Name = "dialPadButton";
            this.dialPadButton.OffImage = null;
            this.dialPadButton.On = true;
            this.dialPadButton.OnImage = ( (System.Drawing.Image)( resources.GetObject( "dialPadButton.OnImage" ) ) );
            this.dialPadButton.TabStop = false;
            this.dialPadButton.Click += new System.EventHandler( this.OnShowHideDialPadButtonClick );
            // 
            // gradientPanel1
            // 
            this.gradientPanel1.Controls.Add( this.dockPanel );
            this.gradientPanel1.Controls.Add( this.panelTop );
            this.gradientPanel1.Controls.Add( this.panelBottom );
            this.gradientPanel1.Controls.Add( this.titlebar );
            resources.ApplyResources( this.gradientPanel1, "gradientPanel1" );
            this.gradientPanel1.Name = "gradientPanel1";
            this.gradientPanel1.PanelBorderStyle.Bottom = true;
            this.gradientPanel1.PanelBorderStyle.Dark = false;
            this.gradientPanel1.PanelBorderStyle.Left = true;
            this.gradientPanel1.PanelBorderStyle.Right = true;
            this.gradientPanel1.PanelBorderStyle.Top = true;
            this.gradientPanel1.Controls.SetChildIndex( this.titlebar, 0 );
            this.gradientPanel1.Controls.SetChildIndex( this.panelBottom, 0 );
            this.gradientPanel1.Controls.SetChildIndex( this.panelTop, 0 );
            this.gradientPanel1.Controls.SetChildIndex( this.dockPanel, 0 );
            // 
            // panelTop
            // 
            this.panelTop.BackColor = System.Drawing.Color.Transparent;
            this.panelTop.Controls.Add( this.controlBackground1 );
            this.panelTop.Controls.Add( this.mainMenu );
            resources.ApplyResources( this.panelTop, "panelTop" );
            this.panelTop.Name = "panelTop";
            // 
            // controlBackground1
            // 
            this.controlBackground1.BackColor = System.Drawing.SystemColors.Control;
            this.controlBackground1.Controls.Add( this.buttonDial );
            this.controlBackground1.Controls.Add( this.quickConnectComboBox );
            resources.ApplyResources( this.controlBackground1, "controlBackground1" );
            this.controlBackground1.Name = "controlBackground1";
            // 
            // buttonDial
            // 
            this.buttonDial.BackColor = System.Drawing.Color.Transparent;
            this.buttonDial.DialogResult = System.Windows.Forms.DialogResult.None;
            resources.ApplyResources( this.buttonDial, "buttonDial" );
            this.buttonDial.Image = null;
            this.buttonDial.Look = SyriFen.Controls.ButtonLookStyle.Flat;
            this.buttonDial.Name = "buttonDial";
            this.buttonDial.HelpRequested += new System.Windows.Forms.HelpEventHandler( this.OnComboBoxDialNumberHelpRequested );
            this.buttonDial.Click += new System.EventHandler( this.OnButtonDialClick );
            // 
            // quickConnectComboBox
            // 
            this.quickConnectComboBox.AllowDrop = true;
            resources.ApplyResources( this.quickConnectComboBox, "quickConnectComboBox" );
            this.quickConnectComboBox.BackColor = System.Drawing.Color.FromArgb( 241, 241, 241 );
            this.quickConnectComboBox.Border = true;
            this.quickConnectComboBox.DialHandler = null;
            this.quickConnectComboBox.DisplayMode = SyriFen.Controls.ComboBoxControlDisplayMode.Short;
            this.quickConnectComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDown;
            this.quickConnectComboBox.DropDownWidth = 184;
            this.quickConnectComboBox.ItemStyle = SyriFen.Controls.ComboBoxItemBackgroundStyle.MultiColor;
            this.quickConnectComboBox.MaxTextLength = 32767;
            this.quickConnectComboBox.Name = "quickConnectComboBox";
            this.quickConnectComboBox.SelectionStart = 0;
            this.quickConnectComboBox.StoreKey = "DialedNumbers";
            this.quickConnectComboBox.Style = SyriFen.Controls.ComboBoxControlStyle.Flat;
            this.quickConnectComboBox.TextAlignment = System.Drawing.StringAlignment.Near;
            this.quickConnectComboBox.HelpRequested += new System.Windows.Forms.HelpEventHandler( this.OnComboBoxDialNumberHelpRequested );
            this.quickConnectComboBox.DropDown += new System.EventHandler( this.OnComboBoxDialNumberDropdown );
            this.quickConnectComboBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler( this.OnComboBoxDialNumberKeyPress );
            this.quickConnectComboBox.SelectionChangeCommitted += new System.EventHandler( this.OnQuickConnectComboBoxSelectionChangeCommitted );
            // 
            // mainMenu
            // 
            this.mainMenu.GripMargin = new System.Windows.Forms.Padding( 0 );
            this.mainMenu.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.Flow;
            resources.ApplyResources( this.mainMenu, "mainMenu" );
            this.mainMenu.Name = "mainMenu";
            this.mainMenu.Stretch = false;
            // 
            // panelBottom
            // 
            this.panelBottom.BackColor = System.Drawing.Color.Transparent;
            this.panelBottom.Controls.Add( this.labelStatus );
            resources.ApplyResources( this.panelBottom, "panelBottom" );
            this.panelBottom.Name = "panelBottom";
            // 
            // labelStatus
            // 
            resources.ApplyResources( this.labelStatus, "labelStatus" );
            this.labelStatus.ForeColor = System.Drawing.Color.Red;
            this.labelStatus.Name = "labelStatus";
            this.labelStatus.WordWrap = false;
            this.labelStatus.HelpRequested += new System.Windows.Forms.HelpEventHandler( this.OnMainWindowHelpRequested );
            // 
            // titlebar
            // 
            this.titlebar.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources( this.titlebar, "titlebar" );
            this.titlebar.LogoImage = ( (System.Drawing.Image)( resources.GetObject( "titlebar.LogoImage" ) ) );
            this.titlebar.Name = "titlebar";
            this.titlebar.TabStop = false;
            this.titlebar.HelpRequested += new System.Windows.Forms.HelpEventHandler( this.OnMainWindowHelpRequested );
            this.titlebar.MouseDrag += new SyriFen.Library.MouseMoveEventHandler( this.OnFormMoveOrResize );
            this.titlebar.MouseDown += new System.Windows.Forms.MouseEventHandler( this.OnMainWindowFocus );
            this.titlebar.KeyDown += new System.Windows.Forms.KeyEventHandler( this.OnMainWindowKeyDown );
            // 
            // MainWindow
            // 
            resources.ApplyResources( this, "$this" );
            this.Controls.Add( this.gradientPanel1 );
            this.Controls.Add( this.sideBar );
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MainMenuStrip = this.mainMenu;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "MainWindow";
            this.sideBar.ResumeLayout( false );
            this.gradientPanel1.ResumeLayout( false );
            this.panelTop.ResumeLayout( false );
            this.panelTop.PerformLayout();
            this.controlBackground1.ResumeLayout( false );
            this.panelBottom.ResumeLayout( false );
            this.ResumeLayout( false );
        }

        #endregion

        #region MainWindow Cleanup

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            // Cleared first so a ShowMainWindow action arriving during teardown no longer touches
            // the form.
            started = false;

            // it's annoying that there are events we can't unsubscribe from here.
            // (but when this form is really closed, it doesn't matter anyway.)
            disposed = true;  // prevents GUI updates from services that we are unsunscribing AFTER

            // The finally block makes sure base.Dispose runs even if any unsubscription or save
            // step throws.
            try
            {

            
            // Only an explicit Dispose unsubscribes, closes child windows and saves state; the
            // finalizer path goes straight to base.Dispose.
            if( disposing )
            {
                // These services outlive this form, so handlers left attached would keep calling
                // into a disposed window.
                pimService.PIMChanged -= OnPIMChanged;

                offlineService.Change -= OnOfflineServiceChanged;

                indexService.PIMIndex.IndexingFinished -= indexingService_IndexingFinished;

                #region Collab Teardown

                // The Closed handlers are removed before Close. Otherwise OnCollabStartNowClosed
                // could read the window's DialogResult and start a collaboration during teardown.
                if( collabStartNowWindow != null )
                {
                    collabStartNowWindow.Closed -= OnCollabStartNowClosed;
                    collabStartNowWindow.Close();
                    collabStartNowWindow = null;
                }

                if( collabSettingsWindow != null )
                {
                    collabSettingsWindow.WindowClosed -= OnCollabSettingsWindowClosed;
                    collabSettingsWindow.Close();
                    collabSettingsWindow = null;
                }

                #endregion 

                // Unlike the other services, the MSN service is null-checked before its handlers
                // are removed.
                if( msn != null )
                {
                    msn.ContactsReady -= OnMsnContactsChanged;
                    msn.ContactStatusChanged -= OnMsnContactsChanged;
                }

                // Closes and disposes the meetings window if one is open, and does nothing
                // otherwise.
                DisposeConferencesWindow();

                #region Finalize Softphone logic

                // Removes the ringing handler and the connect and disconnect handlers that
                // PhoneRinging added to each call still active.
                SyriFen.Telephony.Device phone = YAApplication.Phone;
                phone.Ringing -= PhoneRinging;
                SyriFen.Telephony.ICall[] calls = phone.GetActiveCalls();

                for( int i = 0; i < calls.Length; i++ )
                {
                    calls[i].Connected -= MainWindow_OnConnected;
                    calls[i].Disconnected -= MainWindow_OnDisconnected;
                }
                #endregion

                // Disposes the designer component container when one exists.
                if ( this.components != null )
                {
                    this.components.Dispose();
                }

                // Cleanly close the AttachSite.
                // A Form will not Dispose until the AttachSite releases
                // control of the window that it is attached to.
                IDisposable disposableAttachSite = attachSite as IDisposable;

                // The form will not finish disposing while the attach site still holds the window
                // it is attached to, so the site is released here.
                if ( disposableAttachSite != null )
                {
                    disposableAttachSite.Dispose();
                }

                // The web window is disposed and the field cleared; it may already be null if it
                // was never created or was removed.
                if ( null != webWindow )
                {
                    webWindow.Dispose();
                    webWindow = null;
                }

                // Actions are unregistered before SaveState so no further action can reach this
                // form while its state is being saved.
                UnregisterActions();
                SaveState();
            }
            }finally
            {
                // Runs in every case, including when disposing is false or a teardown step threw.
                base.Dispose( disposing );
            }
        }
        #endregion

        #region

        /// <summary>
        /// Adjusts the native window style each time the handle is created: the bits named in the
        /// comments are set or cleared on top of what the base form computes, even though the
        /// designer sets no border and no minimize or maximize box.
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                cp.Style |=  0xA0000; // WS_SYSMENU | WS_MINIMIZEBOX
                cp.Style &= ~0x10000; // WS_MAXIMIZEBOX
                return cp;
            }
        }
        #endregion
        #region Activation Management
        /// <summary>
        /// Also called directly by OnDialPadActivated. Since the form has a fixed height, a
        /// maximized restore is undone at once. An open message form takes activation first, so the
        /// user must answer it, and the sidebar is undimmed only when none is open.
        /// </summary>
        protected override void OnActivated( EventArgs e )
        {
            // Adjust the window state in case we were restored in the maximized state
            if ( WindowState == FormWindowState.Maximized )
            {
                WindowState = FormWindowState.Normal;
            }

            //if there is a modal dialog open activate it else dim the shutter area.
            if ( modalDialogs.Count > 0 )
            {
                ( (Form)modalDialogs[0] ).Activate();
            }
            else
            {
                sideBar.Dimmed = false;
            }
        }

        /// <summary>
        /// Also called by OnDialPadDeactivate. When focus has only moved to the dial pad and no
        /// message form is open, the sidebar stays undimmed and the base handler is skipped through
        /// the early return; in every other case it is dimmed. After Dispose only the base handler
        /// runs.
        /// </summary>
        protected override void OnDeactivate( EventArgs e )
        {
            if ( !disposed )
            {
                //If there isn't a modal dialog open and the dialpad needs to be 
                //undimmed as well as dialpad being undimmed.
                if ( modalDialogs.Count == 0 &&
                     dialPad != null &&
                     dialPadActivated)
                {
                    sideBar.Dimmed = false;
                    return;
                }
                else
                {
                    sideBar.Dimmed = true;
                }
            }

            base.OnDeactivate( e );
        }

        #endregion
        #region DialPad Display Handling

        /// <summary>
        /// Toggles the dial pad. It is also called by SetOfflineStatus to close the pad when going
        /// offline.
        /// </summary>
        private void OnShowHideDialPadButtonClick( object sender, EventArgs e )
        {
            // While offline the pad can be closed but never opened: a missing or hidden pad makes
            // this return at once.
            if ( offlineService.GetOffline() )
            {
                if ( dialPad == null ||
                    ( dialPad != null && !dialPad.Visible ) )
                {
                    return;
                }
            }

            // Created once and reused; its events route key presses and activation changes back
            // into this form.
            if ( dialPad == null )
            {
                dialPad = new DialPad();
                dialPad.ButtonDown += OnDialPadButtonDown;
                dialPad.Activated += OnDialPadActivated;
                dialPad.Deactivate += OnDialPadDeactivate;
            }

            IAttachable attachable = dialPad;

            // Attaching shows the pad beside the window, and restore_dialpad records that the user
            // wants it. ShowDialPadWarning only shows something while a call is connected and the
            // setting allows it.
            if ( !dialPad.Visible )
            {
                this.attachSite.Attach( attachable );
                this.restore_dialpad = true;
                this.ShowDialPadWarning();
            }
            else
            {
                this.restore_dialpad = false;
                this.attachSite.Detach( attachable );
            }

            // Visibility is read after the attach or detach, so the tooltip offers the action that
            // the next click will perform. Invoke runs synchronously on this form's thread and
            // needs the window handle to exist.
            if ( dialPad.Visible )
            {
                Invoke( new SetToolTipDelegate( ToolTips.SetToolTip ), new object[] { this.dialPadButton, closedialpadtip } );
            }
            else
            {
                Invoke( new SetToolTipDelegate( ToolTips.SetToolTip ), new object[] { this.dialPadButton, opendialpadtip } );
            }

            // Undims the sidebar after either action.
            sideBar.Dimmed = false;
        }

        /// <summary>
        /// Maps a pressed dial pad key to text and inserts it into the quick-connect box at the
        /// caret.
        /// </summary>
        private void OnDialPadButtonDown( object sender, DialPad.DialPadEventArgs args )
        {
            // here there may be a race condition in connected/disconnectedm, so pass theywarning.
            // if the user presses '#' to get to a sub-menu and insert confernece password then
            // it is a call that should be concidered so there should be no displaying the warning.
            if ( this.displayDPWarning && this.appSettingsService.ShowDialPadWarning )
            {
                this.ShowDialPadWarning();
                return;
            }

            string digitString;

            switch ( args.ButtonValue )
            {
                case DialPad.ButtonValues.DPHash:
                    digitString = "#";
                    break;
                case DialPad.ButtonValues.DPStar:
                    digitString = "*";
                    break;

                // The Return key dials as if the dial button were clicked; any other invalid key
                // is ignored.
                case DialPad.ButtonValues.DPInvalid:
                    // invalid digit pressed
                    // if it was a return, then let the user dial as if they pressed the
                    // dial button
                    if ( args.KeyCode == Keys.Return )
                    {
                        this.OnButtonDialClick( null, null );
                    }
                    return; // do not fall to UpdateQuickText

                default:
                    // The remaining buttons become text through their enum's underlying integer,
                    // so this relies on each digit member's value equalling its digit; a member
                    // whose value is 7 gives "7".
                    digitString = ( (int)args.ButtonValue ).ToString();
                    break;
            }

            // Inserts the digit or symbol through the helper, which either replaces the whole text
            // or inserts at the caret.
            quickHelper.UpdateQuickText( digitString );
        }

        #endregion

        #region Dock/Undock Management
        /// <summary>
        /// Also runs from the title bar drag and from OnMove with zero offsets; the attach site is
        /// refreshed only when it reports a need, which moves an attached dial pad with the window.
        /// </summary>
        private void OnFormMoveOrResize( object sender, MouseEventArgs args, int dx, int dy )
        {
            if ( attachSite != null && attachSite.NeedsRefresh )
            {
                attachSite.Refresh();
            }
        }

        /// <summary>
        /// After a sidebar resize, re-fits the dropdown width, re-runs the resize logic for the
        /// sidebar buttons and collapse state, then repaints.
        /// </summary>
        private void OnFormResizeFinished( object sender, MouseEventArgs args, int dx, int dy )
        {
            quickConnectComboBox.DropDownWidth = quickConnectComboBox.Width;
            OnResize( EventArgs.Empty );
            Refresh();
        }

        /// <summary>
        /// Runs on mouse down in the title bar or sidebar, and only while the dial pad is shown.
        /// Each visible undocked dockable's owner form is activated, DoEvents lets that activation
        /// be processed, and then this window is activated again; with several such dockables this
        /// happens once per dockable.
        /// </summary>
        private void OnMainWindowFocus( object sender, MouseEventArgs e )
        {
            if ( dialPad != null &&
                 dialPad.Visible )
            {
                // When this happens it is necessary to focus back to the last focused
                // form and then back to the main window
                foreach ( IDockable dockable in dockables )
                {
                    // The dockables that are visible are either the last focused form or those that
                    // are docked in the main window.
                    if ( dockable.Docked == false &&
                         dockable.Visible )
                    {

                        Form form = dockable.OriginalOwnerForm;

                        if( form != null )
                        {
                            form.Activate();
                            System.Windows.Forms.Application.DoEvents();
                        }
                        // Once the last focused form has been activated we must
                        // focus back to the main window
                        this.Activate();
                    }
                }
            }
        }
        #endregion
        #region Form events
        #region Sidebar events
        /// <summary>
        /// Hides rather than closes, so the program keeps running; Alt+F4 on the title bar and the
        /// close command in WndProc come here too. Undocked shutter windows are hidden with it, and
        /// ShowMainWindowActionHandler re-shows them.
        /// </summary>
        private void OnSideBarCloseButtonClick()
        {
            this.Visible = false;

            //close any undocked open shutter windows
            foreach ( IDockable dockable in this.dockables )
            {
                if ( !dockable.IsDockedIn( this ) &&
                     dockable.Visible )
                {
                    dockable.OriginalOwnerForm.Visible = false;
                }
            }
        }

        /// <summary>
        /// Minimizes through WindowState; the system minimize command in WndProc is routed here
        /// too.
        /// </summary>
        private void OnSideBarMinimizeButtonClick()
        {
            WindowState = FormWindowState.Minimized;
        }

        /// <summary>
        /// Flips the sidebar state and applies it to each visible shutter docked here.
        /// SuspendDockableLayout is held on during the loop so layout is not redone for each
        /// shutter.
        /// </summary>
        private void OnCollapseExpandButtonClick()
        {
            sideBar.Collapsed = !sideBar.Collapsed;
            SuspendDockableLayout = true;

            foreach ( IDockable dockable in dockables )
            {
                if ( dockable.IsDockedIn( this ) &&
                     dockable.Visible )
                {
                    ShutterWindow shutter = dockable.OriginalOwnerForm as ShutterWindow;
                    if ( null != shutter )
                    {
                        shutter.Collapsed = sideBar.Collapsed;
                    }
                }
            }

            SuspendDockableLayout = false;

            // This workaround is necessary as a fix for
            // issue NEWT-7017 As the main window in it's collapsed mode will
            // overlap the screen by a few pixel in the main window's height.

            // Make a shallow copy of the dockables array list.
            ArrayList dockableList = new ArrayList( this.dockables.Count );
            // The copy can be sorted without changing the order of the form's own dockables list.
            dockableList.AddRange( dockables );

            // First calculate the total height of all the dockables as they will be
            // displayed. If the total height is larger than the height of the screen
            // then implement a different docakble reverse docking order.

            // tally up the heights
            int totalHeight = 0;
            // Adds up the heights of the visible dockables docked in this window.
            foreach ( IDockable dockable in dockableList )
            {
                if ( dockable.IsDockedIn( this ) && dockable.Visible )
                {
                    totalHeight += dockable.DockableHeight;
                }
            }

            // Three docked shutters of 300 pixels each total 900, which exceeds a 768-pixel
            // working area, so the copy is sorted by height before the sizes are updated.
            if ( totalHeight > Screen.GetWorkingArea( this.Location ).Height )
            {
                this.SortDockablesByHeight( dockableList );
            }

            // uptade the size of the dockables in the prefered order.
            foreach ( IDockable dockable in dockableList )
            {
                // DockableSizeChanged repositions each docked visible dockable, in the order
                // chosen above.
                if ( dockable.IsDockedIn( this ) && dockable.Visible )
                {
                    DockableSizeChanged( dockable );
                }
            }

        }
        #endregion

        /// <summary>
        /// Routes every move, including programmatic ones, through the same attach site refresh
        /// used for mouse drags, with empty mouse data and zero offsets.
        /// </summary>
        protected override void OnMove( EventArgs e )
        {
            OnFormMoveOrResize( this, new MouseEventArgs( MouseButtons.None, 0, 0, 0, 0 ), 0, 0 );
            base.OnMove( e );
        }
        #region Dockable events

        /// <summary>
        /// A released shutter no longer counts toward the sidebar's collapse state, so that state
        /// is recomputed after the base handling.
        /// </summary>
        public override void DockableReleased( IDockable aDockable )
        {
            base.DockableReleased( aDockable );

            this.UpdateExpandCollapseButton();
        }

        /// <summary>
        /// Keeps the collapse button and the sidebar button positions in step with the new height
        /// before the base resize handling runs.
        /// </summary>
        protected override void OnResize( EventArgs e )
        {
            UpdateExpandCollapseButton();

            UpdateSidebarButtonLayout();
            

            base.OnResize( e );  // <-- Remember to do this.
        }
        #endregion
        #endregion

        #region CollabStart Now
        /// <summary>
        /// On OK, builds default collaboration settings from the configured user name and the
        /// window's topic, password and public flag, then runs the StartCollaboration action. The
        /// field is cleared in every case, so the next StartCollabNow creates a fresh window.
        /// </summary>
        private void OnCollabStartNowClosed( object sender, EventArgs e )
        {
            if ( collabStartNowWindow.DialogResult == DialogResult.OK )
            {
                CollaborationSettings collabSettings = CollaborationSettingsFactory.CreateDefaultCollaborationSettings(
                    appSettingsService.CollabUserName,
                    collabStartNowWindow.Topic,
                    collabStartNowWindow.Password,
                    collabStartNowWindow.PublicConference
                );

                actionListService.ExecuteAction( "StartCollaboration", this, collabSettings, null, true, null /*no args*/ );
            }

            // Collab now always leaves with the window being closed.
            collabStartNowWindow = null;
        }

        #endregion

        #region Customize Collab

        /// <summary>
        /// For any result other than Cancel, the configured user becomes owner and audio is turned
        /// off. Without the Collab feature, sharing, the user list, layout changes and chats are
        /// all stripped, matching the VideoOnly flag set when the window was prepared. The start
        /// call passes whether the user chose start-and-join, together with any held action
        /// arguments.
        /// </summary>
        private void OnCollabSettingsWindowClosed( CollabSettingsWindow.StartTypeEnum action, CollaborationSettings collabSettings )
        {
            if ( CollabSettingsWindow.StartTypeEnum.Cancel != action )
            {
                collabSettings.Owner = this.appSettingsService.CollabUserName;

                collabSettings.IsAudioEnabled = false;

                if ( !App.FeatureTable[ (int)YAFeature.Collab].Enabled )
                {
                    collabSettings.IsSharingEnabled = false;
                    collabSettings.IsUserListVisible = false;
                    collabSettings.IsLayoutChangeable = false;
                    collabSettings.Chats = new ChatRoomSettings[0];
                }
                else
                {
                    collabSettings.IsSharingEnabled = true;
                }
                

                actionListService.ExecuteAction( "StartCollaboration", this, collabSettings, null, CollabSettingsWindow.StartTypeEnum.StartAndJoin == action, collabActionArgs );
            }

            // here is the assumption that abort will always leave the window
            // closed, and that the window will never, be left open.
            this.collabSettingsWindow = null;
            this.collabActionArgs = null;
        }

        #endregion

        #region Action handlers
        /// <summary>
        /// Opens, or brings back, the quick collaboration window. It does nothing after Dispose and
        /// shows a localized error when no collaboration server is configured.
        /// </summary>
        private void StartCollabNowActionHandler( object initiator, params object[] args )
        {
            if ( disposed )
            {
                return;
            }

            string serverIP = appSettingsService.CollabServerIP ?? string.Empty;
            if ( serverIP.Length == 0 )
            {
                Log.LogWarning( "MainWindow", "Collaboration server IP missing: cannot start collaboration" );
                LanguageService language = (LanguageService)App.ServiceRegistry.Lookup( typeof( LanguageService ).FullName );
                // Applies the language service's current language to this thread before the
                // localized error text is built.
                language.SetCurrentLanguageOnThread( Thread.CurrentThread );
                MessageHelper.ShowMessage( "errorlowercase", "erroruppercase", "collabunabletostart", null, resourceManager );
                return;
            }

            // Reuses an existing window: it is shown if hidden, restored if minimized and brought
            // to front.
            if ( collabStartNowWindow == null )
            {
                collabStartNowWindow = new CollabStartNowWindow();
                collabStartNowWindow.Closed += OnCollabStartNowClosed;
            }

            if ( !collabStartNowWindow.Visible )
            {
                collabStartNowWindow.Show();
            }

            if ( collabStartNowWindow.WindowState == FormWindowState.Minimized )
            {
                collabStartNowWindow.WindowState = FormWindowState.Normal;
            }

            collabStartNowWindow.BringToFront();
        }

        /// <summary>
        /// Prepares and shows the collaboration settings window, with the same disposed and
        /// missing-server checks as StartCollabNowActionHandler.
        /// </summary>
        private void CustomizeCollabActionHandler( object initiator, params object[] args )
        {
            if ( disposed )
            {
                return;
            }

            string serverIP = appSettingsService.CollabServerIP ?? string.Empty;
            if ( serverIP.Length == 0 )
            {
                Log.LogWarning( "MainWindow", "Collaboration server IP missing: cannot start customized collaboration" );
                LanguageService language = (LanguageService)App.ServiceRegistry.Lookup( typeof( LanguageService ).FullName );
                language.SetCurrentLanguageOnThread( Thread.CurrentThread );
                MessageHelper.ShowMessage( "errorlowercase", "erroruppercase", "collabunabletostart", null, resourceManager );
                return;
            }

            if ( collabSettingsWindow == null )
            {
                collabSettingsWindow = new CollabSettingsWindow();
                collabSettingsWindow.WindowClosed += OnCollabSettingsWindowClosed;
            }
            // The join prefix is the http scheme, the server value, then a colon and the port only
            // when a port is set, followed by the join query; with no port configured the colon
            // part is left out.
            serverIP = "http://" + serverIP 
                + ( !string.IsNullOrEmpty( appSettingsService.CollabServerPort ) ? ":" + appSettingsService.CollabServerPort : string.Empty ) 
                + "/?join=";

            collabSettingsWindow.JoinCollabURLPrefix = serverIP;

            // Without the Collab feature the settings window is limited to video, which matches
            // the stripping done in OnCollabSettingsWindowClosed.
            collabSettingsWindow.VideoOnly = !App.FeatureTable[ (int)YAFeature.Collab].Enabled;

            // An empty argument array is stored as null, so the later StartCollaboration call gets
            // null rather than an empty array.
            if ( args != null && args.Length > 0 )
            {
                collabActionArgs = args;
            }
            else
            {
                collabActionArgs = null;
            }

            // The window is made top-most only while it is shown or restored, so it appears above
            // other windows, and then its previous setting is put back.
            bool topMost = collabSettingsWindow.TopMost;
            collabSettingsWindow.TopMost = true;

            if ( !collabSettingsWindow.Visible )
            {
                collabSettingsWindow.Show();
            }

            if ( collabSettingsWindow.WindowState == FormWindowState.Minimized )
            {
                collabSettingsWindow.WindowState = FormWindowState.Normal;
            }

            collabSettingsWindow.TopMost = topMost;
        }

        /// <summary>
        /// Opens the meetings window, creating it once with its close and error handlers, restores
        /// it if minimized and brings it to front.
        /// </summary>
        private void ViewCollabMeetingsActionHandler( object initiator, params object[] args )
        {
            if ( disposed )
            {
                return;
            }

            if ( null == conferencesWindow )
            {
                conferencesWindow = new ConferencesWindow();
                conferencesWindow.Closed += OnConferencesWindowClosed;
                conferencesWindow.ErrorGettingConferences += OnConferencesWindowInitError;
            }

            if ( FormWindowState.Minimized == conferencesWindow.WindowState )
            {
                conferencesWindow.WindowState = FormWindowState.Normal;
            }

            if ( !conferencesWindow.Visible )
            {
                conferencesWindow.Show();
            }

            conferencesWindow.BringToFront();
        }

        /// <summary>
        /// Expected to raise in case of temporary errors when collab server is not running, otherwise we would not have bothered to show the 
        /// "collab uanble to visit conferences" menu item.
        /// </summary>
        /// <param name="args"></param>
        private void OnConferencesWindowInitError( ConferencesInitErrorEventArgs args )
        {
            // Reports the failure in the user's language with the server message as the addendum.
            LanguageService language = (LanguageService)App.ServiceRegistry.Lookup( typeof( LanguageService ).FullName );
            language.SetCurrentLanguageOnThread( Thread.CurrentThread );
            MessageHelper.ShowMessage( "errorlowercase", "erroruppercase", "collabunabletoviewmeetings", args.message, resourceManager );
            // Closing raises Closed, which runs DisposeConferencesWindow and clears the field.
            conferencesWindow.Close();
        }

        private void OnConferencesWindowClosed( object sender, EventArgs e )
        {
            DisposeConferencesWindow();
        }

        /// <summary>
        /// Called from both the Closed handler and Dispose, and does nothing when no window is
        /// open. The handlers are removed before Close, so the Closed event raised by that Close
        /// does not re-enter this method.
        /// </summary>
        private void DisposeConferencesWindow()
        {
            if ( null != conferencesWindow )
            {
                conferencesWindow.Closed -= OnConferencesWindowClosed;
                conferencesWindow.ErrorGettingConferences -= OnConferencesWindowInitError;
                conferencesWindow.Close();
                conferencesWindow.Dispose();
                conferencesWindow = null;
            }
        }

        /// <summary>
        /// Only one About window exists at a time; a second request activates it.
        /// OnAboutWindowClosed releases and clears it.
        /// </summary>
        private void ShowAboutWindowActionHandler( object initiator, params object[] args )
        {
            if ( aboutWindow == null )
            {
                aboutWindow = new AboutWindow();
                AddOwnedForm( aboutWindow );  //keeps this window always in a higher z gerarchy
                aboutWindow.Closed += OnAboutWindowClosed;
                aboutWindow.Show();
            }
            else
            {
                aboutWindow.Activate();
            }
        }

        /// <summary>
        /// Used by the dial button, Enter in the combobox, Return on the dial pad and the HID dial
        /// event. It does nothing after Dispose or while offline.
        /// </summary>
        private void OnButtonDialClick( object sender, EventArgs e )
        {
            if ( disposed )
            {
                return;
            }

            if ( offlineService.GetOffline() )
            {
                return;
            }

            // Selecting all makes the next typed or pressed digit replace the number, because
            // UpdateQuickText overwrites text that is fully selected.
            quickConnectComboBox.SelectAll();
            quickConnectComboBox.DroppedDown = false;

            // If a dial handle doesn't already exist for this string, create
            // one now. Otherwise skip it so if the user canceled out of bad
            // Lucent conferencing info, we don't ask for it again.
            if ( quickConnectComboBox.DialHandler == null && dialService.IsCanonical( quickConnectComboBox.Text ) )
            {
                IDialHandler dialHandler;
                dialService.PrepareToDial( quickConnectComboBox.Text, out dialHandler );
                quickConnectComboBox.DialHandler = dialHandler;
            }

            // we must check against the internal dialHandler data member for two reasons
            // (1) if a dialhandle was setup previously, we should use that
            // (2) if the combo box is edited after a dial handle is set but before this 
            //     function is called, the dial handle will be a different value
            if ( quickConnectComboBox.DialHandler != null )
            {
                dialService.Dial( quickConnectComboBox.DialHandler );
            }
            else
            {
                // Without a dial handler, for example for non-canonical text, the raw combobox
                // text is dialed.
                dialService.Dial( quickConnectComboBox.Text );
            }
        }

        #endregion
        #region Dial pad handlers
        /// <summary>
        /// Attached to each ringing call in PhoneRinging; once a call connects, dial pad presses
        /// trigger the warning.
        /// </summary>
        void MainWindow_OnConnected( object sender, SyriFen.Telephony.StatusChangeEventArgs args )
        {
            //when there is a call active allow the dialpad warning.
            displayDPWarning = true;
         }

        /// <summary>
        /// Detaches from the call that ended. The warning flag is cleared only when the phone
        /// reports no active calls, so with two calls it stays set until both have ended.
        /// </summary>
        private void MainWindow_OnDisconnected( object sender, SyriFen.Telephony.StatusChangeEventArgs args )
        {
            ( (SyriFen.Telephony.ICall)sender ).Connected -= MainWindow_OnConnected;
            ( (SyriFen.Telephony.ICall)sender ).Disconnected -= MainWindow_OnDisconnected;
          
            // if all calls are disconnected so that on thw next phone call the dialpad
            // warning has to be on again.
            if ( YAApplication.Phone.GetActiveCalls().Length == 0 )
            {
                this.displayDPWarning = false;
            }
        }
        #endregion

        #region Advanced Handlers

        /// <summary>
        /// These two action handlers forward to the accelerator methods at the end of this class.
        /// </summary>
        private void SetMainMenuFocusedActionHandler( object initiator, params object[] args )
        {
            SetMainMenuFocused();
        }
        private void ShowSystemMenuActionHandler( object initiator, params object[] args )
        {
            ShowSystemMenu();
        }

        #endregion


        #region Logout Handler

        /// <summary>
        /// Asks the switch at the configured address to regain the softphone; nothing happens if no
        /// switch is returned.
        /// </summary>
        private void LogInActionHandler( object initiator, params object[] args )
        {
            SyriFen.Telephony.ISwitch telephonySwitch = this.telephonyService.GetSwitch( this.appSettingsService.SwitchIP );

            if ( telephonySwitch != null )
            {
                telephonySwitch.RegainSoftphone();
            }
        }
        

        #endregion

        #region Exit Handler

        /// <summary>
        /// Runs the Exit action. Calling it with any argument, or while offline, or with the
        /// confirmation setting off, skips the question and shuts down at once.
        /// </summary>
        private void ExitActionHandler( object initiator, params object[] args )
        {
            if ( exiting )
            {
                return;
            }

            if ( 0 == args.Length && !offlineService.GetOffline() && appSettingsService.ShowExitConfirmation)
            {
                exiting = true;

                MessageBoxForm m = MessageHelper.AskUserModal("exitconfirmation",
                                            (string)null,
                                            "exitconfirmationmessage",
                                            (string)null,
                                            "dontaskmeagain","QuitYA.html",
                                            this.resourceManager);

                if ( m.DialogResult == DialogResult.OK  )
                {
                    //save the dont ask me
                    appSettingsService.ShowExitConfirmation = !m.DontAsk;
                    // The Don't ask again checkbox is stored inverted, so ticking it turns the
                    // confirmation off for later exits.
                    Shutdown();
                }
                else
                {
                    // Cancelling clears the guard so a later Exit can ask again.
                    exiting = false;
                }

            }
            else
            {
                exiting = true;
                Shutdown();
            }
        }

        /// <summary>
        /// Ends the process. Active softphone calls are hung up first when online, then
        /// MainClass.Exit runs, and Environment.Exit ends the process even if other message loops
        /// are still running.
        /// </summary>
        private void Shutdown()
        {
            Log.LogInfo( "Your Assistant", "Starting Shutdown" );

            // Code related to softphone (NOT as web client) operation mode, moved here.
            // MainClass.Exit() was supposed to close the app only in web client mode, that's
            // why it did nothing in full app mode that we have now.
            if ( !offlineService.GetOffline()  && DeviceType.SoftPhone == devType )
            {
                FinalizeSoftphoneDevice();
            }

            MainClass.Exit();
            Log.LogInfo("Your Assistant", "Shut Down Complete");

            // Under Mono, the Application.Exit in MainClass.Exit ends only this thread's message
            // loop, not the one the program's main thread runs, which would keep the process alive.
            System.Environment.Exit(0);
        }

        #endregion

        #region Advanced Handlers
        /// <summary>
        /// Shows, restores and activates the window. It is also reached from WndProc with null
        /// arguments, and it locks on the form so concurrent calls do not interleave.
        /// </summary>
        private void ShowMainWindowActionHandler( object initiator, params object[] args )
        {
            lock ( this )
            {
                // This OnShowMainWindow gets called once before the form
                // is initialized. In that scenario, we do not want to
                // ShowDockables() or Activate() the form.

                if ( !started )
                {
                    return;
                }

                // If this WindowState check is not present, then it will try to
                // show the Dockable Forms, which won't work if we don't "really"
                // want to show them. Bug # B2196
                if ( !Visible || WindowState == FormWindowState.Minimized )
                {
                    //Check for working area,make sure that the main aplication is placed suitably
                    //for the softphone.
                    CheckLocation();

                    // Re-shows the undocked shutters hidden by OnSideBarCloseButtonClick: those
                    // still marked Visible get their owner forms made visible again.
                    foreach ( IDockable dockable in dockables )
                    {
                        if ( !dockable.IsDockedIn( this ) &&
                             dockable.Visible )
                        {
                            dockable.OriginalOwnerForm.Visible = true;
                        }
                    }

                    if ( !Visible )
                    {
                        Visible = true;
                    }

                    // Restores a minimized window before it is brought to front and activated.
                    WindowState = FormWindowState.Normal;
                }

                BringToFront();
                Activate();
            }
        }

        /// <summary>
        /// Puts the first argument on the status line; an argument that is not a string clears it.
        /// </summary>
        private void SetMainWindowStatusActionHandler( object initiator, params object[] args )
        {
            lock ( this )
            {
                string status = args[ 0 ] as string;
                labelStatus.Text = status;
            }
        }

        /// <summary>
        /// Arguments are a number string or an IPhone, then a dial handler or null, then a bool
        /// saying whether to add the entry to the history. The bool is cast directly, so any other
        /// type throws. It does nothing while offline.
        /// </summary>
        private void SetQuickConnectDisplay( object initiator, params object[] args )
        {
            if ( offlineService.GetOffline() )
            {
                return;
            }

            lock ( this )
            {
                string number = args[ 0 ] as string ?? String.Empty;
                SyriFen.Contacts.IPhone phone = args[ 0 ] as SyriFen.Contacts.IPhone;
                IDialHandler dialHandler = args[ 1 ] as IDialHandler;
                bool addToList = (bool)args[ 2 ];

                if ( phone != null )
                {
                    // The first account code is appended directly to the number with no separator:
                    // number "5551234" with code "99" becomes "555123499".
                    if ( phone.AccountCodes.Length > 0 )
                    {
                        number = phone.Number + phone.AccountCodes[ 0 ].Number;
                    }
                    else
                    {
                        number = phone.Number;
                    }
                }

                // An empty number with a handler shows the handler's edited number. With neither,
                // only an error is logged, and the rest still runs with empty text.
                if ( number.Length == 0 )
                {
                    // a zero length string signals that the combobox
                    // should dislpay only the Dial Handler
                    if ( dialHandler != null )
                    {
                        number = dialHandler.EditedNumber;
                        quickConnectComboBox.DialHandler = dialHandler;
                    }
                    else
                    {
                        Log.LogError( "MainWindow", "SetQuickConnectDisplay Number/DialHandler is null." );
                    }
                }
                else
                {
                    // Canonical text is always prepared afresh, replacing any handler passed in. A
                    // non-canonical, non-corporate phone is prepared together with the initiator
                    // as its contact, which is null when the initiator is not an IContact.
                    if ( dialService.IsCanonical( number ) )
                    {
                        // Catch the case where this is an unprocessed mutli-light
                        // conferencing string
                        dialService.PrepareToDial( number, out dialHandler );
                    }
                    else if ( phone != null && phone.ContactType != ContactType.Corporate )
                    {
                        // this is a canonical phone edited by the user in the contact location
                        dialService.PrepareToDial( initiator as IContact, phone, out dialHandler );
                    }

                    // When a handler exists it is stored on the combobox and its edited number is
                    // what goes into the history. Otherwise the raw text is shown and dialed as
                    // plain text later.
                    if ( dialHandler != null )
                    {
                        // canonical phone
                        number = dialHandler.EditedNumber;
                        quickConnectComboBox.DialHandler = dialHandler;
                    }
                    else
                    {
                        // Directory number, or unknown format
                        quickConnectComboBox.Text = number;
                    }
                }

                // Selecting the whole entry means the next digit typed replaces it.
                quickConnectComboBox.SelectAll();

                if ( addToList )
                {
                    quickConnectComboBox.InsertItemIntoDropdownList( number );
                }
            }
        }

        /// <summary>
        /// Shows a non-modal message from three text arguments, an optional addendum and an
        /// optional close handler. The form is kept in modalDialogs until it closes.
        /// </summary>
        private void ShowMessageActionHandler( object initiator, params object[] args )
        {
            string headerText = args[ 0 ] as string;
            string primaryText = args[ 1 ] as string;
            string secondaryText = args[ 2 ] as string;
            string addendum = string.Empty;

            if ( args.Length > 3 )
            {
                // An addendum that is not a string becomes null here rather than staying empty.
                addendum = args[ 3 ] as string;
            }

            Form form = MessageHelper.ShowMessage( headerText, primaryText, secondaryText, addendum, resourceManager );

            // The caller's handler is attached only when exactly five arguments are passed and the
            // fifth is an EventHandler.
            if ( args.Length == 5 && args[ 4 ] is EventHandler )
            {
                form.Closed += (EventHandler)args[ 4 ];
            }
            form.Closed += OnMessageBoxClosed;
            modalDialogs.Add( form );
        }

        /// <summary>
        /// Needs at least seven arguments. The callback and the client arguments are passed through
        /// to MessageHelper.AskUser, and the form is tracked like the ones ShowMessage opens.
        /// </summary>
        private void AskUserActionHandler( object initiator, params object[] args )
        {
            string headerText = args[ 0 ] as string;
            string primaryText = args[ 1 ] as string;
            string secondaryText = args[ 2 ] as string;
            string addendum = args[ 3 ] as string;
            string checkBoxText = args[ 4 ] as string;
            MessageBoxForm.MessageBoxFormCallback callback = args[ 5 ] as MessageBoxForm.MessageBoxFormCallback;
            object clientArgs = args[ 6 ];
            Form form = MessageHelper.AskUser( headerText, primaryText, secondaryText, addendum, checkBoxText, callback, clientArgs, resourceManager );
            form.Closed += OnMessageBoxClosed;
            modalDialogs.Add( form );
        }

        /// <summary>
        /// The first argument is the show flag and the second the URL. The web window is shown only
        /// when both the flag is set and the URL is longer than minimumUrlLength; otherwise it is
        /// removed if present.
        /// </summary>
        private void ShowWebWindowActionHandler( object initiator, params object[] args )
        {
            lock ( this )
            {
                string strURL = Convert.ToString( args[ 1 ], CultureInfo.InvariantCulture );
                bool displayWebWindow = Convert.ToBoolean(args[ 0 ]) && strURL.Length > minimumUrlLength;

                if ( !displayWebWindow && panelBottom.Controls.Contains(webWindow) )
                {
                    LayoutWebWindow(LayoutType.Remove);
                }
                if ( displayWebWindow && !panelBottom.Controls.Contains(webWindow) )
                {
                    //Check if a web window was created or disposed
                    if( null == webWindow )
                    {
                        // Removal disposes the web window and clears the field, so showing it
                        // again must create a new one.
                        this.InitializeWebWindow();
                    }
                    LayoutWebWindow(LayoutType.Add);
                }

                // Navigates only when the address changes, so repeating the action with the same
                // URL does not reload the page.
                if ( displayWebWindow && webWindow.WebBrowserPanel.Url != strURL)
                {
                    webWindow.WebBrowserPanel.Navigate(strURL);
                }
            }
        }

        #endregion

        #region helper methods
        /// <summary>
        /// Stops tracking a message form once it closes, so OnActivated no longer hands focus to
        /// it.
        /// </summary>
        void OnMessageBoxClosed( object sender, EventArgs e )
        {
            Form form = sender as Form;

            if ( null != form )
            {
                form.Closed -= OnMessageBoxClosed;
                modalDialogs.Remove( form );
            }
        }
        #endregion
        #region Event Handlers
        #region Help Handlers
        /// <summary>
        /// Turns the dock panel's bounds into screen coordinates with DesktopLocation. When the
        /// help point falls inside, the help page of every visible docked panel whose content
        /// contains the point is shown; the content bounds are offset by both the desktop location
        /// and the dock panel's position. The base handler is always called.
        /// </summary>
        protected override void OnHelpRequested( HelpEventArgs hevent )
        {
            hevent.Handled = false;

            Rectangle rect = dockPanel.Bounds;
            Rectangle bounds = new Rectangle( rect.X, dockPanel.Bounds.Y, dockPanel.Bounds.Width, dockPanel.Bounds.Height );
            bounds.Offset( this.DesktopLocation );

            if ( bounds.Contains( hevent.MousePos ) )
            {
                foreach ( IDockable dockable in dockables )
                {
                    if ( dockable.IsDockedIn( this ) &&
                         dockable.Visible )
                    {
                        DockablePanel panel = dockable as DockablePanel;

                        if ( panel != null )
                        {
                            Rectangle contentRect = dockable.Content.Bounds;
                            Rectangle panelBounds = new Rectangle( contentRect.X, dockable.Content.Bounds.Y, dockable.Content.Bounds.Width, dockable.Content.Bounds.Height );
                            panelBounds.Offset( this.DesktopLocation );
                            panelBounds.Offset( this.dockPanel.Location );

                            if ( panelBounds.Contains( hevent.MousePos ) )
                            {
                                ShowHelp( panel.HelpString );
                                hevent.Handled = true;
                            }
                        }
                    }
                }
            }
            base.OnHelpRequested( hevent );
        }

        /// <summary>
        /// F1 on the combobox or dial button opens the quick-connect help page through the ShowHelp
        /// action.
        /// </summary>
        private void OnComboBoxDialNumberHelpRequested( object sender, HelpEventArgs hlpevent )
        {
            ShowHelp( "QuckConnect.html" );
        }

        /// <summary>
        /// F1 on the title bar, sidebar or status label opens the display help page.
        /// </summary>
        private void OnMainWindowHelpRequested( object sender, HelpEventArgs hlpevent )
        {
            ShowHelp( "YADisplay.html" );
        }
        #endregion
        #region Visibility Handlers
        /// <summary>
        /// Only when the user had opened the dial pad, its visibility follows this window's and the
        /// attach site repositions it; hiding the main window hides the pad, and showing it brings
        /// the pad back.
        /// </summary>
        protected override void OnVisibleChanged( EventArgs e )
        {
            // When mainwindow is visible, we should show dialpad if required.
            if ( restore_dialpad && dialPad != null )
            {
                dialPad.Visible = Visible;

                if ( attachSite != null )
                {
                    attachSite.Refresh();
                }
            }

            base.OnVisibleChanged( e );
        }

        #endregion

        #region Dock/Undock handlers
        /// <summary>
        /// Each shutter that joins the form gets its own menu entry.
        /// </summary>
        protected override void DockableAdded( IDockable dockable )
        {
            mainMenu.AddMenuItemForShutter( dockable );
        }
        #endregion
        #region Offlin Service Handler

        /// <summary>
        /// Raised by the offline service on each state change; it reapplies the whole online or
        /// offline UI state.
        /// </summary>
        private void OnOfflineServiceChanged()
        {
            this.SetOfflineStatus();
        }
        #endregion

        #region AboutWindowsStatusHandler

        /// <summary>
        /// Releases ownership and disposes the window, so the next About request builds a new one.
        /// </summary>
        private void OnAboutWindowClosed( object sender, EventArgs e )
        {
            RemoveOwnedForm( aboutWindow );
            aboutWindow.Dispose();
            aboutWindow = null;
        }

        #endregion

        // Dialing
        private void OnComboBoxDialNumberDropdown( object sender, EventArgs e )
        {
            // Manages the placeholder entry: an empty list gets the default text as its only item,
            // and once there are two or more items the placeholder is removed, so a list of the
            // placeholder and one number shrinks to just the number. A list with exactly one item
            // is left as it is.
            if ( quickConnectComboBox.Items.Count < 1 )
            {
                quickConnectComboBox.Items.Add( this.dialNumberDefaultText );
            }
            else if ( quickConnectComboBox.Items.Count > 1 )
            {
                quickConnectComboBox.Items.Remove( this.dialNumberDefaultText );
            }
        }

        /// <summary>
        /// Enter dials, and marking the key handled stops the combobox from processing it further.
        /// </summary>
        private void OnComboBoxDialNumberKeyPress( object sender, KeyPressEventArgs e )
        {
            // Enter key pressed
            if ( 0xD == e.KeyChar )
            {
                OnButtonDialClick( sender, e );
                e.Handled = true;
            }
        }

        /// <summary>
        /// Puts the chosen history entry into the box with the caret at its end.
        /// </summary>
        private void OnQuickConnectComboBoxSelectionChangeCommitted( object sender, EventArgs e )
        {
            if ( quickConnectComboBox.SelectedItem != null )
            {
                quickHelper.SetQuickText( quickConnectComboBox.SelectedItem.ToString() );
            }
        }
        /// <summary>
        /// Dial pad activation goes through this form's own activation logic, so a pending message
        /// form still gets focus first.
        /// </summary>
        private void OnDialPadActivated( object sender, EventArgs e )
        {
            dialPadActivated = true;
            OnActivated( e );
        }

        /// <summary>
        /// Clearing the flag before OnDeactivate makes the sidebar dim when focus leaves the pad.
        /// </summary>
        private void OnDialPadDeactivate( object sender, EventArgs e )
        {
            dialPadActivated = false;
            OnDeactivate( e );
        }

        #endregion
        #region private static methods
        /// <summary>
        /// Static, so it fetches its own resource manager; it reports only indexing runs that ended
        /// with the error code, including the exception message.
        /// </summary>
        static void indexingService_IndexingFinished( object sender, IndexingCompleteEventArgs args )
        {
            if ( args.CompletionCode == IndexingCompletionCode.Error )
            {
                MessageHelper.ShowMessage( "errorlowercase", "erroruppercase", "unabletoindexpim", args.Exception.Message, ResourceHelper.GetResourceManager() );
            }
        }
        #endregion
        #region Appearance Management

        /// <summary>
        /// The default URL and the fill docking are set here, and the window is given the largest
        /// tab index so it comes last in tab order. LayoutWebWindow places it on the form.
        /// </summary>
        private void InitializeWebWindow()
        {
            if ( !App.FeatureTable[ (int)YAFeature.WebWindow].Enabled )
            {
                return;
            }
            
            this.webWindow = new WebBrowserWindow();
            
            webWindow.WebBrowserPanel.DefaultUrl = "http://www.google.ca/";
            webWindow.Dock = DockStyle.Fill;
            webWindow.Location = new Point(2, 2);
            webWindow.Name = "webWindow";
            webWindow.Size = new Size(285, 137);
            webWindow.TabIndex = int.MaxValue; // make it last in tab order.
        }

        /// <summary>
        /// Repaints once for the current appearance and then on every change. The settings-change
        /// subscription is made only when the appearance service was found.
        /// </summary>
        private void InitializeAppearanceStuff()
        {
            this.m_appearance = (AppearanceService)App.ServiceRegistry.Lookup( "SyriFen.Controls.Services.AppearanceService" );

            if ( null != m_appearance )
            {
                this.OnAppearanceChanged();
                m_appearance.Change += OnAppearanceChanged;
                this.appSettingsService.Changed += OnAppSettingsServiceChanged;
            }
        }

        private void OnAppearanceChanged()
        {
            Refresh();
        }

        /// <summary>
        /// Any settings change rebuilds the favorites menu from the contacts service.
        /// </summary>
        private void OnAppSettingsServiceChanged( object sender, AppSettingsChangedEventArgs args )
        {
            IContact[] favorites = pimService.GetFavoriteContacts();
            mainMenu.RefreshFavouritesMenu( favorites );
        }
        #endregion

        #region Help Management

        /// <summary>
        /// Help pages open through the ShowHelp action, with the page name as the only argument.
        /// </summary>
        private void ShowHelp( string helpString )
        {
            actionListService.ExecuteAction( "ShowHelp", this, new object[] { helpString } );
        }
        #endregion

        #region Misc Helper functions
        /// <summary>
        /// Only visible shutter windows docked here are counted. The sidebar shows collapsed when
        /// all of them are collapsed and expanded when all are expanded; with one collapsed and one
        /// expanded, or with none at all, it keeps its current state.
        /// </summary>
        private void UpdateExpandCollapseButton( )
        {
            bool allExpanded = true;
            bool allCollapsed = true;
            bool hasShutterDockables = false;

            //Search shutters docked in the main window.
            foreach ( IDockable dockable in this.dockables )
            {
                ShutterWindow shutter = dockable.OriginalOwnerForm as ShutterWindow;

                if ( null != shutter &&
                     dockable.IsDockedIn( this ) &&
                     dockable.Visible )
                {
                    hasShutterDockables = true;
                    allExpanded = allExpanded && !shutter.Collapsed;
                    allCollapsed = allCollapsed && shutter.Collapsed;
                }
            }

            //Update the ui state of the sidebar based on the state of the shutter windows
            if ( hasShutterDockables )
            {
                if ( allExpanded )
                {
                    sideBar.Collapsed = false;
                }
                else if ( allCollapsed )
                {
                    sideBar.Collapsed = true;
                }
            }
        }

        /// <summary>
        /// The sidebar buttons dont fit in the sidebar for smaller main window resolutions so we must change
        /// the layout in that case.
        /// </summary>
        private void UpdateSidebarButtonLayout()
        {
            // OnResize calls this and may fire before the sidebar has been created, so a missing
            // sidebar is skipped.
            if ( null == sideBar )
            {
                return;
            }
            // Below 130 pixels the collapse/expand button is hidden and the dial pad button and
            // attach offset move up to 51; otherwise they sit at 81. At the startup cap of 99 the
            // short layout is used.
            if ( Height < 130 )  // in most cases this yields a very short Shutter Window
            {
                sideBar.HasCollapseExpandButton = false;
                this.dialPadButton.Top = 51;
                // The local variable shadows the field. The cast reaches OffsetY only on the
                // concrete AttachSite, and the offset is skipped while the field is still unset.
                AttachSite attachSite = this.attachSite as AttachSite;
                if (null != attachSite)
                {
                    attachSite.OffsetY = 51;
                }
            }
            else
            {
                sideBar.HasCollapseExpandButton = true;
                this.dialPadButton.Top = 81;
                AttachSite attachSite = this.attachSite as AttachSite;
                if (null != attachSite)
                {
                    attachSite.OffsetY = 81;
                }
            }
        }
        #endregion
        #region Softphone Management
        /// <summary>
        /// Hangs up active calls before exit. The extension is picked by device type, and the
        /// device from the configured switch is cast to a phone to get the call snapshot.
        /// </summary>
        private void FinalizeSoftphoneDevice()
        {
            if ( this.telephonyService != null )
            {
                string extension;

                if ( DeviceType.DeskPhone == this.devType )
                {
                    extension = this.appSettingsService.DPExtension;
                }
                else
                {
                    extension = this.appSettingsService.SPExtension;
                }

                SyriFen.Telephony.IDevice device = this.telephonyService.GetSwitch( this.appSettingsService.SwitchIP ).GetDevice( extension );
                SyriFen.Telephony.ICall[] calls = ( (SyriFen.Telephony.IPhone)device ).GetActiveCalls();

                #region Hangups
                // 2005-07-22: Changed this from a manual unhold and disconnect to UnholdAndDisconnect. See Story B1931, Bug #.
                int end = 0;
                // Each round sleeps 200 ms and then hangs up the first call in the snapshot that
                // still has parties, and a further round follows. It stops when a round finds no
                // such call or after 25 rounds, which is at most about five seconds of sleeping. A
                // failed hang-up is logged and still counts as work done.
                bool recheck;
                do
                {
                    recheck = false;
                    System.Threading.Thread.Sleep( 200 );

                    for ( int i = 0; i < calls.Length; i++ )
                    {
                        if ( calls[ i ].CallData != null && calls[ i ].CallData.Parties.Length > 0 )
                        {
                            try
                            {
                                calls[ i ].UnholdAndHangup();
                            }
                            catch ( Exception e )
                            {
                                Log.LogError( "MainWindow", "Failed to hangup", e );
                            }
                            recheck = true;
                            break;
                        }
                    }

                    ++end;
                } while ( recheck && end < 25 );

                // Logged when the round counter has reached its limit.
                if ( end == 25 )
                {
                    Log.LogError( "MainWindow", "Failed to hang up all calls in softphone mode when exit" );
                }
                #endregion
            }
        }

        #endregion

        #region methods


        /// <summary>
        /// Set Offline Service from all callers
        /// </summary>
        private void SetOfflineStatus()
        {
            // Applies online or offline state to the menu, dial controls, dial pad, tooltips and
            // web window. The first File menu item stays disabled except offline with AppState 3,
            // where the logged-out message is shown; other offline states show the offline
            // message.
            bool collabFlag = App.FeatureTable[ (int)YAFeature.Collab ].Enabled;
            // The three conference items are in the Collab menu only with collaboration or video (MainMenuStrip.InitializeCollabMenu).
            bool videoFlag = App.FeatureTable[ (int)YAFeature.Video ].Enabled;
            bool offlinestate = offlineService.GetOffline();

            mainMenu.fileMenuItem.DropDownItems[ 0 ].Enabled = false;

            if ( offlinestate )
            {
                // Offline state
                // ui shows offline
                // ui makes dialing impossible
                if ( offlineService.AppState == 3 )
                {
                    labelStatus.Text = loggedoutMessage;
                    mainMenu.fileMenuItem.DropDownItems[ 0 ].Enabled = true;
                }
                else
                {
                    labelStatus.Text = offlineMessage;
                }
                buttonDial.Enabled = false;
                quickConnectComboBox.Enabled = false;
                // Because the pad is visible, the toggle handler gets past its offline check and
                // detaches it.
                if ( dialPad != null && dialPad.Visible )
                {
                    OnShowHideDialPadButtonClick( this, null );
                }
                ToolTips.SetToolTip( this.dialPadButton, offlinediapadtip );

                // Collab
                if ( collabFlag || videoFlag )
                {
                    // The first three Collab menu items follow the online state, but only when
                    // collaboration or video is enabled.
                    mainMenu.collabMenuItem.DropDownItems[ 0 ].Enabled = false;
                    mainMenu.collabMenuItem.DropDownItems[ 1 ].Enabled = false;
                    mainMenu.collabMenuItem.DropDownItems[ 2 ].Enabled = false;
                }
            }
            else
            {
                // Online state
                // ui shows online
                // ui makes dialing possible
                labelStatus.Text = String.Empty;
                buttonDial.Enabled = true;
                quickConnectComboBox.Enabled = true;
                ToolTips.SetToolTip( this.dialPadButton, opendialpadtip );

                // Collab
                if ( collabFlag || videoFlag )
                {
                    mainMenu.collabMenuItem.DropDownItems[ 0 ].Enabled = true;
                    mainMenu.collabMenuItem.DropDownItems[ 1 ].Enabled = true;
                    mainMenu.collabMenuItem.DropDownItems[ 2 ].Enabled = true;
                }

                //we need to trigger an update after finishing an offline session.
                // so the web window will be on sync with the server.
                if ( null != webWindow )
                {
                    // Reloads the page when coming back online so it matches the server again.
                    webWindow.WebBrowserPanel.RefreshBrowser();
                }
            }

            // conferences menu
            // this menu does not get added until after the collab server connection is established
            // so first make sure that one has been added.
            // note: this is not a perfect solution. it's still possible that the collab server whould
            // not make that first connection after the app starts.
            if ( null != this.mainMenu.qcJoinMenuItem )
            {
                // The join items are enabled or disabled only when the first one is a join item;
                // the lock is taken on the menu item itself.
                lock ( this.mainMenu.qcJoinMenuItem )
                {
                    if ( this.mainMenu.qcJoinMenuItem.DropDownItems.Count > 0 &&
                         ( this.mainMenu.qcJoinMenuItem.DropDownItems[ 0 ] is JoinQCSubMenuItem ) )
                    {
                        for ( int i = 0; i < this.mainMenu.qcJoinMenuItem.DropDownItems.Count; i++ )
                        {
                            this.mainMenu.qcJoinMenuItem.DropDownItems[ i ].Enabled = !offlinestate;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// display the dialpad warning
        /// </summary>
        private void ShowDialPadWarning()
        {
            // Shows the warning at most once per call, since the flag is cleared before asking.
            // The answer arrives later through OnDialPadWarningCallback.
            if ( this.displayDPWarning && this.appSettingsService.ShowDialPadWarning )
            {
                this.displayDPWarning = false;  //do not show it twice.
                MessageHelper.AskUser( "warninglowercase",
                                        "warninglowercase",
                                        "dialpadwarning",
                                        (string)null,
                                        "dontaskmeagain",
                                        new MessageBoxForm.MessageBoxFormCallback( this.OnDialPadWarningCallback ),
                                        null,
                                        ResourceHelper.GetResourceManager() );
            }
        }

        /// <summary>
        /// Closes the box in every case. Only OK stores the Don't ask again choice, inverted into
        /// the ShowDialPadWarning setting.
        /// </summary>
        private void OnDialPadWarningCallback( DialogResult result, MessageBoxForm mb, object args )
        {
            mb.Close();

            if ( result == DialogResult.OK )
            {
                //handle the don't ask me button.
                this.appSettingsService.ShowDialPadWarning = !mb.DontAsk;
            }
        }

        /// <summary>
        /// Type of dynamic layout event.
        /// </summary>
        private enum LayoutType {
            /// <summary>
            /// A new control is added and the AppResizes.
            /// </summary>
            Add,
            /// <summary>
            /// A control is removed and the apps gets resized to it's smaller size.
            /// </summary>
            Remove
        }
        /// <summary>
        /// Dynamic layout of the web window.
        /// </summary>
        /// <param name="t">LayoutType denotes what is going to happen to the control in respect to
        /// the size of the app. Either it is going to be added and grow the window size, or it's 
        /// going to be removed and shrink the window</param>
        private void LayoutWebWindow( LayoutType t )
        {
            // Layout is suspended on the form and both panels while heights change, and resumed
            // afterwards.
            SuspendLayout();
            this.gradientPanel1.SuspendLayout();
            this.panelBottom.SuspendLayout();
            
            // Read before the Remove case disposes the window. For example, a 137-pixel web window
            // grows a 99-pixel gradient panel to 236 on Add and shrinks it back on Remove.
            int webWindowHeight = webWindow.Height;
            Log.LogInfo( "MainWindow", "State=" + this.WindowState );
            Log.LogInfo( "MainWindow", "this.panelBottom.Height=" + panelBottom.Height );
            Log.LogInfo( "MainWindow", "this.gradientPanel1.Height=" + this.gradientPanel1.Height );
            switch ( t )
            {
                #region Remove Web Window
            case LayoutType.Remove:
                panelBottom.Controls.Remove(webWindow);
                panelBottom.Height -= webWindowHeight;
                gradientPanel1.Height -= webWindowHeight;
                webWindow.Dispose();
                webWindow = null;
                break;
                #endregion
                #region Add Web Window
            case LayoutType.Add:

                panelBottom.Height += webWindowHeight;
                gradientPanel1.Height += webWindowHeight;
                panelBottom.Controls.Add(webWindow);
                webWindow.BringToFront();
                break;
                #endregion
            }

            // Setting the minimum and maximum height to the same value fixes the form's height at
            // the gradient panel's new height.
            this.MinimumSize = new Size(MinimumSize.Width, gradientPanel1.Height);
            this.MaximumSize = new Size(MaximumSize.Width, gradientPanel1.Height);
            this.panelBottom.ResumeLayout( true );
            this.gradientPanel1.ResumeLayout( false );
            this.ResumeLayout();

            // Every dockable is moved by the change in height; iterating a copy keeps the loop
            // unaffected if DockableSizeChanged changes the list.
            ArrayList dockables = (ArrayList)this.dockables.Clone();

            // "Redock" all dockables docked in the main window to move them by
            // the difference in the height taken by the web window.
            foreach (IDockable dockable in dockables)
            {
                this.DockableSizeChanged(dockable);
            }
        }
        /// <summary>
        /// See that app window fits the parallel monitors of an expanded space.
        /// </summary>
        private void CheckLocation()
        {
            // This can work since older win32, but some of the 
            // structures have to be defined in winuser.h
            Win32Utility.ManagedWindowPlacement wPlace = new SyriFen.Library.Win32Utility.ManagedWindowPlacement();
            // Reads the window's normal (restored) placement and the working area of the screen
            // containing its top-left corner. A left or top edge outside is moved in; a window
            // whose right or bottom edge is past the area is moved back keeping its size. For
            // example, a 200-pixel-wide window at x 900 with the area's right edge at 1024 gets
            // Left 824.
            Win32Utility.GetWindowPlacement(
                (uint)(int)this.Handle,
                wPlace);

            Point pt = new Point(wPlace.normalPosition.x,wPlace.normalPosition.y);
            Rectangle scrnRect = Screen.GetWorkingArea(pt);
            if (wPlace.normalPosition.x < scrnRect.Left)
                Left = scrnRect.Left;
            if (wPlace.normalPosition.y < scrnRect.Top)
                Top = scrnRect.Top;
            if (wPlace.normalPosition.bottom > scrnRect.Bottom)
                Top = scrnRect.Bottom - 
                    (wPlace.normalPosition.bottom-wPlace.normalPosition.y);
            if (wPlace.normalPosition.right > scrnRect.Right)
                Left = scrnRect.Right - 
                    (wPlace.normalPosition.right-wPlace.normalPosition.x);
        }

        #endregion

        #region flow layout

        /// <summary>
        /// Alt+F4 on the title bar hides the window the same way the sidebar close button does.
        /// </summary>
        private void OnMainWindowKeyDown( object sender, KeyEventArgs e )
        {
            if ( e.Alt && e.KeyCode == Keys.F4 )
            {
                OnSideBarCloseButtonClick();
            }
        }

        /// <summary>
        /// The flow-layout menu can wrap onto more rows, so the top panel is resized to menu height
        /// plus control strip plus 5, and the gradient panel changes by the same difference. For
        /// example, a menu going from 24 to 48 with a 30-pixel strip takes the top panel from 59 to
        /// 83 and the gradient panel up by 24. It is skipped while minimized.
        /// </summary>
        void mainMenu_SizeChanged( object sender, EventArgs e )
        {
            if ( WindowState == FormWindowState.Minimized ) return;
            SuspendLayout();
            gradientPanel1.SuspendLayout();
            this.dockPanel.SuspendLayout();
            panelTop.SuspendLayout();

            int oldPanelTopHeight = panelTop.Height;
            panelTop.Height = mainMenu.Height + controlBackground1.Height + 5;
            gradientPanel1.Height += panelTop.Height - oldPanelTopHeight;
            MinimumSize = new Size( this.MinimumSize.Width, gradientPanel1.Height );
            MaximumSize = new Size( MaximumSize.Width, gradientPanel1.Height );

            panelTop.ResumeLayout( true );
            dockPanel.ResumeLayout( true );
            gradientPanel1.ResumeLayout(false);
            this.ResumeLayout();
        }

        #endregion

        /// <summary>
        /// Fills the favorites menu, keeps the minimum width at 310 or more, and sizes the top
        /// panel once before menu size changes start arriving.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            mainMenu.RefreshFavouritesMenu(pimService.GetFavoriteContacts());
            MinimumSize = new Size(Math.Max(310, MinimumSize.Width), MinimumSize.Height);
            mainMenu.SizeChanged += mainMenu_SizeChanged;
            mainMenu_SizeChanged(null,null);
            base.OnLoad(e);
        }

        /// <summary>
        /// Intercepts a few window messages before the base procedure.
        /// </summary>
        protected override void WndProc( ref Message m )
        {

            // For this message code, the two checked parameter values go to the sidebar close and
            // minimize handlers and are not passed on, so the close hides the window instead of
            // destroying it.
            if ( m.Msg == 0x112 )
            {
                if ( (int)m.WParam == 0xF060 )
                {
                    OnSideBarCloseButtonClick();
                    return;
                }
                else if ( (int)m.WParam == 0xF020 )
                {
                    OnSideBarMinimizeButtonClick();
                    return;
                }
            }
            else if ( m.Msg == 0x0018 )
            {
                // This message with the checked parameter shows the main window through the
                // ShowMainWindow handler and is not passed on.
                if ( m.WParam.ToInt32() == 0x11 )
                {
                    ShowMainWindowActionHandler( this, null );
                    return;
                }
            }

            base.WndProc( ref m );
        }

        /// <summary>
        /// Each ringing call gets connect and disconnect handlers; they are removed in
        /// OnDisconnected or in Dispose.
        /// </summary>
        private void PhoneRinging(object sender, SyriFen.Telephony.PhoneRingingEventArgs e)
        {
            e.Call.Connected += MainWindow_OnConnected;
            e.Call.Disconnected += MainWindow_OnDisconnected;
        }

        /// <summary>
        /// Publishes this form's handlers under fixed action names, with this form as owner, so
        /// menus, services and other windows can reach them through the action list service.
        /// </summary>
        private void RegisterActions()
        {
            //To unregister this handler, call the function UnregisterActions()
            actionListService.RegisterAction( "Exit", new ActionListService.ActionHandler( ExitActionHandler ), this );
            actionListService.RegisterAction( "LogIn", new ActionListService.ActionHandler( LogInActionHandler ), this );
            actionListService.RegisterAction( "ShowMainWindow", new ActionListService.ActionHandler( ShowMainWindowActionHandler ), this );
            actionListService.RegisterAction( "SetMainWindowStatus", new ActionListService.ActionHandler( SetMainWindowStatusActionHandler ), this );
            actionListService.RegisterAction( "SetQuickConnectDisplay", new ActionListService.ActionHandler( SetQuickConnectDisplay ), this );
            actionListService.RegisterAction( "ShowMessage", new ActionListService.ActionHandler( this.ShowMessageActionHandler ), this );
            actionListService.RegisterAction( "AskUser", new ActionListService.ActionHandler( this.AskUserActionHandler ), this );
            actionListService.RegisterAction( "ShowWebWindow", new ActionListService.ActionHandler( this.ShowWebWindowActionHandler ), this );
            actionListService.RegisterAction( "SetMainMenuFocused", new ActionListService.ActionHandler( this.SetMainMenuFocusedActionHandler ), this );
            actionListService.RegisterAction( "ShowSystemMenu", new ActionListService.ActionHandler( this.ShowSystemMenuActionHandler ), this );
            actionListService.RegisterAction( "StartCollabNow", new ActionListService.ActionHandler( this.StartCollabNowActionHandler ), this );
            actionListService.RegisterAction( "CustomizeCollab", new ActionListService.ActionHandler( this.CustomizeCollabActionHandler ), this );
            actionListService.RegisterAction( "ViewCollabMeetings", new ActionListService.ActionHandler( this.ViewCollabMeetingsActionHandler ), this );
            actionListService.RegisterAction( "ShowAboutWindow", new ActionListService.ActionHandler( this.ShowAboutWindowActionHandler ), this );
        }

        /// <summary>
        /// Removes actions by name; it is called from Dispose before the state is saved.
        /// </summary>
        private void UnregisterActions()
        {
            actionListService.UnregisterAction( "Exit" );
            actionListService.UnregisterAction( "LogIn" );
            actionListService.UnregisterAction( "ShowMainWindow" );
            actionListService.UnregisterAction( "SetMainWindowStatus" );
            actionListService.UnregisterAction( "SetQuickConnectDisplay" );
            actionListService.UnregisterAction( "ShowMessage" );
            actionListService.UnregisterAction( "AskUser" );
            actionListService.UnregisterAction( "ShowWebWindow" );
            actionListService.UnregisterAction( "SetMainMenuFocused" );
            actionListService.UnregisterAction( "ShowSystemMenu" );
        }

        /// <summary>
        /// Resolves the shared services. A missing telephony service, default phone or
        /// collaboration proxy throws an ApplicationException, which aborts the constructor. The
        /// dial service is fetched with as, so it is null if the registry returns another type.
        /// </summary>
        private void InitializeServices()
        {
            actionListService = (ActionListService)App.ServiceRegistry.Lookup( typeof( ActionListService ).FullName );
            appSettingsService = (AppSettingsService)App.ServiceRegistry.Lookup( typeof( AppSettingsService ).FullName );
            pimService = (ContactsService)App.ServiceRegistry.Lookup( typeof( ContactsService ).FullName );
            dialService = App.ServiceRegistry.Lookup( typeof( DialService ).FullName ) as DialService;
            offlineService = (OfflineService)App.ServiceRegistry.Lookup( typeof( OfflineService ).FullName );
            telephonyService = (ITelephonyService)App.ServiceRegistry.Lookup( typeof( TelephonyService ).FullName );

            if ( telephonyService == null )
            {
                throw new ApplicationException( "Lookup of telephony service failed" );
            }

            SyriFen.Telephony.Device phone = YAApplication.Phone;

            if ( phone == null )
            {
                throw new ApplicationException( "Failed to acquire default device" );
            }

            // The ringing subscription is removed in Dispose.
            phone.Ringing += new EventHandler<PhoneRingingEventArgs>(this.PhoneRinging);

            indexService = (PIMIndexService)App.ServiceRegistry.Lookup( typeof( PIMIndexService ).FullName );
            collabSvcProxy = (CollaborationServiceProxy)App.ServiceRegistry.Lookup( typeof( CollaborationServiceProxy ).FullName );

            if ( collabSvcProxy == null )
            {
                throw new ApplicationException( "Cannnot find " + typeof( CollaborationServiceProxy ).FullName + " service." );
            }

            qcService = (QCSettingsService)(App.ServiceRegistry.Lookup(typeof(QCSettingsService).FullName));

            // Register for HID Action Service events.
            hidActionService = (HidActionService)(App.ServiceRegistry.Lookup( typeof( HidActionService ).FullName ));
            // HID device keys feed digits into the quick-connect box and its dial key dials,
            // through the same paths as the on-screen controls.
            hidActionService.Dial += new EventHandler( hidActionService_Dial );
            hidActionService.DTMFButtonPress += new DTMFButtonPressEventHandler( hidActionService_DTMFButtonPress );
        }

        /// <summary>
        /// Inserts a DTMF digit from the HID device, except after Dispose or while offline.
        /// </summary>
        private void hidActionService_DTMFButtonPress( object sender, DTMFButtonPressEventArgs args )
        {
            if ( disposed )
            {
                return;
            }

            if ( offlineService.GetOffline() )
            {
                return;
            }

            quickHelper.UpdateQuickText( args.Digit );
        }

        /// <summary>
        /// Dials through the same path as the dial button, so its disposed and offline checks
        /// apply.
        /// </summary>
        private void hidActionService_Dial( object sender, EventArgs e )
        {
            OnButtonDialClick( null, null );
        }

        /// <summary>
        /// Edits the quick-connect box's text and caret for dial pad, HID and history input.
        /// </summary>
        class QuickConnectSelectionHelper
        {
            private readonly YAComboBoxControl quickConnectBox;

            public QuickConnectSelectionHelper( YAComboBoxControl combobox )
            {
                quickConnectBox = combobox;
            }

            /// <summary>
            /// Replaces the whole text when all of it is selected (an empty box counts) or when it
            /// still shows the prompt. Otherwise the digit replaces the selection or goes in at the
            /// caret: text "5551234" with the caret at 3 and nothing selected becomes "55591234"
            /// with the caret at 4.
            /// </summary>
            public void UpdateQuickText( string digitString )
            {
                // If the current text is selected or it is initialized  to enter a number
                // overwrite the entire text.
                if ( ( quickConnectBox.SelectionLength == quickConnectBox.Text.Length ) ||
                    ( quickConnectBox.Text.Equals( LocalizationHelper.LoadString( "enteranumber", ResourceHelper.GetResourceManager() ) ) ) )
                {
                    quickConnectBox.Text = digitString;
                    quickConnectBox.SelectionStart = digitString.Length;
                }
                else
                {
                    // otherwise insert the digits wherever the cursor is
                    string oldText = quickConnectBox.Text;
                    int selectionStart = quickConnectBox.SelectionStart;
                    int selectionLength = quickConnectBox.SelectionLength;
                    quickConnectBox.Text = oldText.Substring( 0, selectionStart ) + digitString;
                    // The tail after the selection is appended only when the selection stops
                    // before the end of the old text.
                    if ( selectionStart + selectionLength < oldText.Length )
                    {
                        quickConnectBox.Text += oldText.Substring( selectionStart + selectionLength, oldText.Length - ( selectionStart + selectionLength ) );
                    }

                    quickConnectBox.SelectionStart = selectionStart + digitString.Length;
                }
            }

            /// <summary>
            /// Replaces the text outright and puts the caret after it.
            /// </summary>
            public void SetQuickText( string digitString )
            {
                quickConnectBox.Text = digitString;
                quickConnectBox.SelectionStart = digitString.Length;
             }
        }

        /// <summary>
        /// Contact data changes can affect favorites, so the favorites menu is rebuilt.
        /// </summary>
        private void OnPIMChanged( object sender, PIMChangedEventArgs args )
        {
            IContact[] favorites = pimService.GetFavoriteContacts();
            mainMenu.RefreshFavouritesMenu( favorites );
        }

        #region IAccelerate Members

        /// <summary>
        /// Routes messages to the <see cref="System.Windows.Forms.Control.ProcessCmdKey"/>
        /// method. For implementors of <see cref="SyriFen.YA3.Acceleration.IAccelerate"/> this
        /// method is exposed to an external caller
        /// </summary>
        /// <param name="msg">A <see cref="System.Windows.Forms.Message "/> message</param>
        /// <param name="keyData">The hot key </param>
        /// <returns>Returns true if the message has been processed</returns>
        public bool RouteCommandKey( ref Message msg, Keys keyData )
        {
            // Lets an outside caller push a key through this form's command-key handling,
            // including the accelerators.
            return ProcessCmdKey( ref msg, keyData );
        }
        #endregion
        /// <summary>
        /// The base handling gets the key first; only when it does not handle the key is the
        /// accelerator table tried.
        /// </summary>
        protected override bool ProcessCmdKey( ref Message msg, Keys keyData )
        {
            // Need to calls base first since Alt+F4 and others have to
            // do there thing.
            // If that doesn't return then let the accelerator do it's thing
            return base.ProcessCmdKey( ref msg, keyData ) || Accelerator.ProcessCommandKey( this, ref msg, keyData );
        }
        /// <summary>
        /// Restores and activates the window, then sends the SendKeys code for Alt to it.
        /// </summary>
        [Accelerate]
        public void SetMainMenuFocused()
        {
            if ( WindowState == FormWindowState.Minimized )
            {
                WindowState = FormWindowState.Normal;
            }

            this.Activate();

            SendKeys.Send( "%" );
        }

        /// <summary>
        /// Restores and activates the window, then opens the title bar's system menu.
        /// </summary>
        [Accelerate]
        public void ShowSystemMenu()
        {
            if ( WindowState == FormWindowState.Minimized )
            {
                WindowState = FormWindowState.Normal;
            }

            this.Activate();
            titlebar.ShowSystemMenu();
        }
    }
}

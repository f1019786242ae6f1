/*
 * Hosts one chat conversation: a borderless form with a transcript, a participant list and a text
 * entry box, which passes the user's actions to an IChatSession supplied by ChatWindowController.
 * The constructor looks up services and subscribes to their change events and to the session's
 * text, file and participant events. It then restores the saved bounds and fills the participant
 * list; Dispose and EndSession remove those subscriptions. Incoming session events update the
 * participant rows, the titles and the transcript, and every transcribed line is also passed to
 * RecordMessage. Every user close goes through DoQuitConfirmation, which sets okToClose before
 * calling Close so that OnClosing stores the bounds and hands the window to the controller instead
 * of cancelling.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Windows.Forms;

using SyriFen.Application;
using SyriFen.BootStrapper;
using SyriFen.Contacts;
using SyriFen.Controls;
using SyriFen.Controls.ListViewControl;
using SyriFen.Controls.Services;
using SyriFen.Framework;
using SyriFen.Audio;
using App = SyriFen.Framework.App;
using SyriFen.Library;
using SyriFen.Text;
using SyriFen.Library.Advisory;
using SyriFen.Presence.WiredRedService;
using SyriFen.Search;
using SyriFen.YA3.Services;
using SyriFen.YA3.Acceleration;
using SyriFen.YA3.Library;
using SyriFen.VELVAVIK.ChatWindow;

namespace SyriFen.YA3.ChatWindow
{
    /// <summary>
    /// Your Assistant Chat window.  Created by ChatWindowController.
    /// </summary>
    [Prerequisite( "SyriFen.Framework.OfflineService" )]
    [Prerequisite( "SyriFen.Framework.StoreService" )]
    [Sound]
    public class ChatWindow : MenuForm, IAccelerate, ISoundScheme
    {
        /// <summary>
        /// Upper bound on characters in one message. It is enforced in three places:
        /// OnTextEntryKeyDown blocks typing, OnTextEntryTextChanged cuts pasted text, and
        /// OnSendClick cuts the text again before sending.
        /// </summary>
        private const int MAX_MESSAGE_LEN = 65535;

        /// <summary>
        /// Cached length of the entry box text, refreshed on every TextChanged and read by
        /// OnTextEntryKeyDown. Because of this, the key-down check sees the length from before the
        /// pending key is applied.
        /// </summary>
        private int length;

        #region Data Members - general

        /// <summary>
        /// Window bounds kept in the StoreService under the ChatWindow type's full name.
        /// LoadSettings reads them once at construction, and OnClosing writes them back only on a
        /// confirmed close, so every chat window shares one saved position and size.
        /// </summary>
        [Serializable] 
        internal class ChatWindowSettings 
        {
            /// <summary>
            /// Top-left corner applied to the form in the constructor; LoadSettings uses (20, 20)
            /// when nothing is stored.
            /// </summary>
            public Point location;
            /// <summary>
            /// Form size applied in the constructor; when nothing is stored, the default is
            /// whatever size InitializeComponent gave the form.
            /// </summary>
            public Size  size;
        }

        /// <summary>
        /// Side bar holding the minimize and close buttons and the mouse resizing. Its clicks
        /// activate the window, and OnActivated and OnDeactivate toggle its Dimmed state.
        /// </summary>
        private SideBarControl sideBarControl1;
        private GradientPanel gradientPanel1;
        /// <summary>
        /// Title bar whose text UpdateNumberOfParticipants rebuilds from the participant row
        /// labels; clicks on it are routed to OnClick.
        /// </summary>
        private TitlebarControl titlebarControl1;
        /// <summary>
        /// Upper pane above the splitter, holding the splitter, the participant list and the count
        /// label.
        /// </summary>
        private YAGrabPanel participantsGrabPanel;
        /// <summary>
        /// Shows the participant count text ("1 participant" or "N participants") built by
        /// UpdateNumberOfParticipants. Its colour follows the surface style.
        /// </summary>
        private FlatLabel noParticipantsLabel;
        /// <summary>
        /// Lower pane holding the transcript and the entry box. The splitter treats it as its lower
        /// control, with minChatTextHeight as that control's last argument.
        /// </summary>
        private DialogBackgroundControl dialogBackgroundControl1;
        /// <summary>
        /// Entry box for outgoing text. Its key and text events enforce the length limit and turn a
        /// plain Enter into a send.
        /// </summary>
        private SyriFen.Controls.ScrollingRichTextBoxControl textEntryTextBox;
        private ControlBackground controlBackground1;
        /// <summary>
        /// Enabled only while the entry box has text, and disabled by UpdateChatControls when
        /// offline or when no participants remain.
        /// </summary>
        private ButtonControl sendButton;
        private ControlBackground controlBackground2;
        private ButtonControl quitButton;
        /// <summary>
        /// Read-only transcript. Links in it raise ShowLinkInBrowser, and underlined file names
        /// raise LaunchShellProcess.
        /// </summary>
        private SyriFen.Controls.ScrollingRichTextPanelControl transcriptPanel;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private readonly System.ComponentModel.Container components = null;

        /// <summary>
        /// Services obtained by InitializeServices. Their change events are subscribed in the
        /// constructor and removed in Dispose.
        /// </summary>
        private AppearanceService appearanceService = null;
        private OfflineService offlineService = null;
        private ContactsService contactService = null;
        private AppSettingsService appSettingsService = null;

        /// <summary>
        /// A static reference to our presence service.
        /// </summary>
        static private IWiredRedService MyWiredRedService = null;

        /// <summary>
        /// A reference to the chat session (no setter defined).
        /// </summary>
        private IChatSession chatSession;

        /// <summary>
        /// The list of participants displayed at top of window.
        /// </summary>
        private ListViewContainer participantsListView;

        /// <summary>
        /// A reference to the controller that created this chat window.
		/// Used for close operations.
        /// </summary>
        private readonly ChatWindowController myController;

        /// <summary>
        /// A ListViewController for the top participants list.
        /// </summary>
        private ArrayListViewController participantsListController = null;

        /// <summary>
        /// An IWiredRedContact wrapper for the local user.
        /// </summary>
        static private IWiredRedContact WiredRedContactForMyself = null;

        /// <summary>
        /// A reference to the window where file received messages are recoreded.
        /// </summary>
        private ReceivedFilesWindow receivedFilesWindow = null;

        /// <summary>
        /// A flag that indicates that the popup window notification was already 
        /// started once.
        /// </summary>
        private bool popupClosed = false;

        /// <summary>
        /// Used to control behavior of resizing
        /// </summary>
        private FormWindowState oldWindowState;

        /// <summary>
        /// This indicates that all participants have left
        /// so chat is over.
        /// </summary>
        private bool allLeft = false;

        /// <summary>
        /// This indicates that we're handling the keydown rather than 
        /// coming through to our default keypress event in case
        /// Enter was pressed along with Shift causing a linefeed.
        /// </summary>
        private bool keyDownHandled = false;

        /// <summary>
        /// Flashing keeps track of whether we've been told to flash.
        /// It is set to false when we get the message.  It is set to true
        /// by another object and is false otherwise.
        /// </summary>
        bool flashing = false;

        /// <summary>
        /// Quit message confirmation dialog box.
        /// </summary>
        private MessageBoxForm quitMessageBox = null;

        /// <summary>
        /// Flag to ok close.
        /// </summary>
        private bool okToClose=false;

        /// <summary>
        /// Used to store and resotre window location and size.
        /// </summary>
        private ChatWindowSettings settings;
        /// <summary>
        /// Splitter between the participants pane and the chat pane. After a drag, its MouseUp
        /// handler recomputes the form's MinimumSize.Height.
        /// </summary>
        private VerticalSplitter verticalSplitter1;

        /// <summary>
        /// A list of open message box windows.
        /// This control cannot be closed while they are open.
        /// </summary>
        private readonly ArrayList messageBoxWindows = new ArrayList();

        /// <summary>
        /// A flag that indicates whether our object has been disposed.
        /// </summary>
        private bool disposed = false;

        /// <summary>
        /// The minimum sizes to use for resizing
        /// </summary>
        private readonly int minChatTextHeight = 130;
        /// <summary>
        /// Floor for the form's minimum height as set by verticalSplitter1_MouseUp. The minimum
        /// rises above this value only when the splitter position needs more room, and drops back
        /// to it otherwise.
        /// </summary>
        private readonly int minHeight = 425;
		#endregion

        #region Code - general


        #region Class Initialization and Destruction
        
        /// <summary>
        /// The chat window.
        /// </summary>
        /// <param name="controller">
        /// The controller for all chat windows
        /// </param>
        /// <param name="chatSession">
        /// The chat session for this chat window
        /// </param>
        public ChatWindow( ChatWindowController controller, IChatSession chatSession )
        {

            // WinForms needs...
            InitializeComponent();

            this.Icon = App.AppIcon;

            //
            // obtain services
            //
            InitializeServices();

            // Each subscription here is mirrored in Dispose, which removes it with a new delegate
            // of the same target and method. Delegate equality is what makes those removals match.
            appearanceService.Change += new AppearanceService.AppearanceChanged(OnAppearanceChanged);
            offlineService.Change += new OfflineService.OfflineChanged(offlineService_Change);
            contactService.PIMChanged += new PIMChangedEventHandler( contactService_PIMChanged );
            appSettingsService.Changed += new SyriFen.YA3.AppSettingsService.AppSettingsChangedEventHandler(appSettingsService_Change);

            // Get an IWrContact for the local user
            WiredRedContactForMyself = MyWiredRedService.GetLocalContact() as IWiredRedContact;

            // The transcript and the entry box take the flat-area basis colour of the current
            // appearance. OnAppearanceChanged re-applies it to the entry box after an appearance
            // change.
            this.transcriptPanel.BackColor = SyriFen.Controls.Library.AppColors.FlatArea.Basis.Color;
            this.transcriptPanel.LinkClicked += new LinkClickedEventHandler(transcriptPanel_LinkClicked);
            this.transcriptPanel.UnderlinedTextClicked += new SyriFen.Controls.ScrollingRichTextPanelControl.UnderlinedTextClickedHandler(transcriptPanel_UnderlinedTextClicked);
            // The entry box detects URLs and shares the transcript's link handler, so a link can
            // be opened before the message is sent.
            this.textEntryTextBox.DetectUrls=true;
            this.textEntryTextBox.LinkClicked += new LinkClickedEventHandler(transcriptPanel_LinkClicked);
            this.textEntryTextBox.BackColor = SyriFen.Controls.Library.AppColors.FlatArea.Basis.Color;
			
			// set fields
            myController = controller;
            // The session must be stored before the event hooks below and before
            // InitializeParticipantList, UpdateNumberOfParticipants and the drag handlers, all of
            // which read chatSession.
            this.chatSession = chatSession;

            // hook up callback to be notified of new chat responses
            this.chatSession.Text += new ChatTextHandler(chatSession_Text);
            // File offer, file progress and file-sent events. In file-transfer-only sessions,
            // these events drive the separate ReceivedFilesWindow and the automatic closing.
            this.chatSession.Files += new ChatFilesHandler(chatSession_Files);
            this.chatSession.FileReceived += new ChatFileReceivedHandler(chatSession_FileReceived);
            this.chatSession.FileReceivingFinished += new EventHandler(chatSession_FileReceivingFinished);
            this.chatSession.FilesSent += new ChatFilesSentHandler(chatSession_FilesSent);

            // hook up participant change events 
            this.chatSession.ParticipantAdded += new ChatUserHandler(chatSession_ParticipantAdded);
            this.chatSession.ParticipantRemoved += new ChatUserHandler(chatSession_ParticipantRemoved);

            // hook up callbacks so clicking these items activates the window
            ( (Control)sideBarControl1).Click += new EventHandler( HandleChildClick );
            ( (Control)titlebarControl1).Click  += new EventHandler( HandleChildClick );
            ( (Control)gradientPanel1).Click  += new EventHandler( HandleChildClick );

            // The pane title comes from the localized "participants" resource, the same string
            // used for the plural count label.
            this.participantsGrabPanel.DisplayName = LocalizationHelper.LoadString("participants", ResourceHelper.GetResourceManager());

            // set window size and location
            LoadSettings();
            // LoadSettings always leaves settings non-null, so the stored or default bounds are
            // applied before ForceLocationOnScreen runs.
            this.Location = settings.location;
            this.Size     = settings.size;
            Gfx.ForceLocationOnScreen( this, 50 );

            // The list must be filled before UpdateNumberOfParticipants, which builds the titles
            // from the row labels in RowData.
            InitializeParticipantList();

            UpdateNumberOfParticipants();
            
            // initialize context menus
            this.transcriptPanel.InitializeContextMenu( this );
            // Both rich-text controls get their context menus with this form as the owner.
            this.textEntryTextBox.InitializeContextMenu( this );

            // On the BlackGlass surface style the label uses the surface text colour, otherwise
            // the flat-area text colour. OnAppearanceChanged repeats this same choice.
            this.noParticipantsLabel.ForeColor = SyriFen.Controls.Services.AppearanceService.Instance.SurfaceStyle == SurfaceStyle.BlackGlass ? SyriFen.Controls.Library.AppColors.Surface.Text.Color : SyriFen.Controls.Library.AppColors.FlatArea.Text.Color;
            // The splitter is given the participants pane above and the chat pane below. The lower
            // side's minimum argument is minChatTextHeight, which verticalSplitter1_MouseUp also
            // uses.
            verticalSplitter1.SetUpperControl(participantsGrabPanel, 350, 84);
            verticalSplitter1.SetLowerControl(this.dialogBackgroundControl1, 1000, minChatTextHeight);
            verticalSplitter1.MouseUp += new MouseEventHandler(verticalSplitter1_MouseUp);
            sideBarControl1.MinimizeButton_ToolTip = LocalizationHelper.LoadString("ChatMinimizeTip", ResourceHelper.GetResourceManager());
            sideBarControl1.CloseButton_ToolTip = LocalizationHelper.LoadString("ChatCloseTip", ResourceHelper.GetResourceManager());
            AudibleAlerts.Monitor(this);
            // Seeds the cached length so OnTextEntryKeyDown has a correct value before the first
            // TextChanged.
            length = this.textEntryTextBox.Text.Length;
            
        }

        #endregion
        #region Cleanup

        /// <summary>
        /// Sets disposed first, so the service and session handlers that check it return early from
        /// then on. Managed teardown runs only when disposing is true.
        /// </summary>
        protected override void Dispose( bool disposing )
            {
            disposed = true;

            if ( disposing )
                {
                if (components != null) 
                    {
                    components.Dispose();
                    }

                // Only the service subscriptions are removed here. The session event handlers are
                // removed by EndSession, which the controller is asked to run when a close is
                // confirmed.
                appearanceService.Change -= new AppearanceService.AppearanceChanged(OnAppearanceChanged);
                offlineService.Change -= new OfflineService.OfflineChanged(offlineService_Change);
                contactService.PIMChanged -= new PIMChangedEventHandler( contactService_PIMChanged );
                appSettingsService.Changed -= new SyriFen.YA3.AppSettingsService.AppSettingsChangedEventHandler(appSettingsService_Change);

                // The controller and the gradient panel are disposed explicitly and the fields
                // nulled, so a second Dispose call skips them.
                if ( participantsListController != null )
                    {
                    participantsListController.Dispose();
                    participantsListController = null;
                    }
                if ( this.gradientPanel1 != null )
                    {
                    gradientPanel1.Dispose();
                    gradientPanel1 = null;
                    }

                }
            base.Dispose( disposing );
            }


        /// <summary>
        /// Invoked when time to end chat session.
        /// </summary>
        public void EndSession()
            {
            // unhook callbacks for chat responses
            this.chatSession.Text -= new ChatTextHandler(chatSession_Text);
            this.chatSession.Files -= new ChatFilesHandler(chatSession_Files);
            this.chatSession.FileReceived -= new ChatFileReceivedHandler(chatSession_FileReceived);
            this.chatSession.FileReceivingFinished -= new EventHandler(chatSession_FileReceivingFinished);
            this.chatSession.FilesSent -= new ChatFilesSentHandler(chatSession_FilesSent);

            // unhook participant change events 
            this.chatSession.ParticipantAdded -= new ChatUserHandler(chatSession_ParticipantAdded);
            this.chatSession.ParticipantRemoved -= new ChatUserHandler(chatSession_ParticipantRemoved);
            // Close is given the current offline state. Any exception is logged and, when
            // ActionListService is available, shown through the ShowMessage action with the error
            // resource keys and the exception text, so EndSession never throws to its caller.
            try 
                {
                    // tell chat session to close
                    this.chatSession.Close( this.offlineService.GetOffline() );
                }
            catch(Exception ex)
                {
                    Log.LogError("ChatWindow", "Error while ending chat session", ex);
                    ActionListService actionListService = App.ServiceRegistry.Lookup(typeof(ActionListService).FullName) as ActionListService; 
                    if ( actionListService != null )
                    {
                    actionListService.ExecuteAction("ShowMessage", this, 
                        new object[]{ "errorlowercase","erroruppercase","errorloggingchat",ex.ToString()});
                     }
                }
            }

        #endregion

        /// <summary>
        /// Raised by chatSession_Text for every incoming message, before it is transcribed and
        /// before the flash request.
        /// </summary>
        [Sound("YA_Chat", "ReceivedTextSoundLabel")]
        public event EventHandler TextReceived;

        /// <summary>
        /// True while any tracked message box is open. OnClosing then brings the window forward
        /// instead of starting the quit confirmation.
        /// </summary>
        public bool HasModalDialog
            {
            get
                {
                return (0 < messageBoxWindows.Count);
                }
            }

        public IChatSession Session
            {
            get { return chatSession; }
            } // property Session

        /// <summary>
        /// Set-only flag, set from outside this class. OnActivated stops the window flashing and
        /// clears the flag on the next activation.
        /// </summary>
        public bool Flashing
        {
            set { this.flashing = value; }
        }

        /// <summary>
		/// Transcribe the files that were sent (called from ChatWindowController
		/// after files send has succeeded).
        /// </summary>
        /// <param name="filenames">
		/// An array of filenames that were sent.
        /// </param>
        public void TranscribeYourSentFiles( String[] filenames )
            {
            // More than one file selects the plural resource and adds a line break, so the names
            // start on their own line. A single file's name follows the text on the same line.
            string sendMessage = 1 < filenames.Length
                ? LocalizationHelper.LoadString("youhavesentthefiles", ResourceHelper.GetResourceManager())+" "
                : LocalizationHelper.LoadString("youhavesentthefile", ResourceHelper.GetResourceManager())+" ";

            if ( 1 < filenames.Length )
                {
                sendMessage += "\r\n";
                }

            TranscribeNewline();
            TranscribeText(sendMessage, SyriFen.Controls.Library.AppColors.FlatArea.DisabledText.Color, false);

            // Every name but the last is written underlined with a trailing line break, and the
            // last is written without one; pastedFilenames collects the same text. For example,
            // ["a", "b"] transcribes "a\r\n" and "b" and records the prefix followed by "a\r\nb".
            string pastedFilenames = "";
            for ( int i = 0; i < filenames.Length - 1; i++ )
                {
                TranscribeText( filenames[i] + "\r\n", SyriFen.Controls.Library.AppColors.FlatArea.DisabledText.Color, true );
                pastedFilenames = pastedFilenames + filenames[i] + "\r\n";
                }
            TranscribeText( filenames[filenames.Length-1], SyriFen.Controls.Library.AppColors.FlatArea.DisabledText.Color, true );
            pastedFilenames += filenames[filenames.Length-1];
            // Recorded with an empty name, as are the other status lines written by this window.
            chatSession.RecordMessage("", sendMessage+pastedFilenames);
            } // method TranscribeYourSentFiles




        /// <summary>
        /// Reads the saved bounds from the StoreService. If the service is missing, nothing is
        /// stored, or the stored object is not a ChatWindowSettings, it falls back to (20, 20) and
        /// the current form size. It must run after InitializeComponent, because the default size
        /// is read from the form.
        /// </summary>
        private void LoadSettings() 
            {

            StoreService storeService = App.ServiceRegistry.Lookup(typeof( StoreService ).FullName) as StoreService;
            if (storeService != null)
                settings = storeService[typeof( ChatWindow ).FullName] as ChatWindowSettings;
            
            if ( null == settings ) 
                { // set defaults
                settings          = new ChatWindowSettings();
                settings.location = new Point( 20, 20 );
                settings.size     = this.Size;
                }

            }



        /// <summary>
        /// Resolves the services this window uses. A missing offline, app-settings, presence or
        /// contacts service throws ApplicationException and aborts construction.
        /// </summary>
        private void InitializeServices()
        {
            this.appearanceService = App.ServiceRegistry.Lookup(typeof(AppearanceService).FullName) as AppearanceService;

            this.offlineService = App.ServiceRegistry.Lookup( typeof( OfflineService ).FullName ) as OfflineService;
            if ( null == this.offlineService )
            {
                throw new ApplicationException("Cannnot find " + typeof( OfflineService ).FullName + " service.");
            }

            this.appSettingsService = App.ServiceRegistry.Lookup( typeof( AppSettingsService ).FullName ) as AppSettingsService;
            if ( null == this.appSettingsService )
            {
                throw new ApplicationException("Cannnot find " + typeof( AppSettingsService ).FullName + " service.");
            }

            // The presence service is held in a static field and fetched from
            // WiredRedClientService only by the first window constructed; later windows reuse it.
            if ( MyWiredRedService == null )
            {
                WiredRedClientService clientService = App.ServiceRegistry.Lookup( typeof( WiredRedClientService ).FullName ) as WiredRedClientService;
                if (clientService == null)
                    throw new ApplicationException("Lookup of presence service failed");

                MyWiredRedService = clientService.WiredRedService;
            }


            this.contactService = App.ServiceRegistry.Lookup(typeof(ContactsService).FullName) as ContactsService;

            if (contactService == null)
            {
                throw new ApplicationException("Could not find ContactsService.");
            }
        }

        /// <summary>
        /// This method is to be invoked after the other initialization, such
        /// as the wired red service, is ready to go.
        /// </summary>
        private void InitializeParticipantList()
        {
            // The rows are built with view updates disabled, and updates are enabled again just
            // before a single UpdateView.
            this.participantsListView.RowType = typeof(ParticipantRowItem);
            this.participantsListController = new ArrayListViewController();
            this.participantsListController.DisableViewUpdates();
            this.participantsListController.SelectionMode = SyriFen.Controls.ListViewControl.SelectionMode.SingleSelection;
            this.participantsListController.TopRow = 0;
            this.participantsListController.AddView(participantsListView);

            // initialize RowData
            ArrayList participantsRowData = new ArrayList( chatSession.Participants.Length );
            // Pairs each session participant with an IContact. GetIContact returns null only for a
            // null participant, so only such entries are skipped.
            foreach ( IWiredRedContact wiredRedContact in chatSession.Participants )
                {
                IContact iContact = GetIContact( wiredRedContact );
                if ( null != iContact )
                    {
                    ParticipantRowData data = new ParticipantRowData( iContact, wiredRedContact );
                    participantsRowData.Add( data );
                    }
                } // foreach
            participantsListController.RowData = participantsRowData;
            this.participantsListController.EnableViewUpdates();
            this.participantsListController.UpdateView();
        }

        #endregion

        #region Code - designer and helper functions

        #region Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChatWindow));
            this.sideBarControl1 = new SyriFen.Controls.SideBarControl();
            this.gradientPanel1 = new SyriFen.Controls.GradientPanel();
            this.controlBackground1 = new SyriFen.Controls.ControlBackground();
            this.sendButton = new SyriFen.Controls.ButtonControl();
            this.dialogBackgroundControl1 = new SyriFen.Controls.DialogBackgroundControl();
            this.transcriptPanel = new SyriFen.Controls.ScrollingRichTextPanelControl();
            this.textEntryTextBox = new SyriFen.Controls.ScrollingRichTextBoxControl();
            this.participantsGrabPanel = new SyriFen.YA3.YAGrabPanel();
            this.verticalSplitter1 = new SyriFen.Controls.VerticalSplitter();
            this.participantsListView = new SyriFen.Controls.ListViewControl.ListViewContainer();
            this.noParticipantsLabel = new SyriFen.Controls.FlatLabel();
            this.titlebarControl1 = new SyriFen.Controls.TitlebarControl();
            this.controlBackground2 = new SyriFen.Controls.ControlBackground();
            this.quitButton = new SyriFen.Controls.ButtonControl();
            this.gradientPanel1.SuspendLayout();
            this.controlBackground1.SuspendLayout();
            this.dialogBackgroundControl1.SuspendLayout();
            this.participantsGrabPanel.SuspendLayout();
            this.controlBackground2.SuspendLayout();
            this.SuspendLayout();
            // 
            // sideBarControl1
            // 
            this.sideBarControl1.BackColor = System.Drawing.Color.White;
            this.sideBarControl1.CloseButton_ToolTip = "";
            this.sideBarControl1.CollapseButton_ToolTip = "";
            this.sideBarControl1.Collapsed = false;
            this.sideBarControl1.Dimmed = false;
            resources.ApplyResources(this.sideBarControl1, "sideBarControl1");
            this.sideBarControl1.ExpandButton_ToolTip = "";
            this.sideBarControl1.HasCloseButton = true;
            this.sideBarControl1.HasCollapseExpandButton = false;
            this.sideBarControl1.HasMinimizeButton = true;
            this.sideBarControl1.MinimizeButton_ToolTip = "";
            this.sideBarControl1.Name = "sideBarControl1";
            this.sideBarControl1.Resizable = true;
            this.sideBarControl1.TabStop = false;
            this.sideBarControl1.UserMovable = true;
            this.sideBarControl1.MouseResizeFinished += new SyriFen.Library.MouseMoveEventHandler(this.OnSideBarControl1MouseResizeFinished);
            this.sideBarControl1.MinimizeButtonClick += new SyriFen.Controls.SideBarControl.SideBarButtonClickHandler(this.OnMinimizeButtonClick);
            this.sideBarControl1.CloseButtonClick += new SyriFen.Controls.SideBarControl.SideBarButtonClickHandler(this.OnCloseButtonClick);
            // 
            // gradientPanel1
            // 
            this.gradientPanel1.Controls.Add(this.controlBackground1);
            this.gradientPanel1.Controls.Add(this.dialogBackgroundControl1);
            this.gradientPanel1.Controls.Add(this.participantsGrabPanel);
            this.gradientPanel1.Controls.Add(this.titlebarControl1);
            this.gradientPanel1.Controls.Add(this.controlBackground2);
            resources.ApplyResources(this.gradientPanel1, "gradientPanel1");
            this.gradientPanel1.Name = "gradientPanel1";
            this.gradientPanel1.PanelBorderStyle.Bottom = true;
            this.gradientPanel1.PanelBorderStyle.Dark = false;
            this.gradientPanel1.PanelBorderStyle.Left = true;
            this.gradientPanel1.PanelBorderStyle.Right = true;
            this.gradientPanel1.PanelBorderStyle.Top = true;
            // 
            // controlBackground1
            // 
            resources.ApplyResources(this.controlBackground1, "controlBackground1");
            this.controlBackground1.BackColor = System.Drawing.SystemColors.Control;
            this.controlBackground1.Controls.Add(this.sendButton);
            this.controlBackground1.Name = "controlBackground1";
            // 
            // sendButton
            // 
            resources.ApplyResources(this.sendButton, "sendButton");
            this.sendButton.BackColor = System.Drawing.Color.Transparent;
            this.sendButton.DialogResult = System.Windows.Forms.DialogResult.None;
            this.sendButton.Image = null;
            this.sendButton.Look = SyriFen.Controls.ButtonLookStyle.Metallic;
            this.sendButton.Name = "sendButton";
            this.sendButton.Click += new System.EventHandler(this.OnSendClick);
            // 
            // dialogBackgroundControl1
            // 
            resources.ApplyResources(this.dialogBackgroundControl1, "dialogBackgroundControl1");
            this.dialogBackgroundControl1.Controls.Add(this.transcriptPanel);
            this.dialogBackgroundControl1.Controls.Add(this.textEntryTextBox);
            this.dialogBackgroundControl1.Dark = false;
            this.dialogBackgroundControl1.Name = "dialogBackgroundControl1";
            // 
            // transcriptPanel
            // 
            resources.ApplyResources(this.transcriptPanel, "transcriptPanel");
            this.transcriptPanel.Name = "transcriptPanel";
            this.transcriptPanel.Rtf = "{\\rtf1\\ansi\\ansicpg1252\\deff0\\deflang1033{\\fonttbl{\\f0\\fnil\\fcharset0 Tahoma;}}" +
    "\r\n\\viewkind4\\uc1\\pard\\f0\\fs17\\par\r\n}\r\n";
            this.transcriptPanel.TabStop = false;
            this.transcriptPanel.WordWrap = true;
            // 
            // textEntryTextBox
            // 
            resources.ApplyResources(this.textEntryTextBox, "textEntryTextBox");
            this.textEntryTextBox.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(205)), ((System.Byte)(219)), ((System.Byte)(239)));
            this.textEntryTextBox.DetectUrls = true;
            this.textEntryTextBox.Name = "textEntryTextBox";
            this.textEntryTextBox.ReadOnly = false;
            this.textEntryTextBox.Rtf = "{\\rtf1\\ansi\\ansicpg1252\\deff0\\deflang1033{\\fonttbl{\\f0\\fnil\\fcharset0 Tahoma;}}" +
    "\r\n\\viewkind4\\uc1\\pard\\f0\\fs17\\par\r\n}\r\n";
            this.textEntryTextBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.OnTextEntryKeyPress);
            this.textEntryTextBox.TextChanged += new System.EventHandler(this.OnTextEntryTextChanged);
            this.textEntryTextBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnTextEntryKeyDown);
            // 
            // participantsGrabPanel
            // 
            resources.ApplyResources(this.participantsGrabPanel, "participantsGrabPanel");
            this.participantsGrabPanel.Controls.Add(this.verticalSplitter1);
            this.participantsGrabPanel.Controls.Add(this.participantsListView);
            this.participantsGrabPanel.Controls.Add(this.noParticipantsLabel);
            this.participantsGrabPanel.DisplayNameX = 16;
            this.participantsGrabPanel.DragsForm = false;
            this.participantsGrabPanel.HasGrabHandleOnLeftSide = false;
            this.participantsGrabPanel.Name = "participantsGrabPanel";
            // 
            // verticalSplitter1
            // 
            resources.ApplyResources(this.verticalSplitter1, "verticalSplitter1");
            this.verticalSplitter1.BackColor = System.Drawing.Color.Transparent;
            this.verticalSplitter1.Cursor = System.Windows.Forms.Cursors.HSplit;
            this.verticalSplitter1.Name = "verticalSplitter1";
            this.verticalSplitter1.TabStop = false;
            // 
            // participantsListView
            // 
            this.participantsListView.AllowDrop = true;
            this.participantsListView.AllowMultiItemDragDrop = false;
            resources.ApplyResources(this.participantsListView, "participantsListView");
            this.participantsListView.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(248)), ((System.Byte)(161)), ((System.Byte)(114)));
            this.participantsListView.Controller = null;
            this.participantsListView.DefaultColorScheme = true;
            this.participantsListView.DisableScrolling = false;
            this.participantsListView.EverAllowTabStop = false;
            this.participantsListView.GridLineColor = System.Drawing.Color.FromArgb(((System.Byte)(246)), ((System.Byte)(245)), ((System.Byte)(242)));
            this.participantsListView.GridLines = true;
            this.participantsListView.IsDragSource = false;
            this.participantsListView.Name = "participantsListView";
            this.participantsListView.RowColor = System.Drawing.Color.FromArgb(((System.Byte)(239)), ((System.Byte)(235)), ((System.Byte)(222)));
            this.participantsListView.RowCount = 0;
            this.participantsListView.RowHeight = 19;
            this.participantsListView.RowType = null;
            this.participantsListView.ScrollingEnabled = true;
            this.participantsListView.TabStop = false;
            this.participantsListView.TopIndex = 0;
            this.participantsListView.DragDrop += new System.Windows.Forms.DragEventHandler(this.participantsListView_DragDrop);
            this.participantsListView.DragEnter += new System.Windows.Forms.DragEventHandler(this.participantsListView_DragEnter);
            // 
            // noParticipantsLabel
            // 
            resources.ApplyResources(this.noParticipantsLabel, "noParticipantsLabel");
            this.noParticipantsLabel.BackColor = System.Drawing.Color.Transparent;
            this.noParticipantsLabel.Name = "noParticipantsLabel";
            this.noParticipantsLabel.WordWrap = false;
            // 
            // titlebarControl1
            // 
            this.titlebarControl1.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.titlebarControl1, "titlebarControl1");
            this.titlebarControl1.LogoImage = ((System.Drawing.Image)(resources.GetObject("titlebarControl1.LogoImage")));
            this.titlebarControl1.Name = "titlebarControl1";
            this.titlebarControl1.TabStop = false;
            // 
            // controlBackground2
            // 
            resources.ApplyResources(this.controlBackground2, "controlBackground2");
            this.controlBackground2.BackColor = System.Drawing.SystemColors.Control;
            this.controlBackground2.Controls.Add(this.quitButton);
            this.controlBackground2.Name = "controlBackground2";
            // 
            // quitButton
            // 
            resources.ApplyResources(this.quitButton, "quitButton");
            this.quitButton.BackColor = System.Drawing.Color.Transparent;
            this.quitButton.DialogResult = System.Windows.Forms.DialogResult.None;
            this.quitButton.Image = null;
            this.quitButton.Look = SyriFen.Controls.ButtonLookStyle.Metallic;
            this.quitButton.Name = "quitButton";
            this.quitButton.Click += new System.EventHandler(this.OnQuitClick);
            // 
            // ChatWindow
            // 
            this.AllowDrop = true;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.gradientPanel1);
            this.Controls.Add(this.sideBarControl1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "ChatWindow";
            this.gradientPanel1.ResumeLayout(false);
            this.controlBackground1.ResumeLayout(false);
            this.dialogBackgroundControl1.ResumeLayout(false);
            this.participantsGrabPanel.ResumeLayout(false);
            this.controlBackground2.ResumeLayout(false);
            this.ResumeLayout(false);
        }
        #endregion

        /// <summary>
        /// Gives the borderless window a system menu and a minimize box,
        /// but no maximize box.
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                cp.Style |= 0xA0000;   // WS_SYSMENU | WS_MINIMIZEBOX
                cp.Style &= ~0x10000;  // no WS_MAXIMIZEBOX
                return cp;
            }
        }

        /// <summary>
        /// Re-applies the colours after an appearance change. It does nothing once the form is
        /// disposed.
        /// </summary>
        private void OnAppearanceChanged()
        {
            if (disposed) return;

            this.noParticipantsLabel.ForeColor = SyriFen.Controls.Services.AppearanceService.Instance.SurfaceStyle == SurfaceStyle.BlackGlass ? SyriFen.Controls.Library.AppColors.Surface.Text.Color : SyriFen.Controls.Library.AppColors.FlatArea.Text.Color;
            this.textEntryTextBox.BackColor = SyriFen.Controls.Library.AppColors.FlatArea.Basis.Color;
            // The transcript refreshes its own colour scheme; the entry box only has its BackColor
            // reset.
            this.transcriptPanel.UpdateColorScheme();
            this.Refresh();
        }

        private void offlineService_Change()
        {
            // Going offline or online re-evaluates whether the entry box and the send button are
            // enabled.
            UpdateChatControls();
        }

        /// <summary>
        /// Runs on the list view's thread, marshalled there by contactService_PIMChanged. Only
        /// DestroyContact matters: if any destroyed ID matches a participant row's contact, the
        /// list is repainted once. No rows are removed.
        /// </summary>
        protected virtual void HandlePimChange(object sender, PIMChangedEventArgs args)
        {
            if (args.Operation == SyriFen.Contacts.Operation.DestroyContact)
            {
                bool refresh = false;
                for (int i = 0; i < args.IDs.Length; i++)
                {
                    int id = args.IDs[i];
                    for (int j = 0; j < this.participantsListController.RowData.Count; j++)
                    {
                        ParticipantRowData data = this.participantsListController.RowData[j] as ParticipantRowData;
                        IContact contact = data.Contact;
                        if (contact != null)
                        {
                            if (contact.ID == id)
                            {
                                refresh = true;
                                // The break ends only the scan of rows for the current ID. The
                                // remaining IDs are still checked, but refresh stays true.
                                break;
                            }
                        }
                    }
                }

                if (refresh)
                {
                    this.participantsListController.UpdateView();
                }
            }
        }

        private void contactService_PIMChanged( object sender, PIMChangedEventArgs args )
            {
                if (disposed) return;

                // PIM events may arrive on another thread, so the handler is marshalled with
                // Control.Invoke, which blocks until HandlePimChange returns. The event is skipped
                // until the list view's handle exists, because Invoke needs one.
                if (this.participantsListView != null && this.participantsListView.Control != null && this.participantsListView.Control.IsHandleCreated)
                {
                    PIMChangedEventHandler h = new PIMChangedEventHandler(HandlePimChange);
                    this.participantsListView.Control.Invoke(h, new object[] { sender, args });
                }
            }

        private void appSettingsService_Change(object sender, AppSettingsChangedEventArgs args)
        {
            if (disposed) return;

            // Updates are re-enabled before the repaint so UpdateView is not suppressed. The
            // titles are then rebuilt from the current row labels.
            this.participantsListController.EnableViewUpdates();
            this.participantsListController.UpdateView();
            this.UpdateNumberOfParticipants();
        }

        protected override void OnActivated(EventArgs e)
        {
            // While a message box is open, activation is handed to the first tracked box so it
            // stays in front. Focusing the entry box and undimming the side bar happen only when
            // no box is open.
            if (0 == messageBoxWindows.Count)
                {
                base.OnActivated( e );
                this.textEntryTextBox.FocusOnTextEntry();
                sideBarControl1.Dimmed = false;
                }
            else
                {
                MessageBoxForm mb = messageBoxWindows[0] as MessageBoxForm;
                mb.Activate();
                }
            // Flashing is stopped on any activation, including one that was redirected to a
            // message box.
            if (flashing)
            {
                Win32Utility.FlashWInfo flashWInfo = new Win32Utility.FlashWInfo();
                // turn off flashing now that we're in Activate because our
                // window has activated
                flashWInfo.cbSize = 20;
                flashWInfo.hWnd = this.Handle.ToInt32();
                // A dwFlags of zero asks FlashWindowEx to stop flashing the window.
                flashWInfo.dwFlags = 0;
                flashWInfo.uCount = -1;
                flashWInfo.dwTimeout = 0;

                Win32Utility.FlashWindowEx(ref flashWInfo);
                flashing = false;
            }
        }

        protected override void OnClick(EventArgs e)
            {
            base.OnClick( e );
            // Clicks on the form, and on the side bar, title bar and gradient panel through
            // HandleChildClick, put the caret back in the entry box.
            textEntryTextBox.FocusOnTextEntry();
            }

        protected override void OnDeactivate(EventArgs e)
            {
            if (!disposed)
            {
            // The side bar is dimmed while the window is inactive, except once the form is
            // disposed.
            sideBarControl1.Dimmed = true;
            }
            base.OnDeactivate(e);
            }


        protected override void OnDragEnter(DragEventArgs e)
            {
            // Files are always accepted as Copy. Any other data is accepted only for a Corporate
            // contact that is not already in a row, when the session can add a participant, and
            // whose presence contact is online and chat-enabled. A failure to read a contact from
            // the drag data is swallowed and treated as no contact.
            e.Effect = DragDropEffects.None;
            if ( e.Data.GetDataPresent( DataFormats.FileDrop ) ) 
                {
                e.Effect = DragDropEffects.Copy;
                }
            else
                {
                IContact contact = null;
                try
                    {
                    contact = DragTools.ContactFromDragEventArgs(e);
                    }
                catch{}
                if (contact != null
                    && contact.ContactType == ContactType.Corporate 
                    && !IsContactInChatSession(contact)
                    && chatSession.CanAddParticipant())
                    {
                    IWiredRedContact wrContact = GetWiredRedContact(contact);
                    if (wrContact != null && wrContact.IsOnline && wrContact.ChatEnabled)
                        {
                        e.Effect = DragDropEffects.Copy;
                        }
                    }
                }
            base.OnDragEnter( e );
            }

        protected override void OnDragDrop(DragEventArgs e)
            {
            if ( e.Data.GetDataPresent( DataFormats.FileDrop ) ) 
                {
                // Dropped files are handed to the DoFileTransfer action with this session and a
                // null second argument.
                String[] files = (String[]) e.Data.GetData(DataFormats.FileDrop); 
                ActionListService actionListService = App.ServiceRegistry.Lookup(typeof(ActionListService).FullName) as ActionListService; 
                if ( actionListService != null )
                    actionListService.ExecuteAction( "DoFileTransfer", this, new object[]{ chatSession, (string)null, files });
                }
            else
                {
                IContact contact = DragTools.ContactFromDragEventArgs(e);
                if (contact != null
                    && contact.ContactType == ContactType.Corporate 
                    && !IsContactInChatSession(contact))
                    {
                    // With no participants left, the dropped contact gets a new session created by
                    // the presence service rather than being added to this one; the returned
                    // session is not kept here.
                    if (chatSession.Participants.Length == 0)
                        {
                        IWiredRedContact wrContact = GetWiredRedContact(contact);
                        if (wrContact != null && wrContact.IsOnline && wrContact.ChatEnabled)
                            {
                             MyWiredRedService.CreateChatSession(new IWiredRedContact[]{wrContact});
                            }
                        }
                    else if (chatSession.CanAddParticipant())
                        {
                        IWiredRedContact wrContact = GetWiredRedContact(contact);
                        if (wrContact != null && wrContact.IsOnline && wrContact.ChatEnabled)
                            {
                            // No row is added here; rows are added only in
                            // chatSession_ParticipantAdded.
                            chatSession.AddParticipant(wrContact);
                            }
                        }
                    }
                }
            base.OnDragDrop( e );
            }

        protected override void OnResize(EventArgs e)
            {
            base.OnResize( e );
            // look for transition from minimized to normal and show notification 
            // if we haven't yet
            if ( this.WindowState == FormWindowState.Normal 
                && this.oldWindowState == FormWindowState.Minimized )
                {
                // refresh the window since it was minimized
                this.Refresh();
                
				// Under Mono a new title of the minimized window (Mono writes its _NET_WM_STATE anew, without
				// _NET_WM_STATE_HIDDEN) makes WindowState read Normal while the window is still iconic: the
				// popup is hidden only once the window is on screen.
				if (!popupClosed && Win32Utility.IsWindowVisible(this.Handle))
                    {
                    popupClosed = true;
                    ActionListService actionListService = App.ServiceRegistry.Lookup(typeof(ActionListService).FullName) as ActionListService; 
                    if ( actionListService != null )
                        {
                        actionListService.ExecuteAction( "HideChatPopup", this, new object[] { this.chatSession });
                        }
                    } // if first time window shown
                }
            else
                {
                this.oldWindowState = this.WindowState;
                }
            } // method OnResize

        protected override void OnClosing(CancelEventArgs e)
            {
            // On a confirmed quit (okToClose set), the bounds are stored and the controller ends
            // the session. Otherwise the close is cancelled, a minimized window is restored, and
            // either the open dialog is brought forward or DoQuitConfirmation starts, which later
            // calls Close again with okToClose set.
            if (okToClose) 
                {
                StoreService storeService = App.ServiceRegistry.Lookup(typeof( StoreService ).FullName) as StoreService;
                if (storeService != null) 
                    {
                    // The current Location and Size are stored, so the next chat window to run
                    // LoadSettings opens with these bounds.
                    settings.location = this.Location;
                    settings.size     = this.Size;
                    storeService[typeof( ChatWindow ).FullName] = settings;
                    }
                myController.EndSession( this ); 
                }
            else 
                {
                if (this.WindowState == FormWindowState.Minimized) 
                    this.WindowState = FormWindowState.Normal;

                if (HasModalDialog) 
                    BringToFront();
                else
                    DoQuitConfirmation();
                
                e.Cancel = true;
                }
            base.OnClosing( e );

            } // method OnClosing

        protected override void OnHelpRequested( HelpEventArgs hevent )
            {
            if (disposed) return;

            ActionListService actionListService = App.ServiceRegistry.Lookup(typeof(ActionListService).FullName) as ActionListService; 
            if ( actionListService != null )
                {
                // F1 opens the chat window help page through the ShowHelp action, unless the form
                // is disposed.
                actionListService.ExecuteAction("ShowHelp", this, new object[] { "ChatWindow.html" } );
                }
            base.OnHelpRequested( hevent );
            }


        // transcription interface
        private void TranscribeText( string text, Color color, bool underlined )
            {
            // Underlined text is what the transcript reports to
            // transcriptPanel_UnderlinedTextClicked when clicked, so only file names are written
            // this way.
            if (underlined)
                {
                transcriptPanel.AppendUnderlinedText( text, color );
                }
            else
                transcriptPanel.AppendText( text, color );
            }

        private void TranscribeNewline() 
            {
            // A line break is added only when the transcript already has text, so the first entry
            // does not start with a blank line.
            if ( transcriptPanel.Text.Length > 0 )
                {
                transcriptPanel.AppendText( "\r\n" );
                }
            }

        /// <summary>
        /// Prints a message to the transcript window.
        /// </summary>
        /// <param name="wrc">
		/// The IWiredRedContact that sent the message.  If this is our local user then
		/// we use the name from the local IContact for display.
        /// </param>
        /// <param name="message">
		/// The message text.
        /// </param>
        private void TranscribeMessage( IWiredRedContact wrc, string message )
            {
            TranscribeNewline();
            IContact contact = GetIContact( wrc );
            String iFullName;
            // Identity is checked by reference against the cached local contact, which is exactly
            // what OnSendClick passes. The local user's whole line uses the normal text colour;
            // other senders get a red name prefix and a steel-blue message.
            if ( System.Object.ReferenceEquals(wrc,WiredRedContactForMyself) )
                {
                iFullName = contact.FirstName + " " + contact.LastName;
                TranscribeText("<" + iFullName + "> " + message, SyriFen.Controls.Library.AppColors.FlatArea.Text.Color, false);
                }
            else
                {
                if ( contact != null )
                    {
                    iFullName = contact.FirstName + " " + contact.LastName;
                    TranscribeText("<" + iFullName + "> ", Color.Red, false);
                    }
                else
                    {
                    // GetIContact returns non-null for any non-null sender, so the DisplayName
                    // branch runs only when the sender itself is null.
                    iFullName = wrc.DisplayName;
                    TranscribeText("<" + iFullName + "> ", Color.Red, false);
                    }
                TranscribeText(message, Color.SteelBlue, false);
                }
            // The recorded name is the same full name shown in the prefix, without the angle
            // brackets.
            chatSession.RecordMessage(iFullName, message );
            } // method TranscribeMessage

        private void TranscribeParticipantAdded( IContact contact )
            {
            TranscribeNewline();
            // Builds "First Last " plus the localized joined text, writes it in the disabled-text
            // colour, and records it with an empty name.
            string rowtext = contact.FirstName + " " + contact.LastName + " " + LocalizationHelper.LoadString("hasbeenaddedtotheconversation", ResourceHelper.GetResourceManager());
            TranscribeText( rowtext, SyriFen.Controls.Library.AppColors.FlatArea.DisabledText.Color, false );
            chatSession.RecordMessage("", rowtext );
            } // method TranscribeParticipantAdded

        private void TranscribeParticipantRemoved( IContact contact )
            {
            TranscribeNewline();
            // Same as the joined line, but with the localized left text.
            string rowtext = contact.FirstName + " " + contact.LastName + " " + LocalizationHelper.LoadString("haslefttheconversation", ResourceHelper.GetResourceManager());
            TranscribeText( rowtext, SyriFen.Controls.Library.AppColors.FlatArea.DisabledText.Color, false );
            chatSession.RecordMessage("", rowtext );
            } // method TranscribeParticipantRemoved


        /// <summary>
        /// get count of participants.
        /// </summary>
        private void UpdateNumberOfParticipants()
        {

            // Joins the row labels with "; ", adds " - " and the localized chat word, and sets
            // this as the title bar text. The form caption additionally appends the
            // dashyourassistant string. For example, rows A and B with two session participants
            // give "A; B - " followed by the chat word.
            System.Text.StringBuilder builder = new System.Text.StringBuilder(96);

            int count = 0;
            foreach ( ParticipantRowData data in participantsListController.RowData )
                {
                builder.Append(data.Label);
                ++count;
                // The separator is decided by the session's participant count, not by the number
                // of rows.
                if ( count < chatSession.Participants.Length )
                    builder.Append("; ");
                }

            if ( count > 0 )
                builder.Append(" - ");

            builder.Append(LocalizationHelper.LoadString("chat", ResourceHelper.GetResourceManager()));
            titlebarControl1.Text = builder.ToString();

            builder.Append(LocalizationHelper.LoadString("dashyourassistant", ResourceHelper.GetResourceManager()));
            this.Text = builder.ToString();

            // Exactly one participant uses the singular resource; zero and all larger counts use
            // the plural.
            if ( chatSession.Participants.Length == 1 )
                this.noParticipantsLabel.Text = "1 " + LocalizationHelper.LoadString("participant", ResourceHelper.GetResourceManager());
            else
                this.noParticipantsLabel.Text = chatSession.Participants.Length + " " + LocalizationHelper.LoadString("participants", ResourceHelper.GetResourceManager());
            this.noParticipantsLabel.Refresh();
        }


        /// <summary>
        /// Matches by reference first, then by DisplayName, so a different object with an equal
        /// DisplayName still finds its row. Returns null when neither pass matches.
        /// </summary>
        private ParticipantRowData FindParticipant( IPresenceContact wrc )
        {
            foreach( ParticipantRowData row in this.participantsListController.RowData )
            {
                if (System.Object.ReferenceEquals( row.WiredRedContact, wrc ) )
                    return row;
            }

            foreach( ParticipantRowData row in this.participantsListController.RowData )
            {
                if ( row.WiredRedContact.DisplayName == wrc.DisplayName )
                    return row;
            }

            return null;
        }

        /// <summary>
        /// Look for the IContact corresponding to the specified IWiredRedContact.
        /// </summary>
        /// <param name="wrc">
        /// The IWiredRedContact to look for an IContact for.
        /// </param>
        /// <returns>
        /// The corresponding IContact or null.
        /// </returns>
        private IContact GetIContact( IWiredRedContact wrc )
            {
            if (wrc == null) return null;
            
            // When the controller knows no IContact, a Contact of type Unspecified is built with a
            // fresh ID from IDMaker and names parsed from DisplayName. A null or empty DisplayName
            // yields empty names. Each call builds a new object, so fabricated contacts are never
            // reference-equal across calls.
            IContact iContact = myController.FindIContact( wrc );
            if ( iContact == null ) 
                {
                // fabricate one on the fly
                string firstname = "";
                string lastname = "";
                string middlename = "";

                if (wrc.DisplayName != null && wrc.DisplayName.Length != 0)
                    {
                    ArrayList nameslist = StringTools.ParseNameToFirstMiddleLast( wrc.DisplayName );
                    firstname = nameslist[0] as string;
                    middlename = nameslist[1] as string;
                    lastname = nameslist[2] as string;
                    }
                iContact = new SyriFen.Contacts.Contact( IDMaker.GetNextId(),
                    firstname,
                    lastname
                    );
                iContact.ContactType = ContactType.Unspecified;
                iContact.MiddleName = middlename;
                }
            return iContact;
            }

        /// <summary>
        /// Determine whether a particular IContact is in the current chat session
        /// </summary>
        /// <param name="contact">
        /// An IContact.
        /// </param>
        /// <returns>
        /// true if contact is in session, false if not
        /// </returns>
        private bool IsContactInChatSession( IContact contact )
            {
            // Compares with == on the interface, that is by reference, so a dragged contact counts
            // as present only if it is the same IContact object held by a row.
            foreach ( ParticipantRowData data in participantsListController.RowData )
                {
                if ( data.Contact == contact )
                    return true;
                }
            return false;
            }

        /// <summary>
		/// Update chat controls to be disabled if offline or no participants.
        /// </summary>
        private void UpdateChatControls()
            {
            if (disposed) return;

            // Offline or an empty session disables both the entry box and send. Otherwise the
            // entry box is enabled and send follows whether there is text, the same rule
            // OnTextEntryTextChanged applies.
            if ( offlineService.GetOffline() || this.chatSession.Participants.Length == 0 )
                {
                this.textEntryTextBox.Enabled = false;
                this.sendButton.Enabled = false;
                }
            else
                {
                this.textEntryTextBox.Enabled = true;
                if (this.textEntryTextBox.Text.Length > 0)
                    this.sendButton.Enabled = true;
                else
                    this.sendButton.Enabled = false;
                }
            }

        /// <summary>
        /// Maps an address-book contact to its presence contact: it takes the default messenger for
        /// PresenceProvider.MSN and looks it up by login name, returning null if either step finds
        /// nothing. As a side effect, it overwrites the found contact's DisplayName with the name
        /// from ContactDisplaySettingsService.
        /// </summary>
        private static IWiredRedContact GetWiredRedContact( IContact contact )
        {
            IPresenceContact imc = null;
            if ( contact != null ) 
                imc = contact.GetDefaultMessenger( PresenceProvider.MSN );

            if ( null != imc ) 
                {
                IWiredRedContact wrContact = MyWiredRedService.GetContactByLoginName( imc.LoginName ) as IWiredRedContact;

                if ( null != wrContact )
                    {
                    ContactDisplaySettingsService ds = App.ServiceRegistry.Lookup( typeof( ContactDisplaySettingsService ).FullName ) as ContactDisplaySettingsService;
                    wrContact.DisplayName = ds.DisplayName( contact );
                    }
                return wrContact;
                }
            return null;
        }

        #endregion

        #region Code - callbacks from chat session

        private void chatSession_Text( IChatSession sender, ChatTextEventArgs args )
            {
            if (disposed) return;

            // An unknown sender is first handled as a newly added participant, which adds a row
            // and a joined line. A known sender arriving after everyone had left gets a joined
            // line again, and allLeft is cleared.
            ParticipantRowData data = FindParticipant( args.Sender );
            if ( null == data ) 
                {
                chatSession_ParticipantAdded( sender, args.Sender );
                }
            else
                {
                if ( allLeft )
                    {
                    TranscribeParticipantAdded( data.Contact );
                    allLeft = false;
                    }
                }

            if (TextReceived != null)
                TextReceived(this, EventArgs.Empty);

            TranscribeMessage( args.Sender, args.Text );

            // look for whether this window is the active one, and if not, call
            // the action to make the bird flash

            Form act = Form.ActiveForm;
            // Unless this form is the active form, the FlashChatWindow action is asked to flash
            // it. OnActivated stops the flashing later.
            if ( act == null || act != this )
                {
                ActionListService actionListService = App.ServiceRegistry.Lookup( typeof( ActionListService ).FullName ) as ActionListService; 
                if ( actionListService != null )
                    actionListService.ExecuteAction( "FlashChatWindow", this, new object[]{ this.Session } );
                }
            }

        private void chatSession_FilesSent( IChatSession sender, string[] files )
            {
            if (disposed) return;

            // In a file-transfer-only session, the window ends its session and calls Close as soon
            // as the files are sent; otherwise the sent names are transcribed.
            if (Session.FileTransferOnly)
            {
                myController.EndSession(this);
                Close();
            }
            else
                TranscribeYourSentFiles( files );
            }

        private void chatSession_ParticipantAdded( IChatSession sender, IWiredRedContact wrc )
        {
            if (disposed) return;

            // Repeated notifications for a participant already in a row are ignored.
            if (FindParticipant(wrc)!=null)
                return;

            this.participantsListController.DisableViewUpdates();
            IContact contact = GetIContact( wrc );
            ParticipantRowData data = new ParticipantRowData( contact, wrc );
            this.participantsListController.RowData.Add( data );
            // Any addition ends the all-left state, so the next removal writes a left line again.
            allLeft = false;
            this.participantsListController.EnableViewUpdates();
            this.participantsListController.UpdateView();
            UpdateNumberOfParticipants();

            TranscribeParticipantAdded( contact );
        }

        private void chatSession_ParticipantRemoved( IChatSession sender, IWiredRedContact wrc )
        {
            if (disposed) return;

            this.participantsListController.DisableViewUpdates();

            // remove from the participant list
            ParticipantRowData foundData = null;
            // The row is found by reference only, without FindParticipant's DisplayName fallback.
            // A removal for an unknown object therefore removes nothing but still updates the
            // controls and titles.
            foreach( ParticipantRowData data in participantsListController.RowData )
                {
                if( System.Object.ReferenceEquals(data.WiredRedContact, wrc) )
                    {
                    foundData = data;
                    break;
                    }
                }
            if (foundData != null  )
                {
                this.participantsListController.RowData.Remove( foundData );
                }
            
            // if we were the last one, we're done
            bool stop = false;
            
            if ( 0 == chatSession.Participants.Length )
            {
                stop = true;
            }

            this.participantsListController.EnableViewUpdates();
            this.participantsListController.UpdateView();
            UpdateChatControls();
            UpdateNumberOfParticipants();

            // allLeft suppresses left lines once the session is empty. For example, when the last
            // participant leaves, its line is written because allLeft was false, and then allLeft
            // becomes true; further removals write nothing until an addition or incoming text
            // clears it.
            if ( !allLeft )
                {
                TranscribeParticipantRemoved( GetIContact( wrc ) );
                }
            allLeft = stop;
        }

        /// <summary>
        /// Files have been received -- ask the user if it's ok to accept them.
        /// </summary>
        /// <param name="sender">
        /// the calling chat session
        /// </param>
        /// <param name="args">
		/// The sender of the files, the messageId for the file operation
		/// and the list of filenames.
        /// </param>
        private void chatSession_Files( IChatSession sender, ChatFileEventArgs args )
            {
            if (disposed) return;

            string templatedata;

            IContact contact = GetIContact( args.Sender );
            // The sender name falls back to "<unknown>", using the localized lowercase word, when
            // no contact is found.
            string displayName = "<" + LocalizationHelper.LoadString("unknownlowercase", ResourceHelper.GetResourceManager()) + ">";
            if (contact != null)
                {
                displayName = contact.FirstName + " " + contact.LastName;
                }
            ResourceManager resourceMgr = ResourceHelper.GetResourceManager();
            // The template data has the form key%%name%%files. More than one file uses the plural
            // key with names separated by "\n"; for example, files a and b give
            // "receivechatfilesmessage%%First Last%%a\nb".
            if ( 1 < args.Filenames.Count )
                {
                string filenames = "";
                for ( int i = 0; i < args.Filenames.Count-1; i++ )
                    {
                    filenames = filenames + (args.Filenames[i] as string) + "\n";
                    }
                filenames += args.Filenames[args.Filenames.Count-1] as string;
                templatedata = "receivechatfilesmessage%%" + displayName + "%%" + filenames;
                }
            else 
                {
                templatedata = "receivechatfilemessage%%" + displayName + "%%" + (args.Filenames[0] as string);
                }

            if ( Session.FileTransferOnly )
                {
                // The separate window for file-transfer-only sessions is created here.
                // chatSession_FileReceived and chatSession_FileReceivingFinished write to it and
                // close or show it afterwards.
                receivedFilesWindow = new ReceivedFilesWindow();
                }

            // The message id is passed through as the callback argument, and the box is tracked so
            // activation and closing defer to it until OnReceiveFileMessageBoxClosed removes it.
            MessageBoxForm mb = MessageHelper.AskUser( "receivechatfiles", null, templatedata, null, null,
                new MessageBoxForm.MessageBoxFormCallback( OnReceiveFileMessageBoxClosed ), args.MessageId, resourceMgr );

            messageBoxWindows.Add( mb );
            }

        private void chatSession_FileReceived( IChatSession sender, ChatFileReceivedEventArgs args )
            {
            if (disposed) return;

            IContact contact = GetIContact( args.Sender );

            ResourceManager rm = ResourceHelper.GetResourceManager();
            string displayName;
            if ( contact != null )
                {
                displayName = contact.FirstName + " " + contact.LastName;
                }
            else 
                {
                displayName = "<" + LocalizationHelper.LoadString("unknownlowercase", rm) + ">";
                }
            string rowtext;
            if ( args.Succeeded )
                {
                // LoadString receives the resource key with a '$' marker and the display name
                // appended after '%%' separators. The result is split on '$' into the text before
                // and after the file name.
                rowtext = LocalizationHelper.LoadString("receivedfilefromcontact%%$%%" + displayName, rm);
                }
            else
                {
                rowtext = LocalizationHelper.LoadString("failedtoreceivefilefromcontact%%$%%" + displayName, rm);
                }
            string[] parts = rowtext.Split(new char[]{'$'});
            // When the text yields fewer than two parts, both are emptied, so only the file name
            // is written.
            if ( parts.Length < 2 )
                {
                parts = new string[] { "", "" };
                }
            
            // Normal sessions write to the transcript; file-transfer-only sessions write to the
            // separate window. The file name is underlined only when the transfer succeeded, so
            // only received files can be clicked to open.
            if ( !Session.FileTransferOnly )
                {
                TranscribeNewline();
                TranscribeText( parts[0], SyriFen.Controls.Library.AppColors.FlatArea.DisabledText.Color, false );
                TranscribeText( args.ReceivedFilename, SyriFen.Controls.Library.AppColors.FlatArea.DisabledText.Color, args.Succeeded );
                TranscribeText( parts[1], SyriFen.Controls.Library.AppColors.FlatArea.DisabledText.Color, false );
                }
            else
                {
                receivedFilesWindow.TranscribeNewline();
                receivedFilesWindow.TranscribeText( parts[0], SyriFen.Controls.Library.AppColors.FlatArea.DisabledText.Color, false );
                receivedFilesWindow.TranscribeText( args.ReceivedFilename, SyriFen.Controls.Library.AppColors.FlatArea.DisabledText.Color, args.Succeeded );
                receivedFilesWindow.TranscribeText( parts[1], SyriFen.Controls.Library.AppColors.FlatArea.DisabledText.Color, false );
                }

            // The record joins the same three pieces with spaces, whichever target was written.
            chatSession.RecordMessage("",parts[0] + " " + args.ReceivedFilename + " " + parts[1] );
            }

        private void chatSession_FileReceivingFinished( object sender, EventArgs e )
            {
            if (disposed) return;

            // In a file-transfer-only session, an empty received-files window is closed; otherwise
            // it is shown at this window's position. This window then calls Close in either case.
            if ( Session.FileTransferOnly )
                {
                if ( 0 == receivedFilesWindow.TranscriptText.Length )
                    {
                    receivedFilesWindow.Close();
                    }
                else
                    {
                    receivedFilesWindow.Top = this.Top;
                    receivedFilesWindow.Left = this.Left;
                    receivedFilesWindow.Show();
                    }
                this.Close();
                }
            }

        #endregion

        private void DoQuitConfirmation()
            {
            // Close right away when offline, when nobody is left, or when the
            // user asked not to be asked again; otherwise ask for confirmation.

			if ( this.offlineService.GetOffline() || Session.Participants.Length == 0 
                || false == appSettingsService.ShowChatQuitConfirmation )
				{
				okToClose = true;
				Close();
				}
			else
				{
                // The box is tracked in messageBoxWindows so activation and closing defer to it.
                // Its dontaskmeagain option is read back in OnQuitConfirmationCallback.
                this.quitMessageBox = MessageHelper.AskUser("quitconfirmation", null, "chatquitconfirmation", null, "dontaskmeagain", new MessageBoxForm.MessageBoxFormCallback(OnQuitConfirmationCallback), null, ResourceHelper.GetResourceManager());
                this.messageBoxWindows.Add(this.quitMessageBox);
				this.participantsListController.UpdateView();
				}

            } // method DoQuitConfirmation()

        private void OnQuitConfirmationCallback( DialogResult result, MessageBoxForm mb, object args )
        {
            lock( this )
            {
                // The quit box is closed first. On OK, ShowChatQuitConfirmation is set to the
                // inverse of the don't-ask choice, and okToClose is set before Close so OnClosing
                // stores the bounds and ends the session. Any other result undims the side bar and
                // returns focus to the entry box.
                mb.Close();

			    if ( result == DialogResult.OK )
			        {
                    if ( this.appSettingsService == null )
                    {
                        this.appSettingsService = App.ServiceRegistry.Lookup( typeof( AppSettingsService ).FullName ) as AppSettingsService;
                    }

			        this.appSettingsService.ShowChatQuitConfirmation = ! mb.DontAsk;
			        this.okToClose = true;
				    this.Close();
				    }
			    else
			        {
                    this.sideBarControl1.Dimmed = false;
				    this.okToClose = false;
				    this.textEntryTextBox.FocusOnTextEntry();
			        }

                // The box is removed from the tracked list whatever the result, so HasModalDialog
                // turns false again.
                if ( this.quitMessageBox != null )
                    this.messageBoxWindows.Remove( this.quitMessageBox );
                this.quitMessageBox = null;
            }
        } // method OnQuitConfirmationCallback

        private void HandleChildClick( object sender, EventArgs e )
        {
            this.OnClick( e );
        }


        #region Code - callbacks from gui

        [Accelerate("ChatSend")]
        public void OnSendClick( object sender, EventArgs e)
            {
            // With participants, at most MAX_MESSAGE_LEN characters are sent and the same text is
            // transcribed as the local user; for example, 70000 characters send only the first
            // 65535. With no participants nothing is sent, but the entry box is cleared either
            // way.
            if ( this.chatSession.Participants.Length > 0)
                {
                string tmp= this.textEntryTextBox.Text.Substring(0, Math.Min(MAX_MESSAGE_LEN,this.textEntryTextBox.Text.Length));
                chatSession.SendText( tmp );
                TranscribeMessage( ChatWindow.WiredRedContactForMyself, tmp );
                }
            this.textEntryTextBox.ClearText();
            }

        private void OnCloseButtonClick()
            {
            // The side-bar close button and the ChatQuit accelerator both lead to the same
            // confirmation as the Quit button.
            DoQuitConfirmation();
            }

        [Accelerate("ChatQuit")]
        public void OnQuitClick(object sender, EventArgs e)
            {
            DoQuitConfirmation();
            }

        private void OnMinimizeButtonClick()
            {
            this.WindowState = FormWindowState.Minimized;
            }

        private void OnSideBarControl1MouseResizeFinished(object sender, MouseEventArgs args, int dx, int dy)
        {
            // Repaints the whole form once a side-bar resize drag ends.
            this.Refresh();
        }

        /// <summary>
        /// In here we take care of the processing the return key so
        /// that we know where the shift key was held down on FirstChanceKeyDown.
        /// We treat that case separately from OnTextEntryKeyPress because in
        /// the former case we want to send the text, in the latter we want
        /// to include the linefeed.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">The event arguments.</param>
        private void OnTextEntryKeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
        {
            // Reset on every key down and read by OnTextEntryKeyPress, which swallows the
            // character of any key handled here.
            this.keyDownHandled = false;

            // At or over the limit, every key except Back, Delete and Enter is swallowed with a
            // beep, so the text can still be shortened or sent.
            if (this.length >= MAX_MESSAGE_LEN &&
                    (e.KeyCode != Keys.Back 
                        && e.KeyCode != Keys.Delete 
                        && e.KeyCode != Keys.Enter))
                {
                e.Handled = true;
                this.keyDownHandled = true;
                Win32Utility.MessageBeep( 0 );
                return;
                }
            // Shift+Enter does not match this test, so the box inserts a line break as usual.
            if (e.KeyCode == Keys.Return && !e.Shift)
                {
                // fire off send click - we can't let linefeed show up in text box
                // because a sendbutton touch returns focus to text box and appends linefeed
                e.Handled = true;
                this.keyDownHandled = true;
                if (this.sendButton.Enabled)
                    {
                    OnSendClick(sender,EventArgs.Empty);
                    }
                }
            else if (e.KeyCode == Keys.V && e.Control)
                {
                // For Ctrl+V with no text on the clipboard (conversion allowed), the paste is
                // swallowed. When RTF is present, the clipboard is replaced with its plain-text
                // form and the key is left unhandled, so the box pastes the text without
                // formatting.
                IDataObject clip = Clipboard.GetDataObject();
                if  (! clip.GetDataPresent(DataFormats.Text, true))
                    {
                    e.Handled = true;
                    this.keyDownHandled = true;

                    return;
                    }
                if ( clip.GetDataPresent(DataFormats.Rtf))
                    {
                    object data = clip.GetData(DataFormats.Text, true);
                    Clipboard.SetDataObject(data, false);
                    return;
                    }
                
                }
        }

        private void OnTextEntryKeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
        {
            // Swallows the character produced by a key that OnTextEntryKeyDown already handled,
            // such as a plain Enter.
            if ( this.keyDownHandled )
            {
                e.Handled = true;
            }
        }

        private void OnTextEntryTextChanged(object sender, System.EventArgs e)
        {
            // Keeps the cached length and the send button in step with the text. Pasting 70000
            // characters beeps, cuts the text to 65535 and scrolls to the end.
            this.length = this.textEntryTextBox.Text.Length;
            if ( this.textEntryTextBox.Text.Length > 0 )
                {
                this.sendButton.Enabled = true;
                }
            else
                { 
                this.sendButton.Enabled = false;
                }

            // beep and truncate if we have pasted too long an entry
            if ( this.textEntryTextBox.Text.Length > MAX_MESSAGE_LEN )
                {
                Win32Utility.MessageBeep( 0 );
                this.textEntryTextBox.Text = this.textEntryTextBox.Text.Substring( 0, MAX_MESSAGE_LEN );
                this.textEntryTextBox.ScrollToEnd();
                }
        }

        private void participantsListView_DragEnter(object sender, System.Windows.Forms.DragEventArgs e)
            {
            // Drag events on the participant list are forwarded to the form's own handlers, so
            // dropping onto the list behaves like dropping onto the form.
            OnDragEnter( e );
            }

        private void participantsListView_DragDrop(object sender, System.Windows.Forms.DragEventArgs e)
            {
            OnDragDrop( e );
            }

        private void transcriptPanel_LinkClicked( object sender, LinkClickedEventArgs e)
            {
            // Clicked links in the transcript or the entry box go to the ShowLinkInBrowser action
            // with the link text.
            ActionListService actionListService = App.ServiceRegistry.Lookup(typeof(ActionListService).FullName) as ActionListService; 
            if ( actionListService != null )
                {
                actionListService.ExecuteAction( "ShowLinkInBrowser", this, new object[]{ e.LinkText } );
                }
            }

        private void transcriptPanel_UnderlinedTextClicked( string text )
            {
            // Underlined text, which is only received or sent file names, goes to the
            // LaunchShellProcess action.
            ActionListService actionListService = App.ServiceRegistry.Lookup(typeof(ActionListService).FullName) as ActionListService; 
            if ( actionListService != null )
                {
                actionListService.ExecuteAction( "LaunchShellProcess", this, new object[]{ text } );
                }
            }

        private void verticalSplitter1_MouseUp(object sender, System.Windows.Forms.MouseEventArgs e)
        {
            // set maximum sizes for minimum chat text height
            if ( (dialogBackgroundControl1.Top + this.minChatTextHeight + ( this.Height -  dialogBackgroundControl1.Bottom ) ) > this.minHeight )
            {
                this.MinimumSize = new Size( this.MinimumSize.Width, dialogBackgroundControl1.Top + minChatTextHeight + ( this.Height - dialogBackgroundControl1.Bottom ) );
            }
            else if ( this.MinimumSize.Height > minHeight )
            {
                this.MinimumSize = new Size( this.MinimumSize.Width, minHeight );
            }
        }
        #endregion

        private void OnReceiveFileMessageBoxClosed( DialogResult result, MessageBoxForm mb, object args )
            {
            lock(this)
                {
                // args is the message id given to AskUser. OK with a writable received-files
                // directory accepts the files and restores a minimized window. An unwritable
                // directory shows a tracked error box and declines the files, and any other result
                // also declines.
                mb.Close();
                messageBoxWindows.Remove(mb);
                bool didMinimize = false;
                if ( result == DialogResult.OK )
                    {
                    if (IOTools.LocalDirectoryExistsAndIsWritable(ChatSession.ReceivedFilesDir))
                        {
                        chatSession.ReceiveFiles( args as string, true );
                        if ( FormWindowState.Minimized == this.WindowState )
                            {
                            this.WindowState = FormWindowState.Normal;
                            didMinimize = true;
                            }
                        }
                    else
                        {
                        MessageBoxForm mb2 = MessageHelper.ShowMessage( "errorlowercase", "erroruppercase", "badreceivedfilesdirectory", null, ResourceHelper.GetResourceManager() );
                        messageBoxWindows.Add( mb2 );
                        chatSession.ReceiveFiles( args as string, false );
                        }
                    }
                else 
                    {
                    chatSession.ReceiveFiles( args as string, false );
                    }
                // didMinimize is set when the window was just restored, and the restore goes
                // through OnResize, which has its own HideChatPopup call. Otherwise the popup is
                // hidden here.
                if (!didMinimize)
                    {
                    ActionListService actionListService = App.ServiceRegistry.Lookup( typeof( ActionListService ).FullName ) as ActionListService; 
                    if ( actionListService != null )
                        actionListService.ExecuteAction( "HideChatPopup", this, new object[] { this.chatSession });
                    }
                }
            } // method OnReceiveFileMessageBoxClosed

        protected override bool ProcessCmdKey( ref Message msg, Keys keyData)
            {
            // The base class handles the key first; only keys it does not handle are offered to
            // Accelerator.ProcessCommandKey with this form.
            return base.ProcessCmdKey(ref msg, keyData) || Accelerator.ProcessCommandKey( this, ref msg, keyData );
            }

        [Accelerate]
        public void ChatFocus()
            {
            // Marked Accelerate, so an accelerator key can move the caret into the entry box.
            this.textEntryTextBox.FocusOnTextEntry();
            }

        public bool RouteCommandKey( ref Message msg, Keys keyData )
            {
            // Lets other code push a key through the same base-then-accelerator path as keys typed
            // into this form.
            return ProcessCmdKey( ref msg, keyData );
            }

        public bool HandlePlaySound( string appkey, string sndkey, string wavfile )
        {
            // Reports true for every sound request without doing anything else.
            return true;
        }

    } // class ChatWindow
} // namespace SyriFen.YA3.ChatWindow

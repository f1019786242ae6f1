/*
 * Shows a borderless startup window with the application version and, while the boot manager
 * raises progress events, the name of each service or module being initialized. Calls from other
 * threads are passed to the form's thread. The form moves itself off-screen instead of hiding, and
 * refuses to close until CloseSplash runs, which unsubscribes from progress and disposes it. A
 * second class handles calls and listens on a copy-data channel for messages that dial a number,
 * replay the latest call status, or start or customize a collaboration. Call state changes are
 * recorded and sent as WM_COPYDATA to every top-level window with a fixed title.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Drawing;
using System.Data;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Text;
using System.Threading;
using System.Windows.Forms;

using SyriFen.Framework;
using SyriFen.Library;
using SyriFen.Application;
using App = SyriFen.Framework.App;
using SyriFen.BootStrapper;
using SyriFen.Branding;
using SyriFen.Collaboration;
using SyriFen.Controls;

using SyriFen.Search;
using SyriFen.Telephony;
using SyriFen.Telephony.Management;
using SyriFen.Licensing;
using SyriFen.YA3.IPC;

namespace SyriFen.YA3
{
	/// <summary>
	/// Summary description for Splash.
	/// </summary>
	public class Splash : System.Windows.Forms.Form
	{
	    /// <summary>
	    /// Appended to the product name to form the window title in updateStrings.
	    /// </summary>
	    public const string SplashName = " Splash";

		private SyriFen.Controls.EllipsisLabel	initializationStatusLabel;
		private SyriFen.Controls.FlatLabel versionLabel;
		private readonly System.ComponentModel.Container components;

        private SyriFen.Controls.FlatLabel			label1;
        private bool userClosed = false;
		private SyriFen.Controls.BrandingControl brandingControl1;
        private System.Windows.Forms.PictureBox pictureBox1;
        private System.Resources.ResourceManager resourceManager;
	    /// <summary>
	    /// Most recently constructed splash; UpdateStatus writes through this field rather than
	    /// through its own instance.
	    /// </summary>
	    private static Splash _this = null;

        private bool hidden = false;

        /// <summary>
        /// Location saved by HideSplash and put back by RestoreSplash; it stays at the origin until
        /// the first hide.
        /// </summary>
        private Point centerPoint = new Point(0, 0);

	    public Splash()
		{
		    // Runs before InitializeComponent and UpdateStrings, which load the form's localized
		    // resources.
		    LanguageService.SetUserLanguageOnThread(System.Threading.Thread.CurrentThread);			   
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
            _this = this;
            // Must follow InitializeComponent, because it writes to versionLabel and the form's
            // title.
            UpdateStrings();
            Version v = Assembly.GetEntryAssembly().GetName().Version;
		    Log.LogInfo(@"Your Assistant", @"Starting, " + versionLabel.Text + @"." + v.Revision);

            // Removed again both in Dispose and in CloseSplash.
            FastBootManager.Instance.Progress += new FastBootManager.ProgressEventHandler(Instance_Progress);
		}

	    public void UpdateStrings()
	    {
	        // BeginInvoke queues the work without waiting, so from another thread the text may not
	        // yet be updated when this returns.
	        if (InvokeRequired)
	        {
                BeginInvoke(new MethodInvoker(updateStrings));
	        }
	        else
	        {
	            updateStrings();
	        }
	    }

	    private void updateStrings()
        {
            // Get the version number
            Version v = Assembly.GetEntryAssembly().GetName().Version;
            resourceManager = ResourceHelper.GetResourceManager();
            string verstr = v.Major + @"." + v.Minor + @"." + v.Build;
            versionLabel.Text = SyriFen.Library.LocalizationHelper.LoadString(@"version", resourceManager) + " " + verstr;
            // Substring drops the brackets: "[Product Name]" has 14 characters, and Substring(1,
            // 12) gives "Product Name". That element is looked up for the invariant culture, and "
            // Splash" is appended.
            Text = (string)AppBrand.GetElement(@"[Product Name]".Substring(1, ("[Product Name]".Length - 2)), System.Globalization.CultureInfo.InvariantCulture.Name) + SplashName;            
        }

	    /// <summary>
	    /// Writes through the static _this, so it updates the most recently created splash. It does
	    /// not pass the call to the form's thread, so it must be called on that thread.
	    /// </summary>
	    public void UpdateStatus(String status)
		{
			_this.StatusText = status;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{			
			if(disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}

				// A new delegate instance still removes the earlier subscription, because
				// delegates compare equal by target and method.
				FastBootManager.Instance.Progress -= new FastBootManager.ProgressEventHandler(Instance_Progress);
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
		    System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Splash));
			this.initializationStatusLabel = new SyriFen.Controls.EllipsisLabel();
			this.versionLabel = new SyriFen.Controls.FlatLabel();
			this.label1 = new SyriFen.Controls.FlatLabel();
			this.brandingControl1 = new SyriFen.Controls.BrandingControl();
            this.pictureBox1 = new System.Windows.Forms.PictureBox();
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.SuspendLayout();
			// 
			// initializationStatusLabel
			// 
			this.initializationStatusLabel.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(205)), ((System.Byte)(197)), ((System.Byte)(182)));
			this.initializationStatusLabel.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(71)), ((System.Byte)(71)), ((System.Byte)(71)));
			resources.ApplyResources(this.initializationStatusLabel, "initializationStatusLabel");
			this.initializationStatusLabel.Name = "initializationStatusLabel";
			this.initializationStatusLabel.WordWrap = false;
			// 
			// versionLabel
			// 
			this.versionLabel.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(205)), ((System.Byte)(197)), ((System.Byte)(182)));
			this.versionLabel.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(71)), ((System.Byte)(71)), ((System.Byte)(71)));
			resources.ApplyResources(this.versionLabel, "versionLabel");
			this.versionLabel.Name = "versionLabel";
			this.versionLabel.WordWrap = true;
			// 
			// label1
			// 
			this.label1.BackColor = System.Drawing.Color.Transparent;
			this.label1.ForeColor = System.Drawing.Color.FromArgb(((System.Byte)(71)), ((System.Byte)(71)), ((System.Byte)(71)));
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			this.label1.WordWrap = true;
			// 
			// brandingControl1
			// 
			this.brandingControl1.BackColor = System.Drawing.Color.Black;
			resources.ApplyResources(this.brandingControl1, "brandingControl1");
			this.brandingControl1.Name = "brandingControl1";
			// 
			// pictureBox1
			// 
			this.pictureBox1.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(this.pictureBox1, "pictureBox1");
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.TabStop = false;
			// 
			// Splash
			// 
			resources.ApplyResources(this, "$this");
			this.BackColor = System.Drawing.Color.White;
			this.ControlBox = false;					
			this.Controls.Add(this.versionLabel);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.initializationStatusLabel);			
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.brandingControl1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;			
			this.MaximizeBox = false;
			this.Name = "Splash";
			this.ShowInTaskbar = false;			
            ((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Write-only; sets only the picture box background, not the form's.
		/// </summary>
		public Color SplashColor
		{
			set			
			{
                pictureBox1.BackColor = value;				
			}
		}

        /// <summary>
        /// Applies to the status and version labels only; label1 keeps its designer colour.
        /// </summary>
        public Color TextColor
        {
            set
            {
                initializationStatusLabel.ForeColor = value;
                versionLabel.ForeColor = value;
            }
        }        
        /// <summary>
        /// Moves the form off-screen instead of hiding it, remembering the old position so
        /// RestoreSplash can put it back. A second call keeps the point saved by the first.
        /// </summary>
        public void HideSplash()
        {
            // A second call returns here, so the saved point from the first call is not
            // overwritten with the off-screen one.
            if (hidden)
                return;

            centerPoint = new Point(this.Location.X, this.Location.Y);
            // The form stays shown but is placed far outside any normal monitor layout.
            this.Location = new Point(-10000, -10000);
            this.hidden = true;
        }

        public void RestoreSplash()
        {
            // Without a prior HideSplash there is no saved point to restore, so nothing moves.
            if (!hidden)
                return;
            
            this.Location = centerPoint;
            hidden = false;
        }

        public void CloseSplash()
        {
            // Set first so that OnClosing does not cancel the close.
            userClosed = true;

            FastBootManager.Instance.Progress -= new FastBootManager.ProgressEventHandler(Instance_Progress);

            // From another thread, Invoke blocks until Dispose has run on the form's thread. On
            // the form's own thread it disposes and then calls Close.
            if (this.InvokeRequired)
            {
                Invoke(new MethodInvoker(Dispose));
            }
            else
            {
                Dispose();
                Close();
            }
        }

        public Image SplashImage
        {
            set
            {
                // CenterImage draws the image centred at its own size, without scaling it.
                pictureBox1.SizeMode = PictureBoxSizeMode.CenterImage;
                pictureBox1.Image = value;
            }
        }

        public Point InfoLocation
        {
            set
            {
                initializationStatusLabel.Location = value;
                // The version label is kept 17 pixels below the status label at the same X, so a
                // value of (20, 100) puts it at (20, 117).
                versionLabel.Location = new Point(value.X, value.Y + 17);
            }
        }

        /// <summary>
        /// Only the start of the service, docking manager, property sheet manager or module power-up
        /// phases updates the label. A module with an empty name leaves the previous text showing.
        /// </summary>
        private void Instance_Progress(FastBootManager.ProgressEventArgs args)
        {
            // Only Initialize actions in the four listed phases reach the label; every other
            // action and phase is ignored.
            if (args.BootAction == FastBootManager.BootActionType.Initialize)
            {
                if ((args.BootPhase == FastBootManager.BootPhaseType.ServicePowerup) ||
                    (args.BootPhase == FastBootManager.BootPhaseType.DockingManagerPowerup) ||
                    (args.BootPhase == FastBootManager.BootPhaseType.PropertySheetManagerPowerup) ||
                    (args.BootPhase == FastBootManager.BootPhaseType.ModulePowerup))
                {
                    // An empty name skips the update, so the previous module's text stays on
                    // screen.
                    if (args.BootableName != string.Empty)
                    {
                        string name = args.BootableName;
                        // The resource key is built by concatenation, so a bootable named "Search"
                        // is looked up as "initializingmodule%%Search".
                        string disp_end = LocalizationHelper.LoadString(@"initializingmodule%%" + name, this.resourceManager);
                        // Invoke blocks the boot thread until the label has been updated on the
                        // form's thread.
                        if (this.InvokeRequired)
                            Invoke(new LabelUpdateDelegate(this.UpdateInitLabel), new object[] { disp_end });
                        else
                            UpdateInitLabel(disp_end);
                    }
                }
            }
        }

	    private void UpdateInitLabel(string str)
        {
            initializationStatusLabel.Text = str;
        }
        public string StatusText
        {
            get { return initializationStatusLabel.Text; }
            set { initializationStatusLabel.Text = value; }
        }

		protected override void OnClosing(CancelEventArgs e)
		{
			// Any close not started through CloseSplash is cancelled, so the splash cannot be
			// dismissed by a system close request.
			if (!userClosed)
				e.Cancel = true;

			// Allow this, but only if we're not 
			// running the app-is-closing sequence
			base.OnClosing (e);
		}

        /// <summary>
        /// Returns true only when both horizontal and vertical resolution are exactly 96 DPI. It
        /// fetches a Graphics for the window on the form's thread when called from elsewhere.
        /// </summary>
        public bool IsDesiredDPI()
        {
            Graphics graphics;

            if (this.InvokeRequired == false)
            {
                graphics = Graphics.FromHwnd(this.Handle);
            }
            else
            {
                graphics = this.Invoke(new checkDelegate(Graphics.FromHwnd), new object[] { this.Handle }) as Graphics;
            }

            // The as-cast yields null if Invoke does not return a Graphics, and that case counts
            // as not the desired DPI.
            if (graphics == null)
            {
                return false;
            }

            return graphics.DpiX == 96 && graphics.DpiY == 96;
        }

	    public delegate bool CheckDPIDelegate();

	    public delegate void LabelUpdateDelegate(string str);

	    /// <summary>
	    /// Matches Graphics.FromHwnd, so that method can be passed to Invoke with the window
	    /// handle.
	    /// </summary>
	    private delegate Graphics checkDelegate(IntPtr handle);
	}

    [SecurityPermission(SecurityAction.LinkDemand)]
    public class TelephonyObserver : ICallHandler
    {
        /// <summary>
        /// Call state codes, sent as the message type in the copy-data structure.
        /// </summary>
        private const int Connected = 0;
        private const int Disconnected = 1;
        private const int Offering = 2;
        private const int Ringback = 3;

        /// <summary>
        /// Message IDs handled by OnChannelMessageReceived; any other ID is ignored.
        /// </summary>
        private const int DialMessage = 0;
        private const int StatusUpdateMessage = 1;
        private const int StartCollaborationMessage = 100;
        private const int StartCollaborationVideoMessage = 101;
        private const int CustomizeCollaborationMessage = 102;

        private const string ChannelGuid = "8629f55f-a454-443d-b4aa-b9e61dc31a8f";
        /// <summary>
        /// Every top-level window with exactly this title receives the call state messages.
        /// </summary>
        private const string InvisibleWindowName = "YA Invisible Window";

        // keep track of the current state of the call, in case 
        // it changes before our hook procedure is fired
        private int lastEvent = Disconnected;
        private ICall lastCall;
        private static TelephonyObserver _this = null;
        string lastEventDetail;
        /// <summary>
        /// Remains null in lite mode, where no channel is opened.
        /// </summary>
        private readonly WMCOPYDATA channel = null;

        internal TelephonyObserver()
        {
            // In lite mode this returns before _this is set, so Instance stays null and no
            // messages are received.
            if (SyriFen.Framework.App.IsLite)
                return;

            _this = this;
            channel = new WMCOPYDATA(ChannelGuid);
            channel.Initialize();
            channel.MessageReceived += new WMCOPYDATA.EventHandler(OnChannelMessageReceived);
        }

        private int OnChannelMessageReceived(object sender, IPCMessageEventArgs e)
        {
            int msg = e.MessageID;
            // Only DialMessage can return a nonzero result; every other path returns 0.
            switch (msg)
            {
                case DialMessage:
                    return DialCommand(e);
                case StatusUpdateMessage:
                    // Place holder to list for the status updates
                    string message = Encoding.ASCII.GetString(e.MessageData);
                    // Replays the last recorded call state to the listening windows.
                    FireStatusUpdate();
                    break;
                case StartCollaborationMessage:
                    {
                        string emailRecipients = Encoding.ASCII.GetString(e.MessageData);
                        // The payload is a recipient list; false starts the collaboration without
                        // video.
                        StartCollab(emailRecipients, false);
                    }
                    break;
                case StartCollaborationVideoMessage:
                    {
                        string emailRecipients = Encoding.ASCII.GetString(e.MessageData);
                        StartCollab(emailRecipients, true);
                    }
                    break;
                case CustomizeCollaborationMessage:
                    {
                        string emailRecipients = Encoding.ASCII.GetString(e.MessageData);
                        CustomizeCollab(emailRecipients);
                    }
                    break;
            }
            return 0;
        }

        private int DialCommand(IPCMessageEventArgs e)
        {
            // ASCII decoding turns any byte outside the ASCII range into '?'.
            string number = Encoding.ASCII.GetString(e.MessageData);
            if (string.IsNullOrEmpty(number))
            {
                ErrorMessages.ShowInvalidError();
                // An empty number shows an error and returns -1 to the sender without dialling.
                return -1;
            }

            var tc = new TelephonyCommands();
            // Runs on the main UI thread, as the mailslot's dial does: dialling shows windows.
            App.MainUIThread.Execute(new MethodInvoker(delegate { tc.Dial(number); }));
            return 0;
        }

        public static TelephonyObserver Instance
        {
            get { return _this; }
        }

        public void FireStatusUpdate()
        {
            // Before any call event the detail is null, so an empty string is sent instead.
            SendToAxControl(lastEvent, lastEventDetail ?? string.Empty);
        }

        #region ICallHandler Members

        /// <summary>
        /// Each new call gets the same handler for its four state events; the handlers are removed
        /// when the call disconnects.
        /// </summary>
        public void OnNewCall(ICall call)
        {
            call.Connected += OnStatusChanged;
            call.Disconnected += OnStatusChanged;
            call.Ringback += OnStatusChanged;
            call.Offering += OnStatusChanged;
        }

        public bool DefaultPhoneOnly
        {
            get { return true; }
        }

        #endregion

        private void ClearCallEventHandlers(ICall call)
        {
            call.Connected -= OnStatusChanged;
            call.Disconnected -= OnStatusChanged;
            call.Ringback -= OnStatusChanged;
            call.Offering -= OnStatusChanged;
        }

        private void OnStatusChanged(object sender, StatusChangeEventArgs args)
        {
            // Sender and party text are stored before the switch, so FireStatusUpdate can replay
            // them. A status outside the four listed still updates these two fields but sends
            // nothing.
            lastCall = (ICall)sender;
            string msg = CreateMessage(args.CallData.Parties);
            lastEventDetail = msg;
            switch (args.Status)
            {
                case LineStatus.Connected:
                    lastEvent = Connected;
                    SendToAxControl(Connected, msg);
                    break;
                case LineStatus.Disconnected:
                    lastEvent = Disconnected;
                    // Sent with empty text, while lastEventDetail keeps the party text built
                    // above.
                    SendToAxControl(Disconnected);
                    // Unhooks this call's events, so the call reports nothing after it
                    // disconnects.
                    ClearCallEventHandlers(lastCall);
                    lastCall = null;
                    break;
                case LineStatus.Offering:
                    lastEvent = Offering;
                    SendToAxControl(Offering, msg);
                    break;
                case LineStatus.Ringback:
                    lastEvent = Ringback;
                    SendToAxControl(Ringback, msg);
                    break;
            }
        }

        private static void SendToAxControl(int messageType)
        {
            SendToAxControl(messageType, string.Empty);
        }

        private static void SendToAxControl(int messageType, string message)
        {
            // With no matching window the method returns before any unmanaged memory is allocated.
            IntPtr[] windows = FindWindows();
            if (windows.Length <= 0)
                return;

            IntPtr pMessage = IntPtr.Zero;
            try
            {
                // the message parameters need to be allocated in global memory
                pMessage = Marshal.StringToHGlobalAnsi(message);
                // set up the copy structure with the message
                var cds = new Win32Utility.COPYDATASTRUCT(messageType, message.Length, pMessage);
                // send to command windows with the new copydata struct
                foreach (IntPtr hwnd in windows)
                    Win32Utility.SendMessage(hwnd, Win32Utility.WM_COPYDATA, IntPtr.Zero, ref cds);
            }
            finally
            {
                Marshal.FreeHGlobal(pMessage);
                //free our memory
            }
        }

        /// <summary>
        /// Joins each party as name=number with no separator between parties, so parties (A, 100)
        /// and (B, 200) give "A=100B=200". An empty array gives an empty string.
        /// </summary>
        private static string CreateMessage(Party[] parties)
        {
            var msg = new StringBuilder();
            for (int i = 0; i < parties.Length; i++)
            {
                msg.Append(parties[i].Name);
                msg.Append("=");
                msg.Append(parties[i].Number);
            }

            return msg.ToString();
        }

        /// <summary>
        /// FindWindowEx with a zero parent searches top-level windows, starting after the previous
        /// match. The loop ends when it returns zero, so no match yields an empty array.
        /// </summary>
        private static IntPtr[] FindWindows()
        {
            // cycle through all possible windows
            var list = new ArrayList();

            // cycle through the windows
            var wnd = IntPtr.Zero;
            wnd = Win32Utility.FindWindowEx(IntPtr.Zero, wnd, null, InvisibleWindowName);
            while (wnd != IntPtr.Zero)
            {
                list.Add(wnd);
                wnd = Win32Utility.FindWindowEx(IntPtr.Zero, wnd, null, InvisibleWindowName);
            }

            IntPtr[] retWindows = new IntPtr[list.Count];
            list.CopyTo(retWindows);
            return retWindows;
        }

        private static void StartCollab(string emailRecipients, bool video)
        {
            var offline = (OfflineService)App.ServiceRegistry.Lookup(typeof(OfflineService).FullName);
            // If the offline service reports offline, an error is shown and no collaboration
            // starts.
            if (offline.GetOffline())
            {
                ErrorMessages.ShowOfflineError();
                return;
            }

            // Splits on commas and semicolons and keeps empty entries, so "a;;b" yields three
            // entries, one of them empty.
            string[] recipients = emailRecipients.Split(new char[] { ',', ';' });
            var ais = (ActionListService)App.ServiceRegistry.Lookup(typeof(Framework.ActionListService).FullName);
            var ass = (AppSettingsService)App.ServiceRegistry.Lookup(typeof(AppSettingsService).FullName);
            CollaborationSettings settings = Collaboration.CollaborationSettingsFactory.CreateDefaultCollaborationSettings(ass.CollabUserName, string.Empty, string.Empty, false);
            settings.IsVideoEnabled = video;
            // The video flag chooses both the enabled setting and the video type: everyone's video
            // always on, or none.
            settings.VideoType = video ? Collaboration.VideoType.AlwaysOnEveryone : Collaboration.VideoType.None;
            ais.ExecuteAction("StartCollaboration",
                              null,
                              settings,
                              null,
                              true,
                              recipients);
        }

        private static void CustomizeCollab(string emailRecipients)
        {
            // Same recipient splitting as StartCollab, but with no offline check before the action
            // runs.
            string[] recipients = emailRecipients.Split(new char[] { ',', ';' });
            var ais = (ActionListService)App.ServiceRegistry.Lookup(typeof(Framework.ActionListService).FullName);
            ais.ExecuteAction("CustomizeCollab",
                              null,
                              (object[])recipients);
        }
    }
}

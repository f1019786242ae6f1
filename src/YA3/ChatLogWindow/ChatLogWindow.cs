/*
 * Shows the recorded chat history in a read-only rich text box and lets the user turn recording on
 * or off or clear the log. The constructor looks up the appearance, store and presence services in
 * App.ServiceRegistry and throws if any is missing. It then restores the window's position, size
 * and recording flag from the store, and subscribes to chat-session-ended and appearance-change
 * events. DisplayLog loads the whole log text from ChatSession, and the checkbox writes
 * ChatSession.RecordChats. On closing, the controller is notified and the current settings are
 * written back to the store, while Dispose removes the event subscriptions.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SyriFen.Controls;
using SyriFen.Controls.Services;
using SyriFen.Controls.Library;
using SyriFen.Framework;
using SyriFen.Presence.WiredRedService;
using SyriFen.Library;

namespace SyriFen.YA3.ChatLogWindow
{
	/// <summary>
	/// Window that shows the recorded chat history.
	/// </summary>
	[SyriFen.BootStrapper.Prerequisite("SyriFen.Framework.StoreService")]
	public class ChatLogWindow : MenuForm
	{
    #region Serialized Settings
    
    /// <summary>
    /// Persisted through the store service under this form's full type name; LoadSettings builds
    /// defaults when nothing is stored.
    /// </summary>
    [Serializable]
    internal class ChatLogWindowSettings
    {
      public bool recordChats;
      public Point location;
      public Size size;
    }
    #endregion

    private SideBarControl sideBarControl1;
    private GradientPanel gradientPanel1;
    private TitlebarControl titlebarControl1;
    private DialogBackgroundControl dialogBackgroundControl1;
    private DialogInnerPanel dialogInnerPanel1;
    private ControlBackground controlBackground1;
    private ControlBackground controlBackground2;
    private ButtonControl buttonClose;
    private ButtonControl buttonClearHistory;
    private CheckBoxControl checkboxRecordChats;
    private ScrollingRichTextBoxControl richTextBoxControl;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private readonly System.ComponentModel.Container components = null;
    /// <summary>
    /// Told through CloseWindow when this form starts closing.
    /// </summary>
    private readonly ChatLogWindowController controller;
    private readonly AppearanceService appearanceService;
    private readonly StoreService storeService;
    private readonly IWiredRedService wiredRedService;
    private ChatLogWindowSettings settings;
    
    /// <summary>
    /// Set at the very start of Dispose so handlers that still fire during teardown (deactivate,
    /// help) can skip their work.
    /// </summary>
    private bool disposed = false;

    public ChatLogWindow(ChatLogWindowController controller)
    {
      InitializeComponent();
      
      this.Icon = App.AppIcon;

      this.appearanceService = (AppearanceService)App.ServiceRegistry.Lookup(typeof(AppearanceService).FullName);
      if (this.appearanceService == null) {
        throw new Exception("Could not find Appearance Service.");
      }
      this.appearanceService.Change += new AppearanceService.AppearanceChanged(this.OnAppearanceServiceChange);

      this.storeService = (StoreService)App.ServiceRegistry.Lookup(typeof(StoreService).FullName);
      if (this.storeService == null) {
        throw new Exception("Could not find Store Service.");
      }
      WiredRedClientService presence = (WiredRedClientService)App.ServiceRegistry.Lookup(typeof(WiredRedClientService).FullName);
      if (presence == null) {
        throw new ApplicationException("Lookup of presence service failed");
      }
      this.wiredRedService = presence.WiredRedService;

      // Must run before the next three lines, which read from settings.
      this.LoadSettings();
      this.Location = this.settings.location;
      this.Size = this.settings.size;
      // If the stored flag differs from the designer default of checked, CheckedChanged fires and
      // pushes the value into ChatSession.RecordChats.
      this.checkboxRecordChats.Checked = this.settings.recordChats;

      // Called after Location and Size are applied, so it acts on the restored bounds.
      Gfx.ForceLocationOnScreen(this, 50);

      // X button on side bar
      this.controller = controller;

      // The side bar's close button goes through the same path as the Close button, so both end in
      // OnClosing.
      this.sideBarControl1.CloseButtonClick += new SideBarControl.SideBarButtonClickHandler(OnSideBarControlCloseButtonClick);
      this.sideBarControl1.MinimizeButtonClick += new SideBarControl.SideBarButtonClickHandler(OnSideBarControlMinimizeButtonClick);
      // Clicks on the window chrome are routed to OnClick, which moves focus to the text box.
      this.sideBarControl1.Click +=new EventHandler(HandleChildClick);
      this.titlebarControl1.Click +=new EventHandler(HandleChildClick);
      this.gradientPanel1.Click +=new EventHandler(HandleChildClick);
      // The service keeps a reference to this form until Dispose removes the handler again.
      wiredRedService.ChatSessionEnded += new ChatSessionHandler(this.OnWiredRedServiceChatSessionEnded);

      // chat log should not detect URL's.  too many bugs.
      this.richTextBoxControl.DetectUrls = false;

      // text formatting context menus
      this.richTextBoxControl.InitializeContextMenu(this);

      this.Text = LocalizationHelper.ReplaceProductName(this.Text);

    }


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
      // Set before anything else so OnDeactivate, which can be raised while the form is torn down,
      // leaves the side bar alone.
      this.disposed = true;

      if ( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
        if (wiredRedService != null) {
          // A new delegate built from the same target and method compares equal, so this removes
          // the handler added in the constructor.
          this.wiredRedService.ChatSessionEnded -= new ChatSessionHandler(this.OnWiredRedServiceChatSessionEnded);
        }
        if (appearanceService != null) {
          this.appearanceService.Change -= new AppearanceService.AppearanceChanged(this.OnAppearanceServiceChange);
        }
      }

      // to avoid a situation where our RTF content leaks into the private byte area
      this.richTextBoxControl.Text = "";

      base.Dispose( disposing );
    }


    protected override CreateParams CreateParams
    {
      get
      {
        // The form is borderless (FormBorderStyle.None), so the window styles are adjusted here on
        // top of the base parameters.
        CreateParams cp = base.CreateParams;
        cp.Style |= 0x000A0000;     // WS_SYSMENU | WS_MINIMIZEBOX
        cp.Style &= ~0x010000;      // remove the WS_TABSTOP style, so we can't tab to it.
        return cp;
      }
    }

    /// <summary>
    /// Clicks on the form or, through HandleChildClick, on its chrome all return focus to the log
    /// text.
    /// </summary>
    protected override void OnClick(EventArgs e)
    {
      base.OnClick (e);
      this.richTextBoxControl.Focus();
    }

    protected override void OnActivated(EventArgs e)
    {
      base.OnActivated (e);
      // The side bar is drawn undimmed while the form is active and dimmed by OnDeactivate
      // otherwise.
      this.sideBarControl1.Dimmed = false;
      this.richTextBoxControl.Focus();
    }

    protected override void OnDeactivate(EventArgs e)
    {
      if (disposed == false)
        this.sideBarControl1.Dimmed = true;
      base.OnDeactivate (e);
    }

    protected override void OnHelpRequested(HelpEventArgs hevent)
    {
      if (this.disposed) return;
      ActionListService actions = (ActionListService) App.ServiceRegistry.Lookup(typeof(ActionListService).FullName);
      if (actions != null) {
        // Opens the help page for the chat history through the shared action list.
        actions.ExecuteAction("ShowHelp", this, new object[] { "ChatHist.html" } );
      }
      base.OnHelpRequested (hevent);
    }

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChatLogWindow));
      this.sideBarControl1 = new SyriFen.Controls.SideBarControl();
      this.gradientPanel1 = new SyriFen.Controls.GradientPanel();
      this.controlBackground2 = new SyriFen.Controls.ControlBackground();
      this.buttonClose = new SyriFen.Controls.ButtonControl();
      this.controlBackground1 = new SyriFen.Controls.ControlBackground();
      this.buttonClearHistory = new SyriFen.Controls.ButtonControl();
      this.dialogBackgroundControl1 = new SyriFen.Controls.DialogBackgroundControl();
      this.checkboxRecordChats = new SyriFen.Controls.CheckBoxControl();
      this.dialogInnerPanel1 = new SyriFen.Controls.DialogInnerPanel();
      this.richTextBoxControl = new SyriFen.Controls.ScrollingRichTextBoxControl();
      this.titlebarControl1 = new SyriFen.Controls.TitlebarControl();
      this.gradientPanel1.SuspendLayout();
      this.controlBackground2.SuspendLayout();
      this.controlBackground1.SuspendLayout();
      this.dialogBackgroundControl1.SuspendLayout();
      this.dialogInnerPanel1.SuspendLayout();
      this.SuspendLayout();
      // 
      // sideBarControl1
      // 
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
      // 
      // gradientPanel1
      // 
      this.gradientPanel1.Controls.Add(this.controlBackground2);
      this.gradientPanel1.Controls.Add(this.controlBackground1);
      this.gradientPanel1.Controls.Add(this.dialogBackgroundControl1);
      this.gradientPanel1.Controls.Add(this.titlebarControl1);
      resources.ApplyResources(this.gradientPanel1, "gradientPanel1");
      this.gradientPanel1.Name = "gradientPanel1";
      this.gradientPanel1.PanelBorderStyle.Bottom = true;
      this.gradientPanel1.PanelBorderStyle.Dark = false;
      this.gradientPanel1.PanelBorderStyle.Left = true;
      this.gradientPanel1.PanelBorderStyle.Right = true;
      this.gradientPanel1.PanelBorderStyle.Top = false;
      // 
      // controlBackground2
      // 
      resources.ApplyResources(this.controlBackground2, "controlBackground2");
      this.controlBackground2.BackColor = System.Drawing.SystemColors.Control;
      this.controlBackground2.Controls.Add(this.buttonClose);
      this.controlBackground2.Name = "controlBackground2";
      // 
      // buttonClose
      // 
      this.buttonClose.BackColor = System.Drawing.Color.Transparent;
      this.buttonClose.DialogResult = System.Windows.Forms.DialogResult.None;
      this.buttonClose.Image = null;
      resources.ApplyResources(this.buttonClose, "buttonClose");
      this.buttonClose.Look = SyriFen.Controls.ButtonLookStyle.Metallic;
      this.buttonClose.Name = "buttonClose";
      this.buttonClose.Click += new System.EventHandler(this.buttonClose_Click);
      // 
      // controlBackground1
      // 
      resources.ApplyResources(this.controlBackground1, "controlBackground1");
      this.controlBackground1.BackColor = System.Drawing.SystemColors.Control;
      this.controlBackground1.Controls.Add(this.buttonClearHistory);
      this.controlBackground1.Name = "controlBackground1";
      // 
      // buttonClearHistory
      // 
      this.buttonClearHistory.BackColor = System.Drawing.Color.Transparent;
      this.buttonClearHistory.DialogResult = System.Windows.Forms.DialogResult.None;
      this.buttonClearHistory.Image = null;
      resources.ApplyResources(this.buttonClearHistory, "buttonClearHistory");
      this.buttonClearHistory.Look = SyriFen.Controls.ButtonLookStyle.Metallic;
      this.buttonClearHistory.Name = "buttonClearHistory";
      this.buttonClearHistory.Click += new System.EventHandler(this.buttonClearHistory_Click);
      // 
      // dialogBackgroundControl1
      // 
      resources.ApplyResources(this.dialogBackgroundControl1, "dialogBackgroundControl1");
      this.dialogBackgroundControl1.Controls.Add(this.checkboxRecordChats);
      this.dialogBackgroundControl1.Controls.Add(this.dialogInnerPanel1);
      this.dialogBackgroundControl1.Dark = false;
      this.dialogBackgroundControl1.Name = "dialogBackgroundControl1";
      // 
      // checkboxRecordChats
      // 
      resources.ApplyResources(this.checkboxRecordChats, "checkboxRecordChats");
      this.checkboxRecordChats.Checked = true;
      this.checkboxRecordChats.CheckState = System.Windows.Forms.CheckState.Checked;
      this.checkboxRecordChats.ForeColor = System.Drawing.SystemColors.ControlText;
      this.checkboxRecordChats.Name = "checkboxRecordChats";
      this.checkboxRecordChats.CheckedChanged += new System.EventHandler(this.checkboxRecordChats_CheckedChanged);
      // 
      // dialogInnerPanel1
      // 
      resources.ApplyResources(this.dialogInnerPanel1, "dialogInnerPanel1");
      this.dialogInnerPanel1.Controls.Add(this.richTextBoxControl);
      this.dialogInnerPanel1.CurveHeight = 5;
      this.dialogInnerPanel1.Name = "dialogInnerPanel1";
      // 
      // richTextBoxControl
      // 
      resources.ApplyResources(this.richTextBoxControl, "richTextBoxControl");
      this.richTextBoxControl.DetectUrls = true;
      this.richTextBoxControl.Name = "richTextBoxControl";
      this.richTextBoxControl.ReadOnly = true;
      this.richTextBoxControl.Rtf = "{\\rtf1\\ansi\\ansicpg1252\\deff0\\deflang1033{\\fonttbl{\\f0\\fnil\\fcharset0 Tahoma;}}" +
          "\r\n\\viewkind4\\uc1\\pard\\f0\\fs17\\par\r\n}\r\n";
      // 
      // titlebarControl1
      // 
      this.titlebarControl1.BackColor = System.Drawing.SystemColors.Control;
      resources.ApplyResources(this.titlebarControl1, "titlebarControl1");
      this.titlebarControl1.LogoImage = ((System.Drawing.Image)(resources.GetObject("titlebarControl1.LogoImage")));
      this.titlebarControl1.Name = "titlebarControl1";
      this.titlebarControl1.TabStop = false;
      // 
      // ChatLogWindow
      // 
      resources.ApplyResources(this, "$this");
      this.Controls.Add(this.gradientPanel1);
      this.Controls.Add(this.sideBarControl1);
      this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
      this.Name = "ChatLogWindow";
      this.gradientPanel1.ResumeLayout(false);
      this.controlBackground2.ResumeLayout(false);
      this.controlBackground1.ResumeLayout(false);
      this.dialogBackgroundControl1.ResumeLayout(false);
      this.dialogInnerPanel1.ResumeLayout(false);
      this.ResumeLayout(false);

    }
    #endregion


    /// <summary>
    /// Clears and repaints first, then fetches and sets the full log under a wait cursor, and
    /// finally scrolls to the end so the newest chat is visible.
    /// </summary>
    public void DisplayLog()
    {
      this.Refresh();  // draw the form as quickly as possible, then update the text, which takes longer.

      this.richTextBoxControl.Text = "";
      this.richTextBoxControl.Refresh();

      String log = ChatSession.GetChatLog();

      Cursor oldCursor = Cursor.Current;
      Cursor.Current = Cursors.WaitCursor;

      this.richTextBoxControl.Text = log;
      // Scrolled after the text is set, because setting the text resets the view.
      this.richTextBoxControl.ScrollToEnd();
      this.richTextBoxControl.FocusOnTextEntry();
      Cursor.Current = oldCursor;
    }

    private void LoadSettings()
    {
      // A null result means nothing was saved yet, which falls through to the defaults below.
      settings = (ChatLogWindowSettings)this.storeService[typeof(ChatLogWindow).FullName];
      if (settings == null) {
        settings = new ChatLogWindowSettings();
        settings.recordChats = true;
        settings.location = new Point(50,50);
        // InitializeComponent has already run, so the default size is the designer size.
        settings.size = this.Size;
      }
    }

    private void OnAppearanceServiceChange()
    {
      // Only the text box colour is refreshed here; the other controls take their colours from
      // their own drawing.
      this.richTextBoxControl.BackColor = SyriFen.Controls.Library.AppColors.FlatArea.Basis.Color;
      Refresh();
    }


    // update our list when a chat session ends
    private void OnWiredRedServiceChatSessionEnded(object sender, SyriFen.Presence.WiredRedService.IChatSession sess)
    {
      // When recording is off, the log is left as shown. Otherwise DisplayLog is run through
      // App.MainUIThread rather than directly in the event handler.
      if (ChatSession.RecordChats)
        App.MainUIThread.Execute(new MethodInvoker(this.DisplayLog));
    }

    private void HandleChildClick(object sender, EventArgs e)
    {
      this.OnClick(e);
    }

    private void checkboxRecordChats_CheckedChanged(object sender, System.EventArgs e)
    {
      ChatSession.RecordChats = this.checkboxRecordChats.Checked;
    }

    private void buttonClearHistory_Click(object sender, System.EventArgs e)
    {
      // Clears the stored log as well as the visible text.
      ChatSession.ClearChatLog();
      this.richTextBoxControl.Text = "";
      this.richTextBoxControl.Refresh();
    }

    private void buttonClose_Click(object sender, System.EventArgs e)
    {
      this.Close();
    }


    private void OnSideBarControlCloseButtonClick()
    {
      this.buttonClose_Click(this, EventArgs.Empty);
    }
    private void OnSideBarControlMinimizeButtonClick()
    {
      this.WindowState = FormWindowState.Minimized;
    }

    protected override void OnClosing (CancelEventArgs e)
    {
      // LoadSettings reloads the stored copy, so the fields set below overwrite it before it is
      // saved.
      this.controller.CloseWindow();
      LoadSettings();
      this.settings.recordChats = checkboxRecordChats.Checked;
      // The bounds of a minimized window are not its normal bounds, so the last stored position
      // and size are kept instead.
      if (this.WindowState != FormWindowState.Minimized) {
        this.settings.location = this.Location;
        this.settings.size = this.Size;
      }
      this.storeService[typeof(ChatLogWindow).FullName] = this.settings;
      base.OnClosing (e);
    }

  }
}

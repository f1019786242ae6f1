/*
 * Shows the program's message, question and error dialogs as a borderless form that sizes itself
 * to its text. The static ShowMessage, ShowModalMessage, AskUser and AskUserModal methods hand a
 * matching Do method to SynchronizingObject.Invoke. That Do method builds the form, labels its
 * buttons and shows it either modelessly or modally. The constructor measures the title and
 * message, picks a width near a 1.62 width-to-height ratio, places one to three buttons and the
 * optional check boxes, then fills the rich text box. Each button click passes through
 * OnButtonClick to a callback, and any other close, including the optional timeout, is turned into
 * a click on the cancel button.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.Remoting.Messaging;
using System.Resources;
using System.Reflection;
using System.ComponentModel;
using SyriFen.Framework;
using SyriFen.Controls.Library;
using SyriFen.Library;
using SyriFen.Library.Advisory;
using SyriFen.Text;
using SyriFen.ErrorReporting;


namespace SyriFen.Controls
{
	/// <summary>
	/// MessageBoxForm provides a replacement for the MessageBox.Show class
	/// allowing the ability to use asynchronous calls and provide a details
	/// textbox with advanced information.
	/// </summary>
	
	[Sound(".Default", "SystemExclamation", null, null)]
	public class MessageBoxForm : Form
	{
		#region " Delegation "
		/// <summary>
		/// Each delegate type matches one Do method below, so that method can be passed to
		/// ISynchronizeInvoke.Invoke with its arguments packed into an object array in the same
		/// order.
		/// </summary>
		private delegate MessageBoxForm ShowMessageDelegate(string caption, string title, string text, string details, string helpString);
		private delegate MessageBoxForm ShowMessageDelegateWithTimeout(string caption, string title, string text, string details, string helpString, int timeout);
		private delegate void ShowModalDelegate(string caption, string title, string text, string details, Exception e, string helpString);
		public delegate MessageBoxForm AskUserDelegate(string caption, string title, string text, string details, string dontAskMeAgain, string helpString, MessageBoxFormCallback callBack, object args);
		public delegate MessageBoxForm AskUserModalDelegate(string caption, string title, string text, string details, string dontAskMeAgain, string helpString);
		public delegate DialogResult GetDialogResultDelegate(MessageBoxForm mbf);
		/// <summary>
		/// Reads the form's result and has the same signature as GetDialogResultDelegate.
		/// </summary>
		public static DialogResult GetDialogResult(MessageBoxForm mbf) 
		{
			return mbf.DialogResult;
		}
		#endregion

		/// <summary>
		/// OnButtonClick calls this with the clicked button's result, this form and the args given
		/// at construction. The default one, OnMessageBoxFormCallback, stores the result and closes
		/// the form.
		/// </summary>
		public delegate void MessageBoxFormCallback(DialogResult result, MessageBoxForm mb, object args);

		#region " Data "
		/// <summary>
		/// Layout margins read from the designer positions in the constructor, before any resizing.
		/// Together with messageBoxWidth and messageBoxHeight they give every form size that
		/// SetFormDimensions and SetBoundsCore compute.
		/// </summary>
		private readonly int DetailsBoxPadding;
		private readonly int DetailsboxHeight = 300;
		private readonly int DetailsBoxMinHeight = 100;
		private readonly int MessageBoxMinHeight = 30;
		/// <summary>
		/// Not readonly because SetMessageAreaDimensions moves it down when the message area is
		/// widened to fit the buttons and check boxes.
		/// </summary>
		private int TopOffset;
		private readonly int BottomMessageOffset;
		private readonly int BottomDetailsOffset;
		private readonly int LeftOffset;
		private readonly int RightOffset;
		private readonly object args;
		private ButtonControl button0;
		private ButtonControl button1;
		private ButtonControl button2;
		private ButtonControl buttonDetails;
		private readonly MessageBoxFormCallback callBack;
		protected ControlBackground controlBackground;
		private ControlBackground controlBackgroundDetails;
		private bool detailsOpen;
		private DialogBackgroundControl dialogBackgroundControl;
		private bool disposed;
		private GradientPanel gradientPanel;
		private int messageBoxHeight;
		private int messageBoxWidth;
		private RichTextBox richTextBoxMessage;
		protected SideBarControl sideBarControl;
		private TextBox textBoxDetails;
		private TitlebarControl titlebarControl;
		private CheckBoxControl cbDontAsk;
		private CheckBoxControl cbSendError;
		/// <summary>
		/// Number of buttons shown; InitializeButtons handles 1 to 3, and GetMinMessageWidth counts
		/// it into the minimum width.
		/// </summary>
		private readonly int userButtons;
		private bool sendreport = true;
		/// <summary>
		/// Set by OnButtonClick so that OnClosing can tell a button click from a close by the
		/// sidebar, the timer or the system, and fake a cancel click only in those other cases.
		/// </summary>
		private bool userButtonClicked = false;
		private string helpString = string.Empty;

		private bool dontask = false;

		/// <summary>
		/// Created disabled in the constructor. Only DoShowMessageWithTimeout starts it, and
		/// OnTimerTick stops it on the first tick.
		/// </summary>
		internal Timer timer;


		#endregion

		public object UserData;

		/// <summary>
		/// InitializeButtons puts button2 on the left, button1 in the middle and button0 on the
		/// right.
		/// </summary>
		public ButtonControl LeftButton
		{
			get { return this.button2; }
		}

		public ButtonControl MiddleButton
		{
			get { return this.button1; }
		}

		public ButtonControl RightButton
		{
			get { return this.button0; }
		}

		/// <summary>
		/// Follows the don't-ask check box through OnDontAskCheckedChanged and stays false unless
		/// the user ticks it.
		/// </summary>
		public bool DontAsk
		{
			get { return this.dontask; }
		}

		/// <summary>
		/// Starts true, like the send-report box, which the designer code creates checked, and
		/// follows that box through OnSendReportCheckedChanged.
		/// </summary>
		public bool SendReport
		{
			get { return this.sendreport; }
		}

		/// <summary>
		/// Shared by all instances. Every static show method calls Invoke on it, so it has to be
		/// set before any of them is used.
		/// </summary>
		private static System.ComponentModel.ISynchronizeInvoke synchronizingObject;

		public string HelpString
		{
			get { return this.helpString; }
			set { this.helpString = value; }
		}

		/// <summary>
		/// One of two constructors for creating the messageboxform.  The nastier constructor
		/// has callbacks for the user.
		/// </summary>
		public MessageBoxForm(string caption, string title, string text, string details, string dontAskMeAgain, string sendErrorReport, int userButtons)
		{
			// The designer controls have to exist before the layout margins below are read from
			// them.
			this.InitializeComponent();

			// for whatever reason, DetectURLs messes up the text when the loading machine is had an arabic language version of windows
			this.Icon = App.AppIcon;
			this.richTextBoxMessage.DetectUrls = false;
			this.richTextBoxMessage.BackColor = AppColors.FlatArea.Basis.Color;
			this.cbDontAsk.BackColor = Color.Transparent;
			this.cbDontAsk.Color = AppColors.Surface;
			this.cbSendError.BackColor = Color.Transparent;
			this.cbSendError.Color = AppColors.Surface;
			this.richTextBoxMessage.ForeColor = AppColors.FlatControl.Text.Color;
			this.button0.Click += new EventHandler(OnButtonClick);
			this.button1.Click += new EventHandler(OnButtonClick);
			this.button2.Click += new EventHandler(OnButtonClick);
			// The arguments pass through StringTools.NotNull before the Length checks and the
			// measuring below use them.
			caption = StringTools.NotNull(caption);
			title = StringTools.NotNull(title);
			text = StringTools.NotNull(text);
			details = StringTools.NotNull(details);
			this.Text = caption;
			this.titlebarControl.Text = caption;
			this.textBoxDetails.Text = details;
			this.detailsOpen = false;
			// Set before InitializeButtons and SetMessageAreaDimensions, because both read it.
			this.userButtons = userButtons;
			this.InitializeButtons();
			this.ShowInTaskbar = false;

			string strText = text;

			// An empty prompt hides the check box and leaves its text empty, so GetMinMessageWidth
			// adds no width for it.
			if (dontAskMeAgain == null || dontAskMeAgain.Length < 1)
			{
				this.cbDontAsk.Text = string.Empty;
				this.cbDontAsk.Visible = false;
			}
			else
			{
				this.cbDontAsk.Text = dontAskMeAgain;
				this.cbDontAsk.Visible = true;
			}
			// The send-report box also stays hidden, with empty text, when
			// ErrorDetector.PromptUser is false, whatever text was passed.
			if (sendErrorReport == null || sendErrorReport.Length == 0
				|| !ErrorDetector.PromptUser)
			{
				this.cbSendError.Text = string.Empty;
				this.cbSendError.Visible = false;
			}
			else
			{
				cbSendError.Text = sendErrorReport;
				this.cbSendError.Visible = true;
			}
			// These margins must be read while the form and both text boxes still have their
			// designed sizes. BottomMessageOffset equals DetailsBoxPadding plus
			// BottomDetailsOffset: the space left below the message once the details box's own
			// height is taken out.
			this.DetailsBoxPadding = this.textBoxDetails.Top - this.richTextBoxMessage.Bottom;
			this.TopOffset = this.richTextBoxMessage.Top;
			this.LeftOffset = this.richTextBoxMessage.Left;
			this.RightOffset = this.Width - this.richTextBoxMessage.Right;
			this.BottomMessageOffset = this.Height - this.richTextBoxMessage.Bottom - this.textBoxDetails.Height;
			this.BottomDetailsOffset = this.Height - this.textBoxDetails.Bottom;
			// Fills messageBoxWidth and messageBoxHeight, and may move TopOffset down.
			this.SetMessageAreaDimensions(title, strText, details);

			this.SetFormDimensions(false);
			// Mono's text box wraps its text at the width it had when its handle was made, until a
			// resize after that, so the handle is made before the message area is sized.
			IntPtr messageHandle = this.richTextBoxMessage.Handle;
			// The message box is placed at TopOffset, which SetMessageAreaDimensions may have
			// raised, and is given the measured size.
			this.richTextBoxMessage.Location = new Point(this.LeftOffset, this.TopOffset);
			this.richTextBoxMessage.Height = this.messageBoxHeight;
			this.richTextBoxMessage.Width = this.messageBoxWidth;
			this.richTextBoxMessage.Anchor = AnchorStyles.Top;
			this.richTextBoxMessage.ScrollBars = RichTextBoxScrollBars.None;
			// The details button and its background appear only when there are details. The
			// details text box itself is shown only by OnShowDetailsClicked.
			if (details.Length > 0)
			{
				this.buttonDetails.Visible = true;
				this.controlBackgroundDetails.Visible = true;
				this.textBoxDetails.Text = details;
			}
			else
			{
				this.buttonDetails.Visible = false;
				this.controlBackgroundDetails.Visible = false;
			}
			// The default callback; the callback constructor overwrites it.
			this.callBack = new MessageBoxFormCallback(this.OnMessageBoxFormCallback);
			// Length of the regular-font range: the message alone, plus 2 when a title adds the
			// two newlines.
			int rtLength = strText.Length;

			// Set Center Alignment for all text
			this.richTextBoxMessage.SelectionAlignment = HorizontalAlignment.Center;

			// set text
			this.richTextBoxMessage.Text = "";


			// The title goes in first, and its characters are selected and given a bold font.
			if (title.Length > 0)
			{
				richTextBoxMessage.Text = title;
				richTextBoxMessage.SelectionStart = 0;
				richTextBoxMessage.SelectionLength = title.Length;
				richTextBoxMessage.SelectionFont = new Font(richTextBoxMessage.Font, FontStyle.Bold);
			}

			if (title.Length > 0)
			{
				richTextBoxMessage.Text += "\n\n";
				rtLength += 2;
			}

			// set message, to be shifted down by two newlines
			this.richTextBoxMessage.Text += strText;
			// The range starts right after the title and covers the newlines and the message. With
			// title "Error" and message "Disk full" it starts at 5 and is 11 long, reaching the
			// end of the 16-character text.
			richTextBoxMessage.SelectionStart = title.Length;
			richTextBoxMessage.SelectionLength = rtLength;
			richTextBoxMessage.SelectionFont = new Font(richTextBoxMessage.Font, FontStyle.Regular);

			// test for new area the text took
			Point p = richTextBoxMessage.GetPositionFromCharIndex(richTextBoxMessage.TextLength - 1);
			// The last character's top plus one line height gives the real bottom of the text. If
			// the measured height falls short, say 60 against a bottom of 75, the box and the form
			// grow to 75.
			p.Y += richTextBoxMessage.Font.Height;
			if (p.Y > this.messageBoxHeight)
			{
				this.messageBoxHeight = p.Y;
				this.SetFormDimensions(false);
				this.richTextBoxMessage.Height = p.Y;
			}
			// The caret goes back to the start, so the box opens unscrolled: scrolling a text box
			// while the splash thread runs its own window hangs Mono's X11 driver.
			richTextBoxMessage.Select(0, 0);

			// The colors follow theme changes; Dispose removes this handler.
			AppColors.Changed += new MethodInvoker(StockPaintObjects_Changed);
			AudibleAlerts.Monitor(this);

			// The timer is set up disabled, so a form only closes by itself when
			// DoShowMessageWithTimeout enables it.
			this.timer = new Timer();
			this.timer.Enabled = false;
			this.timer.Tick += new EventHandler(OnTimerTick);
		}

		/// <summary>
		/// Used by DoAskUser. It shows no send-report box, and the caller's callback replaces the
		/// default one, so a button click no longer runs OnMessageBoxFormCallback's Close.
		/// </summary>
		public MessageBoxForm(string caption, string title, string text, string details, string dontAskMeAgain, int userbuttons, MessageBoxFormCallback callBack, object args)
			: this(caption, title, text, details, dontAskMeAgain, string.Empty, userbuttons)
		{
			this.callBack = callBack;
			if (args != null)
			{
				this.args = args;
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Set first, so that event handlers and SetBoundsCore running during teardown return
			// early.
			this.disposed = true;
			if (disposing)
			{
				// A new delegate for the same method and target compares equal, so this removes
				// the handler added in the constructor.
				AppColors.Changed -= new MethodInvoker(StockPaintObjects_Changed);
			}
			base.Dispose(disposing);
		}

		public static ISynchronizeInvoke SynchronizingObject
		{
			get
			{
				return synchronizingObject;
			}
			set
			{
				synchronizingObject = value;
			}
		}

		/// <summary>
		/// Shows a modeless one-button message. It runs on the synchronizing thread through
		/// ShowMessage and returns the shown form without waiting.
		/// </summary>
		public static MessageBoxForm DoShowMessage(string caption, string title, string text, string details, string helpString)
		{
			int userButtons = 1;
			MessageBoxForm msgbox = new MessageBoxForm(
				caption,
				title,
				text,
				details,
				string.Empty,
				string.Empty,
				userButtons);
			msgbox.SetRightButton(LocalizationHelper.LoadString("ok", new ResourceManager("SyriFen.Controls.Messages",Assembly.GetExecutingAssembly())), DialogResult.OK);
			// OK is both the accept and the cancel button, so Enter, Escape and any close that
			// goes through OnClosing all end with OK.
			msgbox.AcceptButton = msgbox.RightButton;
			msgbox.CancelButton = msgbox.RightButton;
			msgbox.helpString = helpString;
			// The form is made topmost only while Show and Activate run, which brings it above
			// other windows without keeping it there.
			msgbox.TopMost = true;
			msgbox.Show();
			msgbox.Activate();
			msgbox.TopMost = false;
			return msgbox;
		}

		/// <summary>
		/// Works like DoShowMessage, but a positive timeout in milliseconds closes the form through
		/// OnTimerTick. With a zero or negative timeout the timer stays off.
		/// </summary>
		public static MessageBoxForm DoShowMessageWithTimeout(string caption, string title, string text, string details
			, string helpString, int timeout)
		{
			int userButtons = 1;
			MessageBoxForm msgbox = new MessageBoxForm(
				caption,
				title,
				text,
				details,
				string.Empty,
				string.Empty,
				userButtons);
			msgbox.SetRightButton(LocalizationHelper.LoadString("ok", new ResourceManager("SyriFen.Controls.Messages",Assembly.GetExecutingAssembly())), DialogResult.OK);
			msgbox.AcceptButton = msgbox.RightButton;
			msgbox.CancelButton = msgbox.RightButton;
			msgbox.helpString = helpString;
			if (timeout > 0)
			{
				msgbox.timer.Enabled = true;
				msgbox.timer.Interval = timeout;
				msgbox.timer.Start();
			}
			msgbox.TopMost = true;
			msgbox.Show();
			msgbox.Activate();
			msgbox.TopMost = false;
			return msgbox;
		}

		/// <summary>
		/// Invoke blocks until DoShowMessage has run on the synchronizing thread, then returns the
		/// form it built.
		/// </summary>
		public static MessageBoxForm ShowMessage(string caption, string title, string text, string details, string helpString)
		{
			ISynchronizeInvoke syncInvoker = synchronizingObject;
			ShowMessageDelegate theDelegate = new ShowMessageDelegate(DoShowMessage);
			return (MessageBoxForm) syncInvoker.Invoke(theDelegate, new object[] {caption, title, text, details, helpString});
		}

		public static MessageBoxForm ShowMessage(string caption, string title, string text, string details, string helpString, int timeout)
		{
			ISynchronizeInvoke syncInvoker = synchronizingObject;
			ShowMessageDelegateWithTimeout theDelegate = new ShowMessageDelegateWithTimeout(DoShowMessageWithTimeout);
			return (MessageBoxForm) syncInvoker.Invoke(theDelegate, new object[] {caption, title, text, details, helpString, timeout});
		}

		/// <summary>
		/// Shows a modal one-button message; ShowDialog blocks until the form closes.
		/// </summary>
		public static void DoShowModalMessage(string caption, string title, string text, string details, Exception e, string helpString)
		{
			int userButtons = 1;
			MessageBoxForm msgbox = new MessageBoxForm(
				caption,
				title,
				text,
				details,
				string.Empty,
				string.Empty,
				userButtons);
			msgbox.SetRightButton(LocalizationHelper.LoadString("ok", new ResourceManager("SyriFen.Controls.Messages",Assembly.GetExecutingAssembly())), DialogResult.OK);
			msgbox.AcceptButton = msgbox.RightButton;
			msgbox.CancelButton = msgbox.RightButton;
			msgbox.helpString = helpString;
			msgbox.ShowInTaskbar = true;
			// Pending window messages are processed before the modal loop starts.
			System.Windows.Forms.Application.DoEvents();
			msgbox.TopMost = true;
			msgbox.ShowDialog();
			msgbox.TopMost = false;
		}

		public static void ShowModalMessage(string caption, string title, string text, string details, string helpString)
		{
			ISynchronizeInvoke syncInvoker = synchronizingObject;
			ShowModalDelegate theDelegate = new ShowModalDelegate(DoShowModalMessage);
			// The null fills the Exception slot of ShowModalDelegate.
			syncInvoker.Invoke(theDelegate, new object[] { caption, title, text, details, null, helpString });
		}

		/// <summary>
		/// Shows a modal error dialog whose details are exception.ToString(), so exception must not
		/// be null. The dialog offers the send-report check box, and the exception is reported only
		/// when the dialog ends with OK while that box is still ticked.
		/// </summary>
		public static void DoShowModalException(string caption, string title, string text, string detail, Exception exception, string helpString)
		{
			// The user's language is set on this thread before the localized button texts are
			// loaded.
			SyriFen.Framework.LanguageService.SetUserLanguageOnThread(System.Threading.Thread.CurrentThread);
			int userButtons = 1;
			string rptButton = LocalizationHelper.LoadString("sendreport", ResourceHelper.GetResourceManager());
			MessageBoxForm msgbox =
				new MessageBoxForm(
					caption, 
					title,
					text,
					exception.ToString(),
					string.Empty,
					rptButton,
					userButtons);
			
			msgbox.SetRightButton(LocalizationHelper.LoadString("ok", ResourceHelper.GetResourceManager()), DialogResult.OK);
			// No CancelButton is set here, so OnClosing fakes no click. A close without the OK
			// button therefore does not end with OK and sends no report.
			msgbox.AcceptButton = msgbox.RightButton;
			msgbox.helpString = helpString;
			msgbox.ShowInTaskbar = true;
			System.Windows.Forms.Application.DoEvents();
			msgbox.TopMost = true;
			msgbox.ShowDialog();
			msgbox.TopMost = false;

			if (msgbox.DialogResult == DialogResult.OK
				&& msgbox.SendReport)
			{
				ErrorInfo errorInfo = new ErrorInfo();
				errorInfo.Exception = exception;
				ErrorReporter.ReportError(ErrorDetector.ServerUri, ErrorDetector.ApplicationInfoBuilder, errorInfo, false);
			}
		}

		/// <summary>
		/// Chosen over the other overload by its argument types: taking an Exception instead of a
		/// details string routes the call to DoShowModalException.
		/// </summary>
		public static void ShowModalMessage(string caption, string title, string text, Exception exception, string helpString)
		{
			ISynchronizeInvoke syncInvoker = synchronizingObject;
			ShowModalDelegate theDelegate = new ShowModalDelegate(DoShowModalException);
			syncInvoker.Invoke(theDelegate, new object[] {caption, title, text, string.Empty, exception, helpString});
		}

		/// <summary>
		/// Shows a modeless OK/Cancel question. The answer reaches the caller through callBack
		/// together with args, and the caller can read DontAsk from the form it is given.
		/// </summary>
		public static MessageBoxForm DoAskUser(string caption, string title, string text, string details, string dontAskMeAgain, string helpString, MessageBoxFormCallback callBack, object args)
		{
			int userButtons = 2;
			MessageBoxForm msgbox = new MessageBoxForm(
				caption,
				title,
				text,
				details,
				dontAskMeAgain,
				userButtons,
				callBack,
				args);
			ResourceManager rm = new ResourceManager("SyriFen.Controls.Messages",Assembly.GetExecutingAssembly());
			msgbox.SetMiddleButton(LocalizationHelper.LoadString("ok", rm), DialogResult.OK);
			msgbox.SetRightButton(LocalizationHelper.LoadString("cancel", rm), DialogResult.Cancel);
			// Enter answers OK and Escape answers Cancel. A close by any other route also becomes
			// Cancel, through OnClosing.
			msgbox.AcceptButton = msgbox.MiddleButton;
			msgbox.CancelButton = msgbox.RightButton;
			msgbox.helpString = helpString;
			msgbox.TopMost = true;
			msgbox.Show();
			msgbox.Activate();
			msgbox.TopMost = false;
			return msgbox;
		}

		public static MessageBoxForm AskUser(string caption, string title, string text, string details, string dontAskMeAgain, string helpString, MessageBoxFormCallback callBack, object args)
		{
			ISynchronizeInvoke syncInvoker = synchronizingObject;
			AskUserDelegate theDelegate = new AskUserDelegate(DoAskUser);
			return (MessageBoxForm) syncInvoker.Invoke(theDelegate, new object[] {caption, title, text, details, dontAskMeAgain, helpString, callBack, args});
		}

		/// <summary>
		/// Shows a modal OK/Cancel question and returns the closed form, so the caller can read
		/// DialogResult and DontAsk.
		/// </summary>
		public static MessageBoxForm DoAskUserModal(string caption, string title, string text, string details, string dontAskMeAgain, string helpString)
		{
			int userButtons = 2;
			MessageBoxForm msgbox = new MessageBoxForm(
				caption,
				title,
				text,
				details,
				dontAskMeAgain,
				string.Empty,
				userButtons);
			ResourceManager rm = new ResourceManager("SyriFen.Controls.Messages",Assembly.GetExecutingAssembly());
			msgbox.SetMiddleButton(LocalizationHelper.LoadString("ok", rm), DialogResult.OK);
			msgbox.SetRightButton(LocalizationHelper.LoadString("cancel", rm), DialogResult.Cancel);
			msgbox.AcceptButton = msgbox.MiddleButton;
			msgbox.CancelButton = msgbox.RightButton;
			msgbox.helpString = helpString;
			msgbox.ShowInTaskbar = true;
			msgbox.TopMost = true;
			msgbox.ShowDialog();
			msgbox.TopMost = false;
			return msgbox;
		}

		public static MessageBoxForm AskUserModal(string caption, string title, string text, string details, string dontAskMeAgain, string helpString)
		{
			ISynchronizeInvoke syncInvoker = synchronizingObject;
			AskUserModalDelegate theDelegate = new AskUserModalDelegate(DoAskUserModal);
			return (MessageBoxForm) syncInvoker.Invoke(theDelegate, new object[] {caption, title, text, details, dontAskMeAgain, helpString});
		}

		/// <summary>
		/// Sets the caption and the result that the button reports through OnButtonClick.
		/// </summary>
		public void SetLeftButton(string buttonText, DialogResult result)
		{
			this.button2.Text = buttonText;
			this.button2.DialogResult = result;
		}

		public void SetMiddleButton(string buttonText, DialogResult result)
		{
			this.button1.Text = buttonText;
			this.button1.DialogResult = result;
		}

		public void SetRightButton(string buttonText, DialogResult result)
		{
			this.button0.Text = buttonText;
			this.button0.DialogResult = result;
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager(typeof(MessageBoxForm));
			this.sideBarControl = new SideBarControl();
			this.gradientPanel = new GradientPanel();
			this.controlBackgroundDetails = new ControlBackground();
			this.buttonDetails = new ButtonControl();
			this.controlBackground = new ControlBackground();
			this.button0 = new ButtonControl();
			this.button1 = new ButtonControl();
			this.button2 = new ButtonControl();
			this.dialogBackgroundControl = new DialogBackgroundControl();
			this.richTextBoxMessage = new RichTextBox();
			this.textBoxDetails = new TextBox();
			this.titlebarControl = new TitlebarControl();
			this.cbDontAsk = new CheckBoxControl();
			this.cbSendError = new CheckBoxControl();
			this.gradientPanel.SuspendLayout();
			this.controlBackgroundDetails.SuspendLayout();
			this.controlBackground.SuspendLayout();
			this.dialogBackgroundControl.SuspendLayout();
			this.SuspendLayout();
			// 
			// sideBarControl
			// 
			this.sideBarControl.BackColor = Color.White;
			this.sideBarControl.CloseButton_ToolTip = "";
			this.sideBarControl.CollapseButton_ToolTip = "";
            this.sideBarControl.Collapsed = false;
            this.sideBarControl.Dimmed = false;
			resources.ApplyResources(this.sideBarControl, "sideBarControl");
			this.sideBarControl.ExpandButton_ToolTip = "";
			this.sideBarControl.HasCloseButton = true;
			this.sideBarControl.HasCollapseExpandButton = false;
			this.sideBarControl.HasMinimizeButton = false;
			this.sideBarControl.MinimizeButton_ToolTip = "";
			this.sideBarControl.Name = "sideBarControl";
			this.sideBarControl.Resizable = false;
			this.sideBarControl.TabStop = false;
			this.sideBarControl.UserMovable = true;
			this.sideBarControl.CloseButtonClick += new SideBarControl.SideBarButtonClickHandler(this.OnSideBarCloseClicked);
			// 
			// gradientPanel
			// 
			this.gradientPanel.Controls.Add(this.controlBackgroundDetails);
			this.gradientPanel.Controls.Add(this.controlBackground);
			this.gradientPanel.Controls.Add(this.dialogBackgroundControl);
			this.gradientPanel.Controls.Add(this.titlebarControl);
			this.gradientPanel.Controls.Add(this.cbDontAsk);
			this.gradientPanel.Controls.Add(this.cbSendError);
			resources.ApplyResources(this.gradientPanel, "gradientPanel");
			this.gradientPanel.Name = "gradientPanel";
			this.gradientPanel.PanelBorderStyle.Bottom = true;
			this.gradientPanel.PanelBorderStyle.Dark = false;
			this.gradientPanel.PanelBorderStyle.Left = true;
			this.gradientPanel.PanelBorderStyle.Right = true;
			this.gradientPanel.PanelBorderStyle.Top = false;
			// 
			// controlBackgroundDetails
			// 
			resources.ApplyResources(this.controlBackgroundDetails, "controlBackgroundDetails");
			this.controlBackgroundDetails.BackColor = SystemColors.Control;
			this.controlBackgroundDetails.Controls.Add(this.buttonDetails);
			this.controlBackgroundDetails.Name = "controlBackgroundDetails";
			// 
			// buttonDetails
			// 
			this.buttonDetails.BackColor = SystemColors.Control;
			this.buttonDetails.DialogResult = DialogResult.None;
			this.buttonDetails.Image = null;
			resources.ApplyResources(this.buttonDetails, "buttonDetails");
			this.buttonDetails.Look = ButtonLookStyle.Metallic;
			this.buttonDetails.Name = "buttonDetails";
			this.buttonDetails.Click += new EventHandler(this.OnShowDetailsClicked);
			// 
			// controlBackground
			// 
			resources.ApplyResources(this.controlBackground, "controlBackground");
			this.controlBackground.BackColor = SystemColors.Control;
			this.controlBackground.Controls.Add(this.button0);
			this.controlBackground.Controls.Add(this.button1);
			this.controlBackground.Controls.Add(this.button2);
			this.controlBackground.Name = "controlBackground";
			// 
			// button0
			// 
			this.button0.BackColor = SystemColors.Control;
			this.button0.DialogResult = DialogResult.None;
			this.button0.Image = null;
			resources.ApplyResources(this.button0, "button0");
			this.button0.Look = ButtonLookStyle.Metallic;
			this.button0.Name = "button0";
			// 
			// button1
			// 
			this.button1.BackColor = SystemColors.Control;
			this.button1.DialogResult = DialogResult.None;
			this.button1.Image = null;
			resources.ApplyResources(this.button1, "button1");
			this.button1.Look = ButtonLookStyle.Metallic;
			this.button1.Name = "button1";
			// 
			// button2
			// 
			this.button2.BackColor = Color.Transparent;
			this.button2.DialogResult = DialogResult.None;
			this.button2.Image = null;
			resources.ApplyResources(this.button2, "button2");
			this.button2.Look = ButtonLookStyle.Metallic;
			this.button2.Name = "button2";
			// 
			// dialogBackgroundControl
			// 
			resources.ApplyResources(this.dialogBackgroundControl, "dialogBackgroundControl");
			this.dialogBackgroundControl.Controls.Add(this.richTextBoxMessage);
			this.dialogBackgroundControl.Controls.Add(this.textBoxDetails);
			this.dialogBackgroundControl.Dark = false;
			this.dialogBackgroundControl.Name = "dialogBackgroundControl";
			// 
			// richTextBoxMessage
			// 
			resources.ApplyResources(this.richTextBoxMessage, "richTextBoxMessage");
			this.richTextBoxMessage.BackColor = Color.FromArgb(248, 161, 114);
			this.richTextBoxMessage.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.richTextBoxMessage.Cursor = Cursors.Default;
			this.richTextBoxMessage.Name = "richTextBoxMessage";
			this.richTextBoxMessage.ReadOnly = true;
			this.richTextBoxMessage.TabStop = false;
			// 
			// textBoxDetails
			// 
			resources.ApplyResources(this.textBoxDetails, "textBoxDetails");
			this.textBoxDetails.Name = "textBoxDetails";
			this.textBoxDetails.ReadOnly = true;
			// 
			// titlebarControl
			// 
			this.titlebarControl.BackColor = SystemColors.Control;
			resources.ApplyResources(this.titlebarControl, "titlebarControl");
			this.titlebarControl.LogoImage = ((Image)(resources.GetObject("titlebarControl.LogoImage")));
			this.titlebarControl.Name = "titlebarControl";
			this.titlebarControl.TabStop = false;
			// 
			// cbDontAsk
			// 
			resources.ApplyResources(this.cbDontAsk, "cbDontAsk");
			this.cbDontAsk.Color = null;
			this.cbDontAsk.ForeColor = SystemColors.ControlText;
			this.cbDontAsk.Name = "cbDontAsk";
			this.cbDontAsk.CheckedChanged += new EventHandler(this.OnDontAskCheckedChanged);
			// 
			// cbSendError
			// 
			resources.ApplyResources(this.cbSendError, "cbSendError");
			this.cbSendError.Checked = true;
			this.cbSendError.CheckState = CheckState.Checked;
			this.cbSendError.Color = null;
			this.cbSendError.ForeColor = System.Drawing.SystemColors.ControlText;
			this.cbSendError.Name = "cbSendError";
			this.cbSendError.CheckedChanged += new EventHandler(this.OnSendReportCheckedChanged);
			// 
			// $this
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.gradientPanel);
			this.Controls.Add(this.sideBarControl);
			this.FormBorderStyle = FormBorderStyle.None;
			this.KeyPreview = true;
			this.Name = "MessageBoxForm";
			this.gradientPanel.ResumeLayout(false);
			this.controlBackgroundDetails.ResumeLayout(false);
			this.controlBackground.ResumeLayout(false);
			this.dialogBackgroundControl.ResumeLayout(false);
			this.dialogBackgroundControl.PerformLayout();
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Buttons are placed 2 pixels apart from the panel's left edge in the order button2,
		/// button1, button0, so button0 always ends up rightmost. The panel starts further left as
		/// buttons are added, and any other count leaves the designer layout unchanged.
		/// </summary>
		private void InitializeButtons()
		{
			switch (this.userButtons)
			{
				case 1:
					this.controlBackground.Location = new Point(287, this.controlBackground.Location.Y);
					this.controlBackground.Size = new Size(2 + this.button0.Width + 2, this.controlBackground.Size.Height);
					this.button0.Location = new Point(2, 2);
					break;
				case 2:
					this.button1.Visible = true;
					this.controlBackground.Location = new Point(210, this.controlBackground.Location.Y);
					this.controlBackground.Size = new Size(2 + this.button1.Width + 2 + this.button0.Width + 2, this.controlBackground.Size.Height);
					this.button1.Location = new Point(2, 2);
					this.button0.Location = new Point(2 + this.button1.Width + 2, 2);
					break;
				case 3:
					this.button1.Visible = true;
					this.button2.Visible = true;
					this.controlBackground.Location = new Point(133, this.controlBackground.Location.Y);
					this.controlBackground.Size = new Size(2 + this.button2.Width + 2 + this.button1.Width + 2 + this.button0.Width + 2, this.controlBackground.Size.Height);
					this.button2.Location = new Point(2, 2);
					this.button1.Location = new Point(2 + this.button2.Width + 2, 2);
					this.button0.Location = new Point(2 + this.button2.Width + 2 + this.button1.Width + 2, 2);
					break;
			}
		}

		/// <summary>
		/// Measures the bold title and the message at a trial width of 300 and turns the area they
		/// need, margins included, into a width near a 1.62 ratio. It then measures again at that
		/// width to get the height, and finally enlarges the box for the minimum content width and
		/// the minimum height.
		/// </summary>
		private void SetMessageAreaDimensions(string title, string message, string details)
		{
			Graphics g = null;

			try
			{
				g = this.CreateGraphics();
				StringFormat sf = (StringFormat) StringFormat.GenericTypographic.Clone();
				sf.LineAlignment = StringAlignment.Center;
				SizeF mesSizeF = new SizeF(0.0f, 0.0f);
				Font boldFont = new Font(this.richTextBoxMessage.Font, FontStyle.Bold);

				if (title.Length > 0)
				{
					// measure size of boldFont set title
					mesSizeF = g.MeasureString(title, boldFont, 300, sf);
					// The leading newline accounts for the blank line that separates the title
					// from the message in the text box.
					message = "\n" + message;
				}
				SizeF finalSizeF = g.MeasureString(message, richTextBoxMessage.Font, 300, sf);
				// The width is at least the wider of the two texts and the title bar's preferred
				// minimal size.
				finalSizeF.Width = Math.Max(Math.Max(mesSizeF.Width, finalSizeF.Width), titlebarControl.PreferredMinimalSize);
				finalSizeF.Height += mesSizeF.Height;
				// The area is the whole form's area, so GetWidth has to take the horizontal
				// margins back off.
				float totalarea = (finalSizeF.Height + (float) this.TopOffset + this.BottomMessageOffset) *
				                  (finalSizeF.Width + (float) this.LeftOffset + this.RightOffset);
				this.messageBoxWidth = this.GetWidth(totalarea);
				mesSizeF = new SizeF(0.0f, 0.0f);
				if (title.Length > 0)
				{
					mesSizeF = g.MeasureString(title, boldFont, messageBoxWidth, sf);
				}
				boldFont.Dispose();
				// Measured again at the chosen width, so the height matches the wrapping the text
				// box will use.
				finalSizeF = g.MeasureString(message, richTextBoxMessage.Font, messageBoxWidth, sf);

				this.messageBoxHeight = (int)Math.Ceiling(mesSizeF.Height + finalSizeF.Height);
				sf.Dispose();
				// update the size of this dialog, it is at least allowed to be as wide as the the details box
				// it might need to be enlarged even further for buttons, but this is left to the inside
				// workings of the messageboxform
				int minWidth = GetMinMessageWidth(details, g);
				if (minWidth > this.messageBoxWidth)
				{
					// With a minimum of 500 against 363: the extra 137 divided by 1.62 rounds to
					// 85, and the integer half, 42, is added both to the height and to TopOffset.
					int deltaDt = minWidth - this.messageBoxWidth;
					int deltaDh = (int)Math.Round((double)deltaDt / 1.62);
					this.messageBoxWidth = minWidth;
					this.messageBoxHeight += deltaDh / 2;
					this.TopOffset += deltaDh / 2;
				}
				if (this.MessageBoxMinHeight > this.messageBoxHeight)
				{
					// With a height of 20 against the minimum of 30: the missing 10 times 1.62
					// rounds to 16 more pixels of width.
					int deltaBh = this.MessageBoxMinHeight - this.messageBoxHeight;
					int deltaBw = (int)Math.Round((double)deltaBh * 1.62);
					this.messageBoxWidth += deltaBw;
					this.messageBoxHeight = this.MessageBoxMinHeight;
				}
			}
			finally
			{
				if (g != null)
				{
					g.Dispose();
				}
			}
		}

		/// <summary>
		/// Returns the width of a rectangle with ratio 1.62 and the given area, minus the side
		/// margins. For an area of 100000 with margins totalling 40, the square root of 162000 is
		/// 402.49, which less 40 rounds up to 363.
		/// </summary>
		private int GetWidth(float totalarea)
		{
			return (int) Math.Ceiling(Math.Sqrt(1.62*totalarea) - (this.LeftOffset + this.RightOffset));
		}

		/// <summary>
		/// Adds the widths of everything in the bottom row: the details button plus 10, each
		/// visible check box's text, and the buttons.
		/// </summary>
		private int GetMinMessageWidth(string details, Graphics g)
		{
			int detailsWidth = 0;
			if (details.Length > 0)
			{
				detailsWidth = this.buttonDetails.Width + 10;
			}

			// calculate checkbox size based on the text length
			int checkBoxWidth = 0;
			if (this.cbDontAsk.Text.Length > 0)
			{
				SizeF checkSizeF = g.MeasureString(this.cbDontAsk.Text, this.cbDontAsk.Font);
				checkBoxWidth = (int)checkSizeF.Width;
			}

			int cbSendErrorWidth = 0;
			if (this.cbSendError.Text.Length > 0)
			{
				// The text follows the box, 20 pixels with its gap.
				int xw = (int)g.MeasureString(this.cbSendError.Text, this.cbSendError.Font).Width;
				cbSendErrorWidth = xw + 20;
			}

			// Every button is counted at button0's width, with 9 pixels between neighbours. Two
			// buttons 75 wide take 150 plus 9, which is 159.
			int buttonSeperatorWidth = Math.Max(0, 9 * (this.userButtons - 1));
			int minMessageWidth = detailsWidth + checkBoxWidth + cbSendErrorWidth
			                      + this.userButtons * this.button0.Width
			                      + buttonSeperatorWidth;
			return minMessageWidth;
		}

		/// <summary>
		/// Derives the form size from the margins and the message area. An open details box adds
		/// the padding, its full 300-pixel height and the bottom margin below it.
		/// </summary>
		private void SetFormDimensions(bool showDetails)
		{
			this.Width = this.LeftOffset + this.messageBoxWidth + this.RightOffset;
			if (showDetails)
			{
				this.Height = this.TopOffset + this.messageBoxHeight + this.DetailsBoxPadding + this.DetailsboxHeight + this.BottomDetailsOffset;
			}
			else
			{
				this.Height = this.TopOffset + this.messageBoxHeight + this.BottomMessageOffset;
			}
		}

		/// <summary>
		/// Does nothing once the form is disposed. Otherwise it stores the result the button
		/// reported and closes the form.
		/// </summary>
		private void OnMessageBoxFormCallback(DialogResult result, MessageBoxForm mb, object theArgs)
		{
			if (this.disposed)
			{
				return;
			}
			this.DialogResult = result;
			this.Close();
		}

		protected override void OnActivated(EventArgs e)
		{
			if (this.disposed)
			{
				return;
			}
			// The sidebar is drawn dimmed while the form is inactive and undimmed while it is
			// active.
			this.sideBarControl.Dimmed = false;
			base.OnActivated(e);
		}

		protected override void OnDeactivate(EventArgs e)
		{
			if (!this.disposed)
			{
				this.sideBarControl.Dimmed = true;
			}
			base.OnDeactivate(e);
		}

		/// <summary>
		/// The sidebar's close button, and the timer, close the form as a non-button close, so
		/// OnClosing then fakes a click on the cancel button.
		/// </summary>
		private void OnSideBarCloseClicked()
		{
			if (this.disposed)
			{
				return;
			}
			this.userButtonClicked = false;
			this.Close();
		}

		/// <summary>
		/// Toggles the details box. Only while it is open can the form be resized through the
		/// sidebar, and the box is placed below the message's current bottom at full height.
		/// </summary>
		private void OnShowDetailsClicked(object sender, EventArgs e)
		{
			if (this.disposed)
			{
				return;
			}
			ResourceManager resManager = new ResourceManager("SyriFen.Controls.Messages",Assembly.GetExecutingAssembly());
			if (this.detailsOpen)
			{
				this.detailsOpen = false;
				this.SetFormDimensions(false);
				this.buttonDetails.Text = LocalizationHelper.LoadString("showdetails", resManager);
				this.sideBarControl.Resizable = false;
				this.textBoxDetails.Visible = false;
			}
			else
			{
				this.detailsOpen = true;
				this.SetFormDimensions(true);
				this.buttonDetails.Text = LocalizationHelper.LoadString("hidedetails", resManager);
				this.sideBarControl.Resizable = true;
				this.textBoxDetails.Visible = true;
				this.textBoxDetails.Height = this.DetailsboxHeight;
				this.textBoxDetails.Location = new Point(this.textBoxDetails.Location.X,
					this.richTextBoxMessage.Bottom + this.DetailsBoxPadding);
			}
		}

		/// <summary>
		/// Records the click, takes the result from the clicked button and passes it to the
		/// callback with this form and args.
		/// </summary>
		private void OnButtonClick(Object sender, EventArgs e)
		{
			this.userButtonClicked = true;
			this.DialogResult = ((ButtonControl)sender).DialogResult;
			this.callBack(((ButtonControl)sender).DialogResult, this, this.args);
		}

		/// <summary>
		/// A close that did not come from a button is sent through OnButtonClick as a click on
		/// CancelButton, so the callback still hears a result. For example, a timeout on
		/// DoShowMessageWithTimeout reports OK.
		/// </summary>
		protected override void OnClosing(CancelEventArgs e)
		{
			if (!this.userButtonClicked && this.CancelButton != null)
			{
				OnButtonClick(this.CancelButton, EventArgs.Empty);
			}
			base.OnClosing(e);
		}

		/// <summary>
		/// Every change of bounds, including the user's resize while the details are open, is kept
		/// at or above the content's minimum size. With the details open, the details box may
		/// shrink to DetailsBoxMinHeight, which is 100.
		/// </summary>
		protected override void SetBoundsCore(int x, int y, int width, int height, BoundsSpecified specified)
		{
			if (this.disposed)
			{
				return;
			}
			if (width < this.messageBoxWidth + this.LeftOffset + this.RightOffset)
			{
				width = this.messageBoxWidth + this.LeftOffset + this.RightOffset;
			}
			if (this.detailsOpen)
			{
				if (height < this.TopOffset + this.richTextBoxMessage.Height + this.DetailsBoxPadding
				    + this.DetailsBoxMinHeight + this.BottomDetailsOffset)
				{
					height = this.TopOffset + this.richTextBoxMessage.Height + this.DetailsBoxPadding
					         + this.DetailsBoxMinHeight + this.BottomDetailsOffset;
				}
			}
			else if (height < this.TopOffset + this.richTextBoxMessage.Height + this.BottomMessageOffset)
			{
				height = this.TopOffset + this.richTextBoxMessage.Height + this.BottomMessageOffset;
			}
			base.SetBoundsCore(x, y, width, height, specified);
		}

		/// <summary>
		/// These two handlers keep the fields behind DontAsk and SendReport in step with the check
		/// boxes.
		/// </summary>
		private void OnDontAskCheckedChanged(object sender, EventArgs e)
		{
			this.dontask = this.cbDontAsk.Checked;
		}

		private void OnSendReportCheckedChanged(object sender, EventArgs e)
		{
			this.sendreport = this.cbSendError.Checked;
		}

		/// <summary>
		/// Runs on AppColors.Changed; it reapplies the theme colors to the message box and repaints
		/// the form with its children.
		/// </summary>
		[OneWay]
		private void StockPaintObjects_Changed()
		{
			if (this.disposed)
			{
				return;
			}
			this.richTextBoxMessage.ForeColor = AppColors.FlatControl.Text.Color;
			this.richTextBoxMessage.BackColor = AppColors.FlatArea.Basis.Color;
			this.Invalidate(true);
		}

		/// <summary>
		/// Looks up ActionListService in the service registry and runs its ShowHelp action with
		/// this dialog's help string.
		/// </summary>
		protected override void OnHelpRequested(HelpEventArgs hevent)
		{
			if (this.disposed)
			{
				return;
			}
			ActionListService cmdSet = (ActionListService) App.ServiceRegistry.Lookup(typeof (ActionListService).FullName);
			cmdSet.ExecuteAction(@"ShowHelp", this, new object[] {this.helpString});
			base.OnHelpRequested(hevent);
		}

		/// <summary>
		/// In right-to-left layouts the check boxes are anchored to the bottom-right corner,
		/// otherwise to the bottom-left, so they keep the side they start on when the form resizes.
		/// </summary>
		protected override void OnRightToLeftChanged(EventArgs e)
		{
			if (this.RightToLeft == RightToLeft.Yes)
			{
				this.cbDontAsk.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
				this.cbSendError.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
			}
			else
			{
				this.cbDontAsk.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
				this.cbSendError.Anchor = AnchorStyles.Bottom | AnchorStyles.Left;
			}
			base.OnRightToLeftChanged(e);
		}

		/// <summary>
		/// Stops the timer so it acts only once, then closes the form the same way as the sidebar's
		/// close button.
		/// </summary>
		private void OnTimerTick(object sender, EventArgs e)
		{
			this.timer.Stop();
			this.timer.Enabled = false;
			this.OnSideBarCloseClicked();
		}
	}
}

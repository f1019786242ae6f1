/*
 * A borderless dialog that creates or edits one quick-conference entry. The constructor fills the
 * fields from the given meeting and chooses the new or edit title from its ID. OK builds a fresh
 * meeting from the fields and keeps only the credentials that match the moderator checkbox. It
 * skips saving when an edit changed nothing; otherwise the settings service validates and stores
 * the meeting. A validation error focuses the offending field and shows a warning box, and
 * activation then forwards to that box while it stays visible.
 */
namespace SyriFen.YA3.QuickConference
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.Runtime.Remoting.Messaging;

	using SyriFen.Framework;
	using SyriFen.Library;
	using SyriFen.Controls;
	using ResourceHelper = SyriFen.YA3.ResourceHelper; // SyriFen.Controls has an internal ResourceHelper of its own
	using SyriFen.Controls.Library;

	public class QCConferenceWindow : System.Windows.Forms.Form
	{
		#region Private Member Variables

		private readonly QCSettingsService qcSrv;
		private readonly QCMeeting meeting;
		private readonly bool editMode;
		/// <summary>
		/// Holds the last warning box from PromptError, so that OnActivated can bring it forward
		/// instead of this form.
		/// </summary>
		private System.Windows.Forms.Form dialog = null;
		/// <summary>
		/// Set at the start of Dispose so that OnHelpRequested does nothing once teardown has
		/// begun.
		/// </summary>
		private bool disposed = false;

		private SyriFen.Controls.SideBarControl sideBarControl1;
		private SyriFen.Controls.TitlebarControl titlebarControl1;
		private SyriFen.Controls.GradientPanel gradientPanel1;
		private SyriFen.Controls.DialogBackgroundControl dialogBackgroundControl1;
		private SyriFen.Controls.ControlBackground controlBackground1;
		private SyriFen.Controls.ButtonControl buttonControl1;
		private SyriFen.Controls.ButtonControl buttonControl2;
		private SyriFen.Controls.DialogInnerPanel dialogInnerPanel1;
		private SyriFen.Controls.DialogInnerPanel dialogInnerPanel2;
		private SyriFen.Controls.TextBoxControl textBoxModeratorPIN;
		private SyriFen.Controls.TextBoxControl textBoxModeratorURL;
		private SyriFen.Controls.CheckBoxControl checkBoxJoinAsModerator;
		private SyriFen.Controls.TextBoxControl textBoxAccessPIN;
		private SyriFen.Controls.TextBoxControl textBoxBridgeNumber;
		private SyriFen.Controls.TextBoxControl textBoxAccessNumber;
		private SyriFen.Controls.TextBoxControl textBoxName;
		private SyriFen.Controls.EllipsisLabel ellipsisModeratorPIN;
		private SyriFen.Controls.EllipsisLabel ellipsisModeratorURL;
		private SyriFen.Controls.EllipsisLabel ellipsisAccessPIN;
		private SyriFen.Controls.EllipsisLabel ellipsisBridgeNumber;
		private SyriFen.Controls.EllipsisLabel ellipsisAccessNumber;
		private SyriFen.Controls.EllipsisLabel ellipsisName;
		private readonly System.ComponentModel.Container components = null;

		#endregion

		#region Constructor

		public QCConferenceWindow(QCMeeting meeting)
		{
			InitializeComponent();

			Location = new Point(120, 80);
			this.meeting = meeting;
			// A null meeting or an ID of -1 means a new entry. For example, a meeting with ID 5
			// gets the edit title, and OnOkClicked carries ID 5 into the saved copy.
			editMode = (meeting != null) && (meeting.ID != -1);
			if( editMode )
				Text = titlebarControl1.Text = LocalizationHelper.LoadString( "rc_qc_editquickconference", ResourceHelper.GetResourceManager() );
			else
				Text = titlebarControl1.Text = LocalizationHelper.LoadString( "rc_qc_newquickconference", ResourceHelper.GetResourceManager() );

			if( meeting != null )
			{
				try
				{
					SuspendLayout();

					textBoxName.Text = meeting.Name ?? string.Empty;
					textBoxAccessNumber.Text = meeting.AccessNumber ?? string.Empty;
					textBoxBridgeNumber.Text = meeting.BridgeNumber ?? string.Empty;
					textBoxAccessPIN.Text = meeting.AccessPIN ?? string.Empty;
					// The moderator PIN and URL are only shown for a moderator meeting, matching
					// OnOkClicked, which blanks them otherwise.
					textBoxModeratorPIN.Text = (meeting.JoinAsModerator && meeting.ModeratorPIN != null) ? meeting.ModeratorPIN : string.Empty;
					textBoxModeratorURL.Text = (meeting.JoinAsModerator && meeting.ModeratorURL != null) ? meeting.ModeratorURL : string.Empty;
					checkBoxJoinAsModerator.Checked = meeting.JoinAsModerator;
				}
				finally
				{
					ResumeLayout();
				}
			}

			textBoxName.Focus();

			// Used only by OnOkClicked, to validate and store the edited meeting.
			qcSrv = (QCSettingsService)App.ServiceRegistry.Lookup(typeof(QCSettingsService).FullName);

			AppColors.Changed += new MethodInvoker(OnStockPaintObjectsChanged);
		}

		#endregion

		#region Protected Properies

		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams cp = base.CreateParams;
				// Adds the Win32 WS_SYSMENU and WS_MINIMIZEBOX style bits to the borderless
				// window.
				cp.Style |= 0x000A0000;
				// Clears WS_MAXIMIZEBOX, so the fixed-size dialog cannot be maximized.
				cp.Style &= ~0x00010000;
				return cp;
			}
		}

		#endregion

		#region Protected Methods

		protected override void Dispose( bool disposing )
		{
			disposed = true;

			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}

				// AppColors.Changed is static, so without this step it would keep calling Refresh
				// on a disposed form.
				AppColors.Changed -= new MethodInvoker(OnStockPaintObjectsChanged);
			}
			base.Dispose( disposing );
		}

		protected override void OnActivated(EventArgs e)
		{
			sideBarControl1.Dimmed = false;
			// While a warning box is open, activating this form hands focus to the box and skips
			// the base call, so Activated handlers do not run.
			if (dialog != null && dialog.Visible)
			{
				dialog.Activate();
				return;
			}
			
			base.OnActivated (e);
		}

		protected override void OnDeactivate(EventArgs e)
		{
			sideBarControl1.Dimmed = true;
			base.OnDeactivate (e);
		}

		protected override void OnHelpRequested(HelpEventArgs hevent)
		{
			if (disposed)
				return;

			ActionListService als = (ActionListService) App.ServiceRegistry.Lookup(typeof(ActionListService).FullName);
			if (als != null)
			{
				// Opens the help page for this dialog. If no action list service is registered,
				// only the base handler runs.
				als.ExecuteAction("ShowHelp", this, new object[]{"QuickConfConfig.html"});
			}
			
			base.OnHelpRequested (hevent);
		}

		#endregion

		#region Component Designer generated code
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(QCConferenceWindow));
			this.sideBarControl1 = new SyriFen.Controls.SideBarControl();
			this.titlebarControl1 = new SyriFen.Controls.TitlebarControl();
			this.gradientPanel1 = new SyriFen.Controls.GradientPanel();
			this.controlBackground1 = new SyriFen.Controls.ControlBackground();
			this.buttonControl2 = new SyriFen.Controls.ButtonControl();
			this.buttonControl1 = new SyriFen.Controls.ButtonControl();
			this.dialogBackgroundControl1 = new SyriFen.Controls.DialogBackgroundControl();
			this.dialogInnerPanel2 = new SyriFen.Controls.DialogInnerPanel();
			this.textBoxModeratorPIN = new SyriFen.Controls.TextBoxControl();
			this.ellipsisModeratorPIN = new SyriFen.Controls.EllipsisLabel();
			this.textBoxModeratorURL = new SyriFen.Controls.TextBoxControl();
			this.ellipsisModeratorURL = new SyriFen.Controls.EllipsisLabel();
			this.checkBoxJoinAsModerator = new SyriFen.Controls.CheckBoxControl();
			this.dialogInnerPanel1 = new SyriFen.Controls.DialogInnerPanel();
			this.ellipsisAccessPIN = new SyriFen.Controls.EllipsisLabel();
			this.textBoxAccessPIN = new SyriFen.Controls.TextBoxControl();
			this.ellipsisBridgeNumber = new SyriFen.Controls.EllipsisLabel();
			this.textBoxBridgeNumber = new SyriFen.Controls.TextBoxControl();
			this.textBoxAccessNumber = new SyriFen.Controls.TextBoxControl();
			this.ellipsisAccessNumber = new SyriFen.Controls.EllipsisLabel();
			this.textBoxName = new SyriFen.Controls.TextBoxControl();
			this.ellipsisName = new SyriFen.Controls.EllipsisLabel();
			this.gradientPanel1.SuspendLayout();
			this.controlBackground1.SuspendLayout();
			this.dialogBackgroundControl1.SuspendLayout();
			this.dialogInnerPanel2.SuspendLayout();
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
			this.sideBarControl1.HasMinimizeButton = false;
			this.sideBarControl1.MinimizeButton_ToolTip = "";
			this.sideBarControl1.Name = "sideBarControl1";
			this.sideBarControl1.Resizable = false;
			this.sideBarControl1.TabStop = false;
			this.sideBarControl1.UserMovable = true;
			this.sideBarControl1.CloseButtonClick += new SyriFen.Controls.SideBarControl.SideBarButtonClickHandler(this.OnCloseButtonClicked);
			// 
			// titlebarControl1
			// 
			this.titlebarControl1.BackColor = System.Drawing.SystemColors.Control;
			resources.ApplyResources(this.titlebarControl1, "titlebarControl1");
			this.titlebarControl1.LogoImage = ((System.Drawing.Image)(resources.GetObject("titlebarControl1.LogoImage")));
			this.titlebarControl1.Name = "titlebarControl1";
			this.titlebarControl1.TabStop = false;
			// 
			// gradientPanel1
			// 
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
			// controlBackground1
			// 
			resources.ApplyResources(this.controlBackground1, "controlBackground1");
			this.controlBackground1.Controls.Add(this.buttonControl2);
			this.controlBackground1.Controls.Add(this.buttonControl1);
			this.controlBackground1.Name = "controlBackground1";
			// 
			// buttonControl2
			// 
			this.buttonControl2.BackColor = System.Drawing.SystemColors.Control;
			this.buttonControl2.DialogResult = System.Windows.Forms.DialogResult.None;
			this.buttonControl2.Image = null;
			resources.ApplyResources(this.buttonControl2, "buttonControl2");
			this.buttonControl2.Look = SyriFen.Controls.ButtonLookStyle.Metallic;
			this.buttonControl2.Name = "buttonControl2";
			this.buttonControl2.TabStop = false;
			this.buttonControl2.Click += new System.EventHandler(this.OnCancelClick);
			// 
			// buttonControl1
			// 
			this.buttonControl1.BackColor = System.Drawing.SystemColors.Control;
			this.buttonControl1.DialogResult = System.Windows.Forms.DialogResult.None;
			this.buttonControl1.Image = null;
			resources.ApplyResources(this.buttonControl1, "buttonControl1");
			this.buttonControl1.Look = SyriFen.Controls.ButtonLookStyle.Metallic;
			this.buttonControl1.Name = "buttonControl1";
			this.buttonControl1.TabStop = false;
			this.buttonControl1.Click += new System.EventHandler(this.OnOkClicked);
			// 
			// dialogBackgroundControl1
			// 
			resources.ApplyResources(this.dialogBackgroundControl1, "dialogBackgroundControl1");
			this.dialogBackgroundControl1.Controls.Add(this.dialogInnerPanel2);
			this.dialogBackgroundControl1.Controls.Add(this.dialogInnerPanel1);
			this.dialogBackgroundControl1.Dark = false;
			this.dialogBackgroundControl1.Name = "dialogBackgroundControl1";
			// 
			// dialogInnerPanel2
			// 
			this.dialogInnerPanel2.Controls.Add(this.textBoxModeratorPIN);
			this.dialogInnerPanel2.Controls.Add(this.ellipsisModeratorPIN);
			this.dialogInnerPanel2.Controls.Add(this.textBoxModeratorURL);
			this.dialogInnerPanel2.Controls.Add(this.ellipsisModeratorURL);
			this.dialogInnerPanel2.Controls.Add(this.checkBoxJoinAsModerator);
			this.dialogInnerPanel2.CurveHeight = 5;
			resources.ApplyResources(this.dialogInnerPanel2, "dialogInnerPanel2");
			this.dialogInnerPanel2.Name = "dialogInnerPanel2";
			// 
			// textBoxModeratorPIN
			// 
			resources.ApplyResources(this.textBoxModeratorPIN, "textBoxModeratorPIN");
			this.textBoxModeratorPIN.Name = "textBoxModeratorPIN";
			// 
			// ellipsisModeratorPIN
			// 
			resources.ApplyResources(this.ellipsisModeratorPIN, "ellipsisModeratorPIN");
			this.ellipsisModeratorPIN.Name = "ellipsisModeratorPIN";
			this.ellipsisModeratorPIN.WordWrap = false;
			// 
			// textBoxModeratorURL
			// 
			resources.ApplyResources(this.textBoxModeratorURL, "textBoxModeratorURL");
			this.textBoxModeratorURL.Name = "textBoxModeratorURL";
			// 
			// ellipsisModeratorURL
			// 
			resources.ApplyResources(this.ellipsisModeratorURL, "ellipsisModeratorURL");
			this.ellipsisModeratorURL.Name = "ellipsisModeratorURL";
			this.ellipsisModeratorURL.WordWrap = false;
			// 
			// checkBoxJoinAsModerator
			// 
			this.checkBoxJoinAsModerator.ForeColor = System.Drawing.SystemColors.ControlText;
			resources.ApplyResources(this.checkBoxJoinAsModerator, "checkBoxJoinAsModerator");
			this.checkBoxJoinAsModerator.Name = "checkBoxJoinAsModerator";
			this.checkBoxJoinAsModerator.CheckedChanged += new System.EventHandler(this.OnJoinAsModeratorChanged);
			// 
			// dialogInnerPanel1
			// 
			this.dialogInnerPanel1.Controls.Add(this.ellipsisAccessPIN);
			this.dialogInnerPanel1.Controls.Add(this.textBoxAccessPIN);
			this.dialogInnerPanel1.Controls.Add(this.ellipsisBridgeNumber);
			this.dialogInnerPanel1.Controls.Add(this.textBoxBridgeNumber);
			this.dialogInnerPanel1.Controls.Add(this.textBoxAccessNumber);
			this.dialogInnerPanel1.Controls.Add(this.ellipsisAccessNumber);
			this.dialogInnerPanel1.Controls.Add(this.textBoxName);
			this.dialogInnerPanel1.Controls.Add(this.ellipsisName);
			this.dialogInnerPanel1.CurveHeight = 5;
			resources.ApplyResources(this.dialogInnerPanel1, "dialogInnerPanel1");
			this.dialogInnerPanel1.Name = "dialogInnerPanel1";
			// 
			// ellipsisAccessPIN
			// 
			resources.ApplyResources(this.ellipsisAccessPIN, "ellipsisAccessPIN");
			this.ellipsisAccessPIN.Name = "ellipsisAccessPIN";
			this.ellipsisAccessPIN.WordWrap = false;
			// 
			// textBoxAccessPIN
			// 
			resources.ApplyResources(this.textBoxAccessPIN, "textBoxAccessPIN");
			this.textBoxAccessPIN.Name = "textBoxAccessPIN";
			// 
			// ellipsisBridgeNumber
			// 
			resources.ApplyResources(this.ellipsisBridgeNumber, "ellipsisBridgeNumber");
			this.ellipsisBridgeNumber.Name = "ellipsisBridgeNumber";
			this.ellipsisBridgeNumber.WordWrap = false;
			// 
			// textBoxBridgeNumber
			// 
			resources.ApplyResources(this.textBoxBridgeNumber, "textBoxBridgeNumber");
			this.textBoxBridgeNumber.Name = "textBoxBridgeNumber";
			this.textBoxBridgeNumber.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.textBoxBridgeNumber_KeyPress);
			// 
			// textBoxAccessNumber
			// 
			resources.ApplyResources(this.textBoxAccessNumber, "textBoxAccessNumber");
			this.textBoxAccessNumber.Name = "textBoxAccessNumber";
			// 
			// ellipsisAccessNumber
			// 
			resources.ApplyResources(this.ellipsisAccessNumber, "ellipsisAccessNumber");
			this.ellipsisAccessNumber.Name = "ellipsisAccessNumber";
			this.ellipsisAccessNumber.WordWrap = false;
			// 
			// textBoxName
			// 
			resources.ApplyResources(this.textBoxName, "textBoxName");
			this.textBoxName.Name = "textBoxName";
			// 
			// ellipsisName
			// 
			resources.ApplyResources(this.ellipsisName, "ellipsisName");
			this.ellipsisName.Name = "ellipsisName";
			this.ellipsisName.WordWrap = false;
			// 
			// QCConferenceWindow
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.gradientPanel1);
			this.Controls.Add(this.sideBarControl1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "QCConferenceWindow";
			this.ShowInTaskbar = false;
			this.gradientPanel1.ResumeLayout(false);
			this.controlBackground1.ResumeLayout(false);
			this.dialogBackgroundControl1.ResumeLayout(false);
			this.dialogInnerPanel2.ResumeLayout(false);
			this.dialogInnerPanel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region Event Handlers

		private void OnCancelClick(object sender, System.EventArgs e)
		{
			OnCloseButtonClicked();
		}

		private void OnCloseButtonClicked()
		{
			Close();
		}

		private void OnOkClicked(object sender, System.EventArgs e)
		{
			// Built as a new object rather than changing the meeting passed in, so
			// ConferenceSettings and the comparison below still see the unedited values.
			QCMeeting	qcMeeting = new QCMeeting();

			qcMeeting.Name = textBoxName.Text;
			qcMeeting.AccessNumber = textBoxAccessNumber.Text;
			qcMeeting.BridgeNumber = textBoxBridgeNumber.Text;
			qcMeeting.JoinAsModerator = checkBoxJoinAsModerator.Checked;

			// A moderator meeting keeps only the moderator PIN and URL; any other meeting keeps
			// only the access PIN.
			if( qcMeeting.JoinAsModerator )
			{
				qcMeeting.AccessPIN = string.Empty;
				qcMeeting.ModeratorPIN = textBoxModeratorPIN.Text;
				qcMeeting.ModeratorURL = textBoxModeratorURL.Text;
			}
			else
			{
				qcMeeting.AccessPIN = textBoxAccessPIN.Text;
				qcMeeting.ModeratorPIN = string.Empty;
				qcMeeting.ModeratorURL = string.Empty;
			}

			if( editMode )
			{
				qcMeeting.ID = meeting.ID;
				// CompareTo returning 0 means nothing changed, so the window closes without
				// validating or saving.
				if( meeting.CompareTo( qcMeeting ) == 0 )
				{
					Close();
					return;
				}
			}				

			ErrorType et = qcSrv.ValidateQCMeeting( qcMeeting );
			if( et == ErrorType.None )
			{
				// The meeting is passed as a one-element array.
				qcSrv.SetQCMeetings( new QCMeeting[] { qcMeeting } );
				Close();	// close the window
			}
			else
			{
				PromptError( et );
			}
		}

		private void PromptError( ErrorType et )
		{
			// The resource key comes from the enum name in lower case; for example, EmptyQCName
			// gives "rs_qc_emptyqcname". Error types not named in the switch leave the focus where
			// it is.
			string value	= "rs_qc_" + et.ToString().ToLower();
			switch( et )
			{
				case ErrorType.EmptyQCName:
				case ErrorType.DuplicatedQCName:
				case ErrorType.NameTooLong:
					textBoxName.Focus();
					break;
				case ErrorType.EmptyAccessNumber:
				case ErrorType.InvalidAccessNumber:
					textBoxAccessNumber.Focus();
					break;
				case ErrorType.EmptyBridgeNumber:
					textBoxBridgeNumber.Focus();
					break;
				case ErrorType.InvalidAccessPin:
					textBoxAccessPIN.Focus();
					break;
				case ErrorType.EmptyModeratorPin:
				case ErrorType.InvalidModeratorPin:
					textBoxModeratorPIN.Focus();
					break;
				case ErrorType.InvalidModeratorUrl:
					textBoxModeratorURL.Focus();
					break;
			}

			SyriFen.Controls.MessageBoxForm dlg = SyriFen.Controls.MessageHelper.ShowMessage( "warninguppercase", "warninguppercase", value, string.Empty, string.Empty, ResourceHelper.GetResourceManager() );

			// Kept so that OnActivated can redirect to the warning box while it stays visible.
			dialog = dlg;
		}

		private void OnJoinAsModeratorChanged(object sender, System.EventArgs e)
		{
			if( checkBoxJoinAsModerator.Checked )	// join as moderator
			{
				ellipsisAccessPIN.Enabled = textBoxAccessPIN.Enabled = false;
				ellipsisModeratorPIN.Enabled = ellipsisModeratorURL.Enabled = textBoxModeratorPIN.Enabled = textBoxModeratorURL.Enabled = true;
			}
			else
			{
				ellipsisAccessPIN.Enabled = textBoxAccessPIN.Enabled = true;
				ellipsisModeratorPIN.Enabled = ellipsisModeratorURL.Enabled = textBoxModeratorPIN.Enabled = textBoxModeratorURL.Enabled = false;
			}

			// Repaints at once, so the enabled and disabled states show without waiting for the
			// message queue.
			Update();
		}

		[OneWay]
		private void OnStockPaintObjectsChanged()
		{
			// Repaints the whole form and its children so that they pick up the changed
			// application colors.
			Refresh();
		}

		private void textBoxBridgeNumber_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			// Allows digits 0 to 9, backspace (8), '*' and '#'. Any other key, such as '-', is
			// marked handled and never reaches the text box.
			if( ( e.KeyChar < '0' || e.KeyChar > '9' ) && e.KeyChar != 8 && e.KeyChar != '*' && e.KeyChar != '#' )
				e.Handled = true;
		}

		#endregion

		#region Public Properties

		/// <summary>
		/// Returns the meeting given to the constructor, which may be null, not the copy that OK
		/// saves.
		/// </summary>
		public QCMeeting ConferenceSettings
		{
			get
			{
				return meeting;
			}
		}

		#endregion
	}
}

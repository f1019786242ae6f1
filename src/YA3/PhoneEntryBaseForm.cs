using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using SyriFen.Contacts;
using SyriFen.Controls;
using SyriFen.Controls.Library;
using SyriFen.Framework;
using SyriFen.Library;
using SyriFen.YA3.Acceleration;

namespace SyriFen.YA3
{
	public class PhoneEntryBaseForm : System.Windows.Forms.Form
	{

		#region Event Setup
		public event PhoneEntryClosedEventHandler PhoneEntryClosed;
		#endregion Event Setup

		#region Properties Get/Set
		public string Caption
		{
			set
			{
				if ( value != null )
				{
					this.Text = value;
					this.titleBar.Text = value;
				}
			}
		}

		/// <summary>
		/// Sets/gets the current user input text.
		/// </summary>
		public string InputText
		{
			get { return inputComboBox.Text; }
			set
			{
				inputComboBox.Text = value;
			}
		}

		/// <summary>
		/// Passes on the store key propertie to the inputBox
		/// </summary>
		public string StoreKey
		{
			get { return this.inputComboBox.StoreKey; }
			set
			{
				if ( value == null )
					inputComboBox.StoreKey = "";
				else
					inputComboBox.StoreKey = value;
			}
		}

		/// <summary>
		/// The helpfile to be shown
		/// </summary>
		public string HelpString
		{
			get { return helpstring; }
			set
			{
				if ( value != null )
				{
					helpstring = value;
				}
				else
				{
					helpstring = string.Empty;
				}
			}
		}

		private string helpstring = string.Empty;
		#endregion Properties Get/Set

		#region Ctor / Dtor
		public PhoneEntryBaseForm()
		{
			InitializeComponent();
			this.Icon = SyriFen.Framework.App.AppIcon;

			this.instructionsLabel.Font = AppFonts.TextFont;

			// The designer value is replaced here so the dropdown always matches the width of the
			// box after resources have been applied.
			inputComboBox.DropDownWidth = inputComboBox.Width;

			AppColors.Changed += new MethodInvoker( StockPaintObjects_Changed );

			// Called once so the colours are right from the start and do not wait for the first
			// AppColors change.
			StockPaintObjects_Changed();
		}

		protected override void Dispose(bool disposing)
		{
			disposed = true;

			if(disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}
				// AppColors is shared and would otherwise keep this form alive through the
				// handler.
				AppColors.Changed -= new MethodInvoker( StockPaintObjects_Changed );

			}

			base.Dispose(disposing);

		}
		#endregion Ctor / Dtor

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PhoneEntryBaseForm));
            this.sideBar = new SyriFen.Controls.SideBarControl();
            this.titleBar = new SyriFen.Controls.TitlebarControl();
            this.gradientPanel = new SyriFen.Controls.GradientPanel();
            this.dialogBackground = new SyriFen.Controls.DialogBackgroundControl();
            this.inputComboBox = new YAComboBoxControl();
            this.instructionsLabel = new SyriFen.Controls.FlatLabel();
            this.gradientPanel.SuspendLayout();
            this.dialogBackground.SuspendLayout();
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
            this.sideBar.HasMinimizeButton = false;
            this.sideBar.MinimizeButton_ToolTip = "";
            this.sideBar.Name = "sideBar";
            this.sideBar.Resizable = false;
            this.sideBar.TabStop = false;
            this.sideBar.UserMovable = true;
            this.sideBar.CloseButtonClick += new SyriFen.Controls.SideBarControl.SideBarButtonClickHandler(this.OnSideBarCloseClick);
            // 
            // titleBar
            // 
            this.titleBar.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.titleBar, "titleBar");
            this.titleBar.LogoImage = ((System.Drawing.Image)(resources.GetObject("titleBar.LogoImage")));
            this.titleBar.Name = "titleBar";
            this.titleBar.TabStop = false;
            // 
            // gradientPanel
            // 
            this.gradientPanel.Controls.Add(this.titleBar);
            this.gradientPanel.Controls.Add(this.dialogBackground);
            resources.ApplyResources(this.gradientPanel, "gradientPanel");
            this.gradientPanel.Name = "gradientPanel";
            this.gradientPanel.PanelBorderStyle.Bottom = true;
            this.gradientPanel.PanelBorderStyle.Dark = false;
            this.gradientPanel.PanelBorderStyle.Left = true;
            this.gradientPanel.PanelBorderStyle.Right = true;
            this.gradientPanel.PanelBorderStyle.Top = false;
            // 
            // dialogBackground
            // 
            this.dialogBackground.Controls.Add(this.inputComboBox);
            this.dialogBackground.Controls.Add(this.instructionsLabel);
            this.dialogBackground.Dark = false;
            resources.ApplyResources(this.dialogBackground, "dialogBackground");
            this.dialogBackground.Name = "dialogBackground";
            // 
            // inputComboBox
            // 
            this.inputComboBox.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(248)))), ((int)(((byte)(175)))), ((int)(((byte)(135)))));
            this.inputComboBox.Border = true;
            this.inputComboBox.DialHandler = null;
            this.inputComboBox.DisplayMode = SyriFen.Controls.ComboBoxControlDisplayMode.Short;
            this.inputComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDown;
            this.inputComboBox.DropDownWidth = 197;
            this.inputComboBox.ItemStyle = SyriFen.Controls.ComboBoxItemBackgroundStyle.Metallic;
            resources.ApplyResources(this.inputComboBox, "inputComboBox");
            this.inputComboBox.MaxTextLength = 32767;
            this.inputComboBox.Name = "inputComboBox";
            this.inputComboBox.SelectionStart = 0;
            this.inputComboBox.Style = SyriFen.Controls.ComboBoxControlStyle.Metallic;
            this.inputComboBox.TextAlignment = System.Drawing.StringAlignment.Near;
            this.inputComboBox.TextChanged += new System.EventHandler(this.OnInputTextBoxTextChanged);
            this.inputComboBox.KeyDown += new System.Windows.Forms.KeyEventHandler(this.OnInputTextBoxKeyDownEventHandler);
            // 
            // instructionsLabel
            // 
            resources.ApplyResources(this.instructionsLabel, "instructionsLabel");
            this.instructionsLabel.Name = "instructionsLabel";
            this.instructionsLabel.WordWrap = true;
            // 
            // PhoneEntryBaseForm
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.gradientPanel);
            this.Controls.Add(this.sideBar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "PhoneEntryBaseForm";
            this.gradientPanel.ResumeLayout(false);
            this.dialogBackground.ResumeLayout(false);
            this.ResumeLayout(false);

		}

		protected void AddControlButtons( ref ControlBackground background )
		{
			this.gradientPanel.Controls.Add(background);
		}

		protected void DoCancel(object sender, PhoneEntryClosedEventArgs args)
		{
			// if sideBaseClose event and the user has been interacting with form, do nothing... note:
			//   we are checking the property b/c the form is destroyed w/o firing the sidebaseclose event when a call is made;
			//   we are NOT checking control.disposing property b/c this instance of the form may just be hidden (for
			//   caching/autodialing purposes) and not just disposed
			if ( this.disposed )
			{
				return;
			}

			// keep track of the fact that the user has interacted with the form so we don't close it prematurely
			userButtonClicked = true;

			this.DialogResult = DialogResult.Cancel;

			// hide the form
			this.Hide();
			this.Close();


			if( PhoneEntryClosed != null )
			{
				PhoneEntryClosed.Invoke( sender, args );
			}
		}

		protected void DoCall( object sender, PhoneEntryClosedEventArgs args)
		{
			// if sideBaseClose event and the user has been interacting with form, do nothing... note:
			//   we are checking the property b/c the form is destroyed w/o firing the sidebaseclose event when a call is made;
			//   we are NOT checking control.disposing property b/c this instance of the form may just be hidden (for
			//   caching/autodialing purposes) and not just disposed
			if ( this.disposed )
			{
				return;
			}

			// only input that is a valid phone number can be used to place a call
			if(SyriFen.Text.PhoneParser.IsValidPhone(inputComboBox.Text))
			{
				// keep track of the fact that the user has interacted with the form so we don't close it prematurely
				userButtonClicked = true;

				// The number goes into the dropdown history only after it has been checked as a
				// valid phone number.
				inputComboBox.InsertItemIntoDropdownList();

				this.DialogResult = DialogResult.OK;

				this.Hide();
				this.Close();

				if( PhoneEntryClosed != null )
				{
					PhoneEntryClosed.Invoke( sender, args );
				}
			}
		}

		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams p = base.CreateParams;
				// Adds WS_POPUP and WS_SYSMENU so the borderless window still has a system menu,
				// and so appears with a taskbar menu and Alt+Space.
				p.Style |= 0xA0000;
				// Clears WS_MAXIMIZEBOX so the borderless window can never be maximized, for
				// example by double-clicking it or through the system menu.
				p.Style &= ~0x10000;
				return p;
			}
		}

		protected override void OnActivated(EventArgs e)
		{
			// While the contact chooser is open it keeps the focus; activating this form just
			// brings the chooser forward, and the side bar stays dimmed.
			if( this.modalDialog != null )
			{
				this.modalDialog.Activate();
			}
			else
			{
				this.sideBar.Dimmed = false;
				base.OnActivated (e);
			}
		}

		protected override void OnDeactivate(EventArgs e)
		{
			// Deactivation can arrive while the form is being torn down; after that the side bar
			// must not be touched.
			if ( !this.disposed )
			{
				this.sideBar.Dimmed = true;
			}

			base.OnDeactivate (e);
		}

		protected virtual void OnSideBarCloseClick()
		{
			// if sideBaseClose event and the user has been interacting with form, do nothing... note:
			//   we are checking the property b/c the form is destroyed w/o firing the sidebaseclose event when a call is made;
			//   we are NOT checking control.disposing property b/c this instance of the form may just be hidden (for
			//   caching/autodialing purposes) and not just disposed
			if ( this.disposed )
			{
				return;
			}

			this.DoCancel(this, new PhoneEntryClosedEventArgs(this.inputComboBox.Text));
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			// if the user has not interacted with this form through one of its buttons,
			// don't let it close directly; route the close through the cancel handling
			if( !this.userButtonClicked )
			{
				// The close is always cancelled here; DoCancel sets userButtonClicked and calls
				// Close again, so that second pass goes through and listeners hear of the close
				// only once.
				e.Cancel = true;
				this.DoCancel(this, new PhoneEntryClosedEventArgs(this.inputComboBox.Text));
			}

			base.OnClosing (e);
		}

		protected override void OnHelpRequested(HelpEventArgs hevent)
		{
			if( this.disposed )
			{
				return;
			}

			ActionListService actListSvc = (ActionListService)App.ServiceRegistry.Lookup(typeof(ActionListService).FullName);
			if(actListSvc != null)
			{
				// Help is shown through the registered action service; with no service registered,
				// nothing is shown beyond the base handling.
				actListSvc.ExecuteAction("ShowHelp", this, new object[] { helpstring });
			}
			base.OnHelpRequested (hevent);
		}

		#region Event Handlers
		private void StockPaintObjects_Changed()
		{
			this.inputComboBox.BackColor = AppColors.FlatArea.Basis.Color;

			this.Refresh();
		}

		private void OnContactNumberChooserDialogClosed(object sender, IContact contact, IPhone phone)
		{
			// Unhook the handler before disposing so the chooser keeps no reference to this form,
			// then clear the field so OnActivated stops forwarding to it.
			this.modalDialog.DialogClosed-=new ContactNumberChooserDialog.DialogClosedHandler(this.OnContactNumberChooserDialogClosed);
			this.modalDialog.Dispose();
			this.modalDialog = null;
			this.sideBar.Dimmed = false;
		}
			
		private void OnActivated(object sender, EventArgs e)
		{
			if( this.modalDialog != null )
			{
				this.modalDialog.Activate();
			}
			else
			{
				this.sideBar.Dimmed = false;
			}
		}

		private void OnDeactivate(object sender, EventArgs e)
		{
			this.sideBar.Dimmed = true;
		}

		#endregion Event Handlers

		// Event handler for any stuff that needs to be setup based on user input in the input text box
		virtual protected void InputChanged()
		{}

		#region Keyboard being typed event handler
		private void OnInputTextBoxTextChanged(object sender, System.EventArgs e)
		{
			InputChanged();
		}
		#endregion Keyboard being typed event handler

		#region KeyboardDown/Pad click event handler
		virtual protected void OnInputTextBoxKeyDownEventHandler(object sender, System.Windows.Forms.KeyEventArgs e)
		{}
		#endregion KeyboardDown/Pad click event handler

		#region Members that need to be initialized by subclasses
		/// <summary>
		/// Stays false until DoCancel gets past its disposed check or DoCall is given a valid
		/// number; while it is false, every close is sent through DoCancel.
		/// </summary>
		protected bool userButtonClicked;
		#endregion Members that need to be initialized by subclasses

		#region Members

		private SideBarControl		sideBar;
		private TitlebarControl		titleBar;
		protected GradientPanel	gradientPanel;
		internal DialogBackgroundControl dialogBackground;
		private FlatLabel				instructionsLabel;

		#endregion Members

		private bool disposed = false;
		private ContactNumberChooserDialog modalDialog;
		internal YAComboBoxControl inputComboBox;
		private System.ComponentModel.Container components = null;

	}
}

namespace SyriFen.YA3.CommunicationWindow
{

	public class TransConfPhoneEntryForm : PhoneEntryBaseForm, IAccelerate
	{
          
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private readonly System.ComponentModel.IContainer components;

          private ButtonControl cancelButton;
          private ButtonControl consultButton;
          private bool consultInitStatus;
          private ButtonControl transConfButton;
          private bool transConfInitStatus;
          private ControlBackground controlBackground1;
          
		public string TranConfButtonText
		{
			get
			{
				return this.transConfButton.Text;
			}
			set
			{
				if ( value != null )
				{
					this.transConfButton.Text = value;
				}
				else
				{
					this.transConfButton.Text = "";
				}
			}
		}

		public bool TransConfButtonStatus
		{
			get
			{
				return this.transConfButton.Enabled;
			}
			set
			{
				this.transConfButton.Enabled = value;
			}
		}


		/// <summary>
		/// Over riding show in order to initialize the button enable settings.
		/// </summary>
		public new void Show()
		{
			// Only the first Show records the designer enable states and turns the buttons off, so
			// a form that is hidden and shown again keeps the state its input gave it.
			if ( this.firstShow == true )
			{
				this.firstShow = false;
				// store button initial statuses
				this.transConfInitStatus = this.transConfButton.Enabled;
				this.consultInitStatus = this.consultButton.Enabled;

				// disable the buttons
				this.transConfButton.Enabled = false;
				this.consultButton.Enabled = false;
			}

			// the PhoneEntryForm's show code
			base.Show();
		}

		private bool firstShow = true;


		public TransConfPhoneEntryForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			this.Icon = SyriFen.Framework.App.AppIcon;
			// Enter on the form runs the transfer/conference action; Escape runs cancel.
			this.AcceptButton = this.transConfButton;
			
			this.CancelButton = this.cancelButton;
			

			// The button strip is placed in the base form's gradient panel so it lies out with the
			// dialog body.
			this.AddControlButtons( ref this.controlBackground1 );

			this.HelpString = @"Transfer.html";

		}


		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && (components != null) )
			{
				components.Dispose();
			}
			base.Dispose( disposing );
		}

		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TransConfPhoneEntryForm));
            this.controlBackground1 = new SyriFen.Controls.ControlBackground();
            this.transConfButton = new SyriFen.Controls.ButtonControl();
            this.consultButton = new SyriFen.Controls.ButtonControl();
            this.cancelButton = new SyriFen.Controls.ButtonControl();
            this.gradientPanel.SuspendLayout();
            this.controlBackground1.SuspendLayout();
            this.SuspendLayout();
            // 
            // gradientPanel
            // 
            this.gradientPanel.Controls.Add(this.controlBackground1);
            resources.ApplyResources(this.gradientPanel, "gradientPanel");
            this.gradientPanel.Name = "gradientPanel";
            this.gradientPanel.PanelBorderStyle.Bottom = true;
            this.gradientPanel.PanelBorderStyle.Dark = false;
            this.gradientPanel.PanelBorderStyle.Left = true;
            this.gradientPanel.PanelBorderStyle.Right = true;
            this.gradientPanel.PanelBorderStyle.Top = false;
            this.gradientPanel.Controls.SetChildIndex(this.controlBackground1, 0);
            // 
            // controlBackground1
            // 
            resources.ApplyResources(this.controlBackground1, "controlBackground1");
            this.controlBackground1.BackColor = System.Drawing.SystemColors.Control;
            this.controlBackground1.Controls.Add(this.transConfButton);
            this.controlBackground1.Controls.Add(this.consultButton);
            this.controlBackground1.Controls.Add(this.cancelButton);
            this.controlBackground1.Name = "controlBackground1";
            // 
            // transConfButton
            // 
            this.transConfButton.BackColor = System.Drawing.Color.Transparent;
            this.transConfButton.DialogResult = System.Windows.Forms.DialogResult.None;
            this.transConfButton.Image = null;
            resources.ApplyResources(this.transConfButton, "transConfButton");
            this.transConfButton.Look = SyriFen.Controls.ButtonLookStyle.Flat;
            this.transConfButton.Name = "transConfButton";
            this.transConfButton.Click += new System.EventHandler(this.OnTransConfButtonClick);
            // 
            // consultButton
            // 
            this.consultButton.BackColor = System.Drawing.Color.Transparent;
            this.consultButton.DialogResult = System.Windows.Forms.DialogResult.None;
            this.consultButton.Image = null;
            resources.ApplyResources(this.consultButton, "consultButton");
            this.consultButton.Look = SyriFen.Controls.ButtonLookStyle.Flat;
            this.consultButton.Name = "consultButton";
            this.consultButton.Click += new System.EventHandler(this.OnConsultButtonClick);
            // 
            // cancelButton
            // 
            this.cancelButton.BackColor = System.Drawing.Color.Transparent;
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancelButton.Image = null;
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.Look = SyriFen.Controls.ButtonLookStyle.Flat;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Click += new System.EventHandler(this.OnCancelButtonClick);
            // 
            // TransConfPhoneEntryForm
            // 
            resources.ApplyResources(this, "$this");
            this.Name = "TransConfPhoneEntryForm";
            this.gradientPanel.ResumeLayout(false);
            this.controlBackground1.ResumeLayout(false);
            this.ResumeLayout(false);

		}

		/// <summary>
		/// Runs on every text change; both call buttons follow whether the text is a valid phone
		/// number, so an empty box leaves them off.
		/// </summary>
		protected override void InputChanged()
		{
			bool validPhone = SyriFen.Text.PhoneParser.IsValidPhone(this.InputText);
			this.transConfButton.Enabled = validPhone;
			this.consultButton.Enabled = validPhone;
		}

		protected override void OnInputTextBoxKeyDownEventHandler(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			// Enter in the input box starts a transfer/conference; DoCall ignores it unless the
			// number is valid.
			if (e.KeyCode == Keys.Return)
			{
				this.OnTransConfButtonClick(sender, e);
			}    
		}

		/// <summary>
		/// Passed in the close event args so listeners know which button ended the dialog.
		/// </summary>
		public enum ButtonID
		{   Cancel = 0,
			  Consult,
			  TransConf
		}

		#region Event Handlers for Buttons
		[Accelerate( "Cancel" )]
		public void OnCancelButtonClick(object sender, System.EventArgs e)
		{
			this.DoCancel(this, new TransConfPhoneEntryClosedEventArgs( ButtonID.Cancel, this.InputText ) );
		}

		[Accelerate( "Consult" )]
		public void OnConsultButtonClick(object sender, System.EventArgs e)
		{
			this.DoCall(this, new TransConfPhoneEntryClosedEventArgs( ButtonID.Consult, this.InputText ) );
		}

		/// <summary>
		/// Both the transfer and conference accelerators use this button; its caption is set
		/// through TranConfButtonText.
		/// </summary>
		[Accelerate( "TransferNow" )]
		[Accelerate( "ConferenceNow" )]
		public void OnTransConfButtonClick(object sender, System.EventArgs e)
		{
			this.DoCall(this, new TransConfPhoneEntryClosedEventArgs( ButtonID.TransConf, this.InputText ) );
		}
		#endregion Event Handlers for Buttons
		#region Acceleration Handling
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			// Standard key handling is tried first; only keys it leaves unhandled go to the
			// accelerator table.
			return base.ProcessCmdKey(ref msg, keyData) || Accelerator.ProcessCommandKey(this, ref msg, keyData);
		}

		public bool RouteCommandKey(ref Message msg, Keys keyData)
		{
			// route the command key to this object
			return ProcessCmdKey(ref msg, keyData);
		}
		#endregion Acceleration Handling
	}
}

namespace SyriFen.YA3
{
	public delegate void PhoneEntryClosedEventHandler( object sender, PhoneEntryClosedEventArgs args );
	public class PhoneEntryClosedEventArgs : System.EventArgs
	{
		public readonly string InputText;

		// clients can only construct this class; they cannot modify it
		public PhoneEntryClosedEventArgs( string inputText )
		{
			this.InputText = inputText;
		}
	}
}

namespace SyriFen.YA3.CommunicationWindow
{
	// custom event args for the transfer/conference entry form; the handler
	// needs to know which button closed the form
	public class TransConfPhoneEntryClosedEventArgs : PhoneEntryClosedEventArgs
	{
		public readonly TransConfPhoneEntryForm.ButtonID ButtonId;

		public TransConfPhoneEntryClosedEventArgs( TransConfPhoneEntryForm.ButtonID buttonID, string inputText ) : base( inputText )
		{
			// clients can only construct this class; they cannot modify it
			this.ButtonId = buttonID;
		}
	}
}

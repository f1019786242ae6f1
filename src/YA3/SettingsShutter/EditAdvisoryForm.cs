/*
 * A borderless dialog where the user types an advisory message. The constructor looks up the
 * offline, appearance and advisory message services in App.ServiceRegistry and subscribes to
 * appearance changes; Dispose unsubscribes. OK publishes the trimmed text through the advisory
 * service unless offline, while Cancel and the side bar close button only dismiss the dialog. A
 * disposed flag, set first in Dispose, lets the button and deactivate handlers return early during
 * teardown, and the side bar dims while the dialog is inactive.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using SyriFen;
using SyriFen.Controls;
using SyriFen.Framework;
using App = SyriFen.Framework.App;
using SyriFen.Controls.Library;
using SyriFen.Controls.Services;
using SyriFen.Application;
using SyriFen.Library;


namespace SyriFen.YA3.SettingsShutter
{
	/// <summary>
	/// Summary description for EditAdvisoryForm.
	/// </summary>
	public class EditAdvisoryForm : Form
	{
		/// <summary>
		/// The length limit comes from the advisory service, so the box never accepts more
		/// characters than the service is set to publish.
		/// </summary>
		public EditAdvisoryForm()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			
			Icon = App.AppIcon;
			instructionsLabel.Font = AppFonts.TextFont;
			// Each registry result is cast directly, so a lookup that returns an object of another
			// type throws InvalidCastException right here in the constructor.
			offlineService = (OfflineService)App.ServiceRegistry.Lookup(typeof(OfflineService).FullName);
			
			appearanceService = (AppearanceService)App.ServiceRegistry.Lookup(typeof(AppearanceService).FullName);
			// Needs the matching removal in Dispose, since the service keeps this delegate for as
			// long as it lives.
			appearanceService.Change += new SyriFen.Controls.Services.AppearanceService.AppearanceChanged(OnAppearanceServiceChange);
			
			advisoryMessageService = (AdvisoryMessageService)App.ServiceRegistry.Lookup(typeof(AdvisoryMessageService).FullName);
			this.inputTextBox.MaxLength = advisoryMessageService.MaxMessageLength;
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			// Set before anything is released, so deactivate and button handlers that run during
			// teardown return early instead of touching disposed controls.
			disposed = true;
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
				// Releases the service references so a disposed form no longer reaches them;
				// offlineService is readonly and stays set.
				this.advisoryMessageService = null;
				if (this.appearanceService != null)
				{
					// Through Change the service holds a delegate to this form; removing it stops
					// Refresh being called on a disposed form.
					this.appearanceService.Change -= new SyriFen.Controls.Services.AppearanceService.AppearanceChanged(OnAppearanceServiceChange);
					this.appearanceService = null;
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EditAdvisoryForm));
            this.sideBar = new SyriFen.Controls.SideBarControl();
            this.titleBar = new SyriFen.Controls.TitlebarControl();
            this.gradientPanel = new SyriFen.Controls.GradientPanel();
            this.controlBackground1 = new SyriFen.Controls.ControlBackground();
            this.cancelButton = new SyriFen.Controls.ButtonControl();
            this.okButton = new SyriFen.Controls.ButtonControl();
            this.dialogBackground = new SyriFen.Controls.DialogBackgroundControl();
            this.inputTextBox = new SyriFen.Controls.TextBoxControl();
            this.instructionsLabel = new SyriFen.Controls.FlatLabel();
            this.gradientPanel.SuspendLayout();
            this.controlBackground1.SuspendLayout();
            this.dialogBackground.SuspendLayout();
            this.SuspendLayout();
            // 
            // sideBar
            // 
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
            this.sideBar.CloseButtonClick += new SyriFen.Controls.SideBarControl.SideBarButtonClickHandler(this.OnCloseButtonClick);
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
            this.gradientPanel.Controls.Add(this.controlBackground1);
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
            // controlBackground1
            // 
            this.controlBackground1.BackColor = System.Drawing.SystemColors.Control;
            this.controlBackground1.Controls.Add(this.cancelButton);
            this.controlBackground1.Controls.Add(this.okButton);
            resources.ApplyResources(this.controlBackground1, "controlBackground1");
            this.controlBackground1.Name = "controlBackground1";
            // 
            // cancelButton
            // 
            this.cancelButton.BackColor = System.Drawing.Color.Transparent;
            this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.cancelButton, "cancelButton");
            this.cancelButton.Image = null;
            this.cancelButton.Look = SyriFen.Controls.ButtonLookStyle.Flat;
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Click += new System.EventHandler(this.OnCancelButtonClick);
            // 
            // okButton
            // 
            this.okButton.BackColor = System.Drawing.Color.Transparent;
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.Image = null;
            this.okButton.Look = SyriFen.Controls.ButtonLookStyle.Flat;
            this.okButton.Name = "okButton";
            this.okButton.Click += new System.EventHandler(this.OnOkButtonClick);
            // 
            // dialogBackground
            // 
            this.dialogBackground.Controls.Add(this.inputTextBox);
            this.dialogBackground.Controls.Add(this.instructionsLabel);
            this.dialogBackground.Dark = false;
            resources.ApplyResources(this.dialogBackground, "dialogBackground");
            this.dialogBackground.Name = "dialogBackground";
            // 
            // inputTextBox
            // 
            resources.ApplyResources(this.inputTextBox, "inputTextBox");
            this.inputTextBox.AllowDrop = true;
            this.inputTextBox.Name = "inputTextBox";
            // 
            // instructionsLabel
            // 
            resources.ApplyResources(this.instructionsLabel, "instructionsLabel");
            this.instructionsLabel.Name = "instructionsLabel";
            // 
            // EditAdvisoryForm
            // 
            this.AcceptButton = this.okButton;
            resources.ApplyResources(this, "$this");
            this.CancelButton = this.cancelButton;
            this.Controls.Add(this.gradientPanel);
            this.Controls.Add(this.sideBar);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "EditAdvisoryForm";
            this.gradientPanel.ResumeLayout(false);
            this.controlBackground1.ResumeLayout(false);
            this.dialogBackground.ResumeLayout(false);
            this.ResumeLayout(false);

        }
		#endregion

		protected override System.Windows.Forms.CreateParams CreateParams 
		{
			get 
			{
				// The base parameters already reflect the form's properties, such as
				// FormBorderStyle.None; only the style bits are changed before the window handle
				// is created.
				CreateParams parms = base.CreateParams;

				// Adds the system menu and minimize box styles to the borderless window and clears
				// the maximize box, in line with MaximizeBox = false.
				parms.Style = parms.Style | 0x000A0000;   // WS_SYSMENU | WS_MINIMIZEBOX
				parms.Style = parms.Style & ~0x00010000; // remove WS_MAXIMIZEBOX

				return parms;
			}
		}

		#region Appearance methods and events

		/// <summary>
		/// Paints according to paint objects in Library.
		/// </summary>
		private void OnAppearanceServiceChange()
		{
			// Refresh repaints the form and its child controls at once, so they show the new
			// appearance settings without waiting for the next paint.
			Refresh();
		}

		#endregion

		#region Dialog methods and events

		protected override void OnActivated(EventArgs e)
		{
			// Undimming on activation pairs with the dimming in OnDeactivate, so the side bar
			// tracks whether the dialog has focus.
			sideBar.Dimmed = false;
			base.OnActivated(e);
		}
    
		protected override void OnDeactivate(EventArgs e)
		{
			if(!disposed)
			{
				sideBar.Dimmed = true;
			}
			base.OnDeactivate(e);
		}

		private void OnOkButtonClick(object sender, System.EventArgs e)
		{
			if(disposed)
			{
				return;
			}
			this.DialogResult = DialogResult.OK;
			// Hidden before the service call. The trimmed text is published only while online;
			// offline, the entry is dropped but the result stays OK.
			Hide();
			// The offline state is read at click time, not when the dialog was built, so going
			// offline while the dialog is open still drops the entry.
			if(!offlineService.GetOffline())
			{
				advisoryMessageService.SetAdvisory(inputTextBox.Text.Trim());
			}
			Close();
		}

		private void OnCancelButtonClick(object sender, System.EventArgs e)
		{
			if(disposed)
			{
				return;
			}
			// This path never calls the advisory service, so the previous advisory stays in place.
			this.DialogResult = DialogResult.Cancel;
			Hide();
			Close();
		}

		private void OnCloseButtonClick()
		{
			// The side bar close button behaves exactly like Cancel.
			OnCancelButtonClick(this, EventArgs.Empty);
		}

		#endregion

		private SyriFen.Controls.SideBarControl sideBar;
		private SyriFen.Controls.TitlebarControl titleBar;
		private SyriFen.Controls.GradientPanel gradientPanel;
		private SyriFen.Controls.DialogBackgroundControl dialogBackground;
		private System.Windows.Forms.Label instructionsLabel;
		private SyriFen.Controls.TextBoxControl inputTextBox;
		private SyriFen.Controls.Services.AppearanceService appearanceService;
		private AdvisoryMessageService advisoryMessageService;
		/// <summary>
		/// Set first thing in Dispose and checked by OnDeactivate, OnOkButtonClick and
		/// OnCancelButtonClick.
		/// </summary>
		private bool disposed = false;
		private SyriFen.Controls.ControlBackground controlBackground1;
		private SyriFen.Controls.ButtonControl cancelButton;
		private SyriFen.Controls.ButtonControl okButton;
		private readonly OfflineService offlineService;
		private readonly System.ComponentModel.Container components;
	}
}

/*
 * Shows a borderless window holding a transcript of colored rich text that callers build up piece
 * by piece with TranscribeText and TranscribeNewline, and read back through TranscriptText.
 * Clicking an underlined piece hands its text to the ActionListService "LaunchShellProcess"
 * action. The constructor finds the AppearanceService and throws if it is missing. It then
 * subscribes to that service's Change event, which recolors the transcript background, and Dispose
 * removes that handler again.
 */
#region

using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using SyriFen.BootStrapper;
using SyriFen.Controls;
using SyriFen.Controls.Library;
using SyriFen.Controls.Services;
using SyriFen.Library;
using SyriFen.Framework;

#endregion

namespace SyriFen.VELVAVIK.ChatWindow
{
	[Prerequisite("SyriFen.Framework.StoreService")]
	[Prerequisite("SyriFen.Controls.Services.AppearanceService")]
	[Prerequisite("SyriFen.Framework.ActionListService")]
	public class ReceivedFilesWindow : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private SyriFen.Controls.SideBarControl sideBarControl1;
		private SyriFen.Controls.GradientPanel gradientPanel1;
		private SyriFen.Controls.TitlebarControl titlebarControl1;
		private SyriFen.Controls.DialogBackgroundControl dialogBackgroundControl1;
		private SyriFen.Controls.DialogInnerPanel dialogInnerPanel1;
		private SyriFen.Controls.ControlBackground controlBackground2;
		private SyriFen.Controls.ButtonControl buttonClose;
		private SyriFen.Controls.ScrollingRichTextPanelControl richTextBoxControl;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private readonly System.ComponentModel.Container components;


		/// <summary>
		/// Kept after the constructor's lookup so Dispose can detach the same handler; a
		/// constructed window always has it, because the constructor throws when the lookup fails.
		/// </summary>
		private readonly AppearanceService appearanceService = null;

		public ReceivedFilesWindow()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
			
			Icon = App.AppIcon;
			appearanceService = (AppearanceService)App.ServiceRegistry.Lookup(typeof(AppearanceService).FullName);
			
			if (appearanceService == null)
			{
				throw new Exception("Could not find Appearance Service.");
			}
			
			// Removing the handler later with a fresh delegate works because delegates compare
			// equal by target and method.
			appearanceService.Change += new AppearanceService.AppearanceChanged(OnAppearanceServiceChange);

			// Force onto a visible screen if needed
			// This can happen when the user is switching from a dual monitor display configuration
			// to a single monitor display configuration
			Gfx.ForceLocationOnScreen(this, 50);

			sideBarControl1.CloseButtonClick += new SideBarControl.SideBarButtonClickHandler(sideBarControl1_CloseButtonClick);
			richTextBoxControl.UnderlinedTextClicked += new SyriFen.Controls.ScrollingRichTextPanelControl.UnderlinedTextClickedHandler(richTextBoxControl_UnderlinedTextClicked);
		}

		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
				if(appearanceService != null)
				{
					appearanceService.Change -= new AppearanceService.AppearanceChanged(OnAppearanceServiceChange);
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ReceivedFilesWindow));
			this.sideBarControl1 = new SyriFen.Controls.SideBarControl();
			this.gradientPanel1 = new SyriFen.Controls.GradientPanel();
			this.controlBackground2 = new SyriFen.Controls.ControlBackground();
			this.buttonClose = new SyriFen.Controls.ButtonControl();
			this.dialogBackgroundControl1 = new SyriFen.Controls.DialogBackgroundControl();
			this.label1 = new SyriFen.Controls.FlatLabel();
			this.dialogInnerPanel1 = new SyriFen.Controls.DialogInnerPanel();
			this.richTextBoxControl = new SyriFen.Controls.ScrollingRichTextPanelControl();
			this.titlebarControl1 = new SyriFen.Controls.TitlebarControl();
			this.gradientPanel1.SuspendLayout();
			this.controlBackground2.SuspendLayout();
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
			this.sideBarControl1.HasMinimizeButton = false;
			this.sideBarControl1.MinimizeButton_ToolTip = "";
			this.sideBarControl1.Name = "sideBarControl1";
			this.sideBarControl1.Resizable = true;
			this.sideBarControl1.TabStop = false;
			this.sideBarControl1.UserMovable = true;
			// 
			// gradientPanel1
			// 
			this.gradientPanel1.Controls.Add(this.controlBackground2);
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
			// dialogBackgroundControl1
			// 
			resources.ApplyResources(this.dialogBackgroundControl1, "dialogBackgroundControl1");
			this.dialogBackgroundControl1.Controls.Add(this.label1);
			this.dialogBackgroundControl1.Controls.Add(this.dialogInnerPanel1);
			this.dialogBackgroundControl1.Dark = false;
			this.dialogBackgroundControl1.Name = "dialogBackgroundControl1";
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";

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
			this.richTextBoxControl.Name = "richTextBoxControl";
			this.richTextBoxControl.Rtf = "{\\rtf1\\ansi\\ansicpg1252\\deff0\\deflang1033{\\fonttbl{\\f0\\fnil\\fcharset0 Tahoma;}}\r\n\\vie" +
				"wkind4\\uc1\\pard\\f0\\fs17\\par\r\n}\r\n";
			this.richTextBoxControl.WordWrap = true;
			// 
			// titlebarControl1
			// 
			this.titlebarControl1.BackColor = System.Drawing.SystemColors.Control;
			resources.ApplyResources(this.titlebarControl1, "titlebarControl1");
			this.titlebarControl1.LogoImage = ((System.Drawing.Image)(resources.GetObject("titlebarControl1.LogoImage")));
			this.titlebarControl1.Name = "titlebarControl1";
			this.titlebarControl1.TabStop = false;
			// 
			// ReceivedFilesWindow
			// 
			resources.ApplyResources(this, "$this");


			this.Controls.Add(this.gradientPanel1);
			this.Controls.Add(this.sideBarControl1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "ReceivedFilesWindow";
			this.gradientPanel1.ResumeLayout(false);
			this.controlBackground2.ResumeLayout(false);
			this.dialogBackgroundControl1.ResumeLayout(false);
			this.dialogInnerPanel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Underlined runs are the ones the control later reports through UnderlinedTextClicked, so
		/// only text meant to be launched should be passed with underlined set.
		/// </summary>
		public void TranscribeText(string text, Color color, bool underlined)
		{
			if (underlined)
			{
				richTextBoxControl.AppendUnderlinedText(text, color);
			}
			else
			{
				richTextBoxControl.AppendText(text, color);
			}
		}

		/// <summary>
		/// Skips the separator while the transcript is empty, so calling this and then
		/// TranscribeText("a") leaves "a", not "\r\na".
		/// </summary>
		public void TranscribeNewline()
		{
			if (richTextBoxControl.Text.Length > 0) {
				richTextBoxControl.AppendText("\r\n");
			}
		}

		/// <summary>
		/// Returns the control's current text, including the "\r\n" separators added by
		/// TranscribeNewline.
		/// </summary>
		public string TranscriptText
		{
			get
			{
				return richTextBoxControl.Text;
			}
		}

		/// <summary>
		/// Only the transcript background follows the appearance setting; Refresh repaints
		/// everything else.
		/// </summary>
		private void OnAppearanceServiceChange()
		{
			richTextBoxControl.BackColor = AppColors.FlatArea.Basis.Color;
			Refresh();
		}

        private void buttonClose_Click(object sender, System.EventArgs e)
        {
			Close();
		}

		/// <summary>
		/// The side bar close button goes through the same handler as buttonClose, so both close
		/// the form the same way.
		/// </summary>
		private void sideBarControl1_CloseButtonClick()
		{
			buttonClose_Click(this, EventArgs.Empty);
		}

		/// <summary>
		/// Launch a shell process for the given text.
		/// </summary>
		private void richTextBoxControl_UnderlinedTextClicked(string text)
		{
			// The service is looked up on every click; if it is not registered, the click does
			// nothing.
			ActionListService actionService = (ActionListService)App.ServiceRegistry.Lookup(typeof(ActionListService).FullName);
			if (actionService != null)
			{
				actionService.ExecuteAction("LaunchShellProcess", this, new object[] { text });
			}
		}
	}
}

/*
 * A borderless dialog that hosts a configuration panel picked by the PIM source, sizes itself
 * around that panel, and sends OK to the panel's ApplySettings and both Cancel and the sidebar
 * close button to CancelSettings. When the panel asks for a test, the window disables itself and
 * runs TryOpenSource on a thread-pool thread through delegate BeginInvoke, carrying the caller's
 * cultures across, then shows a success or failure message box. That box is kept in mb; its Closed
 * handler re-enables the window and disposes it, and OnClosing disposes any box still open. If
 * applying settings throws, the error is logged and shown the same way, and the dialog stays open.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using System.Threading;
using System.Resources;
using SyriFen.Controls;
using SyriFen.Controls.Library;
using SyriFen.Library;
using SyriFen.Application;
using SyriFen.PIM;
using SyriFen.DesktopAssistant.PIM.UserInterface;

namespace SyriFen.DesktopAssistant.PIM
{
	public class PIMConfigurationWindow : System.Windows.Forms.Form
	{
		protected SyriFen.Controls.ButtonControl okButton;
		protected SyriFen.Controls.ButtonControl cancelButton;
		protected SyriFen.Controls.DialogBackgroundControl dialogBackgroundControl;
		protected SyriFen.Controls.GradientPanel gradientPanel;
		protected SyriFen.Controls.SideBarControl sideBarControl;
		protected SyriFen.Controls.TitlebarControl titlebarControl;
		protected SyriFen.Controls.ControlBackground controlBackground;
		/// <summary>
		/// The result message box currently open, or null. OnOK and DoTest set it; mb_Closed and
		/// OnClosing dispose and clear it.
		/// </summary>
		MessageBoxForm mb;
		private SyriFen.DesktopAssistant.PIM.UserInterface.IPIMConfigurationPanel panel;

		/// <summary>
		/// The sidebar is drawn dimmed while the window is inactive and undimmed when it is
		/// activated.
		/// </summary>
		protected override void OnActivated(EventArgs e)
		{
			sideBarControl.Dimmed = false;
			base.OnActivated(e);
		}

		protected override void OnDeactivate(EventArgs e)
		{
			sideBarControl.Dimmed = true;
			base.OnDeactivate (e);
		}

		/// <summary>
		/// Handler for AppColors.Changed: repaints the form and all its children so they pick up
		/// the new shared colors.
		/// </summary>
		private void OnStockPaintObjectsChanged()
		{
			this.Invalidate(true);
		}

		/// <summary>
		/// Adds the system menu and minimize box to the window style and strips maximize, so the
		/// borderless form can be minimized but not maximized.
		/// </summary>
		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams cp = base.CreateParams;
				cp.Style |= (int)(WS_.WS_SYSMENU | WS_.WS_MINIMIZEBOX);
				cp.Style &= ~(int)(WS_.WS_MAXIMIZEBOX);
				return cp;
			}
		}

		public PIMConfigurationWindow(IPIMSource source)
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			if (source == PIMSources.Act)
				panel = new ActConfigurationPanel();
			else if (source == PIMSources.LotusNotes)
				panel = new NotesConfigurationPanel();
			
			AppColors.Changed += new MethodInvoker(OnStockPaintObjectsChanged);

			panel.BackColor = AppColors.FlatArea.Basis.Color;

			// Grows the form by the amount the panel exceeds the background control, plus 12
			// pixels for the 6-pixel inset OnResize leaves on each side; e.g. a 400-wide panel in
			// a 300-wide background on a 500-wide form gives 612.
			int theWidth = Width + (panel.Width - dialogBackgroundControl.Width) + 12;
			int theHeight = Height + (panel.Height - dialogBackgroundControl.Height) + 12;
			this.Size = new Size(theWidth, theHeight);

			dialogBackgroundControl.Controls.Add(panel);
			panel.Visible = true;
			this.titlebarControl.Text = panel.WindowText;
			panel.OnTestSettings += new SyriFen.DesktopAssistant.PIM.UserInterface.IPIMConfigurationPanel.TestSettingsHandler(panel_OnTestSettings);
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (panel != null)
				{
					// Detaches the test handler before the panel is disposed.
					this.panel.OnTestSettings -= new SyriFen.DesktopAssistant.PIM.UserInterface.IPIMConfigurationPanel.TestSettingsHandler(panel_OnTestSettings);
					panel.Dispose();
					panel = null;
				}
				
				this.DestroyHandle();
				// Removes the handler from the static AppColors.Changed event so that event stops
				// referring to this form.
				AppColors.Changed -= new MethodInvoker(OnStockPaintObjectsChanged);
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PIMConfigurationWindow));
			this.sideBarControl = new SyriFen.Controls.SideBarControl();
			this.gradientPanel = new SyriFen.Controls.GradientPanel();
			this.controlBackground = new SyriFen.Controls.ControlBackground();
			this.cancelButton = new SyriFen.Controls.ButtonControl();
			this.okButton = new SyriFen.Controls.ButtonControl();
			this.dialogBackgroundControl = new SyriFen.Controls.DialogBackgroundControl();
			this.titlebarControl = new SyriFen.Controls.TitlebarControl();
			this.gradientPanel.SuspendLayout();
			this.controlBackground.SuspendLayout();
			this.SuspendLayout();
			// 
			// sideBarControl
			// 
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
			this.sideBarControl.CloseButtonClick += new SyriFen.Controls.SideBarControl.SideBarButtonClickHandler(this.sideBarControl_CloseButtonClick);
			// 
			// gradientPanel
			// 
			this.gradientPanel.Controls.AddRange(new System.Windows.Forms.Control[] {
																						this.controlBackground,
																						this.dialogBackgroundControl,
																						this.titlebarControl});
			resources.ApplyResources(this.gradientPanel, "gradientPanel");
			this.gradientPanel.Name = "gradientPanel";
			this.gradientPanel.PanelBorderStyle.Bottom = true;
			this.gradientPanel.PanelBorderStyle.Dark = false;
			this.gradientPanel.PanelBorderStyle.Left = true;
			this.gradientPanel.PanelBorderStyle.Right = true;
			this.gradientPanel.PanelBorderStyle.Top = false;
			// 
			// controlBackground
			// 
			resources.ApplyResources(this.controlBackground, "controlBackground");
			this.controlBackground.BackColor = System.Drawing.SystemColors.Control;
			this.controlBackground.Controls.AddRange(new System.Windows.Forms.Control[] {
																							this.cancelButton,
																							this.okButton});
			this.controlBackground.Name = "controlBackground";
			// 
			// cancelButton
			// 
			this.cancelButton.BackColor = System.Drawing.SystemColors.Control;
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.None;
			this.cancelButton.Image = null;
			resources.ApplyResources(this.cancelButton, "cancelButton");
			this.cancelButton.Look = SyriFen.Controls.ButtonLookStyle.Metallic;
			this.cancelButton.Name = "cancelButton";
			this.cancelButton.Click += new System.EventHandler(this.OnCancelClick);
			// 
			// okButton
			// 
			this.okButton.BackColor = System.Drawing.Color.Transparent;
			this.okButton.DialogResult = System.Windows.Forms.DialogResult.None;
			this.okButton.Image = null;
			resources.ApplyResources(this.okButton, "okButton");
			this.okButton.Look = SyriFen.Controls.ButtonLookStyle.Metallic;
			this.okButton.Name = "okButton";
			this.okButton.Click += new System.EventHandler(this.OnOKClick);
			// 
			// dialogBackgroundControl
			// 
			resources.ApplyResources(this.dialogBackgroundControl, "dialogBackgroundControl");
			this.dialogBackgroundControl.Dark = false;
			this.dialogBackgroundControl.Name = "dialogBackgroundControl";
			// 
			// titlebarControl
			// 
			this.titlebarControl.BackColor = System.Drawing.SystemColors.Control;
			resources.ApplyResources(this.titlebarControl, "titlebarControl");
			this.titlebarControl.LogoImage = ((System.Drawing.Image)(resources.GetObject("titlebarControl.LogoImage")));
			this.titlebarControl.Name = "titlebarControl";
			this.titlebarControl.TabStop = false;
			// 
			// PIMConfigurationWindow
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.gradientPanel,
																		  this.sideBarControl});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.KeyPreview = true;
			this.Name = "PIMConfigurationWindow";
			this.gradientPanel.ResumeLayout(false);
			this.controlBackground.ResumeLayout(false);
			this.ResumeLayout(false);
		}
		#endregion

		#region Handling Functions

		protected virtual void OnOK()
		{
			try
			{
				panel.ApplySettings ();
				this.DialogResult = DialogResult.OK;
				this.Close ();
			}
			catch(Exception e)
			{
				Log.LogError ("PIMConfigurationWindow", e.Message);
				// The dialog stays open with DialogResult unset so the user can correct the
				// settings after reading the message.
				mb = MessageHelper.ShowMessage ("pimsettingstest", "testfailed", "pimsettingsbad", e.Message, ResourceHelper.GetResourceManager());
				mb.Closed += new EventHandler(mb_Closed);
				SyriFen.Library.DialogActivator.Activate (this, mb);
			}
		}

		protected virtual void OnCancel()
		{
			panel.CancelSettings ();
			this.DialogResult = DialogResult.Cancel;
			this.Close ();
		}

		private void OnCancelClick(object sender, EventArgs e)
		{
			OnCancel ();
		}

		private void OnOKClick(object sender, EventArgs e)
		{
			OnOK ();
		}

		protected override void OnClosing(CancelEventArgs e)
		{
			// Disposes any result message still showing when the window closes.
			if (mb != null)
			{
				mb.Dispose ();
				mb = null;
			}
			base.OnClosing (e);
		}

		protected override void OnResize(EventArgs e)
		{
            base.OnResize(e);

			if (panel != null)
			{
				// Re-applies the 6-pixel inset on every resize, matching the extra 12 pixels added
				// in the constructor.
				panel.Location = new Point(6, 6);
				panel.Size = new Size(this.dialogBackgroundControl.Width - 12, this.dialogBackgroundControl.Height - 12);
			}
		}

		/// <summary>
		/// Has the same signature as DialogActivator.Activate, so that call can be marshalled
		/// through Invoke.
		/// </summary>
		private delegate void ActivateDialogCallback(Form owner, Form child);

		private delegate void TestDelegate(
			System.Globalization.CultureInfo info,
			System.Globalization.CultureInfo uiInfo);

		/// <summary>
		/// Runs on the worker thread started by panel_OnTestSettings; the cultures are set first so
		/// that resource lookups and formatting here follow those captured on the UI thread.
		/// </summary>
		private void DoTest(
			System.Globalization.CultureInfo info,
			System.Globalization.CultureInfo uiInfo)
		{
			try
			{
				System.Threading.Thread.CurrentThread.CurrentUICulture = uiInfo;
				System.Threading.Thread.CurrentThread.CurrentCulture = info;
				panel.TryOpenSource ();
				mb = MessageHelper.ShowMessage ("pimsettingstest", "testsuccessful", "pimsettingsgood", null, ResourceHelper.GetResourceManager());
			}
			catch(Exception e)
			{
				Log.LogError ("PIMConfigurationWindow", e.Message);
				mb = MessageHelper.ShowMessage ("pimsettingstest", "testfailed", "pimsettingsbad", e.Message, ResourceHelper.GetResourceManager());
			}
			mb.Closed += new EventHandler(mb_Closed);
			// If the message box belongs to another thread, activation is marshalled onto this
			// form's thread.
			if (mb.InvokeRequired)
			{
				ActivateDialogCallback du = new ActivateDialogCallback(DialogActivator.Activate);
				this.Invoke (du, new object[2] {this, mb});
			}
			else
				DialogActivator.Activate (this, mb);
		}

		private void panel_OnTestSettings(object sender, EventArgs e)
		{
			// Disabling the window blocks more input until mb_Closed re-enables it.
			this.Enabled = false;
			TestDelegate d = new TestDelegate(DoTest);
			// The cultures are read here on the UI thread and passed in, because the pool thread
			// has its own.
			d.BeginInvoke(Thread.CurrentThread.CurrentCulture, Thread.CurrentThread.CurrentUICulture, null, null);
		}

		private void mb_Closed(object sender, EventArgs e)
		{
			this.Enabled = true;
			if (mb != null)
			{
				mb.Closed -= new EventHandler(mb_Closed);
				mb.Dispose ();
				mb = null;
			}
		}
		#endregion 

        /// <summary>
        /// Closing from the sidebar acts as Cancel.
        /// </summary>
        private void sideBarControl_CloseButtonClick() {
            OnCancel();
        }
    }
}

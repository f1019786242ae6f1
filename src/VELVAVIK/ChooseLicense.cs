/*
 * Lets the user pick a license file, validate it and store it for the current user. The browse
 * button stores the chosen path in licenseFilePath and shows it. The other button calls
 * ValidateAndSaveLicense, which reads and parses the file, fills in an empty user id, checks
 * validity and saves through LicenseLoader. On success it shows a restart notice and closes the
 * form. On failure it shows an invalid-license error and leaves the form open. A static
 * color-change event triggers repaints, and Dispose detaches from it.
 */
#region Using directives

using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Resources;

using SyriFen.Framework;
using SyriFen.Library;
using SyriFen.Licensing;
using SyriFen.YA3;

#endregion

namespace SyriFen.VELVAVIK
{
	public class ChooseLicense : System.Windows.Forms.Form
	{
		private SyriFen.Controls.SideBarControl sideBar;
		private SyriFen.Controls.TitlebarControl titleBar;
		protected SyriFen.Controls.GradientPanel gradientPanel;
		private SyriFen.Controls.DialogBackgroundControl dialogBackground;
		private System.Windows.Forms.Label instructionsLabel;
		/// <summary>
		/// Set as soon as Dispose starts, so a side bar close click that arrives after disposal
		/// returns instead of calling Close on a disposed form.
		/// </summary>
		private bool disposed = false;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components;
		private SyriFen.Controls.TextBoxControl textBoxControl1;
		private SyriFen.Controls.ButtonControl buttonControl1;
		private System.Windows.Forms.OpenFileDialog openFileDialog1;
		private SyriFen.Controls.ControlBackground controlBackground1;
		private SyriFen.Controls.ButtonControl buttonControl2;

		public ChooseLicense()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

            this.Icon = App.AppIcon;

			instructionsLabel.Font = SyriFen.Controls.Library.AppFonts.TextFont;

			// 
			// Respond to color changes
			//
			SyriFen.Controls.Library.AppColors.Changed += new MethodInvoker(StockPaintObjects_Changed);

			// The box starts out showing the dialog's initial directory, but licenseFilePath stays
			// empty until a file is browsed. Pressing the save button first therefore fails
			// validation even though the box shows text.
			textBoxControl1.Text = openFileDialog1.InitialDirectory;
        }

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			disposed = true;

			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}

				// The event is static, so without this removal it would keep referring to the form
				// after it closes.
				SyriFen.Controls.Library.AppColors.Changed -= new MethodInvoker(StockPaintObjects_Changed);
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
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChooseLicense));
			this.sideBar = new SyriFen.Controls.SideBarControl();
			this.titleBar = new SyriFen.Controls.TitlebarControl();
			this.gradientPanel = new SyriFen.Controls.GradientPanel();
			this.controlBackground1 = new SyriFen.Controls.ControlBackground();
			this.buttonControl2 = new SyriFen.Controls.ButtonControl();
			this.dialogBackground = new SyriFen.Controls.DialogBackgroundControl();
			this.buttonControl1 = new SyriFen.Controls.ButtonControl();
			this.textBoxControl1 = new SyriFen.Controls.TextBoxControl();
			this.instructionsLabel = new SyriFen.Controls.FlatLabel();
			this.openFileDialog1 = new System.Windows.Forms.OpenFileDialog();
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
			this.controlBackground1.Controls.Add(this.buttonControl2);
			resources.ApplyResources(this.controlBackground1, "controlBackground1");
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
			this.buttonControl2.Click += new System.EventHandler(this.buttonControl2_Click);
			// 
			// dialogBackground
			// 
			this.dialogBackground.Controls.Add(this.buttonControl1);
			this.dialogBackground.Controls.Add(this.textBoxControl1);
			this.dialogBackground.Controls.Add(this.instructionsLabel);
			this.dialogBackground.Dark = false;
			resources.ApplyResources(this.dialogBackground, "dialogBackground");
			this.dialogBackground.Name = "dialogBackground";
			// 
			// buttonControl1
			// 
			this.buttonControl1.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(205)), ((System.Byte)(219)), ((System.Byte)(239)));
			this.buttonControl1.DialogResult = System.Windows.Forms.DialogResult.None;
			this.buttonControl1.Image = null;
			resources.ApplyResources(this.buttonControl1, "buttonControl1");
			this.buttonControl1.Look = SyriFen.Controls.ButtonLookStyle.Metallic;
			this.buttonControl1.Name = "buttonControl1";
			this.buttonControl1.Click += new System.EventHandler(this.buttonControl1_Click);
			// 
			// textBoxControl1
			// 
			resources.ApplyResources(this.textBoxControl1, "textBoxControl1");
			this.textBoxControl1.Name = "textBoxControl1";
			// 
			// instructionsLabel
			// 
			resources.ApplyResources(this.instructionsLabel, "instructionsLabel");
			this.instructionsLabel.Name = "instructionsLabel";
			// 
			// openFileDialog1
			// 
			resources.ApplyResources(this.openFileDialog1, "openFileDialog1");
			// 
			// ChooseLicense
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.gradientPanel);
			this.Controls.Add(this.sideBar);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ChooseLicense";
			this.gradientPanel.ResumeLayout(false);
			this.controlBackground1.ResumeLayout(false);
			this.dialogBackground.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		protected override CreateParams CreateParams
		{
			get
			{
				// 0x000A0000 is the system menu bit 0x00080000 plus the minimize box bit
				// 0x00020000; clearing 0x00010000 removes the maximize box, matching MaximizeBox =
				// false.
				CreateParams cp = base.CreateParams;

				// Add the system menu and the minimize box
				cp.Style |= 0x000A0000;

				// Remove the maximize box
				cp.Style &= ~0x00010000;

				return cp;
			}
		}

		protected virtual void OnSideBarCloseClick()
		{
			if (disposed)
			{
				return;
			}

			Close();
		}

		private void StockPaintObjects_Changed()
		{
			Refresh();
		}


		#region Helpers

		/// <summary>
		/// Only buttonControl1_Click sets this, after the file dialog returns OK.
		/// </summary>
		private string licenseFilePath = "";

		/// <summary>
		/// Returns false when there is no path, the file cannot be read or parsed, the license is
		/// not Valid, or saving throws; it returns true only once SaveLicense has returned.
		/// </summary>
		private bool ValidateAndSaveLicense()
		{
			// Validate the license file
			if (licenseFilePath.Length == 0)
				return false;

			System.IO.StreamReader sr = null;

			try
			{
				sr = new System.IO.StreamReader(licenseFilePath);
				string strLicense = sr.ReadToEnd();

				// Load the license
				ILicense license = new SyriFen.Licensing.License(strLicense);

				// The name is filled in before CheckValidity runs, so the check and the saved
				// license both see it.
				if (license.UserId.Length == 0)
				{
					license.UserId = SyriFen.Application.Environment.CurrentUserFullName;
				}

				// Check the validity
				LicenseLoader.Result eResult = LicenseLoader.CheckValidity(license);
				if (eResult != LicenseLoader.Result.Valid)
					return false;

				SaveLicense(license);
			}
            catch (System.Exception e) {
                return false;
            }
			finally
			{
				// Runs on every exit path, including the early return for an invalid license, so
				// the file handle is always released.
				if (sr != null)
					sr.Close();
			}

			return true;
		}

		private void SaveLicense(SyriFen.Licensing.ILicense license)
		{
			// Save the license
			string strError;
			SyriFen.Licensing.LicenseLoader.Result eResult = SyriFen.Licensing.LicenseLoader.SaveLicense(Library.Win32Utility.RoamableUserDataDirectory + "\\license.dat", license, out strError);
			// Results other than FilePermissions and IOError fall through without throwing and
			// count as a successful save.
			switch (eResult)
			{
				case SyriFen.Licensing.LicenseLoader.Result.FilePermissions:
					// The localized text is joined with the loader's error text, logged, and
					// thrown; ValidateAndSaveLicense catches it.
					string strFPError = LocalizationHelper.LoadString("rs_the_license_file_is_corrupted_cannot_save_license", YA3.ResourceHelper.GetResourceManager()) + strError;
					SyriFen.Application.Log.LogError("LicensingManager", strFPError);
					throw new System.Exception(strFPError);

				case SyriFen.Licensing.LicenseLoader.Result.IOError:
					string strLoadError = LocalizationHelper.LoadString("rs_an_io_error_occurred_while_saving_the_license", YA3.ResourceHelper.GetResourceManager()) + strError;
					SyriFen.Application.Log.LogError("LicensingManager", strLoadError);
					throw new System.Exception(strLoadError);
			}
		}

		#endregion

		private void buttonControl1_Click(object sender, System.EventArgs e)
		{
			// Cancelling leaves both the previous path and the text box unchanged.
			DialogResult result = openFileDialog1.ShowDialog();
			if (result == DialogResult.OK)
			{
				licenseFilePath = openFileDialog1.FileName;
				textBoxControl1.Text = licenseFilePath;
			}
		}

		private void buttonControl2_Click(object sender, System.EventArgs e)
		{
			if (ValidateAndSaveLicense())
			{
                // The message arguments are resource keys resolved through the resource manager.
                SyriFen.Controls.MessageHelper.ShowMessage("warninglowercase", "warninguppercase", "changesneedrestart", null, YA3.ResourceHelper.GetResourceManager());
				Close();
			}
			else
			{
				SyriFen.Controls.MessageHelper.ShowMessage("errorlowercase", "erroruppercase", "invalidlicensefile", null, YA3.ResourceHelper.GetResourceManager());
			}
		}
	}
}

/*
 * Folder-selection dialog for a contact import, extending FolderBrowserForm with a one-line info
 * label for progress text. OK and Cancel lock the form and raise StartImport or StopImport; a
 * subscriber runs or stops the import and reports progress through SetInfo. The label's color
 * follows the theme.
 */
using System;
using System.Windows.Forms;
using SyriFen.Controls;
using SyriFen.DesktopAssistant.PIM;
using SyriFen.PIM;
using SyriFen.Library;
using SyriFen.Controls.Library;

namespace SyriFen.YA3.Services
{
	/// <summary>
	/// Summary description for ContactImporterForm.
	/// </summary>
	public class ContactImporterForm : FolderBrowserForm
	{

        EllipsisLabel infoLabel;

		/// <summary>
		/// Creates only infoLabel; the other controls it configures come from the base form, whose
		/// constructor has already run.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ContactImporterForm));
			this.infoLabel = new SyriFen.Controls.EllipsisLabel();
			this.dialogBackgroundControl.SuspendLayout();
			this.gradientPanel.SuspendLayout();
			this.controlBackground.SuspendLayout();
			this.SuspendLayout();
			// 
			// cancelButton
			// 
			this.cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.dialogBackgroundControl.Controls.SetChildIndex(this.treeView, 0);
			// 
			// gradientPanel
			// 
			this.gradientPanel.Controls.Add(this.infoLabel);
			this.gradientPanel.Controls.Add(this.controlBackground);
			this.gradientPanel.Controls.Add(this.dialogBackgroundControl);
			this.gradientPanel.Controls.Add(this.titlebarControl);
			resources.ApplyResources(this.gradientPanel, "gradientPanel");
			this.gradientPanel.Name = "gradientPanel";
			this.gradientPanel.PanelBorderStyle.Bottom = true;
			this.gradientPanel.PanelBorderStyle.Dark = false;
			this.gradientPanel.PanelBorderStyle.Left = true;
			this.gradientPanel.PanelBorderStyle.Right = true;
			this.gradientPanel.PanelBorderStyle.Top = false;
			this.gradientPanel.Controls.SetChildIndex(this.titlebarControl, 0);
			this.gradientPanel.Controls.SetChildIndex(this.dialogBackgroundControl, 0);
			this.gradientPanel.Controls.SetChildIndex(this.controlBackground, 0);
			this.gradientPanel.Controls.SetChildIndex(this.infoLabel, 0);
			// 
			// titlebarControl
			// 
			resources.ApplyResources(this.titlebarControl, "titlebarControl");
			// 
			// treeView
			// 
			this.treeView.LineColor = System.Drawing.Color.Black;
			// 
			// imageList1
			// 
			this.imageList1.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("imageList1.ImageStream")));
			this.imageList1.Images.SetKeyName(0, "");
			this.imageList1.Images.SetKeyName(1, "");
			this.imageList1.Images.SetKeyName(2, "");
			// 
			// infoLabel
			// 
			resources.ApplyResources(this.infoLabel, "infoLabel");
			this.infoLabel.BackColor = System.Drawing.Color.Transparent;
			this.infoLabel.Name = "infoLabel";
			this.infoLabel.WordWrap = false;
			// 
			// ContactImporterForm
			// 
			this.AcceptButton = this.okButton;
			resources.ApplyResources(this, "$this");
			this.CancelButton = this.cancelButton;
			this.Name = "ContactImporterForm";
			this.dialogBackgroundControl.ResumeLayout(false);
			this.gradientPanel.ResumeLayout(false);
			this.controlBackground.ResumeLayout(false);
			this.ResumeLayout(false);
		}

		public ContactImporterForm(TreeInfo info)
			: base(info)
		{
			InitializeComponent();
			// The label takes the theme text color at creation and again when theme colors change.
			infoLabel.ForeColor =
                SyriFen.Controls.Library.AppColors.Surface.Text.Color;
		}

		/// <summary>
		/// No thread marshalling happens here, so callers on another thread must post this call to
		/// the form's UI thread.
		/// </summary>
		public void SetInfo(String text)
		{
			infoLabel.Text = text;
		}

		/// <summary>
		/// Disables OK and locks the form before raising StartImport, so a second click can't start
		/// a second import while one runs.
		/// </summary>
		protected override void OnOK()
		{
			okButton.Enabled = false;
			Locked = true;
            if (StartImport != null)
            {
                StartImport(this, new EventArgs());
            }
		}

		/// <summary>
		/// Disables both buttons and locks the form, so nothing else can be started or cancelled
		/// while StopImport tears the import down.
		/// </summary>
		protected override void OnCancel()
		{
			okButton.Enabled = false;
			Locked = true;
			cancelButton.Enabled = false;
            if (StopImport != null)
            {
                StopImport(this, new EventArgs());
            }
		}

        protected override void OnStockPaintObjectsChanged()
        {
            infoLabel.ForeColor =
                SyriFen.Controls.Library.AppColors.Surface.Text.Color;
            base.OnStockPaintObjectsChanged();
        }

        /// <summary>
        /// Show the related help file.
        /// </summary>
        protected override void OnHelpRequested(HelpEventArgs hevent)
        {
            // Help is marked handled only when the action service is registered; otherwise the
            // base handler runs.
            SyriFen.Framework.ActionListService service =
                (SyriFen.Framework.ActionListService)SyriFen.Framework.App.ServiceRegistry.Lookup(typeof(SyriFen.Framework.ActionListService).FullName);
            if (service != null)
            {
                service.ExecuteAction("ShowHelp", this, new object[] { "ImportPIM.html" });
                hevent.Handled = true;
            }

            if (!(hevent.Handled))
            {
                base.OnHelpRequested(hevent);
            }
        }

        /// <summary>
        /// Raised on the UI thread from OnOK and OnCancel; with no subscriber the buttons still end
        /// disabled and the form locked.
        /// </summary>
        public event EventHandler StartImport;
		public event EventHandler StopImport;

	}
}

/*
 * Shows progress for a contact import and serves as the importer's controller. The importer pushes
 * ImportStatus values through the explicit Status setter, which hands them to SetStatus on the
 * main UI thread. SetStatus builds the window the first time it is needed, updates the text and
 * progress bar, locks Cancel while saving, and on Done disposes the form and then runs the
 * callback. The Cancelled flag is the shared state: Cancel, the close button and disposal set it,
 * and the importer polls it through IImportController.Cancel.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using SyriFen.Controls;
using SyriFen.Framework;
using AppColors = SyriFen.Controls.Library.AppColors;

using SyriFen.PIMFramework.Services;

namespace SyriFen.YA3.Shutters.ContactShutter {
    /// <summary>
    /// Acts as the importer's controller: it receives status updates and reports whether the user
    /// cancelled.
    /// </summary>
    public class ContactImportProgressForm: Form, IImportController {

        /// <summary>
        /// Whether user pressed Cancel
        /// </summary>
        private bool Cancelled = false;
           
        #region Windows Forms components
        private SyriFen.Controls.GradientPanel gradientPanel;
        private ControlBackground controlBackground;

        private ButtonControl Skip;
        private DialogBackgroundControl dialogBackgroundControl;
        private TitlebarControl titlebarControl;
        private SyriFen.Controls.SideBarControl sideBarControl;

        private DialogInnerPanel InfoFrame;

        private System.Windows.Forms.Label Info;
        private ButtonControl Cancel;
        private SyriFen.Controls.ProgressBar Progress;

        #endregion

        #region Resource strings
        private LocalizableString FoundString;
        private LocalizableString SavingString;
        #endregion

        private System.Windows.Forms.Label Status;

        /// <summary>
        /// Optional completion action that runs after a Done status; when it is null, nothing runs.
        /// </summary>
        private readonly MethodInvoker Callback;

        /// <summary>
        /// Components are not built here; SetStatus builds and shows the form only once an import
        /// turns out large enough, so small imports never show a dialog.
        /// </summary>
        public ContactImportProgressForm (MethodInvoker callback) {
            Callback = callback;
            SetStyle (ControlStyles.AllPaintingInWmPaint, true);
            SetStyle (ControlStyles.DoubleBuffer, true);

            // Unsubscribed in Dispose; without that the shared event would keep this form alive.
            AppColors.Changed += new MethodInvoker(
                this.OnStockPaintObjectsChanged);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ContactImportProgressForm));
            this.gradientPanel = new SyriFen.Controls.GradientPanel();
            this.controlBackground = new SyriFen.Controls.ControlBackground();
            this.Skip = new SyriFen.Controls.ButtonControl();
            this.Cancel = new SyriFen.Controls.ButtonControl();
            this.dialogBackgroundControl = new SyriFen.Controls.DialogBackgroundControl();
            this.InfoFrame = new SyriFen.Controls.DialogInnerPanel();
            this.Progress = new SyriFen.Controls.ProgressBar();
            this.Info = new System.Windows.Forms.Label();
            this.Status = new System.Windows.Forms.Label();
            this.titlebarControl = new SyriFen.Controls.TitlebarControl();
            this.sideBarControl = new SyriFen.Controls.SideBarControl();
            this.FoundString = new SyriFen.Controls.LocalizableString();
            this.SavingString = new SyriFen.Controls.LocalizableString();
            this.gradientPanel.SuspendLayout();
            this.controlBackground.SuspendLayout();
            this.dialogBackgroundControl.SuspendLayout();
            this.InfoFrame.SuspendLayout();
            this.SuspendLayout();
            //
            // gradientPanel
            //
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
            //
            // controlBackground
            //
            resources.ApplyResources(this.controlBackground, "controlBackground");
            this.controlBackground.BackColor = System.Drawing.SystemColors.Control;
            this.controlBackground.Controls.Add(this.Skip);
            this.controlBackground.Controls.Add(this.Cancel);
            this.controlBackground.Name = "controlBackground";
            //
            // Skip
            //
            resources.ApplyResources(this.Skip, "Skip");
            this.Skip.DialogResult = System.Windows.Forms.DialogResult.None;
            this.Skip.Image = null;
            this.Skip.Look = SyriFen.Controls.ButtonLookStyle.Flat;
            this.Skip.Name = "Skip";
            //
            // Cancel
            //
            this.Cancel.BackColor = System.Drawing.Color.Transparent;
            this.Cancel.DialogResult = System.Windows.Forms.DialogResult.None;
            this.Cancel.Image = null;
            resources.ApplyResources(this.Cancel, "Cancel");
            this.Cancel.Look = SyriFen.Controls.ButtonLookStyle.Flat;
            this.Cancel.Name = "Cancel";
            this.Cancel.Click += new System.EventHandler(this.CancelImporting);
            //
            // dialogBackgroundControl
            //
            resources.ApplyResources(this.dialogBackgroundControl, "dialogBackgroundControl");
            this.dialogBackgroundControl.Controls.Add(this.InfoFrame);
            this.dialogBackgroundControl.Controls.Add(this.Status);
            this.dialogBackgroundControl.Dark = false;
            this.dialogBackgroundControl.Name = "dialogBackgroundControl";
            //
            // InfoFrame
            //
            this.InfoFrame.Controls.Add(this.Progress);
            this.InfoFrame.Controls.Add(this.Info);
            this.InfoFrame.CurveHeight = 5;
            resources.ApplyResources(this.InfoFrame, "InfoFrame");
            this.InfoFrame.Name = "InfoFrame";
            //
            // Progress
            //
            this.Progress.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(232)))), ((int)(((byte)(235)))), ((int)(((byte)(240)))));
            resources.ApplyResources(this.Progress, "Progress");
            this.Progress.Maximum = 100;
            this.Progress.Minimum = 0;
            this.Progress.Name = "Progress";
            this.Progress.Value = 0;
            //
            // Info
            //
            this.Info.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.Info, "Info");
            this.Info.Name = "Info";
            //
            // Status
            //
            resources.ApplyResources(this.Status, "Status");
            this.Status.Name = "Status";
            //
            // titlebarControl
            //
            this.titlebarControl.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.titlebarControl, "titlebarControl");
            this.titlebarControl.LogoImage = ((System.Drawing.Image)(resources.GetObject("titlebarControl.LogoImage")));
            this.titlebarControl.Name = "titlebarControl";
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
            this.sideBarControl.UserMovable = true;
            this.sideBarControl.CloseButtonClick += new SyriFen.Controls.SideBarControl.SideBarButtonClickHandler(this.sideBarControl_CloseButtonClick);
            //
            // FoundString
            //
            resources.ApplyResources(this.FoundString, "FoundString");
            //
            // SavingString
            //
            resources.ApplyResources(this.SavingString, "SavingString");
            //
            // ContactImportProgressForm
            //
            resources.ApplyResources(this, "$this");
            this.ControlBox = false;
            this.Controls.Add(this.gradientPanel);
            this.Controls.Add(this.sideBarControl);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "ContactImportProgressForm";
            this.gradientPanel.ResumeLayout(false);
            this.controlBackground.ResumeLayout(false);
            this.dialogBackgroundControl.ResumeLayout(false);
            this.InfoFrame.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion

        /// <summary>
        /// A null message means the import is finished and closes the dialog.
        /// </summary>
        public void UpdateInfo (string msg, int pos, int max) {
            // Info and Progress exist only after SetStatus has run InitializeComponent, so this
            // method relies on the form already being built.
            if (msg == null) {
                Close ();
            } else {
                Info.Text = msg;
                Progress.Maximum = max;
                Progress.Value = pos;
            }
        }

        /// <summary>
        /// Matches the signature of SetStatus so the UI thread executor can call it with the status
        /// as its only argument.
        /// </summary>
        private delegate void SetStatusMethod (ImportStatus status);

        private void SetStatus (ImportStatus status) {
            // A missing handle means the components and window have not been created yet.
            if (!IsHandleCreated) {
                // Only an Importing stage with more than 10 items creates the window, e.g. Max 11 shows
                // it and Max 10 does not. Until then every other stage but Done is dropped.
                if (status.Stage == ImportStage.Importing && status.Max > 10) {
                    InitializeComponent ();
                    Show ();
                } else if (status.Stage != ImportStage.Done) {
                    return;
                }
            }

            // A Done status also reaches this switch when the window was never built, so a small
            // import still gets disposed and still fires its callback.
            switch (status.Stage) {
            case ImportStage.Importing:
                // The label reads as the found text, a space, then the importer's text for this
                // step.
                Info.Text = FoundString + " " + status.Text;
                // Maximum is refreshed on every Importing update because the importer may report a
                // different total each time.
                Progress.Maximum = status.Max;
                Progress.Value = status.Pos;
                break;
            case ImportStage.Saving:
                Status.Text = SavingString;
                // Cancelling is disabled once saving starts.
                Cancel.Enabled = false;
                break;
            case ImportStage.Done:
                // Dispose runs before the callback, so the callback sees the dialog already gone.
                this.Dispose ();
                if (Callback != null) {
                    Callback.Invoke();
                }
                break;
            }
        }

        #region IImportController Members

        /// <summary>
        /// The importer may set this from a worker thread, so the update is marshalled to the main
        /// UI thread before touching controls.
        /// </summary>
        ImportStatus IImportController.Status { set { 
            // Control properties may only be changed on the thread that owns them, so SetStatus
            // always runs through the main UI thread.
            App.MainUIThread.Execute (
                new SetStatusMethod (SetStatus), value);
        } }

        /// <summary>
        /// Read by the importer to stop; set by Cancel, the close button, or disposal.
        /// </summary>
        bool IImportController.Cancel {
            get {
                return Cancelled;
            }
        }

        #endregion

        private void sideBarControl_CloseButtonClick() {
            // Raises the same flag as the Cancel button, so closing the dialog also asks the
            // importer to stop.
            Cancelled = true;
            Cancel.Enabled = false;
        }

        private void CancelImporting(object sender, System.EventArgs e) {
            Cancelled = true;
            // Disabling the button makes the cancel request a one-time action.
            Cancel.Enabled = false;
        }

        protected override void OnActivated( EventArgs e ) {
            // The side bar is dimmed while another window is active and restored when this dialog
            // regains focus.
            sideBarControl.Dimmed = false;
            base.OnActivated( e );
        }

        protected override void OnDeactivate( EventArgs e ) {
            sideBarControl.Dimmed = true;
            base.OnDeactivate( e );
        }

        protected override void Dispose( bool disposing ) {
            if( disposing ) {
                try {
                    // Marks the import cancelled so an importer still polling stops once the
                    // dialog is gone.
                    Cancelled = true;
                    AppColors.Changed -= new MethodInvoker(
                        this.OnStockPaintObjectsChanged);
                } finally {
                    // The finally block makes base disposal run even if unsubscribing from the
                    // color event throws.
                    base.Dispose (disposing);
                }
            }
        }

        protected override void OnHelpRequested( HelpEventArgs hevent ) {
            // The service is looked up by its full type name, and the result is null when nothing
            // is registered under that name.
            ActionListService als = (ActionListService) App.ServiceRegistry.Lookup (
                typeof(ActionListService).FullName);
            
            // Falls back to default help handling when no action list service is registered.
            if (als != null) {
                als.ExecuteAction ("ShowHelp", this, "ImportPIM.html");
                hevent.Handled = true;
            }

            // Base handling runs only when the help action did not already mark the event as
            // handled.
            if (!hevent.Handled) {
                base.OnHelpRequested( hevent );
            }
        }

        private void OnStockPaintObjectsChanged() {
            // Passing true also invalidates child controls, so the whole dialog repaints with the
            // new application colors.
            Invalidate (true);
        }

    }

}

/*
 * Shows the result of a contact import. The count constructor fills two labels with localized
 * text. The OK button and the side bar close button both close and then dispose the form, and
 * disposing raises OperationComplete. The check box reports its inverted state through ShowAgain,
 * so the caller must attach a ShowAgain handler before the box can be toggled and an
 * OperationComplete handler before the form is disposed. Theme colour changes repaint the form
 * until disposal unhooks the handler.
 */
using System;
using System.Windows.Forms;
using SyriFen.Controls;
using SyriFen.Library;
using SyriFen.Controls.Library;

namespace SyriFen.YA3.ContactImportCheckerService
{
    /// <summary>
    /// Summary description for ImportSummaryDialog.
    /// </summary>
    public class ImportSummaryDialog : System.Windows.Forms.Form
    {

        public SideBarControl sideBarControl1;
        public GradientPanel gradientPanel1;
        public TitlebarControl titlebarControl1;
        public DialogBackgroundControl dialogBackgroundControl1;
        public ControlBackground controlBackground1;
        public ButtonControl okButton;
        private CheckBox checkBox1;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.Label label2;

        /// <summary>
        /// A multicast field that SubscribeToShowAgain and UnsubscribeFromShowAgain add handlers to
        /// and remove handlers from; each handler receives the negated check state.
        /// </summary>
        public ContactImportChecker.ShowAgainDelegate ShowAgain;

        public System.Windows.Forms.Label Label1
        {
            get { return label1; }
            set { label1 = value; }
        }

        public System.Windows.Forms.Label Label2
        {
            get { return label2; }
            set { label2 = value; }
        }

        public System.ComponentModel.Container components = null;
        public SyriFen.Contacts.IContact contact;
        protected bool userButtonClicked = false;
        /// <summary>
        /// Invoked with no arguments from Dispose(true), so handlers run on every explicit
        /// disposal, whether it starts from OK, the side bar close button or a caller.
        /// </summary>
        public ContactImportChecker.OperationCompleteDelegate OperationComplete;

        public ImportSummaryDialog()
        {
            InitializeComponent();
            Icon = SyriFen.Framework.App.AppIcon;
            // AppColors.Changed is static, so the form stays referenced by it until Dispose
            // removes this handler.
            AppColors.Changed += new MethodInvoker(OnStockPaintObjectsChanged);
        }

        public ImportSummaryDialog(int ignored, int created, int replaced, int merged, int cancelled, int total)
        {
            InitializeComponent();
            Icon = SyriFen.Framework.App.AppIcon;
            AppColors.Changed += new MethodInvoker(OnStockPaintObjectsChanged);
            buildResultsLabels(ignored, created, replaced, merged, cancelled, total);

        }

        /// <summary>
        /// label1 gets the processed-of-total line, where processed is total minus cancelled.
        /// label2 gets one newline-ended line per positive count, in the order ignored, created,
        /// replaced, merged, cancelled. A count of 1 uses the singular string as is, and larger
        /// counts fill the plural format. For example, total 10, cancelled 2, created 5 and merged
        /// 3 give 8 of 10 plus three lines. A zero or negative count adds no line, and when every
        /// count is zero label2 is empty.
        /// </summary>
        private void buildResultsLabels(int ignored, int created, int replaced, int merged, int cancelled, int total)
        {
            System.Text.StringBuilder theText = new System.Text.StringBuilder("");
            string sContact = LocalizationHelper.LoadString("onecontact", ResourceHelper.GetResourceManager());
            string sContacts = LocalizationHelper.LoadString("xcontacts", ResourceHelper.GetResourceManager());

            label1.Text = String.Format(LocalizationHelper.LoadString("import_processed", ResourceHelper.GetResourceManager()), total - cancelled, total);

            if (ignored > 0)
            {
               theText.Append(string.Format("{0}: {1}\n", LocalizationHelper.LoadString("contact_ignored", ResourceHelper.GetResourceManager()), ((ignored == 1 ? sContact : string.Format(sContacts, ignored)))));
            }

            if (created > 0)
            {
                theText.Append(string.Format("{0}: {1}\n", LocalizationHelper.LoadString("contact_created", ResourceHelper.GetResourceManager()), ((created == 1 ? sContact : string.Format(sContacts, created)))));
            }

            if (replaced > 0)
            {
                theText.Append(string.Format("{0}: {1}\n", LocalizationHelper.LoadString("contact_replaced", ResourceHelper.GetResourceManager()), ((replaced == 1 ? sContact : string.Format(sContacts, replaced)))));
            }

            if (merged > 0)
            {
                theText.Append(string.Format("{0}: {1}\n", LocalizationHelper.LoadString("contact_merged", ResourceHelper.GetResourceManager()), ((merged == 1 ? sContact : string.Format(sContacts, merged)))));
            }

            if (cancelled > 0)
            {
                theText.Append(string.Format("{0}: {1}\n", LocalizationHelper.LoadString("contact_cancelled", ResourceHelper.GetResourceManager()), ((cancelled == 1 ? sContact : string.Format(sContacts, cancelled)))));
            }

            label2.Text = theText.ToString();
        }

        protected void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ImportSummaryDialog));
            this.sideBarControl1 = new SyriFen.Controls.SideBarControl();
            this.gradientPanel1 = new SyriFen.Controls.GradientPanel();
            this.checkBox1 = new System.Windows.Forms.CheckBox();
            this.dialogBackgroundControl1 = new SyriFen.Controls.DialogBackgroundControl();
            this.label2 = new SyriFen.Controls.FlatLabel();
            this.label1 = new SyriFen.Controls.FlatLabel();
            this.titlebarControl1 = new SyriFen.Controls.TitlebarControl();
            this.controlBackground1 = new SyriFen.Controls.ControlBackground();
            this.okButton = new SyriFen.Controls.ButtonControl();
            this.gradientPanel1.SuspendLayout();
            this.dialogBackgroundControl1.SuspendLayout();
            this.controlBackground1.SuspendLayout();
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
            this.sideBarControl1.UserMovable = true;
            this.sideBarControl1.CloseButtonClick += new SyriFen.Controls.SideBarControl.SideBarButtonClickHandler(this.OnCloseButtonClick);
            // 
            // gradientPanel1
            // 
            this.gradientPanel1.Controls.Add(this.checkBox1);
            this.gradientPanel1.Controls.Add(this.dialogBackgroundControl1);
            this.gradientPanel1.Controls.Add(this.titlebarControl1);
            this.gradientPanel1.Controls.Add(this.controlBackground1);
            resources.ApplyResources(this.gradientPanel1, "gradientPanel1");
            this.gradientPanel1.Name = "gradientPanel1";
            this.gradientPanel1.PanelBorderStyle.Bottom = true;
            this.gradientPanel1.PanelBorderStyle.Dark = false;
            this.gradientPanel1.PanelBorderStyle.Left = true;
            this.gradientPanel1.PanelBorderStyle.Right = true;
            this.gradientPanel1.PanelBorderStyle.Top = true;
            // 
            // checkBox1
            // 
            resources.ApplyResources(this.checkBox1, "checkBox1");
            this.checkBox1.BackColor = System.Drawing.Color.Transparent;
            this.checkBox1.Name = "checkBox1";
            this.checkBox1.UseVisualStyleBackColor = false;
            this.checkBox1.CheckedChanged += new System.EventHandler(this.checkBox1_CheckedChanged);
            // 
            // dialogBackgroundControl1
            // 
            resources.ApplyResources(this.dialogBackgroundControl1, "dialogBackgroundControl1");
            this.dialogBackgroundControl1.Controls.Add(this.label2);
            this.dialogBackgroundControl1.Controls.Add(this.label1);
            this.dialogBackgroundControl1.Dark = false;
            this.dialogBackgroundControl1.Name = "dialogBackgroundControl1";
            // 
            // label2
            // 
            this.label2.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label1
            // 
            this.label1.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // titlebarControl1
            // 
            this.titlebarControl1.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.titlebarControl1, "titlebarControl1");
            this.titlebarControl1.LogoImage = ((System.Drawing.Image)(resources.GetObject("titlebarControl1.LogoImage")));
            this.titlebarControl1.Name = "titlebarControl1";
            // 
            // controlBackground1
            // 
            resources.ApplyResources(this.controlBackground1, "controlBackground1");
            this.controlBackground1.BackColor = System.Drawing.SystemColors.Control;
            this.controlBackground1.Controls.Add(this.okButton);
            this.controlBackground1.Name = "controlBackground1";
            // 
            // okButton
            // 
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.BackColor = System.Drawing.Color.Transparent;
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.okButton.Image = null;
            this.okButton.Look = SyriFen.Controls.ButtonLookStyle.Flat;
            this.okButton.Name = "okButton";
            this.okButton.Click += new System.EventHandler(this.OnButtonClick);
            // 
            // ImportSummaryDialog
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.gradientPanel1);
            this.Controls.Add(this.sideBarControl1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.KeyPreview = true;
            this.Name = "ImportSummaryDialog";
            this.gradientPanel1.ResumeLayout(false);
            this.dialogBackgroundControl1.ResumeLayout(false);
            this.controlBackground1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                // A fresh delegate removes the one added in the constructor because delegates
                // compare equal by target and method.
                AppColors.Changed -= new MethodInvoker(OnStockPaintObjectsChanged);
                // Reached only when disposing is true, so finalization never raises
                // OperationComplete.
                OperationComplete();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// remove the maximize box from the window
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                cp.Style |= 0x000A0000;		// turn on the system menu and minimize box
                cp.Style &= ~0x00010000;	// turn off the maximize button
                return cp;
            }
        }

        /// <summary>
        /// Show the related help file.
        /// </summary>
        protected override void OnHelpRequested(HelpEventArgs hevent)
        {
            // Once the form is disposed, help requests are ignored entirely.
            if (this.IsDisposed)
            {
                return;
            }

            SyriFen.Framework.ActionListService service =
                (SyriFen.Framework.ActionListService)SyriFen.Framework.App.ServiceRegistry.Lookup(typeof(SyriFen.Framework.ActionListService).FullName);
            if (service != null)
            {
                // The service is looked up by its full type name. When none is registered, the
                // event stays unhandled and falls through to the base handler.
                service.ExecuteAction("ShowHelp", this, new object[] { "ImportPIM.html" });
                hevent.Handled = true;
            }

            if (!(hevent.Handled))
            {
                base.OnHelpRequested(hevent);
            }
        }

        /// <summary>
        /// Called when the stock colors change, usually due
        /// to the use changing themes or the color of the theme
        /// changing
        /// </summary>
        private void OnStockPaintObjectsChanged()
        {
            // Passing true also invalidates every nested panel, label and button, so child
            // controls repaint with the new colours.
            this.Invalidate(true);
        }

        private void OnButtonClick(object sender, EventArgs e)
        {
            // Close ends the modal loop first; Dispose then raises OperationComplete and releases the
            // handlers. Disposed first, Mono's modal loop left the windows it disabled disabled.
            Close();
            Dispose();
        }

        /// <summary>
        /// Because this method is virtual, a derived dialog can change what the side bar close
        /// button does; by default it takes the same close-then-dispose path as OK.
        /// </summary>
        protected virtual void OnCloseButtonClick()
        {
            // emulate a user clicking the OK button
            OnButtonClick(okButton, EventArgs.Empty);
        }

        private void checkBox1_CheckedChanged(object sender, EventArgs e)
        {
            // The value is negated, so a checked box sends false and a cleared box sends true.
            ShowAgain(!checkBox1.Checked);
        }

        public void SubscribeToShowAgain(ContactImportChecker.ShowAgainDelegate eventHandler)
        {
            this.ShowAgain += eventHandler;
        }
        public void UnsubscribeFromShowAgain(ContactImportChecker.ShowAgainDelegate eventHandler)
        {
            this.ShowAgain -= eventHandler;
        }

        public void SubscribeToOperationComplete(ContactImportChecker.OperationCompleteDelegate eventHandler)
        {
            this.OperationComplete += eventHandler;
        }
    }
}

/*
 * A borderless dialog for editing a mail-client source's settings: a profile name, or the client
 * default, plus a password. The constructor lists the given profiles in the combo and loads saved
 * values from a PIMConfig, and GetConfig builds a new PIMConfig from the controls after the dialog
 * closes. The OK and Cancel handlers only set DialogResult and close; checking the default box
 * disables the combo. The side bar dims with activation, and a color-change subscription repaints
 * the form from its first move until it is disposed.
 */
using SyriFen.Controls;
using SyriFen.PIM;
using SyriFen.PIM.OutlookEx;
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace SyriFen.DesktopAssistant.PIM
{
    [Developmental]
    public class OutlookPropertiesForm : Form, ISourcePropertiesForm
    {
        private GradientPanel gradientPanel;
        private ControlBackground controlBackground;
        private ButtonControl cancelButton;
        private ButtonControl okButton;
        private DialogBackgroundControl dialogBackgroundControl;
        private TitlebarControl titlebarControl;
        private SideBarControl sideBarControl;
        private Label label1;
        private Label label2;
        private ComboBoxControl profileCombo;
        private TextBoxControl passwordBox;
        private CheckBoxControl useDefaultBox;

        protected override void OnActivated(EventArgs e)
        {
            // The side bar is drawn dimmed while the dialog is inactive and restored when it
            // regains focus.
            sideBarControl.Dimmed = false;
            base.OnActivated(e);
        }

        protected override void OnDeactivate(EventArgs e)
        {
            sideBarControl.Dimmed = true;
            base.OnDeactivate(e);
        }

        private void OnStockPaintObjectsChanged()
        {
            // Passing true also invalidates every child control, so the custom-drawn panels and
            // buttons repaint with the new colors too.
            this.Invalidate(true);
        }

        /// <summary>
        /// Adds WS_SYSMENU (0x80000) and WS_MINIMIZEBOX (0x20000) and clears WS_MAXIMIZEBOX
        /// (0x10000), so the borderless form keeps a system menu and can be minimized from the
        /// taskbar but not maximized.
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                cp.Style |= 0xA0000;
                cp.Style &= ~0x10000;
                return cp;
            }
        }

        /// <summary>
        /// Both config entries are cast to string, so their Data must be a string or null, or the
        /// cast throws InvalidCastException.
        /// </summary>
        public OutlookPropertiesForm(IEnumerable<IProfile> profiles, PIMConfig config)
        {
            this.InitializeComponent();

            // A null Profile means "use the client's default profile"; GetConfig writes null back
            // for the same case.
            string profile = (string)config["Profile"].Data;
            foreach (IProfile p in profiles)
            {
                this.profileCombo.Items.Add(p.Name);
                // If more than one profile is marked default, the last one's name is left in the
                // combo; with an empty list the combo stays empty.
                if (p.Default)
                    this.profileCombo.Text = p.Name;
            }
            // This runs after the loop so a saved profile overrides the default name the loop put
            // in the combo.
            if (profile != null)
            {
                // The DropDown style accepts free text, so a saved name not among the listed
                // profiles still shows as typed.
                this.profileCombo.Text = profile;
                this.profileCombo.Enabled = true;
                this.useDefaultBox.Checked = false;
            }
            else
            {
                this.profileCombo.Enabled = false;
                this.useDefaultBox.Checked = true;
            }
            this.passwordBox.Text = (string)config["Password"].Data;
        }

        protected override void OnLocationChanged(EventArgs e)
        {
            // Removing before adding keeps exactly one subscription however often the form moves,
            // because delegates to the same instance method compare equal.
            SyriFen.Controls.Library.AppColors.Changed -= new MethodInvoker(OnStockPaintObjectsChanged);
            SyriFen.Controls.Library.AppColors.Changed += new MethodInvoker(OnStockPaintObjectsChanged);
            base.OnLocationChanged(e);
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // AppColors.Changed is static, so the handler must be detached here or the event
                // keeps this form alive after it closes.
                SyriFen.Controls.Library.AppColors.Changed -= new MethodInvoker(OnStockPaintObjectsChanged);
            }
            base.Dispose(disposing);
        }

        #region Designer generated code
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OutlookPropertiesForm));
            this.gradientPanel = new SyriFen.Controls.GradientPanel();
            this.controlBackground = new SyriFen.Controls.ControlBackground();
            this.cancelButton = new SyriFen.Controls.ButtonControl();
            this.okButton = new SyriFen.Controls.ButtonControl();
            this.dialogBackgroundControl = new SyriFen.Controls.DialogBackgroundControl();
            this.useDefaultBox = new SyriFen.Controls.CheckBoxControl();
            this.passwordBox = new SyriFen.Controls.TextBoxControl();
            this.label2 = new SyriFen.Controls.FlatLabel();
            this.label1 = new SyriFen.Controls.FlatLabel();
            this.profileCombo = new SyriFen.Controls.ComboBoxControl();
            this.titlebarControl = new SyriFen.Controls.TitlebarControl();
            this.sideBarControl = new SyriFen.Controls.SideBarControl();
            this.gradientPanel.SuspendLayout();
            this.controlBackground.SuspendLayout();
            this.dialogBackgroundControl.SuspendLayout();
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
            this.controlBackground.Controls.Add(this.cancelButton);
            this.controlBackground.Controls.Add(this.okButton);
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
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // okButton
            // 
            this.okButton.BackColor = System.Drawing.Color.Transparent;
            this.okButton.DialogResult = System.Windows.Forms.DialogResult.None;
            this.okButton.Image = null;
            resources.ApplyResources(this.okButton, "okButton");
            this.okButton.Look = SyriFen.Controls.ButtonLookStyle.Metallic;
            this.okButton.Name = "okButton";
            this.okButton.Click += new System.EventHandler(this.okButton_Click);
            // 
            // dialogBackgroundControl
            // 
            resources.ApplyResources(this.dialogBackgroundControl, "dialogBackgroundControl");
            this.dialogBackgroundControl.Controls.Add(this.useDefaultBox);
            this.dialogBackgroundControl.Controls.Add(this.passwordBox);
            this.dialogBackgroundControl.Controls.Add(this.label2);
            this.dialogBackgroundControl.Controls.Add(this.label1);
            this.dialogBackgroundControl.Controls.Add(this.profileCombo);
            this.dialogBackgroundControl.Dark = false;
            this.dialogBackgroundControl.Name = "dialogBackgroundControl";
            // 
            // useDefaultBox
            // 
            this.useDefaultBox.Checked = true;
            this.useDefaultBox.CheckState = System.Windows.Forms.CheckState.Checked;
            this.useDefaultBox.ForeColor = System.Drawing.SystemColors.ControlText;
            resources.ApplyResources(this.useDefaultBox, "useDefaultBox");
            this.useDefaultBox.Name = "useDefaultBox";
            this.useDefaultBox.CheckedChanged += new System.EventHandler(this.useDefaultBox_CheckedChanged);
            // 
            // passwordBox
            // 
            resources.ApplyResources(this.passwordBox, "passwordBox");
            this.passwordBox.Name = "passwordBox";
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
            // profileCombo
            // 
            this.profileCombo.Border = true;
            this.profileCombo.DisplayMode = SyriFen.Controls.ComboBoxControlDisplayMode.Tall;
            this.profileCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDown;
            this.profileCombo.DropDownWidth = 232;
            resources.ApplyResources(this.profileCombo, "profileCombo");
            this.profileCombo.ItemStyle = SyriFen.Controls.ComboBoxItemBackgroundStyle.MultiColor;
            this.profileCombo.MaxTextLength = 32767;
            this.profileCombo.Name = "profileCombo";
            this.profileCombo.SelectionStart = 0;
            this.profileCombo.Style = SyriFen.Controls.ComboBoxControlStyle.Flat;
            this.profileCombo.TextAlignment = System.Drawing.StringAlignment.Near;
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
            // 
            // $this
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.gradientPanel);
            this.Controls.Add(this.sideBarControl);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.KeyPreview = true;
            this.Name = "OutlookPropertiesForm";
            this.gradientPanel.ResumeLayout(false);
            this.controlBackground.ResumeLayout(false);
            this.dialogBackgroundControl.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        private void okButton_Click(object sender, EventArgs e)
        {
            // The designer leaves both buttons at DialogResult.None, so the result is set here
            // before closing.
            this.DialogResult = DialogResult.OK;
            this.Close();
        }

        private void cancelButton_Click(object sender, EventArgs e)
        {
            this.DialogResult = DialogResult.Cancel;
            this.Close();
        }

        private void useDefaultBox_CheckedChanged(object sender, EventArgs e)
        {
            // The constructor sets Enabled itself as well as Checked, so the combo state does not
            // rely on this handler firing during construction.
            this.profileCombo.Enabled = !this.useDefaultBox.Checked;
        }

        /// <summary>
        /// Whatever is typed in the combo is returned, not only a listed profile. For example, with
        /// the box unchecked and the combo empty, Profile becomes "" rather than null, and the
        /// constructor then treats "" as a named profile instead of the default.
        /// </summary>
        public PIMConfig GetConfig()
        {
            PIMConfig config = new PIMConfig();
            // The profile text is dropped while the default box is checked, even if the combo
            // still shows a name.
            config["Profile"].Data = (this.useDefaultBox.Checked ? null : this.profileCombo.Text);
            config["Password"].Data = this.passwordBox.Text;
            return config;
        }
    }
}

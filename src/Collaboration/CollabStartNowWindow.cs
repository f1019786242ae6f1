/*
 * Presents a borderless dialog that asks for a conference topic, password and public flag, and
 * reports the choice through DialogResult and three properties. The constructor restores a saved
 * window location, picks localized texts by a feature flag, and subscribes to appearance and color
 * change events, which Dispose removes again. Start and join copies the control values into the
 * properties and closes with OK. Cancel and the side bar close button close with Cancel. Closing
 * stores the location under the key the constructor reads.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Reflection;
using System.Resources;
using SyriFen.Controls;
using SyriFen.Framework;
using SyriFen.Collaboration;
using SyriFen.Controls.Services;
using SyriFen.Library;
using SyriFen.YA3;

namespace SyriFen.Collaboration
{
	/// <summary>
	/// Summary description for CollabStartNow.
	/// </summary>
	public class CollabStartNowWindow : System.Windows.Forms.Form
	{
		private SyriFen.Controls.GradientPanel gradientPanel1;
		private SyriFen.Controls.TitlebarControl titlebarControl1;
		private SyriFen.Controls.DialogBackgroundControl dialogBackgroundControl1;
		private SyriFen.Controls.ControlBackground controlBackground1;
		private SyriFen.Controls.ButtonControl bt_startandjoin;
		private SyriFen.Controls.ButtonControl bt_cancel;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Label label3;
        private TextBoxControl tb_conftopic;
        private TextBoxControl tb_confpassword;
        private CheckBoxControl cb_confpublic;
        private MirrorablePanel mirroredPanel;

        /// <summary>
        /// Backs PublicConference; it stays false unless Start and join copies the checkbox state
        /// into it.
        /// </summary>
        private bool publicconf = false;


        private readonly AppearanceService appearanceService = null;

        private SideBarControl sideBarControl1;


        /// <summary>
        /// Required designer variable.
        /// </summary>
        private readonly System.ComponentModel.Container components = null;

        /// <summary>
        /// Topic and password stay empty unless Start and join copies the text boxes into them.
        /// </summary>
        private string topic = "";
        private string password = "";

		public CollabStartNowWindow()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

            Icon = SyriFen.Framework.App.AppIcon;

            // The store may be absent; then the window keeps the designer's start position.
            StoreService store = App.ServiceRegistry.Lookup(typeof(StoreService).FullName) as StoreService;

            if (store != null)
            {
                // The key is the full type name plus ":WindowLocation", the same key OnClosing
                // writes.
                object loc = store[GetType().FullName + ":WindowLocation"];

                if (loc != null)
                {
                    Location = ((Point)loc);
                    // The restored point is passed with 50 and the origin to
                    // ForceLocationOnScreen, and Manual start position is needed or Windows Forms
                    // would ignore the assigned Location.
                    Gfx.ForceLocationOnScreen(this, 50, new Point(0, 0));
                    StartPosition = FormStartPosition.Manual;
                }
            }


            System.Resources.ResourceManager resman = YA3.ResourceHelper.GetResourceManager();

            // When entry 9 of the feature table is enabled, the "Collab" strings are used;
            // otherwise the "Video" strings.
            if (SyriFen.Framework.App.FeatureTable[9].Enabled)
            {
                label1.Text = LocalizationHelper.LoadString("collab_StartNow_Description_Web", resman);
                cb_confpublic.Text = LocalizationHelper.LoadString("collab_StartNow_isPublic_Collab", resman);

                string titleString = LocalizationHelper.LoadString("startnowCollab#dashyourassistant", resman); 
                // The long title is kept only if it fits within the title bar width minus 84
                // pixels; for a 300 pixel bar the limit is 216, so a title measuring 220 switches
                // to the shorter resource string.
                if (measureString(titleString) > (titlebarControl1.Width - 84))  
                {
                    titleString = LocalizationHelper.LoadString("startnowCollab#rs_dashya", resman);   
                }

                titlebarControl1.Text = titleString;

            }
            else
            {
                label1.Text = LocalizationHelper.LoadString("collab_StartNow_Description_Video", YA3.ResourceHelper.GetResourceManager());
                cb_confpublic.Text = LocalizationHelper.LoadString("collab_StartNow_isPublic_Video", YA3.ResourceHelper.GetResourceManager());

                string titleString = LocalizationHelper.LoadString("startnowVideo#dashyourassistant", resman);
                if (measureString(titleString) > (titlebarControl1.Width - 84))
                {
                    titleString = LocalizationHelper.LoadString("startnowVideo#rs_dashya", resman);
                }
                titlebarControl1.Text = titleString;
            }

            // This lookup must succeed, unlike the store lookup; otherwise construction stops with
            // an exception before the color handler is attached.
            appearanceService = App.ServiceRegistry.Lookup(typeof(AppearanceService).FullName) as AppearanceService;

            if (appearanceService == null)
            {
                throw new ApplicationException("Cannnot find " + typeof(AppearanceService).FullName + " service.");
            }

            appearanceService.Change += new AppearanceService.AppearanceChanged(OnAppearanceChanged);

            Text = titlebarControl1.Text;

            // Starting from Cancel means only the Start and join handler reports OK.
            DialogResult = System.Windows.Forms.DialogResult.Cancel;

            SyriFen.Controls.Library.AppColors.Changed += new System.Windows.Forms.MethodInvoker(OnStockPaintObjectsChanged);
		}

        /// <summary>
        /// Recolors the input panel from the shared flat-area color whenever the application colors
        /// change.
        /// </summary>
        private void OnStockPaintObjectsChanged()
        {
            mirroredPanel.BackColor = SyriFen.Controls.Library.AppColors.FlatArea.Basis.Color;
            Refresh();
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
                
                // A new delegate built from the same target and method compares equal, so this
                // removes the handler added in the constructor.
                appearanceService.Change -= new AppearanceService.AppearanceChanged(OnAppearanceChanged);

                SyriFen.Controls.Library.AppColors.Changed -= new System.Windows.Forms.MethodInvoker(OnStockPaintObjectsChanged);
            }

            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CollabStartNowWindow));
            this.gradientPanel1 = new SyriFen.Controls.GradientPanel();
            this.controlBackground1 = new SyriFen.Controls.ControlBackground();
            this.bt_cancel = new SyriFen.Controls.ButtonControl();
            this.bt_startandjoin = new SyriFen.Controls.ButtonControl();
            this.dialogBackgroundControl1 = new SyriFen.Controls.DialogBackgroundControl();
            this.mirroredPanel = new SyriFen.Controls.MirrorablePanel();
            cb_confpublic = new SyriFen.Controls.CheckBoxControl();
            tb_confpassword = new SyriFen.Controls.TextBoxControl();
            tb_conftopic = new SyriFen.Controls.TextBoxControl();
            label3 = new SyriFen.Controls.FlatLabel();
            label2 = new SyriFen.Controls.FlatLabel();
            label1 = new SyriFen.Controls.FlatLabel();
            titlebarControl1 = new SyriFen.Controls.TitlebarControl();
            this.sideBarControl1 = new SyriFen.Controls.SideBarControl();
            this.gradientPanel1.SuspendLayout();
            this.controlBackground1.SuspendLayout();
            this.dialogBackgroundControl1.SuspendLayout();
            mirroredPanel.SuspendLayout();
            this.SuspendLayout();
            //
            // gradientPanel1
            //
            this.gradientPanel1.Controls.Add(this.controlBackground1);
            this.gradientPanel1.Controls.Add(this.dialogBackgroundControl1);
            gradientPanel1.Controls.Add(titlebarControl1);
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
            this.controlBackground1.BackColor = System.Drawing.SystemColors.Control;
            this.controlBackground1.Controls.Add(this.bt_cancel);
            this.controlBackground1.Controls.Add(this.bt_startandjoin);
            resources.ApplyResources(this.controlBackground1, "controlBackground1");
            this.controlBackground1.Name = "controlBackground1";
            //
            // bt_cancel
            //
            this.bt_cancel.BackColor = System.Drawing.Color.Transparent;
            this.bt_cancel.DialogResult = System.Windows.Forms.DialogResult.None;
            this.bt_cancel.Image = null;
            resources.ApplyResources(this.bt_cancel, "bt_cancel");
            this.bt_cancel.Look = SyriFen.Controls.ButtonLookStyle.Flat;
            this.bt_cancel.Name = "bt_cancel";
            this.bt_cancel.Click += new System.EventHandler(this.bt_cancel_Click);
            //
            // bt_startandjoin
            //
            this.bt_startandjoin.BackColor = System.Drawing.Color.Transparent;
            this.bt_startandjoin.DialogResult = System.Windows.Forms.DialogResult.None;
            this.bt_startandjoin.Image = null;
            resources.ApplyResources(this.bt_startandjoin, "bt_startandjoin");
            this.bt_startandjoin.Look = SyriFen.Controls.ButtonLookStyle.Flat;
            this.bt_startandjoin.Name = "bt_startandjoin";
            this.bt_startandjoin.Click += new System.EventHandler(this.bt_startandjoin_Click);
            //
            // dialogBackgroundControl1
            //
            this.dialogBackgroundControl1.Controls.Add(this.mirroredPanel);
            this.dialogBackgroundControl1.Controls.Add(this.label1);
            this.dialogBackgroundControl1.Dark = false;
            resources.ApplyResources(this.dialogBackgroundControl1, "dialogBackgroundControl1");
            this.dialogBackgroundControl1.Name = "dialogBackgroundControl1";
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
            this.titlebarControl1.TabStop = false;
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
            this.sideBarControl1.HasMinimizeButton = true;
            this.sideBarControl1.MinimizeButton_ToolTip = "";
            this.sideBarControl1.Name = "sideBarControl1";
            this.sideBarControl1.Resizable = false;
            this.sideBarControl1.TabStop = false;
            this.sideBarControl1.UserMovable = true;
            this.sideBarControl1.MinimizeButtonClick += new SyriFen.Controls.SideBarControl.SideBarButtonClickHandler(this.OnSideBarMinimizeClicked);
            this.sideBarControl1.CloseButtonClick += new SyriFen.Controls.SideBarControl.SideBarButtonClickHandler(this.OnSideBarClose);
            //
            // mirroredPanel
            //
            mirroredPanel.Controls.Add(cb_confpublic);
            mirroredPanel.Controls.Add(tb_confpassword);
            mirroredPanel.Controls.Add(tb_conftopic);
            mirroredPanel.Controls.Add(label3);
            mirroredPanel.Controls.Add(label2);
            resources.ApplyResources(mirroredPanel, "mirroredPanel");
            mirroredPanel.Name = "mirroredPanel";

            //
            // cb_confpublic
            //
            cb_confpublic.ForeColor = System.Drawing.SystemColors.ControlText;
            resources.ApplyResources(cb_confpublic, "cb_confpublic");
            cb_confpublic.Name = "cb_confpublic";

            //
            // tb_confpassword
            //
            resources.ApplyResources(tb_confpassword, "tb_confpassword");
            tb_confpassword.Name = "tb_confpassword";

            //
            // tb_conftopic
            //
            resources.ApplyResources(tb_conftopic, "tb_conftopic");
            tb_conftopic.Name = "tb_conftopic";
            
            //
            // label3
            //
            label3.BackColor = System.Drawing.Color.Transparent;
            resources.ApplyResources(label3, "label3");
            label3.Name = "label3";
            
            //
            // label2
            //
            resources.ApplyResources(label2, "label2");
            label2.Name = "label2";
            //
            // CollabStartNowWindow
            // 
            resources.ApplyResources(this, "$this");
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Controls.Add(this.sideBarControl1);
            this.Controls.Add(this.gradientPanel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Name = "CollabStartNowWindow";
            this.gradientPanel1.ResumeLayout(false);
            this.controlBackground1.ResumeLayout(false);
            this.dialogBackgroundControl1.ResumeLayout(false);
            mirroredPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
		#endregion

        private void OnAppearanceChanged()
        {
            this.Refresh();
        }

        /// <summary>
        /// Filled in by the Start and join handler; callers read them after the dialog returns OK.
        /// </summary>
        public bool PublicConference
        { 
            get { return publicconf; }
            set { publicconf = value; }
        }
        public string Topic
        { 
            get { return topic; }
            set { topic = value; }
        }
        public string Password
        { 
            get { return password; }
            set { password = value; }
        }


        private void bt_cancel_Click(object sender, System.EventArgs e) 
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Copies checkbox and text box values into the properties so they remain readable after
        /// the form closes.
        /// </summary>
        private void bt_startandjoin_Click(object sender, System.EventArgs e)
        {
            DialogResult = DialogResult.OK;
            this.PublicConference = cb_confpublic.Checked;
            this.Topic = tb_conftopic.Text;
            this.Password = tb_confpassword.Text;

            Close();
        }

		/// <summary>
		/// Closing from the side bar counts as a cancel, like the Cancel button.
		/// </summary>
		private void OnSideBarClose()
        {
            DialogResult = DialogResult.Cancel;
            Close();
        }

        private void OnSideBarMinimizeClicked()
        {
            WindowState = FormWindowState.Minimized;
        }

		/// <summary>
		/// Measures with the shared text font, not the title bar's own font, and rounds up, so a
		/// width of 215.2 becomes 216.
		/// </summary>
		private int measureString(String theString)
		{
			// must create graphics first
			using (Graphics graph = this.CreateGraphics())
			{
				SizeF size = graph.MeasureString(theString, SyriFen.Controls.Library.AppFonts.TextFont);
				
				return (int)Math.Ceiling(size.Width);
			}
		}

        protected override void OnActivated(System.EventArgs e)
        {
            // The side bar looks active only while this window has focus; OnDeactivate dims it
            // again.
            sideBarControl1.Dimmed = false;
            base.OnActivated(e);
        }

        protected override void OnDeactivate(System.EventArgs e)
        {
            sideBarControl1.Dimmed = true;
            base.OnDeactivate(e);
        }

        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            // Save the window position and size...
            if (WindowState != FormWindowState.Minimized)
            {
                // The location is stored only when the window isn't minimized, so the next
                // instance reopens at the last normal position.
                StoreService store = App.ServiceRegistry.Lookup(typeof(StoreService).FullName) as StoreService;

                if (store != null)
                {
                    store[GetType().FullName + ":WindowLocation"] = Location;
                }
            }
            
            base.OnClosing(e);
        }

        protected override CreateParams CreateParams
        {
            get
            {
                // The OR adds the system menu and minimize box styles to the borderless form, and
                // the mask then clears the maximize box bit.
                CreateParams cp = base.CreateParams;
                // WS_SYSMENU | WS_MINIMIZEBOX
                cp.Style |= 0xA0000;
                
                // Remove the maximize button...
                cp.Style &= ~0x10000;
                
                return cp;
            }
        }
        
        protected override void OnHelpRequested(HelpEventArgs hevent)
        {
            // Help goes through the action list service with this dialog's help page; without the
            // service only the base handling runs.
            ActionListService actions = App.ServiceRegistry.Lookup(
                typeof(ActionListService).FullName) as ActionListService;
                
            if (actions != null)
            {
                actions.ExecuteAction("ShowHelp", this, "CollabWStart.html");
            }
            
            base.OnHelpRequested (hevent);
        }
	}
}

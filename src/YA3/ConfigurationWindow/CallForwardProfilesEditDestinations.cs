/*
 * A modal-style dialog that edits a list of call-forward destinations, each a name and a phone
 * number, handed in by the caller through Destinations. The dialog works on the caller's list
 * object itself: Add, Update and Delete change it, and so does the in-place sort. After each edit
 * the list box is rebuilt, and Added, Changed or Deleted is raised so the owner can react. The
 * destination named as default by the call-forward profiles service cannot be deleted, and edits
 * to it are thrown away. Closing only hides the form, so the same instance can be shown again.
 */
namespace SyriFen.YA3.ConfigurationWindow {
    using System;
    using System.Windows.Forms;
    using System.Drawing;
    using System.Runtime.Remoting.Messaging;
    
    using SyriFen.Controls;
    
    using ResourceHelper = SyriFen.YA3.ResourceHelper; // SyriFen.Controls has an internal ResourceHelper of its own
	using SyriFen.Controls.Library;
	using SyriFen.Framework;
	using SyriFen.Library;
	using SyriFen.Text;

    /// <summary>
    /// Dialog for editing the call forward destinations.
    /// </summary>
    public class CallForwardProfilesEditDestinations : System.Windows.Forms.Form {
        /// <summary>
        /// Win32 WM_CLOSE message number, intercepted in WndProc.
        /// </summary>
        private const int WmClose = 0x0010;
        private ButtonControl buttonAdd;
        private ButtonControl buttonClose;
        private ButtonControl buttonDelete;
        private ButtonControl buttonUpdate;
        private ControlBackground controlBackground;
        private ControlOutline controlOutline;
        private DialogBackgroundControl dialogBackgroundControl;
        private GradientPanel gradientPanel;
        /// <summary>
        /// Holds the last warning box shown, so activation can be passed on to it and Dispose can
        /// close it.
        /// </summary>
        private MessageBoxForm messageBox;
        private SideBarControl sideBarControl;
        private StaticListContainer staticListContainer;
        private TitlebarControl titlebarControl;
        private TextBoxControl textBoxNumber;
        private TextBoxControl textBoxLabel;
        private System.Windows.Forms.Label labelDoNotInclude;
        private System.Windows.Forms.Label labelNumber;
        private System.Windows.Forms.Label labelLabel;
        private System.Windows.Forms.Label labelDestinations;
        /// <summary>
        /// Supplies the default destination; it is used to block deleting or editing that entry and
        /// as a fallback selection.
        /// </summary>
        private readonly CallForwardProfilesService callFwdProfileService;
        private MirrorablePanel mirroredPanel;
        /// <summary>
        /// Starts as an empty list so that UpdateListBox and the handlers work before Destinations
        /// is set; afterwards it is the caller's own list.
        /// </summary>
        private DestinationsList destinations;
        /// <summary>
        /// These events are raised directly after a successful edit, with no subscriber check, so
        /// the owner has to subscribe before the dialog is used.
        /// </summary>
        internal event ChangedHandler Changed;
        internal event ChangedHandler Added;
        internal event ChangedHandler Deleted;
        /// <summary>
        /// Set at the start of Dispose so that event handlers which still fire during teardown
        /// return at once.
        /// </summary>
        private bool disposed;
 

        /// <summary>
        /// Write-only: stores the caller's list by reference, rejecting null, and rebuilds the rows
        /// right away.
        /// </summary>
        internal DestinationsList Destinations {
            set {
                if (value == null) {
                    throw new ArgumentNullException("value");
                }
                destinations = value;
                populateListBox();
            }
        }

        public Destination SelectedDestination {
            set {
                // IndexOf gives -1 for a destination not in the list; the designer code also uses
                // -1 for no selection, and updateButtonDisplay then disables Delete and Update.
                this.staticListContainer.SelectedIndex = this.destinations.IndexOf(value);
                this.updateButtonDisplay();
            }
        }

        public CallForwardProfilesEditDestinations() {
            // Paint styles are set before InitializeComponent so the borderless form draws
            // double-buffered and repaints fully on resize.
            this.SetStyle(System.Windows.Forms.ControlStyles.DoubleBuffer, true);
            this.SetStyle(System.Windows.Forms.ControlStyles.UserPaint, true);
            this.SetStyle(System.Windows.Forms.ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(System.Windows.Forms.ControlStyles.Opaque, true);
            this.SetStyle(System.Windows.Forms.ControlStyles.ResizeRedraw, true);
			callFwdProfileService =
				(CallForwardProfilesService) App.ServiceRegistry.Lookup(typeof(CallForwardProfilesService).FullName);
            InitializeComponent();
            this.Icon = App.AppIcon;
            staticListContainer.SelectionMode = SyriFen.Controls.ListContainer.RowSelection.Single;
            // Add is always available; Delete and Update stay off until a row is selected.
            buttonAdd.Enabled    = true;
            buttonDelete.Enabled = false;
            buttonUpdate.Enabled = false;
            destinations = new DestinationsList();
            disposed = false;
            AppColors.Changed += new System.Windows.Forms.MethodInvoker(this.OnStockPaintObjectsChanged);
            this.VisibleChanged += new System.EventHandler(this.OnCallForwardingPropertySheetEditDestinationsVisibleChanged);
            this.Activated += new System.EventHandler(this.OnCallForwardingPropertySheetEditDestinationsActivated);
            this.Deactivate += new System.EventHandler(this.OnCallForwardingPropertySheetEditDestinationsDeactivate);
        }

        /// <summary>
        /// Each child is disposed and nulled only if still set, so a repeated Dispose does no harm.
        /// </summary>
        protected override void Dispose(bool disposing) {
            disposed = true;
            if (disposing) {
                if (staticListContainer != null) {
                    // Rows and their items are disposed before the list control itself, because
                    // Reset alone only detaches them.
                    EmptyListContainer();
                    staticListContainer.Dispose();
                    staticListContainer = null;
                }
                if (buttonClose != null) {
                    buttonClose.Dispose();
                    buttonClose = null;
                }
                if (buttonDelete != null) {
                    buttonDelete.Dispose();
                    buttonDelete = null;
                }
                if (buttonUpdate != null) {
                    buttonUpdate.Dispose();
                    buttonUpdate = null;
                }
                if (controlBackground != null) {
                    controlBackground.Dispose();
                    controlBackground = null;
                }
                if (controlOutline != null) {
                    controlOutline.Dispose();
                    controlOutline = null;
                }
                if (dialogBackgroundControl != null) {
                    dialogBackgroundControl.Dispose();
                    dialogBackgroundControl = null;
                }
                if (gradientPanel != null) {
                    gradientPanel.Dispose();
                    gradientPanel = null;
                }
                if (messageBox != null) {
                    messageBox.Close();
                    messageBox.Dispose();
                    messageBox = null;
                }
                if (sideBarControl != null) {
                    sideBarControl.Dispose();
                    sideBarControl = null;
                }
                if (titlebarControl != null) {
                    titlebarControl.Dispose();
                    titlebarControl = null;
                }
                if (textBoxNumber != null) {
                    textBoxNumber.Dispose();
                    textBoxNumber = null;
                }
                if (textBoxLabel != null) {
                    textBoxLabel.Dispose();
                    textBoxLabel = null;
                }
                if (labelDoNotInclude != null) {
                    labelDoNotInclude.Dispose();
                    labelDoNotInclude = null;
                }
                if (labelNumber != null) {
                    labelNumber.Dispose();
                    labelNumber = null;
                }
                if (labelLabel != null) {
                    labelLabel.Dispose();
                    labelLabel = null;
                }
                if (labelDestinations != null) {
                    labelDestinations.Dispose();
                    labelDestinations = null;
                }
				// A new delegate on the same target and method compares equal, so this removes the
				// subscription made in the constructor.
				AppColors.Changed -= new System.Windows.Forms.MethodInvoker(this.OnStockPaintObjectsChanged);
            }
            base.Dispose(disposing);
        }

        protected override void WndProc(ref Message m) {
            // WM_CLOSE is routed to OnClose and not passed to the base, so the system close hides
            // the form instead of destroying it.
            if (m.Msg == WmClose) {
                OnClose(this, EventArgs.Empty);
            } else {
                base.WndProc (ref m);
            }
            return;
        }

        #region Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent() {
            System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(CallForwardProfilesEditDestinations));

            this.sideBarControl = new SyriFen.Controls.SideBarControl();
            this.gradientPanel = new SyriFen.Controls.GradientPanel();
            this.controlBackground = new SyriFen.Controls.ControlBackground();
            this.buttonClose = new SyriFen.Controls.ButtonControl();
            this.dialogBackgroundControl = new SyriFen.Controls.DialogBackgroundControl();
            this.mirroredPanel = new SyriFen.Controls.MirrorablePanel();
            this.labelLabel = new SyriFen.Controls.FlatLabel();
            this.buttonDelete = new SyriFen.Controls.ButtonControl();
            this.buttonAdd = new SyriFen.Controls.ButtonControl();
            this.buttonUpdate = new SyriFen.Controls.ButtonControl();
            this.labelDoNotInclude = new SyriFen.Controls.FlatLabel();
            this.textBoxNumber = new SyriFen.Controls.TextBoxControl();
            this.textBoxLabel = new SyriFen.Controls.TextBoxControl();
            this.labelNumber = new SyriFen.Controls.FlatLabel();
            this.controlOutline = new SyriFen.Controls.ControlOutline();
            this.staticListContainer = new SyriFen.Controls.StaticListContainer();
            this.labelDestinations = new SyriFen.Controls.FlatLabel();
            this.titlebarControl = new SyriFen.Controls.TitlebarControl();
            this.gradientPanel.SuspendLayout();
            this.controlBackground.SuspendLayout();
            this.dialogBackgroundControl.SuspendLayout();
            this.mirroredPanel.SuspendLayout();
            this.controlOutline.SuspendLayout();
            this.SuspendLayout();
            // 
            // sideBarControl
            // 
            this.sideBarControl.AccessibleDescription = ((string)(resources.GetObject("sideBarControl.AccessibleDescription")));
            this.sideBarControl.AccessibleName = ((string)(resources.GetObject("sideBarControl.AccessibleName")));
            this.sideBarControl.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("sideBarControl.Anchor")));
            this.sideBarControl.AutoScroll = ((bool)(resources.GetObject("sideBarControl.AutoScroll")));
            this.sideBarControl.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("sideBarControl.AutoScrollMargin")));
            this.sideBarControl.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("sideBarControl.AutoScrollMinSize")));
            this.sideBarControl.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("sideBarControl.BackgroundImage")));
            this.sideBarControl.CloseButton_ToolTip = "";
            this.sideBarControl.CollapseButton_ToolTip = "";
            this.sideBarControl.Collapsed = false;
            this.sideBarControl.Dimmed = false;
            this.sideBarControl.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("sideBarControl.Dock")));
            this.sideBarControl.Enabled = ((bool)(resources.GetObject("sideBarControl.Enabled")));
            this.sideBarControl.ExpandButton_ToolTip = "";
            this.sideBarControl.Font = ((System.Drawing.Font)(resources.GetObject("sideBarControl.Font")));
            this.sideBarControl.HasCloseButton = true;
            this.sideBarControl.HasCollapseExpandButton = false;
            this.sideBarControl.HasMinimizeButton = false;
            this.sideBarControl.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("sideBarControl.ImeMode")));
            this.sideBarControl.Location = ((System.Drawing.Point)(resources.GetObject("sideBarControl.Location")));
            this.sideBarControl.MinimizeButton_ToolTip = "";
            this.sideBarControl.Name = "sideBarControl";
            this.sideBarControl.Resizable = false;
            this.sideBarControl.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("sideBarControl.RightToLeft")));
            this.sideBarControl.Size = ((System.Drawing.Size)(resources.GetObject("sideBarControl.Size")));
            this.sideBarControl.TabIndex = ((int)(resources.GetObject("sideBarControl.TabIndex")));
            this.sideBarControl.UserMovable = true;
            this.sideBarControl.Visible = ((bool)(resources.GetObject("sideBarControl.Visible")));
            this.sideBarControl.CloseButtonClick += new SyriFen.Controls.SideBarControl.SideBarButtonClickHandler(this.OnTitleBarClose);
            this.sideBarControl.MinimizeButtonClick += new SyriFen.Controls.SideBarControl.SideBarButtonClickHandler(this.OnTitleBarMinimizeClicked);
            // 
            // gradientPanel
            // 
            this.gradientPanel.AccessibleDescription = ((string)(resources.GetObject("gradientPanel.AccessibleDescription")));
            this.gradientPanel.AccessibleName = ((string)(resources.GetObject("gradientPanel.AccessibleName")));
            this.gradientPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("gradientPanel.Anchor")));
            this.gradientPanel.AutoScroll = ((bool)(resources.GetObject("gradientPanel.AutoScroll")));
            this.gradientPanel.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("gradientPanel.AutoScrollMargin")));
            this.gradientPanel.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("gradientPanel.AutoScrollMinSize")));
            this.gradientPanel.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("gradientPanel.BackgroundImage")));
            this.gradientPanel.Controls.Add(this.controlBackground);
            this.gradientPanel.Controls.Add(this.dialogBackgroundControl);
            this.gradientPanel.Controls.Add(this.titlebarControl);
            this.gradientPanel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("gradientPanel.Dock")));
            this.gradientPanel.Enabled = ((bool)(resources.GetObject("gradientPanel.Enabled")));
            this.gradientPanel.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("gradientPanel.ImeMode")));
            this.gradientPanel.Location = ((System.Drawing.Point)(resources.GetObject("gradientPanel.Location")));
            this.gradientPanel.Name = "gradientPanel";
            this.gradientPanel.PanelBorderStyle.Bottom = true;
            this.gradientPanel.PanelBorderStyle.Dark = false;
            this.gradientPanel.PanelBorderStyle.Left = true;
            this.gradientPanel.PanelBorderStyle.Right = true;
            this.gradientPanel.PanelBorderStyle.Top = false;
            this.gradientPanel.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("gradientPanel.RightToLeft")));
            this.gradientPanel.Size = ((System.Drawing.Size)(resources.GetObject("gradientPanel.Size")));
            this.gradientPanel.TabIndex = ((int)(resources.GetObject("gradientPanel.TabIndex")));
            this.gradientPanel.Text = resources.GetString("gradientPanel.Text");
            this.gradientPanel.Visible = ((bool)(resources.GetObject("gradientPanel.Visible")));
            // 
            // controlBackground
            // 
            this.controlBackground.AccessibleDescription = ((string)(resources.GetObject("controlBackground.AccessibleDescription")));
            this.controlBackground.AccessibleName = ((string)(resources.GetObject("controlBackground.AccessibleName")));
            this.controlBackground.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("controlBackground.Anchor")));
            this.controlBackground.AutoScroll = ((bool)(resources.GetObject("controlBackground.AutoScroll")));
            this.controlBackground.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("controlBackground.AutoScrollMargin")));
            this.controlBackground.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("controlBackground.AutoScrollMinSize")));
            this.controlBackground.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("controlBackground.BackgroundImage")));
            this.controlBackground.Controls.Add(this.buttonClose);
            this.controlBackground.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("controlBackground.Dock")));
            this.controlBackground.Enabled = ((bool)(resources.GetObject("controlBackground.Enabled")));
            this.controlBackground.Font = ((System.Drawing.Font)(resources.GetObject("controlBackground.Font")));
            this.controlBackground.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("controlBackground.ImeMode")));
            this.controlBackground.Location = ((System.Drawing.Point)(resources.GetObject("controlBackground.Location")));
            this.controlBackground.Name = "controlBackground";
            this.controlBackground.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("controlBackground.RightToLeft")));
            this.controlBackground.Size = ((System.Drawing.Size)(resources.GetObject("controlBackground.Size")));
            this.controlBackground.TabIndex = ((int)(resources.GetObject("controlBackground.TabIndex")));
            this.controlBackground.Text = resources.GetString("controlBackground.Text");
            this.controlBackground.Visible = ((bool)(resources.GetObject("controlBackground.Visible")));
            // 
            // buttonClose
            // 
            this.buttonClose.AccessibleDescription = ((string)(resources.GetObject("buttonClose.AccessibleDescription")));
            this.buttonClose.AccessibleName = ((string)(resources.GetObject("buttonClose.AccessibleName")));
            this.buttonClose.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("buttonClose.Anchor")));
            this.buttonClose.BackColor = System.Drawing.SystemColors.Control;
            this.buttonClose.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("buttonClose.BackgroundImage")));
            this.buttonClose.DialogResult = System.Windows.Forms.DialogResult.None;
            this.buttonClose.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("buttonClose.Dock")));
            this.buttonClose.Enabled = ((bool)(resources.GetObject("buttonClose.Enabled")));
            this.buttonClose.Font = ((System.Drawing.Font)(resources.GetObject("buttonClose.Font")));
            this.buttonClose.Image = null;
            this.buttonClose.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("buttonClose.ImeMode")));
            this.buttonClose.Location = ((System.Drawing.Point)(resources.GetObject("buttonClose.Location")));
            this.buttonClose.Look = SyriFen.Controls.ButtonLookStyle.Flat;
            this.buttonClose.Name = "buttonClose";
            this.buttonClose.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("buttonClose.RightToLeft")));
            this.buttonClose.Size = ((System.Drawing.Size)(resources.GetObject("buttonClose.Size")));
            this.buttonClose.TabIndex = ((int)(resources.GetObject("buttonClose.TabIndex")));
            this.buttonClose.Text = resources.GetString("buttonClose.Text");
            this.buttonClose.Visible = ((bool)(resources.GetObject("buttonClose.Visible")));
            this.buttonClose.Click += new System.EventHandler(this.OnClose);
            // 
            // dialogBackgroundControl
            // 
            this.dialogBackgroundControl.AccessibleDescription = ((string)(resources.GetObject("dialogBackgroundControl.AccessibleDescription")));
            this.dialogBackgroundControl.AccessibleName = ((string)(resources.GetObject("dialogBackgroundControl.AccessibleName")));
            this.dialogBackgroundControl.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("dialogBackgroundControl.Anchor")));
            this.dialogBackgroundControl.AutoScroll = ((bool)(resources.GetObject("dialogBackgroundControl.AutoScroll")));
            this.dialogBackgroundControl.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("dialogBackgroundControl.AutoScrollMargin")));
            this.dialogBackgroundControl.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("dialogBackgroundControl.AutoScrollMinSize")));
            this.dialogBackgroundControl.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("dialogBackgroundControl.BackgroundImage")));
            this.dialogBackgroundControl.Controls.Add(this.mirroredPanel);
            this.dialogBackgroundControl.Controls.Add(this.controlOutline);
            this.dialogBackgroundControl.Controls.Add(this.labelDestinations);
            this.dialogBackgroundControl.Dark = false;
            this.dialogBackgroundControl.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("dialogBackgroundControl.Dock")));
            this.dialogBackgroundControl.Enabled = ((bool)(resources.GetObject("dialogBackgroundControl.Enabled")));
            this.dialogBackgroundControl.Font = ((System.Drawing.Font)(resources.GetObject("dialogBackgroundControl.Font")));
            this.dialogBackgroundControl.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("dialogBackgroundControl.ImeMode")));
            this.dialogBackgroundControl.Location = ((System.Drawing.Point)(resources.GetObject("dialogBackgroundControl.Location")));
            this.dialogBackgroundControl.Name = "dialogBackgroundControl";
            this.dialogBackgroundControl.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("dialogBackgroundControl.RightToLeft")));
            this.dialogBackgroundControl.Size = ((System.Drawing.Size)(resources.GetObject("dialogBackgroundControl.Size")));
            this.dialogBackgroundControl.TabIndex = ((int)(resources.GetObject("dialogBackgroundControl.TabIndex")));
            this.dialogBackgroundControl.Text = resources.GetString("dialogBackgroundControl.Text");
            this.dialogBackgroundControl.Visible = ((bool)(resources.GetObject("dialogBackgroundControl.Visible")));
            // 
            // mirroredPanel
            // 
            this.mirroredPanel.AccessibleDescription = ((string)(resources.GetObject("mirroredPanel.AccessibleDescription")));
            this.mirroredPanel.AccessibleName = ((string)(resources.GetObject("mirroredPanel.AccessibleName")));
            this.mirroredPanel.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("mirroredPanel.Anchor")));
            this.mirroredPanel.AutoScroll = ((bool)(resources.GetObject("mirroredPanel.AutoScroll")));
            this.mirroredPanel.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("mirroredPanel.AutoScrollMargin")));
            this.mirroredPanel.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("mirroredPanel.AutoScrollMinSize")));
            this.mirroredPanel.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("mirroredPanel.BackgroundImage")));
            this.mirroredPanel.Controls.Add(this.labelLabel);
            this.mirroredPanel.Controls.Add(this.buttonDelete);
            this.mirroredPanel.Controls.Add(this.buttonAdd);
            this.mirroredPanel.Controls.Add(this.buttonUpdate);
            this.mirroredPanel.Controls.Add(this.labelDoNotInclude);
            this.mirroredPanel.Controls.Add(this.textBoxNumber);
            this.mirroredPanel.Controls.Add(this.textBoxLabel);
            this.mirroredPanel.Controls.Add(this.labelNumber);
            this.mirroredPanel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("mirroredPanel.Dock")));
            this.mirroredPanel.Enabled = ((bool)(resources.GetObject("mirroredPanel.Enabled")));
            this.mirroredPanel.Font = ((System.Drawing.Font)(resources.GetObject("mirroredPanel.Font")));
            this.mirroredPanel.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("mirroredPanel.ImeMode")));
            this.mirroredPanel.Location = ((System.Drawing.Point)(resources.GetObject("mirroredPanel.Location")));
            this.mirroredPanel.Name = "mirroredPanel";
            this.mirroredPanel.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("mirroredPanel.RightToLeft")));
            this.mirroredPanel.Size = ((System.Drawing.Size)(resources.GetObject("mirroredPanel.Size")));
            this.mirroredPanel.TabIndex = ((int)(resources.GetObject("mirroredPanel.TabIndex")));
            this.mirroredPanel.Text = resources.GetString("mirroredPanel.Text");
            this.mirroredPanel.Visible = ((bool)(resources.GetObject("mirroredPanel.Visible")));
            // 
            // labelLabel
            // 
            this.labelLabel.AccessibleDescription = ((string)(resources.GetObject("labelLabel.AccessibleDescription")));
            this.labelLabel.AccessibleName = ((string)(resources.GetObject("labelLabel.AccessibleName")));
            this.labelLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("labelLabel.Anchor")));
            this.labelLabel.AutoSize = ((bool)(resources.GetObject("labelLabel.AutoSize")));
            this.labelLabel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("labelLabel.Dock")));
            this.labelLabel.Enabled = ((bool)(resources.GetObject("labelLabel.Enabled")));
            this.labelLabel.Font = ((System.Drawing.Font)(resources.GetObject("labelLabel.Font")));
            this.labelLabel.Image = ((System.Drawing.Image)(resources.GetObject("labelLabel.Image")));
            this.labelLabel.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("labelLabel.ImageAlign")));
            this.labelLabel.ImageIndex = ((int)(resources.GetObject("labelLabel.ImageIndex")));
            this.labelLabel.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("labelLabel.ImeMode")));
            this.labelLabel.Location = ((System.Drawing.Point)(resources.GetObject("labelLabel.Location")));
            this.labelLabel.Name = "labelLabel";
            this.labelLabel.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("labelLabel.RightToLeft")));
            this.labelLabel.Size = ((System.Drawing.Size)(resources.GetObject("labelLabel.Size")));
            this.labelLabel.TabIndex = ((int)(resources.GetObject("labelLabel.TabIndex")));
            this.labelLabel.Text = resources.GetString("labelLabel.Text");
            this.labelLabel.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("labelLabel.TextAlign")));
            this.labelLabel.Visible = ((bool)(resources.GetObject("labelLabel.Visible")));
            // 
            // buttonDelete
            // 
            this.buttonDelete.AccessibleDescription = ((string)(resources.GetObject("buttonDelete.AccessibleDescription")));
            this.buttonDelete.AccessibleName = ((string)(resources.GetObject("buttonDelete.AccessibleName")));
            this.buttonDelete.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("buttonDelete.Anchor")));
            this.buttonDelete.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(205)))), ((int)(((byte)(219)))), ((int)(((byte)(239)))));
            this.buttonDelete.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("buttonDelete.BackgroundImage")));
            this.buttonDelete.DialogResult = System.Windows.Forms.DialogResult.None;
            this.buttonDelete.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("buttonDelete.Dock")));
            this.buttonDelete.Enabled = ((bool)(resources.GetObject("buttonDelete.Enabled")));
            this.buttonDelete.Font = ((System.Drawing.Font)(resources.GetObject("buttonDelete.Font")));
            this.buttonDelete.Image = null;
            this.buttonDelete.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("buttonDelete.ImeMode")));
            this.buttonDelete.Location = ((System.Drawing.Point)(resources.GetObject("buttonDelete.Location")));
            this.buttonDelete.Look = SyriFen.Controls.ButtonLookStyle.Flat;
            this.buttonDelete.Name = "buttonDelete";
            this.buttonDelete.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("buttonDelete.RightToLeft")));
            this.buttonDelete.Size = ((System.Drawing.Size)(resources.GetObject("buttonDelete.Size")));
            this.buttonDelete.TabIndex = ((int)(resources.GetObject("buttonDelete.TabIndex")));
            this.buttonDelete.Text = resources.GetString("buttonDelete.Text");
            this.buttonDelete.Visible = ((bool)(resources.GetObject("buttonDelete.Visible")));
            this.buttonDelete.Click += new System.EventHandler(this.OnDelete);
            // 
            // buttonAdd
            // 
            this.buttonAdd.AccessibleDescription = ((string)(resources.GetObject("buttonAdd.AccessibleDescription")));
            this.buttonAdd.AccessibleName = ((string)(resources.GetObject("buttonAdd.AccessibleName")));
            this.buttonAdd.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("buttonAdd.Anchor")));
            this.buttonAdd.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(205)))), ((int)(((byte)(219)))), ((int)(((byte)(239)))));
            this.buttonAdd.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("buttonAdd.BackgroundImage")));
            this.buttonAdd.DialogResult = System.Windows.Forms.DialogResult.None;
            this.buttonAdd.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("buttonAdd.Dock")));
            this.buttonAdd.Enabled = ((bool)(resources.GetObject("buttonAdd.Enabled")));
            this.buttonAdd.Font = ((System.Drawing.Font)(resources.GetObject("buttonAdd.Font")));
            this.buttonAdd.Image = null;
            this.buttonAdd.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("buttonAdd.ImeMode")));
            this.buttonAdd.Location = ((System.Drawing.Point)(resources.GetObject("buttonAdd.Location")));
            this.buttonAdd.Look = SyriFen.Controls.ButtonLookStyle.Flat;
            this.buttonAdd.Name = "buttonAdd";
            this.buttonAdd.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("buttonAdd.RightToLeft")));
            this.buttonAdd.Size = ((System.Drawing.Size)(resources.GetObject("buttonAdd.Size")));
            this.buttonAdd.TabIndex = ((int)(resources.GetObject("buttonAdd.TabIndex")));
            this.buttonAdd.Text = resources.GetString("buttonAdd.Text");
            this.buttonAdd.Visible = ((bool)(resources.GetObject("buttonAdd.Visible")));
            this.buttonAdd.Click += new System.EventHandler(this.OnAdd);
            // 
            // buttonUpdate
            // 
            this.buttonUpdate.AccessibleDescription = ((string)(resources.GetObject("buttonUpdate.AccessibleDescription")));
            this.buttonUpdate.AccessibleName = ((string)(resources.GetObject("buttonUpdate.AccessibleName")));
            this.buttonUpdate.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("buttonUpdate.Anchor")));
            this.buttonUpdate.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(205)))), ((int)(((byte)(219)))), ((int)(((byte)(239)))));
            this.buttonUpdate.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("buttonUpdate.BackgroundImage")));
            this.buttonUpdate.DialogResult = System.Windows.Forms.DialogResult.None;
            this.buttonUpdate.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("buttonUpdate.Dock")));
            this.buttonUpdate.Enabled = ((bool)(resources.GetObject("buttonUpdate.Enabled")));
            this.buttonUpdate.Font = ((System.Drawing.Font)(resources.GetObject("buttonUpdate.Font")));
            this.buttonUpdate.Image = null;
            this.buttonUpdate.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("buttonUpdate.ImeMode")));
            this.buttonUpdate.Location = ((System.Drawing.Point)(resources.GetObject("buttonUpdate.Location")));
            this.buttonUpdate.Look = SyriFen.Controls.ButtonLookStyle.Flat;
            this.buttonUpdate.Name = "buttonUpdate";
            this.buttonUpdate.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("buttonUpdate.RightToLeft")));
            this.buttonUpdate.Size = ((System.Drawing.Size)(resources.GetObject("buttonUpdate.Size")));
            this.buttonUpdate.TabIndex = ((int)(resources.GetObject("buttonUpdate.TabIndex")));
            this.buttonUpdate.Text = resources.GetString("buttonUpdate.Text");
            this.buttonUpdate.Visible = ((bool)(resources.GetObject("buttonUpdate.Visible")));
            this.buttonUpdate.Click += new System.EventHandler(this.OnUpdate);
            // 
            // labelDoNotInclude
            // 
            this.labelDoNotInclude.AccessibleDescription = ((string)(resources.GetObject("labelDoNotInclude.AccessibleDescription")));
            this.labelDoNotInclude.AccessibleName = ((string)(resources.GetObject("labelDoNotInclude.AccessibleName")));
            this.labelDoNotInclude.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("labelDoNotInclude.Anchor")));
            this.labelDoNotInclude.AutoSize = ((bool)(resources.GetObject("labelDoNotInclude.AutoSize")));
            this.labelDoNotInclude.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("labelDoNotInclude.Dock")));
            this.labelDoNotInclude.Enabled = ((bool)(resources.GetObject("labelDoNotInclude.Enabled")));
            this.labelDoNotInclude.Font = ((System.Drawing.Font)(resources.GetObject("labelDoNotInclude.Font")));
            this.labelDoNotInclude.Image = ((System.Drawing.Image)(resources.GetObject("labelDoNotInclude.Image")));
            this.labelDoNotInclude.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("labelDoNotInclude.ImageAlign")));
            this.labelDoNotInclude.ImageIndex = ((int)(resources.GetObject("labelDoNotInclude.ImageIndex")));
            this.labelDoNotInclude.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("labelDoNotInclude.ImeMode")));
            this.labelDoNotInclude.Location = ((System.Drawing.Point)(resources.GetObject("labelDoNotInclude.Location")));
            this.labelDoNotInclude.Name = "labelDoNotInclude";
            this.labelDoNotInclude.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("labelDoNotInclude.RightToLeft")));
            this.labelDoNotInclude.Size = ((System.Drawing.Size)(resources.GetObject("labelDoNotInclude.Size")));
            this.labelDoNotInclude.TabIndex = ((int)(resources.GetObject("labelDoNotInclude.TabIndex")));
            this.labelDoNotInclude.Text = resources.GetString("labelDoNotInclude.Text");
            this.labelDoNotInclude.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("labelDoNotInclude.TextAlign")));
            this.labelDoNotInclude.Visible = ((bool)(resources.GetObject("labelDoNotInclude.Visible")));
            // 
            // textBoxNumber
            // 
            this.textBoxNumber.AcceptsTab = ((bool)(resources.GetObject("textBoxNumber.AcceptsTab")));
            this.textBoxNumber.AccessibleDescription = ((string)(resources.GetObject("textBoxNumber.AccessibleDescription")));
            this.textBoxNumber.AccessibleName = ((string)(resources.GetObject("textBoxNumber.AccessibleName")));
            this.textBoxNumber.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("textBoxNumber.Anchor")));
            this.textBoxNumber.AutoScroll = ((bool)(resources.GetObject("textBoxNumber.AutoScroll")));
            this.textBoxNumber.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("textBoxNumber.AutoScrollMargin")));
            this.textBoxNumber.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("textBoxNumber.AutoScrollMinSize")));
            this.textBoxNumber.AutoSize = ((bool)(resources.GetObject("textBoxNumber.AutoSize")));
            this.textBoxNumber.Cursor = System.Windows.Forms.Cursors.IBeam;
            this.textBoxNumber.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("textBoxNumber.Dock")));
            this.textBoxNumber.Enabled = ((bool)(resources.GetObject("textBoxNumber.Enabled")));
            this.textBoxNumber.Font = ((System.Drawing.Font)(resources.GetObject("textBoxNumber.Font")));
            this.textBoxNumber.HideSelection = ((bool)(resources.GetObject("textBoxNumber.HideSelection")));
            this.textBoxNumber.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("textBoxNumber.ImeMode")));
            this.textBoxNumber.Location = ((System.Drawing.Point)(resources.GetObject("textBoxNumber.Location")));
            this.textBoxNumber.MaxLength = ((int)(resources.GetObject("textBoxNumber.MaxLength")));
            this.textBoxNumber.Multiline = ((bool)(resources.GetObject("textBoxNumber.Multiline")));
            this.textBoxNumber.Name = "textBoxNumber";
            this.textBoxNumber.PasswordChar = ((char)(resources.GetObject("textBoxNumber.PasswordChar")));
            this.textBoxNumber.ReadOnly = ((bool)(resources.GetObject("textBoxNumber.ReadOnly")));
            this.textBoxNumber.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("textBoxNumber.RightToLeft")));
            this.textBoxNumber.SelectAllOnFirstClick = ((bool)(resources.GetObject("textBoxNumber.SelectAllOnFirstClick")));
            this.textBoxNumber.Size = ((System.Drawing.Size)(resources.GetObject("textBoxNumber.Size")));
            this.textBoxNumber.TabIndex = ((int)(resources.GetObject("textBoxNumber.TabIndex")));
            this.textBoxNumber.Text = resources.GetString("textBoxNumber.Text");
            this.textBoxNumber.TextAlign = ((System.Windows.Forms.HorizontalAlignment)(resources.GetObject("textBoxNumber.TextAlign")));
            this.textBoxNumber.Visible = ((bool)(resources.GetObject("textBoxNumber.Visible")));
            this.textBoxNumber.WordWrap = ((bool)(resources.GetObject("textBoxNumber.WordWrap")));
            this.textBoxNumber.TextChanged += new System.EventHandler(this.OnTextChanged);
            // 
            // textBoxLabel
            // 
            this.textBoxLabel.AcceptsTab = ((bool)(resources.GetObject("textBoxLabel.AcceptsTab")));
            this.textBoxLabel.AccessibleDescription = ((string)(resources.GetObject("textBoxLabel.AccessibleDescription")));
            this.textBoxLabel.AccessibleName = ((string)(resources.GetObject("textBoxLabel.AccessibleName")));
            this.textBoxLabel.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("textBoxLabel.Anchor")));
            this.textBoxLabel.AutoScroll = ((bool)(resources.GetObject("textBoxLabel.AutoScroll")));
            this.textBoxLabel.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("textBoxLabel.AutoScrollMargin")));
            this.textBoxLabel.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("textBoxLabel.AutoScrollMinSize")));
            this.textBoxLabel.AutoSize = ((bool)(resources.GetObject("textBoxLabel.AutoSize")));
            this.textBoxLabel.Cursor = System.Windows.Forms.Cursors.IBeam;
            this.textBoxLabel.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("textBoxLabel.Dock")));
            this.textBoxLabel.Enabled = ((bool)(resources.GetObject("textBoxLabel.Enabled")));
            this.textBoxLabel.Font = ((System.Drawing.Font)(resources.GetObject("textBoxLabel.Font")));
            this.textBoxLabel.HideSelection = ((bool)(resources.GetObject("textBoxLabel.HideSelection")));
            this.textBoxLabel.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("textBoxLabel.ImeMode")));
            this.textBoxLabel.Location = ((System.Drawing.Point)(resources.GetObject("textBoxLabel.Location")));
            this.textBoxLabel.MaxLength = ((int)(resources.GetObject("textBoxLabel.MaxLength")));
            this.textBoxLabel.Multiline = ((bool)(resources.GetObject("textBoxLabel.Multiline")));
            this.textBoxLabel.Name = "textBoxLabel";
            this.textBoxLabel.PasswordChar = ((char)(resources.GetObject("textBoxLabel.PasswordChar")));
            this.textBoxLabel.ReadOnly = ((bool)(resources.GetObject("textBoxLabel.ReadOnly")));
            this.textBoxLabel.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("textBoxLabel.RightToLeft")));
            this.textBoxLabel.SelectAllOnFirstClick = ((bool)(resources.GetObject("textBoxLabel.SelectAllOnFirstClick")));
            this.textBoxLabel.Size = ((System.Drawing.Size)(resources.GetObject("textBoxLabel.Size")));
            this.textBoxLabel.TabIndex = ((int)(resources.GetObject("textBoxLabel.TabIndex")));
            this.textBoxLabel.Text = resources.GetString("textBoxLabel.Text");
            this.textBoxLabel.TextAlign = ((System.Windows.Forms.HorizontalAlignment)(resources.GetObject("textBoxLabel.TextAlign")));
            this.textBoxLabel.Visible = ((bool)(resources.GetObject("textBoxLabel.Visible")));
            this.textBoxLabel.WordWrap = ((bool)(resources.GetObject("textBoxLabel.WordWrap")));
            // 
            // labelNumber
            // 
            this.labelNumber.AccessibleDescription = ((string)(resources.GetObject("labelNumber.AccessibleDescription")));
            this.labelNumber.AccessibleName = ((string)(resources.GetObject("labelNumber.AccessibleName")));
            this.labelNumber.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("labelNumber.Anchor")));
            this.labelNumber.AutoSize = ((bool)(resources.GetObject("labelNumber.AutoSize")));
            this.labelNumber.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("labelNumber.Dock")));
            this.labelNumber.Enabled = ((bool)(resources.GetObject("labelNumber.Enabled")));
            this.labelNumber.Font = ((System.Drawing.Font)(resources.GetObject("labelNumber.Font")));
            this.labelNumber.Image = ((System.Drawing.Image)(resources.GetObject("labelNumber.Image")));
            this.labelNumber.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("labelNumber.ImageAlign")));
            this.labelNumber.ImageIndex = ((int)(resources.GetObject("labelNumber.ImageIndex")));
            this.labelNumber.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("labelNumber.ImeMode")));
            this.labelNumber.Location = ((System.Drawing.Point)(resources.GetObject("labelNumber.Location")));
            this.labelNumber.Name = "labelNumber";
            this.labelNumber.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("labelNumber.RightToLeft")));
            this.labelNumber.Size = ((System.Drawing.Size)(resources.GetObject("labelNumber.Size")));
            this.labelNumber.TabIndex = ((int)(resources.GetObject("labelNumber.TabIndex")));
            this.labelNumber.Text = resources.GetString("labelNumber.Text");
            this.labelNumber.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("labelNumber.TextAlign")));
            this.labelNumber.Visible = ((bool)(resources.GetObject("labelNumber.Visible")));
            // 
            // controlOutline
            // 
            this.controlOutline.AccessibleDescription = ((string)(resources.GetObject("controlOutline.AccessibleDescription")));
            this.controlOutline.AccessibleName = ((string)(resources.GetObject("controlOutline.AccessibleName")));
            this.controlOutline.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("controlOutline.Anchor")));
            this.controlOutline.AutoScroll = ((bool)(resources.GetObject("controlOutline.AutoScroll")));
            this.controlOutline.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("controlOutline.AutoScrollMargin")));
            this.controlOutline.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("controlOutline.AutoScrollMinSize")));
            this.controlOutline.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("controlOutline.BackgroundImage")));
            this.controlOutline.Controls.Add(this.staticListContainer);
            this.controlOutline.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("controlOutline.Dock")));
            this.controlOutline.Enabled = ((bool)(resources.GetObject("controlOutline.Enabled")));
            this.controlOutline.Font = ((System.Drawing.Font)(resources.GetObject("controlOutline.Font")));
            this.controlOutline.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("controlOutline.ImeMode")));
            this.controlOutline.Location = ((System.Drawing.Point)(resources.GetObject("controlOutline.Location")));
            this.controlOutline.Name = "controlOutline";
            this.controlOutline.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("controlOutline.RightToLeft")));
            this.controlOutline.Size = ((System.Drawing.Size)(resources.GetObject("controlOutline.Size")));
            this.controlOutline.TabIndex = ((int)(resources.GetObject("controlOutline.TabIndex")));
            this.controlOutline.Text = resources.GetString("controlOutline.Text");
            this.controlOutline.Visible = ((bool)(resources.GetObject("controlOutline.Visible")));
            // 
            // staticListContainer
            // 
            this.staticListContainer.AccessibleDescription = ((string)(resources.GetObject("staticListContainer.AccessibleDescription")));
            this.staticListContainer.AccessibleName = ((string)(resources.GetObject("staticListContainer.AccessibleName")));
            this.staticListContainer.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("staticListContainer.Anchor")));
            this.staticListContainer.AutoScroll = ((bool)(resources.GetObject("staticListContainer.AutoScroll")));
            this.staticListContainer.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("staticListContainer.AutoScrollMargin")));
            this.staticListContainer.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("staticListContainer.AutoScrollMinSize")));
            this.staticListContainer.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("staticListContainer.BackgroundImage")));
            this.staticListContainer.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("staticListContainer.Dock")));
            this.staticListContainer.Enabled = ((bool)(resources.GetObject("staticListContainer.Enabled")));
            this.staticListContainer.Font = ((System.Drawing.Font)(resources.GetObject("staticListContainer.Font")));
            this.staticListContainer.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("staticListContainer.ImeMode")));
            this.staticListContainer.IsDragSource = false;
            this.staticListContainer.Location = ((System.Drawing.Point)(resources.GetObject("staticListContainer.Location")));
            this.staticListContainer.Name = "staticListContainer";
            this.staticListContainer.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("staticListContainer.RightToLeft")));
            this.staticListContainer.RowHeight = 18;
            this.staticListContainer.SelectedIndex = -1;
            this.staticListContainer.SelectionMode = SyriFen.Controls.ListContainer.RowSelection.Single;
            this.staticListContainer.Size = ((System.Drawing.Size)(resources.GetObject("staticListContainer.Size")));
            this.staticListContainer.TabIndex = ((int)(resources.GetObject("staticListContainer.TabIndex")));
            this.staticListContainer.Visible = ((bool)(resources.GetObject("staticListContainer.Visible")));
            this.staticListContainer.SelectedIndexChanged += new System.EventHandler(this.OnListSelectedIndexChanged);
            // 
            // labelDestinations
            // 
            this.labelDestinations.AccessibleDescription = ((string)(resources.GetObject("labelDestinations.AccessibleDescription")));
            this.labelDestinations.AccessibleName = ((string)(resources.GetObject("labelDestinations.AccessibleName")));
            this.labelDestinations.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("labelDestinations.Anchor")));
            this.labelDestinations.AutoSize = ((bool)(resources.GetObject("labelDestinations.AutoSize")));
            this.labelDestinations.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("labelDestinations.Dock")));
            this.labelDestinations.Enabled = ((bool)(resources.GetObject("labelDestinations.Enabled")));
            this.labelDestinations.Font = ((System.Drawing.Font)(resources.GetObject("labelDestinations.Font")));
            this.labelDestinations.Image = ((System.Drawing.Image)(resources.GetObject("labelDestinations.Image")));
            this.labelDestinations.ImageAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("labelDestinations.ImageAlign")));
            this.labelDestinations.ImageIndex = ((int)(resources.GetObject("labelDestinations.ImageIndex")));
            this.labelDestinations.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("labelDestinations.ImeMode")));
            this.labelDestinations.Location = ((System.Drawing.Point)(resources.GetObject("labelDestinations.Location")));
            this.labelDestinations.Name = "labelDestinations";
            this.labelDestinations.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("labelDestinations.RightToLeft")));
            this.labelDestinations.Size = ((System.Drawing.Size)(resources.GetObject("labelDestinations.Size")));
            this.labelDestinations.TabIndex = ((int)(resources.GetObject("labelDestinations.TabIndex")));
            this.labelDestinations.Text = resources.GetString("labelDestinations.Text");
            this.labelDestinations.TextAlign = ((System.Drawing.ContentAlignment)(resources.GetObject("labelDestinations.TextAlign")));
            this.labelDestinations.Visible = ((bool)(resources.GetObject("labelDestinations.Visible")));
            // 
            // titlebarControl
            // 
            this.titlebarControl.AccessibleDescription = ((string)(resources.GetObject("titlebarControl.AccessibleDescription")));
            this.titlebarControl.AccessibleName = ((string)(resources.GetObject("titlebarControl.AccessibleName")));
            this.titlebarControl.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("titlebarControl.Anchor")));
            this.titlebarControl.AutoScroll = ((bool)(resources.GetObject("titlebarControl.AutoScroll")));
            this.titlebarControl.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("titlebarControl.AutoScrollMargin")));
            this.titlebarControl.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("titlebarControl.AutoScrollMinSize")));
            this.titlebarControl.BackColor = System.Drawing.SystemColors.Control;
            this.titlebarControl.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("titlebarControl.BackgroundImage")));
            this.titlebarControl.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("titlebarControl.Dock")));
            this.titlebarControl.Enabled = ((bool)(resources.GetObject("titlebarControl.Enabled")));
            this.titlebarControl.Font = ((System.Drawing.Font)(resources.GetObject("titlebarControl.Font")));
            this.titlebarControl.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("titlebarControl.ImeMode")));
            this.titlebarControl.Location = ((System.Drawing.Point)(resources.GetObject("titlebarControl.Location")));
            this.titlebarControl.LogoImage = ((System.Drawing.Image)(resources.GetObject("titlebarControl.LogoImage")));
            this.titlebarControl.Name = "titlebarControl";
            this.titlebarControl.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("titlebarControl.RightToLeft")));
            this.titlebarControl.Size = ((System.Drawing.Size)(resources.GetObject("titlebarControl.Size")));
            this.titlebarControl.TabIndex = ((int)(resources.GetObject("titlebarControl.TabIndex")));
            this.titlebarControl.Text = resources.GetString("titlebarControl.Text");
            this.titlebarControl.Visible = ((bool)(resources.GetObject("titlebarControl.Visible")));
            // 
            // CallForwardProfilesEditDestinations
            // 
            this.AccessibleDescription = ((string)(resources.GetObject("$this.AccessibleDescription")));
            this.AccessibleName = ((string)(resources.GetObject("$this.AccessibleName")));
            this.AutoScaleBaseSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScaleBaseSize")));
            this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
            this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
            this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
            this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
            this.ClientSize = ((System.Drawing.Size)(resources.GetObject("$this.ClientSize")));
            this.Controls.Add(this.gradientPanel);
            this.Controls.Add(this.sideBarControl);
            this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
            this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
            this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
            this.MaximizeBox = false;
            this.MaximumSize = ((System.Drawing.Size)(resources.GetObject("$this.MaximumSize")));
            this.MinimizeBox = false;
            this.MinimumSize = ((System.Drawing.Size)(resources.GetObject("$this.MinimumSize")));
            this.Name = "CallForwardProfilesEditDestinations";
            this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
            this.ShowInTaskbar = false;
            this.StartPosition = ((System.Windows.Forms.FormStartPosition)(resources.GetObject("$this.StartPosition")));
            this.Text = resources.GetString("$this.Text");
            this.gradientPanel.ResumeLayout(false);
            this.controlBackground.ResumeLayout(false);
            this.dialogBackgroundControl.ResumeLayout(false);
            this.mirroredPanel.ResumeLayout(false);
            this.controlOutline.ResumeLayout(false);
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// Update and Delete are enabled only when a row is selected and its destination's name is
        /// not the localized "voicemail" string.
        /// </summary>
        private void updateButtonDisplay() {
            if (this.staticListContainer.SelectedIndex < 0 || ((Destination)(this.destinations[this.staticListContainer.SelectedIndex])).Name == LocalizationHelper.LoadString("voicemail", ResourceHelper.GetResourceManager())) {
                buttonDelete.Enabled = false;
                buttonUpdate.Enabled = false;
            } else {
                buttonDelete.Enabled = true;
                buttonUpdate.Enabled = true;
            }
        }
        private void displayDefaultDeleteMessage() {
            // Each display helper stores the box it shows in messageBox, replacing any earlier
            // one.
            messageBox = MessageHelper.ShowMessage("warningeditdestinations", "warninguppercase", "defaultdestinationdelete", null, ResourceHelper.GetResourceManager());
        }
        private void displayDuplicateEntryMessage (Destination d) {
            // The duplicate's name is appended to the message key after the "%%" separator.
            messageBox = MessageHelper.ShowMessage("warningeditdestinations", "warninguppercase", "existingdestination%%" + d.Name, null, ResourceHelper.GetResourceManager());
        }
        private void displayInvalidNumberMessage() {
            messageBox = MessageHelper.ShowMessage("warningeditdestinations", "invalidnumber", "invalidphonenumber", null, ResourceHelper.GetResourceManager());
        }
        /// <summary>
        /// Takes a snapshot of the rows before Reset so they can still be reached to dispose; each
        /// row holds exactly the one item that populateListBox added.
        /// </summary>
        private void EmptyListContainer() {
	        ListRow[] lr = staticListContainer.GetRows();
			staticListContainer.Reset();
			for (int i = 0; i < lr.Length; i++) {
				IListRowItem lrItem = lr[i].RemoveItemAt(0);
				lrItem.Dispose();
				lr[i].Dispose();
			}
        }
        /// <summary>
        /// Sorts the list in place and then adds one row per destination in that order, so row i
        /// always shows destinations[i]; every handler depends on this when it indexes destinations
        /// with SelectedIndex.
        /// </summary>
        private void populateListBox() {
            EmptyListContainer();
            destinations.Sort();
            foreach (Destination d in destinations) {
                IListRowItem lrItem = new CallForwardingPropertySheetListRowItem(d.Name);
                ListRow lr = new ListRow();
                lr.AddItem(lrItem);
                staticListContainer.AddRow(lr);
            }
        }
        /// <summary>
        /// Rebuilds only when the row count no longer matches the list count, so an outside rename
        /// with an unchanged count is not shown. The selected row's name is used to find the same
        /// destination again after sorting; if there is none, the service default is selected.
        /// </summary>
        public void UpdateListBox() {
            if (this.IsDisposed) {
                return;
            }
            if (staticListContainer.GetRows().Length != destinations.Count) {
                Destination d = null;
                ListRow lr = null;
                if (staticListContainer.SelectedIndex > -1) {
                    lr = staticListContainer.GetRow(staticListContainer.SelectedIndex);
                }
                if (lr != null) {
                    d = destinations.GetDestinationByName(lr.Items[0].ToString());
                }
                if (d == null && callFwdProfileService.DefaultDestination != null) {
                    d = callFwdProfileService.DefaultDestination;
                }
                populateListBox();
                if (d != null) {
                    this.SelectedDestination = d;
                }
            }
        }

        private void OnUpdate(object sender, System.EventArgs e) {
            if (disposed) {
                return;
            }
            // Assumes a row is selected; the button is enabled only in that case.
            Destination oldDestination = (Destination) destinations[staticListContainer.SelectedIndex];
            // For the default destination the text boxes are put back to the stored values, so any
            // edits the user made to it are discarded.
            if (callFwdProfileService.DefaultDestination != null && oldDestination.Name == callFwdProfileService.DefaultDestination.Name) {
                textBoxLabel.Text  = oldDestination.Name;
                textBoxNumber.Text = oldDestination.Number;
            }
            // Blank-only input ends silently with no message; an invalid number shows a warning
            // and stops.
            string phone = StringTools.CompressBlanks(textBoxNumber.Text);
            if (phone.Length < 1) {
                return;
            }
            if (!PhoneParser.IsValidPhone(phone)) {
                displayInvalidNumberMessage();
                return;
            }
			// The number is stored in extracted form, but an empty label falls back to the raw
			// text in the number box.
			phone = StringTools.ExtractNumber(phone);
            textBoxLabel.Text = StringTools.CompressBlanks(textBoxLabel.Text);
            if (textBoxLabel.Text.Length < 1) {
                textBoxLabel.Text = textBoxNumber.Text;
            }
            Destination newDestination = new Destination(textBoxLabel.Text, phone);
            // Nothing is saved and no event is raised when both name and number are unchanged.
            if (oldDestination.Name.Equals(newDestination.Name) && oldDestination.Number.Equals(newDestination.Number)) {
                return;
            }
            // The duplicate check runs only when the name changes, so changing just the number of
            // an entry never clashes with that entry itself.
            if (!oldDestination.Name.Equals(newDestination.Name)) {
                if (destinations.GetDestinationByName(newDestination.Name) != null) {
                    displayDuplicateEntryMessage (newDestination);
                    return;
                }
            }
            // The existing object is changed in place rather than replaced, so references the
            // caller holds see the new values; repopulating then sorts it again.
            oldDestination.Name   = newDestination.Name;
            oldDestination.Number = newDestination.Number;
            populateListBox();
            staticListContainer.SelectedIndex = destinations.IndexOf(newDestination);
            Changed(this, new System.EventArgs());
        }

        private void OnAdd(object sender, System.EventArgs e) {
            if (disposed) {
                return;
            }
            // The label is trimmed before the number is checked, unlike in OnUpdate, so a rejected
            // add still leaves the cleaned label in the box.
            textBoxLabel.Text = StringTools.CompressBlanks(textBoxLabel.Text);
            string phone = StringTools.CompressBlanks(textBoxNumber.Text);
            if (phone.Length < 1) {
                return;
            }
            if (!PhoneParser.IsValidPhone(phone)) {
                displayInvalidNumberMessage();
                return;
            }
			phone = StringTools.ExtractNumber(phone);
            if (textBoxLabel.Text.Length < 1) {
                textBoxLabel.Text = textBoxNumber.Text;
            }
            Destination newDestination = new Destination(textBoxLabel.Text, phone);
            // Names must be unique; the warning reports the entry that already has the name.
            Destination dbd = destinations.GetDestinationByName(newDestination.Name);
            if (dbd != null) {
                displayDuplicateEntryMessage (dbd);
                return;
            }
            destinations.Add(newDestination);
            populateListBox();
            staticListContainer.SelectedIndex = destinations.IndexOf(newDestination);
            // The new row is selected, so the buttons are switched on directly instead of calling
            // updateButtonDisplay.
            if (buttonDelete.Enabled == false) {
                buttonDelete.Enabled = true;
                buttonUpdate.Enabled = true;
            }
            Added(this, new System.EventArgs());
        }

        private void OnDelete(object sender, System.EventArgs e) {
            if (disposed) {
                return;
            }
            int index = staticListContainer.SelectedIndex;
            if (index < 0) {
                return;
            }
            Destination d = (Destination) destinations[index];
            // Only the default destination is protected here; names are compared, not objects.
            if (callFwdProfileService.DefaultDestination != null && d.Name.Equals(callFwdProfileService.DefaultDestination.Name)) {
                displayDefaultDeleteMessage();
                return;
            }
            destinations.RemoveAt(index);
            populateListBox();
            // Keeps the selection at the same position after a delete. For example, with 3 rows
            // and index 2 removed, 2 rows remain, index equals the length 2, and row 1 is
            // selected; removing index 0 of 3 selects the new row 0.
            if (staticListContainer.GetRows().Length > 0) {
                if (index == staticListContainer.GetRows().Length) {
                    index--;
                }
                this.staticListContainer.SelectedIndex = Math.Max(0, index);
            } else {
                buttonDelete.Enabled = false;
                buttonUpdate.Enabled = false;
                // The list that had focus is now empty, so focus moves to Close to keep the
                // keyboard usable.
                if (staticListContainer.ContainsFocus) {
                    buttonClose.Focus();
                }
            }
            Deleted(this, new System.EventArgs());
        }

        /// <summary>
        /// Copies the chosen destination into the edit boxes; a selection of -1 leaves the boxes as
        /// they are.
        /// </summary>
        private void OnListSelectedIndexChanged(object sender, System.EventArgs e) {
            if (disposed) {
                return;
            }
            if (staticListContainer.SelectedIndex >= 0) {
                Destination d = (Destination) destinations[staticListContainer.SelectedIndex];
                textBoxLabel.Text  = d.Name;
                textBoxNumber.Text = d.Number;
                updateButtonDisplay();
            }
        }

        /// <summary>
        /// Hiding keeps the instance and its list intact for the next time it is shown.
        /// </summary>
        private void OnClose(object sender, System.EventArgs e) {
            if (disposed) {
                return;
            }
            this.Hide();
        }

        private void OnTitleBarMinimizeClicked() {
            if (disposed) {
                return;
            }
            WindowState = System.Windows.Forms.FormWindowState.Minimized;
        }

        private void OnTitleBarClose() {
            if (disposed) {
                return;
            }
            OnClose(this, System.EventArgs.Empty);
        }

        /// <summary>
        /// Runs when the application colors change; the two panels take the current flat-control
        /// color and the whole form, children included, is repainted.
        /// </summary>
        [OneWay]
        private void OnStockPaintObjectsChanged() {
            if (disposed) {
                return;
            }
            mirroredPanel.BackColor = AppColors.FlatControl.Basis.Color;
            controlOutline.BackColor = AppColors.FlatControl.Basis.Color;
            this.Invalidate(true);
        }

        protected override void OnHelpRequested(HelpEventArgs hevent) {
            if (disposed) {
                return;
            }
            // Help is shown only if an action service is registered; the base handler runs in
            // either case.
            ActionListService actions = (ActionListService)App.ServiceRegistry.Lookup(typeof(ActionListService).FullName);
            if (actions != null) {
                actions.ExecuteAction("ShowHelp", this,
                    new object[] { "CForwDest.html" });
            }
            base.OnHelpRequested(hevent);
        }

        private void OnCallForwardingPropertySheetEditDestinationsActivated(object sender, System.EventArgs e) {
            if (disposed) {
                return;
            }
            // While a warning box is open, activating the dialog passes focus to that box so the
            // box stays in front; otherwise the sidebar is undimmed.
            if (messageBox != null && messageBox.Visible) {
                messageBox.Activate();
            } else {
                sideBarControl.Dimmed = false;
            }
        }

        private void OnCallForwardingPropertySheetEditDestinationsDeactivate(object sender, System.EventArgs e) {
            if (disposed) {
                return;
            }
            sideBarControl.Dimmed = true;
        }

        private void OnCallForwardingPropertySheetEditDestinationsVisibleChanged(object sender, System.EventArgs e) {
            if (disposed) {
                return;
            }
            // Each time the dialog is shown, the edit boxes are refilled from the current
            // selection, or cleared when there is none, so text typed before the last hide is
            // dropped.
            if (Visible) {
                if (staticListContainer.SelectedIndex >= 0) {
                    Destination d = (Destination) destinations[staticListContainer.SelectedIndex];
                    textBoxLabel.Text  = d.Name;
                    textBoxNumber.Text = d.Number;
                } else {
                    textBoxLabel.Text  = "";
                    textBoxNumber.Text = "";
                }
            }
        }
        /// <summary>
        /// Setting Text here raises TextChanged again, but the text is then at the limit, so the
        /// second call does nothing; the caret is moved to the end after the cut.
        /// </summary>
        private void OnTextChanged(object sender, System.EventArgs e) {
            string phone = textBoxNumber.Text;
            // Input longer than the limit is cut only when it has no comma. Text with a comma may
            // run past the limit.
            if ( (phone.Length > SyriFen.Contacts.Limits.PhoneNumber) &&
					(phone.IndexOf(',') == -1) ) {
                textBoxNumber.Text = phone.Substring(0, SyriFen.Contacts.Limits.PhoneNumber);
                textBoxNumber.Select(textBoxNumber.Text.Length, 0);
            }
        }

        /// <summary>
        /// Signature shared by the Changed, Added and Deleted events.
        /// </summary>
        internal delegate void ChangedHandler (object sender, System.EventArgs args);
    }
}

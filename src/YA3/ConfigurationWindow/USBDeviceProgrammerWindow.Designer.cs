namespace SyriFen.YA3.ConfigurationWindow
{
    partial class USBDeviceProgrammerWindow
    {
        private System.ComponentModel.IContainer components;

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(USBDeviceProgrammerWindow));
            this.sideBarControl1 = new SyriFen.Controls.SideBarControl();
            this.gradientPanel1 = new SyriFen.Controls.GradientPanel();
            this.controlBackground1 = new SyriFen.Controls.ControlBackground();
            this.btnCancel = new SyriFen.Controls.ButtonControl();
            this.btnOK = new SyriFen.Controls.ButtonControl();
            this.dialogBackgroundControl = new SyriFen.Controls.DialogBackgroundControl();
            this.labelMessage = new SyriFen.Controls.EllipsisLabel();
            this.btnReset = new SyriFen.Controls.ButtonControl();
            this.dialogInnerPanel2 = new SyriFen.Controls.DialogInnerPanel();
            this.contextMenuStrip1 = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.programToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.unprogramToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.txtDTMF_POUND = new System.Windows.Forms.TextBox();
            this.txtDTMF_0 = new System.Windows.Forms.TextBox();
            this.txtDTMF_STAR = new System.Windows.Forms.TextBox();
            this.txtDTMF_9 = new System.Windows.Forms.TextBox();
            this.txtDTMF_8 = new System.Windows.Forms.TextBox();
            this.txtDTMF_7 = new System.Windows.Forms.TextBox();
            this.txtDTMF_6 = new System.Windows.Forms.TextBox();
            this.txtDTMF_5 = new System.Windows.Forms.TextBox();
            this.txtDTMF_4 = new System.Windows.Forms.TextBox();
            this.txtDTMF_3 = new System.Windows.Forms.TextBox();
            this.txtDTMF_2 = new System.Windows.Forms.TextBox();
            this.txtDTMF_1 = new System.Windows.Forms.TextBox();
            this.labelDialPad = new SyriFen.Controls.FlatLabel();
            this.dialogInnerPanel3 = new SyriFen.Controls.DialogInnerPanel();
            this.txtMuteUnmute = new System.Windows.Forms.TextBox();
            this.txtVolumeDown = new System.Windows.Forms.TextBox();
            this.txtVolumeUp = new System.Windows.Forms.TextBox();
            this.labelVolumeControls = new SyriFen.Controls.FlatLabel();
            this.dialogInnerPanel1 = new SyriFen.Controls.DialogInnerPanel();
            this.txtHangUp = new System.Windows.Forms.TextBox();
            this.txtAnswer = new System.Windows.Forms.TextBox();
            this.txtDial = new System.Windows.Forms.TextBox();
            this.txtHoldUnhold = new System.Windows.Forms.TextBox();
            this.txtAnswerHangup = new System.Windows.Forms.TextBox();
            this.labelCallControls = new SyriFen.Controls.FlatLabel();
            this.labelHeader = new SyriFen.Controls.FlatLabel();
            this.titlebarControl = new SyriFen.Controls.TitlebarControl();
            this.timer1 = new System.Windows.Forms.Timer(this.components);
            this.btnDTMF_POUND = new HidActionButton();
            this.btnDTMF_0 = new HidActionButton();
            this.btnDTMF_STAR = new HidActionButton();
            this.btnDTMF_9 = new HidActionButton();
            this.btnDTMF_8 = new HidActionButton();
            this.btnDTMF_7 = new HidActionButton();
            this.btnDTMF_6 = new HidActionButton();
            this.btnDTMF_5 = new HidActionButton();
            this.btnDTMF_4 = new HidActionButton();
            this.btnDTMF_3 = new HidActionButton();
            this.btnDTMF_2 = new HidActionButton();
            this.btnDTMF_1 = new HidActionButton();
            this.btnMuteUnmute = new HidActionButton();
            this.btnVolumeDown = new HidActionButton();
            this.btnVolumeUp = new HidActionButton();
            this.btnHangUp = new HidActionButton();
            this.btnAnswer = new HidActionButton();
            this.btnDial = new HidActionButton();
            this.btnHoldUnhold = new HidActionButton();
            this.btnAnswerHangup = new HidActionButton();
            this.gradientPanel1.SuspendLayout();
            this.controlBackground1.SuspendLayout();
            this.dialogBackgroundControl.SuspendLayout();
            this.dialogInnerPanel2.SuspendLayout();
            this.contextMenuStrip1.SuspendLayout();
            this.dialogInnerPanel3.SuspendLayout();
            this.dialogInnerPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // sideBarControl1
            // 
            this.sideBarControl1.BackColor = System.Drawing.Color.White;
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
            this.sideBarControl1.TabStop = false;
            this.sideBarControl1.UserMovable = true;
            this.sideBarControl1.CloseButtonClick += new SyriFen.Controls.SideBarControl.SideBarButtonClickHandler(this.OnSideBarControlCloseButtonClick);
            // 
            // gradientPanel1
            // 
            this.gradientPanel1.Controls.Add(this.controlBackground1);
            this.gradientPanel1.Controls.Add(this.dialogBackgroundControl);
            this.gradientPanel1.Controls.Add(this.titlebarControl);
            resources.ApplyResources(this.gradientPanel1, "gradientPanel1");
            this.gradientPanel1.Name = "gradientPanel1";
            this.gradientPanel1.PanelBorderStyle.Bottom = true;
            this.gradientPanel1.PanelBorderStyle.Dark = false;
            this.gradientPanel1.PanelBorderStyle.Left = true;
            this.gradientPanel1.PanelBorderStyle.Right = true;
            this.gradientPanel1.PanelBorderStyle.Top = true;
            // 
            // controlBackground1
            // 
            resources.ApplyResources(this.controlBackground1, "controlBackground1");
            this.controlBackground1.Controls.Add(this.btnCancel);
            this.controlBackground1.Controls.Add(this.btnOK);
            this.controlBackground1.Name = "controlBackground1";
            // 
            // btnCancel
            // 
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.BackColor = System.Drawing.SystemColors.Control;
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Image = null;
            this.btnCancel.Look = SyriFen.Controls.ButtonLookStyle.Metallic;
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Click += new System.EventHandler(this.OnCancelButtonClick);
            // 
            // btnOK
            // 
            resources.ApplyResources(this.btnOK, "btnOK");
            this.btnOK.BackColor = System.Drawing.SystemColors.Control;
            this.btnOK.DialogResult = System.Windows.Forms.DialogResult.OK;
            this.btnOK.Image = null;
            this.btnOK.Look = SyriFen.Controls.ButtonLookStyle.Metallic;
            this.btnOK.Name = "btnOK";
            this.btnOK.Click += new System.EventHandler(this.OnOKButtonClick);
            // 
            // dialogBackgroundControl
            // 
            resources.ApplyResources(this.dialogBackgroundControl, "dialogBackgroundControl");
            this.dialogBackgroundControl.Controls.Add(this.labelMessage);
            this.dialogBackgroundControl.Controls.Add(this.btnReset);
            this.dialogBackgroundControl.Controls.Add(this.dialogInnerPanel2);
            this.dialogBackgroundControl.Controls.Add(this.dialogInnerPanel3);
            this.dialogBackgroundControl.Controls.Add(this.dialogInnerPanel1);
            this.dialogBackgroundControl.Controls.Add(this.labelHeader);
            this.dialogBackgroundControl.Dark = false;
            this.dialogBackgroundControl.Name = "dialogBackgroundControl";
            // 
            // labelMessage
            // 
            resources.ApplyResources(this.labelMessage, "labelMessage");
            this.labelMessage.Name = "labelMessage";
            this.labelMessage.WordWrap = false;
            // 
            // btnReset
            // 
            resources.ApplyResources(this.btnReset, "btnReset");
            this.btnReset.BackColor = System.Drawing.Color.FromArgb(246, 245, 242);
            this.btnReset.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnReset.Image = null;
            this.btnReset.Look = SyriFen.Controls.ButtonLookStyle.Metallic;
            this.btnReset.Name = "btnReset";
            this.btnReset.Click += new System.EventHandler(this.OnResetButtonClick);
            // 
            // dialogInnerPanel2
            // 
            resources.ApplyResources(this.dialogInnerPanel2, "dialogInnerPanel2");
            this.dialogInnerPanel2.Controls.Add(this.btnDTMF_POUND);
            this.dialogInnerPanel2.Controls.Add(this.btnDTMF_0);
            this.dialogInnerPanel2.Controls.Add(this.btnDTMF_STAR);
            this.dialogInnerPanel2.Controls.Add(this.btnDTMF_9);
            this.dialogInnerPanel2.Controls.Add(this.btnDTMF_8);
            this.dialogInnerPanel2.Controls.Add(this.btnDTMF_7);
            this.dialogInnerPanel2.Controls.Add(this.btnDTMF_6);
            this.dialogInnerPanel2.Controls.Add(this.btnDTMF_5);
            this.dialogInnerPanel2.Controls.Add(this.btnDTMF_4);
            this.dialogInnerPanel2.Controls.Add(this.btnDTMF_3);
            this.dialogInnerPanel2.Controls.Add(this.btnDTMF_2);
            this.dialogInnerPanel2.Controls.Add(this.btnDTMF_1);
            this.dialogInnerPanel2.Controls.Add(this.txtDTMF_POUND);
            this.dialogInnerPanel2.Controls.Add(this.txtDTMF_0);
            this.dialogInnerPanel2.Controls.Add(this.txtDTMF_STAR);
            this.dialogInnerPanel2.Controls.Add(this.txtDTMF_9);
            this.dialogInnerPanel2.Controls.Add(this.txtDTMF_8);
            this.dialogInnerPanel2.Controls.Add(this.txtDTMF_7);
            this.dialogInnerPanel2.Controls.Add(this.txtDTMF_6);
            this.dialogInnerPanel2.Controls.Add(this.txtDTMF_5);
            this.dialogInnerPanel2.Controls.Add(this.txtDTMF_4);
            this.dialogInnerPanel2.Controls.Add(this.txtDTMF_3);
            this.dialogInnerPanel2.Controls.Add(this.txtDTMF_2);
            this.dialogInnerPanel2.Controls.Add(this.txtDTMF_1);
            this.dialogInnerPanel2.Controls.Add(this.labelDialPad);
            this.dialogInnerPanel2.CurveHeight = 5;
            this.dialogInnerPanel2.Name = "dialogInnerPanel2";
            // 
            // contextMenuStrip1
            // 
            this.contextMenuStrip1.BackColor = System.Drawing.SystemColors.Control;
            this.contextMenuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.programToolStripMenuItem,
            this.unprogramToolStripMenuItem});
            this.contextMenuStrip1.Name = "contextMenuStrip1";
            this.contextMenuStrip1.ShowImageMargin = false;
            resources.ApplyResources(this.contextMenuStrip1, "contextMenuStrip1");
            this.contextMenuStrip1.Opening += new System.ComponentModel.CancelEventHandler(this.OnContextMenuStripOpening);
            // 
            // programToolStripMenuItem
            // 
            this.programToolStripMenuItem.Name = "programToolStripMenuItem";
            resources.ApplyResources(this.programToolStripMenuItem, "programToolStripMenuItem");
            this.programToolStripMenuItem.Click += new System.EventHandler(this.OnProgramToolStripMenuItemClick);
            // 
            // unprogramToolStripMenuItem
            // 
            this.unprogramToolStripMenuItem.Name = "unprogramToolStripMenuItem";
            resources.ApplyResources(this.unprogramToolStripMenuItem, "unprogramToolStripMenuItem");
            this.unprogramToolStripMenuItem.Click += new System.EventHandler(this.OnUnprogramToolStripMenuItemClick);
            // 
            // txtDTMF_POUND
            // 
            this.txtDTMF_POUND.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.txtDTMF_POUND, "txtDTMF_POUND");
            this.txtDTMF_POUND.Name = "txtDTMF_POUND";
            this.txtDTMF_POUND.TextChanged += new System.EventHandler(this.OnActionTextChanged);
            this.txtDTMF_POUND.Click += new System.EventHandler(this.OnActionTextChanged);
            // 
            // txtDTMF_0
            // 
            this.txtDTMF_0.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.txtDTMF_0, "txtDTMF_0");
            this.txtDTMF_0.Name = "txtDTMF_0";
            this.txtDTMF_0.TextChanged += new System.EventHandler(this.OnActionTextChanged);
            this.txtDTMF_0.Click += new System.EventHandler(this.OnActionTextChanged);
            // 
            // txtDTMF_STAR
            // 
            this.txtDTMF_STAR.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.txtDTMF_STAR, "txtDTMF_STAR");
            this.txtDTMF_STAR.Name = "txtDTMF_STAR";
            this.txtDTMF_STAR.TextChanged += new System.EventHandler(this.OnActionTextChanged);
            this.txtDTMF_STAR.Click += new System.EventHandler(this.OnActionTextChanged);
            // 
            // txtDTMF_9
            // 
            this.txtDTMF_9.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.txtDTMF_9, "txtDTMF_9");
            this.txtDTMF_9.Name = "txtDTMF_9";
            this.txtDTMF_9.TextChanged += new System.EventHandler(this.OnActionTextChanged);
            this.txtDTMF_9.Click += new System.EventHandler(this.OnActionTextChanged);
            // 
            // txtDTMF_8
            // 
            this.txtDTMF_8.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.txtDTMF_8, "txtDTMF_8");
            this.txtDTMF_8.Name = "txtDTMF_8";
            this.txtDTMF_8.TextChanged += new System.EventHandler(this.OnActionTextChanged);
            this.txtDTMF_8.Click += new System.EventHandler(this.OnActionTextChanged);
            // 
            // txtDTMF_7
            // 
            this.txtDTMF_7.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.txtDTMF_7, "txtDTMF_7");
            this.txtDTMF_7.Name = "txtDTMF_7";
            this.txtDTMF_7.TextChanged += new System.EventHandler(this.OnActionTextChanged);
            this.txtDTMF_7.Click += new System.EventHandler(this.OnActionTextChanged);
            // 
            // txtDTMF_6
            // 
            this.txtDTMF_6.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.txtDTMF_6, "txtDTMF_6");
            this.txtDTMF_6.Name = "txtDTMF_6";
            this.txtDTMF_6.TextChanged += new System.EventHandler(this.OnActionTextChanged);
            this.txtDTMF_6.Click += new System.EventHandler(this.OnActionTextChanged);
            // 
            // txtDTMF_5
            // 
            this.txtDTMF_5.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.txtDTMF_5, "txtDTMF_5");
            this.txtDTMF_5.Name = "txtDTMF_5";
            this.txtDTMF_5.TextChanged += new System.EventHandler(this.OnActionTextChanged);
            this.txtDTMF_5.Click += new System.EventHandler(this.OnActionTextChanged);
            // 
            // txtDTMF_4
            // 
            this.txtDTMF_4.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.txtDTMF_4, "txtDTMF_4");
            this.txtDTMF_4.Name = "txtDTMF_4";
            this.txtDTMF_4.TextChanged += new System.EventHandler(this.OnActionTextChanged);
            this.txtDTMF_4.Click += new System.EventHandler(this.OnActionTextChanged);
            // 
            // txtDTMF_3
            // 
            this.txtDTMF_3.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.txtDTMF_3, "txtDTMF_3");
            this.txtDTMF_3.Name = "txtDTMF_3";
            this.txtDTMF_3.TextChanged += new System.EventHandler(this.OnActionTextChanged);
            this.txtDTMF_3.Click += new System.EventHandler(this.OnActionTextChanged);
            // 
            // txtDTMF_2
            // 
            this.txtDTMF_2.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.txtDTMF_2, "txtDTMF_2");
            this.txtDTMF_2.Name = "txtDTMF_2";
            this.txtDTMF_2.TextChanged += new System.EventHandler(this.OnActionTextChanged);
            this.txtDTMF_2.Click += new System.EventHandler(this.OnActionTextChanged);
            // 
            // txtDTMF_1
            // 
            this.txtDTMF_1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.txtDTMF_1, "txtDTMF_1");
            this.txtDTMF_1.Name = "txtDTMF_1";
            this.txtDTMF_1.TextChanged += new System.EventHandler(this.OnActionTextChanged);
            this.txtDTMF_1.Click += new System.EventHandler(this.OnActionTextChanged);
            // 
            // labelDialPad
            // 
            resources.ApplyResources(this.labelDialPad, "labelDialPad");
            this.labelDialPad.Name = "labelDialPad";
            this.labelDialPad.WordWrap = true;
            // 
            // dialogInnerPanel3
            // 
            resources.ApplyResources(this.dialogInnerPanel3, "dialogInnerPanel3");
            this.dialogInnerPanel3.Controls.Add(this.btnMuteUnmute);
            this.dialogInnerPanel3.Controls.Add(this.btnVolumeDown);
            this.dialogInnerPanel3.Controls.Add(this.btnVolumeUp);
            this.dialogInnerPanel3.Controls.Add(this.txtMuteUnmute);
            this.dialogInnerPanel3.Controls.Add(this.txtVolumeDown);
            this.dialogInnerPanel3.Controls.Add(this.txtVolumeUp);
            this.dialogInnerPanel3.Controls.Add(this.labelVolumeControls);
            this.dialogInnerPanel3.CurveHeight = 5;
            this.dialogInnerPanel3.Name = "dialogInnerPanel3";
            // 
            // txtMuteUnmute
            // 
            this.txtMuteUnmute.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.txtMuteUnmute, "txtMuteUnmute");
            this.txtMuteUnmute.Name = "txtMuteUnmute";
            this.txtMuteUnmute.TextChanged += new System.EventHandler(this.OnActionTextChanged);
            this.txtMuteUnmute.Click += new System.EventHandler(this.OnActionTextChanged);
            // 
            // txtVolumeDown
            // 
            this.txtVolumeDown.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.txtVolumeDown, "txtVolumeDown");
            this.txtVolumeDown.Name = "txtVolumeDown";
            this.txtVolumeDown.TextChanged += new System.EventHandler(this.OnActionTextChanged);
            this.txtVolumeDown.Click += new System.EventHandler(this.OnActionTextChanged);
            // 
            // txtVolumeUp
            // 
            this.txtVolumeUp.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.txtVolumeUp, "txtVolumeUp");
            this.txtVolumeUp.Name = "txtVolumeUp";
            this.txtVolumeUp.TextChanged += new System.EventHandler(this.OnActionTextChanged);
            this.txtVolumeUp.Click += new System.EventHandler(this.OnActionTextChanged);
            // 
            // labelVolumeControls
            // 
            resources.ApplyResources(this.labelVolumeControls, "labelVolumeControls");
            this.labelVolumeControls.Name = "labelVolumeControls";
            this.labelVolumeControls.WordWrap = true;
            // 
            // dialogInnerPanel1
            // 
            resources.ApplyResources(this.dialogInnerPanel1, "dialogInnerPanel1");
            this.dialogInnerPanel1.Controls.Add(this.txtHangUp);
            this.dialogInnerPanel1.Controls.Add(this.txtAnswer);
            this.dialogInnerPanel1.Controls.Add(this.txtDial);
            this.dialogInnerPanel1.Controls.Add(this.txtHoldUnhold);
            this.dialogInnerPanel1.Controls.Add(this.txtAnswerHangup);
            this.dialogInnerPanel1.Controls.Add(this.btnHangUp);
            this.dialogInnerPanel1.Controls.Add(this.btnAnswer);
            this.dialogInnerPanel1.Controls.Add(this.btnDial);
            this.dialogInnerPanel1.Controls.Add(this.btnHoldUnhold);
            this.dialogInnerPanel1.Controls.Add(this.btnAnswerHangup);
            this.dialogInnerPanel1.Controls.Add(this.labelCallControls);
            this.dialogInnerPanel1.CurveHeight = 5;
            this.dialogInnerPanel1.Name = "dialogInnerPanel1";
            // 
            // txtHangUp
            // 
            this.txtHangUp.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.txtHangUp, "txtHangUp");
            this.txtHangUp.Name = "txtHangUp";
            this.txtHangUp.TextChanged += new System.EventHandler(this.OnActionTextChanged);
            this.txtHangUp.Click += new System.EventHandler(this.OnActionTextChanged);
            // 
            // txtAnswer
            // 
            this.txtAnswer.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.txtAnswer, "txtAnswer");
            this.txtAnswer.Name = "txtAnswer";
            this.txtAnswer.TextChanged += new System.EventHandler(this.OnActionTextChanged);
            this.txtAnswer.Click += new System.EventHandler(this.OnActionTextChanged);
            // 
            // txtDial
            // 
            this.txtDial.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.txtDial, "txtDial");
            this.txtDial.Name = "txtDial";
            this.txtDial.TextChanged += new System.EventHandler(this.OnActionTextChanged);
            this.txtDial.Click += new System.EventHandler(this.OnActionTextChanged);
            // 
            // txtHoldUnhold
            // 
            this.txtHoldUnhold.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.txtHoldUnhold, "txtHoldUnhold");
            this.txtHoldUnhold.Name = "txtHoldUnhold";
            this.txtHoldUnhold.TextChanged += new System.EventHandler(this.OnActionTextChanged);
            this.txtHoldUnhold.Click += new System.EventHandler(this.OnActionTextChanged);
            // 
            // txtAnswerHangup
            // 
            this.txtAnswerHangup.BorderStyle = System.Windows.Forms.BorderStyle.None;
            resources.ApplyResources(this.txtAnswerHangup, "txtAnswerHangup");
            this.txtAnswerHangup.Name = "txtAnswerHangup";
            this.txtAnswerHangup.TextChanged += new System.EventHandler(this.OnActionTextChanged);
            this.txtAnswerHangup.Click += new System.EventHandler(this.OnActionTextChanged);
            // 
            // labelCallControls
            // 
            resources.ApplyResources(this.labelCallControls, "labelCallControls");
            this.labelCallControls.Name = "labelCallControls";
            this.labelCallControls.WordWrap = true;
            // 
            // labelHeader
            // 
            resources.ApplyResources(this.labelHeader, "labelHeader");
            this.labelHeader.Name = "labelHeader";
            this.labelHeader.WordWrap = true;
            // 
            // titlebarControl
            // 
            this.titlebarControl.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.titlebarControl, "titlebarControl");
            this.titlebarControl.LogoImage = ((System.Drawing.Image)(resources.GetObject("titlebarControl.LogoImage")));
            this.titlebarControl.Name = "titlebarControl";
            this.titlebarControl.TabStop = false;
            // 
            // timer1
            // 
            this.timer1.Interval = 250;
            this.timer1.Tick += new System.EventHandler(this.OnTimerTick);
            // 
            // btnDTMF_POUND
            // 
            this.btnDTMF_POUND.BackColor = System.Drawing.Color.FromArgb(239, 235, 222);
            this.btnDTMF_POUND.ContextMenuStrip = this.contextMenuStrip1;
            this.btnDTMF_POUND.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnDTMF_POUND.DisplayMode = HidActionButtonDisplayMode.Standard;
            resources.ApplyResources(this.btnDTMF_POUND, "btnDTMF_POUND");
            this.btnDTMF_POUND.Image = null;
            this.btnDTMF_POUND.Look = SyriFen.Controls.ButtonLookStyle.Metallic;
            this.btnDTMF_POUND.Name = "btnDTMF_POUND";
            this.btnDTMF_POUND.Click += new System.EventHandler(this.OnActionButtonClick);
            this.btnDTMF_POUND.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnActionButtonMouseDown);
            // 
            // btnDTMF_0
            // 
            this.btnDTMF_0.BackColor = System.Drawing.Color.FromArgb(239, 235, 222);
            this.btnDTMF_0.ContextMenuStrip = this.contextMenuStrip1;
            this.btnDTMF_0.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnDTMF_0.DisplayMode = HidActionButtonDisplayMode.Standard;
            resources.ApplyResources(this.btnDTMF_0, "btnDTMF_0");
            this.btnDTMF_0.Image = null;
            this.btnDTMF_0.Look = SyriFen.Controls.ButtonLookStyle.Metallic;
            this.btnDTMF_0.Name = "btnDTMF_0";
            this.btnDTMF_0.Click += new System.EventHandler(this.OnActionButtonClick);
            this.btnDTMF_0.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnActionButtonMouseDown);
            // 
            // btnDTMF_STAR
            // 
            this.btnDTMF_STAR.BackColor = System.Drawing.Color.FromArgb(239, 235, 222);
            this.btnDTMF_STAR.ContextMenuStrip = this.contextMenuStrip1;
            this.btnDTMF_STAR.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnDTMF_STAR.DisplayMode = HidActionButtonDisplayMode.Standard;
            resources.ApplyResources(this.btnDTMF_STAR, "btnDTMF_STAR");
            this.btnDTMF_STAR.Image = null;
            this.btnDTMF_STAR.Look = SyriFen.Controls.ButtonLookStyle.Metallic;
            this.btnDTMF_STAR.Name = "btnDTMF_STAR";
            this.btnDTMF_STAR.Click += new System.EventHandler(this.OnActionButtonClick);
            this.btnDTMF_STAR.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnActionButtonMouseDown);
            // 
            // btnDTMF_9
            // 
            this.btnDTMF_9.BackColor = System.Drawing.Color.FromArgb(239, 235, 222);
            this.btnDTMF_9.ContextMenuStrip = this.contextMenuStrip1;
            this.btnDTMF_9.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnDTMF_9.DisplayMode = HidActionButtonDisplayMode.Standard;
            resources.ApplyResources(this.btnDTMF_9, "btnDTMF_9");
            this.btnDTMF_9.Image = null;
            this.btnDTMF_9.Look = SyriFen.Controls.ButtonLookStyle.Metallic;
            this.btnDTMF_9.Name = "btnDTMF_9";
            this.btnDTMF_9.Click += new System.EventHandler(this.OnActionButtonClick);
            this.btnDTMF_9.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnActionButtonMouseDown);
            // 
            // btnDTMF_8
            // 
            this.btnDTMF_8.BackColor = System.Drawing.Color.FromArgb(239, 235, 222);
            this.btnDTMF_8.ContextMenuStrip = this.contextMenuStrip1;
            this.btnDTMF_8.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnDTMF_8.DisplayMode = HidActionButtonDisplayMode.Standard;
            resources.ApplyResources(this.btnDTMF_8, "btnDTMF_8");
            this.btnDTMF_8.Image = null;
            this.btnDTMF_8.Look = SyriFen.Controls.ButtonLookStyle.Metallic;
            this.btnDTMF_8.Name = "btnDTMF_8";
            this.btnDTMF_8.Click += new System.EventHandler(this.OnActionButtonClick);
            this.btnDTMF_8.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnActionButtonMouseDown);
            // 
            // btnDTMF_7
            // 
            this.btnDTMF_7.BackColor = System.Drawing.Color.FromArgb(239, 235, 222);
            this.btnDTMF_7.ContextMenuStrip = this.contextMenuStrip1;
            this.btnDTMF_7.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnDTMF_7.DisplayMode = HidActionButtonDisplayMode.Standard;
            resources.ApplyResources(this.btnDTMF_7, "btnDTMF_7");
            this.btnDTMF_7.Image = null;
            this.btnDTMF_7.Look = SyriFen.Controls.ButtonLookStyle.Metallic;
            this.btnDTMF_7.Name = "btnDTMF_7";
            this.btnDTMF_7.Click += new System.EventHandler(this.OnActionButtonClick);
            this.btnDTMF_7.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnActionButtonMouseDown);
            // 
            // btnDTMF_6
            // 
            this.btnDTMF_6.BackColor = System.Drawing.Color.FromArgb(239, 235, 222);
            this.btnDTMF_6.ContextMenuStrip = this.contextMenuStrip1;
            this.btnDTMF_6.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnDTMF_6.DisplayMode = HidActionButtonDisplayMode.Standard;
            resources.ApplyResources(this.btnDTMF_6, "btnDTMF_6");
            this.btnDTMF_6.Image = null;
            this.btnDTMF_6.Look = SyriFen.Controls.ButtonLookStyle.Metallic;
            this.btnDTMF_6.Name = "btnDTMF_6";
            this.btnDTMF_6.Click += new System.EventHandler(this.OnActionButtonClick);
            this.btnDTMF_6.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnActionButtonMouseDown);
            // 
            // btnDTMF_5
            // 
            this.btnDTMF_5.BackColor = System.Drawing.Color.FromArgb(239, 235, 222);
            this.btnDTMF_5.ContextMenuStrip = this.contextMenuStrip1;
            this.btnDTMF_5.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnDTMF_5.DisplayMode = HidActionButtonDisplayMode.Standard;
            resources.ApplyResources(this.btnDTMF_5, "btnDTMF_5");
            this.btnDTMF_5.Image = null;
            this.btnDTMF_5.Look = SyriFen.Controls.ButtonLookStyle.Metallic;
            this.btnDTMF_5.Name = "btnDTMF_5";
            this.btnDTMF_5.Click += new System.EventHandler(this.OnActionButtonClick);
            this.btnDTMF_5.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnActionButtonMouseDown);
            // 
            // btnDTMF_4
            // 
            this.btnDTMF_4.BackColor = System.Drawing.Color.FromArgb(239, 235, 222);
            this.btnDTMF_4.ContextMenuStrip = this.contextMenuStrip1;
            this.btnDTMF_4.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnDTMF_4.DisplayMode = HidActionButtonDisplayMode.Standard;
            resources.ApplyResources(this.btnDTMF_4, "btnDTMF_4");
            this.btnDTMF_4.Image = null;
            this.btnDTMF_4.Look = SyriFen.Controls.ButtonLookStyle.Metallic;
            this.btnDTMF_4.Name = "btnDTMF_4";
            this.btnDTMF_4.Click += new System.EventHandler(this.OnActionButtonClick);
            this.btnDTMF_4.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnActionButtonMouseDown);
            // 
            // btnDTMF_3
            // 
            this.btnDTMF_3.BackColor = System.Drawing.Color.FromArgb(239, 235, 222);
            this.btnDTMF_3.ContextMenuStrip = this.contextMenuStrip1;
            this.btnDTMF_3.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnDTMF_3.DisplayMode = HidActionButtonDisplayMode.Standard;
            resources.ApplyResources(this.btnDTMF_3, "btnDTMF_3");
            this.btnDTMF_3.Image = null;
            this.btnDTMF_3.Look = SyriFen.Controls.ButtonLookStyle.Metallic;
            this.btnDTMF_3.Name = "btnDTMF_3";
            this.btnDTMF_3.Click += new System.EventHandler(this.OnActionButtonClick);
            this.btnDTMF_3.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnActionButtonMouseDown);
            // 
            // btnDTMF_2
            // 
            this.btnDTMF_2.BackColor = System.Drawing.Color.FromArgb(239, 235, 222);
            this.btnDTMF_2.ContextMenuStrip = this.contextMenuStrip1;
            this.btnDTMF_2.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnDTMF_2.DisplayMode = HidActionButtonDisplayMode.Standard;
            resources.ApplyResources(this.btnDTMF_2, "btnDTMF_2");
            this.btnDTMF_2.Image = null;
            this.btnDTMF_2.Look = SyriFen.Controls.ButtonLookStyle.Metallic;
            this.btnDTMF_2.Name = "btnDTMF_2";
            this.btnDTMF_2.Click += new System.EventHandler(this.OnActionButtonClick);
            this.btnDTMF_2.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnActionButtonMouseDown);
            // 
            // btnDTMF_1
            // 
            this.btnDTMF_1.BackColor = System.Drawing.Color.FromArgb(239, 235, 222);
            this.btnDTMF_1.ContextMenuStrip = this.contextMenuStrip1;
            this.btnDTMF_1.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnDTMF_1.DisplayMode = HidActionButtonDisplayMode.Standard;
            resources.ApplyResources(this.btnDTMF_1, "btnDTMF_1");
            this.btnDTMF_1.Image = null;
            this.btnDTMF_1.Look = SyriFen.Controls.ButtonLookStyle.Metallic;
            this.btnDTMF_1.Name = "btnDTMF_1";
            this.btnDTMF_1.Click += new System.EventHandler(this.OnActionButtonClick);
            this.btnDTMF_1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnActionButtonMouseDown);
            // 
            // btnMuteUnmute
            // 
            this.btnMuteUnmute.BackColor = System.Drawing.Color.FromArgb(239, 235, 222);
            this.btnMuteUnmute.ContextMenuStrip = this.contextMenuStrip1;
            this.btnMuteUnmute.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnMuteUnmute.DisplayMode = HidActionButtonDisplayMode.Standard;
            resources.ApplyResources(this.btnMuteUnmute, "btnMuteUnmute");
            this.btnMuteUnmute.Image = null;
            this.btnMuteUnmute.Look = SyriFen.Controls.ButtonLookStyle.Metallic;
            this.btnMuteUnmute.Name = "btnMuteUnmute";
            this.btnMuteUnmute.Click += new System.EventHandler(this.OnActionButtonClick);
            this.btnMuteUnmute.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnActionButtonMouseDown);
            // 
            // btnVolumeDown
            // 
            this.btnVolumeDown.BackColor = System.Drawing.Color.FromArgb(239, 235, 222);
            this.btnVolumeDown.ContextMenuStrip = this.contextMenuStrip1;
            this.btnVolumeDown.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnVolumeDown.DisplayMode = HidActionButtonDisplayMode.Standard;
            resources.ApplyResources(this.btnVolumeDown, "btnVolumeDown");
            this.btnVolumeDown.Image = null;
            this.btnVolumeDown.Look = SyriFen.Controls.ButtonLookStyle.Metallic;
            this.btnVolumeDown.Name = "btnVolumeDown";
            this.btnVolumeDown.Click += new System.EventHandler(this.OnActionButtonClick);
            this.btnVolumeDown.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnActionButtonMouseDown);
            // 
            // btnVolumeUp
            // 
            this.btnVolumeUp.BackColor = System.Drawing.Color.FromArgb(239, 235, 222);
            this.btnVolumeUp.ContextMenuStrip = this.contextMenuStrip1;
            this.btnVolumeUp.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnVolumeUp.DisplayMode = HidActionButtonDisplayMode.Standard;
            resources.ApplyResources(this.btnVolumeUp, "btnVolumeUp");
            this.btnVolumeUp.Image = null;
            this.btnVolumeUp.Look = SyriFen.Controls.ButtonLookStyle.Metallic;
            this.btnVolumeUp.Name = "btnVolumeUp";
            this.btnVolumeUp.Click += new System.EventHandler(this.OnActionButtonClick);
            this.btnVolumeUp.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnActionButtonMouseDown);
            // 
            // btnHangUp
            // 
            this.btnHangUp.BackColor = System.Drawing.Color.FromArgb(239, 235, 222);
            this.btnHangUp.ContextMenuStrip = this.contextMenuStrip1;
            this.btnHangUp.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnHangUp.DisplayMode = HidActionButtonDisplayMode.Standard;
            resources.ApplyResources(this.btnHangUp, "btnHangUp");
            this.btnHangUp.Image = null;
            this.btnHangUp.Look = SyriFen.Controls.ButtonLookStyle.Metallic;
            this.btnHangUp.Name = "btnHangUp";
            this.btnHangUp.Click += new System.EventHandler(this.OnActionButtonClick);
            this.btnHangUp.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnActionButtonMouseDown);
            // 
            // btnAnswer
            // 
            this.btnAnswer.BackColor = System.Drawing.Color.FromArgb(239, 235, 222);
            this.btnAnswer.ContextMenuStrip = this.contextMenuStrip1;
            this.btnAnswer.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnAnswer.DisplayMode = HidActionButtonDisplayMode.Standard;
            resources.ApplyResources(this.btnAnswer, "btnAnswer");
            this.btnAnswer.Image = null;
            this.btnAnswer.Look = SyriFen.Controls.ButtonLookStyle.Metallic;
            this.btnAnswer.Name = "btnAnswer";
            this.btnAnswer.Click += new System.EventHandler(this.OnActionButtonClick);
            this.btnAnswer.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnActionButtonMouseDown);
            // 
            // btnDial
            // 
            this.btnDial.BackColor = System.Drawing.Color.FromArgb(239, 235, 222);
            this.btnDial.ContextMenuStrip = this.contextMenuStrip1;
            this.btnDial.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnDial.DisplayMode = HidActionButtonDisplayMode.Standard;
            resources.ApplyResources(this.btnDial, "btnDial");
            this.btnDial.Image = null;
            this.btnDial.Look = SyriFen.Controls.ButtonLookStyle.Metallic;
            this.btnDial.Name = "btnDial";
            this.btnDial.Click += new System.EventHandler(this.OnActionButtonClick);
            this.btnDial.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnActionButtonMouseDown);
            // 
            // btnHoldUnhold
            // 
            this.btnHoldUnhold.BackColor = System.Drawing.Color.FromArgb(239, 235, 222);
            this.btnHoldUnhold.ContextMenuStrip = this.contextMenuStrip1;
            this.btnHoldUnhold.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnHoldUnhold.DisplayMode = HidActionButtonDisplayMode.Standard;
            resources.ApplyResources(this.btnHoldUnhold, "btnHoldUnhold");
            this.btnHoldUnhold.Image = null;
            this.btnHoldUnhold.Look = SyriFen.Controls.ButtonLookStyle.Metallic;
            this.btnHoldUnhold.Name = "btnHoldUnhold";
            this.btnHoldUnhold.Click += new System.EventHandler(this.OnActionButtonClick);
            this.btnHoldUnhold.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnActionButtonMouseDown);
            // 
            // btnAnswerHangup
            // 
            this.btnAnswerHangup.BackColor = System.Drawing.Color.FromArgb(239, 235, 222);
            this.btnAnswerHangup.ContextMenuStrip = this.contextMenuStrip1;
            this.btnAnswerHangup.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnAnswerHangup.DisplayMode = HidActionButtonDisplayMode.Standard;
            resources.ApplyResources(this.btnAnswerHangup, "btnAnswerHangup");
            this.btnAnswerHangup.Image = null;
            this.btnAnswerHangup.Look = SyriFen.Controls.ButtonLookStyle.Metallic;
            this.btnAnswerHangup.Name = "btnAnswerHangup";
            this.btnAnswerHangup.Click += new System.EventHandler(this.OnActionButtonClick);
            this.btnAnswerHangup.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnActionButtonMouseDown);
            // 
            // USBDeviceProgrammerWindow
            // 
            this.AcceptButton = this.btnOK;
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.CancelButton = this.btnCancel;
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.gradientPanel1);
            this.Controls.Add(this.sideBarControl1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "USBDeviceProgrammerWindow";
            this.ShowInTaskbar = false;
            this.Load += new System.EventHandler(this.OnUSBDeviceProgrammeWindowLoad);
            this.gradientPanel1.ResumeLayout(false);
            this.controlBackground1.ResumeLayout(false);
            this.dialogBackgroundControl.ResumeLayout(false);
            this.dialogInnerPanel2.ResumeLayout(false);
            this.dialogInnerPanel2.PerformLayout();
            this.contextMenuStrip1.ResumeLayout(false);
            this.dialogInnerPanel3.ResumeLayout(false);
            this.dialogInnerPanel3.PerformLayout();
            this.dialogInnerPanel1.ResumeLayout(false);
            this.dialogInnerPanel1.PerformLayout();
            this.ResumeLayout(false);
        }

        #endregion

        private SyriFen.Controls.SideBarControl sideBarControl1;
        private SyriFen.Controls.GradientPanel gradientPanel1;
        private SyriFen.Controls.TitlebarControl titlebarControl;
        private SyriFen.Controls.DialogBackgroundControl dialogBackgroundControl;
        private SyriFen.Controls.DialogInnerPanel dialogInnerPanel3;
        private SyriFen.Controls.FlatLabel labelVolumeControls;
        private SyriFen.Controls.DialogInnerPanel dialogInnerPanel2;
        private SyriFen.Controls.FlatLabel labelDialPad;
        private SyriFen.Controls.DialogInnerPanel dialogInnerPanel1;
        private SyriFen.Controls.FlatLabel labelCallControls;
        private SyriFen.Controls.FlatLabel labelHeader;
        private SyriFen.Controls.ControlBackground controlBackground1;
        private SyriFen.Controls.ButtonControl btnCancel;
        private SyriFen.Controls.ButtonControl btnOK;
        private HidActionButton btnHangUp;
        private HidActionButton btnAnswer;
        private HidActionButton btnDial;
        private HidActionButton btnHoldUnhold;
        private HidActionButton btnAnswerHangup;
        private SyriFen.Controls.EllipsisLabel labelMessage;
        private SyriFen.Controls.ButtonControl btnReset;
        private System.Windows.Forms.TextBox txtDTMF_1;
        private System.Windows.Forms.TextBox txtHangUp;
        private System.Windows.Forms.TextBox txtAnswer;
        private System.Windows.Forms.TextBox txtDial;
        private System.Windows.Forms.TextBox txtHoldUnhold;
        private System.Windows.Forms.TextBox txtAnswerHangup;
        private System.Windows.Forms.TextBox txtDTMF_POUND;
        private System.Windows.Forms.TextBox txtDTMF_0;
        private System.Windows.Forms.TextBox txtDTMF_STAR;
        private System.Windows.Forms.TextBox txtDTMF_9;
        private System.Windows.Forms.TextBox txtDTMF_8;
        private System.Windows.Forms.TextBox txtDTMF_7;
        private System.Windows.Forms.TextBox txtDTMF_6;
        private System.Windows.Forms.TextBox txtDTMF_5;
        private System.Windows.Forms.TextBox txtDTMF_4;
        private System.Windows.Forms.TextBox txtDTMF_3;
        private System.Windows.Forms.TextBox txtDTMF_2;
        private System.Windows.Forms.TextBox txtMuteUnmute;
        private System.Windows.Forms.TextBox txtVolumeDown;
        private System.Windows.Forms.TextBox txtVolumeUp;
        private System.Windows.Forms.Timer timer1;
        private System.Windows.Forms.ContextMenuStrip contextMenuStrip1;
        private System.Windows.Forms.ToolStripMenuItem programToolStripMenuItem;
        private System.Windows.Forms.ToolStripMenuItem unprogramToolStripMenuItem;
        private HidActionButton btnDTMF_1;
        private HidActionButton btnDTMF_4;
        private HidActionButton btnDTMF_3;
        private HidActionButton btnDTMF_2;
        private HidActionButton btnDTMF_POUND;
        private HidActionButton btnDTMF_0;
        private HidActionButton btnDTMF_STAR;
        private HidActionButton btnDTMF_9;
        private HidActionButton btnDTMF_8;
        private HidActionButton btnDTMF_7;
        private HidActionButton btnDTMF_6;
        private HidActionButton btnDTMF_5;
        private HidActionButton btnMuteUnmute;
        private HidActionButton btnVolumeDown;
        private HidActionButton btnVolumeUp;
    }
}

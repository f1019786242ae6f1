/*
 * A borderless Windows Forms window that lists saved quick-conference entries and lets the user
 * create, edit, clone, delete and dial them. The constructor looks up the settings, offline and
 * dial services from the app registry and attaches a list view controller to the list container.
 * Selection, data and offline change events all lead to UpdateControls, which fills the detail
 * labels and sets which buttons are enabled from the selection, the record count, the licence and
 * the offline state. New, Edit and Clone open a conference editor, and Delete opens a confirmation
 * box; the one opened most recently is held in the dialog field so that activation and close can
 * reach it. Close and minimize share one set of handlers, whether they come from the side bar or
 * the system menu.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

using SyriFen.Controls;
using SyriFen.Framework;

namespace SyriFen.YA3.QuickConference
{
	public class QCConfigurationWindow : System.Windows.Forms.Form
	{
		private bool disposed = false;
		/// <summary>
		/// Settings service used to delete entries and to record the last dialed meeting; it is
		/// looked up once in the constructor.
		/// </summary>
		private QCSettingsService qcSrv;
		private SyriFen.Framework.OfflineService offlineSrv;
		private SyriFen.YA3.Services.DialService.DialService dialSrv;
		private bool qcLicensed;
		/// <summary>
		/// The child form opened most recently, either an editor or a delete confirmation. Each new
		/// one replaces this reference, and it is cleared only in OnCloseButtonClicked.
		/// </summary>
		private Form dialog;
		/// <summary>
		/// Supplies the selected rows and the total row count that UpdateControls and the selection
		/// helpers read, and raises the selection and data events this window listens to.
		/// </summary>
		private QCListViewController viewController;
		private SyriFen.Controls.SideBarControl sideBarControl1;
		private SyriFen.Controls.TitlebarControl titlebarControl1;
		private SyriFen.Controls.GradientPanel gradientPanel1;
		private SyriFen.Controls.DialogBackgroundControl dialogBackgroundControl1;
		private SyriFen.Controls.ControlBackground controlBackground1;
		private SyriFen.Controls.DialogInnerPanel dialogInnerPanel1;
		private SyriFen.Controls.DialogInnerPanel dialogInnerPanel2;
		private SyriFen.Controls.MirrorablePanel mirrorablePanel1;
		private SyriFen.Controls.ListViewControl.ListViewContainer listViewContainer1;
		private SyriFen.Controls.ButtonControl closeButton;
		private SyriFen.Controls.EllipsisLabel ellipsisLabel3;
		private SyriFen.Controls.EllipsisLabel ellipsisLabel4;
		private SyriFen.Controls.EllipsisLabel ellipsisLabel6;
		private SyriFen.Controls.EllipsisLabel ellipsisLabel8;
		private SyriFen.Controls.EllipsisLabel ellipsisLabel10;
		private SyriFen.Controls.ButtonControl buttonJoin;
		private SyriFen.Controls.ButtonControl buttonDelete;
		private SyriFen.Controls.ButtonControl buttonClone;
		private SyriFen.Controls.ButtonControl buttonEdit;
		private SyriFen.Controls.ButtonControl buttonNew;
		private SyriFen.Controls.EllipsisLabel labelAccessNumber;
		private SyriFen.Controls.EllipsisLabel labelName;
		private SyriFen.Controls.EllipsisLabel labelModeraterURL;
		private SyriFen.Controls.EllipsisLabel labelJoinAsModerater;
		private SyriFen.Controls.EllipsisLabel labelBridgeNumber;
		private SyriFen.Controls.EllipsisLabel headerAccessNumber;
		private SyriFen.Controls.EllipsisLabel headerName;
		private SyriFen.Controls.EllipsisLabel labelDetails;
		private SyriFen.Controls.DialogInnerPanel dialogInnerPanelDetails;
		/// <summary>
		/// Designer component container, disposed in Dispose when it is not null.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Upper limit on saved quick-conference entries, enforced by disabling New and Clone.
		/// </summary>
		const int MAX_RECORDS = 32;

		/// <summary>
		/// Order matters here: InitializeComponent must run first because the later lines set
		/// properties on the controls it creates. UpdateControls runs last because it reads
		/// offlineSrv, qcLicensed and the controller.
		/// </summary>
		public QCConfigurationWindow()
		{
			InitializeComponent();

			this.Location = new Point( 100, 100 );
		
			// The panel color comes from the shared application colors and replaces the designer
			// value; OnStockPaintObjectsChanged applies it again when those colors change.
			this.mirrorablePanel1.BackColor = SyriFen.Controls.Library.AppColors.FlatControl.Basis.Color;
			
			System.Resources.ResourceManager rm = ResourceHelper.GetResourceManager();
			// Localized tooltips replace the designer defaults, which are empty apart from the
			// collapse tooltip.
			this.sideBarControl1.MinimizeButton_ToolTip = SyriFen.Library.LocalizationHelper.LoadString( "rc_qc_tooltipminimizeqcconfigurationwindow", rm );
			this.sideBarControl1.CloseButton_ToolTip = SyriFen.Library.LocalizationHelper.LoadString( "rc_qc_tooltipcloseqcconfigurationwindow", rm );
			this.sideBarControl1.CollapseButton_ToolTip = SyriFen.Library.LocalizationHelper.LoadString( "rc_qc_tooltiphidedetails", rm );
			this.sideBarControl1.ExpandButton_ToolTip = SyriFen.Library.LocalizationHelper.LoadString( "rc_qc_tooltipshowdetails", rm );
			
			this.qcSrv = (QCSettingsService)App.ServiceRegistry.Lookup( typeof(QCSettingsService).FullName );
			this.offlineSrv = (SyriFen.Framework.OfflineService)App.ServiceRegistry.Lookup( typeof(SyriFen.Framework.OfflineService).FullName );
			// This subscription has a matching removal in Dispose, so the service does not keep
			// calling a disposed window.
			this.offlineSrv.Change += new SyriFen.Framework.OfflineService.OfflineChanged(OnOfflineSrvChange);
			this.dialSrv = (SyriFen.YA3.Services.DialService.DialService)App.ServiceRegistry.Lookup( typeof(SyriFen.YA3.Services.DialService.DialService).FullName );
			
			this.viewController = new QCListViewController();
			this.viewController.SelectedRowsChanged += new System.EventHandler(this.OnSelectedRowsChanged);
			this.viewController.DataChanged += new QCSettingsChangedHandler(this.OnDataChanged);
			
			// The row type is assigned before the container is handed to the controller and the
			// first UpdateView runs.
			this.listViewContainer1.RowType = typeof( QCListRowItem ); 
			this.viewController.AddView( listViewContainer1 );
			this.viewController.UpdateView();
			
			// The feature must be both present in the table and enabled; the Contains check keeps
			// the indexer from being reached for an absent feature.
			this.qcLicensed = App.FeatureTable.Features.Contains( (int)YAFeature.QCIntegration ) && App.FeatureTable[(int)YAFeature.QCIntegration].Enabled;

			// The color and offline handlers are removed again in Dispose; the controller handlers
			// are not removed there.
			SyriFen.Controls.Library.AppColors.Changed += new MethodInvoker( OnStockPaintObjectsChanged );
			this.UpdateControls();
		}
		protected override CreateParams CreateParams
		{
			get
			{
				CreateParams cp = base.CreateParams;
				// Adds the system menu and minimize box and removes maximize, so the taskbar menu
				// offers minimize and close on this borderless form.
				cp.Style |= ( int )(STYLE_E.WS_SYSMENU | STYLE_E.WS_MINIMIZEBOX);
				cp.Style &= ~(int)STYLE_E.WS_MAXIMIZEBOX;
				return cp;
			}
		}
		protected override void Dispose( bool disposing )
		{
			// Set before disposal so that the help and minimize handlers can ignore calls that
			// arrive during or after teardown.
			disposed = true;
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
				
				// Removing with a new delegate instance works because delegates compare equal when
				// their target and method match.
				SyriFen.Controls.Library.AppColors.Changed -= new MethodInvoker( OnStockPaintObjectsChanged );
				this.offlineSrv.Change -= new SyriFen.Framework.OfflineService.OfflineChanged(OnOfflineSrvChange);
			}
			base.Dispose( disposing );
		}		

		protected override void WndProc(ref System.Windows.Forms.Message m)
		{
			// System close and minimize are routed to the same handlers as the custom side bar
			// buttons, so any open child dialog is closed first and minimize takes the disposed
			// check.
			if ( m.Msg == (int)WINMSG_E.WM_SYSCOMMAND )
			{
				if ( m.WParam.ToInt32() == (int)SYSCMD_E.SC_CLOSE )
				{
					this.OnCloseButtonClicked();
					return;
				}
				if ( m.WParam.ToInt32() == (int)SYSCMD_E.SC_MINIMIZE )
				{
					this.OnMinimizeButtonClick();
					return;
				}
			}

			// Every other message, including system commands other than close and minimize, gets
			// default handling.
			base.WndProc(ref m);
		}

		protected override void OnActivated(EventArgs e)
		{
			// The side bar is undimmed here and dimmed again in OnDeactivate, so it shows whether
			// the window has focus.
			this.sideBarControl1.Dimmed = false;
			// While a child dialog is visible, activating this window passes focus on to that
			// dialog so it stays in front.
			if( dialog != null && dialog.Visible )
			{
				// base.OnActivated is skipped on this path, so handlers of the Activated event do
				// not run while a child dialog has focus.
				dialog.Activate();
			}
			else
			{
				base.OnActivated (e);
			}
		}
		protected override void OnDeactivate(EventArgs e)
		{
			this.sideBarControl1.Dimmed = true;
			base.OnDeactivate (e);
		}
		protected override void OnHelpRequested(HelpEventArgs hevent)
		{
			if( disposed ) return;
			// If no action list service is registered, no help page opens, but
			// base.OnHelpRequested still raises the HelpRequested event.
			SyriFen.Framework.ActionListService actSrv = (SyriFen.Framework.ActionListService)SyriFen.Framework.App.ServiceRegistry.Lookup( typeof(SyriFen.Framework.ActionListService).FullName );
			if( actSrv != null )
				actSrv.ExecuteAction( "ShowHelp", this, "QuickConfConfig.html" );
			base.OnHelpRequested (hevent);
		}
		
		/// <summary>
		/// Designer-generated layout. Layout is suspended on each container before children are
		/// added and resumed at the end, and most sizes, positions and texts come from the resource
		/// file through ApplyResources.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(QCConfigurationWindow));
            this.sideBarControl1 = new SyriFen.Controls.SideBarControl();
            this.titlebarControl1 = new SyriFen.Controls.TitlebarControl();
            this.gradientPanel1 = new SyriFen.Controls.GradientPanel();
            this.controlBackground1 = new SyriFen.Controls.ControlBackground();
            this.closeButton = new SyriFen.Controls.ButtonControl();
            this.dialogBackgroundControl1 = new SyriFen.Controls.DialogBackgroundControl();
            this.labelDetails = new SyriFen.Controls.EllipsisLabel();
            this.dialogInnerPanelDetails = new SyriFen.Controls.DialogInnerPanel();
            this.labelAccessNumber = new SyriFen.Controls.EllipsisLabel();
            this.ellipsisLabel10 = new SyriFen.Controls.EllipsisLabel();
            this.labelName = new SyriFen.Controls.EllipsisLabel();
            this.ellipsisLabel8 = new SyriFen.Controls.EllipsisLabel();
            this.labelModeraterURL = new SyriFen.Controls.EllipsisLabel();
            this.labelJoinAsModerater = new SyriFen.Controls.EllipsisLabel();
            this.labelBridgeNumber = new SyriFen.Controls.EllipsisLabel();
            this.ellipsisLabel6 = new SyriFen.Controls.EllipsisLabel();
            this.ellipsisLabel4 = new SyriFen.Controls.EllipsisLabel();
            this.ellipsisLabel3 = new SyriFen.Controls.EllipsisLabel();
            this.dialogInnerPanel2 = new SyriFen.Controls.DialogInnerPanel();
            this.listViewContainer1 = new SyriFen.Controls.ListViewControl.ListViewContainer();
            this.mirrorablePanel1 = new SyriFen.Controls.MirrorablePanel();
            this.headerAccessNumber = new SyriFen.Controls.EllipsisLabel();
            this.headerName = new SyriFen.Controls.EllipsisLabel();
            this.dialogInnerPanel1 = new SyriFen.Controls.DialogInnerPanel();
            this.buttonJoin = new SyriFen.Controls.ButtonControl();
            this.buttonDelete = new SyriFen.Controls.ButtonControl();
            this.buttonClone = new SyriFen.Controls.ButtonControl();
            this.buttonEdit = new SyriFen.Controls.ButtonControl();
            this.buttonNew = new SyriFen.Controls.ButtonControl();
            this.gradientPanel1.SuspendLayout();
            this.controlBackground1.SuspendLayout();
            this.dialogBackgroundControl1.SuspendLayout();
            this.dialogInnerPanelDetails.SuspendLayout();
            this.dialogInnerPanel2.SuspendLayout();
            this.mirrorablePanel1.SuspendLayout();
            this.dialogInnerPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // sideBarControl1
            // 
            this.sideBarControl1.BackColor = System.Drawing.Color.White;
            this.sideBarControl1.CloseButton_ToolTip = "";
            this.sideBarControl1.CollapseButton_ToolTip = "Hide Details";
            this.sideBarControl1.Collapsed = true;
            this.sideBarControl1.Dimmed = false;
            resources.ApplyResources(this.sideBarControl1, "sideBarControl1");
            this.sideBarControl1.ExpandButton_ToolTip = "";
            this.sideBarControl1.HasCloseButton = true;
            this.sideBarControl1.HasCollapseExpandButton = true;
            this.sideBarControl1.HasMinimizeButton = true;
            this.sideBarControl1.MinimizeButton_ToolTip = "";
            this.sideBarControl1.Name = "sideBarControl1";
            this.sideBarControl1.Resizable = true;
            this.sideBarControl1.TabStop = false;
            this.sideBarControl1.UserMovable = true;
            this.sideBarControl1.MinimizeButtonClick += new SyriFen.Controls.SideBarControl.SideBarButtonClickHandler(this.OnMinimizeButtonClick);
            this.sideBarControl1.CloseButtonClick += new SyriFen.Controls.SideBarControl.SideBarButtonClickHandler(this.OnCloseButtonClicked);
            this.sideBarControl1.CollapseExpandButtonClick += new SyriFen.Controls.SideBarControl.SideBarButtonClickHandler(this.OnCollapseExpandButtonClick);
            // 
            // titlebarControl1
            // 
            this.titlebarControl1.BackColor = System.Drawing.SystemColors.Control;
            resources.ApplyResources(this.titlebarControl1, "titlebarControl1");
            this.titlebarControl1.LogoImage = ((System.Drawing.Image)(resources.GetObject("titlebarControl1.LogoImage")));
            this.titlebarControl1.Name = "titlebarControl1";
            this.titlebarControl1.TabStop = false;
            // 
            // gradientPanel1
            // 
            this.gradientPanel1.Controls.Add(this.controlBackground1);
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
            // controlBackground1
            // 
            resources.ApplyResources(this.controlBackground1, "controlBackground1");
            this.controlBackground1.Controls.Add(this.closeButton);
            this.controlBackground1.Name = "controlBackground1";
            // 
            // closeButton
            // 
            this.closeButton.BackColor = System.Drawing.Color.Transparent;
            this.closeButton.DialogResult = System.Windows.Forms.DialogResult.None;
            this.closeButton.Image = null;
            resources.ApplyResources(this.closeButton, "closeButton");
            this.closeButton.Look = SyriFen.Controls.ButtonLookStyle.Flat;
            this.closeButton.Name = "closeButton";
            this.closeButton.Click += new System.EventHandler(this.OnCloseClick);
            // 
            // dialogBackgroundControl1
            // 
            resources.ApplyResources(this.dialogBackgroundControl1, "dialogBackgroundControl1");
            this.dialogBackgroundControl1.Controls.Add(this.labelDetails);
            this.dialogBackgroundControl1.Controls.Add(this.dialogInnerPanelDetails);
            this.dialogBackgroundControl1.Controls.Add(this.dialogInnerPanel2);
            this.dialogBackgroundControl1.Controls.Add(this.dialogInnerPanel1);
            this.dialogBackgroundControl1.Dark = false;
            this.dialogBackgroundControl1.Name = "dialogBackgroundControl1";
            // 
            // labelDetails
            // 
            resources.ApplyResources(this.labelDetails, "labelDetails");
            this.labelDetails.Name = "labelDetails";
            this.labelDetails.WordWrap = false;
            // 
            // dialogInnerPanelDetails
            // 
            resources.ApplyResources(this.dialogInnerPanelDetails, "dialogInnerPanelDetails");
            this.dialogInnerPanelDetails.Controls.Add(this.labelAccessNumber);
            this.dialogInnerPanelDetails.Controls.Add(this.ellipsisLabel10);
            this.dialogInnerPanelDetails.Controls.Add(this.labelName);
            this.dialogInnerPanelDetails.Controls.Add(this.ellipsisLabel8);
            this.dialogInnerPanelDetails.Controls.Add(this.labelModeraterURL);
            this.dialogInnerPanelDetails.Controls.Add(this.labelJoinAsModerater);
            this.dialogInnerPanelDetails.Controls.Add(this.labelBridgeNumber);
            this.dialogInnerPanelDetails.Controls.Add(this.ellipsisLabel6);
            this.dialogInnerPanelDetails.Controls.Add(this.ellipsisLabel4);
            this.dialogInnerPanelDetails.Controls.Add(this.ellipsisLabel3);
            this.dialogInnerPanelDetails.CurveHeight = 5;
            this.dialogInnerPanelDetails.Name = "dialogInnerPanelDetails";
            // 
            // labelAccessNumber
            // 
            resources.ApplyResources(this.labelAccessNumber, "labelAccessNumber");
            this.labelAccessNumber.Name = "labelAccessNumber";
            this.labelAccessNumber.WordWrap = false;
            // 
            // ellipsisLabel10
            // 
            resources.ApplyResources(this.ellipsisLabel10, "ellipsisLabel10");
            this.ellipsisLabel10.Name = "ellipsisLabel10";
            this.ellipsisLabel10.WordWrap = false;
            // 
            // labelName
            // 
            resources.ApplyResources(this.labelName, "labelName");
            this.labelName.Name = "labelName";
            this.labelName.WordWrap = false;
            // 
            // ellipsisLabel8
            // 
            resources.ApplyResources(this.ellipsisLabel8, "ellipsisLabel8");
            this.ellipsisLabel8.Name = "ellipsisLabel8";
            this.ellipsisLabel8.WordWrap = false;
            // 
            // labelModeraterURL
            // 
            resources.ApplyResources(this.labelModeraterURL, "labelModeraterURL");
            this.labelModeraterURL.Name = "labelModeraterURL";
            this.labelModeraterURL.WordWrap = false;
            // 
            // labelJoinAsModerater
            // 
            resources.ApplyResources(this.labelJoinAsModerater, "labelJoinAsModerater");
            this.labelJoinAsModerater.Name = "labelJoinAsModerater";
            this.labelJoinAsModerater.WordWrap = false;
            // 
            // labelBridgeNumber
            // 
            resources.ApplyResources(this.labelBridgeNumber, "labelBridgeNumber");
            this.labelBridgeNumber.Name = "labelBridgeNumber";
            this.labelBridgeNumber.WordWrap = false;
            // 
            // ellipsisLabel6
            // 
            resources.ApplyResources(this.ellipsisLabel6, "ellipsisLabel6");
            this.ellipsisLabel6.Name = "ellipsisLabel6";
            this.ellipsisLabel6.WordWrap = false;
            // 
            // ellipsisLabel4
            // 
            resources.ApplyResources(this.ellipsisLabel4, "ellipsisLabel4");
            this.ellipsisLabel4.Name = "ellipsisLabel4";
            this.ellipsisLabel4.WordWrap = false;
            // 
            // ellipsisLabel3
            // 
            resources.ApplyResources(this.ellipsisLabel3, "ellipsisLabel3");
            this.ellipsisLabel3.Name = "ellipsisLabel3";
            this.ellipsisLabel3.WordWrap = false;
            // 
            // dialogInnerPanel2
            // 
            resources.ApplyResources(this.dialogInnerPanel2, "dialogInnerPanel2");
            this.dialogInnerPanel2.Controls.Add(this.listViewContainer1);
            this.dialogInnerPanel2.Controls.Add(this.mirrorablePanel1);
            this.dialogInnerPanel2.CurveHeight = 5;
            this.dialogInnerPanel2.Name = "dialogInnerPanel2";
            // 
            // listViewContainer1
            // 
            this.listViewContainer1.AllowDrop = true;
            this.listViewContainer1.AllowMultiItemDragDrop = false;
            resources.ApplyResources(this.listViewContainer1, "listViewContainer1");
            this.listViewContainer1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(248)))), ((int)(((byte)(161)))), ((int)(((byte)(114)))));
            this.listViewContainer1.Controller = null;
            this.listViewContainer1.DefaultColorScheme = true;
            this.listViewContainer1.DisableScrolling = false;
            this.listViewContainer1.EverAllowTabStop = true;
            this.listViewContainer1.GridLineColor = System.Drawing.Color.FromArgb(((int)(((byte)(246)))), ((int)(((byte)(245)))), ((int)(((byte)(242)))));
            this.listViewContainer1.GridLines = true;
            this.listViewContainer1.IsDragSource = true;
            this.listViewContainer1.Name = "listViewContainer1";
            this.listViewContainer1.RowColor = System.Drawing.Color.FromArgb(((int)(((byte)(239)))), ((int)(((byte)(235)))), ((int)(((byte)(222)))));
            this.listViewContainer1.RowCount = 0;
            this.listViewContainer1.RowHeight = 18;
            this.listViewContainer1.RowType = null;
            this.listViewContainer1.ScrollingEnabled = true;
            this.listViewContainer1.TopIndex = 0;
            // 
            // mirrorablePanel1
            // 
            resources.ApplyResources(this.mirrorablePanel1, "mirrorablePanel1");
            this.mirrorablePanel1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(232)))), ((int)(((byte)(235)))), ((int)(((byte)(240)))));
            this.mirrorablePanel1.Controls.Add(this.headerAccessNumber);
            this.mirrorablePanel1.Controls.Add(this.headerName);
            this.mirrorablePanel1.Name = "mirrorablePanel1";
            this.mirrorablePanel1.SizeChanged += new System.EventHandler(this.OnTitleSizeChanged);
            // 
            // headerAccessNumber
            // 
            resources.ApplyResources(this.headerAccessNumber, "headerAccessNumber");
            this.headerAccessNumber.Name = "headerAccessNumber";
            this.headerAccessNumber.WordWrap = false;
            // 
            // headerName
            // 
            resources.ApplyResources(this.headerName, "headerName");
            this.headerName.Name = "headerName";
            this.headerName.WordWrap = false;
            // 
            // dialogInnerPanel1
            // 
            resources.ApplyResources(this.dialogInnerPanel1, "dialogInnerPanel1");
            this.dialogInnerPanel1.Controls.Add(this.buttonJoin);
            this.dialogInnerPanel1.Controls.Add(this.buttonDelete);
            this.dialogInnerPanel1.Controls.Add(this.buttonClone);
            this.dialogInnerPanel1.Controls.Add(this.buttonEdit);
            this.dialogInnerPanel1.Controls.Add(this.buttonNew);
            this.dialogInnerPanel1.CurveHeight = 5;
            this.dialogInnerPanel1.Name = "dialogInnerPanel1";
            // 
            // buttonJoin
            // 
            this.buttonJoin.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(239)))), ((int)(((byte)(235)))), ((int)(((byte)(222)))));
            this.buttonJoin.DialogResult = System.Windows.Forms.DialogResult.None;
            this.buttonJoin.Image = null;
            resources.ApplyResources(this.buttonJoin, "buttonJoin");
            this.buttonJoin.Look = SyriFen.Controls.ButtonLookStyle.Metallic;
            this.buttonJoin.Name = "buttonJoin";
            this.buttonJoin.Click += new System.EventHandler(this.OnJoinQC);
            // 
            // buttonDelete
            // 
            this.buttonDelete.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(239)))), ((int)(((byte)(235)))), ((int)(((byte)(222)))));
            this.buttonDelete.DialogResult = System.Windows.Forms.DialogResult.None;
            this.buttonDelete.Image = null;
            resources.ApplyResources(this.buttonDelete, "buttonDelete");
            this.buttonDelete.Look = SyriFen.Controls.ButtonLookStyle.Metallic;
            this.buttonDelete.Name = "buttonDelete";
            this.buttonDelete.Click += new System.EventHandler(this.OnDeleteQC);
            // 
            // buttonClone
            // 
            this.buttonClone.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(239)))), ((int)(((byte)(235)))), ((int)(((byte)(222)))));
            this.buttonClone.DialogResult = System.Windows.Forms.DialogResult.None;
            this.buttonClone.Image = null;
            resources.ApplyResources(this.buttonClone, "buttonClone");
            this.buttonClone.Look = SyriFen.Controls.ButtonLookStyle.Metallic;
            this.buttonClone.Name = "buttonClone";
            this.buttonClone.Click += new System.EventHandler(this.OnCloneQC);
            // 
            // buttonEdit
            // 
            this.buttonEdit.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(239)))), ((int)(((byte)(235)))), ((int)(((byte)(222)))));
            this.buttonEdit.DialogResult = System.Windows.Forms.DialogResult.None;
            this.buttonEdit.Image = null;
            resources.ApplyResources(this.buttonEdit, "buttonEdit");
            this.buttonEdit.Look = SyriFen.Controls.ButtonLookStyle.Metallic;
            this.buttonEdit.Name = "buttonEdit";
            this.buttonEdit.Click += new System.EventHandler(this.OnEditQC);
            // 
            // buttonNew
            // 
            this.buttonNew.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(239)))), ((int)(((byte)(235)))), ((int)(((byte)(222)))));
            this.buttonNew.DialogResult = System.Windows.Forms.DialogResult.None;
            this.buttonNew.Image = null;
            resources.ApplyResources(this.buttonNew, "buttonNew");
            this.buttonNew.Look = SyriFen.Controls.ButtonLookStyle.Metallic;
            this.buttonNew.Name = "buttonNew";
            this.buttonNew.Click += new System.EventHandler(this.OnNewQC);
            // 
            // QCConfigurationWindow
            // 
            resources.ApplyResources(this, "$this");
            this.Controls.Add(this.gradientPanel1);
            this.Controls.Add(this.sideBarControl1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "QCConfigurationWindow";
            this.gradientPanel1.ResumeLayout(false);
            this.controlBackground1.ResumeLayout(false);
            this.dialogBackgroundControl1.ResumeLayout(false);
            this.dialogInnerPanelDetails.ResumeLayout(false);
            this.dialogInnerPanel2.ResumeLayout(false);
            this.mirrorablePanel1.ResumeLayout(false);
            this.dialogInnerPanel1.ResumeLayout(false);
            this.ResumeLayout(false);

		}

		/// <summary>
		/// The flat close button inside the dialog body takes the same path as the side bar close
		/// button.
		/// </summary>
		private void OnCloseClick(object sender, System.EventArgs e)
		{
			this.OnCloseButtonClicked();
		}
		private void OnMinimizeButtonClick()
		{
			if( this.disposed ) return;
			this.WindowState = System.Windows.Forms.FormWindowState.Minimized;
		}
		private void OnCloseButtonClicked()
		{
			// The open editor or confirmation box is closed together with this window, and the
			// reference is cleared so a later activation does not touch a closed form.
			if( dialog != null )
			{
				dialog.Close();
			}
			dialog = null;

			this.Close();
		}
		private void OnCollapseExpandButtonClick()
		{
			this.sideBarControl1.Collapsed = !this.sideBarControl1.Collapsed;
			// Collapsing fixes the height at 248 and expanding at 368 by pinning both minimum and
			// maximum size, so the details panel is the only thing that changes the height.
			if( sideBarControl1.Collapsed )
			{
				this.MaximumSize = new Size(this.MaximumSize.Width, 248);
				this.MinimumSize = new Size(this.MinimumSize.Width, 248);
				this.Height = 248;
				this.labelDetails.Visible = this.dialogInnerPanelDetails.Visible = false;
			}
			else
			{
				this.MaximumSize = new Size(this.MaximumSize.Width, 368);
				this.MinimumSize = new Size(this.MinimumSize.Width, 368);
				this.Height = 368;
				this.labelDetails.Visible = this.dialogInnerPanelDetails.Visible = true;
			}
			// Update repaints the invalidated areas straight away, so the new height is shown
			// before this handler returns.
			this.Update();
		}

		private void OnNewQC(object sender, System.EventArgs e)
		{
			// A null meeting opens the editor with no entry. Show is modeless, so this returns at
			// once, and the list only learns of a saved entry through the controller's DataChanged
			// event.
			QCConferenceWindow qcSettings = new QCConferenceWindow(null);
			this.dialog = qcSettings;
			qcSettings.Show();
		}

		private void OnEditQC(object sender, System.EventArgs e)
		{
			QCMeeting meeting = this.GetTheSingleSelectedMeeting();
			if( meeting == null ) return;
			// The editor receives the selected meeting instance itself, not a copy as Clone makes.
			QCConferenceWindow qcSettings = new QCConferenceWindow(meeting);
			this.dialog = qcSettings;
			qcSettings.Show();
		}

		private void OnCloneQC(object sender, System.EventArgs e)
		{
			QCMeeting meeting = this.GetTheSingleSelectedMeeting();
			if( meeting == null ) return;
			// The copy is detached from the stored entry: ID -1 and an empty name make the editor
			// treat it as a new record rather than overwriting the source.
			meeting = (QCMeeting) meeting.Clone();
			meeting.ID = -1;
			meeting.Name = String.Empty;
			QCConferenceWindow qcSettings = new QCConferenceWindow(meeting);
			this.dialog = qcSettings;
			qcSettings.Show();
		}
		
		private void OnDeleteQC(object sender, System.EventArgs e)
		{
			// An element is null when its row data is not a QCMeeting, and such elements are
			// passed on to the delete call unchanged.
			QCMeeting[] meetings = this.GetSelectedMeetings();
			if(meetings == null || meetings.Length == 0)
				return;
			
			// The meetings array is handed over as callback state and comes back as the obj
			// argument of OnDeleteConfirmed.
			MessageBoxForm msgBox = SyriFen.Controls.MessageHelper.AskUser( "deleteconfirmation", "deleteconfirmation",
				"rs_qc_deletewarning", String.Empty, String.Empty, String.Empty, new SyriFen.Controls.MessageBoxForm.MessageBoxFormCallback( OnDeleteConfirmed ),
				meetings, ResourceHelper.GetResourceManager() );

			// AskUser may return null; only a shown box is tracked as the child dialog.
			if( msgBox != null )
				this.dialog = msgBox;
		}
		
		private void OnDeleteConfirmed( DialogResult result, MessageBoxForm mb, object obj )
		{
			// The confirmation box may report OK or Yes depending on its buttons; both are treated
			// as consent. The box is closed in every case, including a refusal.
			if( result == DialogResult.OK || result == DialogResult.Yes )
			{
				QCMeeting[] meetings = obj as QCMeeting[];
				// The meetings come back as the callback state handed to AskUser; a null or empty
				// array means nothing is deleted.
				if( meetings != null && meetings.Length > 0 )
				{
					// The list is not refreshed here; any refresh depends on the controller
					// raising DataChanged.
					this.qcSrv.DeleteQCMeetings( meetings );
				}
			}

			mb.Close();
		}
		
		private void OnJoinQC( object sender, EventArgs e ) 
		{
			// The licence flag is read once in the constructor, so enabling the feature later does
			// not take effect until the window is recreated.
			if( !this.qcLicensed ) return;
			QCMeeting meeting = this.GetTheSingleSelectedMeeting();
			if( meeting == null ) return;

			this.dialSrv.Dial( meeting );
			// The meeting is stored as last dialed only after Dial returns; an exception from Dial
			// leaves the previous value in place.
			this.qcSrv.LastDialedQCMeeting = meeting;
		}
		
		/// <summary>
		/// Selection changes and data changes both rebuild the labels and button states from
		/// scratch.
		/// </summary>
		private void OnSelectedRowsChanged( object sender, EventArgs e )
		{
			this.UpdateControls();
		}
		
		private void OnDataChanged( QCSettingsChangedArgs args )
		{
			this.UpdateControls();
		}
		private void OnTitleSizeChanged(object sender, System.EventArgs e)
		{
			// The header is split into two equal columns; for a 300 pixel panel, Name is 143 wide
			// and Access Number starts at 150 with width 150, leaving a 7 pixel gap.
			int half = this.mirrorablePanel1.Width / 2;
			this.headerName.Width = half-7;
			this.headerAccessNumber.Left = half;
			this.headerAccessNumber.Width = half;
		}
		private QCMeeting GetTheSingleSelectedMeeting()
		{
			System.Collections.Generic.List<SyriFen.Controls.ListViewControl.IRowData> viewRows = this.viewController.GetSelectedRows();
			// Only an exact single selection yields a meeting; zero or several rows return null,
			// so Edit, Clone and Join do nothing unless one row is selected.
			if( viewRows.Count != 1 ) return null;

			return viewRows[0].Data as QCMeeting;
		}
		
		/// <summary>
		/// Returns one element for each selected row, in the order GetSelectedRows gives them; an
		/// empty selection yields an empty array.
		/// </summary>
		private QCMeeting[] GetSelectedMeetings()
		{
			System.Collections.Generic.List<SyriFen.Controls.ListViewControl.IRowData> viewRows = this.viewController.GetSelectedRows();
			QCMeeting[] meetings = new QCMeeting[viewRows.Count];
			for( int i = 0; i<meetings.Length; i++ )
				meetings[i] = viewRows[i].Data as QCMeeting;
				
			return meetings;
		}
				
		/// <summary>
		/// Worked example: with two rows selected, the first branch clears the labels, enables
		/// Delete, disables Edit, Join and Clone, and enables New only while the controller holds
		/// fewer than 32 rows. With one meeting selected while offline, Join stays disabled even
		/// when the feature is licensed.
		/// </summary>
		private void UpdateControls()
		{
			System.Collections.Generic.List<SyriFen.Controls.ListViewControl.IRowData> viewRows = this.viewController.GetSelectedRows();
			if( viewRows.Count != 1 )
			{
				this.labelName.Text = this.labelAccessNumber.Text
					= this.labelBridgeNumber.Text = this.labelJoinAsModerater.Text = this.labelModeraterURL.Text = String.Empty;
				
				// Delete accepts any non-empty selection, while Edit, Join and Clone need exactly
				// one row.
				this.buttonDelete.Enabled = viewRows.Count > 0;
				this.buttonEdit.Enabled = buttonJoin.Enabled = this.buttonClone.Enabled = false;
			}
			else
			{
				QCMeeting meeting = viewRows[0].Data as QCMeeting;
				// If the single selected row carries no QCMeeting this returns early, leaving
				// labels and buttons as they were and skipping the New button update below.
				if( meeting == null ) return;
				this.labelName.Text = meeting.Name;
				this.labelAccessNumber.Text = meeting.AccessNumber;
				this.labelBridgeNumber.Text = meeting.BridgeNumber;
				this.labelJoinAsModerater.Text = meeting.JoinAsModerator ? "Yes" : "No";
				// The moderator URL is shown only when the entry joins as moderator; otherwise the
				// label is blanked.
				this.labelModeraterURL.Text = meeting.JoinAsModerator ? meeting.ModeratorURL : String.Empty;
				
				this.buttonDelete.Enabled = this.buttonEdit.Enabled = true;
				// Join needs both the feature licence and an online phone; offline changes re-run
				// this method through OnOfflineSrvChange, so the button follows the connection
				// state.
				this.buttonJoin.Enabled = !this.offlineSrv.GetOffline() && qcLicensed;
				// Clone adds a record, so it is held to the same MAX_RECORDS cap as New; with 32
				// saved entries both buttons are disabled.
				this.buttonClone.Enabled = this.viewController.RowCount < MAX_RECORDS;
			}
			// New is capped at MAX_RECORDS in both branches.
			this.buttonNew.Enabled = this.viewController.RowCount < MAX_RECORDS;
			this.Update();
		}
		
		/// <summary>
		/// Called by the offline service whenever the connection state changes, so the Join button
		/// is recomputed.
		/// </summary>
		private void OnOfflineSrvChange()
		{
			this.UpdateControls();
		}

		[ System.Runtime.Remoting.Messaging.OneWay ]
		void OnStockPaintObjectsChanged()
		{
			this.mirrorablePanel1.BackColor = SyriFen.Controls.Library.AppColors.FlatControl.Basis.Color;
			this.Refresh();
		}
	}
}

/*
 * Shows the ringtones held by RingtoneService in a list view, and lets the user add sound files as
 * custom ringtones and remove selected custom ones. The constructor looks up the service, builds
 * the controls, then binds an ArrayListViewController to the list container and loads the data.
 * Every add or remove goes through the service and then rebuilds the whole list through
 * PopulateRingtones. Selection changes decide whether Remove is enabled. WM_CLOSE, the Close
 * button and the side bar close button all reach OnClose, and a color change from AppColors
 * repaints the form until Dispose unsubscribes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Runtime.Remoting.Messaging;
using System.Windows.Forms;

using SyriFen.Controls.ListViewControl;
using SyriFen.Controls;
using SyriFen.Controls.Library;
using SyriFen.Framework;
using SyriFen.ElderixSoftphone;
using RingtoneType = SyriFen.Framework.Ringtone.RingtoneType;

namespace SyriFen.YA3.ConfigurationWindow
{
	/// <summary>
	/// Dialog listing built-in and user-added ringtones. Closing only hides it, so the same
	/// instance can be shown again.
	/// </summary>
	public class ManageRingtones : Form
	{
		private ButtonControl buttonClose;
		private ControlBackground controlBackground;
		private DialogBackgroundControl dialogBackgroundControl;
		private GradientPanel gradientPanel;
		private SideBarControl sideBarControl;
		private TitlebarControl titlebarControl;
		private DialogInnerPanel dialogInnerPanel1;
		private ButtonControl removeRingtoneButton;
		private ButtonControl addRingtoneButton;
		private ControlOutline ringtonesListControlOutline;
		private ListViewContainer ringtonesListViewContainer;
		private bool disposed = false;
		
		/// <summary>
		/// Assigned once in the constructor; every load, add and remove below goes through this
		/// service.
		/// </summary>
		private readonly RingtoneService ringtoneService = null;
		
		private ArrayListViewController ringtonesListController;
		/// <summary>
		/// Replaced wholesale on each PopulateRingtones call; list rows are rebuilt from it rather
		/// than edited in place.
		/// </summary>
		private List<Ringtone> ringtones = new List<Ringtone>();

		public ManageRingtones()
		{
			// Opaque skips background erasing, and DoubleBuffer with AllPaintingInWmPaint draws in
			// WM_PAINT to an off-screen buffer. ResizeRedraw repaints the whole form on resize.
			SetStyle( ControlStyles.DoubleBuffer, true );
			SetStyle( ControlStyles.UserPaint, true );
			SetStyle( ControlStyles.AllPaintingInWmPaint, true );
			SetStyle( ControlStyles.Opaque, true );
			SetStyle( ControlStyles.ResizeRedraw, true );

			// The service must be looked up before InitializeRingtones, which reads the ringtone
			// list from it.
			ringtoneService = ( RingtoneService )App.ServiceRegistry.Lookup( typeof( RingtoneService ).FullName );

			InitializeComponent();	    

			base.Icon = SyriFen.Framework.App.AppIcon;

			disposed = false;
			
			// This has to run after InitializeComponent because it configures the list container
			// created there.
			InitializeRingtones();

			// Paired with the unsubscribe in Dispose.
			AppColors.Changed += OnStockPaintObjectsChanged;
		}
		
		protected override void Dispose( bool disposing )
		{
			if ( disposing ) {
				// Until it is removed, the handler keeps this form reachable from
				// AppColors.Changed.
				AppColors.Changed -= OnStockPaintObjectsChanged;
			}
			
			base.Dispose( disposing );
		}
		
		protected override void WndProc( ref Message m )
		{ 
			// WM_CLOSE is sent to OnClose, which hides the form. Returning early skips base
			// handling, so the form is neither closed nor disposed.
			if ( ( m.Msg == 16 ) ) {
				OnClose( this, EventArgs.Empty );
				return;
			}
			
			base.WndProc( ref m );
		}

		/// <summary>
		/// Designer layout: sizes, positions and text come from the resource manager. RowType and
		/// Controller are set to null here and only become usable once InitializeRingtonesList
		/// runs.
		/// </summary>
		private void InitializeComponent()
		{
			ComponentResourceManager resources = new ComponentResourceManager( typeof( ManageRingtones ) );
			this.sideBarControl = new SyriFen.Controls.SideBarControl();
			this.gradientPanel = new SyriFen.Controls.GradientPanel();
			this.controlBackground = new SyriFen.Controls.ControlBackground();
			this.buttonClose = new SyriFen.Controls.ButtonControl();
			this.dialogBackgroundControl = new SyriFen.Controls.DialogBackgroundControl();
			this.dialogInnerPanel1 = new SyriFen.Controls.DialogInnerPanel();
			this.removeRingtoneButton = new SyriFen.Controls.ButtonControl();
			this.addRingtoneButton = new SyriFen.Controls.ButtonControl();
			this.ringtonesListControlOutline = new SyriFen.Controls.ControlOutline();
			this.ringtonesListViewContainer = new SyriFen.Controls.ListViewControl.ListViewContainer();
			this.titlebarControl = new SyriFen.Controls.TitlebarControl();
			this.gradientPanel.SuspendLayout();
			this.controlBackground.SuspendLayout();
			this.dialogBackgroundControl.SuspendLayout();
			this.dialogInnerPanel1.SuspendLayout();
			this.ringtonesListControlOutline.SuspendLayout();
			this.SuspendLayout();
			//
			// sideBarControl
			//
			this.sideBarControl.BackColor = System.Drawing.Color.White;
			this.sideBarControl.CloseButton_ToolTip = "";
			this.sideBarControl.CollapseButton_ToolTip = "";
			this.sideBarControl.Collapsed = false;
			this.sideBarControl.Dimmed = false;
			resources.ApplyResources( this.sideBarControl , "sideBarControl" );
			this.sideBarControl.ExpandButton_ToolTip = "";
			this.sideBarControl.HasCloseButton = true;
			this.sideBarControl.HasCollapseExpandButton = false;
			this.sideBarControl.HasMinimizeButton = false;
			this.sideBarControl.MinimizeButton_ToolTip = "";
			this.sideBarControl.Name = "sideBarControl";
			this.sideBarControl.Resizable = true;
			this.sideBarControl.TabStop = false;
			this.sideBarControl.UserMovable = true;
			this.sideBarControl.MinimizeButtonClick += new SyriFen.Controls.SideBarControl.SideBarButtonClickHandler( this.OnTitleBarMinimizeClicked );
			this.sideBarControl.CloseButtonClick += new SyriFen.Controls.SideBarControl.SideBarButtonClickHandler( this.OnTitleBarClose );
			//
			// gradientPanel
			//
			this.gradientPanel.Controls.Add( this.controlBackground );
			this.gradientPanel.Controls.Add( this.dialogBackgroundControl );
			this.gradientPanel.Controls.Add( this.titlebarControl );
			resources.ApplyResources( this.gradientPanel , "gradientPanel" );
			this.gradientPanel.Name = "gradientPanel";
			this.gradientPanel.PanelBorderStyle.Bottom = true;
			this.gradientPanel.PanelBorderStyle.Dark = false;
			this.gradientPanel.PanelBorderStyle.Left = true;
			this.gradientPanel.PanelBorderStyle.Right = true;
			this.gradientPanel.PanelBorderStyle.Top = false;
			//
			// controlBackground
			//
			resources.ApplyResources( this.controlBackground , "controlBackground" );
			this.controlBackground.Controls.Add( this.buttonClose );
			this.controlBackground.Name = "controlBackground";
			//
			// buttonClose
			//
			this.buttonClose.BackColor = SystemColors.Control;
			this.buttonClose.DialogResult = DialogResult.None;
			this.buttonClose.Image = null;
			resources.ApplyResources( this.buttonClose , "buttonClose" );
			this.buttonClose.Look = SyriFen.Controls.ButtonLookStyle.Metallic;
			this.buttonClose.Name = "buttonClose";
			this.buttonClose.Click += new System.EventHandler( this.OnClose );
			//
			// dialogBackgroundControl
			//
			resources.ApplyResources( this.dialogBackgroundControl , "dialogBackgroundControl" );
			this.dialogBackgroundControl.Controls.Add( this.dialogInnerPanel1 );
			this.dialogBackgroundControl.Dark = false;
			this.dialogBackgroundControl.Name = "dialogBackgroundControl";
			//
			// dialogInnerPanel1
			//
			this.dialogInnerPanel1.Controls.Add( this.removeRingtoneButton );
			this.dialogInnerPanel1.Controls.Add( this.addRingtoneButton );
			this.dialogInnerPanel1.Controls.Add( this.ringtonesListControlOutline );
			this.dialogInnerPanel1.CurveHeight = 5;
			resources.ApplyResources( this.dialogInnerPanel1 , "dialogInnerPanel1" );
			this.dialogInnerPanel1.Name = "dialogInnerPanel1";
			//
			// removeRingtoneButton
			//
			resources.ApplyResources( this.removeRingtoneButton , "removeRingtoneButton" );
			this.removeRingtoneButton.BackColor = System.Drawing.Color.FromArgb( ( ( int )( ( ( byte )( 232 ) ) ) ) , ( ( int )( ( ( byte )( 235 ) ) ) ) , ( ( int )( ( ( byte )( 240 ) ) ) ) );
			this.removeRingtoneButton.DialogResult = System.Windows.Forms.DialogResult.None;
			this.removeRingtoneButton.Image = null;
			this.removeRingtoneButton.Look = SyriFen.Controls.ButtonLookStyle.Flat;
			this.removeRingtoneButton.Name = "removeRingtoneButton";
			this.removeRingtoneButton.Click += new System.EventHandler( this.OnRemoveRingtoneButtonClick );
			//
			// addRingtoneButton
			//
			resources.ApplyResources( this.addRingtoneButton , "addRingtoneButton" );
			this.addRingtoneButton.BackColor = System.Drawing.Color.FromArgb( ( ( int )( ( ( byte )( 232 ) ) ) ) , ( ( int )( ( ( byte )( 235 ) ) ) ) , ( ( int )( ( ( byte )( 240 ) ) ) ) );
			this.addRingtoneButton.DialogResult = System.Windows.Forms.DialogResult.None;
			this.addRingtoneButton.Image = null;
			this.addRingtoneButton.Look = SyriFen.Controls.ButtonLookStyle.Flat;
			this.addRingtoneButton.Name = "addRingtoneButton";
			this.addRingtoneButton.Click += new System.EventHandler( this.OnAddRingtoneButtonClick );
			//
			// ringtonesListControlOutline
			//
			resources.ApplyResources( this.ringtonesListControlOutline , "ringtonesListControlOutline" );
			this.ringtonesListControlOutline.BackColor = System.Drawing.Color.Transparent;
			this.ringtonesListControlOutline.Controls.Add( this.ringtonesListViewContainer );
			this.ringtonesListControlOutline.Name = "ringtonesListControlOutline";
			//
			// ringtonesListViewContainer
			//
			this.ringtonesListViewContainer.AllowDrop = true;
			this.ringtonesListViewContainer.AllowMultiItemDragDrop = false;
			this.ringtonesListViewContainer.BackColor = System.Drawing.Color.FromArgb( ( ( int )( ( ( byte )( 205 ) ) ) ) , ( ( int )( ( ( byte )( 219 ) ) ) ) , ( ( int )( ( ( byte )( 239 ) ) ) ) );
			this.ringtonesListViewContainer.Controller = null;
			this.ringtonesListViewContainer.DefaultColorScheme = true;
			this.ringtonesListViewContainer.DisableScrolling = false;
			resources.ApplyResources( this.ringtonesListViewContainer , "ringtonesListViewContainer" );
			this.ringtonesListViewContainer.EverAllowTabStop = true;
			this.ringtonesListViewContainer.GridLineColor = System.Drawing.Color.FromArgb( ( ( int )( ( ( byte )( 246 ) ) ) ) , ( ( int )( ( ( byte )( 245 ) ) ) ) , ( ( int )( ( ( byte )( 242 ) ) ) ) );
			this.ringtonesListViewContainer.GridLines = true;
			this.ringtonesListViewContainer.IsDragSource = false;
			this.ringtonesListViewContainer.Name = "ringtonesListViewContainer";
			this.ringtonesListViewContainer.RowColor = System.Drawing.Color.FromArgb( ( ( int )( ( ( byte )( 239 ) ) ) ) , ( ( int )( ( ( byte )( 235 ) ) ) ) , ( ( int )( ( ( byte )( 222 ) ) ) ) );
			this.ringtonesListViewContainer.RowCount = 0;
			this.ringtonesListViewContainer.RowHeight = 19;
			this.ringtonesListViewContainer.RowType = null;
			this.ringtonesListViewContainer.ScrollingEnabled = true;
			this.ringtonesListViewContainer.TopIndex = 0;
			//
			// titlebarControl
			//
			this.titlebarControl.BackColor = System.Drawing.SystemColors.Control;
			resources.ApplyResources( this.titlebarControl , "titlebarControl" );
			this.titlebarControl.LogoImage = ((System.Drawing.Image)(resources.GetObject("titlebarControl.LogoImage")));
			this.titlebarControl.Name = "titlebarControl";
			this.titlebarControl.TabStop = false;
			//
			// ManageRingtones
			//
			resources.ApplyResources( this , "$this" );
			this.Controls.Add( this.gradientPanel );
			this.Controls.Add( this.sideBarControl );
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ManageRingtones";
			this.ShowInTaskbar = false;
			this.gradientPanel.ResumeLayout( false );
			this.controlBackground.ResumeLayout( false );
			this.dialogBackgroundControl.ResumeLayout( false );
			this.dialogInnerPanel1.ResumeLayout( false );
			this.ringtonesListControlOutline.ResumeLayout( false );
			this.ResumeLayout( false );

		}

		#region Funtions

		/// <summary>
		/// The order matters: PopulateRingtonesList writes RowData to the controller and re-enables
		/// its views, so the controller must exist first.
		/// </summary>
		private void InitializeRingtones()
		{
			InitializeRingtonesList();
			PopulateRingtones();
		}
		
		private void InitializeRingtonesList()
		{
			this.ringtonesListViewContainer.RowType = typeof( RingtoneRowItem );
			this.ringtonesListController = new ArrayListViewController();
			// Views stay frozen until PopulateRingtonesList has set RowData and re-enabled
			// updates.
			this.ringtonesListController.DisableViewUpdates();
			// With several rows selectable at once, Remove can delete many ringtones in one click,
			// which is why the selection handler checks every row.
			this.ringtonesListController.SelectionMode = SyriFen.Controls.ListViewControl.SelectionMode.MultiSelection;
			this.ringtonesListController.TopRow = 0;
			this.ringtonesListController.AddView( this.ringtonesListViewContainer );
			this.ringtonesListController.SelectedRowsChanged += OnRingtonesListSelectedRowsChanged;
		}
		
		private void OnRingtonesListSelectedRowsChanged( object sender, EventArgs e )
		{
			// Remove is enabled only when at least one row is selected and every selected row is a
			// Custom ringtone. A single built-in row disables it.
			List<IRowData> selectedRows = this.ringtonesListController.GetSelectedRows();
			
			if( selectedRows.Count == 0 ) {
				this.removeRingtoneButton.Enabled = false;
				return;
			}
			// For example, two Custom rows plus one SystemRingtone row leave Remove disabled, and
			// two Custom rows alone enable it.
			foreach( IRowData row in selectedRows ) {
				RingtoneListData ringtoneData = row.Data as RingtoneListData;
				if( ringtoneData == null || ringtoneData.Ringtone.Type != RingtoneType.Custom ) {
					this.removeRingtoneButton.Enabled = false;
					return;
				}
			}
			
			this.removeRingtoneButton.Enabled = true;
		}

		private void PopulateRingtones()
		{
			ringtones = this.ringtoneService.GetRingtones();
			PopulateRingtonesList();
		}

		private void PopulateRingtonesList()
		{
			// An ArrayList is used so Sort can call the IComparable implementation on each
			// RingtoneListData.
			ArrayList ringtonesList = new ArrayList();
			
			foreach( Ringtone ringtone in ringtones ) {
				ringtonesList.Add( new RingtoneListData( ringtone ) );
			}
			// Sorting uses RingtoneListData.CompareTo: System, then Default, then Custom, each
			// ordered by file name.
			ringtonesList.Sort();
			
			this.ringtonesListController.RowData = ringtonesList;
			
			// This also runs on each later reload. Views were disabled only once, during
			// initialization.
			ringtonesListController.EnableViewUpdates();
			ringtonesListController.UpdateView();
		}

		/// <summary>
		/// Hiding keeps the instance, its list and its event subscription alive for the next Show.
		/// </summary>
		private void OnClose( object sender, EventArgs e )
		{
			if( disposed ) {
				return;
			}

			Hide();
		}

		private void OnTitleBarMinimizeClicked()
		{
			if( disposed ) {
				return;
			}

			this.WindowState = FormWindowState.Minimized;
		}

		private void OnTitleBarClose()
		{
			if( disposed ) {
				return;
			}

			OnClose( this, EventArgs.Empty );
		}

		[OneWay]
		private void OnStockPaintObjectsChanged()
		{
			if( disposed ) {
				return;
			}

			// Passing true also repaints child controls, which draw with the app colors.
			this.Invalidate( true );
		}

		protected override void OnHelpRequested( HelpEventArgs hevent )
		{
			if( disposed ) {
				return;
			}

			// The service is looked up on each request. If it is missing, no help page opens, but
			// the request is still marked handled.
			ActionListService actionListService = ( ActionListService )App.ServiceRegistry.Lookup( typeof( ActionListService ).FullName );

			if( actionListService != null ) {
				actionListService.ExecuteAction( "ShowHelp", this, new object[]{ "UsingRingtones.html" } );
			}

			base.OnHelpRequested( hevent );
			// This is set after the base call so the request is treated as handled and not passed
			// further.
			hevent.Handled = true;
		}

		private void OnAddRingtoneButtonClick( object sender, EventArgs e )
		{
			// The using block disposes the file dialog on every path, including when the user
			// cancels.
			using( OpenFileDialog dialog = new OpenFileDialog() ) {
				dialog.CheckFileExists = true;
				dialog.Filter = "Sound Files (*.wav; *.ogg)|*.wav;*.ogg";
				if( dialog.ShowDialog() == DialogResult.OK ) {
					// A file that fails validation is never added; a message is shown instead.
					if( ringtoneService.IsValidRingtone( dialog.FileName ) ) {
						try {
							ringtoneService.AddCustomRingtone( dialog.FileName );
							// Focus is set from the index that is current before the reload, so it
							// lands near the same position afterwards.
							this.ringtonesListController.FocusMostAppropriateRow( this.ringtonesListController.GetIndexOfFocusedRow() );
							PopulateRingtones();
						}
						catch( ApplicationException ex ) {
							// A window of this one, as the invalid ringtone box below.
							MessageHelper.ShowMessage( "ringtoneaddfailed", "ringtoneaddfailed", "ringtoneaddfailedmessage", ex.ToString(), ResourceHelper.GetResourceManager() ).Owner = this;
						}
					}
					else {
						// The box is a window of this one, so it stays above it: under Mono this window
						// gets the focus back from the file dialog after the box is shown, and is raised.
						MessageHelper.ShowMessage( "ringtoneinvalid", "ringtoneinvalid", "ringtoneinvalidmessage", e.ToString(), ResourceHelper.GetResourceManager() ).Owner = this;
					}
				}
			}
		}

		private void OnRemoveRingtoneButtonClick( object sender, EventArgs e )
		{
			List<IRowData> selectedRows = this.ringtonesListController.GetSelectedRows();
			// The focused index is captured before anything is removed, so focus can land near the
			// same position after the reload.
			int saveRow = this.ringtonesListController.GetIndexOfFocusedRow();

			foreach( IRowData row in selectedRows ) {
				RingtoneListData ringtoneData = row.Data as RingtoneListData;
				// A failed removal is reported and the loop continues with the remaining rows. The
				// list is reloaded either way.
				try {
					// Non-Custom rows are skipped without any message. Remove is enabled only when
					// every selected row is Custom anyway.
					if( ringtoneData != null && ringtoneData.Ringtone.Type == RingtoneType.Custom ) {
						ringtoneService.RemoveCustomRingtone( ringtoneData.Ringtone.FileName );
					}
				}
				catch( ApplicationException ex ) {
					// Unlike the message boxes in the add handler, this one is given no Owner.
					MessageHelper.ShowMessage( "ringtonedeletefailed", "ringtonedeletefailed", "ringtonedeletefailedmessage", ex.ToString(), ResourceHelper.GetResourceManager() );
				}
			}
			
			// Focus returns to Remove only if it had focus before and is still enabled after the
			// reload.
			bool wasFocused = this.removeRingtoneButton.Focused;
			// The index captured before removal is applied before the reload. When rows are
			// deleted, that position may now hold a different ringtone.
			this.ringtonesListController.FocusMostAppropriateRow( saveRow );
			PopulateRingtones();
			if( wasFocused && this.removeRingtoneButton.Enabled ) {
				this.removeRingtoneButton.Focus();
			}
		}
		#endregion
	}
}

/*
 * A user control that shows one editable row per call notification settings entry, with
 * hand-placed column header labels above the list. Rows go through an ArrayListViewController
 * bound to a ListViewContainer whose row type is CallNotificationSettingsRowControl. As the
 * container adds or removes a row control, this view subscribes to or unsubscribes from that row's
 * data-changed event and re-raises it as CallNotificationSettingsChanged with the row's settings.
 * Header positions are recomputed on every paint and whenever the knowledge management column is
 * toggled.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Collections.Generic;

using SyriFen.Controls;
using SyriFen.Controls.ListViewControl;
using SyriFen.Framework;

namespace SyriFen.YA3.ConfigurationWindow
{
	/// <summary>
	/// Summary description for CallNotificationSettingsListView.
	/// </summary>
	public class CallNotificationSettingsListView : UserControl
	{
		#region Member Variables

		private DialogInnerPanel dialogInnerPanel1;
		private ListViewContainer listView;
		private ArrayListViewController listController;
		/// <summary>
		/// Decides whether the km header takes a column in InitializeLayout; the setter also passes
		/// it to the row controls.
		/// </summary>
		private bool displayKm = true;

		#endregion//Member Variables

		#region Events

		public event CallNotificationSettingsChangedEventHandler CallNotificationSettingsChanged;

		#endregion//Events

		#region Construction & Destruction

		public CallNotificationSettingsListView()
		{
			InitializeComponent();
			// Must follow InitializeComponent, because it wires handlers onto listView, which
			// InitializeComponent creates.
			InitializeListContainer();
			listView.TabStop = false;
			listView.EverAllowTabStop = false;					
			TabStop = false;
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( listController != null )
					listController.Dispose();
			}
			base.Dispose( disposing );
		}

		#endregion//Construction & Destruction

		#region Properties

		internal bool DisplayKnowledgeManagement
		{
			get{return displayKm;}
			set
			{
				displayKm = value;
				// Row controls are told through a static call on their type, then the headers are
				// laid out again and the control and its children are repainted.
				CallNotificationSettingsRowControl.SetKmVisible(displayKm);
				InitializeLayout();
				Invalidate(true);
			}
		}

		#endregion//Properties

		#region Events

		private void screenPopListRowAdded(object sender, ListViewRowEventArgs e)
		{
			CallNotificationSettingsRowControl screenPopRowControl = e.RowControl.Control as CallNotificationSettingsRowControl;

			if(screenPopRowControl != null)
			{
				// Hooked as the container creates each row, so every row's edits reach
				// CallNotificationSettingsChanged.
				screenPopRowControl.CallNotificationSettingsRowDataChanged += new CallNotificationSettingsRowControl.CallNotificationSettingsRowDataEventHandler(CallNotificationSettingsRowDataChanged);
			}
		}

		private void screenPopListRowRemoved(object sender, ListViewRowEventArgs e)
		{
			CallNotificationSettingsRowControl screenPopRowControl = e.RowControl.Control as CallNotificationSettingsRowControl;

			if(screenPopRowControl != null)
			{
				// Removing a newly built delegate works because delegate equality compares target
				// and method, so removed rows stop raising through this view.
				screenPopRowControl.CallNotificationSettingsRowDataChanged -=new CallNotificationSettingsRowControl.CallNotificationSettingsRowDataEventHandler(CallNotificationSettingsRowDataChanged);
			}
		}
		
		private void CallNotificationSettingsRowDataChanged(object sender, CallNotificationSettingsRowDataChangedEventArgs e)
		{
			// With no subscribers the row change is dropped.
			if(CallNotificationSettingsChanged != null)
				CallNotificationSettingsChanged(this, new CallNotificationSettingsChangedEventArgs(e.CallNotificationSettingsRowData.Settings));
		}

		#endregion//Events

		#region Methods
		public void Reset()
		{
			// Together with Add, keeps TabStop false when the list has just been emptied and true
			// once a row is added.
			listController.RowData.Clear();
			listController.UpdateView();
			this.TabStop = false;
		}

		public void Add(CallNotificationSettings callNotificationSettings, List<SyriFen.Framework.Ringtone> ringtones)
		{
			// Each call builds new row data, so adding the same settings twice gives two rows.
			Add(new CallNotificationSettingsRowData(callNotificationSettings, ringtones));
		}

		public int RowCount()
		{
			return listController.RowCount;
		}

		public void UpdateView()
		{
			listController.UpdateView();
		}
		#endregion//Methods

		#region Overrides
		protected override void OnPaint(PaintEventArgs e)
		{
			// Runs on every paint because the header positions depend on the list width and the
			// outline location, which can change with resizing.
			InitializeLayout();
			base.OnPaint (e);
		}
		#endregion//Overrides

		#region Windows Form Designer generated code
		private ControlOutline controlOutline;
		private FlatLabel commWindowLabel;
		private FlatLabel screenPopLabel;
		private FlatLabel dialLabel;
		private FlatLabel answerLabel;
		private FlatLabel phoneLabel;
		private FlatLabel lineLabel;
		private FlatLabel kmLabel;
		private FlatLabel ringtoneLabel;

		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CallNotificationSettingsListView));
			dialogInnerPanel1 = new SyriFen.Controls.DialogInnerPanel();
			this.ringtoneLabel = new SyriFen.Controls.FlatLabel();
			this.kmLabel = new SyriFen.Controls.FlatLabel();
			this.lineLabel = new SyriFen.Controls.FlatLabel();
			this.controlOutline = new SyriFen.Controls.ControlOutline();
			this.listView = new SyriFen.Controls.ListViewControl.ListViewContainer();
			this.commWindowLabel = new SyriFen.Controls.FlatLabel();
			this.screenPopLabel = new SyriFen.Controls.FlatLabel();
			this.dialLabel = new SyriFen.Controls.FlatLabel();
			this.answerLabel = new SyriFen.Controls.FlatLabel();
			this.phoneLabel = new SyriFen.Controls.FlatLabel();
			this.dialogInnerPanel1.SuspendLayout();
			this.controlOutline.SuspendLayout();
			this.SuspendLayout();
			// 
			// dialogInnerPanel1
			// 
			this.dialogInnerPanel1.Controls.Add(this.ringtoneLabel);
			this.dialogInnerPanel1.Controls.Add(this.kmLabel);
			this.dialogInnerPanel1.Controls.Add(this.lineLabel);
			this.dialogInnerPanel1.Controls.Add(this.controlOutline);
			this.dialogInnerPanel1.Controls.Add(this.commWindowLabel);
			this.dialogInnerPanel1.Controls.Add(this.screenPopLabel);
			this.dialogInnerPanel1.Controls.Add(this.dialLabel);
			this.dialogInnerPanel1.Controls.Add(this.answerLabel);
			this.dialogInnerPanel1.Controls.Add(this.phoneLabel);
			this.dialogInnerPanel1.CurveHeight = 5;
			resources.ApplyResources(this.dialogInnerPanel1, "dialogInnerPanel1");
			this.dialogInnerPanel1.Name = "dialogInnerPanel1";
			// 
			// ringtoneLabel
			// 
			resources.ApplyResources(this.ringtoneLabel, "ringtoneLabel");
			this.ringtoneLabel.Name = "ringtoneLabel";
			this.ringtoneLabel.WordWrap = true;
			// 
			// kmLabel
			// 
			resources.ApplyResources(this.kmLabel, "kmLabel");
			this.kmLabel.Name = "kmLabel";
			this.kmLabel.WordWrap = true;
			// 
			// lineLabel
			// 
			resources.ApplyResources(this.lineLabel, "lineLabel");
			this.lineLabel.Name = "lineLabel";
			this.lineLabel.WordWrap = true;
			// 
			// controlOutline
			// 
			resources.ApplyResources(this.controlOutline, "controlOutline");
			this.controlOutline.BackColor = System.Drawing.Color.Transparent;
			this.controlOutline.Controls.Add(this.listView);
			this.controlOutline.Name = "controlOutline";
			// 
			// listView
			// 
			this.listView.AllowDrop = true;
			this.listView.AllowMultiItemDragDrop = false;
			this.listView.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(205)))), ((int)(((byte)(219)))), ((int)(((byte)(239)))));
			this.listView.Controller = null;
			this.listView.DefaultColorScheme = true;
			this.listView.DisableScrolling = false;
			resources.ApplyResources(this.listView, "listView");
			this.listView.EverAllowTabStop = false;
			this.listView.GridLineColor = System.Drawing.Color.FromArgb(((int)(((byte)(246)))), ((int)(((byte)(245)))), ((int)(((byte)(242)))));
			this.listView.GridLines = true;
			this.listView.IsDragSource = false;
			this.listView.Name = "listView";
			this.listView.RowColor = System.Drawing.Color.FromArgb(((int)(((byte)(239)))), ((int)(((byte)(235)))), ((int)(((byte)(222)))));
			this.listView.RowCount = 0;
			this.listView.RowHeight = 19;
			this.listView.RowType = null;
			this.listView.ScrollingEnabled = true;
			this.listView.TabStop = false;
			this.listView.TopIndex = 0;
			// 
			// commWindowLabel
			// 
			resources.ApplyResources(this.commWindowLabel, "commWindowLabel");
			this.commWindowLabel.Name = "commWindowLabel";
			this.commWindowLabel.WordWrap = true;
			// 
			// screenPopLabel
			// 
			resources.ApplyResources(this.screenPopLabel, "screenPopLabel");
			this.screenPopLabel.Name = "screenPopLabel";
			this.screenPopLabel.WordWrap = true;
			// 
			// dialLabel
			// 
			resources.ApplyResources(this.dialLabel, "dialLabel");
			this.dialLabel.Name = "dialLabel";
			this.dialLabel.WordWrap = true;
			// 
			// answerLabel
			// 
			resources.ApplyResources(this.answerLabel, "answerLabel");
			this.answerLabel.Name = "answerLabel";
			this.answerLabel.WordWrap = true;
			// 
			// phoneLabel
			// 
			resources.ApplyResources(this.phoneLabel, "phoneLabel");
			this.phoneLabel.Name = "phoneLabel";
			this.phoneLabel.WordWrap = true;
			// 
			// CallNotificationSettingsListView
			// 
			this.Controls.Add(this.dialogInnerPanel1);
			this.Name = "CallNotificationSettingsListView";
			resources.ApplyResources(this, "$this");
			this.dialogInnerPanel1.ResumeLayout(false);
			this.controlOutline.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void Add(CallNotificationSettingsRowData data)
		{
			listController.RowData.Add(data);
			listController.UpdateView();
			this.TabStop = true;
		}

		#region InitializeListContainer
		/// <summary>
		/// Initialize the list controller and listview control
		/// for usage within the call notification settings control.
		/// </summary>
		private void InitializeListContainer()
		{
			listController = new ArrayListViewController();
            // Updates stay off until the row type and the RowAdded and RowRemoved handlers are
            // set, so no row control is created unhooked.
            listController.DisableViewUpdates();
			listController.SelectionMode = SyriFen.Controls.ListViewControl.SelectionMode.None;
			listController.TopRow = 0;

			// Set up event handlers to hook RowControls Events
			listView.RowAdded += new ListViewRowEventHandler(screenPopListRowAdded);
			listView.RowRemoved += new ListViewRowEventHandler(screenPopListRowRemoved);
			listView.RowType = typeof(CallNotificationSettingsRowControl);

			listController.AddView(listView);
			listController.EnableViewUpdates();
			listController.UpdateView();
		}
		#endregion
		#region InitializeLayout
		/// <summary>
		/// Position and size the column header labels
		/// above the list.
		/// </summary>
		private void InitializeLayout()
		{
			// The 15 pixels leave room for the vertical scroll bar. Example: list width 500 and
			// start x 10 give width 485; with km shown the ringtone header starts at 310 and is
			// 485 - 310 - 38 = 137 wide.
			int width = listView.Width - 15;//Make room for vertical scroll bar....
			int min = 60;
			int x, y;
			x = listView.Location.X + controlOutline.Location.X;
			y = controlOutline.Location.Y;

			// Puts the lower header row directly above the outline that holds the list.
			y -= lineLabel.Height;

			lineLabel.Width = min;
			lineLabel.Location = new Point(x, y);

			x += min;
			// When km is hidden the following headers shift 60 pixels left instead of leaving a
			// gap.
			if(displayKm) 
			{ 
				kmLabel.Location = new Point(x, y);
				kmLabel.Width = min;
				x += min;
				kmLabel.Visible = true;
			}
			else { kmLabel.Visible = false; }
			
			phoneLabel.Location = new Point(x, y);
			phoneLabel.Width = min;
			// The screen pop and comm window labels form an upper header row at y = 0. The comm
			// window label is 120 wide, so it spans the answer and dial columns.
			screenPopLabel.Location = new Point(x, 0);
			screenPopLabel.Width = min;
			
			x += min;
			answerLabel.Location = new Point(x, y);
			answerLabel.Width = min;
			commWindowLabel.Location = new Point(x, 0);
			commWindowLabel.Width = min * 2;
			
			x += min;
			dialLabel.Location = new Point(x, y);
			dialLabel.Width = min;
			
			x += min;
			ringtoneLabel.Location = new Point(x, y);
			ringtoneLabel.Width = width - x - 38;
		}


		#endregion

	}

	public delegate void CallNotificationSettingsChangedEventHandler(object sender, CallNotificationSettingsChangedEventArgs e);

	/// <summary>
	/// Carries the settings from the row whose data changed.
	/// </summary>
	public class CallNotificationSettingsChangedEventArgs : EventArgs
	{
		private readonly CallNotificationSettings settings;

		public CallNotificationSettingsChangedEventArgs(CallNotificationSettings settings)
		{
			this.settings = settings;
		}

		public CallNotificationSettings CallNotificationSettings
		{
			get{return settings;}
		}
	}
}

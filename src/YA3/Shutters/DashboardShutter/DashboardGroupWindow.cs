/*
 * Runs a dialog that adds or edits a dashboard group, which is a name plus an ordered list of
 * dashboard items. The constructor clones the given group and fills the name box and item list.
 * Each add, remove, move and edit then changes that clone's Items and calls
 * PopulateDashboardItemsList to rebuild the rows from it. Adding and editing open a
 * DashboardItemWindow as a child form tracked in childForm, and its Closed handler merges the
 * result back into the clone. OK validates the name and hands the clone to
 * DashboardService.SetDashboardGroup, while the disposed flag stops handlers from acting after
 * teardown.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.ComponentModel;
using System.Resources;
using System.Runtime.Remoting.Messaging;
using SyriFen.Framework;
using SyriFen.Controls;
using SyriFen.Controls.ListViewControl;
using SyriFen.Library;
using SyriFen.YA3.Services.DashboardService;

namespace SyriFen.YA3.Shutters.DashboardShutter
{
	/// <summary>
	/// A borderless form whose title bar and side bar are custom controls; the side bar's close and
	/// minimize events are routed to this form's handlers.
	/// </summary>
	public class DashboardGroupWindow : System.Windows.Forms.Form
	{
		private SyriFen.Controls.ButtonControl buttonClose;

		private SyriFen.Controls.ControlBackground controlBackground;
		private SyriFen.Controls.DialogBackgroundControl dialogBackgroundControl;
		private SyriFen.Controls.GradientPanel gradientPanel;
		private SyriFen.Controls.SideBarControl sideBarControl;
		private SyriFen.Controls.TitlebarControl titlebarControl;
		private SyriFen.Controls.DialogInnerPanel dialogInnerPanel1;
		private SyriFen.Controls.ButtonControl removeItemButton;
		private SyriFen.Controls.ButtonControl addItemButton;
		private SyriFen.Controls.ControlOutline ringtonesListControlOutline;
		private SyriFen.Controls.ListViewControl.ListViewContainer ringtonesListViewContainer;
		/// <summary>
		/// Set at the very start of Dispose and read by the event handlers, so a handler that runs
		/// after teardown returns without touching the form.
		/// </summary>
		private bool disposed;
		/// <summary>
		/// Resolved once in the constructor; only OnOkButtonClick uses it, to store the edited
		/// group.
		/// </summary>
		private readonly DashboardService dashboardService;
		/// <summary>
		/// Owns the row data shown in ringtonesListViewContainer and reports selection changes; its
		/// rows are replaced wholesale on every rebuild.
		/// </summary>
		private ArrayListViewController dashboardItemsListController;
		private ButtonControl moveDownButton;
		private ButtonControl moveUpButton;
		/// <summary>
		/// Serves as the OK button: its Click runs OnOkButtonClick.
		/// </summary>
		private ButtonControl buttonControl3;
		private EllipsisLabel ellipsisLabel1;
		private TextBoxControl groupNameTextBox;
		private System.ComponentModel.IContainer components;
		/// <summary>
		/// The open DashboardItemWindow, or null; it is set when a child opens and cleared in that
		/// child's Closed handler.
		/// </summary>
		private System.Windows.Forms.Form childForm;
		/// <summary>
		/// The reference never changes, but its Name and Items are edited throughout the dialog's
		/// life.
		/// </summary>
		private readonly DashboardGroup dashboardGroup;

		/// <summary>
		/// Creates a new group with a fresh GUID identifier and a localized default name.
		/// </summary>
		public DashboardGroupWindow()
			:this(new DashboardGroup(Guid.NewGuid().ToString(), SyriFen.Library.LocalizationHelper.LoadString("dashboard_groupnamedefault", ResourceHelper.GetResourceManager())))
		{			this.Text = this.titlebarControl.Text = SyriFen.Library.LocalizationHelper.LoadString("dashboard_addgroup", ResourceHelper.GetResourceManager());
			// This body runs after the chained constructor, so it replaces that constructor's
			// editing help page and title with the adding ones.
			this.helpString = "AddingaDashboardGroup.html";
		}
		private ButtonControl editItemButton;
		private System.Windows.Forms.ErrorProvider errorProvider;
		/// <summary>
		/// Maps each open edit window to the row it was opened for; OnEditItemWindowClosed looks up
		/// and removes the entry when that window closes with OK.
		/// </summary>
		private readonly Dictionary<DashboardItemWindow, DashboardItemListData> associatedEditItemData = new Dictionary<DashboardItemWindow, DashboardItemListData>();

		#region Construction
		public DashboardGroupWindow(DashboardGroup dashboardGroup)
		{			// To reduce flicker
			this.SetStyle(ControlStyles.DoubleBuffer, true);
			this.SetStyle(ControlStyles.UserPaint, true);
			this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
			this.SetStyle(ControlStyles.Opaque, true);
			this.SetStyle(ControlStyles.ResizeRedraw, true);
			
			// The registry is keyed by the type's full name, and the result is cast directly to
			// DashboardService.
			this.dashboardService = (DashboardService)App.ServiceRegistry.Lookup(typeof(DashboardService).FullName);

			// Works on a copy, so the caller's group stays untouched until OK saves it; closing
			// any other way discards every edit.
			this.dashboardGroup = dashboardGroup.Clone();

			// Must run before the lines below, which use the text box, title bar and list
			// container that it creates.
			InitializeComponent();
			
			this.Icon = App.AppIcon;
			this.disposed = false;

			// The text box holds the edited name until OK trims it and writes it into the working
			// group.
			this.groupNameTextBox.Text = dashboardGroup.Name;

			// Needs InitializeComponent first, because it attaches the list container to a new
			// controller.
			InitializeDashboardItems();

			// This is a static event that keeps a reference to the form, so Dispose must
			// unsubscribe from it.
			SyriFen.Controls.Library.AppColors.Changed += new MethodInvoker(this.OnStockPaintObjectsChanged);

			this.helpString = "EditingaDashboardGroup.html";
		}

		
		/// <summary>
		/// Builds the control tree, applies localized resources and wires the button, side bar and
		/// list events; layout stays suspended until every child has been added.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DashboardGroupWindow));
			this.errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
			this.gradientPanel = new SyriFen.Controls.GradientPanel();
			this.controlBackground = new SyriFen.Controls.ControlBackground();
			this.buttonControl3 = new SyriFen.Controls.ButtonControl();
			this.buttonClose = new SyriFen.Controls.ButtonControl();
			this.dialogBackgroundControl = new SyriFen.Controls.DialogBackgroundControl();
			this.dialogInnerPanel1 = new SyriFen.Controls.DialogInnerPanel();
			this.editItemButton = new SyriFen.Controls.ButtonControl();
			this.groupNameTextBox = new SyriFen.Controls.TextBoxControl();
			this.ellipsisLabel1 = new SyriFen.Controls.EllipsisLabel();
			this.moveDownButton = new SyriFen.Controls.ButtonControl();
			this.moveUpButton = new SyriFen.Controls.ButtonControl();
			this.removeItemButton = new SyriFen.Controls.ButtonControl();
			this.addItemButton = new SyriFen.Controls.ButtonControl();
			this.ringtonesListControlOutline = new SyriFen.Controls.ControlOutline();
			this.ringtonesListViewContainer = new SyriFen.Controls.ListViewControl.ListViewContainer();
			this.titlebarControl = new SyriFen.Controls.TitlebarControl();
			this.sideBarControl = new SyriFen.Controls.SideBarControl();
			((System.ComponentModel.ISupportInitialize)(this.errorProvider)).BeginInit();
			this.gradientPanel.SuspendLayout();
			this.controlBackground.SuspendLayout();
			this.dialogBackgroundControl.SuspendLayout();
			this.dialogInnerPanel1.SuspendLayout();
			this.ringtonesListControlOutline.SuspendLayout();
			this.SuspendLayout();
			// 
			// errorProvider
			// 
			this.errorProvider.ContainerControl = this;
			resources.ApplyResources(this.errorProvider, "errorProvider");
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
			this.controlBackground.Controls.Add(this.buttonControl3);
			this.controlBackground.Controls.Add(this.buttonClose);
			this.controlBackground.Name = "controlBackground";
			// 
			// buttonControl3
			// 
			this.buttonControl3.BackColor = System.Drawing.SystemColors.Control;
			this.buttonControl3.DialogResult = System.Windows.Forms.DialogResult.None;
			this.buttonControl3.Image = null;
			resources.ApplyResources(this.buttonControl3, "buttonControl3");
			this.buttonControl3.Look = SyriFen.Controls.ButtonLookStyle.Flat;
			this.buttonControl3.Name = "buttonControl3";
			this.buttonControl3.Click += new System.EventHandler(this.OnOkButtonClick);
			// 
			// buttonClose
			// 
			this.buttonClose.BackColor = System.Drawing.SystemColors.Control;
			this.buttonClose.DialogResult = System.Windows.Forms.DialogResult.None;
			this.buttonClose.Image = null;
			resources.ApplyResources(this.buttonClose, "buttonClose");
			this.buttonClose.Look = SyriFen.Controls.ButtonLookStyle.Flat;
			this.buttonClose.Name = "buttonClose";
			this.buttonClose.Click += new System.EventHandler(this.OnClose);
			// 
			// dialogBackgroundControl
			// 
			resources.ApplyResources(this.dialogBackgroundControl, "dialogBackgroundControl");
			this.dialogBackgroundControl.Controls.Add(this.dialogInnerPanel1);
			this.dialogBackgroundControl.Dark = false;
			this.dialogBackgroundControl.Name = "dialogBackgroundControl";
			// 
			// dialogInnerPanel1
			// 
			this.dialogInnerPanel1.Controls.Add(this.editItemButton);
			this.dialogInnerPanel1.Controls.Add(this.groupNameTextBox);
			this.dialogInnerPanel1.Controls.Add(this.ellipsisLabel1);
			this.dialogInnerPanel1.Controls.Add(this.moveDownButton);
			this.dialogInnerPanel1.Controls.Add(this.moveUpButton);
			this.dialogInnerPanel1.Controls.Add(this.removeItemButton);
			this.dialogInnerPanel1.Controls.Add(this.addItemButton);
			this.dialogInnerPanel1.Controls.Add(this.ringtonesListControlOutline);
			this.dialogInnerPanel1.CurveHeight = 5;
			resources.ApplyResources(this.dialogInnerPanel1, "dialogInnerPanel1");
			this.dialogInnerPanel1.Name = "dialogInnerPanel1";
			// 
			// editItemButton
			// 
			resources.ApplyResources(this.editItemButton, "editItemButton");
			this.editItemButton.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(239)), ((System.Byte)(235)), ((System.Byte)(222)));
			this.editItemButton.DialogResult = System.Windows.Forms.DialogResult.None;
			this.editItemButton.Image = null;
			this.editItemButton.Look = SyriFen.Controls.ButtonLookStyle.Flat;
			this.editItemButton.Name = "editItemButton";
			this.editItemButton.Click += new System.EventHandler(this.OnEditItemButtonClick);
			// 
			// groupNameTextBox
			// 
			resources.ApplyResources(this.groupNameTextBox, "groupNameTextBox");
			this.groupNameTextBox.Name = "groupNameTextBox";
			// 
			// ellipsisLabel1
			// 
			resources.ApplyResources(this.ellipsisLabel1, "ellipsisLabel1");
			this.ellipsisLabel1.Name = "ellipsisLabel1";
			this.ellipsisLabel1.WordWrap = false;
			// 
			// moveDownButton
			// 
			resources.ApplyResources(this.moveDownButton, "moveDownButton");
			this.moveDownButton.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(239)), ((System.Byte)(235)), ((System.Byte)(222)));
			this.moveDownButton.DialogResult = System.Windows.Forms.DialogResult.None;
			this.moveDownButton.Image = null;
			this.moveDownButton.Look = SyriFen.Controls.ButtonLookStyle.Flat;
			this.moveDownButton.Name = "moveDownButton";
			this.moveDownButton.DoubleClick += new System.EventHandler(this.OnMoveDownButtonClick);
			this.moveDownButton.Click += new System.EventHandler(this.OnMoveDownButtonClick);
			// 
			// moveUpButton
			// 
			resources.ApplyResources(this.moveUpButton, "moveUpButton");
			this.moveUpButton.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(239)), ((System.Byte)(235)), ((System.Byte)(222)));
			this.moveUpButton.DialogResult = System.Windows.Forms.DialogResult.None;
			this.moveUpButton.Image = null;
			this.moveUpButton.Look = SyriFen.Controls.ButtonLookStyle.Flat;
			this.moveUpButton.Name = "moveUpButton";
			this.moveUpButton.DoubleClick += new System.EventHandler(this.OnMoveUpButtonClick);
			this.moveUpButton.Click += new System.EventHandler(this.OnMoveUpButtonClick);
			// 
			// removeItemButton
			// 
			resources.ApplyResources(this.removeItemButton, "removeItemButton");
			this.removeItemButton.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(239)), ((System.Byte)(235)), ((System.Byte)(222)));
			this.removeItemButton.DialogResult = System.Windows.Forms.DialogResult.None;
			this.removeItemButton.Image = null;
			this.removeItemButton.Look = SyriFen.Controls.ButtonLookStyle.Flat;
			this.removeItemButton.Name = "removeItemButton";
			this.removeItemButton.Click += new System.EventHandler(this.OnRemoveItemButtonClick);
			// 
			// addItemButton
			// 
			resources.ApplyResources(this.addItemButton, "addItemButton");
			this.addItemButton.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(239)), ((System.Byte)(235)), ((System.Byte)(222)));
			this.addItemButton.DialogResult = System.Windows.Forms.DialogResult.None;
			this.addItemButton.Image = null;
			this.addItemButton.Look = SyriFen.Controls.ButtonLookStyle.Flat;
			this.addItemButton.Name = "addItemButton";
			this.addItemButton.Click += new System.EventHandler(this.OnAddItemButtonClick);
			// 
			// ringtonesListControlOutline
			// 
			resources.ApplyResources(this.ringtonesListControlOutline, "ringtonesListControlOutline");
			this.ringtonesListControlOutline.BackColor = System.Drawing.Color.Transparent;
			this.ringtonesListControlOutline.Controls.Add(this.ringtonesListViewContainer);
			this.ringtonesListControlOutline.Name = "ringtonesListControlOutline";
			// 
			// ringtonesListViewContainer
			// 
			this.ringtonesListViewContainer.AllowDrop = true;
			this.ringtonesListViewContainer.AllowMultiItemDragDrop = false;
			this.ringtonesListViewContainer.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(205)), ((System.Byte)(219)), ((System.Byte)(239)));
			this.ringtonesListViewContainer.Controller = null;
			this.ringtonesListViewContainer.DefaultColorScheme = true;
			this.ringtonesListViewContainer.DisableScrolling = false;
			resources.ApplyResources(this.ringtonesListViewContainer, "ringtonesListViewContainer");
			this.ringtonesListViewContainer.EverAllowTabStop = true;
			this.ringtonesListViewContainer.GridLineColor = System.Drawing.Color.FromArgb(((System.Byte)(246)), ((System.Byte)(245)), ((System.Byte)(242)));
			this.ringtonesListViewContainer.GridLines = true;
			this.ringtonesListViewContainer.IsDragSource = false;
			this.ringtonesListViewContainer.Name = "ringtonesListViewContainer";
			this.ringtonesListViewContainer.RowColor = System.Drawing.Color.FromArgb(((System.Byte)(239)), ((System.Byte)(235)), ((System.Byte)(222)));
			this.ringtonesListViewContainer.RowCount = 0;
			this.ringtonesListViewContainer.RowHeight = 19;
			this.ringtonesListViewContainer.RowType = null;
			this.ringtonesListViewContainer.ScrollingEnabled = true;
			this.ringtonesListViewContainer.TopIndex = 0;
			// 
			// titlebarControl
			// 
			this.titlebarControl.BackColor = System.Drawing.SystemColors.Control;
			resources.ApplyResources(this.titlebarControl, "titlebarControl");
			this.titlebarControl.LogoImage = ((System.Drawing.Image)(resources.GetObject("titlebarControl.LogoImage")));
			this.titlebarControl.Name = "titlebarControl";
			this.titlebarControl.TabStop = false;
			// 
			// sideBarControl
			// 
			this.sideBarControl.BackColor = System.Drawing.Color.White;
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
			this.sideBarControl.Resizable = true;
			this.sideBarControl.TabStop = false;
			this.sideBarControl.UserMovable = true;
			this.sideBarControl.MinimizeButtonClick += new SyriFen.Controls.SideBarControl.SideBarButtonClickHandler(this.OnTitleBarMinimizeClicked);
			this.sideBarControl.CloseButtonClick += new SyriFen.Controls.SideBarControl.SideBarButtonClickHandler(this.OnTitleBarClose);
			// 
			// $this
			// 
			resources.ApplyResources(this, "$this");
			this.Controls.Add(this.gradientPanel);
			this.Controls.Add(this.sideBarControl);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "DashboardGroupWindow";
			((System.ComponentModel.ISupportInitialize)(this.errorProvider)).EndInit();
			this.gradientPanel.ResumeLayout(false);
			this.controlBackground.ResumeLayout(false);
			this.dialogBackgroundControl.ResumeLayout(false);
			this.dialogInnerPanel1.ResumeLayout(false);
			this.ringtonesListControlOutline.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region "Presentation and Event Handling"
		/// <summary>
		/// Order matters: the controller must exist and be attached to the view before rows are set
		/// on it.
		/// </summary>
		private void InitializeDashboardItems()
		{
			InitializeDashboardItemsList();
			PopulateDashboardItemsList();
		}
		private void InitializeDashboardItemsList()
		{
			// Rows in this list are shown with DashboardItemRowItem.
			this.ringtonesListViewContainer.RowType = typeof(DashboardItemRowItem);
			this.dashboardItemsListController = new ArrayListViewController();
			// Views stay frozen until the first population enables them, which avoids drawing a
			// half-configured list.
			this.dashboardItemsListController.DisableViewUpdates();
			// Several rows can be selected, but OnItemsListSelectedRowsChanged enables the row
			// buttons only when exactly one is.
			this.dashboardItemsListController.SelectionMode = SyriFen.Controls.ListViewControl.SelectionMode.MultiSelection;


			dashboardItemsListController.TopRow = 0;
			// Attaching the view here lets later RowData changes show up in the container once
			// updates are enabled.
			dashboardItemsListController.AddView(this.ringtonesListViewContainer);
			this.dashboardItemsListController.SelectedRowsChanged += new EventHandler(OnItemsListSelectedRowsChanged);

		}
		protected override void Dispose(bool disposing)
		{
			try
			{
				this.disposed = true;

				if(disposing)
				{
					if(components != null)
					{
						components.Dispose();
					}

					// A new delegate for the same instance method removes the handler added in the
					// constructor.
					SyriFen.Controls.Library.AppColors.Changed -= new MethodInvoker(OnStockPaintObjectsChanged);
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		

		

		/// <summary>
		/// Recomputes the enabled state of the edit, remove and move buttons from the current
		/// selection.
		/// </summary>
		private void OnItemsListSelectedRowsChanged(object sender, EventArgs e)
		{
			List<IRowData> selectedRows = dashboardItemsListController.GetSelectedRows();

			// Editing and moving need exactly one selected row. All buttons stay disabled while a
			// child window is open, so only one child exists at a time.
			if(selectedRows.Count == 1 && childForm == null)
			{
				this.editItemButton.Enabled = true;
				this.removeItemButton.Enabled = true;


				// The controller's rows follow the order of the group's Items because they are
				// rebuilt from it. With 3 rows, index 0 enables only move down, index 2 only move
				// up, and index 1 both.
				int index = dashboardItemsListController.IndexOf(selectedRows[0]);

				if(index > 0)
				{
					this.moveUpButton.Enabled = true;
				}
				else
				{
					this.moveUpButton.Enabled = false;
				}
				// With a single row, index 0 is both first and last, so both move buttons are
				// disabled.
				if(index == dashboardItemsListController.RowCount - 1)
				{
					this.moveDownButton.Enabled = false;
				}
				else
				{
					this.moveDownButton.Enabled = true;
				}
				
				
			}
			else
			{
				// Zero rows, several rows, or an open child window all turn off the four row
				// actions.
				this.editItemButton.Enabled = false;
				this.removeItemButton.Enabled = false;
				this.moveUpButton.Enabled = false;
				this.moveDownButton.Enabled = false;
				

			}
		}


		/// <summary>
		/// Rebuilds without reselecting any row; add, remove and edit use this overload.
		/// </summary>
		private void PopulateDashboardItemsList()
		{
			PopulateDashboardItemsList(null);
			
		}
		/// <summary>
		/// Wraps each item of the working group in a new DashboardItemListData, in list order, and
		/// hands the list to the controller as its rows.
		/// </summary>
		private void PopulateDashboardItemsList(DashboardItem selectedItem)
		{
			
			ArrayList customProductList = new ArrayList();
			DashboardItemListData selectedData = null;
			foreach(DashboardItem item in this.dashboardGroup.Items)
			{
				DashboardItemListData data = new DashboardItemListData(item);
				customProductList.Add(data);
				// Uses reference comparison, so only the same item instance is reselected.
				if(item == selectedItem)
				{
					selectedData = data;
				}
			}

			// Every rebuild creates new row data objects, so the old selection cannot carry over.
			// It is restored only through the item passed in.
			dashboardItemsListController.RowData = customProductList;
			// Updates were disabled when the list was set up. This turns them back on before the
			// first refresh, and turning them on again on later rebuilds does no harm.
			dashboardItemsListController.EnableViewUpdates();
			dashboardItemsListController.UpdateView();

			if(selectedData != null)
			{
				// Keeps a moved item selected, so the next move click acts on the same item.
				this.dashboardItemsListController.Select(selectedData);
			}
			else
			{
				// After add, remove or edit, no row is left selected.
				this.dashboardItemsListController.ClearSelected();
			}
		}
		
		/// <summary>
		/// Shared by the close button and, through OnTitleBarClose, the side bar; nothing is saved
		/// on this path, so the working copy is discarded.
		/// </summary>
		private void OnClose(object sender, System.EventArgs e)
		{
			// An open child window is closed together with this dialog.
			if(childForm != null)
			{
				childForm.Hide();
				childForm.Dispose();
				childForm.Close();
			}
			if(this.disposed)
			{
				return;
			}
			Close();
		}

		private void OnTitleBarMinimizeClicked()
		{
			if(this.disposed)
			{
				return;
			}
			WindowState = FormWindowState.Minimized;
		}

		/// <summary>
		/// The side bar's close takes the same path as the close button, which includes closing an
		/// open child.
		/// </summary>
		private void OnTitleBarClose()
		{
			if(this.disposed)
			{
				return;
			}
			OnClose(this, EventArgs.Empty);
		}

		/// <summary>
		/// The change event may fire after the form is disposed, so the handler checks before
		/// invalidating.
		/// </summary>
		[OneWay]
		private void OnStockPaintObjectsChanged()
		{
			if(this.disposed)
			{
				return;
			}
			// Passing true also invalidates child controls, so they repaint with the changed
			// colours.
			Invalidate(true);
		}

		#endregion
		/// <summary>
		/// The page name passed as the only argument to the ShowHelp action.
		/// </summary>
		string helpString = null;
		protected override void OnHelpRequested(HelpEventArgs hevent)
		{
			if(this.disposed)
			{
				return;
			}
			// If no ActionListService is registered, no help is shown, but the request is still
			// marked handled below.
			ActionListService actionList = (ActionListService)App.ServiceRegistry.Lookup(typeof(ActionListService).FullName);

			if(actionList != null)
			{
				actionList.ExecuteAction("ShowHelp", this, new object[]{this.helpString});
			}

			// Marks the request as handled so the default help behaviour does not run as well.
			hevent.Handled = true;
		}

		private void OnAddItemButtonClick(object sender, System.EventArgs e)
		{
			// The parameterless window supplies the new item through its Item property, which is
			// read only when the window closes with OK.
			DashboardItemWindow dashboardItemWindow = new DashboardItemWindow();

			// The closed handler clears childForm and undims the sidebar, which re-enables the
			// list buttons on the next selection change.
			dashboardItemWindow.Closed += new EventHandler(this.OnAddItemWindowClosed);
			childForm = dashboardItemWindow;
			// Dims the side bar while the child is open; both Closed handlers undim it.
			sideBarControl.Dimmed = true;
			DialogActivator.Activate(this, dashboardItemWindow, true);
		}

		private void OnAddItemWindowClosed(object sender, System.EventArgs e)
		{
			// Runs on every close of the child, whatever its result, which is why the side bar is
			// undimmed before any check.
			DashboardItemWindow dashboardItemWindow = sender as DashboardItemWindow;
			sideBarControl.Dimmed = false;
			if(dashboardItemWindow != null)
			{
				dashboardItemWindow.Closed -= new EventHandler(OnAddItemWindowClosed);
				childForm = null;
				// An item is added only if the child window was confirmed with OK and this form is
				// still alive.
				if(!this.disposed && dashboardItemWindow.DialogResult == DialogResult.OK)
				{
					dashboardGroup.Items.Add(dashboardItemWindow.Item);
					// The new item goes at the end of the list, and the rebuild leaves nothing
					// selected.
					PopulateDashboardItemsList();
				}
			}
		}

		/// <summary>
		/// Removes items from the working copy by reference and skips rows whose data is not
		/// DashboardItemListData.
		/// </summary>
		private void OnRemoveItemButtonClick(object sender, System.EventArgs e)
		{
			List<IRowData> selectedRows = dashboardItemsListController.GetSelectedRows();
			DashboardItemListData itemData;
			// Several rows can be selected, so all of them are removed before a single rebuild.
			foreach(IRowData rowData in selectedRows)
			{
				itemData = rowData.Data as DashboardItemListData;
				if(itemData != null)
				{
					dashboardGroup.Items.Remove(itemData.DashboardItem);
				}				
			}
			PopulateDashboardItemsList();
		}

		/// <summary>
		/// Acts only on a single selected row and locates its item in the group by reference
		/// through IndexOf.
		/// </summary>
		private void OnMoveUpButtonClick(object sender, System.EventArgs e)
		{
			List<IRowData> selectedRows = dashboardItemsListController.GetSelectedRows();
			if(selectedRows.Count == 1)
			{
				DashboardItemListData itemData = selectedRows[0].Data as DashboardItemListData;

				if(itemData != null)
				{
					int index = dashboardGroup.Items.IndexOf(itemData.DashboardItem);
					if(index > 0)
					{
						// Removing and then inserting at index - 1 swaps the item with the one
						// above it. For example, an item at index 2 ends up at 1 and the old item
						// at 1 moves to 2.
						dashboardGroup.Items.Remove(itemData.DashboardItem);
						dashboardGroup.Items.Insert(index - 1, itemData.DashboardItem);
						PopulateDashboardItemsList(itemData.DashboardItem);
					}
				}
			}
		}

		private void OnMoveDownButtonClick(object sender, System.EventArgs e)
		{
			List<IRowData> selectedRows = dashboardItemsListController.GetSelectedRows();
			if(selectedRows.Count == 1)
			{
				DashboardItemListData itemData = selectedRows[0].Data as DashboardItemListData;

				if(itemData != null)
				{
					int index = dashboardGroup.Items.IndexOf(itemData.DashboardItem);
					// The last item cannot move down. For 3 items, index 2 fails the check 2 < 2.
					if(index < dashboardGroup.Items.Count - 1)
					{
						dashboardGroup.Items.Remove(itemData.DashboardItem);
						// After the removal the later items shift down by one. For example, with 3
						// items, the item at 0 is removed, the others move to 0 and 1, and it is
						// reinserted at 1, which swaps it with its neighbour.
						dashboardGroup.Items.Insert(index + 1, itemData.DashboardItem);
						PopulateDashboardItemsList(itemData.DashboardItem);
					}
				}
			}
		}

		/// <summary>
		/// A failed validation leaves the dialog open, with the error icon beside the name box.
		/// </summary>
		private void OnOkButtonClick(object sender, System.EventArgs e)
		{
			// Clears an error left over from an earlier failed attempt.
			this.errorProvider.Clear();
			
			// A name made only of whitespace counts as empty. The name is saved trimmed.
			if(this.groupNameTextBox.Text.Trim().Length <= 0)
			{
				this.errorProvider.SetError(this.groupNameTextBox, SyriFen.Library.LocalizationHelper.LoadString("dashboard_groupnametooshort", ResourceHelper.GetResourceManager()));
				return;
			}

			this.dashboardGroup.Name = this.groupNameTextBox.Text.Trim();

			// Saves the clone only after the name passes validation. Close is skipped if the form
			// has already been disposed.
			this.dashboardService.SetDashboardGroup(this.dashboardGroup);
			if(this.disposed)
			{
				return;
			}
			Close();
		}
		/// <summary>
		/// Opens an edit window only for a single selected row; the closed handler then swaps the
		/// edited clone into the group.
		/// </summary>
		private void OnEditItemButtonClick(object sender, System.EventArgs e)
		{
			List<IRowData> selectedRows = dashboardItemsListController.GetSelectedRows();
			if(selectedRows.Count == 1)
			{
				DashboardItemListData itemData = selectedRows[0].Data as DashboardItemListData;

				if(itemData != null)
				{

					// The child window edits a clone, so cancelling it leaves the listed item
					// unchanged.
					DashboardItemWindow dashboardItemWindow = new DashboardItemWindow(itemData.DashboardItem.Clone());

					dashboardItemWindow.Closed += new EventHandler(this.OnEditItemWindowClosed);
					// Remembers which row the window was opened for, so the closed handler can
					// find the original item to replace.
					associatedEditItemData.Add(dashboardItemWindow, itemData);
					childForm = dashboardItemWindow;
					sideBarControl.Dimmed = true;
					DialogActivator.Activate(this, dashboardItemWindow, true);
				}
			}
		}
		/// <summary>
		/// Finds the original row through associatedEditItemData and replaces its item with the
		/// child's Item.
		/// </summary>
		private void OnEditItemWindowClosed(object sender, System.EventArgs e)
		{
			DashboardItemWindow dashboardItemWindow = sender as DashboardItemWindow;
			sideBarControl.Dimmed = false;
			if(dashboardItemWindow != null)
			{
				dashboardItemWindow.Closed -= new EventHandler(OnAddItemWindowClosed);
				childForm = null;
				if(!this.disposed && dashboardItemWindow.DialogResult == DialogResult.OK)
				{
					if(associatedEditItemData.ContainsKey(dashboardItemWindow) && associatedEditItemData.ContainsKey(dashboardItemWindow))
					{
						// The original item is swapped for the edited one at the same index to
						// keep the order. If the original is no longer in the group (index -1),
						// the edit is dropped.
						int index = dashboardGroup.Items.IndexOf(associatedEditItemData[dashboardItemWindow].DashboardItem);
						if(index >= 0)
						{
							dashboardGroup.Items.Remove(associatedEditItemData[dashboardItemWindow].DashboardItem);
							dashboardGroup.Items.Insert(index, dashboardItemWindow.Item);
						}
						associatedEditItemData.Remove(dashboardItemWindow);
						// Passing no item means the rebuild leaves nothing selected, including the
						// edited row.
						PopulateDashboardItemsList();

					}
				}
			}
		}
	}
}

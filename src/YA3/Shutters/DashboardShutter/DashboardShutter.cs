/*
 * Shows the dashboard groups held by a DashboardService in a DashboardPanel inside a dockable
 * shutter window, and refills the panel whenever the service raises DashboardGroupsChanged. The
 * toolbar opens a group editor or an item editor, but only one of them at a time, tracked in
 * childForm. When an item editor closes with OK, its item is wrapped in a new single-item group
 * and passed to the service. A layout drop-down switches the panel between plain flow and
 * fixed-width flow, keeping the two check marks exclusive. A right-click near the top of the grab
 * panel offers an always-on-top toggle that pins the window topmost and later restores its owner;
 * panel state is saved and loaded under a key built from the type's full name.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.Windows.Forms;
using System.Resources;
using static SyriFen.Framework.App;
using SyriFen.Library;
using SyriFen.Controls;
using SyriFen.Controls.Services;
using SyriFen.YA3.Services.DashboardService;
using SyriFen.YA3.Shutters.DashboardShutter;

namespace SyriFen.YA3.Shutters.DashboardShutter
{
	/// <summary>
	/// Summary description for DashboardShutter.
	/// </summary>
	public class DashboardShutter : ShutterWindow
	{
		private SyriFen.YA3.Shutters.DashboardShutter.DashboardPanel dashboardPanel1;
		private SyriFen.Controls.ClickThroughToolStrip toolStrip1;
		private ToolStripButton toolStripButton1;
		private ToolStripDropDownButton toolStripDropDownButton1;
		private System.Resources.ResourceManager rm;
		private RenderableContextMenuStrip layoutContextMenuStrip;
		private System.ComponentModel.IContainer components;
		private ToolStripMenuItem flowToolStripMenuItem;
		private DashboardService dashboardService;
		private ToolStripButton addItemButton;
		private ToolStripMenuItem gridLayoutMenuItem;
		private ContextMenuStrip alwaysOnTopContextMenuStrip;
		/// <summary>
		/// Holds this window's Owner while always-on-top is on, so that unchecking can hand the
		/// window back to it; it is null otherwise.
		/// </summary>
		private System.Windows.Forms.Form savedOwnerForm;
		private ToolStripMenuItem alwaysOnTopToolStripMenuItem;
		/// <summary>
		/// The last list fetched from the service; the import code compares incoming group Ids
		/// against it.
		/// </summary>
		private List<DashboardGroup> dashboardGroups;
		/// <summary>
		/// The one open editor window, shared by the add-group and add-item buttons; each window's
		/// Closed handler sets it back to null.
		/// </summary>
		private Form childForm = null;

		public DashboardShutter()
		{
			InitializeComponent();

			rm = ResourceHelper.GetResourceManager();

			toolStrip1.Renderer = new ShutterToolStripRenderer();

			// These are the defaults; the loaded panel state can switch the checks to grid further
			// down.
			dashboardPanel1.LayoutStyle = ToolStripLayoutStyle.Flow;
			flowToolStripMenuItem.Checked = true;

			// Service lookup and state loading happen only at runtime, not in the designer.
			if (!DesignMode)
			{
				this.Height = 136;
				this.MaximumSize = new System.Drawing.Size(2048,1536);
				// The docked panel is kept 4 pixels shorter than the window, for example 136 - 4 =
				// 132.
				dockablePanel.Height = this.Height - 4;

				this.Text = rm.GetString("yaGrabPanel1.DisplayName") + " - " + LocalizationHelper.LoadString("productname", ResourceHelper.GetResourceManager()).Trim();
				// The service is looked up by its type's full name, so it must be registered
				// before this window is built; the cast requires the registered object to be a
				// DashboardService.
				dashboardService = (DashboardService)ServiceRegistry.Lookup(typeof(DashboardService).FullName);
				dashboardGroups = dashboardService.GetDashboardGroups();
				dashboardPanel1.PopulateDashboardGroups(dashboardGroups);
				// The handler is subscribed after the first fill, so the panel is refilled only on
				// later changes.
				dashboardService.DashboardGroupsChanged += new EventHandler(OnDashboardServiceDashboardGroupsChanged);

				// Load the shutter's state.
				LoadState();

				// This key must match the one in SaveState, or the saved layout will not be found.
				dashboardPanel1.LoadState(this.GetType().FullName + "::dashboardPanel");

				// Grid layout is stored only as FixedWidth, so the menu checks are brought in line
				// with the loaded state.
				if (dashboardPanel1.FixedWidth)
				{
					flowToolStripMenuItem.Checked = false;
					gridLayoutMenuItem.Checked = true;
				}
			}

			// This subscription sits outside the DesignMode guard, so any appearance change
			// repaints the window.
			AppearanceService.Instance.Change +=new SyriFen.Controls.Services.AppearanceService.AppearanceChanged(OnStockPaintObjectsChanged); 
		}

		private void OnStockPaintObjectsChanged()
		{
			this.Refresh();
		}

		private void OnDashboardServiceDashboardGroupsChanged(object sender, EventArgs e)
		{
			// The cached list is replaced so that a later import compares against the current
			// groups.
			dashboardGroups = dashboardService.GetDashboardGroups();
			dashboardPanel1.PopulateDashboardGroups(dashboardGroups);
		}

		public override void SaveState()
		{
			// Save the state of this shutter.
			base.SaveState();

			// The key is identical to the one used for loading in the constructor.
			dashboardPanel1.SaveState(this.GetType().FullName + "::dashboardPanel");
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
			ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DashboardShutter));
			this.dashboardPanel1 = new YA3.Shutters.DashboardShutter.DashboardPanel();
			this.toolStrip1 = new SyriFen.Controls.ClickThroughToolStrip();
			this.addItemButton = new System.Windows.Forms.ToolStripButton();
			this.toolStripButton1 = new System.Windows.Forms.ToolStripButton();
			this.toolStripDropDownButton1 = new System.Windows.Forms.ToolStripDropDownButton();
			this.layoutContextMenuStrip = new SyriFen.Controls.RenderableContextMenuStrip(this.components);
			this.flowToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.gridLayoutMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.alwaysOnTopContextMenuStrip = new System.Windows.Forms.ContextMenuStrip(this.components);
			this.alwaysOnTopToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
			this.yaGrabPanel1.SuspendLayout();
			this.dockablePanel.SuspendLayout();
			this.toolStrip1.SuspendLayout();
			this.layoutContextMenuStrip.SuspendLayout();
			this.alwaysOnTopContextMenuStrip.SuspendLayout();
			this.SuspendLayout();
			// 
			// sideBarControl1
			// 
			resources.ApplyResources(this.sideBarControl1, "sideBarControl1");
			// 
			// yaGrabPanel1
			// 
			this.yaGrabPanel1.Controls.Add(this.dashboardPanel1);
			this.yaGrabPanel1.Controls.Add(this.shutterControl1);
			this.yaGrabPanel1.Controls.Add(this.toolStrip1);
			resources.ApplyResources(this.yaGrabPanel1, "yaGrabPanel1");
			this.yaGrabPanel1.DisplayNameX = 29;
			this.yaGrabPanel1.HasGrabHandleOnLeftSide = true;
			this.yaGrabPanel1.Name = "yaGrabPanel1";
			this.yaGrabPanel1.MouseDown += new System.Windows.Forms.MouseEventHandler(this.OnYAGrabPanel1MouseDown);
			this.yaGrabPanel1.Controls.SetChildIndex(this.toolStrip1, 0);
			this.yaGrabPanel1.Controls.SetChildIndex(this.shutterControl1, 0);
			this.yaGrabPanel1.Controls.SetChildIndex(this.dashboardPanel1, 0);
			// 
			// dockablePanel
			// 
			this.dockablePanel.HelpString = "ConfiguringtheDashboard.html";
			resources.ApplyResources(this.dockablePanel, "dockablePanel");
			// 
			// dashboardPanel1
			// 
			resources.ApplyResources(this.dashboardPanel1, "dashboardPanel1");
			this.dashboardPanel1.FixedWidth = false;
			this.dashboardPanel1.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.Flow;
			this.dashboardPanel1.Name = "dashboardPanel1";
			this.dashboardPanel1.TabStop = false;
			// 
			// toolStrip1
			// 
			resources.ApplyResources(this.toolStrip1, "toolStrip1");
			this.toolStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.addItemButton,
            this.toolStripButton1,
            this.toolStripDropDownButton1});
			this.toolStrip1.LayoutStyle = System.Windows.Forms.ToolStripLayoutStyle.Flow;
			this.toolStrip1.Name = "toolStrip1";
			// 
			// addItemButton
			// 
			resources.ApplyResources(this.addItemButton, "addItemButton");
			this.addItemButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.ImageAndText;
			this.addItemButton.Margin = new System.Windows.Forms.Padding(0);
			this.addItemButton.Name = "addItemButton";
			this.addItemButton.Click += new System.EventHandler(this.OnAddItemButtonClick);
			// 
			// toolStripButton1
			// 
			resources.ApplyResources(this.toolStripButton1, "toolStripButton1");
			this.toolStripButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.ImageAndText;
			this.toolStripButton1.Margin = new System.Windows.Forms.Padding(0);
			this.toolStripButton1.Name = "toolStripButton1";
			this.toolStripButton1.Click += new System.EventHandler(this.OnAddGroupButtonClick);
			// 
			// toolStripDropDownButton1
			// 
			this.toolStripDropDownButton1.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.ImageAndText;
			this.toolStripDropDownButton1.DropDown = this.layoutContextMenuStrip;
			resources.ApplyResources(this.toolStripDropDownButton1, "toolStripDropDownButton1");
			this.toolStripDropDownButton1.Margin = new System.Windows.Forms.Padding(0);
			this.toolStripDropDownButton1.Name = "toolStripDropDownButton1";
			this.toolStripDropDownButton1.ShowDropDownArrow = false;
			// 
			// layoutContextMenuStrip
			// 
			this.layoutContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.flowToolStripMenuItem,
            this.gridLayoutMenuItem});
			this.layoutContextMenuStrip.Name = "layoutContextMenuStrip";
			this.layoutContextMenuStrip.OwnerItem = this.toolStripDropDownButton1;
			this.layoutContextMenuStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.Professional;
			this.layoutContextMenuStrip.ShowCheckMargin = true;
			resources.ApplyResources(this.layoutContextMenuStrip, "layoutContextMenuStrip");
			// 
			// flowToolStripMenuItem
			// 
			this.flowToolStripMenuItem.Name = "flowToolStripMenuItem";
			resources.ApplyResources(this.flowToolStripMenuItem, "flowToolStripMenuItem");
			this.flowToolStripMenuItem.Click += new System.EventHandler(this.OnFlowLayoutClick);
			// 
			// gridLayoutMenuItem
			// 
			this.gridLayoutMenuItem.Name = "gridLayoutMenuItem";
			resources.ApplyResources(this.gridLayoutMenuItem, "gridLayoutMenuItem");
			this.gridLayoutMenuItem.Click += new System.EventHandler(this.OnGridLayoutClick);
			// 
			// alwaysOnTopContextMenuStrip
			// 
			this.alwaysOnTopContextMenuStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.alwaysOnTopToolStripMenuItem});
			this.alwaysOnTopContextMenuStrip.Name = "contextMenuStrip1";
			resources.ApplyResources(this.alwaysOnTopContextMenuStrip, "alwaysOnTopContextMenuStrip");
			this.alwaysOnTopContextMenuStrip.Closed += new System.Windows.Forms.ToolStripDropDownClosedEventHandler(this.OnAlwaysOnTopContextMenuStrip_Closed);
			// 
			// alwaysOnTopToolStripMenuItem
			// 
			this.alwaysOnTopToolStripMenuItem.Name = "alwaysOnTopToolStripMenuItem";
			resources.ApplyResources(this.alwaysOnTopToolStripMenuItem, "alwaysOnTopToolStripMenuItem");
			this.alwaysOnTopToolStripMenuItem.Click += new System.EventHandler(this.OnAlwaysOnTopToollStripMenuItemClick);
			// 
			// DashboardShutter
			// 
			resources.ApplyResources(this, "$this");
			this.Name = "DashboardShutter";
			this.Controls.SetChildIndex(this.sideBarControl1, 0);
			this.Controls.SetChildIndex(this.dockablePanel, 0);
			this.yaGrabPanel1.ResumeLayout(false);
			this.yaGrabPanel1.PerformLayout();
			this.dockablePanel.ResumeLayout(false);
			this.toolStrip1.ResumeLayout(false);
			this.toolStrip1.PerformLayout();
			this.layoutContextMenuStrip.ResumeLayout(false);
			this.alwaysOnTopContextMenuStrip.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		private void OnFlowLayoutClick(object sender, EventArgs e)
		{
			dashboardPanel1.LayoutStyle = ToolStripLayoutStyle.Flow;
			dashboardPanel1.FixedWidth = false;
			flowToolStripMenuItem.Checked = true;
			gridLayoutMenuItem.Checked = false;
		}

		private void OnGridLayoutClick(object sender, EventArgs e)
		{
			// Both layouts use Flow; grid differs only by FixedWidth being true.
			dashboardPanel1.LayoutStyle = ToolStripLayoutStyle.Flow;
			dashboardPanel1.FixedWidth = true;
			flowToolStripMenuItem.Checked = false;
			gridLayoutMenuItem.Checked = true;
		}

		private void OnAddGroupButtonClick(object sender, EventArgs e)
		{
			// If either editor is already open, it is brought forward instead of opening a second
			// one.
			if (childForm != null)
			{
				DialogActivator.ForceActivate(childForm);
				return;
			}
			DashboardGroupWindow dashboardGroupWindow = new DashboardGroupWindow();

			// childForm is set before the window is shown, so a click while it is open takes the
			// branch above.
			childForm = dashboardGroupWindow;

			dashboardGroupWindow.Closed += new EventHandler(OnAddGroupWindowClosed);

			DialogActivator.Activate(this.Owner, dashboardGroupWindow, true);
		}

		private void OnAddGroupWindowClosed(object sender, EventArgs e)
		{
			DashboardGroupWindow dashboardGroupWindow = sender as DashboardGroupWindow;
			if (dashboardGroupWindow != null)
			{
				// The sender check means only a group window clears childForm; removing an equal
				// delegate detaches the handler that was added.
				dashboardGroupWindow.Closed -= new EventHandler(OnAddGroupWindowClosed);
				childForm = null;
			}
		}

		private void OnImportGroupButtonClick(object sender, EventArgs e)
		{
			OpenFileDialog dlg = new OpenFileDialog();

			dlg.CheckFileExists = true;
			// The filter is one "description|patterns" pair that matches both extensions.
			dlg.Filter = LocalizationHelper.LoadString("dashboard_groupfiles", rm) + " (*.YAD, *.XML)|*.YAD;*.XML";
			dlg.Title = LocalizationHelper.LoadString("dashboard_importdashboardgroup", rm);

			if (dlg.ShowDialog(this) == DialogResult.OK)
			{
				SyriFen.YA3.Services.DashboardService.DashboardGroup dashboardGroup = DashboardService.ImportDashboardGroup(dlg.FileName);

				// A null import result leaves everything unchanged.
				if (dashboardGroup != null)
				{
					bool groupExists = false;
					// Groups are matched by Id. An equal group ends the import with no change,
					// while the same Id with different content raises the merge/replace prompt.
					foreach (SyriFen.YA3.Services.DashboardService.DashboardGroup dg in dashboardGroups)
					{
						if (dg.Id == dashboardGroup.Id)
						{
							if (dashboardGroup.Equals(dg))
							{
								// these groups are the same, so just return
								return;
							}
							else
							{
								groupExists = true;
							}
						}
					}

					if (groupExists)
					{
						string sDashboardGroupFoundTitle = LocalizationHelper.LoadString("dashboard_importgrouptitle", rm);
						string sDashboardGroupFoundCaption = LocalizationHelper.LoadString("dashboard_importgrouptitle", rm);
						string sDashboardGroupFoundText = LocalizationHelper.LoadString("dashboard_importgrouptext", rm);

						string sCancel = LocalizationHelper.LoadString("cancel", rm);
						string sMerge = LocalizationHelper.LoadString("merge", rm);
						string sReplace = LocalizationHelper.LoadString("replace", rm);

						MessageBoxForm dstMsgBox = new MessageBoxForm(
							sDashboardGroupFoundTitle,
							sDashboardGroupFoundCaption,
							sDashboardGroupFoundText,
							null,
							null,
							null,
							3);
						// The result checks below depend on this mapping: Merge gives Yes, Replace
						// gives No, and Cancel gives Cancel.
						dstMsgBox.SetRightButton(sCancel, DialogResult.Cancel);
						dstMsgBox.SetMiddleButton(sMerge, DialogResult.Yes);
						dstMsgBox.SetLeftButton(sReplace, DialogResult.No);
						DialogResult result = dstMsgBox.ShowDialog();

						// if we don't get a result, we were cancelling out,
						// so don't do anything
						if (result == DialogResult.Yes)
						{
							// merge the groups
							dashboardService.MergeDashboardGroup(dashboardGroup);
							return;
						}
						else if (result == DialogResult.No)
						{
							// replace the group
							dashboardService.SetDashboardGroup(dashboardGroup);
						}

						// No need to handle Cancel -- it's basically a do nothing case.
					}
					else
					{
						// the group doesn't exist, so just add it
						dashboardService.SetDashboardGroup(dashboardGroup);
					}
				}
			}
		}

		private void OnAddItemButtonClick(object sender, EventArgs e)
		{
			if (childForm != null)
			{
				SyriFen.Library.DialogActivator.ForceActivate(childForm);
				return;
			}

			DashboardItemWindow dashboardItemWindow = new DashboardItemWindow();

			dashboardItemWindow.Closed += new EventHandler(OnAddItemWindowClosed);
			childForm = dashboardItemWindow;

			DialogActivator.Activate(this.Owner, dashboardItemWindow, true); 
		}

		private void OnAddItemWindowClosed(object sender, EventArgs e)
		{
			DashboardItemWindow addItemWindow = sender as DashboardItemWindow;
			if (addItemWindow != null)
			{
				addItemWindow.Closed -= new EventHandler(OnAddItemWindowClosed);
				childForm = null;

				// Items are only added when the item window was closed with OK.
				if (addItemWindow.DialogResult == DialogResult.OK)
				{
					// make a new dashboard group based on a single control
					DashboardGroup dg;
					// Each single-item group gets a fresh GUID as its Id, so it never collides
					// with an existing group.
					dg = new DashboardGroup(Guid.NewGuid().ToString(), string.Empty);
					dg.Singular = true;
					dg.Items.Add(addItemWindow.Item);
					dashboardService.SetDashboardGroup(dg);
				}
			}
		}

		/// <summary>
		/// Menu item is checked only after the branch runs, so an unchecked item means "not yet
		/// topmost". The owner is cleared before going topmost because an owned window follows its
		/// owner's z-order; not under Mono, which unmaps a shown form whose owner is taken away (an
		/// owned window stays above there too). The owner is kept in savedOwnerForm so unchecking can
		/// restore it.
		/// </summary>
		private void OnAlwaysOnTopToollStripMenuItemClick(object sender, System.EventArgs e)
		{
			// The always-on-top item is the only item in this strip.
			ToolStripMenuItem alwaysOnTopMenuItem = (ToolStripMenuItem)alwaysOnTopContextMenuStrip.Items[0];

			if (!alwaysOnTopMenuItem.Checked)
			{
				savedOwnerForm = this.Owner;
				if (Type.GetType("Mono.Runtime") == null)
				{
					this.Owner = null;
				}
				Win32Utility.SetWindowPos(this.Handle, (IntPtr)Win32Utility.HWND_TOPMOST, 0, 0, 0, 0, Win32Utility.SWP_NOSIZE | Win32Utility.SWP_NOMOVE);

				// This walk follows GWL_HWNDPARENT links up to the top of the chain; if the first
				// lookup returns 0, handle stays as this window. The big icon is then set on that
				// topmost window.
				int handle = (int)this.Handle;

				int parentHandle = Win32Utility.GetWindowLong(this.Handle, Win32Utility.GWL_HWNDPARENT);

				while (parentHandle != 0)
				{
					handle = parentHandle;
					parentHandle = Win32Utility.GetWindowLong((IntPtr)parentHandle, Win32Utility.GWL_HWNDPARENT);
				}
				Win32Utility.SendMessage((IntPtr)handle, Win32Utility.WM_SETICON, Win32Utility.ICON_BIG, this.Icon.Handle.ToInt32());

				// Activating the old owner first and this window second leaves this window active.
				savedOwnerForm.Activate();
				this.Activate();
			}
			else
			{
				// The owner is restored before NOTOPMOST is applied, undoing the steps of the
				// other branch in reverse order.
				this.Owner = savedOwnerForm;
				savedOwnerForm = null;
				Win32Utility.SetWindowPos(this.Handle, (IntPtr)Win32Utility.HWND_NOTOPMOST, 0, 0, 0, 0, Win32Utility.SWP_NOSIZE | Win32Utility.SWP_NOMOVE);
			}
			alwaysOnTopMenuItem.Checked = !alwaysOnTopMenuItem.Checked;
		}

		private void OnYAGrabPanel1MouseDown(object sender, System.Windows.Forms.MouseEventArgs e)
		{
			// The menu is attached only for a right button press with e.Y at most 38. For example,
			// a right-click at Y=20 attaches it, while Y=40 or a left click clears it, so the menu
			// is in place before the control shows it.
			if ((e.Y > 38) || ((Control.MouseButtons&MouseButtons.Right) != MouseButtons.Right))
			{
				yaGrabPanel1.ContextMenuStrip = null;
			}
			else
			{
				yaGrabPanel1.ContextMenuStrip = alwaysOnTopContextMenuStrip;
			}
		}
		
		private void OnAlwaysOnTopContextMenuStrip_Closed(object sender, System.Windows.Forms.ToolStripDropDownClosedEventArgs e)
		{
			// The menu is detached after it closes so a later right-click elsewhere on the panel
			// does not reuse it.
			yaGrabPanel1.ContextMenuStrip = null;
		}
	}
}

/*
 * Builds a flowing tool strip for one dashboard group and handles its clicks, edits, removal,
 * layout and dragging. A group that is not singular gets a drop-down label with edit and remove
 * entries, then one image-and-text button per item. A singular group gets a split button for its
 * sole item, with the same entries in the split button's drop-down. Each button holds its
 * DashboardItem in Tag, and a click hands that item to the dashboard service to run. Edit and
 * remove share one tracked child window, so only one edit dialog is open at a time. Layout changes
 * and the fixed-width properties run UpdateFirstItemMargin and then FixWidths, and a press in the
 * grip corner drags the whole strip while the renderer shades it.
 */
using System;
using System.Drawing;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;
using SyriFen.Controls;
using SyriFen.Controls.Library;
using SyriFen.Library;
using SyriFen.YA3.Services.DashboardService;

namespace SyriFen.YA3.Shutters.DashboardShutter
{
	internal class DashboardToolStrip : ClickThroughToolStrip
	{
		/// <summary>
		/// This constructor leaves groupLabel, dashboardGroup, dashboardService and m_rm null and
		/// adds no items, so only the group constructor gives a working strip.
		/// </summary>
		public DashboardToolStrip()
		{
		}

		public DashboardToolStrip(DashboardGroup dashboardGroup)
		{
			m_rm = ResourceHelper.GetResourceManager();
			this.dashboardGroup = dashboardGroup;
			// The service is looked up by its type's full name and used later for tooltips,
			// removal and saving edits. OnButtonClick uses DashboardService.Instance instead.
			dashboardService = (DashboardService)SyriFen.Framework.App.ServiceRegistry.Lookup(typeof(DashboardService).FullName);

			this.Font = AppFonts.TextFont;
			this.LayoutStyle = ToolStripLayoutStyle.Flow;
			this.Renderer = new DashboardToolStripRenderer();
			this.GripStyle = ToolStripGripStyle.Hidden;
			Margin = new Padding();
			Padding = new Padding();

			// The renderer centres a 6 by 4 triangle in this overflow button.
			this.OverflowButton.Width = 6;

			if (!dashboardGroup.Singular)
			{
				// Create the ContextMenuStrip for the group label

				ContextMenuStrip strip = new RenderableContextMenuStrip();

				strip.Items.Add(LocalizationHelper.LoadString("edit", m_rm), null,
					new EventHandler(OnEditGroupButtonClick));
				strip.Items.Add(LocalizationHelper.LoadString("remove", m_rm), null,
					new EventHandler(OnRemoveGroupButtonClick));

				groupLabel = new ToolStripDropDownButton(dashboardGroup.Name);
				groupLabel.Font = AppFonts.TextFont;
				groupLabel.DropDown = strip;
				// Keeps the drop-down at least as wide as the label. FixWidths sets this again
				// whenever item widths change.
				groupLabel.DropDown.MinimumSize = new Size(groupLabel.Width, 0);
				groupLabel.Margin = new Padding();
				groupLabel.Padding = new Padding(3, 3, 3, 1);
				groupLabel.TextAlign = ContentAlignment.MiddleLeft;

				// Menu entries are widened to the measured group name and never narrowed. For
				// example, a name measuring 90 px widens a 40 px "edit" entry to 90. AutoSize is
				// turned off first so the set width is not recomputed.
				Size groupNameSize = TextRenderer.MeasureText(dashboardGroup.Name, AppFonts.TextFont);
				int width = groupNameSize.Width;

				foreach (ToolStripItem item in strip.Items)
				{
					item.AutoSize = false;
					if (item.Width < width)
					{
						item.Width = width;
					}
				}

				this.Items.Add(groupLabel);

				// Populate the toolstrip with buttons and menu items

				foreach (DashboardItem item in dashboardGroup.Items)
				{
					ToolStripButton button = new ToolStripButton(item.Name, GetButtonImage(item.ActionId));
					button.Padding = new Padding(4, 0, 4, 0);
					button.Margin = new Padding(4);
					button.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
					button.ImageAlign = ContentAlignment.MiddleLeft;
					button.ImageScaling = ToolStripItemImageScaling.None;
					button.TextAlign = ContentAlignment.MiddleLeft;
					// OnButtonClick reads the item back from Tag.
					button.Tag = item;
					button.ToolTipText = dashboardService.BuildItemDescription(item);
					button.Click += OnButtonClick;

					this.Items.Add(button);
				}
			}
			else
			{
				// Create a split menu button and attach a drop down to it

				if (dashboardGroup.Items.Count == 1)
				{
					ContextMenuStrip strip = new RenderableContextMenuStrip();

					strip.Items.Add(LocalizationHelper.LoadString("edit", m_rm), null,
						new EventHandler(OnEditGroupButtonClick));
					strip.Items.Add(LocalizationHelper.LoadString("remove", m_rm), null,
						new EventHandler(OnRemoveGroupButtonClick));

					SyriFen.YA3.Services.DashboardService.DashboardItem item = dashboardGroup.Items[0];

					ToolStripSplitButton button = new ToolStripSplitButton(item.Name, GetButtonImage(item.ActionId));
					button.Padding = new Padding(4);
					button.Margin = new Padding(4);
					button.DisplayStyle = ToolStripItemDisplayStyle.ImageAndText;
					button.TextAlign = ContentAlignment.MiddleLeft;
					button.ImageAlign = ContentAlignment.MiddleLeft;
					button.ImageScaling = ToolStripItemImageScaling.None;
					button.Tag = item;
					button.ToolTipText = dashboardService.BuildItemDescription(item);
					// ButtonClick fires only for the main part of the split button. The arrow part
					// opens strip instead.
					button.ButtonClick += new EventHandler(OnButtonClick);
					button.DropDown = strip;
					button.DropDownButtonWidth = 12;
					button.DropDownDirection = ToolStripDropDownDirection.Right;

					// The entries are sized to the group name here too, not to the item name shown
					// on the button.
					int width = TextRenderer.MeasureText(dashboardGroup.Name, AppFonts.TextFont).Width;

					foreach (ToolStripItem clickedItem in strip.Items)
					{
						clickedItem.AutoSize = false;
						if (clickedItem.Width < width)
						{
							clickedItem.Width = width;
						}
					}

					this.Items.Add(button);
				}
			}

			// The first item's margin must be set before FixWidths, because fixed-width mode
			// copies Items[0].Margin onto every other item.
			UpdateFirstItemMargin();
			FixWidths();

			// Register for app color change notifications
			AppColors.Changed += new MethodInvoker(OnAppColorsChanged);
			// Colours the items already added. Later colour changes arrive through the event.
			OnAppColorsChanged();
		}

		void OnAppColorsChanged()
		{
			foreach(ToolStripItem tsi in this.Items)
				tsi.ForeColor = AppColors.FlatControl.Text.Color;
		}

		protected override void Dispose(bool disposing)
		{
			try
			{
				// A new delegate with the same target and method compares equal, so this removes
				// the subscription made in the constructor. Without it, the event keeps
				// referencing the disposed strip.
				if (disposing)
				{
					// Deregister for app color change notifications
					AppColors.Changed -= new MethodInvoker(OnAppColorsChanged);
				}
			}
			finally
			{
				base.Dispose(disposing);
			}
		}

		public bool Dragging
		{
			get
			{
				return dragging;
			}
		}

		public bool FixedWidth
		{
			get
			{
				return fixedWidth;
			}

			set
			{
				// FixWidths runs only when the value actually changes, which avoids a relayout on
				// repeated sets.
				if (fixedWidth != value)
				{
					fixedWidth = value;
					FixWidths();
				}
			}
		}

		public int FixedItemWidth
		{
			get
			{
				return this.fixedItemWidth;
			}

			set
			{
				if (this.fixedItemWidth != value)
				{
					this.fixedItemWidth = value;
					FixWidths();
				}
			}
		}

		/// <summary>
		/// Maps to the group label's text. Singular strips have no label, so the getter returns an
		/// empty string and the setter does nothing.
		/// </summary>
		public override string Text
		{
			get
			{
				if (groupLabel != null)
				{
					return groupLabel.Text;
				}
				else
				{
					return string.Empty;
				}
			}

			set
			{
				if (groupLabel != null)
				{
					groupLabel.Text = value;
				}
			}
		}

		public DashboardGroup DashboardGroup
		{
			get
			{
				return dashboardGroup;
			}
		}

		private void OnRemoveGroupButtonClick(object sender, EventArgs e)
		{
			// An open edit window is brought forward instead of showing the removal prompt on top
			// of it.
			if (childForm != null)
			{
				DialogActivator.ForceActivate(childForm);
				return;
			}

			MessageBoxForm form;

			if (dashboardGroup.Singular)
			{
				form = MessageHelper.AskUserModal("dashboard_removeitemtitle", "dashboard_removeitemtitle",
					"dashboard_removeitemprompt", null, null, "RemovingaDashboardItem.html", ResourceHelper.GetResourceManager());
			}
			else
			{
				form = MessageHelper.AskUserModal("dashboard_removegrouptitle", "dashboard_removegrouptitle",
					"dashboard_removegroupprompt", null, null, "RemovingaDashboardGroup.html", ResourceHelper.GetResourceManager());
			}

			// Only OK removes the group. The removal goes through the service, and this method
			// does not take the strip off its parent.
			if (form.DialogResult == DialogResult.OK)
			{
				dashboardService.RemoveDashboardGroup(dashboardGroup);
			}
		}

		private void OnEditGroupButtonClick(object sender, EventArgs e)
		{
			if (childForm != null)
			{
				DialogActivator.ForceActivate(childForm);
				return;
			}

			// Group edits are handled by the group window itself, and closing it only clears
			// childForm. Item edits are written back in OnEditItemWindowClosed.
			if (!dashboardGroup.Singular)
			{
				DashboardGroupWindow window = new DashboardGroupWindow(dashboardGroup);

				childForm = window;
				window.Closed += new EventHandler(OnEditGroupWindowClosed);

				Form parentForm = this.FindForm();

				// The dialog is owned by the hosting form's owner when it has one, otherwise by
				// the hosting form.
				DialogActivator.Activate(parentForm.Owner ?? parentForm, window);
			}
			else
			{
				if (dashboardGroup.Items.Count >= 1)
				{
					DashboardItemWindow window = new DashboardItemWindow(dashboardGroup.Items[0]);

					childForm = window;
					window.Closed += new EventHandler(OnEditItemWindowClosed);

					Form parentForm = this.FindForm();

					DialogActivator.Activate(parentForm.Owner ?? parentForm, window);
				}
			}
		}

		private void OnEditGroupWindowClosed(object sender, EventArgs e)
		{
			DashboardGroupWindow window = sender as DashboardGroupWindow;

			if (window != null)
			{
				window.Closed -= new EventHandler(OnEditGroupWindowClosed);
				childForm = null;
			}
		}

		private void OnEditItemWindowClosed(object sender, EventArgs e)
		{
			DashboardItemWindow window = sender as DashboardItemWindow;

			if (window != null)
			{
				window.Closed -= new EventHandler(OnEditItemWindowClosed);
				childForm = null;

				if (window.DialogResult == DialogResult.OK)
				{
					// Slot 0 is replaced with the edited item, and the whole group is passed back
					// to the service.
					dashboardGroup.Items[0] = window.Item;
					dashboardService.SetDashboardGroup(dashboardGroup);
				}
			}
		}

		private static Image GetButtonImage(string actionId)
		{
			// Each of the four known action ids maps to an embedded PNG. Any other id, including
			// null, falls to default and returns null, so the button shows no image.
			switch (actionId)
			{
				case "BrowseUrl":
					return LoadIcon("dashboard_browseurlaction.png");

				case "DialNumber":
					return LoadIcon("dashboard_dialnumberaction.png");

				case "RunProgram":
					return LoadIcon("dashboard_runprogramaction.png");

				case "ExploreFolder":
					return LoadIcon("dashboard_explorefolderaction.png");

				default:
					break;
			}

			return null;
		}

		private static Image LoadIcon(string filename)
		{
			// For example, "dashboard_runprogramaction.png" is loaded as the resource
			// "SyriFen.YA3.Resources.dashboard_runprogramaction.png" from this assembly.
			return Gfx.LoadImage(Assembly.GetAssembly(typeof(DashboardToolStrip)), "SyriFen.YA3.Resources." + filename);
		}

		/// <summary>
		/// Shared by plain buttons (Click) and the split button (ButtonClick). Any exception from
		/// Execute is shown to the user with its message and is not rethrown.
		/// </summary>
		private static void OnButtonClick(object sender, EventArgs e)
		{
			ToolStripItem button = sender as ToolStripItem;

			if (button != null)
			{
				DashboardItem item = button.Tag as DashboardItem;

				if (item != null)
				{
					try
					{
						DashboardService.Instance.Execute(item);
					}
					catch (Exception exception)
					{
						MessageHelper.ShowMessage("dashboard_actionfailed", "dashboard_actionfailed",
							"dashboard_actionfailedmessage", exception.Message, ResourceHelper.GetResourceManager());
					}
				}
			}
		}

		/// <summary>
		/// The drag zone follows the layout. Flow uses the top-left 15 by 20 px where the renderer
		/// draws the grip strokes, horizontal stack uses the left 8 px, and Table uses the top 8
		/// px. DoDragDrop blocks until the drop ends, so dragging is true only for the drag, and
		/// each Invalidate repaints the strip with or without shading.
		/// </summary>
		protected override void OnMouseDown(MouseEventArgs mea)
		{
			bool dragRectClicked = false;

			base.OnMouseDown(mea);

			switch (LayoutStyle)
			{
				case ToolStripLayoutStyle.Flow:
					if (mea.X < 15 && mea.Y < 20)
					{
						dragRectClicked = true;
					}

					break;

				case ToolStripLayoutStyle.HorizontalStackWithOverflow:
					if (mea.X < 8)
					{
						dragRectClicked = true;
					}
					break;

				case ToolStripLayoutStyle.Table:
					if (mea.Y < 8)
					{
						dragRectClicked = true;
					}
					break;
			}

			if (dragRectClicked)
			{
				dragging = true;
				this.Invalidate();
				DoDragDrop(this, DragDropEffects.Move);
				dragging = false;
				this.Invalidate();
			}
		}

		protected override void OnDragEnter(DragEventArgs drgevent)
		{
			base.OnDragEnter(drgevent);
			// Any drag entering this strip is offered as a move, whatever data it carries.
			drgevent.Effect = DragDropEffects.Move;
		}

		protected override void OnLayoutStyleChanged(EventArgs e)
		{
			base.OnLayoutStyleChanged(e);
			UpdateFirstItemMargin();
			FixWidths();
		}

		/// <summary>
		/// The first item's margin leaves room for the grip: 16 px on the left in Flow, 9 px on the
		/// left in horizontal stack, and 9 px on top in Table.
		/// </summary>
		private void UpdateFirstItemMargin()
		{
			if (Items.Count <= 0)
			{
				return;
			}

			switch (LayoutStyle)
			{
				case ToolStripLayoutStyle.Flow:
					Items[0].Margin = new Padding(16, 4, 4, 4);
					break;

				case ToolStripLayoutStyle.HorizontalStackWithOverflow:
					Items[0].Margin = new Padding(9, 4, 4, 4);
					break;

				case ToolStripLayoutStyle.Table:
					Items[0].Margin = new Padding(4, 9, 4, 4);
					break;
			}
		}

		/// <summary>
		/// Free mode gives every item except the first a 3 px margin and lets it size itself. Fixed
		/// mode sets every width to fixedItemWidth, and outside Table it also copies the first
		/// item's margin to the others. In both modes, drop-down menus are kept at least as wide as
		/// their button.
		/// </summary>
		private void FixWidths()
		{
			if (!fixedWidth)
			{
				foreach (ToolStripItem item in Items)
				{
					if (item != Items[0])
					{
						item.Margin = new Padding(3);
					}

					item.AutoSize = true;

					ToolStripDropDownButton ddb = item as ToolStripDropDownButton;

					if (ddb != null && ddb.DropDown != null)
					{
						ddb.DropDown.MinimumSize = new Size(item.Width, 0);
					}
				}
			}
			else
			{
				foreach (ToolStripItem item in Items)
				{
					item.AutoSize = false;

					// Watch out. A fixed item width is always given for 
					// table layout.

					if (LayoutStyle == ToolStripLayoutStyle.Table)
					{
						item.Width = fixedItemWidth;
					}
					else
					{
						if (item != Items[0])
						{
							item.Margin = Items[0].Margin;
						}

						item.Width = fixedItemWidth;

						ToolStripDropDownButton ddb = item as ToolStripDropDownButton;

						if (ddb != null && ddb.DropDown != null)
						{
							ddb.DropDown.MinimumSize = new Size(item.Width, 0);
						}
					}
				}
			}

			// Mono's ToolStrip lays its items out again only when asked, so the new widths show at once.
			PerformLayout();
		}

		private readonly ToolStripDropDownButton groupLabel;

		private readonly DashboardGroup dashboardGroup;
		private readonly DashboardService dashboardService;

		private readonly ResourceManager m_rm;
		/// <summary>
		/// Holds the one open edit window and is reset to null when that window closes.
		/// </summary>
		private Form childForm;
		private bool dragging;
		private bool fixedWidth;
		/// <summary>
		/// Fixed width in pixels applied to each item while FixedWidth is true.
		/// </summary>
		private int fixedItemWidth = 120;
	}
}

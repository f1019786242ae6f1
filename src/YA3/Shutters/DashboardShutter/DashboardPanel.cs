/*
 * A WinForms user control that shows dashboard groups as tool strips in a flow panel, scrolled by
 * its own vertical scroll bar. The user can drag strips to reorder them and can drop data onto
 * them to add items to a group. PopulateDashboardGroups rebuilds the strips, keeps the order they
 * had before, and then refreshes the scroll range and item widths. Scrolling moves the whole flow
 * panel inside a clipping outline, and UpdateScrollBar keeps the panel height and scroll range
 * matched to the lowest strip. SaveState and LoadState keep the layout style, the fixed-width flag
 * and the group order in the registered store service under a key.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

using SyriFen.YA3.Services.DashboardService;
using SyriFen.Library;
using SyriFen.Framework;
using static SyriFen.Framework.App;
using SyriFen.Controls;

namespace SyriFen.YA3.Shutters.DashboardShutter
{
    public class DashboardPanel : UserControl
    {
        /// <summary>
        /// Copied to each new strip in PopulateDashboardGroups and pushed to existing strips by the
        /// LayoutStyle setter.
        /// </summary>
        private ToolStripLayoutStyle layoutStyle = ToolStripLayoutStyle.Flow;
        private bool fixedWidth;

        /// <summary>
        /// Together with itemMargins this gives 140 pixels per column when
        /// UpdateToolStripItemWidths chooses how many items fit in a row.
        /// </summary>
        private readonly int preferredItemWidth = 120;
        private readonly int itemMargins = 20;

        /// <summary>
        /// Links each drag-drop in progress to the group that will receive its items. OnDragDrop
        /// adds the entry and OnDragDropFinished removes it.
        /// </summary>
        private readonly Dictionary<DashboardDragDrop, DashboardGroup> dragDropGroups =
            new Dictionary<DashboardDragDrop, DashboardGroup>();

        private IContainer components;
        private VScrollBarControl scrollBarControl;
        private ControlOutline controlOutline;
        private FlowLayoutPanel flowLayoutPanel;
        
        public DashboardPanel()
        {
            InitializeComponent();
            // With no strips yet, the range shrinks to the visible height, and the designer's
            // 5000-pixel panel height is replaced.
            UpdateScrollBar();
        }
        public void PopulateDashboardGroups(List<DashboardGroup> groups)
        {
            // Group ids are captured in their on-screen order before the strips are cleared, so
            // the user's arrangement survives a refresh.
            List<string> groupIdsInOrder = new List<string>(this.flowLayoutPanel.Controls.Count);

            if (this.flowLayoutPanel.Controls.Count > 0)
            {
                foreach (Control control in this.flowLayoutPanel.Controls)
                {
                    DashboardToolStrip dashboardToolStrip = control as DashboardToolStrip;
                    if (dashboardToolStrip != null)
                    {
                        groupIdsInOrder.Add(dashboardToolStrip.DashboardGroup.Id);
                    }
                }
            }

            this.flowLayoutPanel.Controls.Clear();

            foreach (DashboardGroup group in groups)
            {
                DashboardToolStrip dashboardToolStrip = new DashboardToolStrip(group.Clone());
                dashboardToolStrip.GiveFeedback += this.OnDashboardToolStripGiveFeedback;
                // New strips take the panel's current style and width flag, so they match whatever
                // the properties last set.
                dashboardToolStrip.LayoutStyle = this.layoutStyle;
                dashboardToolStrip.FixedWidth = this.fixedWidth;
                this.flowLayoutPanel.Controls.Add(dashboardToolStrip);
            }

            // Groups that were already shown move to the front in their old order. New groups
            // follow in the order of the list, and ids that are gone are skipped.
            ReorderToolStrips(groupIdsInOrder);

            this.UpdateScrollBar();
            this.UpdateToolStripItemWidths();
        }
        private void OnScrollBarControlScrollTo(object sender, EventArgs e)
        {
            // The flow panel is as tall as its items and moves up inside the outline, which clips
            // it. It does not scroll itself: that would show its own scroll bar, and Mono's flow
            // layout stacks scrolled rows on one another.
            flowLayoutPanel.Top = this.controlOutline.Padding.Top - this.scrollBarControl.ScrollPos;
        }
        /// <summary>
        /// A dragged DashboardToolStrip is shown as a move, and any other data as a copy.
        /// </summary>
        protected override void OnDragEnter(DragEventArgs drgevent)
        {
            base.OnDragEnter(drgevent);
            if (drgevent.Data.GetData(typeof(DashboardToolStrip)) != null)
            {
                drgevent.Effect = DragDropEffects.Move;
            }
            else
            {
                drgevent.Effect = DragDropEffects.Copy;
            }
        }
        /// <summary>
        /// The flow panel is the real drop target (AllowDrop is set), so it needs the same effect
        /// choice as the control itself.
        /// </summary>
        private void OnFlowLayoutPanelDragEnter(object sender, DragEventArgs drgevent)
        {
            if (drgevent.Data.GetData(typeof(DashboardToolStrip)) != null)
            {
                drgevent.Effect = DragDropEffects.Move;
            }
            else
            {
                drgevent.Effect = DragDropEffects.Copy;
            }
        }
        /// <summary>
        /// Reorders strips live while one is dragged. The strip moves back when the pointer is
        /// before it and forward when the pointer is after it. Example: A, B and C sit in one row
        /// at x 0–100, 100–200 and 200–300, and C is dragged to x 120. Only B's midpoint (150) is
        /// right of the pointer, so C moves from index 2 to index 1.
        /// </summary>
        private void OnDashboardToolStripGiveFeedback(object sender, GiveFeedbackEventArgs e)
        {
            DashboardToolStrip dashboardToolStrip = sender as DashboardToolStrip;
            if (dashboardToolStrip != null)
            {
                Point p = this.flowLayoutPanel.PointToClient(Control.MousePosition);
                if ((p.X < dashboardToolStrip.Left && p.Y < dashboardToolStrip.Bottom) || p.Y < dashboardToolStrip.Top)
                {
                    // Starts at the last index so that any matching strip can only lower it.
                    int newIndex = this.flowLayoutPanel.Controls.Count - 1;
                    foreach (Control control in this.flowLayoutPanel.Controls)
                    {
                        if (control != dashboardToolStrip)
                        {
                            // "Before" a control means left of its midpoint and not below its
                            // bottom, or anywhere above its top.
                            if ((p.X < (control.Right - (control.Width / 2)) && p.Y < control.Bottom) || (p.X < control.Right && p.Y < control.Top))
                            {
                                int index = this.flowLayoutPanel.Controls.GetChildIndex(control);
                                if (index < 0)
                                {
                                    index = 0;
                                }
                                if (index < newIndex)
                                {
                                    newIndex = index;
                                }
                            }
                        }
                    }

                    // The strip moves only if the new index is lower, so hovering inside its own
                    // slot causes no relayout.
                    if (this.flowLayoutPanel.Controls.GetChildIndex(dashboardToolStrip) > newIndex)
                    {
                        this.flowLayoutPanel.Controls.SetChildIndex(dashboardToolStrip, newIndex);
                        // The scroll range is recomputed after layout, because only then do the
                        // strips have their new bottoms.
                        this.PerformLayout();
                        UpdateScrollBar();
                    }
                }
                else if ((p.X > dashboardToolStrip.Right && p.Y > dashboardToolStrip.Top) || p.Y > dashboardToolStrip.Bottom)
                {
                    // Mirrors the branch above: it looks for the highest index among strips the
                    // pointer is past.
                    int newIndex = 0;
                    foreach (Control control in this.flowLayoutPanel.Controls)
                    {
                        if (control != dashboardToolStrip)
                        {
                            // "After" a control means right of its midpoint and below its top, or
                            // right of its left edge and below its bottom.
                            if ((p.X > (control.Right - (control.Width / 2)) && p.Y > control.Top) || (p.X > control.Left && p.Y > control.Bottom))
                            {
                                int index = this.flowLayoutPanel.Controls.GetChildIndex(control);
                                if (index < 0)
                                {
                                    index = 0;
                                }
                                if (index > newIndex)
                                {
                                    newIndex = index;
                                }
                            }
                        }
                    }

                    if (this.flowLayoutPanel.Controls.GetChildIndex(dashboardToolStrip) < newIndex)
                    {
                        this.flowLayoutPanel.Controls.SetChildIndex(dashboardToolStrip, newIndex);
                        this.PerformLayout();
                        UpdateScrollBar();
                    }
                }
            }
        }
        /// <summary>
        /// Works in pixels: ItemCount is the content height and ItemsVisible is the viewport
        /// height. Because max starts at the viewport height, short content leaves nothing to
        /// scroll. Example: a viewport of 345 and a lowest strip ending at 403 leave 58 pixels of
        /// scrolling.
        /// </summary>
        private void UpdateScrollBar()
        {
            int max = this.controlOutline.DisplayRectangle.Height;
            foreach (Control control in this.flowLayoutPanel.Controls)
            {
                // For example, Bottom 400 and a bottom margin of 3 give 403.
                int alt = control.Bottom + control.Margin.Bottom;
                if (alt > max)
                {
                    max = alt;
                }
            }

            this.scrollBarControl.ItemCount = max;
            this.scrollBarControl.ItemsVisible = this.controlOutline.DisplayRectangle.Height;
            // The flow panel is sized to its content, so moving its Top by ScrollPos shows the
            // lower rows.
            this.flowLayoutPanel.Height = max;
        }
        private void OnControlOutlineSizeChanged(object sender, EventArgs e)
        {
            // Widths are set first, then item widths, then the scroll range, because a new width
            // changes how strips wrap and so how tall the content is.
            this.flowLayoutPanel.Width = this.controlOutline.DisplayRectangle.Width;
            this.UpdateToolStripItemWidths();
            this.UpdateScrollBar();
        }
        private void UpdateToolStripItemWidths()
        {
            // Example: a width of 319 gives 319/140 = 2 columns, each (319 − 40)/2 = 139 wide. A
            // width of 600 gives 4 columns of (600 − 80)/4 = 130. At a width of 200 the count is
            // raised to 2, giving items of 80, narrower than preferred.
            int itemCount = this.flowLayoutPanel.Width / (this.preferredItemWidth + this.itemMargins);

            if (itemCount < 2)
            {
                itemCount = 2;
            }
            int width = (flowLayoutPanel.Width - this.itemMargins * itemCount) / itemCount;

            foreach (Control control in this.flowLayoutPanel.Controls)
            {
                DashboardToolStrip dashboardToolStrip = control as DashboardToolStrip;
                if (dashboardToolStrip != null)
                {
                    dashboardToolStrip.FixedItemWidth = width;
                }
            }
        }

        #region properties

        /// <summary>
        /// Setting the style changes all current strips. Strips created later read the field in
        /// PopulateDashboardGroups.
        /// </summary>
        public ToolStripLayoutStyle LayoutStyle
        {
            get
            {
                return this.layoutStyle;
            }
            set
            {
                this.layoutStyle = value;
                foreach (Control control in this.flowLayoutPanel.Controls)
                {
                    DashboardToolStrip dashboardToolStrip = control as DashboardToolStrip;
                    if (dashboardToolStrip != null)
                    {
                        dashboardToolStrip.LayoutStyle = value;
                    }
                }
            }
        }
        public bool FixedWidth
        {
            get
            {
                return this.fixedWidth;
            }
            set
            {
                this.fixedWidth = value;
                foreach (Control control in this.flowLayoutPanel.Controls)
                {
                    DashboardToolStrip dashboardToolStrip = control as DashboardToolStrip;
                    if (dashboardToolStrip != null)
                    {
                        dashboardToolStrip.FixedWidth = value;
                    }
                }
                // Grid and Flow lay the items out in a different number of rows.
                this.UpdateScrollBar();
            }
        }

        #endregion properties

        #region state

        /// <summary>
        /// The snapshot stored under a key. Custom ISerializable lets each field be read on its
        /// own, so stored data that lacks a field still loads.
        /// </summary>
        [Serializable]
        private class State : System.Runtime.Serialization.ISerializable
        {
            public ToolStripLayoutStyle LayoutStyle;
            public bool FixedWidth;
            public readonly List<string> DashboardGroupIds = new List<string>();

            /// <summary>
            /// Used by SaveState. Deserialization uses the protected constructor below.
            /// </summary>
            internal State() { }

            public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, 
                System.Runtime.Serialization.StreamingContext context)
            {
                info.AddValue("LayoutStyle", this.LayoutStyle);
                info.AddValue("DashboardGroupIds", this.DashboardGroupIds);
                info.AddValue("FixedWidth", this.FixedWidth);
            }
            /// <summary>
            /// Each field is read separately and a SerializationException is swallowed, so a
            /// missing value leaves that field at its default. That is enum value 0, false, or the
            /// empty list from the field initializer.
            /// </summary>
            protected State(System.Runtime.Serialization.SerializationInfo info,
                System.Runtime.Serialization.StreamingContext context)
            {
                try
                {
                    this.LayoutStyle = (ToolStripLayoutStyle)info.GetValue("LayoutStyle", typeof(ToolStripLayoutStyle));
                }
                catch (System.Runtime.Serialization.SerializationException) { }
                try
                {
                    this.DashboardGroupIds = (List<string>)info.GetValue("DashboardGroupIds", typeof(List<string>));
                }
                catch (System.Runtime.Serialization.SerializationException) { }
                try
                {
                    this.FixedWidth = info.GetBoolean("FixedWidth");
                }
                catch (System.Runtime.Serialization.SerializationException) { }
            }
        };
        /// <summary>
        /// A null or empty key, or no registered store service, saves nothing. Group ids are
        /// recorded in their current display order.
        /// </summary>
        public void SaveState(string storeKey)
        {
            if (storeKey != null && storeKey.Length > 0)
            {
                StoreService store = (StoreService)App.ServiceRegistry.Lookup("SyriFen.Framework.StoreService");
                if (store != null)
                {
                    State state = new State();
                    state.LayoutStyle = this.LayoutStyle;
                    state.FixedWidth = this.FixedWidth;
                    foreach (Control control in this.flowLayoutPanel.Controls)
                    {
                        DashboardToolStrip dashboardToolStrip = control as DashboardToolStrip;
                        if (dashboardToolStrip != null)
                        {
                            state.DashboardGroupIds.Add(dashboardToolStrip.DashboardGroup.Id);
                        }
                    }
                    store[storeKey] = state;
                }
            }
        }
        /// <summary>
        /// Moves the listed groups to the front in list order. Strips not listed keep their
        /// relative order after them. Two strips with the same group id make Dictionary.Add throw.
        /// </summary>
        private void ReorderToolStrips(IList<string> dashboardGroupIdsInOrder)
        {
            if (dashboardGroupIdsInOrder != null && dashboardGroupIdsInOrder.Count > 0 && this.flowLayoutPanel != null)
            {
                Dictionary<string, Control> dashboardGroupToolStrips = 
                    new Dictionary<string, Control>(this.flowLayoutPanel.Controls.Count);
                foreach (Control control in this.flowLayoutPanel.Controls)
                {
                    DashboardToolStrip dashboardToolStrip = control as DashboardToolStrip;
                    if (dashboardToolStrip != null)
                    {
                        dashboardGroupToolStrips.Add(dashboardToolStrip.DashboardGroup.Id, control);
                    }
                }

                // Walking the list backwards and moving each strip to index 0 leaves the first id
                // at the front. Example: ids [B, A] with strips A, B, C give A, B, C and then B,
                // A, C.
                for (int i = dashboardGroupIdsInOrder.Count - 1; i >= 0; i--)
                {
                    string dashboardGroupId = dashboardGroupIdsInOrder[i];
                    if (dashboardGroupToolStrips.ContainsKey(dashboardGroupId))
                    {
                        this.flowLayoutPanel.Controls.SetChildIndex(dashboardGroupToolStrips[dashboardGroupId], 0);
                    }
                }
            }
        }
        /// <summary>
        /// Style and width are applied through the properties so existing strips update too.
        /// Nothing happens for an empty key, a missing store, or no stored value. A stored value of
        /// another type makes the cast throw.
        /// </summary>
        public void LoadState(string storeKey)
        {
            if (storeKey != null && storeKey.Length > 0)
            {
                StoreService store = (StoreService)App.ServiceRegistry.Lookup("SyriFen.Framework.StoreService");
                if (store != null)
                {
                    State state = (State)store[storeKey];
                    if (state != null)
                    {
                        this.LayoutStyle = state.LayoutStyle;
                        this.FixedWidth = state.FixedWidth;
                        if (state.DashboardGroupIds != null)
                        {
                            ReorderToolStrips(state.DashboardGroupIds);
                        }
                    }
                }
            }
        }

        #endregion state

        #region drag/drop

        /// <summary>
        /// Drop data goes to the group of the strip under the pointer. If there is no strip there,
        /// it goes to a new group with a fresh GUID id and an empty name.
        /// </summary>
        private void OnDragDrop(object sender, System.Windows.Forms.DragEventArgs e)
        {
            DashboardGroup group = new DashboardGroup(Guid.NewGuid().ToString(), string.Empty, true);

            if (this.flowLayoutPanel != null)
            {
                // DragEventArgs gives screen coordinates, so they are converted to the flow
                // panel's client space before hit-testing.
                Point mousePosition = flowLayoutPanel.PointToClient(new Point(e.X, e.Y));
                DashboardToolStrip dashboardToolStrip = 
                    flowLayoutPanel.GetChildAtPoint(mousePosition) as DashboardToolStrip;

                if (dashboardToolStrip != null)
                {
                    group = dashboardToolStrip.DashboardGroup;
                }
            }

            DashboardDragDrop dragDrop = new DashboardDragDrop();
            // The group is registered before BeginDragDrop, so the finish handler can find it even
            // if DragDropFinished fires before BeginDragDrop returns.
            dragDropGroups.Add(dragDrop, group);
            dragDrop.DragDropFinished += this.OnDragDropFinished;
            dragDrop.BeginDragDrop(e);

        }
        /// <summary>
        /// After the items are added, a Singular group that now holds more than one item stops
        /// being Singular and opens in a DashboardGroupWindow. Any other group is merged through
        /// DashboardService. Unknown senders are ignored, and the entry is removed either way.
        /// </summary>
        private void OnDragDropFinished(object sender, IEnumerable<DashboardItem> items)
        {
            DashboardDragDrop dragDrop = sender as DashboardDragDrop;
            if (dragDrop != null && this.dragDropGroups.ContainsKey(dragDrop))
            {
                this.dragDropGroups[dragDrop].Items.AddRange(items);

                if (this.dragDropGroups[dragDrop].Singular && this.dragDropGroups[dragDrop].Items.Count > 1)
                {
                    this.dragDropGroups[dragDrop].Singular = false;
                    DashboardGroupWindow window = new DashboardGroupWindow(this.dragDropGroups[dragDrop]);
                    window.Show();
                }
                else
                {
                    DashboardService.Instance.MergeDashboardGroup(this.dragDropGroups[dragDrop]);
                }
                this.dragDropGroups.Remove(dragDrop);
            }
        }

        private void OnFlowLayoutPanelMouseWheel(object sender, MouseEventArgs e)
        {
            // A standard wheel notch of 120 moves 12 pixels. A positive delta, from rolling
            // forward, lowers ScrollPos and shows higher content.
            scrollBarControl.ScrollPos = 
                scrollBarControl.ScrollPos - (e.Delta / 10);
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);

            // Same wheel handling for events that reach the control itself rather than the flow
            // panel.
            scrollBarControl.ScrollPos =
                scrollBarControl.ScrollPos - (e.Delta / 10);
        }

        #endregion drag/drop

        #region component

        /// <summary>
        /// Disposes the designer container if one exists, then the base control and its children.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && this.components != null)
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// The flow panel starts at the outline's padding (2, 3), which OnScrollBarControlScrollTo
        /// treats as its Top at scroll position 0. Its 5000-pixel height lasts only until the
        /// constructor calls UpdateScrollBar.
        /// </summary>
        private void InitializeComponent()
        {
            this.scrollBarControl = new VScrollBarControl();
            this.controlOutline = new ControlOutline();
            this.flowLayoutPanel = new FlowLayoutPanel();
            this.controlOutline.SuspendLayout();
            this.SuspendLayout();
            // 
            // scrollBarControl
            // 
            this.scrollBarControl.BackColor = Color.Transparent;
            this.scrollBarControl.DisableScrolling = false;
            this.scrollBarControl.Dock = DockStyle.Right;
            this.scrollBarControl.ItemCount = 0;
            this.scrollBarControl.ItemsVisible = 0;
            this.scrollBarControl.Location = new Point(323, 0);
            this.scrollBarControl.Name = "scrollBarControl";
            this.scrollBarControl.ScrollPos = 0;
            this.scrollBarControl.Size = new Size(16, 351);
            this.scrollBarControl.TabIndex = 4;
            this.scrollBarControl.TabStop = false;
            this.scrollBarControl.Text = "";
            this.scrollBarControl.ScrollTo += new EventHandler(this.OnScrollBarControlScrollTo);
            // 
            // controlOutline
            // 
            this.controlOutline.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right;
            this.controlOutline.Controls.Add(this.flowLayoutPanel);
            this.controlOutline.Location = new Point(0, 0);
            this.controlOutline.Name = "controlOutline";
            this.controlOutline.Padding = new Padding(2, 3, 2, 3);
            this.controlOutline.Size = new Size(323, 351);
            this.controlOutline.TabIndex = 5;
            // The flow panel is not docked, so it can move; it follows the outline's width here.
            this.controlOutline.SizeChanged += new EventHandler(this.OnControlOutlineSizeChanged);
            // 
            // flowLayoutPanel
            // 
            this.flowLayoutPanel.AllowDrop = true;
            this.flowLayoutPanel.Location = new Point(2, 3);
            this.flowLayoutPanel.Name = "flowLayoutPanel";
            this.flowLayoutPanel.Size = new Size(319, 5000);
            this.flowLayoutPanel.TabIndex = 1;
            this.flowLayoutPanel.DragDrop += new DragEventHandler(this.OnDragDrop);
            this.flowLayoutPanel.GiveFeedback += new GiveFeedbackEventHandler(this.OnDashboardToolStripGiveFeedback);
            this.flowLayoutPanel.DragEnter += new DragEventHandler(this.OnFlowLayoutPanelDragEnter);
            this.flowLayoutPanel.MouseWheel += new MouseEventHandler(this.OnFlowLayoutPanelMouseWheel);
            // 
            // DashboardPanel
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.scrollBarControl);
            this.Controls.Add(this.controlOutline);
            this.Name = "DashboardPanel";
            this.Size = new Size(339, 351);
            this.controlOutline.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion component
    }
}

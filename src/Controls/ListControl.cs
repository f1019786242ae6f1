using System;
using System.ComponentModel;
using System.Collections;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;

namespace SyriFen.Controls
{
    /// <summary>
    /// Event arguments class for ListControl events.
    /// </summary>
    public class ListEventArgs : EventArgs
    {
        private readonly int rowIndex;

        /// <summary>
        /// The row index in which the event occurred.
        /// </summary>
        public int RowIndex
        {
            get
            {
                return rowIndex;
            }
        }

        /// <summary>
        /// Create an instance of the class with a specified row index.
        /// </summary>
        /// <param name="rowIndex">The row index of this event.</param>
        public ListEventArgs(int rowIndex)
        {
            this.rowIndex = rowIndex;
        }
    }

    /// <summary>
    /// The data required to paint a row.
    /// </summary>
    public class ListPaintData
    {
        private readonly Graphics graphics;
        private Rectangle rect;
        private readonly Control parent;
        private readonly bool selected;

        /// <summary>
        /// The graphics object of the control.
        /// </summary>
        public Graphics Graphics
        {
            get
            {
                return graphics;
            }
        }

        /// <summary>
        /// The bounding rectangle of what needs to be painted.
        /// </summary>
        public Rectangle Rect
        {
            get
            {
                return rect;
            }
            set
            {
                rect = value;
            }
        }

        /// <summary>
        /// The control being painted.
        /// </summary>
        public Control Parent
        {
            get
            {
                return parent;
            }
        }

        /// <summary>
        /// Has the control been selected?
        /// </summary>
        public bool Selected
        {
            get
            {
                return selected;
            }
        }

        /// <summary>
        /// Create an instance of the class with specified values.
        /// </summary>
        /// <param name="graphics">The graphics object of the control.</param>
        /// <param name="rect">The bounding rectangle of what needs to be painted.</param>
        /// <param name="parent">The row control throwing this event.</param>
        /// <param name="selected">Whether or not the row is selected.</param>
        public ListPaintData(Graphics graphics, Rectangle rect, Control parent, bool selected)
        {
            this.graphics = graphics;
            this.rect = rect;
            this.parent = parent;
            this.selected = selected;
        }
    }

    /// <summary>
    /// Event arguments class for ListControl events.
    /// </summary>
    public class ListPaintEventArgs : EventArgs
    {
        private readonly ListPaintData data;

        /// <summary>
        /// The paint data for this event.
        /// </summary>
        public ListPaintData PaintData
        {
            get
            {
                return data;
            }
        }

        /// <summary>
        /// Create an instance of the class with a specified paint data.
        /// </summary>
        /// <param name="data">The paint data of this event.</param>
        public ListPaintEventArgs(ListPaintData data)
        {
            this.data = data;
        }
    }

    /// <summary>
    /// Event arguments class for ListControl events.
    /// </summary>
    public class ListRowAllocatedEventArgs : EventArgs
    {
        private readonly int rowIndex;

        /// <summary>
        /// The row index in which the event occurred.
        /// </summary>
        public int RowIndex
        {
            get
            {
                return rowIndex;
            }
        }

        /// <summary>
        /// Create an instance of the class with a specified row index.
        /// </summary>
        /// <param name="rowIndex">The row index of this event.</param>
        public ListRowAllocatedEventArgs(int rowIndex)
        {
            this.rowIndex = rowIndex;
        }
    }

    /// <summary>
    /// Event arguments class for ListControl events.
    /// </summary>
    public class ListRowDeallocatedEventArgs : EventArgs
    {
        private readonly ListRow row;

        /// <summary>
        /// The row that was deallocated.
        /// </summary>
        public ListRow Row
        {
            get
            {
                return row;
            }
        }

        /// <summary>
        /// Create an instance of the class with a specified row.
        /// </summary>
        /// <param name="row">The row that was deallocated.</param>
        public ListRowDeallocatedEventArgs(ListRow row)
        {
            this.row = row;
        }
    }

    /// <summary>
    /// Event arguments class for ListControl events.
    /// </summary>
    public class ListScrollEventArgs : EventArgs
    {
        private readonly ArrayList indicesInView;
        private readonly int scrollPos;

        /// <summary>
        /// The indices of the rows currently in view.
        /// </summary>
        public ArrayList IndicesInView
        {
            get
            {
                return indicesInView;
            }
        }

        /// <summary>
        /// The scroll position of the list.
        /// </summary>
        public int ScrollPos
        {
            get
            {
                return scrollPos;
            }
        }

        /// <summary>
        /// Create an instance of the class with specified row indices and scroll position.
        /// </summary>
        /// <param name="indicesInView">The indices of the rows currently in view.</param>
        /// <param name="scrollPos">The scroll position of the list.</param>
        public ListScrollEventArgs(ArrayList indicesInView, int scrollPos)
        {
            this.indicesInView = indicesInView;
            this.scrollPos = scrollPos;
        }
    }

    /// <summary>
    /// ListControl represents a list based control.
    /// </summary>
    /// <remarks>A ListControl is a scrolled list of controls, all filling a specified width. ListControls are useful for viewing lists of controls.</remarks>
    public class ListControl : UserControl
    {
        private VScrollBarControl scrollBarControl1;

        /// <summary>
        /// Required designer variable.
        /// </summary>
        private readonly Container components = null;

        private int m_visibleRows = 0;
        private IListControlRowSource m_dataSource;
        private int m_rowHeight = 18;
        private int m_selectedIndex = -1;
        private readonly ArrayList m_controls = new ArrayList();

        /// <summary>
        /// Create an instance of the ListControl class.
        /// </summary>
        public ListControl()
        {
            // An empty collection source is set before InitializeComponent, so that
            // ReloadDataSource and OnSizeChanged never see a null source while the control is
            // being built.
            m_dataSource = new CollectionRowSource(this, new ArrayList());

            // This call is required by the Windows.Forms Designer.
            InitializeComponent();

            // Set sensible style flags.
            this.SetStyle(ControlStyles.DoubleBuffer, true);
            this.SetStyle(ControlStyles.UserPaint, true);
            this.SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            this.SetStyle(ControlStyles.ResizeRedraw, true);
            this.SetStyle(ControlStyles.SupportsTransparentBackColor, true);
            this.BackColor = Color.Transparent;

            // This builds rows for the current m_visibleRows, which is still zero at this point.
            // The visible rows are actually created on the first size change.
            ReloadDataSource();
        }

        /// <summary>
        /// Re-populate all the controls.
        /// </summary>
        public void Repopulate()
        {
            for (int i = 0; i < m_visibleRows; i++)
            {
                Repopulate(i);
            }
            this.Refresh();
        }

        /// <summary>
        /// Gets or sets the selected index. Change the selected index and repopulate.
        /// </summary>
        public int SelectedIndex
        {
            get
            {
                return m_selectedIndex;
            }
            set
            {
                // Setting the value repopulates every visible row, even when it has not changed.
                // No range check is made, and -1 means no row is selected.
                m_selectedIndex = value;
                this.Repopulate();
            }
        }

        /// <summary>
        /// Get the value of the scroll position.
        /// </summary>
        public int ScrollPos
        {
            get
            {
                return scrollBarControl1.ScrollPos;
            }
        }

        /// <summary>
        /// Gets or sets the height of each row.
        /// </summary>
        public int RowHeight
        {
            get
            {
                return m_rowHeight;
            }
            set
            {
                m_rowHeight = value;
                // All row controls are destroyed and rebuilt, but m_visibleRows is not
                // recalculated until the next size change.
                this.RecreateControls();
            }
        }

        /// <summary>
        /// Gets or sets the data source of the list.
        /// </summary>
        public IListControlRowSource DataSource
        {
            get
            {
                return this.m_dataSource;
            }
            set
            {
                this.m_dataSource = value;
                // The new source is not checked for null. The next call to CreateControl or Count
                // would throw on a null.
                this.ReloadDataSource();
            }
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">If set to 'true', then this method tidies managed resources.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code
        /// <summary>
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.scrollBarControl1 = new SyriFen.Controls.VScrollBarControl();
            this.SuspendLayout();
            // 
            // scrollBarControl1
            // 
            this.scrollBarControl1.BackColor = Color.Transparent;
            this.scrollBarControl1.DisableScrolling = false;
            this.scrollBarControl1.Dock = DockStyle.Right;
            this.scrollBarControl1.ItemCount = 0;
            this.scrollBarControl1.ItemsVisible = 0;
            this.scrollBarControl1.Location = new System.Drawing.Point(133, 0);
            this.scrollBarControl1.Name = "scrollBarControl1";
            this.scrollBarControl1.ScrollPos = 0;
            this.scrollBarControl1.Size = new System.Drawing.Size(17, 96);
            this.scrollBarControl1.TabIndex = 0;
            this.scrollBarControl1.ScrollTo += new System.EventHandler(this.scrollBarControl1_ScrollTo);
            // 
            // ListControl
            // 
            this.Controls.Add(this.scrollBarControl1);
            this.Name = "ListControl";
            this.Size = new System.Drawing.Size(150, 96);
            this.ResumeLayout(false);

        }
        #endregion

        /// <summary>
        /// OnSizeChanged overriden by child classes
        /// can be used by them to do things when
        /// their size changes.
        /// </summary>
        /// <param name="e">The event argument.</param>
        protected override void OnSizeChanged(EventArgs e)
        {
            // Integer division drops a partial row, so only whole rows get a control. With a
            // height of 96 and a row height of 18, five rows fit and the last 6 pixels stay empty.
            // A row height of zero throws DivideByZeroException here.
            int nFitRows = this.Height / m_rowHeight;

            // This runs before m_visibleRows is updated, so the old count is still the starting
            // point when controls are added or destroyed.
            AdjustControls(m_visibleRows, nFitRows);
            if (m_visibleRows != nFitRows)
            {
                m_visibleRows = nFitRows;
                scrollBarControl1.ItemsVisible = nFitRows;
            }

            foreach (Control control in m_controls)
            {
                // The 18 pixels leave room for the scroll bar, which the designer sizes at 17
                // wide. The same constant is used in AdjustControls and has to match it.
                control.Width = this.Width - 18;
            }

            base.OnSizeChanged(e);
        }

        protected override void OnRightToLeftChanged(EventArgs e)
        {
            if (this.RightToLeft == RightToLeft.Yes)
            {
                // In right-to-left layout the scroll bar moves to the left edge. Rows still start
                // at x = 0, so they keep the same width reduction.
                scrollBarControl1.Dock = DockStyle.Left;
            }
            else
            {
                scrollBarControl1.Dock = DockStyle.Right;
            }

            base.OnRightToLeftChanged (e);
        }

        /// <summary>
        /// Adjust the list of controls to a new count value.
        /// </summary>
        /// <param name="oldCount">The old number of controls.</param>
        /// <param name="newCount">The new number of controls.</param>
        private void AdjustControls (int oldCount, int newCount)
        {
            if (newCount > oldCount)
            {
                // Add in new controls.
                for (int i = oldCount; i < newCount; i++)
                {
                    Control control = m_dataSource.CreateControl(i);
                    // Row i is always placed at i times the row height. Rows are never scrolled by
                    // pixels: scrolling only changes which data index each row shows.
                    control.Location = new Point(0, i*m_rowHeight);
                    control.Size = new Size(this.Width - 18, m_rowHeight);
                    m_controls.Add(control);
                    // Repopulate reads m_controls[i], so the control has to be added to the list
                    // first.
                    Repopulate(i);
                    this.Controls.Add(control);
                }
            }
            else if (newCount < oldCount)
            {
                // Destroy extraneous controls.
                for (int i = newCount; i < oldCount; i++)
                {
                    // Each removed control goes back to the data source through DestroyControl. It
                    // is taken off the form first, so it is never destroyed while it is still a
                    // child.
                    Control control = (Control) m_controls[i];
                    this.Controls.Remove(control);
                    m_dataSource.DestroyControl(control);
                }
                // The range is removed only after the loop, because the loop indexes m_controls by
                // position.
                m_controls.RemoveRange(newCount, oldCount - newCount);
            }
        }

        private void Repopulate(int idx)
        {
            Control control = (Control) m_controls[idx];
            // The data index is the scroll offset plus the row slot. With ScrollPos 10, row slot 2
            // shows data item 12. PopulateControl gets indices even past Count, so it has to
            // handle them.
            m_dataSource.PopulateControl(control, scrollBarControl1.ScrollPos + idx);
        }

        private void scrollBarControl1_ScrollTo(object sender, EventArgs e)
        {
            try
            {
                this.Repopulate();
            }
            catch (Exception ex)
            {
                SyriFen.Application.Log.LogError("ListControl", "scrollBarControl1_ScrollTo", ex);
                // The error is logged and then thrown again, so callers still see the failure.
                throw;
            }
        }

        private void RecreateControls ()
        {
            // The row count is brought down to zero and then back up, so every row control is made
            // again by the current data source and row height.
            AdjustControls(m_visibleRows, 0);
            AdjustControls(0, m_visibleRows);
        }

        private void ReloadDataSource()
        {
            RecreateControls();
            // The scroll bar range is taken from Count only here. Items added to the source later
            // are not seen until the data source is set again.
            scrollBarControl1.ItemCount = m_dataSource.Count;
        }
    }
}

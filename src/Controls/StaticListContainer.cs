/*
 * A user control that wraps a ListContainer and keeps every ListRow in its own rows list. It
 * copies rows into the inner list's slots on demand: when the list allocates a slot, when it
 * scrolls, and when AddRow finds a free slot. The private RowCount setter keeps the inner list's
 * count equal to rows.Count. Inner list events are raised again as this control's events, each
 * guarded by the disposed flag, with exceptions logged and rethrown. Dispose(bool) and the
 * finalizer both end in DoDispose, which unhooks and disposes the inner list.
 */
namespace SyriFen.Controls
{
    using System;
    using System.Collections;
    using System.Drawing;
    using System.Windows.Forms;
    using System.ComponentModel;

    public class StaticListContainer : System.Windows.Forms.UserControl
    {
        #region Events
        public event SyriFen.Controls.ListContainer.ListEventHandler RowClick;

        public event SyriFen.Controls.ListContainer.ListEventHandler RowDoubleClick;

        public event SyriFen.Controls.ListContainer.ListEventHandler RowDragStart;

        /// <summary>
        /// Raised when the inner list reports a change of selected index.
        /// </summary>
        new public event EventHandler SelectedIndexChanged;

        /// <summary>
        /// Raised only when the inner list reports it is empty while this control contains focus.
        /// </summary>
        public event EventHandler ListEmpty;

        #endregion

        #region Properties

        /// <summary>
        /// The value lives on the inner list; this control keeps no copy.
        /// </summary>
        [Category("Appearance"),
        Description("Specifies the height for each row."),
        DefaultValue("18")]
        public int RowHeight
        {
            set
            {
                this.list.RowHeight = value;
            }
            get
            {
                return this.list.RowHeight;
            }
        }
        /// <summary>
        /// Passed straight through to the inner list.
        /// </summary>
        [Category("Behavior"),
        Description("Indicates if the list box is a drag source."),
        DefaultValue("true")]
        public bool IsDragSource
        {
            set
            {
                this.list.IsDragSource = value;
            }
            get
            {
                return this.list.IsDragSource;
            }
        }
        /// <summary>
        /// Passed straight through to the inner list, which applies the selection rules.
        /// </summary>
        [Category("Behavior"),
        Description("Indicates if the list box is to be single-select, mulit-select, or unselectable."),
        DefaultValue("RowSelection.Single")]
        public ListContainer.RowSelection SelectionMode
        {
            set
            {
                this.list.SelectionMode = value;
            }
            get
            {
                return this.list.SelectionMode;
            }
        }
        /// <summary>
        /// The setter records the value and forwards it to the inner list. For non-negative values
        /// it then scrolls the row into view: a row below the window becomes the last visible row
        /// (TopIndex 5, 10 visible rows, index 20 gives TopIndex 20+1-10 = 11), and a row above it
        /// becomes the top row. The getter reads the inner list, not the stored field.
        /// </summary>
        [Browsable(false)]
        public int SelectedIndex
        {
            set
            {
                this.selectedIndex = value;
                list.SelectedIndex = value;
                if (value < 0)
                    return;

                // Adjust scroller.
                if (this.selectedIndex < this.list.TopIndex)
                {
                    this.list.TopIndex = this.selectedIndex;
                }
                else if (this.selectedIndex >= this.list.TopIndex + this.list.RowsVisible)
                {
                    this.list.TopIndex = this.selectedIndex + 1 - this.list.RowsVisible;
                }
            }
            get 
            {
                return this.list.SelectedIndex;
            }
        }
        [Browsable(false)]
        public int[] SelectedIndices
        {
            get
            {
                return list.SelectedIndices;
            }
        }
        /// <summary>
        /// Counts all rows held here, not only those placed in slots.
        /// </summary>
        public int NumberOfRows
        {
            get
            {
                return this.rows.Count;
            }
        }
        #endregion

        #region Member Variables

        private ListContainer list;
        private readonly System.ComponentModel.Container components;
        /// <summary>
        /// The count last pushed to the inner list through RowCount.
        /// </summary>
        private int rowCount;
        /// <summary>
        /// Holds every row in display order; the inner list only holds those copied into its slots.
        /// </summary>
        private ArrayList rows = new ArrayList();
        /// <summary>
        /// The last value given to SelectedIndex; SelectRow acts only when it is not -1.
        /// </summary>
        private int		selectedIndex  = -1;

        #endregion

        public StaticListContainer()
        {
            // Must run first, because it creates list, which AttachToList and the lines after it
            // use.
            InitializeComponent();

            this.AttachToList();
            list.RowCount = this.rows.Count;
            list.TabStop = false;
            list.BackColor = this.BackColor;
            // Focus given to this control is passed on to the inner list.
            this.GotFocus += new EventHandler(OnGotFocus);
        }

        private void OnGotFocus(object sender, EventArgs e)
        {
            this.list.Focus();
        }
        #region Dispose
        /// <summary>
        /// Runs only when Dispose(bool) has not run, because that method suppresses finalization.
        /// </summary>
        ~StaticListContainer()
        {
            this.DoDispose();
        }
        #endregion

        #region Helper Properties

        /// <summary>
        /// Write-only: stores the count and pushes it to the inner list so both agree with rows.
        /// </summary>
        private int RowCount
        {
            set
            {
                this.rowCount = value;
                this.list.RowCount = this.rowCount;
            }
        }
        #endregion

        #region AttachDetach methods

        /// <summary>
        /// Every subscription here needs a matching removal in DetachFromList. Removing with a new
        /// delegate works because delegates compare equal by target and method.
        /// </summary>
        private void AttachToList()
        {
            list.RowAllocated += new ListContainer.ListRowAllocatedEventHandler(this.ListRowAllocated);
            list.RowDeallocated += new ListContainer.ListRowDeallocatedEventHandler(ListRowDeallocated);
            list.RowClick += new ListContainer.ListEventHandler(this.ListRowClick);
            list.RowDoubleClick += new ListContainer.ListEventHandler(this.ListRowDoubleClick);
            list.ListEmpty += new EventHandler(this.OnListEmpty);
            list.ScrollTo += new SyriFen.Controls.ListContainer.ListScrollEventHandler(this.ListScrollTo);
            list.RowDragStart += new ListContainer.ListEventHandler(this.ListRowDragStart);
            list.DragDrop += new DragEventHandler(this.ListDragDrop);
            list.DragEnter += new DragEventHandler(this.ListDragEnter);
            list.DragOver += new DragEventHandler(this.ListDragOver);
            list.SelectedIndexChanged += new EventHandler(this.ListSelectedIndexChanged);
        }
        private void DetachFromList()
        {
            list.RowAllocated -= new ListContainer.ListRowAllocatedEventHandler(this.ListRowAllocated);
            list.RowDeallocated -= new ListContainer.ListRowDeallocatedEventHandler(ListRowDeallocated);
            list.RowClick -= new ListContainer.ListEventHandler(this.ListRowClick);
            list.RowDoubleClick -= new ListContainer.ListEventHandler(this.ListRowDoubleClick);
            list.ListEmpty -= new EventHandler(this.OnListEmpty);
            list.ScrollTo -= new SyriFen.Controls.ListContainer.ListScrollEventHandler(this.ListScrollTo);
            list.RowDragStart -= new ListContainer.ListEventHandler(this.ListRowDragStart);
            list.DragDrop -= new DragEventHandler(this.ListDragDrop);
            list.DragEnter -= new DragEventHandler(this.ListDragEnter);
            list.DragOver -= new DragEventHandler(this.ListDragOver);
            list.SelectedIndexChanged -= new EventHandler(this.ListSelectedIndexChanged);
        }
        #endregion

        #region Dispose

        bool disposed = false;
        /// <summary>
        /// The list null check makes a second call skip the unhooking and disposal.
        /// </summary>
        private void DoDispose()
        {
            if( components != null )
            {
                components.Dispose();
            }
            if (this.list != null)
            {
                this.GotFocus -= new EventHandler(OnGotFocus);
                this.DetachFromList();

                this.list.Dispose();
                this.list = null;
            }
        }

        #endregion
        #region Event Handlers
        /// <summary>
        /// With no rows, the control leaves the tab order; AddRow puts it back.
        /// </summary>
        private void OnListEmpty(object sender, EventArgs e)
        {
            this.TabStop = false;
            if (this.ContainsFocus && this.ListEmpty != null)
                this.ListEmpty(this, EventArgs.Empty);
        }
        private void ListRowAllocated(object sender, ListRowAllocatedEventArgs e)
        {
            try
            {
                if (this.disposed)
                    return;

                if (this.rows.Count == 0)
                    return;
                // Fills the slot the inner list just allocated with the row of the same index;
                // slot indices outside rows stay empty.
                if (e.RowIndex < this.rows.Count && e.RowIndex >= 0)
                {
                    list.InsertRow(e.RowIndex, (ListRow) this.rows[e.RowIndex]);
                }
            }
            catch (Exception ex)
            {
                // Logs the error, then rethrows with `throw;`, which keeps the original stack
                // trace.
                SyriFen.Application.Log.LogError("StaticListContainer", "ListRowAllocated", ex);
                throw;
            }
        }
        private static void ListRowDeallocated(object sender, SyriFen.Controls.ListRowDeallocatedEventArgs e)
        {
        }
        /// <summary>
        /// Each On method is the one place its event is raised. It skips raising after disposal or
        /// when nothing is subscribed.
        /// </summary>
        private void OnRowClick(ListEventArgs e)
        {
            if (this.disposed)
                return;

            if (this.RowClick != null)
                this.RowClick(this, e);
        }
        private void OnRowDoubleClick(ListEventArgs e)
        {
            if (this.disposed)
                return;

            if (this.RowDoubleClick != null)
                this.RowDoubleClick(this, e);
        }
        private void OnRowDragStart(ListEventArgs e)
        {
            if (this.disposed)
                return;

            if (this.RowDragStart != null)
                this.RowDragStart(this, e);
        }
        private void OnSelectedIndexChanged(EventArgs e)
        {
            if (this.disposed)
                return;

            if (this.SelectedIndexChanged != null)
                this.SelectedIndexChanged(this, e);
        }

        /// <summary>
        /// Drag events from the inner list are raised again through this control's OnDragDrop,
        /// OnDragEnter and OnDragOver, so subscribers see this control as the sender.
        /// </summary>
        private void ListDragDrop(object sender, DragEventArgs e)
        {
            try
            {
                if (this.disposed)
                    return;

                this.OnDragDrop(e);
            }
            catch (Exception ex)
            {
                SyriFen.Application.Log.LogError("StaticListContainer", "ListDragDrop", ex);
                throw;
            }
        }
        private void ListDragEnter(object sender, DragEventArgs e)
        {
            if (this.disposed)
                return;

            this.OnDragEnter(e);
        }
        private void ListDragOver(object sender, DragEventArgs e)
        {
            try
            {
                if (this.disposed)
                    return;

                this.OnDragOver(e);
            }
            catch (Exception ex)
            {
                SyriFen.Application.Log.LogError("StaticListContainer", "ListDragOver", ex);
                throw;
            }
        }
        private void ListRowClick(object sender, ListEventArgs e)
        {
            try
            {
                if (this.disposed)
                    return;

                this.OnRowClick(e);
            }
            catch (Exception ex)
            {
                SyriFen.Application.Log.LogError("StaticListContainer", "ListRowClick", ex);
                throw;
            }
        }
        private void ListRowDoubleClick(object sender, ListEventArgs e)
        {
            try
            {
                if (this.disposed)
                    return;

                this.OnRowDoubleClick(e);
            }
            catch (Exception ex)
            {
                SyriFen.Application.Log.LogError("StaticListContainer", "ListRowDoubleClick", ex);
                throw;
            }
        }
        private void ListScrollTo(object sender, ListScrollEventArgs e)
        {
            try
            {
                if (this.disposed)
                    return;

                // Refreshes each slot now in view from rows. The loop stops at the first index
                // past the end of rows, so any indices listed after it are not refreshed.
                ArrayList aList = e.IndicesInView;
                for (int i=0; i<aList.Count; i++)
                {
                    if ((int) aList[i] >= rows.Count)
                        break;

                    list.ReplaceRow((int) aList[i], (ListRow) rows[(int) aList[i]]);
                }
            }
            catch (Exception ex)
            {
                SyriFen.Application.Log.LogError("StaticListContainer", "ListScrollTo", ex);
                throw;
            }
        }
        private void ListRowDragStart(object sender, ListEventArgs e)
        {
            try
            {
                if (this.disposed)
                    return;

                this.OnRowDragStart(e);
            }
            catch (Exception ex)
            {
                SyriFen.Application.Log.LogError("StaticListContainer", "ListRowDragStart", ex);
                throw;
            }
        }
        private void ListSelectedIndexChanged(object sender, EventArgs e)
        {
            try
            {
                if (this.disposed)
                    return;

                this.OnSelectedIndexChanged(e);
            }
            catch (Exception ex)
            {
                SyriFen.Application.Log.LogError("StaticListContainer", "ListSelectedIndexChanged", ex);
                throw;
            }
        }
        #endregion

        #region public methods
        public void ClearSelectedIndices()
        {
            list.ClearSelectedIndices();
        }
        /// <summary>
        /// Acts only when a selection was set through SelectedIndex and index is in range. It
        /// raises RowClick for that index without changing the inner list's selection itself.
        /// </summary>
        public void SelectRow(int index)
        {
            if (selectedIndex != -1 && index >= 0 && index < rows.Count)
                ListRowClick(this, new ListEventArgs(index));
        }
        /// <summary>
        /// Returns a new array, so changing the array does not change rows.
        /// </summary>
        public ListRow[] GetRows()
        {
            ListRow[] myRows = new ListRow[rows.Count];
            for (int i=0; i<rows.Count; i++)
            {
                myRows[i] = rows[i] as ListRow;
            }
            return myRows;
        }
        /// <summary>
        /// Uses a direct cast, so an index outside rows throws.
        /// </summary>
        public ListRow GetRow(int index)
        {
            return (ListRow) this.rows[index];
        }
        public void AddRow(ListRow row)
        {
            this.rows.Add(row);
            this.RowCount = this.rows.Count;
            // A list that has rows can be tabbed to again.
            this.TabStop = true;

            // Places the row in the first free slot at once. With no free slot, the row appears
            // later through ListRowAllocated or ListScrollTo.
            int[] iAvailableSlots = list.GetAvailableRowSlots();
            if (iAvailableSlots.Length == 0)
                return;

            list.InsertRow(iAvailableSlots[0], row);
        }
        /// <summary>
        /// Clears the stored rows and the inner list's contents together.
        /// </summary>
        public void Reset()
        {
            this.rows.Clear();
            list.Reset();
        }
        /// <summary>
        /// Removes and returns the last row. The inner list drops a slot only while all rows fit in
        /// its visible slots, which is checked before the removal. On an empty list, the index -1
        /// makes the ArrayList indexer throw.
        /// </summary>
        public ListRow RemoveRow()
        {
            if (this.rows.Count <= list.RowsVisible)
            {
                list.RemoveRow();
            }

            // Captured before the removal so the selection can be compared with the old last
            // index.
            int[] iSelections = list.SelectedIndices;

            ListRow row = (ListRow) this.rows[this.rows.Count - 1];
            this.rows.RemoveAt(this.rows.Count - 1);
            // If the only selected row was the one removed, selection moves to the new last row:
            // with 5 rows and index 4 selected, index 3 becomes selected.
            if (iSelections.Length == 1 && iSelections[0] == this.rows.Count && this.rows.Count > 0)
            {
                list.SelectedIndex = this.rows.Count - 1;
            }
            this.RowCount = this.rows.Count;
            return row;
        }

        /// <summary>
        /// Adds the rows in array order, each one through AddRow.
        /// </summary>
        public void AddRows(ListRow[] aRows)
        {
            for (int i=0; i<aRows.Length; i++)
            {
                this.AddRow(aRows[i]);
            }
        }
        #endregion

        protected override void Dispose( bool disposing )
        {
            // Set before teardown so event handlers fired while disposing return early.
            this.disposed = true;
            this.DoDispose();
            base.Dispose (disposing);
            // Keeps the finalizer from running DoDispose again.
            GC.SuppressFinalize(this);
        }

        public override bool AllowDrop
        {
            get
            {
                return base.AllowDrop;
            }
            // Also set on the inner list, whose drag events are the ones forwarded here.
            set
            {
                base.AllowDrop = value;
                list.AllowDrop = value;
            }
        }
        #region InitializeComponent
        /// <summary>
        /// Creates the inner list docked to fill the control, with multi-row selection, 18-pixel
        /// rows, grid lines, and dragging rows out turned off.
        /// </summary>
        private void InitializeComponent()
        {
            this.list = new SyriFen.Controls.ListContainer();
            this.SuspendLayout();
            // 
            // list
            // 
            this.list.AllowDrop = true;
            this.list.Dock = System.Windows.Forms.DockStyle.Fill;
            this.list.GridLines = true;
            this.list.IsDragSource = false;
            this.list.Location = new System.Drawing.Point(0, 0);
            this.list.Name = "list";
            this.list.RowHeight = 18;
            this.list.SelectedIndex = -1;
            this.list.SelectionMode = SyriFen.Controls.ListContainer.RowSelection.Multi;
            this.list.Size = new System.Drawing.Size(150, 150);
            this.list.TabIndex = 0;
            this.list.TabStop = false;
            this.list.Text = "listContainer1";
            this.list.TopIndex = 0;
            // 
            // StaticListContainer
            // 
            this.Controls.Add(this.list);
            this.Name = "StaticListContainer";
            this.ResumeLayout(false);

        }
        #endregion
    }
}

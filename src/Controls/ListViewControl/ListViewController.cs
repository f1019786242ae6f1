/*
 * An abstract controller that holds the selection, focus and scroll state for one list view. A
 * SelectionManager stores selection and focus as primary keys, which are turned back into rows
 * through the derived GetRowFromId. The derived row getters fill in rows and then call the base
 * versions, which sync each row's IsSelected and IsFocused flags. Public mutators run a private
 * handler that updates the selector, focusedIndex and cachedFocusedRow and raises events, then
 * call UpdateView to repaint. Scroll events only record scrollPos; the Application.Idle handler
 * later applies it to TopRow.
 */
using System;
using System.Windows.Forms;
using System.Collections.Generic;

namespace SyriFen.Controls.ListViewControl
{
    public abstract class ListViewController : IListViewController, IDisposable
	{
        /// <summary>
        /// Stores the selected and focused rows as primary-key strings, not as row objects.
        /// </summary>
        readonly SelectionManager rowSelector;
		private ListViewEventMonitor listViewEventMonitor;
		private IListView view;
		/// <summary>
		/// Set by the select handlers. GetFocused returns it before asking the selector, and
		/// clearing the selection resets it to null.
		/// </summary>
		private IRowData cachedFocusedRow = null;
		/// <summary>
		/// topIndex is the first visible row; scrollPos is the latest scrollbar value, which is
		/// copied into topIndex on idle.
		/// </summary>
		private int topIndex = 0, scrollPos = 0;
		/// <summary>
		/// -1 means no row is focused, which makes AdjustSelected return at once.
		/// </summary>
		private int focusedIndex = -1;
        /// <summary>
        /// When false, UpdateView skips both AdjustSelected and the repaint; it is changed under
        /// the same lock UpdateView takes.
        /// </summary>
        private bool update = true;

        #region Public Abstract RowCount and IndexOf
        public abstract int RowCount
		{
			get;
        }
		public abstract int IndexOf(IRowData row);
        #endregion

        /// <summary>
        /// ListViewController constructor.
        /// </summary>
        public ListViewController()
		{
			listViewEventMonitor = new ListViewEventMonitor(this);
			rowSelector = new SelectionManager(this);

			// Application.Idle is a static event, so it keeps this controller reachable until
			// Dispose removes the handler.
			System.Windows.Forms.Application.Idle += new EventHandler(ApplicationIdleHandler);
        }

		#region Protected properties, methods, and events

		/// <summary>
		/// View object associated with this controller.
		/// </summary>
		protected IListView View
		{
			get {return view;}
        }
		/// <summary>
		/// Remove any Focused/Active object.
		/// </summary>
		protected void ClearCache()
		{
			cachedFocusedRow = null;
        }

		#endregion


		/// <summary>
		/// Adjust selected indices.
		/// </summary>
		private void AdjustSelected() 
		{
			// NOTE: This makes sure that the ListViewController is focused on a row.

			// No row has been focused
			if(focusedIndex == -1)
				return;

			// There are no rows
			if(RowCount == 0) 
			{
				// Clears selection and focus and raises both change events, because a focused
				// index cannot point at any row.
				ClearSelectedHandler();
				return;
			}

			// Variable that will hold the currently focused row
			IRowData focusedRow = null;

			// If there is no focused row
            if (GetRowFromId(rowSelector.GetFocused(), ref focusedRow) == false)
            {
                // Get the most appropriate row, given the focusedIndex
                this.FocusMostAppropriateRow(focusedIndex);
            }
        }


        #region Private Event handlers

        private void ViewScrollHandler(object sender, ScrollEventArgs e)
		{
			// Only records the position; ApplicationIdleHandler applies it to TopRow on the next
			// idle pass.
			scrollPos = e.NewValue;
		}
		private void ApplicationIdleHandler(object sender, EventArgs e)
		{
			// Mono raises Idle on every thread's message loop; the view is updated only on its own.
			if (view != null && view.Control.InvokeRequired)
				return;
			// Update Current TopRow with scrollbar pos.
			if (this.TopRow == scrollPos)
				return;
			// Goes through the TopRow setter, which repaints through UpdateView.
			this.TopRow = scrollPos;
        }
        #endregion

        #region Public ListViewController Properties
        public virtual int TopRow
		{
			get {return topIndex;}
			set 
			{
				// Setting the same value again skips the repaint.
				if(topIndex != value)
				{
					topIndex = value;
					this.UpdateView();
				}
			}
        }

		public SelectionMode SelectionMode
		{
			get 
			{
				// Reports None once Dispose has dropped the event monitor, and setting the value
				// then is ignored.
				return listViewEventMonitor == null ? SelectionMode.None : listViewEventMonitor.SelectionMode;
			}
			set 
			{
				if(listViewEventMonitor != null)
					listViewEventMonitor.SelectionMode = value;
			}
        }
		#endregion


		#region Public ListViewController Methods
		public int GetIndexOfFocusedRow()
		{
			// Prefers the cached row. Otherwise it resolves the selector's focused id, so with no
			// focused row IndexOf receives null.
			if(cachedFocusedRow != null)
				return IndexOf(cachedFocusedRow);
			return IndexOf(this.GetFocused());
        }
		/// <summary>
		/// Puts focus back on the cached row. If nothing is focused yet and rows exist, it selects
		/// the row at topIndex, which also makes that row the cached focused row and repaints.
		/// </summary>
		public void RestoreFocus()
		{
			// If there is a cached focused row, set the focus to it
			if(cachedFocusedRow != null)
				SetFocused(cachedFocusedRow);

			// If there is no focused row, and there is one or more rows in the 
			// controller
			if(this.GetFocused() == null && this.RowCount > 0)
			{
				IRowData row = null;

				// If we can get the top row
				if(this.GetRowAt(topIndex, ref row) == true)
					// Select the row
					Select(row);
		    }
		}
		/// <summary>
		/// Clamps index into 0..RowCount-1 (7 with 5 rows becomes 4, -2 becomes 0), then focuses
		/// and selects that row. It calls the handlers rather than SetFocused and Select, so no
		/// UpdateView runs; AdjustSelected calls it from inside UpdateView.
		/// </summary>
		public void FocusMostAppropriateRow(int index)
		{

			if(this.RowCount > 0)
			{
                // Make sure the row index given is in range
				index = Math.Max(Math.Min(index,this.RowCount-1),0);

				IRowData row = null;

                // If we were able to get a valid row
				if(this.GetRowAt(index, ref row) == true)
				{
                    // Set it to the focused row
					SetFocusedHandler(row);
                    // Mark the row as selected
                    SelectHandler(row);
				}
			}
        }

        /// <summary>
        /// The base step for a derived GetRowsAt, which must already have filled rows. Each row's
        /// IsSelected and IsFocused are written only where they differ from the selector. It
        /// returns false only for a null array.
        /// </summary>
        public virtual bool GetRowsAt(int index, int count, ref IRowData[] rows)
        {
            if (rows == null) { return false; }

            foreach (IRowData row in rows)
            {
                if (row.IsSelected != rowSelector.IsSelected(row))
                {
                    row.IsSelected = rowSelector.IsSelected(row);
                }
                if (row.IsFocused != rowSelector.IsFocused(row))
                {
                    row.IsFocused = rowSelector.IsFocused(row);
                }
            }

            return true;
        }

        /// <summary>
        /// The base step for a derived GetRowAt. A null row means the lookup failed and returns
        /// false; otherwise the row's flags are brought in line with the selector.
        /// </summary>
        public virtual bool GetRowAt(int index, ref IRowData row)
        {
            if (row == null) { return false; }

            if (row.IsSelected != rowSelector.IsSelected(row))
            {
                row.IsSelected = rowSelector.IsSelected(row);
            }
            if (row.IsFocused != rowSelector.IsFocused(row))
            {
                row.IsFocused = rowSelector.IsFocused(row);
            }

            return true;
        }
        /// <summary>
        /// Does the same sync as GetRowAt; the derived override looks up the row by id first.
        /// </summary>
        public virtual bool GetRowFromId(string id, ref IRowData row)
        {
            if (row == null) { return false; }

            if (row.IsSelected != rowSelector.IsSelected(row))
            {
                row.IsSelected = rowSelector.IsSelected(row);
            }
            if (row.IsFocused != rowSelector.IsFocused(row))
            {
                row.IsFocused = rowSelector.IsFocused(row);
            }

            return true;
        }

        public virtual void UpdateView()
        {
            // The lock orders this call with DisableViewUpdates and EnableViewUpdates. C# locks
            // are re-entrant, so a nested UpdateView on the same thread does not block.
            lock (this)
            {
                if (view != null && update)
                {
                    // Attempt to adjust selected
                    this.AdjustSelected();

                    // Update the view
                    view.UpdateView();
                }
            }
        }


        /// <summary>
        /// Replaces the whole selection with this one row, then repaints.
        /// </summary>
        public virtual void Select(IRowData row)
		{
			SelectHandler(row);
			this.UpdateView();
        }
		public virtual void AppendToSelected(IRowData row, bool deSelectSelected)
		{
			AppendToSelectedHandler(row, deSelectSelected);
			this.UpdateView();
        }
		public virtual void SelectTo(IRowData row, bool clearSelected)
		{
			// The wait cursor stays up through the handler and the repaint, then goes back to the
			// arrow.
			Cursor.Current = Cursors.WaitCursor;
			SelectToHandler(row, clearSelected);
			this.UpdateView();
			Cursor.Current = Cursors.Arrow;
        }
		/// <summary>
		/// Unlike the other mutators, this does not call UpdateView, so SelectHandler can call it
		/// in the middle of a change without a repaint.
		/// </summary>
		public virtual void ClearSelected()
		{
			ClearSelectedHandler();
        }

		public virtual void SetFocused(IRowData row)
		{
			SetFocusedHandler(row);
			this.UpdateView();
        }
		public virtual void ClearFocused()
		{
			ClearFocusedHandler();
			this.UpdateView();
        }

		/// <summary>
		/// Returns the cached row when one is set. Otherwise it resolves the selector's focused id
		/// and gives null when no row matches.
		/// </summary>
		public virtual IRowData GetFocused()
		{
			if(cachedFocusedRow == null)
			{
				IRowData row = null;
				this.GetRowFromId(rowSelector.GetFocused(), ref row);

				return row;
			}
			return cachedFocusedRow;
        }
		public virtual string[] GetSelected()
		{
			return rowSelector.GetSelected();
        }

        /// <summary>
        /// Ids that no longer resolve to a row are skipped, so this list can be shorter than
        /// GetSelected.
        /// </summary>
        public virtual List<IRowData> GetSelectedRows()
        {
            List<IRowData> selectedRows = new List<IRowData>();

            foreach (string primaryKey in rowSelector.GetSelected())
            {
                IRowData row = null;
                if (this.GetRowFromId(primaryKey, ref row))
                    selectedRows.Add(row);
            }

            return selectedRows;
        }

		/// <summary>
		/// Unhooks the scroll handler from the previous view before attaching the new one, so only
		/// the current view drives scrollPos. The new view gets a back reference to this
		/// controller, and the event monitor is redirected to it.
		/// </summary>
		public virtual void AddView(IListView aView)
		{
			if(view != null)
				view.Scroll -= new ScrollEventHandler(ViewScrollHandler);

			aView.Controller = this;
			aView.Scroll += new ScrollEventHandler(ViewScrollHandler);

			// Hook the window procedure to the View.
			listViewEventMonitor.View = aView;

			// Keep refrence of the current view.
			view = aView;
        }
		#endregion


		#region Internal Event Invokation

		// On selection event.
		protected virtual void OnSelectedRowsChanged(object sender, EventArgs e)
		{
			// Every selection handler raises this with the controller as the sender.
			if(this.SelectedRowsChanged != null)
				this.SelectedRowsChanged(sender, e);
		}
		protected virtual void OnFocusedRowChanged(object sender, EventArgs e)
		{
			if(this.FocusedRowChanged != null)
				this.FocusedRowChanged(sender, e);
		}

		#endregion

		#region Internal Selection Handlers

		/// <summary>
		/// Clearing first makes this a single-row selection. ClearSelected also wipes focus and the
		/// cache, and focusedIndex and the cache are then set again from row.
		/// </summary>
		private void SelectHandler(IRowData row)
		{
			this.ClearSelected();
			rowSelector.Select(row);
			focusedIndex = this.IndexOf(row);
			cachedFocusedRow = row;

			if(view != null)
			{
				// Keeps the row visible: a row at or past the second-to-last visible slot scrolls
				// so it lands in that slot. With topIndex 0, 10 visible rows and focusedIndex 9,
				// topIndex becomes max(0, 9-10+2) = 1. A row above the window becomes the top row.
				if(focusedIndex >= topIndex + (view.RowsVisible - 1))
					topIndex = Math.Max(0, focusedIndex - view.RowsVisible + 2);
				else if(focusedIndex < topIndex)
					topIndex = focusedIndex;
				// Syncing scrollPos stops the idle handler from moving TopRow back to the old
				// scrollbar value.
				scrollPos = topIndex;
			}
			this.OnSelectedRowsChanged(this, EventArgs.Empty);
        }
		/// <summary>
		/// Keeps the existing selection and, unlike SelectHandler, leaves topIndex untouched.
		/// </summary>
		private void AppendToSelectedHandler(IRowData row, bool deSelectSelected)
		{
			rowSelector.AppendToSelected(row, deSelectSelected);
			focusedIndex = this.IndexOf(row);
			cachedFocusedRow = row;

			this.OnSelectedRowsChanged(this, EventArgs.Empty);
        }
		private void SelectToHandler(IRowData row, bool clearSelected)
		{
			// The selector works out the range; topIndex is left untouched here as well.
			rowSelector.SelectTo(row, clearSelected);
			focusedIndex = this.IndexOf(row);
			cachedFocusedRow = row;
			this.OnSelectedRowsChanged(this, EventArgs.Empty);
        }
		/// <summary>
		/// Moves the focus without changing the selection or cachedFocusedRow.
		/// </summary>
		private void SetFocusedHandler(IRowData row)
		{
			rowSelector.SetFocused(row);
			focusedIndex = this.IndexOf(row);
			this.OnFocusedRowChanged(this, EventArgs.Empty);
        }
		/// <summary>
		/// Clears the focus too, so FocusedRowChanged fires before SelectedRowsChanged.
		/// </summary>
		private void ClearSelectedHandler()
		{
			rowSelector.ClearSelected();
			cachedFocusedRow = null;
			this.ClearFocusedHandler();
			this.OnSelectedRowsChanged(this, EventArgs.Empty);
        }
		private void ClearFocusedHandler()
		{
			rowSelector.ClearFocused();
			// Resetting to -1 makes AdjustSelected stop re-focusing a row.
			focusedIndex = -1;
			this.OnFocusedRowChanged(this, EventArgs.Empty);
		}

        #endregion

        /// <summary>
        /// Detach all hooked events.
        /// </summary>
        public virtual void Dispose()
        {
            // The disposed flag turns repeated Dispose calls into no-ops.
            if (!disposed)
            {
                disposed = true;
                System.Windows.Forms.Application.Idle -= new EventHandler(ApplicationIdleHandler);


                if (listViewEventMonitor != null)
                    listViewEventMonitor.Dispose();

                listViewEventMonitor = null;
                if (view != null)
                    view.Scroll -= new ScrollEventHandler(ViewScrollHandler);

                // Also disposes the attached view's control, so the view goes away together with
                // its controller.
                if (view != null && view.Control != null)
                    view.Control.Dispose();

                view = null;
                GC.SuppressFinalize(this);
            }
        }

        bool disposed = false;

        /// <summary>
        /// While updates are disabled, state changes still happen but nothing is repainted;
        /// EnableViewUpdates does not repaint by itself.
        /// </summary>
        public void DisableViewUpdates()
        {
            lock (this)
            {
                this.update = false;
            }
        }

        public void EnableViewUpdates()
        {
            lock (this)
            {
                this.update = true;
            }
        }

        #region public events

        // Events
        public event EventHandler SelectedRowsChanged;
        public event EventHandler FocusedRowChanged;

        #endregion
    }
}

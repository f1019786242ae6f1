using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using SyriFen.Application;
using SyriFen.Controls.Library;
using System.Collections.Generic;

namespace SyriFen.Controls
{
	/// <summary>
	/// A scrollable container of list rows.
	/// </summary>
	public class ListContainer : Control
	{
		#region Constructor

		///
		public ListContainer()
		{
			//
			// Required for Win Forms support
			//
			InitializeComponent();

			//
			// Configure style properties and properties defined in base controls.
			//
			SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.SupportsTransparentBackColor | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);
			this.AllowDrop = true;

			// Necessary for Control base
			scrollBar.ItemCount = 20;
			Size = new Size(150, rowHeight);

			// Reset the state variables.
			TopIndex = 0;
			this.TabStop = false;

			// Calculate the number of rows that can be visible given the allotted space.
			visibleRows = GetVisibleRowCount(Height, rowHeight);
			// Make sure the scrollbar is updated.
			scrollBar.ItemsVisible = visibleRows;

			scrollTimer.Tick += new EventHandler(ScrollTimerTick);
			selectedIndexManager.SelectedIndexChanged += new EventHandler(selectedIndexManagerSelectedIndexChanged);
			GotFocus += new EventHandler(OnFocusChanged);
			LostFocus += new EventHandler(OnFocusChanged);

			// Initialize the underlying control structures.
			CreateRowRects();
		}

		#endregion

		#region Destructor

		///
		~ListContainer()
		{
			// We want to do the proper cleanup even if Close or Dispose is not called on the form.
			Dispose(false);
		}

		#endregion

		#region Event Handlers

		///
		public event ListRowAllocatedEventHandler RowAllocated;

		///
		public event ListRowDeallocatedEventHandler RowDeallocated;

		///
		public event ListScrollEventHandler ScrollTo;

		///
		public event EventHandler SelectedIndexChanged;

		///
		public event ListEventHandler RowClick;

		///
		public event ListEventHandler RowDoubleClick;

		///
		public event ListEventHandler RowDragStart;

		///
		public event EventHandler ListEmpty;

		///
		public void OnFocusChanged(object sender, EventArgs e)
		{
			// only when the list still has rows
			if (disposed == false && this.Rows.Length > 0)
			{
				// when there are rows, and no selection, select the top row.
				if (this.SelectedIndex == -1)
				{
					this.SelectedIndex = this.TopIndex;
					this.GetRowAt(this.TopIndex).Select();
				}
				
				// update the list's appearance
				Invalidate(true);
				Update();
			}
		}

		#endregion

		#region Properties

		///
		[Browsable(false)]
		public int SelectedIndex
		{
			get {return selectedIndexManager.SelectedIndex;}
			set 
			{
				if (selectionMode == RowSelection.None)
					return;
                // In single mode the old selection is dropped silently. The assignment below
                // raises the change event once.
                if (selectionMode == RowSelection.Single)
					selectedIndexManager.ClearSelected(false);
				// Only scroll when the new index is off screen and not already selected. The
				// target is centred where possible. Example: value 30 with 10 visible rows gives
				// TopIndex 25.
				if (value < TopIndex || value >= TopIndex + visibleRows)
					if (!selectedIndexManager.IsIndexSelected(value))
						if (value >= 0 )
							if (value - visibleRows/2 >= 0)
								TopIndex = value - visibleRows/2;
							else
								TopIndex = value;
				selectedIndexManager.SelectedIndex = value;
				cursorIndex = value;
				Invalidate();
			}
		}

		///
		[
		Category("Behavior"),
		Description("Indicates if the list box is a drag source."),
		DefaultValue("true"),
		]	
		public bool IsDragSource
		{
			get {return isDragSource;}
			set {isDragSource = value;}
		}

		///
		[
		Category("Behavior"),
		Description("Indicates if the list box is to be single-select, mulit-select, or unselectable."),
		DefaultValue("RowSelection.Single")
		]
		public RowSelection SelectionMode
		{
			get{return selectionMode;}
			set {selectionMode = value;}
		}

		///
		[
		Category("Appearance"),
		Description("Specifies the height for each row."),
		DefaultValue("18")
		]
		public int RowHeight
		{
			get{return rowHeight;}
			set 
			{
				if (value < 1)
					rowHeight = 1;
				else
					rowHeight = value;
				OnResize(EventArgs.Empty);
			}
		}

		///
		[Browsable(false)]
		public int[] SelectedIndices
		{
			get {return selectedIndexManager.SelectedIndices;}
		}

		///
		[Browsable(false)]
		public int TopIndex
		{
			get {return topIndex;}
			set 
			{
				topIndex = value;
				scrollBar.ScrollPos = value;
			}
		}

		///
		[
		Category("Behavior"),
		Description("Specifies wether to show grid lines or not."),
		DefaultValue(false)
		]
		public bool GridLines
		{
			get {return gridLines;}
			set
			{
				gridLines = value;
				if(GridLines)
					gridLineHeight = 1;
				else
					gridLineHeight = 0;

				Invalidate(ClientRectangle);
			}
		}

		///
		[Browsable(false)]
		public ListRow[] Rows
		{
			get 
			{
				ListRow[] retVal = new ListRow[rows.Count];
				rows.CopyTo(0, retVal, 0, rows.Count);
				return retVal;
			}
		}

		///
		[Browsable(false)]
		public int RowsVisible
		{
			get{return visibleRows;}
		}

		///
		[
		Category("Data"),
		Description("Sets or gets the the number of rows in the collection."),
		DefaultValue(20),
		]
		public int RowCount
		{
			get{return scrollBar.ItemCount;}
			set {SetRowCount(value);}
		}

		#endregion

		#region Fields

		/// <summary>
		/// Holds only the rows that are currently realized. Slot 0 is always the row at TopIndex,
		/// so list index = TopIndex + position in this collection.
		/// </summary>
		List<ListRow> rows = new List<ListRow>();
		readonly ArrayList rowRects = new ArrayList();

		/// <summary>
		/// Pixel gap drawn between rows. It is 1 when grid lines are on and 0 when off, and it
		/// feeds the row-count and hit-rectangle arithmetic.
		/// </summary>
		int gridLineHeight = 1;
		bool gridLines = true;

		/// <summary>
		/// Default row height in pixels; the RowHeight setter clamps any value below 1 up to 1.
		/// </summary>
		int rowHeight = 18;

		/// <summary>
		/// Absolute list index of the keyboard/drag cursor. -1 means no cursor, and keyboard
		/// navigation is then passed to the base class.
		/// </summary>
		int cursorIndex = -1;
		RowSelection selectionMode = RowSelection.Single;
		readonly SelectedIndicesManager selectedIndexManager = new SelectedIndicesManager();

		System.Windows.Forms.Timer scrollTimer = new System.Windows.Forms.Timer();

		int previousHitRow = -1;
		readonly int scrollTimerInterval = 300;
		#endregion

		#region Enums

		///
		public enum RowSelection
		{
			///
			None,

			///
			Single,

			///
			Multi
		}

		#endregion

		#region Public Methods

		///
		public void Reset()
		{
			// Allow the list, after re-populating, to always start show the
			// first index at the top.
			selectedIndexManager.ClearSelected(true);
			TopIndex = 0;
			RowCount = 0;
			// Each row is detached and hidden before the host is told it was released, so a
			// released row raises no more events into this list.
			for(int i = 0; i < rows.Count; i++)
			{
				ListRow row = rows[i];
				DetachFromRow(row);
				row.Hide();
				OnRowDeallocated(row);
			}
			rows.RemoveRange(0, rows.Count);
			if(rows.Count == 0)
				if(ListEmpty != null) 
					ListEmpty(this, EventArgs.Empty);

		}

		///
		public ListRow RemoveRow()
		{
			// Remove the last row from the row collection and detach the event handlers 
			// and hide the row from view.
			int rowIndex = rows.Count - 1;
			// Always removes the last realized row. It throws when there are no rows.
			ListRow row = rows[rowIndex];
			rows.RemoveAt(rowIndex);
			DetachFromRow(row);
			row.Hide();

			// This line needs explanation.  This is a bit hard to set up.
			// Say there are 20 rows in a list box that looks like:

			// Row index	Visible index
			// 0			0				<--- TopIndex = 0
			// 1			1
			// 2			2
			// ... etc
			// 18			18
			// 19			19

			// Now when you remove a row from a database view that has rows 0-19
			// it removes the last row of the displayed list that is shown on the screen.

			// So the way you remove a row for this set of data is to simply do what we did
			// above.  Delete the last row in the row collection and unwire it from the list.

			// Row index	Visible index
			// 0			0				<--- TopIndex = 0
			// 1			1
			// 2			2
			// ... etc
			// 18			18
			if (selectedIndexManager.SelectedIndices.Length > 1)
			{
				if (selectedIndexManager.IsIndexSelected(rowIndex + TopIndex))
				{
					selectedIndexManager.RemoveSelected(rowIndex + TopIndex);
				}
			}
			else if (SelectedIndex - TopIndex == rows.Count)
			{
				// Ah! But this is a bit different.  When you remove a row from the view, you
				// will almost ALWAYS have a selected index that is one that won't exist. In 
				// the case above, once there are 19 rows in the rowCollection and there is
				// only index 0-18, if the selected index was 19, it has to be moved to index 
				// 18. So, clear the selected indices, set the selected index so that the 
				// selected index moves to rowCount - 1 + TopIndex.

				// Row index	Visible index
				// 0			0				<--- TopIndex = 0
				// 1			1
				// 2			2
				// ... etc
				// 18			18
				selectedIndexManager.ClearSelected(true);
				selectedIndexManager.SelectedIndex = rows.Count - 1 + TopIndex;
			}

			OnRowDeallocated(row);
			// The host is notified of the release before ListEmpty is raised.
			if(rows.Count == 0)
				if(ListEmpty != null) 
					ListEmpty(this, EventArgs.Empty);
			return row;
		}

		///
		public void AddRows(ListRow[] aRows)
		{
			for(int i = 0; i < aRows.Length; i++)
				AddRow(aRows[i]);
		}

		///
		public void AddRow(ListRow row)
		{
			// The row is appended after the last realized slot, in absolute list coordinates.
			// InsertRow subtracts TopIndex again.
			InsertRow(rows.Count + topIndex, row);
		}

		///
		public void InsertRow(int rowIndex, ListRow row)
		{
			// get the real position within the rows (the parameter is based on the whole list).
			int realRowIndex = rowIndex - TopIndex;
			if (row != null)
			{
				row.MouseDown += new MouseEventHandler(RowOnMouseDown);
				row.MouseUp += new MouseEventHandler(RowOnMouseUp);
				row.MouseMove += new MouseEventHandler(RowOnMouseMove);
				row.Click += new EventHandler(ListRowClick);
				row.DoubleClick += new EventHandler(ListRowDoubleClick);
				row.DragOver += new DragEventHandler(RowOnDragOver);
				row.DragLeave += new EventHandler(RowOnDragLeave);
				row.DragDrop += new DragEventHandler(RowOnDragDrop);

				rows.Insert(realRowIndex, row);

				// Rows are narrowed to leave room for the scroll bar plus a 1-pixel margin. The
				// width is skipped while the control is still narrower than the bar.
				if (Width > scrollBar.Width)
					row.Resize(new Size(Width - scrollBar.Width - 1, RowHeight));

				IListRowItem[] items = row.Items;
				for(int i = 0; i < items.Length; i++)
				{
					// Item controls are parented directly to this container and kept out of the
					// tab order, so focus and keys stay with the list.
					items[i].ItemControl.Parent = this;
					items[i].ItemControl.TabStop = false;
				}
			}
		}

		///
		public void ReplaceRows(int rowIndex, ListRow[] aRows)
		{
			for(int i = 0; i < aRows.Length; i++)
				ReplaceRow(rowIndex + i, aRows[i]);
		}
		///
		public void ReplaceRow(int rowIndex, ListRow row)
		{
			// The old row is detached before the new one is inserted at the same slot, so the slot
			// count is unchanged afterwards.
			int realRowIndex = rowIndex - topIndex;

			// Remove the row
			ListRow removedRow = rows[realRowIndex];
			rows.RemoveAt(realRowIndex);
			DetachFromRow(removedRow);
			removedRow.Hide();

			// Use the InsertRow method
			InsertRow(rowIndex, row);
		}

		///
		public ListRow GetRowAt(int rowIndex)
		{
			// Absolute index. It throws if the row is not currently realized.
			return rows[rowIndex - TopIndex];
		}

		///
		public void ClearSelectedIndices()
		{
			cursorIndex = -1;
			selectedIndexManager.ClearSelected(true);
			Invalidate();
		}

		///
		public bool IsRowVisible(int rowIndex)
		{
			if (rowIndex < 0)
				return false;
			if (rowIndex - TopIndex >= 0 && rowIndex - TopIndex < visibleRows)
				return true;
			return false;
		}

		///
		public int[] GetFilledRowSlots()
		{
			int[] retVal = new int[rows.Count];
			for (int i = 0; i < rows.Count; i++)
			{
				retVal[i] = i + TopIndex;
			}
			return retVal;
		}

		///
		public int[] GetAvailableRowSlots()
		{
			int rowCount = visibleRows - rows.Count;

			if (rowCount <= 0)
				return new int[]{};

			int[] retVal = new int[rowCount];
			int slotIndex = 0;
			for (int i = rows.Count; i < visibleRows; i++)
			{
				retVal[slotIndex] = i + TopIndex;
				slotIndex++;
			}
			return retVal;
		}
		///
		public ListRow GetRowAt(Point screenCoordinate)
		{
			Point p = PointToClient(screenCoordinate);
			int hitRow = GetHitRow(p);
			if (hitRow >= 0 && hitRow < rows.Count)
				return GetRowAt(hitRow + topIndex);
			else
				return null;
		}
		#endregion

		#region Implementation

		[System.Diagnostics.Conditional("DEBUG")]
		void ValidateDataStructures()
		{
		}

		// functions to attach/detach our event handlers to rows.
		void DetachFromRow(ListRow row)
		{
			row.MouseDown -= new MouseEventHandler(RowOnMouseDown);
			row.MouseUp -= new MouseEventHandler(RowOnMouseUp);
			row.MouseMove -= new MouseEventHandler(RowOnMouseMove);
			row.Click -= new EventHandler(ListRowClick);
			row.DoubleClick -= new EventHandler(ListRowDoubleClick);
			row.DragOver -= new DragEventHandler(RowOnDragOver);
			row.DragLeave -= new EventHandler(RowOnDragLeave);
			row.DragDrop -= new DragEventHandler(RowOnDragDrop);
		}

		// Set the row count.
		void SetRowCount(int count)
		{
			int previousRowCount = scrollBar.ItemCount;

			// If the previous row count is greater than the new row count, then
			// clear the indices that are over the row count.
			if (previousRowCount > count)
			{
				// Indices at or beyond the new count are deselected from the top down before the
				// scroll bar learns the new size.
				for(int i = previousRowCount - 1; i >= count; i--)
				{
					if (selectedIndexManager.IsIndexSelected(i))
						selectedIndexManager.RemoveSelected(i);
				}
			}

			// Finally, update the scroll bar's item count.
			scrollBar.ItemCount = count;
		}


		void RowOnMouseUp(object sender, MouseEventArgs e)
		{
			if (disposed)
				return;

			ListRow row = sender as ListRow;
			int rowIndex = rows.IndexOf(row);

			if (rowIndex < 0)
				return;

			// Row coordinates are shifted into container space so the container's mouse handlers
			// can hit-test them. The button is always reported as Left.
			Point p = TranslateMousePosFromItem(rowIndex, new Point(e.X, e.Y));

			OnMouseUp(new MouseEventArgs(MouseButtons.Left, 0, p.X, p.Y, 0));
		}

		void RowOnMouseDown(object sender, MouseEventArgs e)
		{
			try
			{
				if (disposed)
					return;

				ListRow row = sender as ListRow;
				int rowIndex = rows.IndexOf(row);

				if (rowIndex < 0)
					return;

				Point p = TranslateMousePosFromItem(rowIndex, new Point(e.X, e.Y));
				OnMouseDown(new MouseEventArgs(MouseButtons.Left, 0, p.X, p.Y, 0));
			}
			catch(Exception ex)
			{
				Log.LogError("ListContainer", "RowOnMouseDown", ex);
				throw;
			}
		}

		void RowOnMouseMove(object sender, MouseEventArgs e)
		{
			try
			{
				if (disposed)
					return;

				ListRow row = sender as ListRow;
				int rowIndex = rows.IndexOf(row);

				if (rowIndex < 0)
					return;

				Point p = TranslateMousePosFromItem(rowIndex, new Point(e.X, e.Y));

				OnMouseMove(new MouseEventArgs(MouseButtons.Left, 0, p.X, p.Y, 0));
			}
			catch(Exception ex)
			{
				Log.LogError("ListContainer", "RowOnMouseMove", ex);
				throw;
			}
		}
		// This function will loop through each rect, find the one that bounds the parameter p, and
		// return the index of the rect.  If p falls outside the rectangle set, returns -1.
		int GetHitRow(Point p)
		{
			int hitRow = -1;

			if (rowRects.Count == 0)
				return hitRow;

			// Each rectangle's band runs from its own Y to the next rectangle's Y, so the grid gap
			// counts as part of the row above. The last, partial rectangle can never be hit, which
			// is why -1 is returned below it.
			for (int i = 0; i < rowRects.Count-1; i++)
				if (p.Y >= ((Rectangle)rowRects[i]).Y)
					if (p.Y < ((Rectangle)rowRects[i+1]).Y)
					{
						hitRow = i;
						break;
					}

			return hitRow;
		}

		// This function calculates the number of rows that would fit in a rectangle given
		// that rectangle's height, the line height of the control, and the height of the
		// grid lines.
		int GetVisibleRowCount(int height, int aRowHeight)
		{
			if (height <= 0)
				return 0;

			// Add the height of the grid lines at the end to help the numerator and denominator work correctly.
			int rowHPlusGrid = aRowHeight + gridLineHeight;
			int heightPlusGrid = height + gridLineHeight;

			// Worked example: height 100, row 18, grid 1 gives floor(101 / 19) = 5 rows. Adding
			// one grid height to the numerator lets the last row fit without needing a trailing
			// grid line.
			return Convert.ToInt32(Math.Floor((double)(heightPlusGrid)/(double)(rowHPlusGrid)));
		}

		// This function will translate the mouse position to be relative to the item's coordinate system.
		Point TranslateMousePosFromItem(int rowIndex, Point mouseLoc)
		{
			Rectangle rect = (Rectangle)rowRects[rowIndex];
			Point p = new Point(rect.X + mouseLoc.X, rect.Y + mouseLoc.Y);

			return p;
		}

		// Calculate the underlying control structure for determining which index
		// the mouse was clicked on.  This introduces one extra row rect because of 
		// partial drawing if the control's height does not evenly divide by the
		// number of rows it will fit.
		void CreateRowRects()
		{
			// clear the current set of rect values.
			rowRects.Clear();

			int yPos = 0;
			// One rectangle beyond visibleRows covers the partially visible row at the bottom.
			// DrawRows and GetHitRow both index into that extra entry.
			for(int i = 0; i < visibleRows + 1; i++)
			{
				// add the rectangle for this row
				rowRects.Add(new Rectangle(0, yPos, Width - scrollBar.Width, rowHeight));

				// do incremental calculation versus multiply (i * rowHeight)
				yPos+= rowHeight + gridLineHeight;
			}
		}
		
		///
		void OnScrollTo(ListScrollEventArgs e)
		{
			try
			{
				if (ScrollTo != null)
					ScrollTo(this, e);
			}
			catch(Exception ex)
			{
				Log.LogError("ListContainer", "OnScrollTo", ex);
				throw;
			}
		}

		// When the user hits the scroll up button on the list, we need to get
		// the items in the scroll bar, construct an array with those items, and
		// call on the parent class to paint the changes.
		void ScrollBarScrollTo(object sender, EventArgs e)
		{
			try
			{
				TopIndex = scrollBar.ScrollPos;
				int count = rows.Count;
				ArrayList rowIndices = new System.Collections.ArrayList();
				for(int i = 0; i < count; i++)
				{
					// if the remaining row count is smaller than the number of rows visible
					// then don't.
					if (RowCount - TopIndex >= visibleRows)
					{
						rowIndices.Add(this.TopIndex + i);
					}
				}
				ListScrollEventArgs ea = new ListScrollEventArgs(rowIndices, TopIndex);
				OnScrollTo(ea);
			}
			catch(Exception ex)
			{
				Log.LogError("ListContainer", "ScrollBarScrollTo", ex);
				throw;
			}
		}

		///
		void OnRowDragStart(int rowIndex)
		{
			try
			{
				if (RowDragStart != null)
					RowDragStart(this, new ListEventArgs(rowIndex));
			}
			catch(Exception ex)
			{
				Log.LogError("ListContainer", "OnRowDragStart", ex);
				throw;
			}
		}

		///
		void OnRowAllocated(int index)
		{
			try
			{
				if (RowAllocated != null)
					RowAllocated(this, new ListRowAllocatedEventArgs(index));
			}
			catch(Exception ex)
			{
				Log.LogError("ListContainer", "OnRowAllocated", ex);
				throw;
			}
		}

		///
		void OnRowDeallocated(ListRow row)
		{
			try
			{
				if (RowDeallocated != null)
					RowDeallocated(this, new ListRowDeallocatedEventArgs(row));
			}
			catch(Exception ex)
			{
				Log.LogError("ListContainer", "OnRowDeallocated", ex);
				throw;
			}
		}
		void OnRowResize()
		{
			if (disposed)
				return;

			try
			{
				// Go through the rows.
				for(int i = 0; i < rows.Count; i++)
					rows[i].Resize(new Size(Math.Max(0, Width - scrollBar.Width - 1), RowHeight));
			}
			catch(Exception ex)
			{
				Log.LogError("ListContainer", "OnRowResize", ex);
				throw;
			}

		}

		// Paint the entire control's background
		static void DrawBackground(Graphics g, Rectangle r)
		{
			var flatColor = AppColors.FlatArea.Basis;
			g.FillRectangle(flatColor.SolidBrush, r);
		}

		// Paint all rows.  This function adds one for partial drawing because of
		// the control height not evenly dividing by the number of rows it will fit.
		void DrawRows(Graphics g)
		{
			// Go through the visible 
			for (int i = 0; i < visibleRows; i++)
				DrawRow(i, g, (Rectangle)rowRects[i]);

			// Uses the extra rectangle built by CreateRowRects for the partial bottom row.
			DrawEmptyRow(visibleRows, g, (Rectangle)rowRects[visibleRows]);
		}

		///
		void DrawRow(int index, Graphics g, Rectangle r)
		{
			// In right-to-left mode the scroll bar is docked left, so the drawing is shifted right
			// by its width plus 1.
			int clipOffset = offsetRTL;

			// create a new rectangle because we don't want to touch the original in the rowRects collection.
			Rectangle rect = new Rectangle(r.X + clipOffset, r.Y, r.Width, r.Height);

			// Check to see if the current visible row is over the number of rows
			// in the row list.  If so, paint empty row.
			if (index > rows.Count - 1)
			{
				// draw empty row and return.
				DrawEmptyRow(index, g, r);
				return;
			}

			// Get the row that is at the visible index.
			ListRow row = rows[index];
			
			// allocat the rowpaintdata and paint the row.
			ListPaintData pd = new ListPaintData(g, rect, this, IsRowSelected(index));
			row.Paint(pd);
			row.Invalidate();
			row.Update();
		}

		///
		void DrawEmptyRow(int index, Graphics g, Rectangle r)
		{
			int clipOffset = offsetRTL;

			// create a new rectangle because we don't want to touch the original in the rowRects collection.
			Rectangle rect = new Rectangle(r.X + clipOffset, r.Y, r.Width, r.Height);

			// check to see if the blank should be white or gray.
			if (this.IsRowSelected(index))
			{
				var flatColor = AppColors.FlatArea.Basis;
				g.FillRectangle(flatColor.SolidBrush,
					new System.Drawing.Rectangle(rect.X, rect.Y, 5, RowHeight));

				var flatControlColor = AppColors.FlatControl.Basis;
				g.FillRectangle(flatControlColor.SolidBrush,
					new System.Drawing.Rectangle(rect.X + 5, rect.Y, Width - scrollBar.Width - 6, RowHeight));
			}
			else
			{
				var flatControlColor = AppColors.FlatControl.Basis;
				g.FillRectangle(flatControlColor.SolidBrush,
					new System.Drawing.Rectangle(rect.X, rect.Y, Width - scrollBar.Width - 1, RowHeight));
			}
		}

		///
		bool IsRowSelected(int index)
		{
			int selIndex = this.TopIndex + index;
			return selectedIndexManager.IsIndexSelected(selIndex);
		}

		void selectedIndexManagerSelectedIndexChanged(object sender, EventArgs e)
		{
			try
			{
				OnSelectedIndexChanged(e);
			}
			catch(Exception ex)
			{
				Log.LogError("ListContainer", "selectedIndexManagerSelectedIndexChanged", ex);
				throw;
			}
		}

		///
		void OnSelectedIndexChanged(EventArgs e)
		{
			try
			{
				if (SelectedIndexChanged != null)
					SelectedIndexChanged(this, e);
			}
			catch(Exception ex)
			{
				Log.LogError("ListContainer", "OnSelectedIndexChanged", ex);
				throw;
			}
		}

		bool NoMouseDrag(int x, int y)
		{
			// The richedit control does a little trick when a selection is made.  It performs a
			// WM_MOUSEMOVE event that has a mouse position the same as the one when the WM_MOUSEDOWN
			// occured.  If you select text (which begins a drag selection) and then without moving 
			// the mouse you perform a function that would take focus off the control, the control 
			// receives a WM_MOUSEMOVE after the selection command is done executing.  We don't like
			// that because we'd like for the mouseup (after we've taken focus off the control) to
			// enable an item without the control receiving the events.

			// So, while insect preps focus off the current control we need to perform another action
			// and we must make sure the control doesn't receive the POSSIBLE WM_MOUSEMOVE.  The text
			// control receives this event because it's capturing the mouse while you move the mouse,
			// and since insect preps the entire application and takes focus off the current control
			// right after the RowOnMouseUp event is called, this WM_MOUSEMOVE can be fired after
			// all the code is executed.

			// So what we do is to make sure the control is not dragging, it just gets an initial
			// WM_MOUSEDOWN, and some WM_MOUSEMOVE that is exactly equal to that WM_MOUSEDOWN
			// coordinates.
			return Math.Sqrt(Math.Pow(x - mouseDownPoint.X, 2) + Math.Pow(y - mouseDownPoint.Y, 2)) <= Math.Sqrt(5);
		}

		///
		int GetClickedRowIndex(Object row)
		{
			return (this.topIndex + rows.IndexOf(row as ListRow));
		}

		///
		void ListRowClick(object sender, System.EventArgs e)
		{
			try
			{
				if (disposed)
					return;

				mouseDown = false;
				if(selectionMode != RowSelection.None)
					selectedIndexManager.CommitSelected();

				if (RowClick != null)
					RowClick(this, new ListEventArgs(GetClickedRowIndex(sender)));
			}
			catch(Exception ex)
			{
				Log.LogError("ListContainer", "ListRowClick", ex);
				throw;
			}
		}

		// fire off a matching event when a row is double clicked.
		void ListRowDoubleClick(object sender, System.EventArgs e)
		{
			if (disposed)
				return;
			try
			{
				mouseDown = false;
				if(selectionMode != RowSelection.None)
					selectedIndexManager.CommitSelected();

				if(RowDoubleClick != null)
					RowDoubleClick(this, new ListEventArgs(GetClickedRowIndex(sender)));	
			}
			catch(Exception ex)
			{
				Log.LogError("ListContainer", "ListRowDoubleClick", ex);
				throw;
			}		
		}

		///
		void DoDispose(bool disposing)
		{
			if (disposing)
			{
				// Clean up managed resources
				
				if (scrollBar != null)
				{
					scrollBar.Dispose();
					scrollBar = null;
				}

				if (scrollTimer != null)
				{
					scrollTimer.Tick -= new EventHandler(ScrollTimerTick);
					scrollTimer.Dispose();
					scrollTimer = null;
				}

				if (this.rows != null)
				{
					for (int i = 0; i < this.rows.Count; i++)
					{
						ListRow row = this.rows[i];
						row.MouseDown -= new MouseEventHandler(RowOnMouseDown);
						row.MouseUp -= new MouseEventHandler(RowOnMouseUp);
						row.MouseMove -= new MouseEventHandler(RowOnMouseMove);
						row.Click -= new EventHandler(ListRowClick);
						row.DoubleClick -= new EventHandler(ListRowDoubleClick);
					}
				}
				// Rows are not hidden or handed back to the host here; the list is simply dropped.
				rows = null;

				if (RowAllocated != null)
					foreach(ListRowAllocatedEventHandler d in RowAllocated.GetInvocationList())
						RowAllocated -= d;

				if (RowDeallocated != null)
					foreach(ListRowDeallocatedEventHandler d in RowDeallocated.GetInvocationList())
						RowDeallocated -= d;

				if (ScrollTo != null)
					foreach(ListScrollEventHandler d in ScrollTo.GetInvocationList())
						ScrollTo -= d;

				if (SelectedIndexChanged != null)
					foreach(EventHandler d in SelectedIndexChanged.GetInvocationList())
								SelectedIndexChanged -= d;

				if (RowClick != null)
					foreach(ListEventHandler d in RowClick.GetInvocationList())
								RowClick -= d;
					
				if (RowDoubleClick != null)
					foreach(ListEventHandler d in RowDoubleClick.GetInvocationList())
								RowDoubleClick -= d;

				if (RowDragStart != null)
					foreach(ListEventHandler d in RowDragStart.GetInvocationList())
								RowDragStart -= d;
			}
		}

		// Move cursor to the next index below the current index by 1.
		void MoveCursorDown()
		{
			// When fewer rows than a screenful exist, the cursor stops at the last realized row.
			// Otherwise it stops at the last row of the whole list.
			if (rows.Count < visibleRows)
			{
				// only when the list has rows for it
				if (cursorIndex > -1 && cursorIndex < TopIndex + rows.Count-1)
					cursorIndex++;
				else
					return;
			}
			else
			{
				// only when the list has rows for it
				if (cursorIndex > -1 && cursorIndex < RowCount-1)
					cursorIndex++;
				else
					return;
			}

			AdjustScrollBar();
		}

		// Move cursor to the next index up the current index by 1.
		void MoveCursorUp()
		{
			if (cursorIndex > 0)
				cursorIndex--;
			else
				return;
			AdjustScrollBar();
		}

		///
		void AdjustScrollBar()
		{
			// After moving the cursor, check the cursor to see of it lies outside the scrollable area of the control.
			// If it does, adjust accordingly.
			if (cursorIndex + 1 - TopIndex == 0)
			{
				if (scrollBar.ScrollPos > 0)
					scrollBar.ScrollPos-=1;
			}
			else if (cursorIndex - TopIndex == visibleRows)
			{
				if (scrollBar.ScrollPos <= scrollBar.ItemCount)
					scrollBar.ScrollPos+=1;
			}
		}

		void ScrollTimerTick(object sender, EventArgs e)
		{
			try
			{
				// The first tick fires at half the interval, set in OnDragOver. Later ticks run at
				// the full 300 ms.
				scrollTimer.Interval = scrollTimerInterval;
				if (scrollUp)
					MoveCursorUp();
				else
					MoveCursorDown();
				if (SelectionMode != RowSelection.None)
				{
					selectedIndexManager.ClearSelected(true);
					selectedIndexManager.SelectedIndex = cursorIndex;
					Invalidate();
				}
			}
			catch(Exception ex)
			{
				Log.LogError("ListContainer", "ScrollTimerTick", ex);
				throw;
			}
		}

		///
		void RowOnDragOver(object sender, DragEventArgs e)
		{
			try
			{
				if (disposed)
					return;

				ListRow row = sender as ListRow;
				int rowIndex = rows.IndexOf(row);

				this.OnDragOver(e);
			}
			catch(Exception ex)
			{
				Log.LogError("ListContainer", "RowOnDragOver", ex);
				throw;
			}
		}
		///
		void RowOnDragLeave(object sender, EventArgs e)
		{
			try
			{
				if (disposed)
					return;

				ListRow row = sender as ListRow;
				int rowIndex = rows.IndexOf(row);

				this.OnDragLeave(e);
			}
			catch(Exception ex)
			{
				Log.LogError("ListContainer", "RowOnDragLeave", ex);
				throw;
			}
		}
		///
		void RowOnDragDrop(object sender, DragEventArgs e)
		{
			try
			{
				if (disposed)
					return;

				ListRow row = sender as ListRow;
				int rowIndex = rows.IndexOf(row);

				this.OnDragDrop(e);
			}
			catch(Exception ex)
			{
				Log.LogError("ListContainer", "RowOnDragDrop", ex);
				throw;
			}

		}
		///
		protected override void OnDragDrop(DragEventArgs drgevent)
		{
			// Drop and leave clear the hover state so the next drag-over on the same row is
			// handled again.
			previousHitRow = -1;
			previousPoint = new Point(-1, -1);
			scrollTimer.Stop();
			base.OnDragDrop (drgevent);
		}

		Point previousPoint;

		///
		protected override void OnDragOver(DragEventArgs drgevent)
		{
			if (drgevent.Effect == DragDropEffects.None)
				return;
			Point p = this.PointToClient(new Point(drgevent.X, drgevent.Y));
			// Repeated drag-over events at the same point, or over the same row, are ignored so
			// selection and the timer are not reset on every event.
			if (previousPoint == p)
				return;
			previousPoint = p;
			int hitRow = GetHitRow(p);
			if (hitRow == -1)
				return;

			if (previousHitRow == hitRow)
				return;

			if (SelectionMode != RowSelection.None && hitRow < rows.Count)
			{
				selectedIndexManager.ClearSelected(true);
				selectedIndexManager.SelectedIndex = hitRow + topIndex;
				Invalidate();
			}

			// Hovering the last or first realized row during a drag starts auto-scroll in that
			// direction. Any other row stops it.
			if (hitRow == this.rows.Count - 1)
			{
				scrollUp = false;
				scrollTimer.Interval = scrollTimerInterval / 2;
				scrollTimer.Start();
			}
			else if (hitRow == 0)
			{
				scrollUp = true;
				scrollTimer.Interval = scrollTimerInterval / 2;
				scrollTimer.Start();
			}
			else
			{
				scrollTimer.Stop();
			}

			cursorIndex = hitRow + topIndex;
			previousHitRow = hitRow;
			base.OnDragOver (drgevent);
		}

		///
		protected override void OnDragLeave(EventArgs e)
		{
			previousHitRow = -1;
			previousPoint = new Point(-1, -1);
			scrollTimer.Stop();
			base.OnDragLeave (e);
		}
			
		///
		protected override bool ProcessDialogKey(Keys keyData)
		{
			if (selectionMode == RowSelection.None)
				return base.ProcessDialogKey (keyData);
			if (cursorIndex == -1)
				return base.ProcessDialogKey (keyData);

			switch(keyData)
			{
				// Each arrow combination moves the cursor first, then selects at the new cursor
				// position. In single mode every combination replaces the selection.
				case Keys.Control|Keys.Down:
					MoveCursorDown();
					selectedIndexManager.AddSelectedIndex(this.cursorIndex, SelectedIndicesManager.CommandCombo.DownControl, this.selectionMode == RowSelection.Single);
					break;
				case Keys.Control|Keys.Up:
					MoveCursorUp();
					selectedIndexManager.AddSelectedIndex(this.cursorIndex, SelectedIndicesManager.CommandCombo.UpControl, this.selectionMode == RowSelection.Single);
					break;
				case Keys.Shift|Keys.Down:
					MoveCursorDown();
					selectedIndexManager.AddSelectedIndex(this.cursorIndex, SelectedIndicesManager.CommandCombo.DownShift, this.selectionMode == RowSelection.Single);
					break;
				case Keys.Shift|Keys.Up:
					MoveCursorUp();
					selectedIndexManager.AddSelectedIndex(this.cursorIndex, SelectedIndicesManager.CommandCombo.UpShift, this.selectionMode == RowSelection.Single);
					break;
				case Keys.Up:
					MoveCursorUp();
					selectedIndexManager.AddSelectedIndex(this.cursorIndex, SelectedIndicesManager.CommandCombo.Up, this.selectionMode == RowSelection.Single);
					break;
				case Keys.Down:
					MoveCursorDown();
					selectedIndexManager.AddSelectedIndex(this.cursorIndex, SelectedIndicesManager.CommandCombo.Down, this.selectionMode == RowSelection.Single);
					break;				
				default:
					return base.ProcessDialogKey(keyData);
			}

			this.Invalidate();
			return true;
		}

		///
		protected override void OnMouseWheel(MouseEventArgs e)
		{
			// One wheel notch is 120 delta units. Example: delta 120 with 3 lines per notch
			// scrolls up 3 rows. The position is clamped to 0..ItemCount.
			int numberOfLines = (e.Delta * SystemInformation.MouseWheelScrollLines / 120);
			int tempScrollPos = scrollBar.ScrollPos - numberOfLines;
			if (tempScrollPos > scrollBar.ItemCount)
				scrollBar.ScrollPos = scrollBar.ItemCount;
			else if (tempScrollPos < 0)
				scrollBar.ScrollPos = 0;
			else 
				scrollBar.ScrollPos = tempScrollPos;
			
			base.OnMouseWheel (e);
		}

		///
		protected override void OnMouseDown(MouseEventArgs e)
		{
			this.Focus();

			mouseDown = true;
			int hitRow = GetHitRow(new Point(e.X, e.Y));
			if (hitRow == -1) return;
			// In case the user clicks too close to the 
			if (hitRow >= rows.Count) return;
			// The drag origin is recorded only for drag sources. NoMouseDrag measures from it.
			if (isDragSource)
				mouseDownPoint = new Point(e.X, e.Y);

			cursorIndex = hitRow + TopIndex;
			
			if (selectionMode == RowSelection.Multi)
			{
				// press shift then draw to select a range of rows.
				if ((System.Windows.Forms.Control.ModifierKeys & System.Windows.Forms.Keys.Shift) == System.Windows.Forms.Keys.Shift)
					selectedIndexManager.AddSelectedIndex(cursorIndex, SelectedIndicesManager.CommandCombo.MouseDownShift, false);
				// press ctrl then draw to select/unselect range of rows.
				else if((System.Windows.Forms.Control.ModifierKeys & System.Windows.Forms.Keys.Control) == System.Windows.Forms.Keys.Control)
					selectedIndexManager.AddSelectedIndex(cursorIndex, SelectedIndicesManager.CommandCombo.MouseDownControl, false);
				// just draw to select a range of row.
				else
					selectedIndexManager.AddSelectedIndex(cursorIndex, SelectedIndicesManager.CommandCombo.MouseDown, false);
			}
			// If there isn't multi select, then then SingleSelect so set the flags to SingleSelect then
			// call the parent base class.
			else if (selectionMode == RowSelection.Single)
				selectedIndexManager.AddSelectedIndex(cursorIndex, SelectedIndicesManager.CommandCombo.MouseDown, true);

			Invalidate();
			base.OnMouseDown(e);
		}

		///
		protected override void OnMouseMove(MouseEventArgs e)
		{
			// Important - We don't care unless the mouse button is pressed.
			if (mouseDown == false)
				return;


			int hitRow = GetHitRow(new Point(e.X, e.Y));
			if (hitRow == -1)  return;
			// In case the user clicks too close to the 
			if (hitRow >= rows.Count) return;


			if (isDragSource)
			{
				// Once the drag threshold is passed, the pending selection is committed and the
				// drag is raised once. Clearing mouseDown stops further move handling until the
				// next press.
				if (NoMouseDrag(e.X, e.Y) == false)
				{
					selectedIndexManager.CommitSelected();
					OnRowDragStart(hitRow + TopIndex);
					mouseDown = false;
					return;
				}
			}

			cursorIndex = hitRow + TopIndex;
			// When the control is single select, and the mouse moves, send the event
			// so that the control can draw indices selected in a 
			if (selectionMode == RowSelection.Single)
				selectedIndexManager.AddSelectedIndex(cursorIndex, SelectedIndicesManager.CommandCombo.MouseMove, true);
			
			else if (selectionMode == RowSelection.Multi)
			{
				// press ctrl before or while drawing a range to start the pending selection off the current selected indices.
				if ((System.Windows.Forms.Control.ModifierKeys & System.Windows.Forms.Keys.Control) == System.Windows.Forms.Keys.Control)
					selectedIndexManager.AddSelectedIndex(cursorIndex, SelectedIndicesManager.CommandCombo.MouseMoveControl, false);
				// press shift before or while drawing a range to start the pending selection off the entire range until the shift key is released.
				else if ((System.Windows.Forms.Control.ModifierKeys & System.Windows.Forms.Keys.Shift) == System.Windows.Forms.Keys.Shift)
					selectedIndexManager.AddSelectedIndex(cursorIndex, SelectedIndicesManager.CommandCombo.MouseMoveShift, false);
				else
					selectedIndexManager.AddSelectedIndex(cursorIndex, SelectedIndicesManager.CommandCombo.MouseMove, false);
			}

			Invalidate();
			base.OnMouseMove(e);
		}

		///
		protected override void OnMouseUp(MouseEventArgs e)
		{
			mouseDown = false;
			int hitRow = GetHitRow(new Point(e.X, e.Y));
			
			// The pending selection is committed even when the release lands outside any row.
			if (selectionMode != RowSelection.None)
				selectedIndexManager.CommitSelected();
			
			if (hitRow == -1) return;
			// In case the user clicks too close to the 
			if (hitRow >= rows.Count) return;
			
			cursorIndex = hitRow + TopIndex;
			base.OnMouseUp(e);
		}

		///
		public class SelectedIndicesManager
		{
			///
			public event EventHandler SelectedIndexChanged;

			///
			public enum CommandCombo
			{
				///
				MouseDown,

				///
				MouseUp,

				///
				MouseMove,

				///
				Up,

				///
				Down,

				///
				MouseDownShift,

				///
				MouseUpShift,

				///
				MouseMoveShift,

				///
				UpShift,

				///
				DownShift,

				///
				MouseDownControl,

				///
				MouseUpControl,

				///
				MouseMoveControl,

				///
				UpControl,

				///
				DownControl
			}

			/// <summary>
			/// Committed selection, keyed and valued by absolute index. Being sorted, its first
			/// entry is the lowest index, which is what SelectedIndex returns.
			/// </summary>
			readonly SortedList selectedIndices = new SortedList();
			/// <summary>
			/// Pending selection built during a mouse gesture. It counts as selected for painting
			/// and is merged into the committed list by CommitSelected.
			/// </summary>
			readonly SortedList tempSelectedIndices = new SortedList();

			int startIndex = -1;

			///
			public SelectedIndicesManager()
			{}

			///
			public int SelectedIndex
			{
				get
				{
					if (this.selectedIndices.Count > 0)
						return (int)this.selectedIndices.GetByIndex(0);
					else
						return -1;
				}
				set
				{
					// Any negative value clears everything and raises the change event.
					if (value < 0)
					{
						ClearSelected(true);
						return;
					}

					// Adds to the selection without clearing it. Callers clear it first when they
					// want a replacement.
					if (this.selectedIndices.ContainsKey(value) == false)
					{
						this.selectedIndices.Add(value, value);
						this.OnSelectedIndexChanged(EventArgs.Empty);
					}
				}
			}

			///
			public int StartIndex
			{
				get{return startIndex;}
				set{startIndex = value;}
			}

			///
			public int[] SelectedIndices
			{
				get
				{
					Array list = System.Array.CreateInstance(typeof(int), this.selectedIndices.Count);
					this.selectedIndices.Values.CopyTo(list, 0);
					int[] retVal = new int[list.Length];
					
					IEnumerator ie = list.GetEnumerator();
					ie.MoveNext();

					for(int i = 0; i < list.Length; i++)
					{
						retVal[i] = (int)ie.Current;
						ie.MoveNext();
					}
					return retVal;
				}
			}

			///
			public bool IsIndexSelected(int index)
			{
				// Return true if we've got it in the list or temp list.
				if (selectedIndices.ContainsKey(index) || tempSelectedIndices.ContainsKey(index))
						return true;

				// Otherwise, return false.
				return false;
			}

			///
			public void RemoveSelected(int index)
			{
				// Throws if the index is not selected, because IndexOfKey returns -1. Callers
				// check IsIndexSelected first.
				selectedIndices.RemoveAt(selectedIndices.IndexOfKey(index));
				OnSelectedIndexChanged(EventArgs.Empty);
			}
			
			///
			public void AddSelectedIndex(int index, CommandCombo command, bool singleSelect)
			{
				// Case where if we didn't draw our selection from a previous mousedown.
				// this is basically a save if somehow the event was lost or the startindex was not
				// properly initialized.
				if (StartIndex == -1)
				{
					StartIndex = index;
				}

				// clear previous selections in case of a command selection.
				if (singleSelect)
				{
					this.ClearSelected(false);
					StartIndex = index;
				}

				switch(command)
				{
					case CommandCombo.MouseDown:
						StartIndex = index;
						ClearSelected(false);
						tempSelectedIndices.Add(index, index); 
						break;
					case CommandCombo.MouseMove:
						tempSelectedIndices.Clear();
						AddIndexRange(StartIndex, index); 
						break;
					case CommandCombo.MouseUp:
						CommitSelected();
						break;
					case CommandCombo.Up:
						StartIndex = index;
						ClearSelected(false);
						tempSelectedIndices.Add(index, index); 
						CommitSelected();
						break;
					case CommandCombo.Down:
						StartIndex = index;
						ClearSelected(false);
						tempSelectedIndices.Add(index, index); 
						CommitSelected();
						break;
					case CommandCombo.MouseDownControl:
						// start off with the starting index
						StartIndex = index;
						// Ctrl+click toggles the row, checking the pending set first and then the
						// committed set. Removing a committed entry raises no change event.
						if (tempSelectedIndices.ContainsKey(index))
							tempSelectedIndices.Remove(index); 
						else if (selectedIndices.ContainsKey(index)) 
							selectedIndices.Remove(index); 
						else
							tempSelectedIndices.Add(index, index); 
						break;
					case CommandCombo.MouseMoveControl:
						// only when there is a start index, but not the same as the end.
						if (StartIndex != index)
						{
							tempSelectedIndices.Clear();
							AddIndexRange(StartIndex, index);
						}
						break;
					case CommandCombo.MouseUpControl:
						CommitSelected();
						break;
					case CommandCombo.UpControl:
						StartIndex = index;
						ClearSelected(false);
						tempSelectedIndices.Add(index, index); 
						CommitSelected();
						break;
					case CommandCombo.DownControl:
						StartIndex = index;
						ClearSelected(false);
						tempSelectedIndices.Add(index, index); 
						CommitSelected();
						break;
					// Shift+click keeps the anchor from the previous click, drops the other
					// selections, and selects the range to the clicked row.
					case CommandCombo.MouseDownShift:
						if (StartIndex == -1)
							StartIndex = index;
						ClearSelected(false);
						AddIndexRange(StartIndex, index);
						break;
					case CommandCombo.MouseMoveShift:
						tempSelectedIndices.Clear();
						AddIndexRange(StartIndex, index);
						break;
					case CommandCombo.MouseUpShift:
						CommitSelected();
						break;
					case CommandCombo.UpShift:
						ClearSelected(false);
						AddIndexRange(StartIndex, index);
						CommitSelected();
						break;
					case CommandCombo.DownShift:
						ClearSelected(false);
						AddIndexRange(StartIndex, index);
						CommitSelected();
						break;
				}
			}

			///
			public void ClearSelectedPending()
			{
				this.StartIndex = -1;
				this.tempSelectedIndices.Clear();
			}

			///
			public void ClearSelected(bool signalEvent)
			{
				this.tempSelectedIndices.Clear();
				this.selectedIndices.Clear();
				if (signalEvent)
					OnSelectedIndexChanged(EventArgs.Empty);
			}

			///
			public void CommitSelected()
			{
				System.Collections.IList keys = this.tempSelectedIndices.GetKeyList();
				for(int i = 0; i < tempSelectedIndices.Count; i++)
				{
					// Entries already committed are skipped, since SortedList.Add throws on a
					// duplicate key.
					if (this.selectedIndices.ContainsValue(this.tempSelectedIndices[keys[i]]) == false)
						this.selectedIndices.Add(this.tempSelectedIndices[keys[i]], this.tempSelectedIndices[keys[i]]);
				}
				tempSelectedIndices.Clear();
				OnSelectedIndexChanged(EventArgs.Empty);
			}

			///
			void OnSelectedIndexChanged(EventArgs e)
			{
				// bubble the event up to the parent
				if (SelectedIndexChanged != null)
					SelectedIndexChanged(this, e);
			}

			/// <summary>
			/// The range includes both ends in either direction. Example: 7 to 4 selects 4, 5, 6
			/// and 7.
			/// </summary>
			void AddIndexRange(int aStartIndex, int endIndex)
			{
				tempSelectedIndices.Clear();

				if (aStartIndex < endIndex)
				{
					for (int i = aStartIndex; i <= endIndex; i++)
						tempSelectedIndices.Add(i, i);
				}
				else if (aStartIndex > endIndex)
				{
					for (int i = aStartIndex; i >= endIndex; i--)
						tempSelectedIndices.Add(i, i);
				}
				else
					tempSelectedIndices.Add(aStartIndex, aStartIndex);
			}
		}	// Class SelectedIndicesManager


		///
		public delegate void ListEventHandler(object sender, ListEventArgs e);
		///
		public delegate void ListRowAllocatedEventHandler(object sender, ListRowAllocatedEventArgs e);
		///
		public delegate void ListRowDeallocatedEventHandler(object sender, ListRowDeallocatedEventArgs e);
		///
		public delegate void ListScrollEventHandler(object sender, ListScrollEventArgs e);
		#endregion

		#region Windows Forms Design

		void AllocateRows(int startIndex, int count)
		{
			// Asks the host for slots startIndex up to count-1, which are view positions. Each is
			// reported to the host as an absolute index.
			for (int i = startIndex; i < count && i >= 0; i++)
				OnRowAllocated(i + TopIndex);
		}

		void DeallocateRows(int startIndex, int count)
		{
			ListRow row = new ListRow();
			// The host is notified once per shrinking slot, even when no row existed at that slot.
			// In that case it receives the previous row or a fresh placeholder.
			for (int i = startIndex - 1; i >= count; i--)
			{
				if (rows.Count > i)
				{
					row = rows[i];
					rows.RemoveAt(i);
					DetachFromRow(row);
					row.Hide();
				}
				OnRowDeallocated(row);
			}
		}

		protected override void OnResize(EventArgs e)
		{
			if (disposed) 
				return;

			// Update the things that need to be updated for resizing.
			scrollBar.Size = new Size(16, Height);

			// Recalculate the number of rows that fit perfectly within
			// the list box.
			int previousVisibleRows = visibleRows;
			visibleRows = GetVisibleRowCount(Height, rowHeight);
			scrollBar.ItemsVisible = visibleRows;

			// Recalculate the row rectangles so we can know which row is being painted, clicked, etc.
			CreateRowRects();

			// When growing, only slots that are not yet filled are requested, starting after the
			// last realized row if it lies below the old visible count.
			if (previousVisibleRows < visibleRows)
			{
				if (previousVisibleRows > rows.Count)
					AllocateRows(rows.Count, visibleRows);
				else
					AllocateRows(previousVisibleRows, visibleRows);
			}
			else if (previousVisibleRows > visibleRows)
			{
				DeallocateRows(previousVisibleRows, visibleRows);
			}

			// Rows are resized after allocation so rows added by the host during RowAllocated also
			// get the new width.
			OnRowResize();

			base.OnResize(e);
		}

		protected override void OnPaint(PaintEventArgs pe)
		{
			DrawBackground(pe.Graphics, pe.ClipRectangle);
			DrawRows(pe.Graphics);
			base.OnPaint (pe);
		}

		#region Disposed

		protected override void Dispose(bool disposing)
		{
			// Flag set before cleanup so row event handlers that run during teardown return early.
			disposed = true;

			// Clean up native resources
			if (disposing && components != null)
			{
				components.Dispose();
			}

			DoDispose(disposing);

			base.Dispose(disposing);
		}

		private readonly System.ComponentModel.Container components;
		private bool disposed;
		#endregion

		///
		protected override void OnRightToLeftChanged(EventArgs e)
		{
			if (this.RightToLeft == System.Windows.Forms.RightToLeft.Yes)
			{
				scrollBar.Dock = DockStyle.Left;
				// Matches the 1-pixel margin used when sizing rows, so content starts just past
				// the left-docked bar.
				this.offsetRTL = scrollBar.Size.Width + 1;
			}
			else
			{
				this.offsetRTL = 0;
				scrollBar.Dock = DockStyle.Right;
			}

			base.OnRightToLeftChanged (e);
		}

		bool scrollUp;
		Point mouseDownPoint;

		#region Windows Forms Designer

		void InitializeComponent()
		{
			this.scrollBar = new VScrollBarControl();
			// 
			// scrollBarControl1
			// 
			this.scrollBar.BackColor = System.Drawing.Color.Transparent;
			this.scrollBar.ItemCount = 0;
			this.scrollBar.ItemsVisible = 0;
			this.scrollBar.Name = "scrollBarControl1";
			this.scrollBar.ScrollPos = 0;
			this.scrollBar.Size = new System.Drawing.Size(16, 23);
			this.scrollBar.TabIndex = 0;
			this.scrollBar.TabStop = false;
			this.scrollBar.Text = "scrollBarControl1";
			this.scrollBar.Dock = System.Windows.Forms.DockStyle.Right;
			this.scrollBar.ScrollTo += new System.EventHandler(this.ScrollBarScrollTo);
			// 
			// ListContainer
			// 
			this.Controls.Add(scrollBar);
		}

		#endregion

		#endregion

		#region Members

		VScrollBarControl scrollBar;

		int offsetRTL = 0;

		private int topIndex;
		private int visibleRows;
		private bool mouseDown;
		private bool isDragSource;

		#endregion
	}
}

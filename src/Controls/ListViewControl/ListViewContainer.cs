using System;
using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using SyriFen.Controls.Library;

namespace SyriFen.Controls.ListViewControl
{
	/// <summary>
	/// The list view control: one row control of RowType per visible row slot, stacked RowHeight
	/// apart beside a VScrollBarControl. The rows show the controller's rows from its TopRow on;
	/// mouse presses on the rows are raised again as this control's own mouse events, so the
	/// controller's event monitor can turn them into selections.
	/// </summary>
	public class ListViewContainer : Control, IListView
	{
		#region Variable Declarations

		private VScrollBarControl scrollBar;
		private IListViewController controller;
		private Type rowType;
		/// <summary>
		/// The row controls, one per slot; slot i sits at i * RowHeight.
		/// </summary>
		private readonly ArrayList rowControls = new ArrayList();
		private int rowHeight = 19;
		private int rowCount = 0;
		private int topIndex = 0;
		private bool gridLines = false;
		private Color rowColor = Color.FromArgb(239, 235, 222);
		private Color gridLineColor = Color.FromArgb(246, 245, 242);
		private bool defaultColorScheme = true;
		private bool scrollingEnabled = true;
		private bool everAllowTabStop = false;
		private bool isDragSource = false;
		private bool allowMultiItemDragDrop = false;
		private bool updatesSuspended = false;
		/// <summary>
		/// Where the left button went down, for the drag threshold; Empty when no drag can start.
		/// </summary>
		private Point mouseDownPoint = Point.Empty;
		private bool disposed = false;

		#endregion

		#region Public Events

		public event ScrollEventHandler Scroll;
		public event ListViewRowEventHandler RowAdded;
		public event ListViewRowEventHandler RowRemoved;
		/// <summary>
		/// Raised when an update finds no rows left after there were some.
		/// </summary>
		public event EventHandler ListEmpty;

		#endregion

		#region Constructor

		public ListViewContainer()
		{
			SetStyle(ControlStyles.UserPaint | ControlStyles.ResizeRedraw | ControlStyles.AllPaintingInWmPaint | ControlStyles.DoubleBuffer, true);

			scrollBar = new VScrollBarControl();
			scrollBar.BackColor = Color.Transparent;
			scrollBar.Dock = DockStyle.Right;
			scrollBar.Width = 17;
			scrollBar.ScrollTo += new EventHandler(OnScrollBarScrollTo);
			Controls.Add(scrollBar);

			// The list takes focus only through EverAllowTabStop, and only while it has rows.
			TabStop = false;
			Size = new Size(150, 96);

			AppColors.Changed += new MethodInvoker(OnStockPaintObjectsChanged);
		}

		#endregion

		#region Public Properties

		public IListViewController Controller
		{
			get { return controller; }
			set { controller = value; }
		}

		public Control Control
		{
			get { return this; }
		}

		/// <summary>
		/// The type of the row controls; it must implement IRowControl and derive from Control.
		/// Setting it drops the row controls of the old type and makes new ones.
		/// </summary>
		public Type RowType
		{
			get { return rowType; }
			set
			{
				if (rowType == value)
					return;
				RemoveRowControls(0);
				rowType = value;
				AdjustRowControls();
				UpdateView();
			}
		}

		public int RowHeight
		{
			get { return rowHeight; }
			set
			{
				// A zero height would leave no slot for any row.
				rowHeight = Math.Max(1, value);
				AdjustRowControls();
				UpdateView();
			}
		}

		/// <summary>
		/// The number of rows the list has, as last read from the controller.
		/// </summary>
		public int RowCount
		{
			get { return rowCount; }
			set
			{
				rowCount = value;
				scrollBar.ItemCount = value;
			}
		}

		/// <summary>
		/// The index of the row in the first slot, which is the controller's TopRow once shown.
		/// </summary>
		public int TopIndex
		{
			get { return topIndex; }
			set
			{
				topIndex = Math.Max(0, value);
				scrollBar.ScrollPos = topIndex;
			}
		}

		/// <summary>
		/// Slots with some part shown, including a partly shown last one.
		/// </summary>
		public int RowsVisible
		{
			get { return (Math.Max(0, ClientSize.Height) + rowHeight - 1) / rowHeight; }
		}

		/// <summary>
		/// Slots shown whole.
		/// </summary>
		public int CompleteRowsVisible
		{
			get { return Math.Max(0, ClientSize.Height) / rowHeight; }
		}

		/// <summary>
		/// Rows are drawn one pixel shorter than RowHeight, and the gap shows a line of
		/// GridLineColor.
		/// </summary>
		public bool GridLines
		{
			get { return gridLines; }
			set
			{
				gridLines = value;
				LayoutRowControls();
				Invalidate();
			}
		}

		public Color RowColor
		{
			get { return rowColor; }
			set
			{
				rowColor = value;
				Invalidate();
			}
		}

		public Color GridLineColor
		{
			get { return gridLineColor; }
			set
			{
				gridLineColor = value;
				Invalidate();
			}
		}

		/// <summary>
		/// True paints the list in the application's colour scheme, which the rows use too;
		/// RowColor and GridLineColor then apply only when it is false.
		/// </summary>
		public bool DefaultColorScheme
		{
			get { return defaultColorScheme; }
			set
			{
				defaultColorScheme = value;
				Invalidate();
			}
		}

		/// <summary>
		/// Blocks the scroll bar; the list stays where it is until scrolling is allowed again.
		/// </summary>
		public bool DisableScrolling
		{
			get { return scrollBar.DisableScrolling; }
			set { scrollBar.DisableScrolling = value; }
		}

		/// <summary>
		/// False stops the mouse wheel from scrolling the list, as while a row's drop-down is open.
		/// </summary>
		public bool ScrollingEnabled
		{
			get { return scrollingEnabled; }
			set { scrollingEnabled = value; }
		}

		public bool EverAllowTabStop
		{
			get { return everAllowTabStop; }
			set
			{
				everAllowTabStop = value;
				TabStop = everAllowTabStop && rowCount > 0;
			}
		}

		/// <summary>
		/// True lets a row be dragged out of the list with the left button; the drag carries the
		/// row's DragData.
		/// </summary>
		public bool IsDragSource
		{
			get { return isDragSource; }
			set { isDragSource = value; }
		}

		/// <summary>
		/// True where a drop may act on every selected row. The drag carries the pressed row's
		/// DragData all the same, as the drop targets read it; those that take several rows (the
		/// contact lists) read the controller's selection.
		/// </summary>
		public bool AllowMultiItemDragDrop
		{
			get { return allowMultiItemDragDrop; }
			set { allowMultiItemDragDrop = value; }
		}

		#endregion

		#region Public Methods

		/// <summary>
		/// Gives each slot the controller's row at TopRow plus the slot, and hides the slots past
		/// the last row.
		/// </summary>
		public void UpdateView()
		{
			if (disposed || updatesSuspended)
				return;

			int oldCount = rowCount;
			int count = (controller != null) ? controller.RowCount : 0;
			RowCount = count;
			scrollBar.ItemsVisible = CompleteRowsVisible;
			topIndex = (controller != null) ? Math.Max(0, controller.TopRow) : 0;
			// Raises Scroll when the position moves, so the controller's scroll position follows a
			// TopRow set by selection.
			scrollBar.ScrollPos = topIndex;
			TabStop = everAllowTabStop && count > 0;

			for (int i = 0; i < rowControls.Count; i++)
			{
				IRowControl rowControl = (IRowControl) rowControls[i];
				int index = topIndex + i;
				IRowData row = null;
				if (index < count && controller.GetRowAt(index, ref row) && row != null)
				{
					rowControl.Update(row);
					rowControl.Control.Visible = true;
				}
				else
				{
					rowControl.Control.Visible = false;
				}
			}
			Invalidate();

			if (count == 0 && oldCount > 0 && ListEmpty != null)
				ListEmpty(this, EventArgs.Empty);
		}

		public void SuspendUpdates()
		{
			updatesSuspended = true;
		}

		public void ResumeUpdates()
		{
			updatesSuspended = false;
			UpdateView();
		}

		/// <summary>
		/// The row at a point in this control's client area, or null below the last row.
		/// </summary>
		public IRowData GetRow(int x, int y)
		{
			if (controller == null || y < 0 || x < 0 || x >= ClientSize.Width)
				return null;

			int index = topIndex + y / rowHeight;
			if (index >= controller.RowCount)
				return null;

			IRowData row = null;
			if (!controller.GetRowAt(index, ref row))
				return null;
			return row;
		}

		/// <summary>
		/// The row control showing the row, or null when the row is not in view.
		/// </summary>
		public IRowControl GetRowControl(IRowData row)
		{
			if (row == null)
				return null;

			foreach (IRowControl rowControl in rowControls)
			{
				if (!rowControl.Control.Visible || rowControl.Data == null)
					continue;
				if (rowControl.Data == row || rowControl.Data.PrimaryKey == row.PrimaryKey)
					return rowControl;
			}
			return null;
		}

		#endregion

		#region Row Controls

		/// <summary>
		/// Makes or drops row controls so there is one per visible slot.
		/// </summary>
		private void AdjustRowControls()
		{
			if (disposed)
				return;

			int wanted = (rowType == null) ? 0 : RowsVisible;
			if (wanted < rowControls.Count)
			{
				RemoveRowControls(wanted);
			}
			while (rowControls.Count < wanted)
			{
				IRowControl rowControl = (IRowControl) Activator.CreateInstance(rowType);
				rowControl.Control.Visible = false;
				HookMouse(rowControl.Control, true);
				rowControls.Add(rowControl);
				Controls.Add(rowControl.Control);
				if (RowAdded != null)
					RowAdded(this, new ListViewRowEventArgs(rowControl));
			}
			LayoutRowControls();
		}

		/// <summary>
		/// Drops the row controls from slot first on.
		/// </summary>
		private void RemoveRowControls(int first)
		{
			for (int i = rowControls.Count - 1; i >= first; i--)
			{
				IRowControl rowControl = (IRowControl) rowControls[i];
				rowControls.RemoveAt(i);
				Controls.Remove(rowControl.Control);
				HookMouse(rowControl.Control, false);
				if (RowRemoved != null)
					RowRemoved(this, new ListViewRowEventArgs(rowControl));
				rowControl.Control.Dispose();
			}
		}

		private void LayoutRowControls()
		{
			int left = (scrollBar.Dock == DockStyle.Left) ? scrollBar.Width : 0;
			int width = Math.Max(0, ClientSize.Width - scrollBar.Width);
			int height = gridLines ? rowHeight - 1 : rowHeight;
			for (int i = 0; i < rowControls.Count; i++)
			{
				Control control = ((IRowControl) rowControls[i]).Control;
				control.SetBounds(left, i * rowHeight, width, height);
			}
		}

		/// <summary>
		/// Presses, releases and moves on a row, or on any control inside it, reach this control
		/// as its own mouse events; drags over a row that takes drops reach it as its own drag
		/// events, so its controller finds the row under the pointer with GetRow.
		/// </summary>
		private void HookMouse(Control control, bool hook)
		{
			if (hook)
			{
				control.MouseDown += new MouseEventHandler(OnRowMouseDown);
				control.MouseUp += new MouseEventHandler(OnRowMouseUp);
				control.MouseMove += new MouseEventHandler(OnRowMouseMove);
				control.DragEnter += new DragEventHandler(OnRowDragEnter);
				control.DragOver += new DragEventHandler(OnRowDragOver);
				control.DragDrop += new DragEventHandler(OnRowDragDrop);
				control.DragLeave += new EventHandler(OnRowDragLeave);
			}
			else
			{
				control.MouseDown -= new MouseEventHandler(OnRowMouseDown);
				control.MouseUp -= new MouseEventHandler(OnRowMouseUp);
				control.MouseMove -= new MouseEventHandler(OnRowMouseMove);
				control.DragEnter -= new DragEventHandler(OnRowDragEnter);
				control.DragOver -= new DragEventHandler(OnRowDragOver);
				control.DragDrop -= new DragEventHandler(OnRowDragDrop);
				control.DragLeave -= new EventHandler(OnRowDragLeave);
			}
			foreach (Control child in control.Controls)
				HookMouse(child, hook);
		}

		private MouseEventArgs ToClient(object sender, MouseEventArgs e)
		{
			Point point = PointToClient(((Control) sender).PointToScreen(new Point(e.X, e.Y)));
			return new MouseEventArgs(e.Button, e.Clicks, point.X, point.Y, e.Delta);
		}

		private void OnRowMouseDown(object sender, MouseEventArgs e)
		{
			OnMouseDown(ToClient(sender, e));
		}

		private void OnRowMouseUp(object sender, MouseEventArgs e)
		{
			OnMouseUp(ToClient(sender, e));
		}

		private void OnRowMouseMove(object sender, MouseEventArgs e)
		{
			OnMouseMove(ToClient(sender, e));
		}

		private void OnRowDragEnter(object sender, DragEventArgs e)
		{
			OnDragEnter(e);
		}

		private void OnRowDragOver(object sender, DragEventArgs e)
		{
			OnDragOver(e);
		}

		private void OnRowDragDrop(object sender, DragEventArgs e)
		{
			OnDragDrop(e);
		}

		private void OnRowDragLeave(object sender, EventArgs e)
		{
			OnDragLeave(e);
		}

		#endregion

		#region Event Handlers

		private void OnScrollBarScrollTo(object sender, EventArgs e)
		{
			if (Scroll != null)
				Scroll(this, new ScrollEventArgs(ScrollEventType.ThumbPosition, scrollBar.ScrollPos));
		}

		[System.Runtime.Remoting.Messaging.OneWay]
		private void OnStockPaintObjectsChanged()
		{
			if (disposed)
				return;
			Invalidate(true);
		}

		#endregion

		#region Overrides

		protected override void OnSizeChanged(EventArgs e)
		{
			AdjustRowControls();
			UpdateView();
			base.OnSizeChanged(e);
		}

		protected override void OnRightToLeftChanged(EventArgs e)
		{
			scrollBar.Dock = (RightToLeft == RightToLeft.Yes) ? DockStyle.Left : DockStyle.Right;
			LayoutRowControls();
			base.OnRightToLeftChanged(e);
		}

		/// <summary>
		/// The rows draw their focus mark only while the list holds focus.
		/// </summary>
		protected override void OnGotFocus(EventArgs e)
		{
			Invalidate(true);
			base.OnGotFocus(e);
		}

		protected override void OnLostFocus(EventArgs e)
		{
			Invalidate(true);
			base.OnLostFocus(e);
		}

		/// <summary>
		/// The arrow and paging keys move through the rows instead of to the next control.
		/// </summary>
		protected override bool IsInputKey(Keys keyData)
		{
			switch (keyData & Keys.KeyCode)
			{
				case Keys.Up:
				case Keys.Down:
				case Keys.PageUp:
				case Keys.PageDown:
				case Keys.Home:
				case Keys.End:
					return true;
			}
			return base.IsInputKey(keyData);
		}

		protected override void OnMouseWheel(MouseEventArgs e)
		{
			if (scrollingEnabled && !scrollBar.DisableScrolling)
			{
				// One notch (120) moves the system's wheel lines; the scroll bar keeps the
				// position in range.
				int lines = e.Delta * SystemInformation.MouseWheelScrollLines / 120;
				scrollBar.ScrollPos = Math.Max(0, scrollBar.ScrollPos - lines);
			}
			base.OnMouseWheel(e);
		}

		protected override void OnMouseDown(MouseEventArgs e)
		{
			mouseDownPoint = (isDragSource && e.Button == MouseButtons.Left) ? new Point(e.X, e.Y) : Point.Empty;
			base.OnMouseDown(e);
		}

		protected override void OnMouseUp(MouseEventArgs e)
		{
			mouseDownPoint = Point.Empty;
			base.OnMouseUp(e);
		}

		/// <summary>
		/// Starts the drag once the pressed mouse leaves the system drag rectangle around the
		/// press.
		/// </summary>
		protected override void OnMouseMove(MouseEventArgs e)
		{
			if (mouseDownPoint != Point.Empty && (e.Button & MouseButtons.Left) != 0)
			{
				Size dragSize = SystemInformation.DragSize;
				Rectangle dragRect = new Rectangle(mouseDownPoint.X - dragSize.Width / 2, mouseDownPoint.Y - dragSize.Height / 2, dragSize.Width, dragSize.Height);
				if (!dragRect.Contains(e.X, e.Y))
				{
					IRowData row = GetRow(mouseDownPoint.X, mouseDownPoint.Y);
					mouseDownPoint = Point.Empty;
					object data = GetDragData(row);
					if (data != null)
						DoDragDrop(data, DragDropEffects.Copy | DragDropEffects.Move);
				}
			}
			base.OnMouseMove(e);
		}

		protected override void OnPaint(PaintEventArgs e)
		{
			Color back = defaultColorScheme ? AppColors.FlatControl.Basis.Color : rowColor;
			using (SolidBrush brush = new SolidBrush(back))
			{
				e.Graphics.FillRectangle(brush, ClientRectangle);
			}
			if (gridLines)
			{
				Color line = defaultColorScheme ? AppColors.FlatArea.Basis.Color : gridLineColor;
				using (Pen pen = new Pen(line))
				{
					for (int y = rowHeight - 1; y < ClientSize.Height; y += rowHeight)
						e.Graphics.DrawLine(pen, 0, y, ClientSize.Width, y);
				}
			}
			base.OnPaint(e);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && !disposed)
			{
				RemoveRowControls(0);
				disposed = true;
				AppColors.Changed -= new MethodInvoker(OnStockPaintObjectsChanged);
				scrollBar.ScrollTo -= new EventHandler(OnScrollBarScrollTo);
			}
			base.Dispose(disposing);
		}

		#endregion

		#region Private Methods

		private object GetDragData(IRowData row)
		{
			if (row == null)
				return null;
			return row.DragData;
		}

		#endregion
	}
}

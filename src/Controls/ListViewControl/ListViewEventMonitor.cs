/*
 * Turns mouse, keyboard and drag events from an attached list view control into selection, focus
 * and scroll changes on a controller. Mouse presses and releases act at once, chosen by modifier
 * keys and button. KeyDown only records the key; the Application.Idle handler acts on it later and
 * then clears it. Dragging within 8 pixels of the top or bottom edge starts a timer that shifts
 * the top row while a mouse button stays down. Most navigation helpers compute a target index,
 * scroll it into view, fetch that row and pass it to Select, SelectTo or SetFocused.
 */
namespace SyriFen.Controls.ListViewControl
{
  using System;
  using System.Drawing;
  using System.Windows.Forms;

  public class ListViewEventMonitor: IDisposable
  {
    private IListView view;
    /// <summary>
    /// DragOver sets the interval to half of this (150 ms) each time it fires, and every tick sets
    /// it back to 300 ms.
    /// </summary>
    private readonly int scrollTimerInterval = 300;
    private Timer scrollTimer = new Timer();
    private IListViewController controller;
    private SelectionMode selectionMode;
    /// <summary>
    /// The TopRow value each timer tick applies. It is one row above or below the top row at the
    /// last DragOver.
    /// </summary>
    private int indexToScrollTo = -1;
    /// <summary>
    /// Holds the last key pressed before idle, or Keys.None when nothing is pending. Only that last
    /// key is acted on.
    /// </summary>
    private Keys keyData;
    private bool disposed = false;

    public SelectionMode SelectionMode
    {
      get { return selectionMode; }
      // Changing the mode also clears the controller's selection.
      set { SetSelectionMode(value); }
    }

    public IListView View
    {
      get { return view; }
      set { SetView(value); }
    }

    public ListViewEventMonitor(IListViewController controller)
    {
      this.controller = controller;
      // The static Idle event keeps a reference to this instance until Dispose removes the
      // handler.
      System.Windows.Forms.Application.Idle += ApplicationIdleHandler;
      scrollTimer.Tick += ScrollTimerTickHandler;
    }

    private void SetSelectionMode(SelectionMode mode)
    {
      this.selectionMode = mode;
      controller.ClearSelected();
    }

    private void SetView(IListView aView)
    {
      // Unhooks the old control before hooking the new one, so only one control feeds events.
      // Passing null just detaches.
      if(view != null)
      {
        DetachFromControl(view.Control);
      }

      view = aView;
      if(view != null)
      {
        AttachToControl(view.Control);
      }
    }

    private void AttachToControl(Control aView)
    {
      if(aView == null)
      {
        return;
      }

      aView.KeyDown += ControlKeyDownHandler;
      aView.MouseDown += ControlMouseDownHandler;
      aView.MouseUp += ControlMouseUpHandler;
      aView.DragOver += ControlDragOverHandler;
      aView.DragLeave += ControlDragLeaveHandler;
    }

    private void DetachFromControl(Control aView)
    {
      if(aView == null)
      {
        return;
      }

      aView.KeyDown -= ControlKeyDownHandler;
      aView.MouseDown -= ControlMouseDownHandler;
      aView.MouseUp -= ControlMouseUpHandler;
      aView.DragOver -= ControlDragOverHandler;
      aView.DragLeave -= ControlDragLeaveHandler;
    }

    private int GetFocusedIndex()
    {
      IRowData focused = controller.GetFocused();
      if(focused == null)
      {
        return -1;
      }
      int focusedIndex = controller.IndexOf(focused);
      return focusedIndex;
    }

    private void BringIndexIntoView(int index)
    {
      // Scrolls the least amount needed. With TopRow 10 and 5 complete rows (10–14), index 16
      // gives TopRow = 10 + (16 − 15) + 1 = 12, so rows 12–16 are visible. An index above the top
      // becomes the new TopRow, clamped to 0.
      if(index < controller.TopRow)
      {
        controller.TopRow = Math.Max(0, index);
      }
      else
      {
        if(index >= (controller.TopRow + view.CompleteRowsVisible))
        {
          controller.TopRow = controller.TopRow + (index - (controller.TopRow + view.CompleteRowsVisible)) + 1;
        }
      }
    }

    private void ControlKeyDownHandler(object sender, KeyEventArgs e)
    {
      keyData = e.KeyData;
    }

    private void ControlMouseDownHandler(object sender, MouseEventArgs e)
    {
      if(controller.RowCount == 0)
      {
        return;
      }

      if(selectionMode == SelectionMode.None)
      {
        return;
      }

      // The control that raises the event must itself implement IListView.
      IRowData row = (sender as IListView).GetRow(e.X, e.Y);

      if(row == null)
      {
        return;
      }

      // Precedence is Ctrl+Shift, then Shift, then Ctrl, then the right button. A right click with
      // a modifier is therefore handled as the modifier case.
      if((Control.ModifierKeys & Keys.Control) != 0 && (Control.ModifierKeys & Keys.Shift) != 0)
      {
        ShiftControlMouseDown(row);
      }
      else if((Control.ModifierKeys & Keys.Shift) != 0)
      {
        ShiftMouseDown(row);
      }
      else if((Control.ModifierKeys & Keys.Control) != 0)
      {
        ControlMouseDown(row);
      }
      else if(e.Button == MouseButtons.Right)
      {
        MouseRightButtonDown(row);
      }
      else
      {
        MouseDown(row);
      }
    }

    private void ControlMouseUpHandler(object sender, MouseEventArgs e)
    {
      if(controller.RowCount == 0)
      {
        return;
      }

      if(selectionMode == SelectionMode.None)
      {
        return;
      }

      IRowData row = (sender as IListView).GetRow(e.X, e.Y);

      if(row == null)
      {
        return;
      }

      // There is no right-button branch here, so a plain right-button release goes to MouseUp.
      if((Control.ModifierKeys & Keys.Control) != 0 && (Control.ModifierKeys & Keys.Shift) != 0)
      {
        ShiftControlMouseUp(row);
      }
      else if((Control.ModifierKeys & Keys.Shift) != 0)
      {
        ShiftMouseUp(row);
      }
      else if((Control.ModifierKeys & Keys.Control) != 0)
      {
        ControlMouseUp(row);
      }
      else
      {
        MouseUp(row);
      }
    }

    private void ControlDragOverHandler(object sender, DragEventArgs e)
    {
      // DragEventArgs carries screen coordinates. Only the 8-pixel bands at the top and bottom
      // edges reach the scroll logic.
      Point point = view.Control.PointToClient(new Point(e.X, e.Y));
      if(point.Y > 8 && point.Y < (view.Control.Height - 8))
      {
        return;
      }

      IRowData row = view.GetRow(point.X, point.Y);
      int index = controller.IndexOf(row);
      // With TopRow 5 and the pointer in the top band, the target becomes 4. A row at index 0, or
      // one outside the list, stops the timer instead.
      if(index > 0 && index <= (controller.RowCount - 1))
      {
        if(point.Y <= 8)
        {
          indexToScrollTo = controller.TopRow - 1;
        }
        else
        {
          indexToScrollTo = controller.TopRow + 1;
        }
        // speed up since we're already here
        scrollTimer.Interval = scrollTimerInterval / 2;
        scrollTimer.Start();
        return;
      }

      scrollTimer.Stop();
    }

    private void ControlDragLeaveHandler(object sender, EventArgs e)
    {
      scrollTimer.Stop();
    }

    private void ScrollTimerTickHandler(object sender, EventArgs e)
    {
      // Scrolling continues only while the left or right button is held. Once both are released
      // the timer stops through the drag-leave path.
      if((Control.MouseButtons & MouseButtons.Left) != 0 || (Control.MouseButtons & MouseButtons.Right) != 0)
      {
        scrollTimer.Interval = scrollTimerInterval;
        controller.TopRow = indexToScrollTo;
      }
      else
      {
        ControlDragLeaveHandler(sender, e);
      }
    }

    private void ApplicationIdleHandler(object sender, EventArgs e)
    {
      // Mono raises Idle on every thread's message loop; keys are acted on only on the view's own.
      if(keyData == Keys.None || (view != null && view.Control.InvokeRequired))
      {
        return;
      }

      // These returns leave keyData set, so the key stays pending for a later idle pass.
      if(controller.RowCount == 0)
      {
        return;
      }

      if(selectionMode == SelectionMode.None)
      {
        return;
      }

      // Keys.Space combined with the mouse-button bits equals navigation keys. Space|LButton is
      // PageUp, Space|RButton is Next, Space|LButton|RButton is End, Space|MButton is Home and
      // Space|MButton|RButton is Up. So those cases are Ctrl or Shift with the matching navigation
      // key.
      switch(keyData)
      {
        case(Keys.Control | Keys.Down):
          DownControl(GetFocusedIndex());
          break;
        // Ctrl+Up moves focus only and leaves the selection unchanged, like Ctrl+Down.
        case(Keys.Control | Keys.Space | Keys.MButton | Keys.RButton):
          UpControl(GetFocusedIndex());
          break;
        case(Keys.Shift | Keys.Down):
          DownShift(GetFocusedIndex());
          break;
        case(Keys.Shift | Keys.Space | Keys.MButton | Keys.RButton):
          UpShift(GetFocusedIndex());
          break;
        case(Keys.Up):
          Up(GetFocusedIndex());
          break;
        case(Keys.Down):
          Down(GetFocusedIndex());
          break;
        case(Keys.End):
          End();
          break;
        case(Keys.Home):
          Home();
          break;
        // Ctrl+Home and Ctrl+End select the first or last row, the same as plain Home and End.
        case(Keys.Control | Keys.Space | Keys.MButton):
          Home();
          break;
        case(Keys.Control | Keys.Space | Keys.LButton | Keys.RButton):
          End();
          break;
        case(Keys.Control | Keys.Space | Keys.RButton):
          PageDown(GetFocusedIndex());
          break;
        case(Keys.Control | Keys.Space | Keys.LButton):
          PageUp(GetFocusedIndex());
          break;
        case(Keys.Shift | Keys.Space | Keys.MButton):
          HomeShift();
          break;
        case(Keys.Shift | Keys.Space | Keys.LButton | Keys.RButton):
          EndShift();
          break;
        case(Keys.Next):
          PageDown(GetFocusedIndex());
          break;
        case(Keys.Prior):
          PageUp(GetFocusedIndex());
          break;
        case(Keys.Shift | Keys.Space | Keys.RButton):
          ShiftPageDown(GetFocusedIndex());
          break;
        case(Keys.Shift | Keys.Space | Keys.LButton):
          ShiftPageUp(GetFocusedIndex());
          break;
        // Ctrl+Space toggles the focused row in the selection.
        case(Keys.Control | Keys.Space):
          ControlSpace(GetFocusedIndex());
          break;
      }

      keyData = Keys.None;
    }

    private void DownControl(int focusedIndex)
    {
      if(focusedIndex < 0)
      {
        return;
      }

      if(focusedIndex < controller.RowCount)
      {
        IRowData row = null;
        if(GetDownData(focusedIndex, ref row))
        {
          controller.SetFocused(row);
        }
      }
    }

    private void UpControl(int focusedIndex)
    {
      if(focusedIndex < 0)
      {
        return;
      }

      if(focusedIndex > 0)
      {
        IRowData row = null;
        if(GetUpData(focusedIndex, ref row))
        {
          controller.SetFocused(row);
        }
      }
    }

    private void DownShift(int focusedIndex)
    {
      if(focusedIndex < 0 || controller.RowCount == 0)
      {
        return;
      }

      if(focusedIndex < controller.RowCount)
      {
        // In single selection, Shift+arrow acts as a plain arrow. Otherwise it replaces the
        // selection with the range from the pivot to the adjacent row.
        if(selectionMode == SelectionMode.SingleSelection)
        {
          Down(focusedIndex);
        }
        else
        {
          IRowData row = null;
          if(GetDownData(focusedIndex, ref row))
          {
            controller.SelectTo(row, true);
          }
        }
      }
    }

    private void UpShift(int focusedIndex)
    {
      if(focusedIndex < 0 || controller.RowCount == 0)
      {
        return;
      }

      if(focusedIndex > 0)
      {
        if(selectionMode == SelectionMode.SingleSelection)
        {
          Up(focusedIndex);
        }
        else
        {
          IRowData row = null;
          if(GetUpData(focusedIndex, ref row))
          {
            controller.SelectTo(row, true);
          }
        }
      }
    }

    private void Up(int focusedIndex)
    {
      if(focusedIndex < 0 || controller.RowCount == 0)
      {
        return;
      }

      if(focusedIndex > 0)
      {
        IRowData row = null;
        if(GetUpData(focusedIndex, ref row))
        {
          controller.Select(row);
        }
      }
    }

    private void Down(int focusedIndex)
    {
      if(focusedIndex < 0 || controller.RowCount == 0)
      {
        return;
      }

      if(focusedIndex < controller.RowCount)
      {
        IRowData row = null;
        if(GetDownData(focusedIndex, ref row))
        {
          controller.Select(row);
        }
      }
    }

    private void End()
    {
      IRowData row = null;
      if(GetEndData(ref row))
      {
        controller.Select(row);
      }
    }

    private void Home()
    {
      IRowData row = null;
      if(GetHomeData(ref row))
      {
        controller.Select(row);
      }
    }

    private void EndShift()
    {
      if(selectionMode == SelectionMode.SingleSelection)
      {
        End();
      }
      else
      {
        IRowData row = null;
        if(GetEndData(ref row))
        {
          controller.SelectTo(row, true);
        }
      }
    }

    private void HomeShift()
    {
      if(selectionMode == SelectionMode.SingleSelection)
      {
        Home();
      }
      else
      {
        IRowData row = null;
        if(GetHomeData(ref row))
        {
          controller.SelectTo(row, true);
        }
      }
    }

    private void PageDown(int focusedIndex)
    {
      // Nothing happens when focus is already on the last row.
      if(focusedIndex < 0 || focusedIndex == controller.RowCount - 1)
      {
        return;
      }

      IRowData row = null;
      if(GetNextPageDownRow(focusedIndex, ref row))
      {
        controller.Select(row);
      }
    }

    private void PageUp(int focusedIndex)
    {
      if(focusedIndex <= 0)
      {
        return;
      }

      IRowData row = null;
      if(GetNextPageUpRow(focusedIndex, ref row))
      {
        controller.Select(row);
      }
    }

    private void ShiftPageDown(int focusedIndex)
    {
      if(focusedIndex < 0 || focusedIndex == controller.RowCount - 1)
      {
        return;
      }

      IRowData row = null;
      if(GetNextPageDownRow(focusedIndex, ref row))
      {
        controller.SelectTo(row, true);
      }
    }

    private void ShiftPageUp(int focusedIndex)
    {
      if(focusedIndex <= 0)
      {
        return;
      }

      IRowData row = null;
      if(GetNextPageUpRow(focusedIndex, ref row))
      {
        controller.SelectTo(row, true);
      }
    }

    private void ControlSpace(int focusedIndex)
    {
      if(focusedIndex < 0)
      {
        return;
      }
      IRowData focused = null;
      if(controller.GetRowAt(focusedIndex, ref focused))
      {
        controller.AppendToSelected(focused, true);
      }
    }

    private void ControlMouseDown(IRowData row)
    {
      // In multi-selection a Ctrl press changes nothing; the row is toggled on release by
      // ControlMouseUp.
      if(selectionMode == SelectionMode.SingleSelection)
      {
        MouseDown(row);
      }
    }

    private void ShiftMouseDown(IRowData row)
    {
      if(selectionMode == SelectionMode.SingleSelection)
      {
        MouseDown(row);
      }
      else
      {
        controller.SelectTo(row, true);
      }
    }

    private void ShiftControlMouseDown(IRowData row)
    {
      if(selectionMode == SelectionMode.SingleSelection)
      {
        MouseDown(row);
      }
      else
      {
        // Passing false keeps the existing selection and adds the pivot-to-row range to it.
        controller.SelectTo(row, false);
      }
    }

    private void MouseRightButtonDown(IRowData row)
    {
      if(!row.IsSelected)
      {
        controller.Select(row);
      }
    }

    private void MouseDown(IRowData row)
    {
      // A row that is already selected is left alone on press. A multi-row selection stays intact
      // until MouseUp collapses it to this row.
      if(!row.IsSelected)
      {
        controller.Select(row);
      }
    }

    private void ControlMouseUp(IRowData row)
    {
      if(selectionMode != SelectionMode.SingleSelection)
      {
        controller.AppendToSelected(row, true);
      }
    }

    private static void ShiftMouseUp(IRowData row)
    {
    }

    private static void ShiftControlMouseUp(IRowData row)
    {
    }

    private void MouseUp(IRowData row)
    {
      // The first release after a context menu only clears the row's menu flag and leaves the
      // selection as it is.
      if(!row.IsContextMenuShowing)
      {
        if(controller.GetSelected().Length > 1 && row.IsSelected)
        {
          controller.Select(row);
        }
      }
      else
      {
        row.IsContextMenuShowing = false;
      }
    }

    private bool GetUpData(int focusedIndex, ref IRowData data)
    {
      // Refuses with one row or fewer, or when the controller's focused row is already first.
      // Otherwise it steps up one row, scrolls it into view and fetches it.
      if(controller.RowCount <= 1)
      {
        return false;
      }

      IRowData focused = controller.GetFocused();
      int index = -1;
      if(focused != null)
      {
        index = controller.IndexOf(focused);
      }

      if(index == 0)
      {
        return false;
      }

      focusedIndex--;
      BringIndexIntoView(focusedIndex);
      return controller.GetRowAt(focusedIndex, ref data);
    }

    private bool GetDownData(int focusedIndex, ref IRowData data)
    {
      if(controller.RowCount <= 1)
      {
        return false;
      }

      IRowData focused = controller.GetFocused();
      int index = -1;
      if(focused != null)
      {
        index = controller.IndexOf(focused);
      }
      // Refuses when the controller's focused row is already the last one.
      if(index == controller.RowCount - 1)
      {
        return false;
      }

      focusedIndex++;
      BringIndexIntoView(focusedIndex);
      return controller.GetRowAt(focusedIndex, ref data);
    }

    private bool GetHomeData(ref IRowData data)
    {
      if(controller.RowCount == 0)
      {
        return false;
      }

      BringIndexIntoView(0);
      return controller.GetRowAt(0, ref data);
    }

    private bool GetEndData(ref IRowData data)
    {
      if(controller.RowCount == 0)
      {
        return false;
      }

      BringIndexIntoView(controller.RowCount - 1);
      bool found = controller.GetRowAt(controller.RowCount - 1, ref data);
      return found;
    }

    private bool GetNextPageUpRow(int focusedIndex, ref IRowData data)
    {
      if(controller.RowCount == 0)
      {
        return false;
      }

      int pageSize = view.RowsVisible;

      int index;
      // With 10 rows visible and TopRow 20, focus on row 20 scrolls to TopRow 10 and returns row
      // 10. Focus on row 25 returns row 20 without scrolling.
      if(focusedIndex == controller.TopRow)
      {
        index = Math.Max(focusedIndex - pageSize, 0);
        controller.TopRow = index;
      }
      else
      {
        index = controller.TopRow;
      }

      return controller.GetRowAt(Math.Max(0, index), ref data);
    }

    private bool GetNextPageDownRow(int focusedIndex, ref IRowData data)
    {
      if(controller.RowCount == 0)
      {
        return false;
      }

      int pageSize = view.RowsVisible;

      int index;
      // With 10 rows visible and TopRow 20, focus on row 29 gives index 39 and TopRow 30. Focus on
      // row 25 returns row 29 without scrolling. Both results are clamped to the last row.
      if(focusedIndex == (pageSize + controller.TopRow) - 1)
      {
        index = focusedIndex + pageSize;
        controller.TopRow = index - view.RowsVisible + 1;
      }
      else
      {
        index = Math.Min(controller.TopRow + pageSize - 1, controller.RowCount - 1);
      }

      return controller.GetRowAt(Math.Min(controller.RowCount - 1, index), ref data);
    }

    public void Dispose()
    {
      // The flag makes repeated calls do nothing. The first call detaches the control, the Idle
      // handler and the timer.
      if(!disposed)
      {
        disposed = true;
        if(view != null && view.Control != null)
        {
          DetachFromControl(view.Control);
        }
        view = null;
        System.Windows.Forms.Application.Idle -= ApplicationIdleHandler;
        if(scrollTimer != null)
        {
          scrollTimer.Tick -= ScrollTimerTickHandler;
          scrollTimer.Dispose();
          scrollTimer = null;
        }
        controller = null;
        GC.SuppressFinalize(this);
      }
    }
  }
}

/*
 * Holds selection state as primary-key strings: a list of selected keys, the focused key, and a
 * pivot key that anchors range selection. Select and SetFocused set both focus and pivot to one
 * row. SelectTo selects the index range between the pivot and a target through the controller,
 * while AppendToSelected toggles one row and moves the pivot. Because rows are found by key and
 * index through the controller, the selection follows keys rather than positions.
 */
namespace SyriFen.Controls.ListViewControl
{
  using System.Collections;

  public class SelectionManager
  {
    private readonly IListViewController controller;
    private readonly ArrayList selected = new ArrayList();
    private string focused = string.Empty;
    private string pivot = string.Empty;

    public SelectionManager(IListViewController controller)
    {
      this.controller = controller;
    }

    public void Select(IRowData row)
    {
      ClearSelected();
      Add(row);
      focused = row.PrimaryKey;
      pivot = row.PrimaryKey;
    }

    public void SelectTo(IRowData row, bool clearSelected)
    {
      IRowData pivotRow = null;
      int pivotIndex = 0;
      // The pivot row's index is used when its key still resolves. Otherwise the focused key
      // becomes the pivot, and failing that index 0 is used.
      if(controller.GetRowFromId(pivot, ref pivotRow))
      {
        pivotIndex = controller.IndexOf(pivotRow);
      }
      else if(pivotIndex == 0 && focused.Length != 0)
      {
        if(controller.GetRowFromId(focused, ref pivotRow))
        {
          pivotIndex = controller.IndexOf(pivotRow);
          pivot = focused;
        }
      }

      int rowIndex = controller.IndexOf(row);
      // With the pivot at 3 and the target at 7, rows 3–7 are fetched.
      IRowData[] rows = GetRowRange(pivotIndex, rowIndex);
      IsSelected(pivot);
      if(clearSelected)
      {
        ClearSelected();
      }
      if(rows != null)
      {
        // A one-row range is added without checks. Longer ranges skip already selected rows and
        // rows excluded from multi-select.
        if(rows.Length == 1)
        {
          Add(rows[0]);
        }
        else
        {
          for(int index = 0; index < rows.Length; index++)
          {
            if(!IsSelected(rows[index]) && !rows[index].ExcludeFromMultiSelect)
            {
              Add(rows[index]);
            }
          }
        }
      }

      // Only focus moves; the pivot stays, so repeated Shift-clicks extend from the same anchor.
      focused = row.PrimaryKey;
    }

    public void AppendToSelected(IRowData row, bool deSelectSelected)
    {
      if(IsSelected(row))
      {
        if(deSelectSelected)
        {
          selected.Remove(row.PrimaryKey);
          pivot = row.PrimaryKey;
        }
      }
      else
      {
        if(!row.ExcludeFromMultiSelect)
        {
          // A new row is not added while the only selected row is excluded from multi-select.
          if(!(selected.Count == 1 && GetRowById(selected[0] as string).ExcludeFromMultiSelect))
          {
            Add(row);
            pivot = row.PrimaryKey;
          }
        }
      }

      focused = row.PrimaryKey;
    }

    public void ClearSelected()
    {
      selected.Clear();
    }

    public void ClearFocused()
    {
      focused = "";
      pivot = "";
    }

    public void SetFocused(IRowData row)
    {
      focused = row.PrimaryKey;
      pivot = row.PrimaryKey;
    }

    public bool IsSelected(string row)
    {
      return selected.Contains(row);
    }

    public bool IsFocused(string row)
    {
      return row == focused;
    }

    public bool IsSelected(IRowData row)
    {
      return selected.Contains(row.PrimaryKey);
    }

    public bool IsFocused(IRowData row)
    {
      return row.PrimaryKey == focused;
    }

    public string[] GetSelected()
    {
      string[] rows = new string[selected.Count];
      selected.CopyTo(rows, 0);
      return rows;
    }

    public string GetFocused()
    {
      return focused;
    }

    private void Add(IRowData row)
    {
      selected.Add(row.PrimaryKey);
    }

    private IRowData GetRowById(string id)
    {
      IRowData row = null;
      controller.GetRowFromId(id, ref row);
      return row;
    }

    private IRowData[] GetRowsAt(int index, int count)
    {
      IRowData[] row = null;
      controller.GetRowsAt(index, count, ref row);
      return row;
    }

    private IRowData[] GetRowRange(int from, int to)
    {
      // From 7 to 3 fetches GetRowsAt(3, 5); equal ends fetch a single row.
      return from < to ? GetRowsAt(from, to - from + 1) :
        (from > to ? GetRowsAt(to, from - to + 1) : GetRowsAt(to, 1));
    }
  }
}

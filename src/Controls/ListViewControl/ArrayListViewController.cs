/*
 * Keeps the rows in an ArrayList and serves the controller's lookups from it. Each lookup fills in
 * the row from rowData and then hands it to the base method. The base method copies selection and
 * focus state onto the row and reports success.
 */
namespace SyriFen.Controls.ListViewControl
{
    using System.Collections;
    using System;

	public class ArrayListViewController : ListViewController
	{
		#region private member variables

		protected ArrayList rowData = new ArrayList();

		#endregion

		#region Private Methods

		protected void ClearRowData()
		{
			rowData.Clear();
			// Also drops the cached focused row, because that row may no longer be in rowData.
			this.ClearCache();
		}
		#endregion

		#region Public Properties

		public ArrayList RowData
		{
			set 
			{
				rowData = value;
			}
			get
			{
				return rowData;
			}
		}
		#endregion


		#region Public ListViewController methods and properties
		public override int RowCount
		{
			get {return rowData.Count;}
		}
		public override int IndexOf(IRowData row)
		{
			return rowData.IndexOf(row);
		}
		public override bool GetRowAt(int index, ref IRowData row)
		{
			// `as` yields null for an entry that is not an IRowData, and the base then returns
			// false for it.
			row = rowData[index] as IRowData;
			return base.GetRowAt (index, ref row);
        }
        public override bool GetRowFromId(string id, ref IRowData row)
        {
            foreach (IRowData aRow in rowData)
            {
                // Rows are matched by primary key. When none matches, row keeps the value passed
                // in, and a null row makes the base return false.
                if (aRow.PrimaryKey == id)
                {
                    row = aRow;
                    break;
                }
            }

            return base.GetRowFromId(id, ref row);
        }
        public override bool GetRowsAt(int index, int count, ref IRowData[] rows)
        {
            rows = new IRowData[count];
            rowData.CopyTo(index, rows, 0, count);
            return base.GetRowsAt(index, count, ref rows);
        }
        #endregion
    }
}

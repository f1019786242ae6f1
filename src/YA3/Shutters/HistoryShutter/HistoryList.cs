using System;
using System.Collections;

namespace SyriFen.YA3.Shutters.HistoryShutter
{
	/// <summary>
	/// This class extends the functionality of the ArrayList class.  It overrides the IndexOf, Add and Clear methods.
	/// This allows us to send the list directly to the ListViewControl and have it UI update based on the list
	/// just like a ListView.
	/// </summary>
	public class HistoryList : ArrayList
	{
        // Used to find entries by phone number
        private readonly Hashtable keyToData = new Hashtable(5);
        private readonly Hashtable idToData = new Hashtable(5);

        /// <summary>
        /// Key for number, extension and local calendar day, so calls on the same day collapse into
        /// one row. The time of day is not part of the key.
        /// </summary>
        private static string MakeKeyFromEntry(YA3.Calllog.ICallLogEntry2 entry)
        {
            return entry.Number + '-' + entry.Extension + entry.Date.ToLocalTime().Date;
        }

        public HistoryListRowData GetEntryFor(object item)
		{
            // Items that are not history rows have no entry.
            if (!(item is HistoryListRowData))
                return null;

            HistoryListRowData hRowData = item as HistoryListRowData;

            // Finds the row stored for the same number, extension and day, which may be a
            // different object from the one passed in.
            return keyToData[MakeKeyFromEntry(((HistoryData)hRowData.Data).Entry)] as HistoryListRowData;
		}

        public HistoryListRowData GetDataById(string id)
        {
            return idToData[id] as HistoryListRowData;
        }

        /// <summary>
        /// Rows are matched by the number, extension and day key, not by reference, so a new row
        /// for the same day finds the row already listed.
        /// </summary>
        public override int IndexOf(object value)
		{
			if (value == null)
				return -1;
			for (int i = 0; i < Count; ++i) 
			{
				if (AreEqual(this[i], value))
					return i;
			}
			return -1;
		}

		public override int Add(object value)
		{
            HistoryListRowData rowData = value as HistoryListRowData;
            if (rowData != null)
            {
                // The lookup tables keep only the latest row for each id and each key. The list
                // itself still holds every row added.
                idToData[rowData.PrimaryKey] = rowData;
                keyToData[MakeKeyFromEntry(((HistoryData)rowData.Data).Entry)] = rowData;
            }
			return base.Add(value);
		}

		public override void Clear()
		{
			base.Clear();

            // The lookup tables are cleared together with the list so they never point to rows
            // that were removed.
            idToData.Clear();
            keyToData.Clear();
		}

		private static bool AreEqual(object obj1, object obj2)
		{
			// Both values must be history rows; any other type throws an invalid cast.
			if (((HistoryListRowData)obj1).Data == null || ((HistoryListRowData)obj2).Data == null)
				return false;

			YA3.Calllog.ICallLogEntry2 theData1 = ((HistoryData)((HistoryListRowData)obj1).Data).Entry;
			YA3.Calllog.ICallLogEntry2 theData2 = ((HistoryData)((HistoryListRowData)obj2).Data).Entry;

			if (String.Compare(MakeKeyFromEntry(theData1), MakeKeyFromEntry(theData2)) == 0)
				return true;
			else
				return false;
		}
	}
}

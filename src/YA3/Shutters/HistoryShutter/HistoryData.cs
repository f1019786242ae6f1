/*
 * Pairs one call-log entry with a count. HistoryListRowData starts the count at 1 and puts it in
 * front of the shown date once it is above one.
 */
using ICallLogEntry2 = SyriFen.YA3.Calllog.ICallLogEntry2;

namespace SyriFen.YA3.Shutters.HistoryShutter
{
	/// <summary>
	/// Summary description for HistoryData.
	/// </summary>
	public class HistoryData
	{
		int			count;
		ICallLogEntry2	entry;

		public int Count
		{
			get { return count; }
			set { count = value; }
		}

		public ICallLogEntry2 Entry
		{
			get { return entry; }
			set { entry = value; }
		}

		public HistoryData (int count, ICallLogEntry2 entry)
		{
			this.count = count;
			this.entry = entry;
		}
	}
}

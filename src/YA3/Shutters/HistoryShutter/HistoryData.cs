using IUtilityData = SyriFen.YA3.Calllog.ICallLogEntry2;

namespace SyriFen.YA3.Shutters.HistoryShutter
{
	/// <summary>
	/// Summary description for HistoryData.
	/// </summary>
	public class HistoryData
	{
		/// <summary>
		/// Number of calls merged into one history row.
		/// </summary>
		int			count;
		IUtilityData	entry;

		public int Count
		{
			get { return count; }
			set { count = value; }
		}

		public IUtilityData Entry
		{
			get { return entry; }
			set { entry = value; }
		}

		public HistoryData (int count, IUtilityData entry)
		{
			this.count = count;
			this.entry = entry;
		}
	}
}

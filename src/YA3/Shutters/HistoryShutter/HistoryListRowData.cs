/*
 * Holds the list-view state for one call-history row. That state is the call-log entry wrapped in
 * a HistoryData with count 1, a display label, and flags for selection, focus and the context
 * menu. The two formatting methods build a name text and a local date/time text from the entry,
 * and the constructor joins them into the label. Equality goes by the entry's Id through
 * PrimaryKey.
 */
using System;

using SyriFen.Library;

using SyriFen.Framework;

using SyriFen.Controls.ListViewControl;

using SyriFen.YA3.Services.DialService;

namespace SyriFen.YA3.Shutters.HistoryShutter
{
	/// <summary>
	/// Summary description for HistoryListRowData.
	/// </summary>
	public class HistoryListRowData : IRowData
	{
		#region Private Data
		
		private object		data;
					
				// the actual persisted history data info -- anything actually persisted should be stored in this room
		private bool		isSelected = false;
		private bool		isFocused  = false;
        private bool        isContextMenuShowing = false;
				// whether the the row data was selected or focused
		
		private string		label = String.Empty;
				// the display label for this History Item
		
		private readonly DialService	dialService;
        private readonly ActionListService actionService;
		#endregion

		#region Construction/Destruction

		public HistoryListRowData(YA3.Calllog.ICallLogEntry2 entry)
		{
			data = new HistoryData(1, entry);
			// The label is built only once, here. Later changes to Data, to Count or to the
			// current day do not change it unless Label is set.
			label = GetFormattedName() + ' ' + GetFormattedLocalDate();

			dialService = (DialService)SyriFen.Framework.App.ServiceRegistry.Lookup(typeof(DialService).FullName); 
            actionService = (ActionListService)SyriFen.Framework.App.ServiceRegistry.Lookup(typeof(ActionListService).FullName); 
		}

		#endregion

		#region Public Members
		/// <summary>
		/// Name and number together give "Name (Number)", either one alone gives just that one, and
		/// neither gives an empty string. A non-empty result then gets a space, the localized
		/// rs_onext string, a space and the extension.
		/// </summary>
		public string GetFormattedName()
		{
			if (data == null)
				return String.Empty;

			YA3.Calllog.ICallLogEntry2 theEntry = ((HistoryData)data).Entry;

			string temp;

			if (theEntry == null)
				temp = string.Empty;
			else if (theEntry.Number == null && theEntry.Name == null)
				temp = string.Empty;
			else
				if (theEntry.Number == null || theEntry.Number.Length == 0)
				temp = theEntry.Name == null ? string.Empty : theEntry.Name;
			else if (theEntry.Name == null || theEntry.Name.Length == 0)
				temp = theEntry.Number;
			else
				temp = theEntry.Name + " (" + theEntry.Number + ")";

			if (temp.Length != 0)
				if (theEntry != null && theEntry.Extension != null && theEntry.Extension != String.Empty)
				{
					string on = LocalizationHelper.LoadString("rs_onext", ResourceHelper.GetResourceManager());
					string ext = ' ' + on + ' ';
					temp += ext + theEntry.Extension;
				}
			return temp;
		}

		public string GetFormattedLocalDate()
		{
			if (data == null)
				return String.Empty;

			YA3.Calllog.ICallLogEntry2 theEntry = ((HistoryData)data).Entry;
			
			if (theEntry == null)
				return String.Empty;

			DateTime localDateTime = theEntry.Date.ToLocalTime();
			string dateStr = localDateTime.ToShortDateString();

			// Today's date is replaced by the localized string under the key today. Other days use
			// the current culture's short date format.
			if (localDateTime.Date == DateTime.Now.Date)
				dateStr = LocalizationHelper.LoadString("today", ResourceHelper.GetResourceManager());

			dateStr += ' ' + GetTimeFormatted(localDateTime);

			int count = ((HistoryData)data).Count;

			// A count above one goes in front: a count of 3 gives "3", then the rs_x string, a
			// space, and then the date and time.
			if (count > 1)
				return count + LocalizationHelper.LoadString("rs_x", ResourceHelper.GetResourceManager()) + " " + dateStr;
			else
				return dateStr;
		}
	
		#endregion

		#region Public Properties

		public object Data
		{
			get { return data; }
			set { data = value; }
		}

		public bool IsSelected
		{
			get { return isSelected; }
			set { isSelected = value; }
		}

		public string PrimaryKey
		{
			get
			{
				// This is the Id of the wrapped entry. Equals and HistoryList's id index both rely
				// on it.
				return ((HistoryData)data).Entry.Id;
			}
		}

		public bool IsFocused
		{
			get { return isFocused; }
			set { isFocused = value; }
		}
		
		public string Label
		{
			get { return label; }
			set { label = value; }
		}
		
		public object DragData
		{
			get
			{
				if (data == null || ((HistoryData)data).Entry == null)
					return null;
				return ((HistoryData)data).Entry;
			}

			set {} 
		}

		public bool ExcludeFromMultiSelect
		{
			get {return false; }
			set {}
		}


        public bool IsContextMenuShowing
        {
            get { return isContextMenuShowing; }
            set { isContextMenuShowing = value; }
        }
        #endregion

		#region Private Members


		/// <summary>
		/// Builds a 12-hour time with two-digit minutes: hour 0 becomes 12 and hour 13 becomes 1,
		/// so 13:07 gives "1:07" and 0:05 gives "12:05". The rs_a string is appended for hours
		/// below 12 and rs_p from 12 on, so 12:30 gives "12:30" followed by rs_p.
		/// </summary>
		private static string GetTimeFormatted(DateTime date)
		{
			string hour, min;
			hour = Convert.ToString(date.Hour);
			min = Convert.ToString(date.Minute);

			if (Convert.ToInt32(hour) > 12)
				hour = Convert.ToString(Convert.ToInt32(hour) - 12);
			else if (Convert.ToInt32(hour) == 0)
				hour = "12";

			if (Convert.ToInt32(min) < 10)
				min = '0' + min;

			if(date.Hour < 12)
				return hour + ':' + min + LocalizationHelper.LoadString("rs_a", ResourceHelper.GetResourceManager());
			else
				return hour + ':' + min + LocalizationHelper.LoadString("rs_p", ResourceHelper.GetResourceManager());
		}

		#endregion

		#region System.Object Override

		public override bool Equals(object obj)
		{
			HistoryListRowData hrd = obj as HistoryListRowData;
			if(hrd == null)
				return false;

			if(hrd.PrimaryKey == this.PrimaryKey)
				return true;
			
			return false;
		}

		public override int GetHashCode()
		{
			return label.GetHashCode()^data.GetHashCode();
		}

		#endregion
	}
}

/*
 * Wraps one QCMeeting as a list-view row and keeps the row's selection, focus and context-menu
 * flags beside it. The key and label come from the meeting's ID and Name, or are empty while no
 * meeting is held. The setters ignore null and non-QCMeeting values, so a meeting, once set,
 * cannot be cleared.
 */
using SyriFen.Controls;
 
namespace SyriFen.YA3.QuickConference
{
	public class QCListRowData : SyriFen.Controls.ListViewControl.IRowData
	{
		private QCMeeting		qcMeeting;	
		
		private bool			isSelected = false;
		private bool			isFocused = false;
		private bool			isContextMenuShowing = false;	//used when a rowcollection gets new data to know whether to show the context menu after update

		public QCListRowData(QCMeeting meeting)
		{
			// With a null meeting the field stays null, and PrimaryKey and Label then return empty
			// strings.
			if (meeting == null) return;
			qcMeeting = meeting;
		}

		#region IRowData Members

		public object Data
		{
			get{ return this.qcMeeting; }
			set
			{ 				
				if (value == null) return;
				if (!(value is QCMeeting)) return;
				
				qcMeeting = value as QCMeeting;
			}
		}

		public bool IsSelected
		{
			get{ return this.isSelected; }
			set{ this.isSelected = value; }
		}

		public string PrimaryKey
		{
			get
			{
				if (qcMeeting == null)
					return string.Empty;
					
				// An ID of 42 gives the key "42". An unsaved meeting keeps its default ID of -1
				// and gives "-1", which the controller treats as having no key.
				return qcMeeting.ID.ToString();
			}
		}

		public bool IsContextMenuShowing
		{
			get{return this.isContextMenuShowing; }
			set{this.isContextMenuShowing = value;}
		}

		public bool IsFocused
		{
			get{ return this.isFocused; }
			set { isFocused = value; }
		}

		public bool ExcludeFromMultiSelect
		{
			// Always false, and the setter discards its value, so these rows always take part in
			// multi-select.
			get{ return false; }
			set{}
		}

		public string Label
		{
			get
			{
				if (qcMeeting == null)
					return string.Empty;
					
				return this.qcMeeting.Name;
			}

			set{}
		}

		public object DragData
		{
			get
			{
				return qcMeeting;
			}
			set{}
		}
		#endregion
	}
}

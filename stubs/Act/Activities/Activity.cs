// Stand-in for the ACT! SDK: Act.Framework.Activities.Activity, a meeting, call or to-do.
using System;
using Act.Framework.CalendarDelegates;

namespace Act.Framework.Activities
{
	public class Activity : ActivityBase
	{
		public Activity()
		{
			ActivityId = Guid.NewGuid();
			EventName = string.Empty;
			Details = string.Empty;
		}

		public Guid ActivityId { get; private set; }

		public string EventName { get; set; }

		/// <summary>
		/// The details as RTF text.
		/// </summary>
		public string Details { get; set; }

		public DateTime StartTime { get; set; }

		public DateTime EndTime { get; set; }

		public int TypeId { get; set; }

		public bool IsCleared { get; set; }

		public CalendarDelegateGrantor Organizer { get; set; }

		/// <summary>
		/// True while the activity is one of its database's activities.
		/// </summary>
		public bool ExistsInDB { get; internal set; }
	}
}

using System;
using System.Collections;

namespace SyriFen.PIM.Act
{
	/// <summary>
	/// The activities of the "my record" contact of one database: schedule items when
	/// isSchedule is set, calendar items otherwise. Count is always zero; enumerating queries
	/// the database anew each time.
	/// </summary>
	class ActivityItemCollection : ICollection
	{
		private readonly object syncRoot;
		private readonly IFolder parent;
		private readonly object framework;
		private readonly bool isSchedule;
		private readonly IActServiceProvider service;

		internal ActivityItemCollection(IFolder parent, object frmwk, bool isSchedule, IActServiceProvider svc)
		{
			this.parent = parent;
			framework = frmwk;
			this.isSchedule = isSchedule;
			service = svc;
			syncRoot = new object();
		}

		#region ICollection Members

		public bool IsSynchronized
		{
			get {return false;}
		}

		public int Count
		{
			get {return 0;}
		}

		public void CopyTo(Array array, int index)
		{
			if(array != null && index >= 0)
			{
				int ix = index;
				foreach(IItem item in this)
				{
					array.SetValue(item,ix++);
				}
			}
		}

		public object SyncRoot
		{
			get { return syncRoot;}
		}
		#endregion

		#region IEnumerable Members

		public IEnumerator GetEnumerator()
		{
			ArrayList items = new ArrayList();
			foreach(object activity in service.GetActivities(framework))
			{
				// Filter is true for the activities that do not belong in this collection.
				if(service.Filter(activity, isSchedule))
				{
					continue;
				}
				if(isSchedule)
				{
					items.Add(service.CreateScheduleItem(parent, activity));
				}
				else
				{
					items.Add(service.CreateCalendarItem(parent, activity));
				}
			}
			return items.GetEnumerator();
		}

		#endregion
	}
}

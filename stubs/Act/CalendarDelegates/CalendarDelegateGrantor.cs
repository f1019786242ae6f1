// Stand-in for the ACT! SDK: Act.Framework.CalendarDelegates.CalendarDelegateGrantor, the user who owns a calendar, by the ID of the user's contact record.
using System;

namespace Act.Framework.CalendarDelegates
{
	public class CalendarDelegateGrantor
	{
		public CalendarDelegateGrantor(Guid key)
		{
			Key = key;
		}

		public Guid Key { get; private set; }
	}
}

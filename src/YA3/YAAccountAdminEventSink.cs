/*
 * Queue of account admin change events; Enqueue checks each event's type, and Dequeue casts the
 * base result to YAAccountAdminChangedEvent.
 */
using SyriFen.DistributedEventService;
using System;

namespace SyriFen.YA3
{
	/// <summary>
	/// YAAccountAdmin event sink for distributed events
	/// </summary>
	public class YAAccountAdminEventSink : DistributedEventSink
	{
		public YAAccountAdminChangedEvent Dequeue()
		{
			// A null from the base queue passes through this cast as null.
			return (YAAccountAdminChangedEvent)base.Dequeue();
		}

		public override void Enqueue(IDistributedEvent distributedEvent)
		{
			if (!(distributedEvent is YAAccountAdminChangedEvent))
				throw new ArgumentException("distributedEvent was expected to be of type YAAccountAdminChangedEvent.");

			base.Enqueue(distributedEvent);
		}
	}
}

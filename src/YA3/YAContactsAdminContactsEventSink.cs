/*
 * Queue of contacts admin change events; Enqueue admits only YAContactsAdminContactsChangedEvent,
 * so Dequeue returns that type.
 */
using SyriFen.DistributedEventService;
using System;

namespace SyriFen.YA3
{
	/// <summary>
	/// YAContactsAdminContacts event sink for distributed events
	/// </summary>
	public class YAContactsAdminContactsEventSink : DistributedEventSink
	{
		public YAContactsAdminContactsChangedEvent Dequeue()
		{
			// The cast relies on Enqueue's check below, which keeps other event types out of the
			// queue.
			return (YAContactsAdminContactsChangedEvent)base.Dequeue();
		}

		public override void Enqueue(IDistributedEvent distributedEvent)
		{
			if (!(distributedEvent is YAContactsAdminContactsChangedEvent))
				throw new ArgumentException("distributedEvent was expected to be of type YAContactsAdminContactsChangedEvent.");

			base.Enqueue(distributedEvent);
		}

	}
}

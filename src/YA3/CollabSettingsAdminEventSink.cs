/*
 * Queue of collaboration settings admin change events; Enqueue admits only
 * CollabSettingsAdminChangedEvent, which lets Dequeue cast the base result.
 */
using SyriFen.DistributedEventService;
using System;

namespace SyriFen.YA3
{
	/// <summary>
	/// CollabSettingsAdmin event sink for distributed events
	/// </summary>
	public class CollabSettingsAdminEventSink : DistributedEventSink
	{
		public CollabSettingsAdminChangedEvent Dequeue()
		{
			return (CollabSettingsAdminChangedEvent)base.Dequeue();
		}

		public override void Enqueue(IDistributedEvent distributedEvent)
		{
			// Null and every other event type throw here, before anything reaches the base queue.
			if (!(distributedEvent is CollabSettingsAdminChangedEvent))
				throw new ArgumentException("distributedEvent was expected to be of type CollabSettingsAdminChangedEvent.");

			base.Enqueue(distributedEvent);
		}

	}
}

/*
 * Queue that accepts only YAServerSettingsAdminChangedEvent, throwing ArgumentException for any
 * other event or null, and returns dequeued items as that type.
 */
namespace SyriFen.YA3
{
	using System;

	public class YAServerSettingsAdminEventSink : SyriFen.DistributedEventService.DistributedEventSink
	{
		public YAServerSettingsAdminChangedEvent Dequeue()
		{
			return (YAServerSettingsAdminChangedEvent)base.Dequeue();
		}

		public override void Enqueue(SyriFen.DistributedEventService.IDistributedEvent distributedEvent)
		{
			if(!(distributedEvent is YAServerSettingsAdminChangedEvent))
			{
				throw new System.ArgumentException("distributedEvent was expected to be of type YAServerSettingsAdminChangedEvent.");
			}
			base.Enqueue(distributedEvent);
		}
	}
}

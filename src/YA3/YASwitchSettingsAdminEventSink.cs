/*
 * Queue for switch settings change events. Enqueue refuses anything that is not a
 * YASwitchSettingsAdminChangedEvent, null included, with ArgumentException, and Dequeue casts the
 * base queue's item back to that type.
 */
namespace SyriFen.YA3
{
	using System;

	public class YASwitchSettingsAdminEventSink : SyriFen.DistributedEventService.DistributedEventSink
	{
		public YASwitchSettingsAdminChangedEvent Dequeue()
		{
			return (YASwitchSettingsAdminChangedEvent)base.Dequeue();
		}

		public override void Enqueue(SyriFen.DistributedEventService.IDistributedEvent distributedEvent)
		{
			if(!(distributedEvent is YASwitchSettingsAdminChangedEvent))
			{
				throw new System.ArgumentException("distributedEvent was expected to be of type YASwitchSettingsAdminChangedEvent.");
			}
			base.Enqueue(distributedEvent);
		}
	}
}

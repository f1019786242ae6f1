/*
 * Queue for licensing change events. It rejects any other event type, and null, with
 * ArgumentException, and casts dequeued items back to YALicensingAdminChangedEvent.
 */
namespace SyriFen.YA3
{
	using System;

	public class YALicensingAdminEventSink : SyriFen.DistributedEventService.DistributedEventSink
	{
		public YALicensingAdminChangedEvent Dequeue()
		{
			return (YALicensingAdminChangedEvent)base.Dequeue ();
		}

		public override void Enqueue(SyriFen.DistributedEventService.IDistributedEvent distributedEvent)
		{
			if(!(distributedEvent is YALicensingAdminChangedEvent))
			{
				throw new System.ArgumentException("distributedEvent was expected to be of type YALicensingAdminChangedEvent.");
			}
			base.Enqueue(distributedEvent);
		}
	}
}

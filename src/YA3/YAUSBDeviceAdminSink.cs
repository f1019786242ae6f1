/*
 * Queue restricted to YAUSBDeviceAdminChangedEvent. Other events and null are refused with
 * ArgumentException, and Dequeue returns items cast to that type.
 */
namespace SyriFen.YA3
{
	using System;

	public class YAUSBDeviceAdminSink : SyriFen.DistributedEventService.DistributedEventSink
	{
		public YAUSBDeviceAdminChangedEvent Dequeue()
		{
			return (YAUSBDeviceAdminChangedEvent)base.Dequeue();
		}

		public override void Enqueue(SyriFen.DistributedEventService.IDistributedEvent distributedEvent)
		{
			if(!(distributedEvent is YAUSBDeviceAdminChangedEvent))
			{
				throw new System.ArgumentException("distributedEvent was expected to be of type YAUSBDeviceAdminChangedEvent.");
			}
			base.Enqueue(distributedEvent);
		}
	}
}

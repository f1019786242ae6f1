/*
 * Queue restricted to YAServerErrorOccuredEvent. Other event types and null are refused with
 * ArgumentException, and Dequeue returns the base queue's item cast to that type.
 */
namespace SyriFen.YA3
{
	using System;

	public class YAServerErrorOccuredEventSink : SyriFen.DistributedEventService.DistributedEventSink
	{
		public YAServerErrorOccuredEvent Dequeue()
		{
			return (YAServerErrorOccuredEvent)base.Dequeue();
		}

		public override void Enqueue(SyriFen.DistributedEventService.IDistributedEvent distributedEvent)
		{
			if(!(distributedEvent is YAServerErrorOccuredEvent))
			{
				throw new System.ArgumentException("distributedEvent was expected to be of type YAServerErrorOccuredEvent.");
			}
			base.Enqueue(distributedEvent);
		}
	}
}

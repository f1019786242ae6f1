/*
 * Queue restricted to YAPeerRelationshipAdminChangedEvent. Enqueue throws ArgumentException for
 * any other type or null before handing the event to the base queue, and Dequeue casts what the
 * base returns.
 */
namespace SyriFen.YA3
{
	using System;

	public class YAPeerRelationshipAdminEventSink : SyriFen.DistributedEventService.DistributedEventSink
	{
		public YAPeerRelationshipAdminChangedEvent Dequeue()
		{
			return (YAPeerRelationshipAdminChangedEvent)base.Dequeue();
		}

		public override void Enqueue(SyriFen.DistributedEventService.IDistributedEvent distributedEvent)
		{
			if(!(distributedEvent is YAPeerRelationshipAdminChangedEvent))
			{
				throw new System.ArgumentException("distributedEvent was expected to be of type YAPeerRelationshipAdminChangedEvent.");
			}
			base.Enqueue(distributedEvent);
		}
	}
}

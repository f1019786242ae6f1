/*
 * Queue for group change events that accepts only YAContactsAdminGroupsChangedEvent and hands
 * items back already cast to that type.
 */
namespace SyriFen.YA3
{
	using System;

	public class YAContactsAdminGroupsEventSink : SyriFen.DistributedEventService.DistributedEventSink
	{
		public YAContactsAdminGroupsChangedEvent Dequeue()
		{
			return (YAContactsAdminGroupsChangedEvent)base.Dequeue();
		}

		public override void Enqueue(SyriFen.DistributedEventService.IDistributedEvent distributedEvent)
		{
			// A null argument also fails this test and throws.
			if(!(distributedEvent is YAContactsAdminGroupsChangedEvent))
			{
				throw new System.ArgumentException("distributedEvent was expected to be of type YAContactsAdminGroupsChangedEvent.");
			}
			base.Enqueue(distributedEvent);
		}
	}
}

/*
 * Queue for licensing scheme change events. Enqueue throws ArgumentException for anything that is
 * not a YALicensingSchemeAdminChangedEvent, null included, and Dequeue returns items cast to that
 * type.
 */
namespace SyriFen.YA3
{
	using System;

	public class YALicensingSchemeAdminSink : SyriFen.DistributedEventService.DistributedEventSink
	{
		public YALicensingSchemeAdminChangedEvent Dequeue()
		{
			return (YALicensingSchemeAdminChangedEvent)base.Dequeue ();
		}

		public override void Enqueue(SyriFen.DistributedEventService.IDistributedEvent distributedEvent)
		{
			if(!(distributedEvent is YALicensingSchemeAdminChangedEvent))
			{
				throw new System.ArgumentException("distributedEvent was expected to be of type YALicensingSchemeAdminChangedEvent.");
			}
			base.Enqueue(distributedEvent);
		}
	}
}

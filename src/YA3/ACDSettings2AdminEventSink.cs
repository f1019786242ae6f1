/*
 * Queue of ACD settings 2 admin change events; Enqueue admits only ACDSettings2AdminChangedEvent,
 * so Dequeue can cast whatever the base queue hands back.
 */
using SyriFen.DistributedEventService;
using System;

namespace SyriFen.YA3
{
	/// <summary>
	/// ACD settings 2 admin event sink for distributed events
	/// </summary>
	public class ACDSettings2AdminEventSink : DistributedEventSink
	{
		public ACDSettings2AdminChangedEvent Dequeue()
		{
			return (ACDSettings2AdminChangedEvent)base.Dequeue();
		}

		public override void Enqueue(IDistributedEvent distributedEvent)
		{
			// A null argument also fails this check and throws.
			if (!(distributedEvent is ACDSettings2AdminChangedEvent))
				throw new ArgumentException("distributedEvent was expected to be of type ACDSettings2ChangedEvent.");

			base.Enqueue(distributedEvent);
		}

	}
}

/*
 * Queue of ACD settings admin change events; Enqueue checks the type before storing, and Dequeue
 * casts the base result to that type.
 */
using SyriFen.DistributedEventService;
using System;

namespace SyriFen.YA3
{
	/// <summary>
	/// ACD settings admin event sink for distributed events
	/// </summary>
	public class ACDSettingsAdminEventSink : DistributedEventSink
	{
		/// <summary>
		/// This hides, not overrides, the base Dequeue, so callers holding a DistributedEventSink
		/// reference get the untyped result.
		/// </summary>
		public ACDSettingsAdminChangedEvent Dequeue()
		{
			return (ACDSettingsAdminChangedEvent)base.Dequeue();
		}

		public override void Enqueue(IDistributedEvent distributedEvent)
		{
			if (!(distributedEvent is ACDSettingsAdminChangedEvent))
				throw new ArgumentException("distributedEvent was expected to be of type ACDSettingsChangedEvent.");

			base.Enqueue(distributedEvent);
		}

	}
}

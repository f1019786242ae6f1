/*
 * Wraps a received distributed event in EventArgs so the client can raise it to subscribers
 * through the DistributedEventHandler delegate.
 */
using System;

namespace SyriFen.DistributedEventService
{
	/// <summary>
	/// Contains event data for distributed events.
	/// </summary>
	public class DistributedEventArgs : EventArgs
	{
		private readonly IDistributedEvent dEvent;

		/// <summary>
		/// Gets the event data.
		/// </summary>
		public IDistributedEvent Event
		{
			get
			{
				return dEvent;
			}
		}

		public DistributedEventArgs(IDistributedEvent distributedEvent)
		{
			dEvent = distributedEvent;
		}
	}


	/// <summary> 
	/// The event handler delegate.
	/// </summary> 
	public delegate void DistributedEventHandler(object sender, DistributedEventArgs e);

}

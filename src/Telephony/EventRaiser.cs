/*
 * Raises an event by passing the sender and event arguments to the Events helper, either
 * synchronously or, in the subclass, asynchronously.
 */
using System;
using SyriFen.Utilities;

namespace SyriFen.Telephony
{
	public class EventRaiser
	{
		public virtual void RaiseEvent(Delegate d, object sender, EventArgs e)
		{
			Events.Raise(d, new object[] { sender, e });
		}
	}
	
	public class AsyncEventRaiser : EventRaiser
	{
		public override void RaiseEvent(Delegate d, object sender, EventArgs e)
		{
			Events.RaiseAsync(d, new object[] { sender, e });
		}
	}
}

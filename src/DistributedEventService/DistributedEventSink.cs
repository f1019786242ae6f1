/*
 * Acts as a remotable event sink whose shared queue is filled by Enqueue and drained by the
 * client's event thread; each enqueue also raises EventEnqueued.
 */
using System;

using SyriFen.Library;

namespace SyriFen.DistributedEventService
{
	/// <summary>
	/// Event sink for recieving distributed events.
	/// </summary>
	public class DistributedEventSink : MarshalByRefObject, IDistributedEventSink
	{
		private readonly SharedQueue eventQueue = new SharedQueue();

		private readonly string name = string.Empty;

		public DistributedEventSink(string name)
		{
			this.name = name;
		}

		public DistributedEventSink()
		{

		}

		/// <summary>
		/// Returning null gives the object an unlimited remoting lease, so remote references to the
		/// sink do not expire.
		/// </summary>
		public override object InitializeLifetimeService()
		{
			return null;
		}

		#region Events
		#region EventEnqueued
		public event EventHandler EventEnqueued;
		protected virtual void OnEventEnqueued(EventArgs args)
		{
			if (EventEnqueued != null)
				EventEnqueued(this, args);
		}
		#endregion
		#endregion

		#region IDistributedEventSink Implementation
		public virtual string Name
		{
			get
			{
				return name;
			}
		}
		public virtual void Initialize()
		{

		}
		public virtual void Uninitialize()
		{

		}
		public virtual void Enqueue(IDistributedEvent distributedEvent)
		{
		
			eventQueue.Enqueue(distributedEvent);

			// The event is already queued before this point, so handler exceptions are logged and
			// swallowed rather than reaching the enqueuing caller.
			try
			{
				OnEventEnqueued(new EventArgs());
			}
			catch(Exception e)
			{
				SyriFen.Application.Log.LogError("DistributedEventSink", "An exception was thrown in OnEventEnqueued.");
				SyriFen.Application.Log.LogException("DistributedEventSink", e);
			}
		}
		public virtual IDistributedEvent Dequeue()
		{
			// Queue items that are not IDistributedEvent come back as null through the as cast.
			return eventQueue.Dequeue() as IDistributedEvent;
		}
		#endregion
	}
}

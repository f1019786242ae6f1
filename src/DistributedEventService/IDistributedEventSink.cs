/*
 * Declares a named event queue with lifecycle calls, enqueue and dequeue, and a notification
 * raised on each enqueue.
 */
using System;

namespace SyriFen.DistributedEventService
{
	public interface IDistributedEventSink
	{
		/// <summary>
		/// Gets the name for the sink.
		/// </summary>
		string Name{get;}


		void Initialize();
		void Uninitialize();

		void Enqueue(IDistributedEvent distributedEvent);
		IDistributedEvent Dequeue();

		// Events
		event EventHandler EventEnqueued;
	}
}

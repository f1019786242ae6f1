using SyriFen.DistributedEventService;

namespace SyriFen.DistributedEventService
{
	/// <summary>
	/// Interface to the distributed event cache.
	/// </summary>
	public interface IDistributedEventSource
	{
		#region Administrative Methods
		/// <summary>
		/// Initializes the service.
		/// </summary>
		void Initialize();
		/// <summary>
		/// Un-Initializes the service.
		/// </summary>
		void Uninitialize();
		/// <summary>
		/// A quick simple method that can be invoked by clients to see if the service is still there.
		/// Throws excption on failure.
		/// </summary>
		bool IsAlive();
		#endregion

		#region General Methods
		/// <summary>
		/// Signals the event to the connected event sinks.
		/// </summary>
		/// <param name="distributedEvent">The event to signal.</param>
		void Signal(IDistributedEvent distributedEvent);


		/// <summary>
		/// Subscribes an event sink to an event.
		/// </summary>
		void Subscribe(string eventName, IDistributedEventSink eventSink);

		/// <summary>
		/// UnSubscribes an event sink to an event.
		/// </summary>
		void UnSubscribe(string eventName, IDistributedEventSink eventSink);

		#endregion
	}
}

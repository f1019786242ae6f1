/*
 * Declares a channel that delivers one event to a given sink object and reports the outcome as a
 * bool.
 */
using SyriFen.DistributedEventService;

namespace SyriFen.DistributedEventService
{
	/// <summary>
	/// A signal channel interface. This interface is used by the server
	/// to send events to clients.
	/// </summary>
	public interface IDistributedEventSourceSignalChannel
	{
		bool Signal(IDistributedEvent distributedEvent, object sink);
	}
}

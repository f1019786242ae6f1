/*
 * Handler signature for offline state changes, with sender and the new state details.
 */
namespace SyriFen.Application
{
	public delegate void OfflineStateChangedEventHandler(
		object						sender,
		OfflineStateChangedEventArgs	e);
}

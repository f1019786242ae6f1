/*
 * Handler signature for dialog hook notices, with sender and event details.
 */
namespace SyriFen.Application
{
	public delegate void DialogHookEventHandler(
		object				sender,
		DialogHookEventArgs	e);
}

/*
 * Handler signature for a received instant message, with sender and message details.
 */
namespace SyriFen.InstantMessaging
{
	public delegate void InstantMessageReceivedEventHandler(object sender, InstantMessageEventArgs e);
}

/*
 * Handler signature for a sent instant message, with sender and message details.
 */
namespace SyriFen.InstantMessaging
{
	public delegate void InstantMessageSentEventHandler(object sender, InstantMessageEventArgs e);
}

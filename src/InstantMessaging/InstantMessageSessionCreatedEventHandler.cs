/*
 * Handler signature raised when an instant message session is created.
 */
namespace SyriFen.InstantMessaging
{
	public delegate void InstantMessageSessionCreatedEventHandler(object sender, InstantMessageSessionCreatedEventArgs e);
}

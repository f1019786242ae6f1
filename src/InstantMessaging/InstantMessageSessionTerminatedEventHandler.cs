/*
 * Internal handler signature raised when an instant message session ends.
 */
namespace SyriFen.InstantMessaging
{
    internal delegate void InstantMessageSessionTerminatedEventHandler(object sender, InstantMessageSessionTerminatedEventArgs e);
}

/*
 * Internal handler signature for changes to a session's participants.
 */
namespace SyriFen.InstantMessaging
{
    internal delegate void SessionParticipantsChangedEventHandler(object sender, SessionParticipantsChangedEventArgs e);
}

/*
 * Internal marker saying whether session participants were added or removed.
 */
namespace SyriFen.InstantMessaging
{
    internal enum ParticipantsOperation
    {
        Undefined = -1,
        Added = 0,
        Removed = 1
    }
}

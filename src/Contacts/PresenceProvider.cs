/*
 * The messaging network a presence contact belongs to; Unknown is -1.
 */
namespace SyriFen.Contacts
{
	public enum PresenceProvider
	{
		Unknown = -1,
		MSN = 0,
		LCS = 1,
		WiredRed = 2,
		Collaboration = 3,
        SIP = 4,
        Skype = 5,
        AIM = 6
    }
}

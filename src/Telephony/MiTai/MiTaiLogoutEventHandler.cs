/*
 * Defines the callback type for logout events: it takes one MiTaiLogoutEvent and returns nothing.
 */
namespace SyriFen.Telephony.MiTai
{
	public delegate void MiTaiLogoutEventHandler(MiTaiLogoutEvent e);
}

/*
 * Whether an instant message inbox is closed or open.
 */
namespace SyriFen.InstantMessaging
{
	public enum InboxStatus
	{
		Closed,
		Open
	}
}

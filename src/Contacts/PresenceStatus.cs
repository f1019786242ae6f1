/*
 * Older presence states, marked obsolete in favor of a separate presence component.
 */
using System;

namespace SyriFen.Contacts
{
	[Obsolete("Should be using new Presence component form Core!")]
	public enum PresenceStatus
	{
		away,
		busy,
		idle,
		nostatus,
		offline,
		online,
		appearoffline
	}
}

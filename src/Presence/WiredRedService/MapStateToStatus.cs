using System;
using SyriFen.Contacts;
using SyriFen.Library;

namespace SyriFen.Presence.WiredRedService
{
	/// <summary>
	/// Translates between the presence and telephony states of a contact and the integers the
	/// WiredRed status properties carry (101 for presence, 10045 for telephony).
	/// </summary>
	internal class MapStateToStatus
	{
		private MapStateToStatus() {}

		/// <summary>
		/// 1 is the value SetContactStatus publishes when the user comes online; 0, a status
		/// without a value, is offline.
		/// </summary>
		public static int GetStatus(PresenceStatus status)
		{
			switch (status)
			{
				case PresenceStatus.online:
					return 1;
				case PresenceStatus.away:
					return 2;
				case PresenceStatus.busy:
					return 3;
				case PresenceStatus.idle:
					return 4;
				default:
					return 0;
			}
		}

		public static PresenceStatus GetStatus(int status)
		{
			switch (status)
			{
				case 1:
					return PresenceStatus.online;
				case 2:
					return PresenceStatus.away;
				case 3:
					return PresenceStatus.busy;
				case 4:
					return PresenceStatus.idle;
				default:
					return PresenceStatus.offline;
			}
		}

		/// <summary>
		/// The text published with the status (property 100), from the same resources as the
		/// status strings the service shows.
		/// </summary>
		public static string GetStatusString(PresenceStatus status)
		{
			switch (status)
			{
				case PresenceStatus.online:
					return LocalizationHelper.LoadString("online", ResourceHelper.GetResourceManager());
				case PresenceStatus.away:
				case PresenceStatus.idle:
					return LocalizationHelper.LoadString("away", ResourceHelper.GetResourceManager());
				case PresenceStatus.busy:
					return LocalizationHelper.LoadString("busy", ResourceHelper.GetResourceManager());
				default:
					return LocalizationHelper.LoadString("offline", ResourceHelper.GetResourceManager());
			}
		}

		/// <summary>
		/// SetTelephonyStatusForUserAsync publishes (int)TelephonyStatus, so the value is cast
		/// back; a value no member has is Unknown.
		/// </summary>
		public static TelephonyStatus GetTelephonyStatus(int status)
		{
			if (Enum.IsDefined(typeof(TelephonyStatus), status))
			{
				return (TelephonyStatus)status;
			}
			return TelephonyStatus.Unknown;
		}
	}
}

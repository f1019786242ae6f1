/*
 * Holds a meeting's dial-in and moderator details as public fields, with an ID of -1 until one is
 * assigned. GetModeratorUrl builds a moderator link from the URL, bridge number and moderator PIN.
 * Clone copies every field into a new instance. CompareTo reports only whether two meetings are
 * equal.
 */
using System;

namespace SyriFen.YA3.QuickConference
{
	public class QCMeeting : ICloneable, IComparable
	{
		public int ID;
		public string Name;
		public string AccessNumber;
		public string BridgeNumber;
		public string AccessPIN;
		public bool JoinAsModerator;
		public string ModeratorPIN;
		public string ModeratorURL;
		
		public QCMeeting()
		{
			this.ID = -1;
		}

		public string GetModeratorUrl()
		{
			string url = this.ModeratorURL;

			if (!string.IsNullOrEmpty(url))
			{
				url = url.Trim();

				// The trailing slash is added only when missing, so the path below never gets a
				// double slash.
				if (!url.EndsWith("/"))
				{
					url += "/";
				}

				// A URL "abc" with BridgeNumber "12" and ModeratorPIN "34" gives
				// "abc/conferences/bridge?id=12&pin=34". A null or empty URL is returned
				// unchanged.
				url = url + "conferences/bridge?id=" + this.BridgeNumber + "&pin=" + this.ModeratorPIN;
			}

			return url;
		}

		#region IComparable Members

		public object Clone()
		{
			return new QCMeeting()
			{
				ID = this.ID,
				Name = this.Name,
				AccessNumber = this.AccessNumber,
				BridgeNumber = this.BridgeNumber,
				AccessPIN = this.AccessPIN,
				JoinAsModerator = this.JoinAsModerator,
				ModeratorPIN = this.ModeratorPIN,
				ModeratorURL = this.ModeratorURL
			};
		}

		/// <summary>
		/// Returns 0 only when all eight fields match and -1 otherwise, so it gives no ordering,
		/// only equality. A non-QCMeeting argument throws ApplicationException.
		/// </summary>
		public int CompareTo(object obj)
		{
			QCMeeting meeting = obj as QCMeeting;
			if (meeting == null)
				throw new ApplicationException("Can not compare objects that are of different classes");

			if (ID != meeting.ID)
				return -1;
			if (Name != meeting.Name)
				return -1;
			if (AccessNumber != meeting.AccessNumber)
				return -1;
			if (BridgeNumber != meeting.BridgeNumber)
				return -1;
			if (AccessPIN != meeting.AccessPIN)
				return -1;
			if (JoinAsModerator != meeting.JoinAsModerator)
				return -1;
			if (ModeratorPIN != meeting.ModeratorPIN)
				return -1;
			if (ModeratorURL != meeting.ModeratorURL)
				return -1;
		
			return 0;
		}

		#endregion
	}
}

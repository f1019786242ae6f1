using System;

namespace SyriFen.InstantMessaging
{
	/// <summary>
	/// A new instant message session and the participants it started with.
	/// </summary>
	public class InstantMessageSessionCreatedEventArgs : EventArgs
	{
		private readonly string sessionId;
		private readonly string[] participants;

		public InstantMessageSessionCreatedEventArgs(string sessionId, string[] participants)
		{
			this.sessionId = sessionId;
			this.participants = (participants == null) ? new string[0] : participants;
		}

		public string SessionId { get { return sessionId; } }
		public string[] Participants { get { return participants; } }
	}
}

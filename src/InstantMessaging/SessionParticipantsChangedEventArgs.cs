using System;

namespace SyriFen.InstantMessaging
{
	/// <summary>
	/// Participants added to or removed from an instant message session.
	/// </summary>
	internal class SessionParticipantsChangedEventArgs : EventArgs
	{
		private readonly string sessionId;
		private readonly ParticipantsOperation operation;
		private readonly string[] participants;

		public SessionParticipantsChangedEventArgs(string sessionId, ParticipantsOperation operation, string[] participants)
		{
			this.sessionId = sessionId;
			this.operation = operation;
			this.participants = (participants == null) ? new string[0] : participants;
		}

		public string SessionId { get { return sessionId; } }
		public ParticipantsOperation Operation { get { return operation; } }
		public string[] Participants { get { return participants; } }
	}
}

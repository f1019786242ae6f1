using System;

namespace SyriFen.InstantMessaging
{
	/// <summary>
	/// An instant message sent or received in a session.
	/// </summary>
	public class InstantMessageEventArgs : EventArgs
	{
		private readonly string sessionId;
		private readonly string sender;
		private readonly string message;

		public InstantMessageEventArgs(string sessionId, string sender, string message)
		{
			this.sessionId = sessionId;
			this.sender = sender;
			this.message = message;
		}

		public string SessionId { get { return sessionId; } }
		public string Sender { get { return sender; } }
		public string Message { get { return message; } }
	}
}

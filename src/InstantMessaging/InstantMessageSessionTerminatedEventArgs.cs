using System;

namespace SyriFen.InstantMessaging
{
	/// <summary>
	/// An instant message session that has ended.
	/// </summary>
	internal class InstantMessageSessionTerminatedEventArgs : EventArgs
	{
		private readonly string sessionId;

		public InstantMessageSessionTerminatedEventArgs(string sessionId)
		{
			this.sessionId = sessionId;
		}

		public string SessionId { get { return sessionId; } }
	}
}

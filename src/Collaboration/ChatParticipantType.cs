namespace SyriFen.Collaboration
{
	/// <summary>
	/// Specifies the type of participant allowed to chat.
	/// </summary>
	public enum ChatParticipantType
	{
		/// <summary>
		/// Values are powers of two so they can be combined, e.g. Hosts | Presenters = 3.
		/// </summary>
		None = 0,
		Hosts = 1,
		Presenters = 2,
		Participants = 4,
	}
}

namespace SyriFen.Presence.WiredRedService
{
	/// <summary>
	/// Types of collaborative session message.
	/// </summary>
	internal enum CollabMessageType
	{
		/// <summary>
		/// Numbering starts at 1, matching ChatMessageType.
		/// </summary>
		Invite = 1 // Session invitation
	}
}

namespace SyriFen.Presence.WiredRedService
{
	/// <summary>
	/// These numeric codes are part of the message format, so existing values must not be
	/// renumbered.
	/// </summary>
	internal enum ChatMessageType
	{
		Message = 1, // Regular chat message
		AddParticipant = 2, // Add a new participant to the chat
		RemoveParticipant = 3, // Remove a participant from the chat
		Files = 4,
		FileSession = 5
	}
}

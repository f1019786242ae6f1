/*
 * Declares a contract for inviting an IWiredRedContact to a web or video collaboration session at
 * a given URL, with invitations also surfaced through the CollabInvite event.
 */
using SyriFen.Presence.WiredRedService;

namespace SyriFen.Presence
{
	public delegate void CollabInviteEventHandler(object sender, CollabInviteEventArgs args);

	public enum CollaborationType
	{
		/// <summary>
		/// None is value 0, so it is the default CollaborationType.
		/// </summary>
		None,
		Web,
		Video
	}

	public interface ICollabInviter
	{
		event CollabInviteEventHandler CollabInvite;
		bool Invite(IWiredRedContact contact, CollaborationType collabType, string sessionUrl);
	}
}

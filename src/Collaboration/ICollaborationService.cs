/*
 * Declares how collaboration accounts and sessions are managed on a server. Every method takes the
 * server's IPPortPair first, so one implementation can address several servers. Accounts are named
 * by userName.
 */
using SyriFen.Library;
using SyriFen.Contacts;

namespace SyriFen.Collaboration
{
	/// <summary>
	/// Interface for the communication between YA and the YAMiXMLServer relating to collaboration.
	/// </summary>
	public interface ICollaborationService
	{
		void CreateAccount(IPPortPair collabServerAddress, 
			string userName, string userDisplayName, string userPassword, 
			bool isAdministrator, 
			bool isAudioEnabled, bool isSharingEnabled, bool isVideoEnabled);

		void DeleteAccount(IPPortPair collabServerAddress, string userName);

		/// <summary>
		/// The account is found by userName; the new* parameters carry its replacement values,
		/// including a possibly different user name.
		/// </summary>
		void UpdateAccount(IPPortPair collabServerAddress, string userName, 
			string newUserName, string newUserDisplayName, string newUserPassword, 
			bool newIsAdministrator, 
			bool isAudioEnabled, bool isSharingEnabled, bool isVideoEnabled);

		string AuthenticateUser(IPPortPair collabServerAddress, string userName);

		/// <summary>
		/// Hands back one host URL and an array of participant URLs through out parameters.
		/// Contacts is untyped here, while the variant below takes IContact[].
		/// </summary>
		string CreateCollaboration(IPPortPair collabServerAddress, CollaborationSettings collabSettings, object[] contacts,
			out string collabURLForHost, out string[] collabURLsForParticipants);

		string CreateCollaborationWithNewContact(IPPortPair collabServerAddress, CollaborationSettings collabSettings, IContact[] contacts,
			out string collabURLForHost, out string[] collabURLsForParticipants);

		void DeleteCollaboration(IPPortPair collabServerAddress, string collabDN);

		string GetCollaborationsURL(IPPortPair collabServerAddress, string userDN);

		CollaborationSettings[] GetCollaborations(IPPortPair collabServerAddress, string userDN);

		string[] GetAllAccounts(IPPortPair collabServerAddress);
	}
}

// Stand-in for the YA server's collaboration service (YAServer/CollaborationService): keeps the
// collaborations created on each collaboration server, gives each a DN and its join links (the
// host's, the public one, and one per invited contact in the order of the contacts), lists those the
// user owns or that are public, and deletes them by DN.
using System;
using System.Collections;
using SyriFen.Collaboration;
using SyriFen.Contacts;
using SyriFen.Library;

namespace Stubs.YALoginServer
{
	public class CollaborationService : MarshalByRefObject, ICollaborationService
	{
		private readonly Hashtable servers = new Hashtable();
		private int created;

		private ArrayList Held(IPPortPair collabServerAddress)
		{
			string key = collabServerAddress.IP + ":" + collabServerAddress.Port;
			if (servers[key] == null)
				servers[key] = new ArrayList();
			return (ArrayList)servers[key];
		}

		public string CreateCollaborationWithNewContact(IPPortPair collabServerAddress, CollaborationSettings collabSettings, IContact[] contacts,
			out string collabURLForHost, out string[] collabURLsForParticipants)
		{
			lock (servers)
			{
				CollaborationSettings kept = new CollaborationSettings(collabSettings);
				kept.DN = "/" + (!string.IsNullOrEmpty(collabSettings.JoinCollabURLSufix) ? collabSettings.JoinCollabURLSufix : "collab" + ++created);
				kept.JoinCollabURL = collabURLForHost = CollaborationTools.BuildJoinCollabURL(collabServerAddress.IP, collabServerAddress.Port, kept.DN, kept.Owner, kept.Password);
				kept.JoinCollabPublicURL = CollaborationTools.BuildJoinCollabURL(collabServerAddress.IP, collabServerAddress.Port, kept.DN, null, kept.Password);
				collabURLsForParticipants = new string[contacts == null ? 0 : contacts.Length];
				for (int i = 0; i < collabURLsForParticipants.Length; i++)
				{
					IPresenceContact collabContact = CollaborationTools.GetCollaborationContact(contacts[i]);
					collabURLsForParticipants[i] = CollaborationTools.BuildJoinCollabURL(collabServerAddress.IP, collabServerAddress.Port, kept.DN,
						collabContact != null ? collabContact.LoginName : null, kept.Password);
				}
				Held(collabServerAddress).Add(kept);
				return kept.JoinCollabPublicURL;
			}
		}

		public CollaborationSettings[] GetCollaborations(IPPortPair collabServerAddress, string userDN)
		{
			ArrayList found = new ArrayList();
			lock (servers)
				foreach (CollaborationSettings c in Held(collabServerAddress))
					if (c.Owner == userDN || c.IsPublic)
						found.Add(c);
			return (CollaborationSettings[])found.ToArray(typeof(CollaborationSettings));
		}

		public void DeleteCollaboration(IPPortPair collabServerAddress, string collabDN)
		{
			lock (servers)
			{
				ArrayList held = Held(collabServerAddress);
				for (int i = held.Count - 1; i >= 0; i--)
					if (((CollaborationSettings)held[i]).DN == collabDN)
						held.RemoveAt(i);
			}
		}

		public void CreateAccount(IPPortPair collabServerAddress, string userName, string userDisplayName, string userPassword, bool isAdministrator,
			bool isAudioEnabled, bool isSharingEnabled, bool isVideoEnabled) { throw new NotSupportedException(); }
		public void DeleteAccount(IPPortPair collabServerAddress, string userName) { throw new NotSupportedException(); }
		public void UpdateAccount(IPPortPair collabServerAddress, string userName, string newUserName, string newUserDisplayName, string newUserPassword,
			bool newIsAdministrator, bool isAudioEnabled, bool isSharingEnabled, bool isVideoEnabled) { throw new NotSupportedException(); }
		public string AuthenticateUser(IPPortPair collabServerAddress, string userName) { throw new NotSupportedException(); }
		public string CreateCollaboration(IPPortPair collabServerAddress, CollaborationSettings collabSettings, object[] contacts,
			out string collabURLForHost, out string[] collabURLsForParticipants) { throw new NotSupportedException(); }
		public string GetCollaborationsURL(IPPortPair collabServerAddress, string userDN) { throw new NotSupportedException(); }
		public string[] GetAllAccounts(IPPortPair collabServerAddress) { throw new NotSupportedException(); }

		public override object InitializeLifetimeService()
		{
			return null;
		}
	}
}

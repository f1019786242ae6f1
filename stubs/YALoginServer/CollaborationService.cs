// Stand-in for the YA server's collaboration service (YAServer/CollaborationService): keeps the
// collaborations created on each collaboration server, gives each a DN and its join links (the
// host's, the public one, and one per invited contact in the order of the contacts), lists those the
// user owns or that are public, and deletes them by DN. It also stands in for the collaboration server
// itself: from the first collaboration made on a server address it answers that port over HTTP, where a
// join link (join.html?dn=...&sid=...) gives the collaboration's page, its topic and owner and everyone
// who has joined through a link with a sid.
using System;
using System.Collections;
using System.Net;
using System.Text;
using System.Threading;
using SyriFen.Collaboration;
using SyriFen.Contacts;
using SyriFen.Library;

namespace Stubs.YALoginServer
{
	public class CollaborationService : MarshalByRefObject, ICollaborationService
	{
		private readonly Hashtable servers = new Hashtable();
		private readonly Hashtable pages = new Hashtable();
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
				Serve(collabServerAddress);
				return kept.JoinCollabPublicURL;
			}
		}

		private void Serve(IPPortPair collabServerAddress)
		{
			string port = string.IsNullOrEmpty(collabServerAddress.Port) ? "80" : collabServerAddress.Port;
			if (pages[port] != null)
				return;
			HttpListener listener = new HttpListener();
			listener.Prefixes.Add("http://+:" + port + "/");
			listener.Start();
			pages[port] = new ArrayList();
			new Thread(delegate() { Answer(listener, collabServerAddress, (ArrayList)pages[port]); }) { IsBackground = true }.Start();
		}

		/// <summary>The page of the collaboration a join link names; the sid of the link joins it.</summary>
		private void Answer(HttpListener listener, IPPortPair collabServerAddress, ArrayList joined)
		{
			while (true)
			{
				HttpListenerContext context = listener.GetContext();
				string dn = context.Request.QueryString["dn"], sid = context.Request.QueryString["sid"];
				StringBuilder page = new StringBuilder("<html><head><title>Collaboration</title></head><body>");
				lock (servers)
				{
					CollaborationSettings found = null;
					foreach (CollaborationSettings c in Held(collabServerAddress))
						if (c.DN == dn)
							found = c;
					if (found == null)
						page.Append("<p>No collaboration " + WebUtility.HtmlEncode(dn) + " is held here.</p>");
					else
					{
						if (!string.IsNullOrEmpty(sid) && !joined.Contains(dn + "|" + sid))
							joined.Add(dn + "|" + sid);
						page.Append("<h1>" + WebUtility.HtmlEncode(found.Topic) + "</h1><p>Owner: " + WebUtility.HtmlEncode(found.Owner) + "</p><p>Joined:</p><ul>");
						foreach (string member in joined)
							if (member.StartsWith(dn + "|"))
								page.Append("<li>" + WebUtility.HtmlEncode(member.Substring(dn.Length + 1)) + "</li>");
						page.Append("</ul>");
						Console.WriteLine("Collaboration " + dn + (string.IsNullOrEmpty(sid) ? " shown" : " joined by " + sid));
					}
				}
				byte[] reply = Encoding.UTF8.GetBytes(page.Append("</body></html>").ToString());
				context.Response.ContentType = "text/html; charset=utf-8";
				context.Response.OutputStream.Write(reply, 0, reply.Length);
				context.Response.Close();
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

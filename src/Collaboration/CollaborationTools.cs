using System.Text;
using SyriFen.Contacts;
using Microsoft.Win32;

namespace SyriFen.Collaboration
{
	/// <summary>
	/// Various collaboration tools
	/// </summary>
	public class CollaborationTools
	{
		/// <summary>
		/// Private so the class is used only through its static helpers.
		/// </summary>
		private CollaborationTools()
		{
		}

		/// <summary>
		/// This method will build the string that represents the collaboration 
		/// URL (as pasted into your Web browser); for instance:
		///		http://localhost:7329/join.html?dn=/myCollabConf&amp;password=XXX&amp;sid=YYYY
		/// </summary>
		/// <param name="serverIP">CollabServer IP Address</param>
		/// <param name="serverPort">Collab Server TCP port</param>
		/// <param name="collabDN">Collaboration Distingushed Name</param>
		/// <param name="sid">Collaboration session Id</param>
		/// <param name="password">Collaboration password</param>
		/// <returns>A valid collaboration URL</returns>
		public static string BuildJoinCollabURL(string serverIP, string serverPort, string collabDN, string sid, string password)
		{
			StringBuilder strBuffer = new StringBuilder();
			strBuffer.Append("http://");
			strBuffer.Append(serverIP);
			// A null or empty port leaves the host without a colon, so the default HTTP port
			// applies.
			if ((serverPort != null) && (serverPort.Length > 0))
				strBuffer.Append(":"+serverPort);
			strBuffer.Append("/join.html?dn=");
			// The DN, password and sid are URL-encoded before being appended.
			if (collabDN != null)
				strBuffer.Append(System.Uri.EscapeDataString(collabDN));
			
			if ((password != null)&& (password.Length > 0))
				strBuffer.Append("&password="+System.Uri.EscapeDataString(password));

			if ((sid != null)&& (sid.Length > 0))
				strBuffer.Append("&sid="+System.Uri.EscapeDataString(sid));

			return strBuffer.ToString();
		}

		/// <summary>
		/// Obtains the PGi presence contact among the messengers of a contact
		/// </summary>
		/// <param name="contact">
		///		Contact whose messengers are searched
		///</param>
		/// <returns>The PGI Contact</returns>
		public static IPresenceContact GetCollaborationContact(IContact contact)
		{
			// A null contact, null messengers or an empty messenger list all return null.
			if (contact != null && contact.Messengers != null && contact.Messengers.Length > 0)
			{
				foreach (IPresenceContact imContact in contact.Messengers)
				{
					// Returns the first messenger whose provider is Collaboration (PGi); later matches are
					// ignored.
					if (imContact.PresenceProvider == PresenceProvider.Collaboration)
						return imContact;
				}
			}
			return null;
		}
	}
}

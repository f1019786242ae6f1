// Stand-in for Microsoft.Office.Interop.Outlook.NameSpace (Outlook automation): the MAPI store with
// its default folders, profiles and recipients, held as plain objects.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Outlook
{
	public class NameSpace
	{
		private readonly Dictionary<OlDefaultFolders, MAPIFolder> folders = new Dictionary<OlDefaultFolders, MAPIFolder>();
		private readonly Dictionary<string, Recipient> recipients = new Dictionary<string, Recipient>();

		/// <summary>
		/// The MAPI profiles Logon accepts by name.
		/// </summary>
		public readonly List<string> Profiles = new List<string>();

		public string CurrentProfileName { get; private set; }

		/// <summary>
		/// An empty profile name logs on to the first profile; a name that is not a profile fails as
		/// MAPI does.
		/// </summary>
		public void Logon(object Profile, object Password, object ShowDialog, object NewSession)
		{
			string profile = Profile as string;
			lock (this)
			{
				if (string.IsNullOrEmpty(profile))
					profile = Profiles.Count > 0 ? Profiles[0] : string.Empty;
				else if (!Profiles.Contains(profile))
					throw new COMException("The profile " + profile + " does not exist.");
				CurrentProfileName = profile;
			}
		}

		public MAPIFolder GetDefaultFolder(OlDefaultFolders FolderType)
		{
			lock (this)
			{
				MAPIFolder folder;
				if (!folders.TryGetValue(FolderType, out folder))
				{
					folder = new MAPIFolder(FolderType.ToString().Substring(8));
					folders[FolderType] = folder;
				}
				return folder;
			}
		}

		/// <summary>
		/// Adds an address entry for the name and returns its recipient; its EntryID finds it again.
		/// </summary>
		public Recipient CreateRecipient(string RecipientName)
		{
			Recipient recipient = new Recipient(Guid.NewGuid().ToString("N").ToUpperInvariant(), RecipientName);
			lock (this) recipients[recipient.EntryID] = recipient;
			return recipient;
		}

		public Recipient GetRecipientFromID(string EntryID)
		{
			lock (this)
			{
				Recipient recipient;
				if (EntryID == null || !recipients.TryGetValue(EntryID, out recipient))
					throw new COMException("The entry ID " + EntryID + " is not in the store.");
				return recipient;
			}
		}
	}
}

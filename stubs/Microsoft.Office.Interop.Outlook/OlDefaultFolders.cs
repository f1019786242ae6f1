// Stand-in for Microsoft.Office.Interop.Outlook.OlDefaultFolders (Outlook automation).
namespace Microsoft.Office.Interop.Outlook
{
	public enum OlDefaultFolders
	{
		olFolderDeletedItems = 3,
		olFolderOutbox = 4,
		olFolderSentMail = 5,
		olFolderInbox = 6,
		olFolderCalendar = 9,
		olFolderContacts = 10,
		olFolderJournal = 11,
		olFolderNotes = 12,
		olFolderTasks = 13,
		olFolderDrafts = 16
	}
}

/*
 * A journal entry built from one contents row. The body, submit time and subject are copied from
 * the cells, recipients are fetched from RootFolder, and display, folder and deleted state go
 * through RootFolder using the stored entry IDs.
 */
namespace SyriFen.PIM.OutlookEx
{
	using SyriFen.PIM.BaseClasses;
	using MAPISharp;

	class JournalItem : BaseJournalItem
	{
		readonly RootFolder Root;
		readonly byte[] EntryID;
		readonly byte[] ParentEntryID;

		public JournalItem(RootFolder root, MAPICell[] cells)
		{
			Root = root;
			EntryID = (byte[])Tools.Find(cells, MAPITag.PR_ENTRYID, null);
			ParentEntryID = (byte[])Tools.Find(cells, MAPITag.PR_PARENT_ENTRYID, null);
			Content = (string)Tools.Find(cells, MAPITag.PR_BODY, "");
			// A row without PR_CLIENT_SUBMIT_TIME gets DateTime.MinValue.
			Date = (System.DateTime)Tools.Find(cells, MAPITag.PR_CLIENT_SUBMIT_TIME, System.DateTime.MinValue);
			// The recipients are fetched in the constructor, so each journal item built costs one
			// RootFolder call.
			Recipients = Root.GetRecipients(EntryID);
			Subject = (string)Tools.Find(cells, MAPITag.PR_SUBJECT, "");
			ID = Root.BuildID(this, EntryID);
		}

		public override bool CanDisplay
		{
			get { return true; }
		}

		public override bool Deleted
		{
			get { return Root.IsGraveyard(ParentEntryID); }
		}

		public override bool Display()
		{
			// The result is whatever RootFolder.Display returns for this entry ID.
			return Root.Display(EntryID);
		}

		public override bool Exists
		{
			get { return true; }
		}

		public override IFolder Folder
		{
			get { return Root.GetFolder(ParentEntryID); }
		}
	}
}

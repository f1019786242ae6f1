/*
 * A mail message built from one contents row. Its properties are copied from the cells, and the
 * sender and recipients are resolved through RootFolder while the object is constructed. Display,
 * folder and deleted state go through RootFolder using the stored entry IDs.
 */
namespace SyriFen.PIM.OutlookEx
{
	using SyriFen.PIM.BaseClasses;
	using MAPISharp;

	class MailboxItem : BaseMailboxItem
	{
		readonly RootFolder Root;
		readonly byte[] EntryID;
		readonly byte[] ParentEntryID;
		readonly byte[] SenderEntryID;

		public MailboxItem(RootFolder root, MAPICell[] cells)
		{
			Root = root;
			// The date starts at MinValue so that each lookup below can keep the previous value
			// when its property is missing.
			Date = System.DateTime.MinValue;
			EntryID = (byte[])Tools.Find(cells, MAPITag.PR_ENTRYID, null);
			ParentEntryID = (byte[])Tools.Find(cells, MAPITag.PR_PARENT_ENTRYID, null);
			SenderEntryID = (byte[])Tools.Find(cells, MAPITag.PR_SENDER_ENTRYID, null);
			Content = (string)Tools.Find(cells, MAPITag.PR_BODY, "");
			// The client submit time replaces MinValue if it is present.
			Date = (System.DateTime)Tools.Find(cells, MAPITag.PR_CLIENT_SUBMIT_TIME, Date);
			// The delivery time takes precedence. A row with both times ends with the delivery
			// time, a row with only a submit time keeps that time, and a row with neither stays at
			// MinValue.
			Date = (System.DateTime)Tools.Find(cells, MAPITag.PR_MESSAGE_DELIVERY_TIME, Date);
			// SenderEntryID is null when PR_SENDER_ENTRYID is missing, and it is passed on as it
			// is.
			Originator = Root.GetOriginator(SenderEntryID);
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

/*
 * A note built from one contents row. It takes its display name from the subject and its text from
 * the body, and display, folder and deleted state go through RootFolder.
 */
namespace SyriFen.PIM.OutlookEx
{
	using SyriFen.PIM.BaseClasses;
	using MAPISharp;

	class NotepadItem : BaseNotepadItem
	{
		readonly RootFolder Root;
		readonly byte[] EntryID;
		readonly byte[] ParentEntryID;

		public NotepadItem(RootFolder root, MAPICell[] cells)
		{
			Root = root;
			EntryID = (byte[])Tools.Find(cells, MAPITag.PR_ENTRYID, null);
			ParentEntryID = (byte[])Tools.Find(cells, MAPITag.PR_PARENT_ENTRYID, null);
			// The note's display name comes from PR_SUBJECT, not PR_DISPLAY_NAME.
			DisplayName = (string)Tools.Find(cells, MAPITag.PR_SUBJECT, "");
			Content = (string)Tools.Find(cells, MAPITag.PR_BODY, "");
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

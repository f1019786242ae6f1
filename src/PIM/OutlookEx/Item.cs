/*
 * A generic store item that keeps only its entry ID and parent entry ID. It reports an empty name
 * and text and cannot be displayed, and it resolves its folder and deleted state through
 * RootFolder.
 */
namespace SyriFen.PIM.OutlookEx
{
	using SyriFen.PIM.BaseClasses;
	using MAPISharp;

	class Item : BaseItem
	{
		readonly RootFolder Root;
		readonly byte[] EntryID;
		readonly byte[] ParentEntryID;

		public Item(RootFolder root, MAPICell[] cells)
		{
			Root = root;
			EntryID = (byte[])Tools.Find(cells, MAPITag.PR_ENTRYID, null);
			ParentEntryID = (byte[])Tools.Find(cells, MAPITag.PR_PARENT_ENTRYID, null);
			// The ID is built after both entry IDs are read, because BuildID receives this object.
			ID = Root.BuildID(this, EntryID);
		}

		public override bool CanDisplay
		{
			get { return false; }
		}

		public override bool Deleted
		{
			// This is recomputed on every read by asking RootFolder whether the parent entry ID is
			// its graveyard folder.
			get { return Root.IsGraveyard(ParentEntryID); }
		}

		public override bool Display()
		{
			// This does nothing and returns false, which agrees with CanDisplay.
			return false;
		}

		public override bool Exists
		{
			get { return true; }
		}

		public override IFolder Folder
		{
			get { return Root.GetFolder(ParentEntryID); }
		}

		public override string Name
		{
			get { return ""; }
		}

		public override string ToString()
		{
			return "";
		}
	}
}

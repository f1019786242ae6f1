/*
 * Wraps one row of a MAPI folder hierarchy table as a folder. The constructor copies the needed
 * properties out of the row's cells once, using a default wherever a property is missing. The
 * navigating members pass the stored entry IDs back to the shared RootFolder, which opens
 * subfolders, contents, the parent and type lookups on demand.
 */
namespace SyriFen.PIM.OutlookEx
{
	using SyriFen.PIM.BaseClasses;
	using MAPISharp;
	using System.Collections;
	
	class Folder : BaseFolder, IOutlookExFolder
	{
		readonly RootFolder Root;
		readonly byte[] EntryID;
		readonly byte[] ParentEntryID;
		readonly byte[] StoreEntryID;
		readonly string DisplayName;
		readonly string ContainerClass;
		readonly MAPIContainerFlags ContainerFlags;
		readonly FolderScope Scope;
		readonly bool SubFolders;
		readonly int DisplayType;
		
		public Folder(RootFolder root, MAPICell[] cells)
		{
			Root = root;
			EntryID = (byte[])Tools.Find(cells, MAPITag.PR_ENTRYID, null);
			ParentEntryID = (byte[])Tools.Find(cells, MAPITag.PR_PARENT_ENTRYID, null);
			StoreEntryID = (byte[])Tools.Find(cells, MAPITag.PR_STORE_ENTRYID, null);
			DisplayName = (string)Tools.Find(cells, MAPITag.PR_DISPLAY_NAME, "");
			ContainerClass = (string)Tools.Find(cells, MAPITag.PR_CONTAINER_CLASS, "");
			// A missing PR_CONTAINER_FLAGS becomes 0. The value is passed unchanged to RootFolder
			// when subfolders or contents are opened.
			ContainerFlags = (MAPIContainerFlags)Tools.Find(cells, MAPITag.PR_CONTAINER_FLAGS, (MAPIContainerFlags)0);
			// This must follow the StoreEntryID assignment, because the scope is looked up from
			// the store's entry ID.
			Scope = Root.GetScope(StoreEntryID);
			// A missing PR_SUBFOLDERS counts as true, so Leaf reports false and callers still try
			// to list children.
			SubFolders = (bool)Tools.Find(cells, MAPITag.PR_SUBFOLDERS, true);
			DisplayType = (int)Tools.Find(cells, MAPITag.PR_DISPLAY_TYPE, 0);
			// The ID is built last, after every field is set, because BuildID receives this object
			// as well as the entry ID.
			ID = Root.BuildID(this, EntryID);
		}

		public override bool Available
		{
			get { return true; }
		}

		public override bool Exists
		{
			get { return true; }
		}

		public override ICollection Folders
		{
			get { return Root.GetFolders(EntryID, ContainerFlags); }
		}

		public override FolderScope FolderScope
		{
			get { return Scope; }
		}

		public override FolderType FolderType
		{
			get
			{
				// The match is exact and case-sensitive. For example, "IPF.Note" gives Mailbox,
				// but "IPF.Note.Other" or an empty class falls through to
				// RootFolder.GetFolderType.
				switch (ContainerClass)
				{
					// these are determined by the container class (more or less)
					case "IPF.Appointment": return FolderType.Calendar;
					case "IPF.Contact": return FolderType.AddressBook;
					case "IPF.Note": return FolderType.Mailbox;
					case "IPF.Journal": return FolderType.Journal;
					case "IPF.StickyNote": return FolderType.Notepad;
					case "IPF.Task": return FolderType.Schedule;
				}

				return Root.GetFolderType(EntryID);
			}
		}

		public override ICollection Items
		{
			get { return Root.GetContents(EntryID, ContainerFlags); }
		}

		public override string Name
		{
			get { return DisplayName; }
		}

		public override IFolder Parent
		{
			get { return Root.GetFolder(ParentEntryID); }
		}

		public override bool Leaf
		{
			get { return !SubFolders; }
		}

		public bool Shadow
		{
			// This is true only when PR_DISPLAY_TYPE equals this exact value. A missing property
			// reads as 0, so the result is false.
			get { return DisplayType == 327680; }
		}
	}
}

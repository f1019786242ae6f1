/*
 * Represents one address book entry as a generic item, reading its entry id, modification time and
 * display name from a property array, each falling back to a default when absent. Change
 * subscriptions go to the PIMSource handler table keyed by this item's ID, and the writable
 * IWABItem.Exists lets the source mark an entry as removed before raising its event.
 */
using System;

namespace SyriFen.PIM.WAB
{
	/// <summary>
	/// Implementation of IWABItem.
	/// </summary>

	internal class Item : SyriFen.PIM.BaseClasses.BaseItem, IWABItem
	{
		public Item(PIMSource source, MAPISharp.MAPICell[] cells)
		{
			this.source = source;
			// Find needs the cells sorted by tag. With the empty array SelectionEnumerator passes,
			// entryid stays null and BuildID uses its fixed fallback branch.
			this.entryid = (byte[]) Tools.Find(cells, MAPISharp.MAPITag.PR_ENTRYID,
				null);
			this.modtime = (DateTime) Tools.Find(cells,
				MAPISharp.MAPITag.PR_LAST_MODIFICATION_TIME, DateTime.MinValue);
			this.name = (string) Tools.Find(cells, MAPISharp.MAPITag.PR_DISPLAY_NAME,
				String.Empty);

			ID = Tools.BuildID(entryid);
		}

		public override bool CanDisplay
		{
			get
			{
				return false;
			}
		}

		public override bool Deleted
		{
			get
			{
				return false;
			}
		}

		public override bool Display()
		{
			source.View(entryid);
			return true;
		}

		public override bool Exists
		{
			get
			{
				return exists;
			}
		}

		public override IFolder Folder
		{
			get
			{
				return null;
			}
		}

		public override string Name
		{
			get
			{
				return name;
			}
		}

		public override string ToString()
		{
			return name;
		}

		public override event ItemChangedEventHandler Changed
		{
			add
			{
				source.AddHandler(this, value);
			}
			remove
			{
				source.RemoveHandler(this, value);
			}
		}

		public DateTime LastModificationTime
		{
			get
			{
				return modtime;
			}
		}

		bool IWABItem.Exists
		{
			get
			{
				return exists;
			}
			set
			{
				exists = value;
			}
		}

		private PIMSource source;
		private bool exists = true;

		private byte[] entryid;
		private DateTime modtime;
		private string name;
	}
}

/*
 * Stands in for an address book entry that could not be resolved. It keeps only the given ID and
 * reports that it does not exist, cannot be displayed and is not deleted.
 */
using MAPISharp; // add reference to "MAPISharp.dll"

using SyriFen.Contacts;
using SyriFen.PIM.BaseClasses;

namespace SyriFen.PIM.OutlookEx
{
	/// <summary>
	/// Summary description for DecoyAddressBookItem.
	/// </summary>
	internal class DecoyAddressBookItem : BaseAddressBookItem
	{
		public DecoyAddressBookItem ( RootFolder root, string id )
		{
			Root = root;
			ID = id;
		}

		private RootFolder Root;

		#region AbstractAddressBookItem Members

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

		public override bool Display ()
		{
			return false;
		}

		public override event ItemChangedEventHandler Changed
		{
			// Subscriptions are thrown away, but removal still reaches Root.Ignore, so a handler
			// added on a real item under the same ID can be released.
			add
			{
			}
			remove
			{
				Root.Ignore ( ID, value );
			}
		}

		public override bool Exists
		{
			get
			{
				return false;
			}
		}

		public override IFolder Folder
		{
			get
			{
				return Root;
			}
		}

		#endregion
	}
}

/*
 * One leaf address book folder per Act database, named and identified by the database name plus
 * AddressBook, e.g. a database named Sales gives Sales AddressBook. It holds a single
 * AddressBookItemCollection created in the constructor and bound to the database's framework, so
 * every read of Items returns that same collection.
 */
using System.Collections;

namespace SyriFen.PIM.Act
{
	using BaseClasses;

	class AddressBookItemFolder : BaseFolder
	{
		private const string ITEM_NAME = "AddressBook";

		private readonly object framework;
		private readonly AddressBookItemCollection col;
		private readonly IFolder parent;
		private readonly string name;

		public AddressBookItemFolder(Database db, IFolder parent, IActServiceProvider svc)
		{
			this.parent = parent;
			framework = db.Framework;
			ID = PIMID.BuildID("act", db.Name + ' ' + ITEM_NAME);
			col = new AddressBookItemCollection(this, framework, svc);
			name = db.Name;
		}

		#region Implementation of BaseFolder

		public override string Name
		{
			get
			{
				return name + ' ' + ITEM_NAME;
			}
		}

		public override bool Exists
		{
			get
			{
				return true;
			}
		}

		public override bool Available
		{
			get
			{
				return true;
			}
		}

		public override IFolder Parent
		{
			get
			{
				return parent;
			}
		}

		public override FolderType FolderType
		{
			get
			{
				return FolderType.AddressBook;
			}
		}

		public override FolderScope FolderScope
		{
			get
			{
				return FolderScope.Personal;
			}
		}

		public override ICollection Folders
		{
			get
			{
				// A leaf has no subfolders; a new empty array is returned on each read.
				return new IFolder[0];
			}
		}

		public override ICollection Items
		{
			get
			{
				return col;
			}
		}

		public override bool Leaf
		{
			get
			{
				return true;
			}
		}


		#endregion
	}
}

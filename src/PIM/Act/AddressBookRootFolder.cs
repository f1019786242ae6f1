/*
 * Builds the top AddressBooks folder for the Act source, registering itself in its parent's folder
 * list and creating one AddressBookItemFolder per database. It holds subfolders only and never
 * items.
 */
using System.Collections;

namespace SyriFen.PIM.Act
{
	using BaseClasses;

	class AddressBookRootFolder : BaseFolder
	{
		private const string ITEM_NAME = "AddressBook";

		private readonly IFolder parent;
		private readonly ArrayList folders;

		/// <summary>
		/// The parent must be a SimpleFolder or the cast throws, and the root is added to the
		/// parent before the databases are processed. Databases not yet logged on are logged on
		/// here; any exception from logging on or building a subfolder is rethrown as
		/// GeneralFailureException naming that database, stopping at the first failure while the
		/// root stays in the parent's folder list.
		/// </summary>
		public AddressBookRootFolder(DatabaseCollection databases, IFolder parent, IActServiceProvider svc)
		{
			folders = new ArrayList();
			this.parent = parent;
			((SimpleFolder)this.parent).Folders.Add(this);
			ID = PIMID.BuildID("act", "AddressBooks");
			foreach(Database db in databases)
			{
				try
				{
					if(!db.IsLoggedOn)
					{
						db.Logon();
					}
					AddressBookItemFolder abf = new AddressBookItemFolder(db, this, svc);
					folders.Add(abf);
				}
				catch(System.Exception)
				{
					throw new GeneralFailureException("Invalid password for database " + db.Name);
				}
			}
		}

		#region Implementation of BaseFolder

		public override string Name
		{
			get
			{
				// Appends s to give AddressBooks.
				return ITEM_NAME + 's';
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
				return folders;
			}
		}

		public override ICollection Items
		{
			get
			{
				return new IItem[0];
			}
		}

		public override bool Leaf
		{
			get
			{
				return false;
			}
		}
		#endregion
	}
}

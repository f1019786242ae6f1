using System;
using System.Collections;
using System.Runtime.InteropServices;
using Domino;
using SyriFen.Application;
using SyriFen.PIM.BaseClasses;

namespace SyriFen.PIM.LotusNotes
{
	internal class AddressBookItemFolder : BaseFolder
	{
		private readonly string name;
		private readonly IFolder parent;
		private readonly FolderScope scope;
		private readonly ItemCollection col;

		public AddressBookItemFolder(string name, IFolder parent, IDatabase db)
		{
			this.name = name;
			this.parent = parent;
			NotesView view = null;
			try
			{
				// Opens the database before checking the address-book flags, since those checks
				// run on the open database.
				if(!db.IsOpen) db.Open();
				if(db.IsPrivateAddressBook)
				{
					// Uses the view name chosen by SetVersion, which differs between Notes 7 and
					// later versions.
					view = db.GetView(Constants.ContactViewType);
					scope = FolderScope.Personal;
					if (this.name == null || this.name == string.Empty)
						this.name = "Personal Directory";
				}
				else if(db.IsPublicAddressBook)
				{
					view = db.GetView(Constants.PeopleViewType);
					scope = FolderScope.Global;
					if (this.name == null || this.name == string.Empty)
						this.name = "Domino Directory";
				}
				
				// If the database is neither private nor public, the view stays null and is still
				// passed to the collection.
				col = new ItemCollection(view, this, typeof(AddressBookItem),false);
				// The replica ID is shared by all replicas, so copies of one database get the same
				// folder ID.
				ID = PIMID.BuildID(Constants.SourceName, "AddressBooks/" + db.ReplicaID);
			}
			catch(COMException ex)
			{
				// Both handlers log and rethrow, so the caller still sees the original exception.
				Log.LogException(Constants.PIM, ex);
				throw;
			}
			catch(Exception ex)
			{
				Log.LogException("AddressBookItemFolder", ex);
				throw;
			}
		}
		#region IFolder Members
		/// <summary>
		/// See the base class for a description of this member.
		/// </summary>
		public override bool Available
		{
			get
			{
				return true;
			}
		}
		/// <summary>
		/// See <see cref="IFolder.FolderScope"/>.
		/// </summary>
		public override FolderScope FolderScope
		{
			get
			{
				return scope;
			}
		}

		/// <summary>
		/// See <see cref="IFolder.Parent"/>.
		/// </summary>
		public override IFolder Parent
		{
			get
			{
				return parent;
			}
		}

		/// <summary>
		/// See <see cref="IFolder.FolderType"/>.
		/// </summary>
		public override FolderType FolderType
		{
			get { return FolderType.AddressBook; }
		}

		/// <summary>
		/// See the base class for a description of this member.
		/// </summary>
		public override ICollection Items
		{
			get
			{
				return col;
			}
		}

		/// <summary>
		/// See the base class for a description of this member.
		/// </summary>
		public override bool Exists
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// See the base class for a description of this member.
		/// </summary>
		public override ICollection Folders
		{
            get
			{
				return new IFolder[0];
 			}
		}

		/// <summary>
		/// See the base class for a description of this member.
		/// </summary>
		public override string Name
		{
			get
			{
				return name;
			}
		}

		/// <summary>
		/// See the base class for a description of this member.
		/// </summary>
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

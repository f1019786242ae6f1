using System;
using System.Collections;
using System.Runtime.InteropServices;
using Domino;
using SyriFen.Application;
using SyriFen.PIM.BaseClasses;

namespace SyriFen.PIM.LotusNotes
{
	internal class AddressBookRootFolder : BaseFolder
	{
		//member variables
		private readonly IFolder parent;
		private readonly ArrayList folders;
        private readonly string name;
		private readonly NotesSession session;
        #region constructor

        public AddressBookRootFolder(IFolder parent, NotesSession session, IList databases)
		{
			ID = PIMID.BuildID(Constants.SourceName, "AddressBooks");
			this.name = Constants.AddressBooks;
			this.parent = parent;
			this.session = session;
			folders    = new ArrayList();

			try
			{
				// The session's address books are tried first; the notes.ini fallback runs only
				// when that list is missing or empty.
				Array books = ((ISession) this.session).AddressBooks as Array;

				NotesDatabase book = null;

			    // Somehow in very rare situations, sessions return blank address books every time.
			    if (books == null || books.Length == 0)
			    {

                    Log.LogInfo(Constants.PIM, "NotesSession's AddressBooks is null, try to open database according to the Notes.ini setting.");
			
				
                    // Something wrong with getting the address book from the notes session because
                    // the user doesn't have enough security privilege.  Let's try to open it
                    // according to the notes.ini setting.  For example, if user's mail server
                    // is LocalDomainServer, the names attribute of the notes.ini should be like:
                    // names = names.nsf, ddddd/orgtree, jjj/orgtree, ...
			
				
                    // now try to open from names.ini
                    string dbStr = ((ISession) session).GetEnvironmentString(Constants.Names, true);
				
				
                    // got 1 or more strings
                    if (dbStr != null && dbStr.Length > 0)
                    {
					
                        // the database order may be different after the close and open session
                        // operation. so, make sure we only open(by default) the first one,
                        // which generally is the personal address book.
					
                        if (dbStr.IndexOf(",") > 0)
                        {
                            dbStr = dbStr.Substring(0, dbStr.IndexOf(","));
                        }

                        // An empty server name opens the database locally.
                        book = ((ISession) session).GetDatabase(string.Empty, dbStr, false);
                    }
				
                    // if still fail to open the address book, try to open "names.nsf"
                    if (book == null)
                    {
                        Log.LogInfo(Constants.PIM, "Failed to open database according to the Notes.ini setting, try to open names.nsf manually.");
                        book = ((ISession) session).GetDatabase(string.Empty, Constants.names_nsf, false);
				    
                    }
				
                    // If can't find a valid address book, then throw an exception.
				
                    if (book == null)
                    {
                        throw new GeneralFailureException
                            ("PIM failed to load a valid Lotus Notes Address Book to integrate.");
                    }

                    AddBook2Database (book, databases);
                }
			    else
                {
                    bool got = false;

                    // One failing book is logged and skipped, so the other books still load.
                    for (int index = 0; index < books.Length; index++)
                    {
                        book = books.GetValue(index) as NotesDatabase;

                        try
                        {
                            if (book != null)
                            {
                                AddBook2Database(book, databases);
                                got = true;
                            }
                        }
                        catch (Exception ex)
                        {
                            Log.LogException("AddressBookRootFolder", ex);
                        }
                    }

                    // Fails only when no book got through AddBook2Database, including the case
                    // where all entries were null.
                    if(!got)
                    {
                        throw new GeneralFailureException("PIM failed to load a valid Lotus Notes Address Book to integrate.");
                    }
                }
			}
			catch(COMException ex)
			{
				Log.LogException(Constants.PIM, ex);
				throw;
			}
			catch(Exception ex)
			{
				Log.LogException("AddressBookRootFolder", ex);
				throw;
			}
		}

        #endregion

        #region implement all abstract properties and functions

        public override string Name
		{
			get
			{
                return name;
			}
		}

		public override FolderType FolderType
		{
            get { return FolderType.AddressBook; }
		}

		public override ICollection Folders
		{
            get { return folders; }
		}

		public override ICollection Items
		{
            get { return new Domino.IItem[0]; }
		}

		public override bool Available
		{
			get
			{
				return true;
			}
		}

		public override bool Exists
		{
            get { return true; }
		}

		public override FolderScope FolderScope
		{
            get	{ return FolderScope.Global;}
		}

		public override IFolder Parent
		{
            get	{ return parent; }
		}

		public override bool Leaf
		{
			get
			{
				return folders.Count == 0;
			}
		}
        #endregion

        #region other functions
        // check if the database is an address book
        private void AddBook2Database(IDatabase book, IList databases)
        {
            // Opens the database before the address-book flag checks; databases that are not
            // address books are left out of both lists.
            if (!book.IsOpen) book.Open();

            if (book.IsPrivateAddressBook || book.IsPublicAddressBook)
            {
                IFolder view = new AddressBookItemFolder(book.Title, this, book);
                folders.Add(view);
                // The caller's list receives the same database objects that back the folders.
                databases.Add(book);
            }
        }
		#endregion
	}
}

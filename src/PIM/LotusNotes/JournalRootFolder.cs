/*
 * Presents the journal.nsf database as a single leaf folder of journal items. The constructor
 * opens the database if needed, takes the ID from the database title, wraps its "All Documents"
 * view in an ItemCollection and adds the database to the caller's list. All the other members
 * return fixed values.
 */
using System.Collections;
using Domino;
using SyriFen.PIM.BaseClasses;

namespace SyriFen.PIM.LotusNotes
{
   internal class JournalRootFolder : BaseFolder
   {
      private readonly ItemCollection items;
      private readonly IFolder parent;

      public JournalRootFolder( ISession session, IFolder parent, IList databases ) 
      {
         this.parent = parent;
         // If no database comes back, the ID and items stay unset, so Items returns null for this
         // folder.
         NotesDatabase db = session.GetDatabase( string.Empty, "journal.nsf", false );
         if (db != null)
         {
            if (!db.IsOpen) 
            {
               db.Open();
            }

            ID = PIMID.BuildID( "lotusnotes", Tools.GetDbTitle(db) );
            NotesView view = db.GetView("All Documents");
            // The items are given this folder's parent as their folder.
            this.items = new ItemCollection(view, this.parent, typeof(JournalItem));
            // The database goes into the caller's list, which keeps a reference to it after this
            // constructor returns.
            databases.Add(db);
         }
      }

      public override bool Available
      {
         get
         {
            return true;
         }
      }

      public override FolderScope FolderScope
      {
         get
         {
            return FolderScope.Personal;
         }
      }

      #region BaseFolder overrides
      public override System.Collections.ICollection Folders
      {
         get
         {
            return new IFolder[0];
         }
      }

      public override System.Collections.ICollection Items
      {
         get
         {
            return items;
         }
      }
      #endregion BaseFolder overrides

      #region IFolder overrides
      public override bool Exists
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
            return FolderType.Journal;
         }
      }

      public override string Name
      {
         get
         {
            return "Journal";
         }
      }

      public override bool Leaf
      {
         get
         {
            return true;
         }
      
      }
      #endregion IFolder overrides
   }
}

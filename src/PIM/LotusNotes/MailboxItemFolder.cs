/*
 * Mirrors a Notes mail database as a tree of folders. The public constructor builds the
 * database-level folder, which holds no items itself. It adds a subfolder for each built-in view
 * in Constants.BuiltinMailboxViewNames that the database has, then one for each user view,
 * splitting backslash-separated names into nested folders. Each subfolder comes from the private
 * constructor and wraps one view in an ItemCollection of mail items. Each is also listed in its
 * parent's folders and recorded by short name in the top folder's folderTable, which is how later
 * paths find existing parents.
 */
using System;
using System.Collections;

using Domino;

using SyriFen.Application;
using SyriFen.PIM.BaseClasses;
using SyriFen.Text;

namespace SyriFen.PIM.LotusNotes
{
   internal class MailboxItemFolder : BaseFolder
   {
      private readonly IFolder parent;
      private readonly ArrayList folders;
      private readonly string name;
      private readonly ItemCollection col;
      private readonly Hashtable folderTable;
      private readonly FolderScope scope;

      public MailboxItemFolder( IDatabase db, IFolder parent ) 
      {
         this.name = "Mailbox-" + db.Title;
         // The scope is Personal when the database is a private address book and Global otherwise.
         this.scope = db.IsPrivateAddressBook ? FolderScope.Personal : FolderScope.Global;
         this.parent = parent;
         this.folders = new ArrayList();
         this.folderTable = new Hashtable();

         ID = PIMID.BuildID("lotusnotes", db.FileName);

         // Because the built-in folders go in first, a user path segment that matches a built-in
         // short name reuses that folder.
         BuildBuiltinFolders(db);
         BuildUserDefinedFolders(db);
      }

      private void BuildUserDefinedFolders(IDatabase db) 
      {
         System.Array views = db.Views as System.Array;
         int nameErrors = 0;
         if (views != null)
         {
            foreach( NotesView view in views)
            {
               string viewName = GetViewName(view, ref nameErrors);
               if (IsUserDefinedMailFolder(viewName))
               {
                  IFolder parent = this;
                  // For "A\B", "A" is found or created under this folder, then "B" under "A". A
                  // segment not yet in the table gets a new folder built on the current view, with
                  // the full view name as its ID, so an intermediate segment first seen inside a
                  // longer path wraps that longer path's view.
                  string[] parts = viewName.Split('\\');
                  foreach (string part in parts)
                  {
                     // Lookup is by segment name alone across all levels, so equal names under
                     // different parents resolve to the folder registered first.
                     if (FolderExists(part))
                     {
                        parent = GetFolder(part);
                     }
                     else
                     {
                        CreateFolder(view, part, viewName, parent);
                        parent = GetFolder(part);
                     }
                  }
               }
            }
         }
      }

      /// <summary>
      /// The new folder is listed under theParent only when theParent is a MailboxItemFolder, but
      /// it is registered in this folder's table whenever theParent is not null.
      /// </summary>
      private void CreateFolder(NotesView view, string shortName, string viewName, IFolder theParent)
      {
         MailboxItemFolder subFolder = new MailboxItemFolder(viewName, shortName, theParent, view);
         if (theParent != null)
         {
            MailboxItemFolder mbif = theParent as MailboxItemFolder;
            if (mbif != null)
            {
               mbif.folders.Add(subFolder);
            }

            // Only the database-level folder has a table; subfolders built by the private
            // constructor have none, which is why CreateFolder is called only from the public
            // constructor's build steps.
            this.folderTable[shortName] = subFolder;
         }
      }

      private IFolder GetFolder(string p)
      {
         return this.folderTable[p] as IFolder;
      }

      private bool FolderExists(string p)
      {
         return this.folderTable.ContainsKey(p);
      }

      private static bool IsUserDefinedMailFolder(string viewName)
      {
         // Views whose names start with "_" or "(" get no folder.
         return !viewName.StartsWith("_") && !viewName.StartsWith("(");
      }

      /// <summary>
      /// '@' characters are trimmed from both ends of the name. If reading the name fails, a
      /// substitute is built from this folder's name and a running error count, such as
      /// "Mailbox-Mail1" and then "Mailbox-Mail2", so substitutes stay distinct within one
      /// database.
      /// </summary>
      private string GetViewName(IView view, ref int nameErrors)
      {
         string shortName;
         try
         {
            shortName = view.Name.Trim('@');
         }
         catch (System.Runtime.InteropServices.COMException exception)
         {
            shortName = this.name + ++nameErrors;
            string s = "There was a problem getting a folder name from mailbox " + this.name +
               ".  Name " + shortName + " used instead.";
            Log.LogError("PIM", s, exception);
         }
         catch (Exception exception)
         {
            shortName = this.name + ++nameErrors;
            Log.LogException("MailboxItemFolder", exception);
         }
         return shortName;
      }

      private void BuildBuiltinFolders(IDatabase db)
      {
         foreach (string viewName in Constants.BuiltinMailboxViewNames)
         {
            // Parentheses, '$' and spaces are trimmed from both ends, so "($Inbox)" becomes
            // "Inbox".
            string shortName = viewName.Trim(new char[] {'(', ')', '$', ' '});
            // A failure while loading a view is logged and the loop moves on to the next one; a
            // view the database does not have is simply skipped.
            try
            {
               NotesView view = db.GetView(viewName);
               if (view != null)
               {
                  CreateFolder(view, shortName, viewName, this);
               }
            }
            catch (System.Runtime.InteropServices.COMException exception)
            {
               string s = "There was a problem loading the items from mailbox " + this.name +
                  " from folder " + shortName + ".";
               Log.LogError("PIM", s, exception);
            }
            catch (Exception exception)
            {
               Log.LogException("MailboxItemFolder", exception);
            }
         }
      }

      private MailboxItemFolder( string id, string name, IFolder parent, NotesView view ) 
      {
         this.ID = id;
         this.name = name;
         this.parent = parent;
         this.folders = new ArrayList();

         // Only a folder whose name equals the first built-in view name passes false as the
         // deleted flag. Items in every other folder are built with the flag set, so they report
         // Deleted true and Exists false.
         bool isInbox = name == Constants.BuiltinMailboxViewNames[0];
         col = new ItemCollection(view, (IFolder)this, typeof(MailboxItem), !isInbox);
      }

      public override string Name
      {
         get
         {
            return name;
         }
      }

      public override FolderType FolderType
      {
         get
         {
            return FolderType.Mailbox;
         }
      }

      #region BaseFolder Overrides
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
            // The database-level folder wraps no view, so it has no items of its own.
            return col != null ? (ICollection)col : new IItem[0];
         }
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
         get
         {
            return true;
         }
      }

      public override FolderScope FolderScope
      {
         get
         {
            return scope;
         }
      }

      public override IFolder Parent
      {
         get
         {
            return parent;
         }
      }

      public override bool Leaf
      {
         get
         {
            return (folders.Count == 0);
         }
      }

      #endregion BaseFolder Overrides
   }
}

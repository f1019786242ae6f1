/*
 * Serves as the fixed "Mailboxes" container above the per-database mail folders. It has a constant
 * ID and name and never holds items of its own. It gains child folders only through AddFolder,
 * which appends to the same list that Folders returns directly.
 */
using System.Collections;

using SyriFen.PIM.BaseClasses;

namespace SyriFen.PIM.LotusNotes
{
   internal class MailboxRootFolder : BaseFolder
   {
      private readonly IFolder parent;
      private readonly ArrayList folders;
      private readonly string name;

      #region Constructor
      public MailboxRootFolder( IFolder parent ) 
      {
         ID = PIMID.BuildID("lotusnotes", "Mailboxes");
         name = "Mailboxes";
         this.parent = parent;
         folders = new ArrayList();
      }
      #endregion Constructor

      #region BaseFolder overrides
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
            // A new empty array is returned on every call, so callers always see no items here.
            return new IItem[0];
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
            return FolderScope.Global;
         }
      }

      public override IFolder Parent
      {
         get
         {
            return parent;
         }
      }

      #endregion BaseFolder overrides

      /// <summary>
      /// There is no duplicate check, so adding the same folder twice lists it twice.
      /// </summary>
      internal void AddFolder( IFolder folder ) 
      {
         folders.Add( folder );
      }
   }
}

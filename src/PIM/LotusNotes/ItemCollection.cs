/*
 * Presents the entries of one Notes view as a collection of items. Count asks the view for its
 * entry count. Each enumeration starts a new ItemEnumerator, which builds one item of the given
 * type per entry, passing the stored folder and deleted flag. CopyTo walks that same enumeration,
 * and the collection keeps no items between calls.
 */
using System;
using System.Collections;
using Domino;
using SyriFen.Application;

namespace SyriFen.PIM.LotusNotes
{
   internal class ItemCollection : ICollection
   {
      private readonly NotesView view;
      private readonly object syncRoot;
      private readonly IFolder parent;
      private readonly Type type;
      private readonly bool deleted;

      public ItemCollection( NotesView view, IFolder parent, Type type ) 
      {
         deleted = false;
         this.type = type;
         this.parent = parent;
         this.view = view;
         this.syncRoot = new object();
      }

      public ItemCollection( NotesView view, IFolder parent, Type type, bool deleted )
         : this( view, parent, type )
      {
         this.deleted = deleted;
      }

      #region ICollection Members

      public bool IsSynchronized
      {
         get
         {
            return false;
         }
      }

      /// <summary>
      /// A null view or entry list counts as zero; a failure while reading the count is logged and
      /// also reported as zero instead of being thrown.
      /// </summary>
      public int Count
      {
         get
         {
            int count = 0;
            try
            {
               if (view != null && view.AllEntries != null)
               {
                  count = view.AllEntries.Count;
               }
               else
               {
                  count = 0;
               }
            }
            catch (System.Runtime.InteropServices.COMException)
            {
               string folderName = parent.FolderType.ToString();
               string s = "There was an error getting the count for the items in the " + folderName +
                  " folder named " + parent.Name + ".";
               Log.LogError("PIM", s);
            }
            catch (Exception exception)
            {
               Log.LogException("ItemCollextion", exception);
            }

            return count;
         }
      }

      public void CopyTo( Array array, int index )
      {
         // A null array or a negative index copies nothing; an array that is too small makes
         // SetValue throw partway through the copy.
         if (( array != null ) && ( index >= 0 )) 
         {
            int arrayIndex = index;
            foreach (IItem item in this) 
            {
               array.SetValue( item, arrayIndex++ );
            }
         }
      }

      public object SyncRoot
      {
         get
         {
            return syncRoot;
         }
      }

      #endregion

      #region IEnumerable Members

      public IEnumerator GetEnumerator()
      {
         // Every call returns a new enumerator, so enumerations run independently and each one
         // reads the view's entries again.
         return new ItemEnumerator( this.view, this.parent, this.type, this.deleted );
      }

      #endregion
   }
}

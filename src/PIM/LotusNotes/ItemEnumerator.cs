/*
 * Walks a Notes view one entry at a time and turns each entry's document into an item by
 * reflection. The constructor captures the view's entries once. MoveNext takes the first entry
 * when no item is current and otherwise the entry after currentEntry, then builds the requested
 * type from the document, the folder and the deleted flag. A failure to get an entry or build an
 * item ends the enumeration instead of throwing.
 */
using System;
using System.Collections;
using System.Reflection;

using Domino;
using SyriFen.Application;

namespace SyriFen.PIM.LotusNotes
{
   internal class ItemEnumerator : IEnumerator
   {
      private NotesViewEntry currentEntry;
      private readonly NotesViewEntryCollection viewCollection;
      private readonly IFolder parent;
      private readonly Type type;
      private IItem currentItem;

      private readonly bool deleted;

      #region IEnumerator Members

      /// <summary>
      /// An error while reading the entries is logged and rethrown, so a broken view fails at
      /// GetEnumerator; a null view leaves no entries, and the enumeration is empty.
      /// </summary>
      public ItemEnumerator( IView view, IFolder parent, Type type, bool deleted )
      {
         this.deleted = deleted;
         this.type = type;
         this.parent = parent;
         try
         {
            if (view != null)
               this.viewCollection = view.AllEntries;
         }
         catch (System.Runtime.InteropServices.COMException exception)
         {
            Log.LogException("PIM", exception);
            throw;
         }
         catch (Exception exception)
         {
            Log.LogException("ItemEnumerator", exception);
            throw;
         }
      }

      /// <summary>
      /// With currentItem cleared, the next MoveNext starts again from the first entry.
      /// </summary>
      public void Reset()
      {
         currentItem = null;
         currentEntry = null;
      }

      public Object Current
      {
         get
         {
            if( currentItem != null)
            {
               return currentItem;
            }

            // Thrown before the first MoveNext and after the enumeration has ended.
            throw new InvalidOperationException();                              
         }
      }
        
      public bool MoveNext()
      {  
         currentItem = GetNextItem();

         // A null item ends the enumeration, whether it comes from the end of the view or from a
         // failure.
         return !(currentItem == null);
      }  

      #endregion

      private IItem GetNextItem()
      {
         try
         {
            if (viewCollection == null)
            {
               currentEntry = null;
            }
            else if (currentItem == null)
            {
               currentEntry = viewCollection.GetFirstEntry();
            }
            else
            {
               currentEntry = viewCollection.GetNextEntry(currentEntry);
            }

            if (currentEntry != null)
            {
               try
               {
                  Type[] types = new Type[3];
                  types[0] = typeof( NotesDocument );
                  types[1] = typeof( IFolder );
                  types[2] = typeof( bool );

                  // The type needs a public constructor taking (NotesDocument, IFolder, bool). If
                  // it has none, GetConstructor returns null, and the exception that follows is
                  // logged and ends the enumeration.
                  ConstructorInfo info = type.GetConstructor( types );
                  object[] objects = new object[3];
                  objects[0] = currentEntry.Document;
                  objects[1] = parent;
                  objects[2] = deleted;

                  // A constructor result that is not an IItem also comes back null and ends the
                  // enumeration.
                  IItem result = info.Invoke(objects) as IItem;
                  return result;
               }
               catch (ArgumentNullException)
               {
                  return null;
               }
            }
         }
         catch (System.Runtime.InteropServices.COMException exception)
         {
            Log.LogException("PIM", exception);
            return null;
         }
         catch (Exception exception)
         {
            Log.LogException("ItemEnumerator", exception);
            return null;
         }
         return null;
      }
   }
}

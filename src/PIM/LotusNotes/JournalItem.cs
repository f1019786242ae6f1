/*
 * Copies the body, subject, diary date and Notes URL of a Notes journal document into a journal
 * item. Its ID joins the lotusnotes prefix, "JournalEntry/" and the document id, and Display hands
 * the stored URL to the shell.
 */
using System.Diagnostics;

using Domino;
using SyriFen.PIM.BaseClasses;

namespace SyriFen.PIM.LotusNotes
{
   internal class JournalItem : BaseJournalItem
   {
      private readonly IFolder parent;
      private readonly string notesUrl;
      private readonly bool deleted;

      public JournalItem( NotesDocument doc, IFolder parent, bool deleted )
      {
         this.deleted = deleted;
         this.parent = parent;

         this.notesUrl = Tools.GetNotesUrl(doc);
         Content = Tools.GetItemValue(doc, "Body");
         Subject = Tools.GetItemValue(doc, "Subject");
         Date = Tools.StringToDate(Tools.GetItemValue(doc, "DiaryDate"));
         ID = PIMID.BuildID("lotusnotes", "JournalEntry/" + Tools.GetID(doc));
      }

      #region IItem Overrides
      /// <summary>
      /// Returns false whatever deleted flag was passed in; only Exists reflects that flag.
      /// </summary>
      public override bool Deleted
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
            return parent;
         }
      }

      public override bool Exists
      {
         get
         {
            return !deleted;
         }
      }

      public override bool CanDisplay
      {
         get
         {
            return true;
         }
      }

      public override bool Display()
      {
         if (notesUrl != null && notesUrl.Length > 0 )
         {
            // url.dll's FileProtocolHandler passes the URL to whatever handler the system has
            // registered for it; with no URL, nothing is launched and false is returned.
            Process.Start( "rundll32.exe", "url.dll,FileProtocolHandler " + notesUrl );
            return true;
         }

         return false;
      }

      public override string Name
      {
         get
         {
            // The subject doubles as the display name.
            return Subject;
         }
      }
      #endregion IItem Overrides
   }
}

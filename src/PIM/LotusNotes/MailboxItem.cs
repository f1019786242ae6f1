/*
 * Copies a Notes mail document's recipients, subject, sender, body, delivery date and embedded
 * file attachments into a mail item. Its ID joins the lotusnotes prefix, "EmailEntry/" and the
 * document id. The folder and deleted flag come from the caller, and Display hands the stored
 * Notes URL to the shell.
 */
using System;
using System.Collections;
using System.Diagnostics;

using System.Runtime.InteropServices;
using Domino;

using SyriFen.Application;
using SyriFen.PIM.BaseClasses;

namespace SyriFen.PIM.LotusNotes
{
   internal class MailboxItem : BaseMailboxItem
   {
      private readonly IFolder parent;
      private readonly bool deleted;
      private readonly string notesUrl;

      public MailboxItem( NotesDocument doc, IFolder parent, bool deleted ) 
      {
         this.deleted = deleted;
         this.parent = parent;
         Recipients = Tools.GetRecipients(doc, "SendTo");
         this.Subject = Tools.GetItemValue(doc, "Subject");
         string from = Tools.GetItemValue(doc, "From");
         Originator = Tools.CreateEmail(from);
         Content = Tools.GetItemValue(doc, "Body");
         notesUrl = Tools.GetNotesUrl(doc);
         string dateDate = Tools.GetItemValue(doc, "DeliveredDate" );
         Date = Tools.StringToDate(dateDate);
         ID = PIMID.BuildID( "lotusnotes", "EmailEntry/" + Tools.GetID(doc) );
         Attachments = GetAttachments(doc);
      }

      /// <summary>
      /// Keeps only the embedded objects of the attachment kind found in the "Body" rich text item;
      /// a Body that is not rich text, or one with no embedded objects, gives an empty array.
      /// </summary>
      private static IAttachment[] GetAttachments( IDocument doc )
      {
         ArrayList attachments = new ArrayList();
         // Any failure while reading attachments is logged, and the attachments found so far are
         // discarded in favour of an empty array.
         try
         {
            NotesRichTextItem richTextItem = doc.GetFirstItem("Body") as NotesRichTextItem;
            if (richTextItem != null)
            {
               System.Array objects = richTextItem.EmbeddedObjects as System.Array;
               if (objects != null)
               {
                  foreach (NotesEmbeddedObject obj in objects)
                  {
                     if (obj.type == EMBED_OBJECT.EMBED_ATTACHMENT)
                     {
                        attachments.Add(new Attachment(obj));
                     }
                  }
               }
            }
         }
         catch (System.Runtime.InteropServices.COMException exception)
         {
            Log.LogException("PIM", exception);
            return new IAttachment[0];
         }
         catch (Exception exception)
         {
            Log.LogException("MailboxItem", exception);
            return new IAttachment[0];
         }

         // The ArrayList is copied into a new array so that the result is typed as IAttachment[].
         IAttachment[] results = new IAttachment[attachments.Count];
         attachments.CopyTo(results);
         return results;

      }

      #region BaseMailItem overrides

      public override IFolder Folder
      {
         get
         {
            return parent;
         }
      }

      public override bool Deleted
      {
         get
         {
            // Deleted and Exists both follow the flag that the folder passed in.
            return deleted;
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
         if (this.notesUrl != null && this.notesUrl.Length > 0)
         {
            // The URL goes to the system's registered handler; with no URL, false is returned.
            Process.Start("rundll32.exe", "url.dll,FileProtocolHandler " + this.notesUrl);
            return true;
         }

         return false;
      }
      #endregion BaseMailItem overrides
   }
}

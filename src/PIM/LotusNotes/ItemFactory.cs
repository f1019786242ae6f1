/*
 * Builds the right item class for a Notes document, with no folder and the deleted flag off. It
 * chooses the class either from the document's form field or from a type string that starts with
 * the lotusnotes ID prefix.
 */
using Domino;
using SyriFen.PIM.BaseClasses;

namespace SyriFen.PIM.LotusNotes
{
   internal class ItemFactory
   {
      public static IItem Create( NotesDocument doc )
      {
         if (doc == null)
            return null;

         string currentForm = Tools.GetItemValue(doc, "form");

         // A form that matches no case falls back to a mail item.
         switch( currentForm )
         {
            case "Memo":
               return new MailboxItem(doc, null, false);
            
            case "Appointment":
               return new CalendarItem(doc, null, false);
            
            case "Person":
               // The cast fixes which constructor overload the null folder binds to.
               return new AddressBookItem(doc, (IFolder)null, false);
            
            case "Task":
               return new ScheduleItem(doc, null, false);
            
            case "JournalEntry":
               return new JournalItem(doc, null, false);

            default:
               return new MailboxItem(doc, null, false);
         }
      }

      /// <summary>
      /// type must start with the prefix that BuildID gives for an empty value, because that many
      /// characters are cut off before matching. The rest must equal a case exactly;
      /// "AddressBooks/" yields null, and anything else falls back to the form-based overload.
      /// </summary>
      public static IItem Create(NotesDocument doc, string type)
      {
         if (doc == null)
            return null;

         string prefix = PIMID.BuildID("lotusnotes", string.Empty);
         type = type.Substring(prefix.Length);

         switch (type)
         {
            case "JournalEntry/":
               return new JournalItem(doc, null, false);

            case "ScheduleEntry/":
               return new ScheduleItem(doc, null, false);

            case "AddressBookEntry/":
               return new AddressBookItem(doc, (IFolder)null, false);

            case "CalendarEntry/":
               return new CalendarItem(doc, null, false);

            case "EmailEntry/":
               return new MailboxItem(doc, null, false);

            case "AddressBooks/":
               return null;

            default:
               return Create(doc);
         }
      }
   }
}

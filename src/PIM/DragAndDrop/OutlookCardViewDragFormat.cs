/*
 * Parses Outlook card-view text into contacts, with records separated by blank lines. A line
 * becomes a name when the record is still empty or when it has no colon after its first character.
 * Any other "label: value" line adds an e-mail, phone or plain item under that label. A record is
 * added to the list only when a blank line follows it.
 */
using System;
using System.Collections;

using SyriFen.Text;

namespace SyriFen.PIM.DragAndDrop
{
    [System.Runtime.Remoting.Contexts.Synchronization]
    public class OutlookCardViewDragFormat : ContextBoundObject, IDragFormat
    {
        private string data;
        string sourceSignature;

        public OutlookCardViewDragFormat(string data, string sourceSignature)
        {
            if (data == null) throw new ArgumentNullException("data");
            this.data = data;
            this.sourceSignature = sourceSignature;
        }

        IList IDragFormat.GetData()
        {
            IList list = new ArrayList();
            ContactDragData dragData = new ContactDragData(sourceSignature);
            string[] lines = data.Split('\n');
            foreach (string lineStart in lines)
            {
                string line = lineStart.Trim();
                // Lines are trimmed, so a line holding only spaces or a carriage return counts as
                // blank. Repeated blank lines add nothing, because the record is still empty.
                if (line.Length == 0) // new record
                {
                    if (!dragData.IsEmpty())
                    {
                        // the first record may be an empty node
                        list.Add(dragData);
                        dragData = new ContactDragData(sourceSignature);
                    }
                }
                else
                {
                    int pos = line.IndexOf(':');
                    // Because the record must be non-empty here, the first line of a record is
                    // always a name, even when it contains a colon.
                    if (pos > 0 && !dragData.IsEmpty())
                    {
                        // TYPE OF LINE:       data - also verify that we have something to append the 
                        // data onto and just set element as the name
                        string value = line.Length > pos + 2 ? line.Substring(pos + 2, line.Length - pos - 2) : String.Empty;
                        // The value starts two characters after the colon, so one space is
                        // expected there, and "Phone:" alone gives an empty value. Example:
                        // "Business: 555" gives label "Business" and value "555".
                        if (AddressValidator.IsValidEmail(value))
                        {
                            dragData.Add(new EmailDragDataItem(line.Substring(0, pos), value));
                            continue;
                        }
                        else if (PhoneParser.IsValidPhone(value))
                        {
                            dragData.Add(new PhoneNumberDragDataItem(line.Substring(0, pos), value));
                            continue;
                        }
                        else
                        {
                            dragData.Add(new DragDataItem(line.Substring(0, pos), value));
                            continue;
                        }
                    }
                    else
                    {
                        dragData.Add(new NameDragDataItem("name", line));
                    }
                }
            }
            return list;
        }
    }
}

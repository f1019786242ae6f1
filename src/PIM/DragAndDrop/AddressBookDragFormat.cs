using System;
using System.Collections;

using SyriFen.Text;

namespace SyriFen.PIM.DragAndDrop
{
    [System.Runtime.Remoting.Contexts.Synchronization]
    public class AddressBookDragFormat : ContextBoundObject, IDragFormat
    {
        string data = null;
        string sourceSignature;

        public AddressBookDragFormat(string data, string sourceSignature)
        {
            if (data == null) throw new ArgumentNullException("data");
            this.data = data;
            this.sourceSignature = sourceSignature;
        }

        /// <summary>
        /// Records are separated by blank lines. An email line, or a "label: value" line after the
        /// first entry, adds to the current record. A record is added to the list when a blank
        /// line that is not the last line follows it, or when the data ends.
        /// </summary>
        IList IDragFormat.GetData()
        {
            IList list = new ArrayList();
            ContactDragData dragData = new ContactDragData(sourceSignature);
            string[] lines = data.Split('\n');
            int nextEmail = 0;
            int nextPhoneNumber = 0;
            for (int i = 0; i < lines.Length; i++)
            {
                string line = lines[i].Trim();
                if (line.Length == 0) // new record
                {
                    if (i >= lines.Length - 1) // last empty line in stream
                        break;

                    if (!dragData.IsEmpty())
                    {
                        // the first record may be an empty node
                        list.Add(dragData);
                        nextEmail = nextPhoneNumber = 0;
                        dragData = new ContactDragData(sourceSignature);
                    }
                }
                else if (AddressValidator.IsValidEmail(line))
                {
                    // Each email label is a resource prefix plus a counter that starts at 0 in
                    // every record.
                    dragData.Add(new EmailDragDataItem(PimResources.GetString("email_1") + nextEmail++, line));
                }
                else if (line.EndsWith(":"))
                {
                    // just ignore, normally ITEM1:  or something like that
                }
                else
                {
                    int pos = line.IndexOf(':');
                    // A line with a colon is treated as a field only after the record has a first
                    // entry, usually its name. The value starts two characters after the colon,
                    // skipping ": ".
                    if (pos > 0 && !dragData.IsEmpty())
                    {
                        // TYPE OF LINE:       data - also verify that we have something to append the 
                        // data onto and just set element as the name
                        string value = line.Substring(pos + 2, line.Length - pos - 2);
                        if (PhoneParser.IsValidPhone(value))
                        {
                            dragData.Add(new PhoneNumberDragDataItem(PimResources.GetString("phone_1")+nextPhoneNumber++, value));
                            continue;
                        }
                        else
                        {
                            dragData.Add(new DragDataItem(line.Substring(0, pos), value));
                            continue;
                        }
                    }
                    else if (lines[i][0] != ' ')
                    {
                        dragData.Add(new NameDragDataItem("name", line));
                    }
                }
            }
            if (!dragData.IsEmpty())
                list.Add(dragData);
            return list;
        }
    }
}

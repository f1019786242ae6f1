/*
 * Parses tab-separated contact text dropped from GoldMine. The first line is a header whose third
 * column labels the third column of every row. Each row between the header and the final line must
 * hold three columns: the second is taken as the contact name, and the third becomes an e-mail,
 * phone or plain item under the header label.
 */
using System;
using System.Collections;

using SyriFen.PIM.BaseClasses;
using SyriFen.Application;
using SyriFen.Text;

namespace SyriFen.PIM.DragAndDrop
{
    [System.Runtime.Remoting.Contexts.Synchronization]
    public class GoldMineDragFormat : ContextBoundObject, IDragFormat
    {
        private string data;
        string sourceSignature;

        public GoldMineDragFormat(string data)
        {
            if (data == null) throw new ArgumentNullException("data");
            this.data = data;
            GoldMineDragSource info = new GoldMineDragSource();
            // The source signature comes from a new GoldMineDragSource, not from the caller.
            this.sourceSignature = ((IDragSource)info).Signature;
        }

        IList IDragFormat.GetData()
        {
            string[] lines = data.Split('\n');

            // Fewer than three lines throws GeneralFailureException.
            if (lines.Length < 3) throw new GeneralFailureException("Error parsing GoldMine contact info!");
            string[] header = lines[0].Split('\t');
            IList contactList = new ArrayList();
            // The last line is never read as a row: with the lines header, row, blank, the loop
            // visits only the row.
            for (int j = 1; j < lines.Length - 1; j++)
            {
                if (lines[j].Trim().Length != 0)
                {
                    string[] items = lines[j].Split('\t');
                    // A row without exactly three columns stops parsing, and the contacts
                    // collected so far are returned.
                    if (items.Length != 3)
                    {
                        return contactList;
                    }
                    ContactDragData dragData = new ContactDragData(sourceSignature);
                    dragData.Add(new NameDragDataItem("name", items[1]));
                    contactList.Add(dragData);
                    // second line
                    items[2] = items[2].Trim();
                    // An empty third column leaves the contact with only its name. A non-empty one
                    // requires the header to have at least three columns.
                    if (items[2].Length != 0)
                    {
                        if (AddressValidator.IsValidEmail(items[2]))
                        {
                            dragData.Add(new EmailDragDataItem(header[2].Trim(), items[2]));
                        }
                        else if (PhoneParser.IsValidPhone(items[2]))
                        {
                            dragData.Add(new PhoneNumberDragDataItem(header[2].Trim(), items[2]));
                        }
                        else
                        {
                            dragData.Add(new DragDataItem(header[2].Trim(), items[2]));
                        }
                    }
                }
            }
            return contactList;
        }
    }
}

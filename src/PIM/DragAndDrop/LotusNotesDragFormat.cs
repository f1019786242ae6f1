using System;
using System.Collections;

using SyriFen.PIM.BaseClasses;
using SyriFen.Application;
using SyriFen.Text;

namespace SyriFen.PIM.DragAndDrop
{
	[System.Runtime.Remoting.Contexts.Synchronization]
	public class LotusNotesDragFormat : ContextBoundObject, IDragFormat
	{
		private string data;
		string sourceSignature;

		public LotusNotesDragFormat(string data, string sourceSignature)
		{
			this.data = data;
			this.sourceSignature = sourceSignature;
		}

		IList IDragFormat.GetData()
		{
            //http://www.lotus.com/ldd/pim.nsf/mainpages/dragnotes
            //http://www.lotus.com/ldd/pim.nsf/mainpages/dragmessage
            //http://www.lotus.com/ldd/pim.nsf/mainpages/dragentry
            //http://www.lotus.com/ldd/pim.nsf/mainpages/dragformat
            /*
             * Carriage return characters can be represented in the unformatted text format, but there is 
             * a very low likelihood of drop targets behaving correctly with that format. 
             * Use the formatted text format instead. 
             * Linefeeds within formatted text drag data are ASCII 8 characters rather than the standard 
             * ASCII 10 linefeeds. This is done to allow the carriage returns and linefeeds that are 
             * part of the HTML tags to be included within the ASCII 13 and ASCII 10 pairs that 
             * traditionally delineate text rows.
             * 
             * So carriage returns and linefeeds are converted to tab characters and a
             * combined to get one tab no matter how many of them appear
             */
			LotusNotes notes = new LotusNotes("");
			// Version 5 data is handled by LotusNotes itself; every other version is parsed here.
			if (notes.GetNotesVersion() == 5.0)
				return LotusNotes.GetContactInfo(data);
            else
                return GetData6();
		}

        private IList GetData6()
		{
			IList list = new ArrayList();
            
			string incoming = data;
			// First, a continued tab run is folded into one tab. Then every CR LF tab sequence
			// becomes a record separator (ASCII 8).
			incoming = incoming.Replace("\t\r\n\t\t", "\t");
			incoming = incoming.Replace("\r\n\t", "\x08");
			string[] records = incoming.Split('\x08');

			if (records.Length == 1 && records[0].Length == 0)
				return list;

			string type = "";
			string emailType = "";

            try
            {
                for (int i = 0; i < records.Length; i++)
                {

                    // The first record is a header of tab-separated labels: a record type, then an
                    // email label. "Group" returns one empty group record; any type other than
                    // "Name" returns nothing.
                    if (i == 0)
                    {
                        string next = records[i].Trim();
                        string[] labels = next.Split('\t');
                        if (labels.Length > 1)
                        {
                            type = labels[0];
                            emailType = labels[1];
                            if (type == "Group")
                            {
                                ContactDragData dragData = new ContactDragData("LotusGroupDrag");
                                list.Add(dragData);
                                return list;
                            }
                            if (type != "Name")
                                return list;
                            continue;
                        }
                        else
                            return list;
                    }

                    string[] elements = records[i].Split(new char[] { '\r', '\n', '\t' });

                    ArrayList newList = new ArrayList();
                    foreach (string s in elements)
                    {
                        if (s.Length != 0)
                            newList.Add(s);
                    }
                    // A record with no non-empty parts ends parsing, and records after it are
                    // dropped.
                    if (newList.Count == 0)
                        return list;

                    ContactDragData contactData = new ContactDragData(sourceSignature);
                    contactData.Add(new NameDragDataItem(type, newList[0] as String));
                    newList.RemoveAt(0);

                    bool companyadded = false;
                    foreach (string s in newList)
                    {
                        if (AddressValidator.IsValidEmail(s))
                        {
                            contactData.Add(new EmailDragDataItem(emailType, s));
                            continue;
                        }


                        int pos = s.IndexOf(':');
                        bool foundLabel = false;
                        if (pos != -1)
                        {

                            // TYPE OF LINE:       data - also verify that we have something to append the 
                            // data onto and just set element as the name
                            string label = StringTools.LeftString(s, pos);
                            string value = StringTools.RightString(s, s.Length - pos - 1);

                            // If the text after the colon has more than two digits, the line
                            // counts as labelled, so it is not taken as the company name even when
                            // it is not a valid phone.
                            if (PhoneParser.ExtractNumber(value).Length > 2)
                                foundLabel = true;

                            if (PhoneParser.IsValidPhone(value))
                            {
                                contactData.Add(new PhoneNumberDragDataItem(label, value));
                                continue;
                            }

                        }

                        // Only the first unlabelled line that is not an email or phone becomes the
                        // company name; later ones are dropped.
                        if (!foundLabel && !companyadded)
                        {

                            contactData.Add(new NameDragDataItem("company name", s));
                            companyadded = true;
                        }

                    }

                    list.Add(contactData);

                }
            }
            catch (Exception ex)
            {
                // On an error the records parsed so far are still returned.
                Log.LogError("LotusNotesDragFormat", "Problem getting drag data", ex);
            }
			return list;
		}
	}
}

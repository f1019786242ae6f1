/*
 * Turns raw vCard text into a list of ContactDragData, one per END:VCARD line. Each line is
 * trimmed, split at its first colon and matched by prefix. FN and ORG lines become name items,
 * EMAIL and TEL lines with any parameters become email and phone items, and other lines are
 * ignored. Lines after the last END:VCARD are dropped.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;

namespace SyriFen.PIM.DragAndDrop
{
	[System.Runtime.Remoting.Contexts.Synchronization]
	public class VCardDragFormat : System.ContextBoundObject, IDragFormat
	{
		private string data; // raw vCardData
		private string sourceSignature;

		public VCardDragFormat(string data, string sourceSignature)
		{
			this.data = data;
			this.sourceSignature = sourceSignature;
		}

		IList IDragFormat.GetData()
		{
			IList contacts = new ArrayList();
			ContactDragData contactDragData  = new ContactDragData(sourceSignature);
			string[] items = data.Split('\n');
			int emailType = 0;
			foreach(string item in items)
			{
				string currItem = item.Trim();
				if(currItem == "END:VCARD")
				{
					// A card is added even if no recognised line filled it, and the email counter
					// restarts for the next card.
					contacts.Add(contactDragData);
					contactDragData = new ContactDragData(sourceSignature);
					emailType = 0;
				}
				else
				{
					int index = currItem.IndexOf(':');
					if(index > 0)
					{
						string data = currItem.Substring(index + 1, currItem.Length - index - 1);
						if(currItem.StartsWith("FN:"))
						{
							contactDragData.Add(new NameDragDataItem("name", data));
						}
						else if(currItem.StartsWith("ORG:"))
						{
							// Drops a single trailing ';', so "Acme;" becomes "Acme".
							contactDragData.Add(new NameDragDataItem("company name", 
								Regex.Replace(data, ";$", "")));							
						}
						else if(currItem.StartsWith("EMAIL"))
						{
							StringBuilder type = new StringBuilder("email");
							if(emailType != 0)
							{
								// The first address is labelled "email", the second "email2", the
								// third "email3".
								type.Append(emailType + 1);
							}
							contactDragData.Add(new EmailDragDataItem(type.ToString(), data));							
							emailType++;
						}
						else if(currItem.StartsWith("TEL"))
						{
							// the format of the data for a phone number
							// looks like this: TEL;PREF;VOICE;HOME;CELL;MSG:(123) 123-1234
							string csvTypes = index > 4 ? currItem.Substring(4, index - 4) : "";
							// For example, "TEL;WORK;VOICE:555" gives csvTypes "WORK;VOICE" and
							// the label "work voice " with a trailing space, while a bare
							// "TEL:555" gives the label " ".
							string[] types = csvTypes.Split(';');
							StringBuilder type = new StringBuilder();
							foreach(string t in types)
							{
								type.Append(t);
								type.Append(" ");
							}
							// The number is taken from two characters past the first ']'; with no
							// ']' the whole value is the number.
							int pos = data.IndexOf(']') < 0 ? 0 : data.IndexOf(']') + 2;
							string phone = data.Substring(pos, data.Length - pos);
							contactDragData.Add(new PhoneNumberDragDataItem(
								type.ToString().ToLower(CultureInfo.InvariantCulture), phone));
						}
					}
				}
			}
			return contacts;
		}
	}
}

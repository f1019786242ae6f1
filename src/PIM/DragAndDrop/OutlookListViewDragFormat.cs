/*
 * Parses Outlook's tab-separated list-view text into one ContactDragData per row. The first line
 * supplies column names, and each later row ends in "\t\r\n". Each non-blank cell is typed as
 * email, phone, name or plain item from its content and column name. GetData consumes the data
 * field as it parses, so a second call starts from the remaining text.
 */
using System;
using System.Collections;
using System.Management;

namespace SyriFen.PIM.DragAndDrop
{
	[System.Runtime.Remoting.Contexts.Synchronization]
	public class OutlookListViewDragFormat : System.ContextBoundObject, IDragFormat
	{	
		private string data;
		private string sourceSignature;

		public OutlookListViewDragFormat(string data, string sourceSignature)
		{
			if(data == null)
			{
				throw new ArgumentNullException("data");
			}
			this.data = data;
			this.sourceSignature = sourceSignature;
		}

		IList IDragFormat.GetData()
		{
			IList data = new ArrayList();
			int index = this.data.IndexOf('\n');
			if(index == -1)
			{
				return data;
			}
			// The header keeps its trailing line break, so the last column name ends in "\r\n"
			// until the Trim below removes it.
			string type = this.data.Substring(0, index + 1);
			string[] types = type.Split('\t');
			// we may need to stop here for some drags where there
			// is not enough data
			if((index + 1) > this.data.Length)
			{
				return data;
			}
			this.data = this.data.Substring(index + 1);
			index = this.data.IndexOf("\t\r\n");
			if(index == -1)
			{
				index = this.data.Length;
			}
			string cdata = this.data.Substring(0, index);
			while(cdata.Length > 0)
			{
				ContactDragData contactData = new ContactDragData(this.sourceSignature);
				string[] items = cdata.Split('\t');
				bool firstString = false;
				for(int i = 0; i < items.Length; i++)
				{
					string cvalue = items[i].Trim();
					if(cvalue.Length == 0)
					{
						continue;
					}
					string ctype = types[i].Trim();
					if(Text.AddressValidator.IsValidEmail(cvalue))
					{
						contactData.Add(new EmailDragDataItem(ctype, cvalue));
					}
					else if(Text.PhoneParser.IsValidPhone(cvalue))
					{
						contactData.Add(new PhoneNumberDragDataItem(ctype, cvalue));
					}
					else if(!firstString &&
						(ctype == PimResources.GetString("full_name") ||
						ctype == PimResources.GetString("file_as")))
					{
						// Only the first full-name or file-as cell becomes a NameDragDataItem;
						// later ones fall through to a plain DragDataItem.
						contactData.Add(new NameDragDataItem(ctype,  cvalue));
						firstString = true;
					}
					else
					{
						contactData.Add(new DragDataItem(ctype,  cvalue));
					}
				}
				if(!contactData.IsEmpty())
				{
					data.Add(contactData);
				}
				if((index + 3) > this.data.Length)
				{
					break;
				}
				this.data = this.data.Substring(index + 3);
				index = this.data.IndexOf("\t\r\n");
				if(index == -1)
				{
					index = this.data.Length;
				}
				cdata = this.data.Substring(0, index);
			}
			return data;
		}
	}
}

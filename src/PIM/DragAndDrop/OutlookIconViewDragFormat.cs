/*
 * Parses Outlook icon-view text. The first line is skipped, and every later non-blank line becomes
 * its own contact holding only that trimmed line as a name item.
 */
using System;
using System.Collections;

using SyriFen.Text;

namespace SyriFen.PIM.DragAndDrop
{
	[System.Runtime.Remoting.Contexts.Synchronization]
	public class OutlookIconViewDragFormat : ContextBoundObject, IDragFormat
	{
		string data;
		string sourceSignature;

		public OutlookIconViewDragFormat(string data, string sourceSignature)
		{
			if (data == null) throw new ArgumentNullException("data");
			this.data = data;
			this.sourceSignature = sourceSignature;
		}
		
		IList IDragFormat.GetData()
		{
			string[] lines = data.Split('\n');
			IList contactList = new ArrayList();
			for (int j = 1; j < lines.Length; j++)
			{
				if (lines[j].Trim().Length != 0)
				{
					ContactDragData  dragData = new ContactDragData(sourceSignature);
					contactList.Add(dragData);
					dragData.Add(new NameDragDataItem("name", lines[j].Trim()));
				}
			}
			return contactList;
		}
	}
}

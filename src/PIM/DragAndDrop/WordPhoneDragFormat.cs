/*
 * Yields a single phone-number contact, labelled with the "phone" resource string, when
 * PhoneParser accepts the whole dragged string, and an empty list otherwise. No part of a longer
 * text is extracted.
 */
using System.Collections;
using System.Management;
using SyriFen.Text;

namespace SyriFen.PIM.DragAndDrop
{
	public class WordPhoneDragFormat : IDragFormat
	{
		private string sourceSignature;
		private string dragData = string.Empty;

		public WordPhoneDragFormat(string dragData, string sourceSignature)
		{
			this.dragData = dragData;
			this.sourceSignature = sourceSignature;
		}
		
		IList IDragFormat.GetData()
		{
			IList data = new ArrayList();

			if(PhoneParser.IsValidPhone(dragData))
			{
				WordPhoneDragData pd = new WordPhoneDragData(sourceSignature);
				pd.Add(new PhoneNumberDragDataItem(
					PimResources.GetString("phone"), dragData));
				data.Add(pd);
			}
			return data;
		}
	}
}

/*
 * Adds typed accessors over DragData's items for contact drops. The array getters return every
 * item of exactly that class, or an empty array when there is none. GroupId and ContactId return
 * the first item of their class, or null.
 */
namespace SyriFen.PIM.DragAndDrop
{
	public class ContactDragData : DragData
	{
		public ContactDragData(string source) : base(source)
		{
		}

		public NameDragDataItem[] GetNames()
		{
			return (NameDragDataItem[])GetItemsOfType(typeof(NameDragDataItem)).ToArray(typeof(NameDragDataItem));
		}

		public PhoneNumberDragDataItem[] GetNumbers()
		{
			return (PhoneNumberDragDataItem[])GetItemsOfType(typeof(PhoneNumberDragDataItem)).ToArray(typeof(PhoneNumberDragDataItem));
		}

		public EmailDragDataItem[] GetEmails()
		{
			return (EmailDragDataItem[])GetItemsOfType(typeof(EmailDragDataItem)).ToArray(typeof(EmailDragDataItem));
		}

		public GroupIdDragDataItem GroupId
		{
			get
			{
				return (GroupIdDragDataItem)GetFirstItemOfType(typeof(GroupIdDragDataItem));
			}
		}

		public ContactIdDragDataItem ContactId
		{
			get
			{
				return (ContactIdDragDataItem)GetFirstItemOfType(typeof(ContactIdDragDataItem));
			}
		}
	}
}

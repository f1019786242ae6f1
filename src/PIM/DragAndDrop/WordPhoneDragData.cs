/*
 * Drag data whose Number returns the first phone item, or null when none was added.
 */
namespace SyriFen.PIM.DragAndDrop
{
	public class WordPhoneDragData : DragData
	{
		public WordPhoneDragData(string source) : base(source)
		{
		}

		public PhoneNumberDragDataItem Number
		{
			get
			{
				return (PhoneNumberDragDataItem)GetFirstItemOfType(typeof(PhoneNumberDragDataItem));
			}
		}
	}
}

/*
 * Event data that carries a single item, fixed at construction and read back through Item.
 */
using System;
namespace SyriFen.PIM
{
	public class ItemChangedEventArgs : EventArgs
	{
		readonly IItem _Item;
		public ItemChangedEventArgs(IItem item)
		{
			_Item = item;
		}
		public IItem Item
		{
			get
			{
				return _Item;
			}
		}
	}
}

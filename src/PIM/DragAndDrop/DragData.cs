/*
 * Collects the labelled items parsed from one dropped record, together with the source signature
 * and an optional key. Lookups compare exact runtime types, so
 * GetItemsOfType(typeof(DragDataItem)) returns only plain items and none of the subclasses.
 */
using System;
using System.Collections;

namespace SyriFen.PIM.DragAndDrop
{
	public class DragData
	{
		private string source;
		private ArrayList items;
		private bool empty;
		private string key;

		public DragData(string source)
		{
			this.source = source;
			// Only Add clears empty, so IsEmpty stays true until an item is added, even when Key
			// has been set. Key starts as an empty string.
			this.empty = true;
			this.items = new ArrayList();
			this.key = string.Empty;
		}

		public void Add(DragDataItem item)
		{
			items.Add(item);
			empty = false;
		}

		public string Source
		{
			get { return source; }
		}

		public string Key
		{
			get { return key; }
			set { key = value; }
		}

		public bool IsEmpty()
		{
			return empty;
		}

		protected ArrayList GetItemsOfType(System.Type dataItemType)
		{
			ArrayList matches = new ArrayList();
			foreach (DragDataItem item in items)
			{
				if (item.GetType().Equals(dataItemType))
				{
					matches.Add(item);
				}
			}
			return matches;
		}

		protected DragDataItem GetFirstItemOfType(System.Type dataItemType)
		{
			foreach (DragDataItem item in items)
			{
				if (item.GetType().Equals(dataItemType))
				{
					return item;
				}
			}
			return null;
		}
	}
}

/*
 * A lazy collection of the contents of one container. Count asks RootFolder for the contents row
 * count, and each enumeration starts a new ItemEnumerator over a fresh contents table.
 */
namespace SyriFen.PIM.OutlookEx
{
	using MAPISharp;
	using System;
	using System.Collections;
	
	class ItemCollection : ICollection
	{
		readonly RootFolder Root;
		readonly byte[] ContID;

		public ItemCollection(RootFolder root, byte[] id)
		{
			Root = root;
			ContID = id;
		}

		public bool IsSynchronized
		{
			get { return false; }
		}

		public object SyncRoot
		{
			get { return null; }
		}

		public int Count
		{
			get
			{
				// A MAPI failure is logged and the collection reports 0 rather than throwing.
				try { return Root.GetContentsCount(ContID); }
				catch (MAPIException x) { Tools.Log(x); }
				return 0;
			}
		}

		public void CopyTo(Array array, int index)
		{
			if (array == null) throw new ArgumentNullException("array");
			// This runs a new enumeration, so the number of items written may differ from an
			// earlier Count.
			foreach (object item in this) array.SetValue(item, index++);
		}

		public IEnumerator GetEnumerator()
		{
			return new ItemEnumerator(Root, ContID);
		}
	}
}

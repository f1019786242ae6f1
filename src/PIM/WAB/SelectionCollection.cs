using System;
using System.Collections;

namespace SyriFen.PIM.WAB
{
	/// <summary>
	/// This class implements a collection based on a selection of items.
	/// </summary>
	internal class SelectionCollection : ICollection
	{
		public SelectionCollection(PIMSource source, byte[][] list)
		{
			this.source = source;
			this.list = list;
		}

		public bool IsSynchronized
		{
			get
			{
				// we don't handle this in this class
				return false;
			}
		}

		public int Count
		{
			get
			{
				return list.Length;
			}
		}

		public void CopyTo(Array array, int index)
		{
			if (array == null)
				throw new ArgumentNullException("array");

			foreach (object obj in this)
			{
				array.SetValue(obj, index++);
			}
		}

		public object SyncRoot
		{
			get
			{
				// we don't handle this in this class
				return null;
			}
		}

		public IEnumerator GetEnumerator()
		{
			return new SelectionEnumerator(source, list.GetEnumerator());
		}

		private PIMSource source;
		private byte[][] list;
	}

	/// <summary>
	/// This class returns IItems based on the entryids sent to it during
	/// construction.
	/// </summary>

	internal class SelectionEnumerator : IEnumerator
	{
		public SelectionEnumerator(PIMSource source, IEnumerator iter)
		{
			this.source = source;
			this.iter = iter;
		}

		public void Reset()
		{
			// Resets only the id iterator; the last item stays in Current until the next MoveNext.
			iter.Reset();
		}

		public object Current
		{
			get
			{
				return item;
			}
		}

		public bool MoveNext()
		{
			if (iter.MoveNext())
			{
				byte[] entryid = (byte[]) iter.Current;
				item = source.GetObject(entryid);
				// An entry that cannot be opened still yields an item with default values, so
				// Count matches the number of items enumerated.
				if (item == null)
					item = new Item(source, new MAPISharp.MAPICell[0]);
				return true;
			}
			return false;
		}

		private PIMSource source;
		private IEnumerator iter;
		private object item;
	}
}

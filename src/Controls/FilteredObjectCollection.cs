/*
 * Wraps a ComboBox item collection to hide one extra string, LastItem, which is kept as the final
 * entry of the underlying list. Count, CopyTo and GetEnumerator leave it out, while the indexer,
 * RemoveAt and Insert throw for its index. Add, AddRange and Clear remove it and then append it
 * again, so new items land before it. Remove, Contains and IndexOf pass straight through and can
 * still see it.
 */
using System;
using System.Windows.Forms;
using System.Collections;
using System.Xml.Serialization;

namespace SyriFen.Controls
{
	public class FilteredObjectCollection : IList, ICollection, IEnumerable
	{
		private ComboBox.ObjectCollection originalObjectCollection;

		/// <summary>
		/// Empty means there is no last item; the setter turns null into empty, so Length checks
		/// never meet null.
		/// </summary>
		private string lastItem = string.Empty;

		public FilteredObjectCollection(ComboBox.ObjectCollection originalObjectCollection)
		{
			this.originalObjectCollection = originalObjectCollection;
		}

		public string LastItem
		{
			get { return this.lastItem; }
			set
			{
				if (value == null || value.Length == 0)
				{
					// Clearing LastItem takes the string out of the underlying list.
					if (this.originalObjectCollection.Contains(this.lastItem))
						this.originalObjectCollection.Remove(this.lastItem);

					this.lastItem = "";
				}
				else
				{
					// Setting the same value does nothing; a new value replaces the old at the
					// end: [a, b, x] set to "y" becomes [a, b, y].
					if (this.lastItem != value)
					{
						if (this.originalObjectCollection.Contains(this.lastItem))
							this.originalObjectCollection.Remove(this.lastItem);

						this.lastItem = value;
						this.originalObjectCollection.Add(this.lastItem);
					}
				}
			}
		}

		public bool LastItemActive
		{
			get
			{
				if (this.lastItem.Length != 0 && this.originalObjectCollection.Contains(this.lastItem))
					return true;

				return false;
			}
		}

		public bool IsLastItem(int index)
		{
			// Compares with the position of the first equal entry in the underlying list.
			if (this.lastItem.Length != 0 && this.originalObjectCollection.Contains(this.lastItem) && index == this.originalObjectCollection.IndexOf(this.lastItem))
				return true;

			return false;
		}

		public void AddRange(object[] newItems)
		{
			// Temporarily remove last item, so it doesn't get readded.
			if (this.lastItem.Length != 0 && this.originalObjectCollection.Contains(this.lastItem))
				this.originalObjectCollection.Remove(this.lastItem);

			this.originalObjectCollection.AddRange(newItems);

			// Appended whenever LastItem is set, even if it had been removed from the list
			// directly.
			if (this.lastItem.Length != 0)
				this.originalObjectCollection.Add(this.lastItem);
		}

		#region IList implmentation

		#region Properties
		public bool IsReadOnly
		{
			get { return this.originalObjectCollection.IsReadOnly; }
		}

		public object this[int index]
		{
			get
			{
				// Only the last item's index throws; other indexes, including out-of-range ones,
				// go to the underlying collection.
				if (this.IsLastItem(index))
					throw new IndexOutOfRangeException();

				return this.originalObjectCollection[index];
			}
			set
			{
				if (this.IsLastItem(index))
					throw new IndexOutOfRangeException();
	
				this.originalObjectCollection[index] = value;
			}
		}
		#endregion

		#region Methods
		public void RemoveAt(int index)
		{
			if (this.IsLastItem(index))
				throw new IndexOutOfRangeException();
			
			this.originalObjectCollection.RemoveAt(index);
		}

		public void Insert(int index, object value)
		{
			if (this.IsLastItem(index))
				throw new IndexOutOfRangeException();

			this.originalObjectCollection.Insert(index, value);
		}

		public void Remove(object value)
		{
			this.originalObjectCollection.Remove(value);
		}

		public bool Contains(object value)
		{
			return this.originalObjectCollection.Contains(value);
		}

		public void Clear()
		{
			this.originalObjectCollection.Clear();

			// Clearing keeps LastItem, so the list ends as just that one string.
			if (this.lastItem.Length != 0)
				this.originalObjectCollection.Add(this.lastItem);
		}

		public int IndexOf(object value)
		{
			return this.originalObjectCollection.IndexOf(value);
		}

		public int Add(object value)
		{
			// Temporarily remove last item, so it doesn't get readded.
			if (this.lastItem.Length != 0 && this.originalObjectCollection.Contains(this.lastItem))
				this.originalObjectCollection.Remove(this.lastItem);

			// [a, x] with Add(b) goes to [a], then [a, b] returning 1, then [a, b, x]; 1 is also
			// b's visible index.
			int retval = this.originalObjectCollection.Add(value);

			if (this.lastItem.Length != 0)
				this.originalObjectCollection.Add(this.lastItem);

			return retval;
		}
		#endregion

		#endregion

		#region ICollection implementation
		public bool IsFixedSize
		{
			get { return false; }
		}

		public bool IsSynchronized
		{
			get { return false; }
		}

		public int Count
		{
			get
			{
				// The hidden entry is subtracted only while it is present in the list.
				if (this.lastItem.Length != 0 && this.originalObjectCollection.Contains(this.lastItem))
					return this.originalObjectCollection.Count - 1;

				return this.originalObjectCollection.Count;
			}
		}

		public void CopyTo(Array array, int index)
		{
			if (this.lastItem.Length != 0 && this.originalObjectCollection.Contains(this.lastItem))
			{
				// Removed for the copy and appended back, so only visible items are copied; the
				// array must be an object[].
				this.originalObjectCollection.Remove(this.lastItem);
				this.originalObjectCollection.CopyTo((object[])array, index);
				this.originalObjectCollection.Add(this.lastItem);
			}
			else
				this.originalObjectCollection.CopyTo((object[])array, index);
		}

		public object SyncRoot
		{
			get { return null; }
		}
		#endregion

		#region IEnumerable implementation
		public IEnumerator GetEnumerator()
		{
			if (this.lastItem.Length != 0 && this.originalObjectCollection.Contains(this.lastItem))
			{
				// Enumerates a snapshot copy, so changes made during enumeration are not seen;
				// without a hidden entry the live underlying enumerator is returned.
				object[] items = new object[this.Count];
				this.CopyTo(items, 0);

				return items.GetEnumerator();
			}
			else
				return this.originalObjectCollection.GetEnumerator();
		}
		#endregion
	}
}

/*
 * A collection of distinct elements, indexed by the key GetKey returns. By default the key is the
 * element itself, unless a subclass overrides GetKey. The indexer returns null for a missing key.
 */
using System;
using System.Collections;
namespace SyriFen.PIM
{
	class Set : ISet
	{
        readonly IDictionary hash = new Hashtable();
		protected virtual object GetKey(object element)
		{
			return (element);
		}
		public void Add(object element)
		{
			if (element == null)
				throw new ArgumentException("element");
			object key = GetKey(element);
			lock (hash.SyncRoot)
			{
				// Adding the same object again does nothing. A different object with a key already
				// in use makes Hashtable.Add throw ArgumentException.
				if (hash[ key ] != element)
					hash.Add(key, element);
			}
		}
		public void Remove(object element)
		{
			if (element == null)
				throw new ArgumentException("element");
			object key = GetKey(element);
			lock (hash.SyncRoot)
			{
				// The check is by reference, so a different object with the same key leaves the
				// stored entry in place.
				if (hash[ key ] == element)
					hash.Remove(key);
			}
		}
		public void Clear()
		{
			hash.Clear();
		}
		public bool Has(object element)
		{
			if (element == null)
				throw new ArgumentException("element");
			// True only when this very object is stored under its key.
			return (hash[ GetKey(element) ] == element);
		}
		public object this[ object key ]
		{
			get
			{
				return (hash[ key ]);
			}
		}

		#region ICollection Members

		public bool IsSynchronized
		{
			get {return hash.IsSynchronized;}
		}

		public int Count
		{
			get {return hash.Count;}
		}

		public void CopyTo(System.Array array, int index)
		{
			hash.Values.CopyTo(array, index);
		}

		public object SyncRoot
		{
			get {return hash.SyncRoot;}
		}

		#endregion

		#region IEnumerable Members

		public IEnumerator GetEnumerator()
		{
			return hash.Values.GetEnumerator();
		}

		#endregion
	}
}

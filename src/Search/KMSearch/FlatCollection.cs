using System;
using System.Collections;

namespace SyriFen.Search.KMSearch {
	/// <summary>
	/// This collection implements a view that is the union of the
	/// items in several collections.
	/// </summary>
	internal class FlatCollection: ICollection {
		/// <summary>
		/// Each included collection is a key; the value is unused, so including the same collection
		/// twice still counts it once.
		/// </summary>
		public Hashtable Pool = new Hashtable();

		public void Clear() {
			Pool.Clear();
		}

		public void Include(ICollection c) {
			Pool[c] = null;
		}

		public void Exclude(ICollection c) {
			Pool.Remove(c);
		}

		public bool IsSynchronized {
			get { return false; }
		}

		public int Count {
			get {
				int count = 0;
				// Sums the current counts on every call, so the result follows changes in the
				// included collections.
				foreach (ICollection c in Pool.Keys)
					count += c.Count;
				return count;
			}
		}

		public void CopyTo(Array array, int index) {
			int i = index;
			// Hashtable key order is unspecified, so the order of collections in the target array
			// is not fixed.
			foreach (ICollection c in Pool.Keys) {
				lock (c.SyncRoot) {
					c.CopyTo(array, i);
					// Advances by the count read after the copy, so each collection's items land
					// right after the previous one's.
					i += c.Count;
				}
			}
		}

		public object SyncRoot {
			get {
				// Returns null, so callers cannot lock on this collection as a whole.
				return null;
			}
		}

		public IEnumerator GetEnumerator() {
			return new FlatEnumerator(Pool.Keys.GetEnumerator());
		}
	}

	/// <summary>
	/// Enumerator for the flat collection
	/// </summary>
	internal class FlatEnumerator: IEnumerator {
		private readonly IEnumerator Collections;
		private IEnumerator Items;

		private static IEnumerator GetEmptyEnumerator() {
			IEnumerable empty = new Object[0];
			return empty.GetEnumerator();
		}

		public FlatEnumerator(IEnumerator colls) {
			Collections = colls;
			Items = GetEmptyEnumerator();
		}

		public void Reset() {
			Collections.Reset();
			Items = GetEmptyEnumerator();
		}

		public object Current {
			get { return Items.Current; }
		}

		/// <summary>
		/// Returns false once no collections remain, leaving an empty enumerator so Current never
		/// reaches a finished one.
		/// </summary>
		private bool MoveNextCollection() {
			if (Collections.MoveNext()) {
				// fresh collection has been fetched 
				IEnumerable e = (IEnumerable) Collections.Current;
				Items = e.GetEnumerator();
				return true;
			} else {
				// we are out of collections, use an empty enumerator
				Items = GetEmptyEnumerator();
				return false;
			}
		}

		/// <summary>
		/// Loops past empty collections until an item is found or the collections run out.
		/// </summary>
		public bool MoveNext() {
			while (true) {
				try {
					if (Items.MoveNext())
						return true;
				} catch {
					// drop the failing enumerator before passing the error on
					Items = GetEmptyEnumerator();
					throw;
				}
				if (!MoveNextCollection())
					return false;
			}
		}
	}
}

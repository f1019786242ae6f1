using System;
using System.Collections;

namespace SyriFen.Search.PIMSearch {
	/// <summary>
	/// This class represents a merge of collections
	/// </summary>
	internal class MergedCollection: ArrayList {
		/// <summary>
		/// Both inputs are filtered and sorted by their own comparers, then merged in one pass;
		/// Compare must order a and b items the same way those comparers do.
		/// </summary>
		public MergedCollection(ICollection first, ICollection second, IMerger merger) {
			ArrayList a = new ArrayList();
			ArrayList b = new ArrayList();

			foreach (object _item in first) {
				object item = _item;
				if (merger.MangleA(ref item))
					a.Add(item);
			}

			foreach (object _item in second) {
				object item = _item;
				if (merger.MangleB(ref item))
					b.Add(item);
			}

			a.Sort(new ComparerA(merger));
			b.Sort(new ComparerB(merger));

			for (int i = 0, j = 0; i + j < a.Count + b.Count; ) {
				int aIndex = a.Count - i;
				int bIndex = b.Count - j;

				object x = (aIndex > 0) ? a[i] : null;
				object y = (bIndex > 0) ? b[j] : null;

				// Once one side runs out, bIndex - aIndex has the sign that picks the side still
				// holding items.
				int comparison = (aIndex <= 0 || bIndex <= 0) ? bIndex - aIndex : merger.Compare(x, y);

				if (comparison < 0) {
					if (merger.FilterA(x))
						base.Add(x);
					++i;
				}

				if (comparison > 0) {
					if (merger.FilterB(y))
						base.Add(y);
					++j;
				}

				// Equal keys take one item from each side, and Merge decides what to add.
				if (comparison == 0) {
					object m = null;
					if (merger.Merge(x, y, ref m))
						base.Add(m);
					++i;
					++j;
				}
			}
		}


		/// <summary>
		/// A functor used by merged collection to sort a and b independently
		/// as well as compare a to b in a merge sort
		/// </summary>
		private class ComparerA: IComparer {
			private readonly IMerger Merger;
			public ComparerA(IMerger merger) {
				this.Merger = merger;
			}

			public int Compare(object x, object y) {
				return Merger.CompareA(x, y);
			}
		}

		/// <summary>
		/// A functor used by merged collection to sort a and b independently
		/// as well as compare a to b in a merge sort
		/// </summary>
		private class ComparerB: IComparer {
			private readonly IMerger Merger;
			public ComparerB(IMerger merger) {
				this.Merger = merger;
			}

			public int Compare(object x, object y) {
				return Merger.CompareB(x, y);
			}
		}
	}
}

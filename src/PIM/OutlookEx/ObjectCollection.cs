namespace SyriFen.PIM.OutlookEx
{
	using SyriFen.PIM.BaseClasses;
	using SyriFen.PIM.OutlookEx.Helpers;
	using System;
	using System.Collections;

	// objects are generically obtained using the IObject mechanism
	// but in the specific case of outlook, we are not interested in opening a mapi session
	// (reopen existing), and we do not care about active outlook items. all we need is the
	// sync manager so we can access the item.

	class ObjectCollection : ICollection
	{
		/// <summary>
		/// Used for every element, turning each selection entry into a source object.
		/// </summary>
		readonly PIMSource Source;
		readonly ICollection Selection;

		public ObjectCollection(PIMSource source)
		{
			Source = source;
			// The selection is captured when the collection is built, so later changes in the
			// client are not seen.
			Selection = new SelectionCollection();
		}

		public bool IsSynchronized
		{
			get { return false; }
		}

		public int Count
		{
			// Counts selection entries; elements whose lookup fails still count.
			get { return Selection.Count; }
		}

		public void CopyTo(Array array, int index)
		{
			if (array == null) throw new ArgumentNullException("array");
			// Each element is looked up through Source when enumerated, so copying repeats those
			// lookups.
			foreach (object item in this) array.SetValue(item, index++);
		}

		public object SyncRoot
		{
			get { return null; }
		}

		public IEnumerator GetEnumerator()
		{
			// Each enumeration wraps a new selection enumerator over the same captured selection.
			return new ObjectEnumerator(Source, Selection.GetEnumerator());
		}
	}
}

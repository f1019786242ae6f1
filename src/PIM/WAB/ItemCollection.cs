/*
 * Exposes a container's entries as a read-only collection. Each enumeration opens a fresh
 * ItemEnumerator over the container, and Count queries a new contents table on every call.
 */
using System;
using System.Collections;
using MAPISharp;

namespace SyriFen.PIM.WAB
{
	/// <summary>
	/// This implements ICollection (read-only) used by RootFolder to exposes its items.
	/// </summary>
	internal class ItemCollection : ICollection
	{
		public ItemCollection(PIMSource source, IMAPIContainer cont)
		{
			this.source = source;
			this.cont = cont;
		}

		public bool IsSynchronized
		{
			get
			{
				return false;
			}
		}

		public object SyncRoot
		{
			get
			{
				return null;
			}
		}

		public int Count
		{
			get
			{
				// A MAPI failure is logged and reported as zero entries, and the table is disposed
				// either way.
				IMAPITable table = null;
				try
				{
					table = cont.GetContentsTable();
					return table.GetRowCount();
				}
				catch (MAPIException ex)
				{
					Tools.Log(ex);
				}
				finally
				{
					Tools.Dispose(table);
				}
				return 0;
			}
		}

		public void CopyTo(Array array, int index)
		{
			if (array == null)
				throw new ArgumentNullException("array");

			// Copies by enumerating, which opens every entry again.
			foreach (object obj in this)
				array.SetValue(obj, index++);
		}

		public IEnumerator GetEnumerator()
		{
			return new ItemEnumerator(source, cont);
		}

		private PIMSource source;
		private IMAPIContainer cont;
	}
}

using System;
using System.Collections;
using MAPISharp;

namespace SyriFen.PIM.WAB
{

	/// <summary>
	/// Implements the IEnumerator interface over an IMAPITable.
	/// </summary>
	internal class RowEnumerator : IEnumerator, IEnumerable
	{
		/// <summary>
		/// Tracks the state of the enumerator.
		/// </summary>

		private enum EnumeratorState
		{
			Reset,
			Ready,
			Done
		}

		/// <summary>
		/// This method advances the MAPI rows enumerator, fetching more
		/// rows if needed.
		/// </summary>

		private bool Advance()
		{
			// if the enumerator hasn't been reset, or there are no more rows,
			// try to fetch more rows; note that this skips rows if you reset
			// the enumerator because the MAPI table pointer is not going to be
			// reset
			if (State != EnumeratorState.Reset && Rows.MoveNext())
			{
				return true;
			}
			else
			{
				if (Table == null)
					return false;

				// fetch 100 rows at a time
				Rows = Table.QueryRows(100).GetEnumerator();
				// An empty batch means the table is exhausted.
				if (!Rows.MoveNext())
					return false;
			}
			return true;
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		
		public RowEnumerator(IMAPITable table)
		{
			this.Table = table;
		}

		/// <summary>
		/// Used by subclasses when there is no table to enumerate during the
		/// constructor e.g. you fetch the table from a container later during
		/// reset.
		/// </summary>

		protected RowEnumerator()
		{
		}

		/// <summary>
		/// Descendent classes are expected to translate the row fields into a
		/// more workable structure. It is NOT expected that they touch the
		/// table pointer e.g. QueryRows, etc.
		/// </summary>
		
		protected virtual object Translate(MAPIRow row)
		{
			// getting entryid is so critical that we have to make sure it's
			// present; otherwise, we cannot open objects (not without lots of
			// extra work e.g. looking up containers to retrieve ids)
			Tools.Sort(row.Cells);
			return row;
		}

		/// <summary>
		/// Retrieves the table handle for enumeration.
		/// </summary>

		protected virtual IMAPITable GetTable()
		{
			// after the base constructor, the table handle is already initialized
			Table.Reset();
			return Table;
		}

		/// <summary>
		/// Releases the table handle. By default nothing is done -- the
		/// original handle is only released during Dispose().
		/// </summary>

		protected virtual void Release(IMAPITable table)
		{
		}

		/// <summary>
		/// Resets the enumerator.
		/// </summary>

		public void Reset()
		{
			// no need to release resources unless we fetched a row buffer
			if (State == EnumeratorState.Ready)
				Release(Table);
			State = EnumeratorState.Reset;
		}

		public object Current
		{
			get
			{
				return Item;
			}
		}

		/// <summary>
		/// A MAPI error ends enumeration as if the rows ran out; the table is released once on the
		/// way to Done.
		/// </summary>
		public bool MoveNext()
		{
			try
			{
				switch (State)
				{
					case EnumeratorState.Reset:
						// switch over to the current table
						Table = GetTable();
						break;

					case EnumeratorState.Done:
						return false;
				}

				if (Advance())
				{
					MAPIRow row = (MAPIRow) Rows.Current;
					Item = Translate(row);
					State = EnumeratorState.Ready;
					return true;
				}
			}
			catch (MAPIException ex)
			{
				Tools.Log(ex);
			}
			// release handle since we haven't done so yet
			Release(Table);
			State = EnumeratorState.Done;
			return false;
		}

		public IEnumerator GetEnumerator()
		{
			return this;
		}

		private EnumeratorState State;
		private IMAPITable Table;
		private IEnumerator Rows;
		private object Item;
	}
}

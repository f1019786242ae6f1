namespace SyriFen.PIM.OutlookEx
{
	using MAPISharp;
	using System;
	using System.Collections;
	
	// RowEnumerator works with MAPIRow objects, which are always sorted in canonical order

	class RowEnumerator : IEnumerator, IEnumerable
	{
		/// <summary>
		/// Rows are fetched this many at a time, so a 250-row table takes three QueryRows calls.
		/// </summary>
		const int BlockSize = 100;
		enum EnumeratorState { Reset, Ready, Done }
		EnumeratorState State;
		IMAPITable Table;
		IEnumerator Rows;
		object Item;

		// Advance moves the cursor to the next row in the table
		// if all rows in the current row set are touched, a new row set is retrieved
		// returns false if no rows are available

		bool Advance()
		{
			if (State == EnumeratorState.Ready && Rows.MoveNext())
				return true;

			// With no table (GetTable returned null) enumeration ends immediately.
			if (Table == null)
				return false;

			// An empty row set ends enumeration; reaching this point before State is Ready starts
			// from the first block.
			Rows = Table.QueryRows(BlockSize).GetEnumerator();
			return Rows.MoveNext();
		}

		public RowEnumerator(IMAPITable table)
		{
			Table = table;
		}

		// protected constructor is needed for subclasses that use GetTable/Release to manage tables
		protected RowEnumerator()
		{
		}

		// Translate derives an object from a row of cells

		protected virtual object Translate(MAPIRow row)
		{
			// Cells are sorted so lookups by tag work on canonical order.
			Tools.Sort(row.Cells);
			return row;
		}

		// GetTable retrieves the table that is to be enumerated

		protected virtual IMAPITable GetTable()
		{
			// The caller-supplied table is rewound so a reset enumeration starts over rather than
			// continuing.
			Table.Reset();
			return Table;
		}

		// Release releases the table that is being enumerated, if any.

		protected virtual void Release(IMAPITable table)
		{
		}

		// Reset places the enumerator in its initial state so that it will retrieve a new table on the next call

		public void Reset()
		{
			// Only a table in use is released; releasing in Reset or Done state would release it
			// twice.
			if (State == EnumeratorState.Ready)
				Release(Table);

			State = EnumeratorState.Reset;
		}

		// Current returns the object corresponding to the current row

		public object Current
		{
			get { return Item; }
		}

		// MoveNext positions the enumerator at the next row in the table
		// Returns false if the end of the table is reached.
		// calls GetTable() on first call or if the enumerator has been reset.
		// calls Release() when the enumerator is Reset or when the end of the table is reached

		public bool MoveNext()
		{
			try
			{
				switch (State)
				{
					// A Done enumerator stays done until Reset is called.
					case EnumeratorState.Reset: Table = GetTable(); break;
					case EnumeratorState.Done: return false;
				}

				if (Advance())
				{
					MAPIRow row = (MAPIRow)Rows.Current;
					Item = Translate(row);
					State = EnumeratorState.Ready;
					return true;
				}
			}
			catch (MAPIException x) { Tools.Log(x); }
		
			// The table is released once on reaching the end, so Reset afterwards does not release
			// it again.
			Release(Table);
			State = EnumeratorState.Done;
			return false;
		}

		public IEnumerator GetEnumerator()
		{
			// The enumerator is its own enumerable, so it can be walked only once without Reset.
			return this;
		}
	}
}

using System;

namespace SyriFen.YA3.Calllog
{
	/// <summary>
	/// Reads a call log subset one entry at a time; MoveFirst starts the read.
	/// </summary>
	public interface ICallLogCursor : IDisposable
	{
		void MoveFirst();

		/// <summary>
		/// Fills entry with the next row; false when no row is left.
		/// </summary>
		bool MoveNext(ICallLogEntry2 entry);
	}
}

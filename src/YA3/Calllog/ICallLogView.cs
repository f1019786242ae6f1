using System;

namespace SyriFen.YA3.Calllog
{
	/// <summary>
	/// A subset of the call log chosen by a filter; disposing it closes its connection.
	/// </summary>
	public interface ICallLogView : IDisposable
	{
		/// <summary>
		/// Returns at most length entries starting at entry start.
		/// </summary>
		ICallLogEntry2[] GetWindow(int start, int length);

		/// <summary>
		/// Returns a cursor reading the subset one entry at a time.
		/// </summary>
		ICallLogCursor GetCursor();

		/// <summary>
		/// Returns the number of entries in the subset.
		/// </summary>
		long GetLength();
	}
}

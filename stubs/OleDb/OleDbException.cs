// Stand-in for System.Data.OleDb.OleDbException (Mono has no OLE DB): an error of the Jet stand-in.
using System;
using System.Data.Common;

namespace Stubs.OleDb
{
	[Serializable]
	public sealed class OleDbException : DbException
	{
		internal OleDbException(string message) : base(message)
		{
		}

		internal OleDbException(string message, Exception inner) : base(message, inner)
		{
		}
	}
}

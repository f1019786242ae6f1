// Stand-in for System.Data.OleDb.OleDbCommandBuilder: writes the INSERT, UPDATE and DELETE of an
// adapter's rows with positional "?" parameters, as OLE DB does.
using System;
using System.Data;
using System.Data.Common;

namespace Stubs.OleDb
{
	public sealed class OleDbCommandBuilder : DbCommandBuilder
	{
		private readonly EventHandler<RowUpdatingEventArgs> handler;

		public OleDbCommandBuilder()
		{
			handler = delegate(object sender, RowUpdatingEventArgs e) { RowUpdatingHandler(e); };
			QuotePrefix = "[";
			QuoteSuffix = "]";
		}

		public OleDbCommandBuilder(OleDbDataAdapter adapter) : this()
		{
			DataAdapter = adapter;
		}

		protected override void ApplyParameterInfo(DbParameter parameter, DataRow row, StatementType statementType, bool whereClause)
		{
		}

		protected override string GetParameterName(int parameterOrdinal)
		{
			return "p" + parameterOrdinal;
		}

		protected override string GetParameterName(string parameterName)
		{
			return parameterName;
		}

		protected override string GetParameterPlaceholder(int parameterOrdinal)
		{
			return "?";
		}

		protected override void SetRowUpdatingHandler(DbDataAdapter adapter)
		{
			OleDbDataAdapter oleDbAdapter = (OleDbDataAdapter)adapter;
			if (adapter == DataAdapter)
				oleDbAdapter.RowUpdating -= handler;
			else
				oleDbAdapter.RowUpdating += handler;
		}
	}
}

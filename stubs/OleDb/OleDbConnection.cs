// Stand-in for System.Data.OleDb.OleDbConnection (Mono has no OLE DB): a connection to a Jet .mdb
// kept as a SQLite file (see JetFile).
using System;
using System.Data;
using System.Data.Common;
using Mono.Data.Sqlite;

namespace Stubs.OleDb
{
	public sealed class OleDbConnection : DbConnection, ICloneable
	{
		private string connectionString;
		private SqliteConnection inner;

		public OleDbConnection()
		{
		}

		public OleDbConnection(string connectionString)
		{
			this.connectionString = connectionString;
		}

		internal SqliteConnection Inner
		{
			get
			{
				if (inner == null)
					throw new InvalidOperationException("The connection is not open.");
				return inner;
			}
		}

		public override string ConnectionString
		{
			get { return connectionString ?? string.Empty; }
			set { connectionString = value; }
		}

		public override string Database
		{
			get { return string.Empty; }
		}

		public override string DataSource
		{
			get { return JetFile.PathOf(connectionString); }
		}

		public override string ServerVersion
		{
			get { return Inner.ServerVersion; }
		}

		public override ConnectionState State
		{
			get { return inner == null ? ConnectionState.Closed : ConnectionState.Open; }
		}

		public override void Open()
		{
			if (inner != null)
				throw new InvalidOperationException("The connection is already open.");
			inner = JetFile.Open(connectionString);
		}

		public override void Close()
		{
			if (inner != null)
			{
				inner.Dispose();
				inner = null;
			}
		}

		public override void ChangeDatabase(string databaseName)
		{
			throw new NotSupportedException("A Jet database file holds one database.");
		}

		public new OleDbCommand CreateCommand()
		{
			return new OleDbCommand(null, this);
		}

		protected override DbCommand CreateDbCommand()
		{
			return CreateCommand();
		}

		protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
		{
			throw new NotSupportedException("Transactions are not used by this program.");
		}

		public object Clone()
		{
			return new OleDbConnection(connectionString);
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				Close();
			base.Dispose(disposing);
		}
	}
}

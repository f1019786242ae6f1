using System;
using System.Data;
using System.Data.Common;
using System.Data.OleDb;

namespace SyriFen.Database.ADONET
{
	/// <summary>
	/// IConnectionHelper over an OLE DB connection to an Access database; the schema is read
	/// from the connection's schema collections.
	/// </summary>
	public class AccessConnectionHelper : IConnectionHelper
	{
		private readonly IDbConnection connection;

		public AccessConnectionHelper(IDbConnection connection)
		{
			this.connection = connection;
		}

		public IDbDataAdapter CreateAdapter(string sql)
		{
			return new OleDbDataAdapter(sql, (OleDbConnection)connection);
		}

		public IDisposable CreateCommandBuilder(IDbDataAdapter adapter)
		{
			return new OleDbCommandBuilder((OleDbDataAdapter)adapter);
		}

		public IDataReader Execute(string sql)
		{
			return CreateCommand(sql).ExecuteReader();
		}

		public int ExecuteNonQuery(string sql)
		{
			return CreateCommand(sql).ExecuteNonQuery();
		}

		public IDbConnection Connection
		{
			get { return connection; }
		}

		public bool TableExists(string tableName)
		{
			return GetSchema("Tables", new string[] { null, null, tableName, "TABLE" }).Rows.Count > 0;
		}

		public bool ColumnExists(string tableName, string columnName)
		{
			return GetSchema("Columns", new string[] { null, null, tableName, columnName }).Rows.Count > 0;
		}

		/// <summary>
		/// Jet keeps a column's primary key and unique constraints as indexes of the same name.
		/// </summary>
		public bool ColumnConstraintExists(string tableName, string columnName, string constraintName)
		{
			DataTable indexes = GetSchema("Indexes", new string[] { null, null, constraintName, null, tableName });
			foreach (DataRow row in indexes.Rows)
			{
				if (string.Compare(row["COLUMN_NAME"] as string, columnName, true) == 0)
					return true;
			}
			return false;
		}

		/// <summary>
		/// A command on the connection, which is opened first when it is closed.
		/// </summary>
		private OleDbCommand CreateCommand(string sql)
		{
			Open();
			return new OleDbCommand(sql, (OleDbConnection)connection);
		}

		private DataTable GetSchema(string collection, string[] restrictions)
		{
			Open();
			return ((DbConnection)connection).GetSchema(collection, restrictions);
		}

		private void Open()
		{
			if (connection.State == ConnectionState.Closed)
				connection.Open();
		}
	}
}

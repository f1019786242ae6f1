using System;
using System.Data;
using System.Data.SqlClient;

namespace SyriFen.Database.ADONET
{
	/// <summary>
	/// IConnectionHelper over a SQL Server connection; the schema is read from INFORMATION_SCHEMA.
	/// </summary>
	public class SQLServerConnectionHelper : IConnectionHelper
	{
		private readonly IDbConnection connection;

		public SQLServerConnectionHelper(IDbConnection connection)
		{
			this.connection = connection;
		}

		public IDbDataAdapter CreateAdapter(string sql)
		{
			return new SqlDataAdapter(sql, (SqlConnection)connection);
		}

		public IDisposable CreateCommandBuilder(IDbDataAdapter adapter)
		{
			return new SqlCommandBuilder((SqlDataAdapter)adapter);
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
			return Count("SELECT COUNT(*) FROM INFORMATION_SCHEMA.TABLES WHERE TABLE_NAME = @table",
				tableName, null, null) > 0;
		}

		public bool ColumnExists(string tableName, string columnName)
		{
			return Count("SELECT COUNT(*) FROM INFORMATION_SCHEMA.COLUMNS WHERE TABLE_NAME = @table AND COLUMN_NAME = @column",
				tableName, columnName, null) > 0;
		}

		public bool ColumnConstraintExists(string tableName, string columnName, string constraintName)
		{
			return Count("SELECT COUNT(*) FROM INFORMATION_SCHEMA.CONSTRAINT_COLUMN_USAGE WHERE TABLE_NAME = @table AND COLUMN_NAME = @column AND CONSTRAINT_NAME = @constraint",
				tableName, columnName, constraintName) > 0;
		}

		/// <summary>
		/// A command on the connection, which is opened first when it is closed.
		/// </summary>
		private SqlCommand CreateCommand(string sql)
		{
			if (connection.State == ConnectionState.Closed)
				connection.Open();
			return new SqlCommand(sql, (SqlConnection)connection);
		}

		private int Count(string sql, string tableName, string columnName, string constraintName)
		{
			using (SqlCommand command = CreateCommand(sql))
			{
				command.Parameters.AddWithValue("@table", tableName);
				if (columnName != null)
					command.Parameters.AddWithValue("@column", columnName);
				if (constraintName != null)
					command.Parameters.AddWithValue("@constraint", constraintName);
				return Convert.ToInt32(command.ExecuteScalar());
			}
		}
	}
}

using System.Data;
using System.Data.SqlClient;
using System.Data.OleDb;

namespace SyriFen.Database.ADONET
{
	/// <summary>
	/// ConnectionFactory provides the correct connection
	/// depending on the database being used.
	/// </summary>
	public class ConnectionFactory
	{
		/// <summary>
		/// Constructor left private and only shared members available
		/// to create connections.
		/// </summary>
		private ConnectionFactory() { }

		/// <summary>
		/// Creates a SQL Server database connection using the
		/// supplied connection string.
		/// </summary>
		/// <param name="connectionString">The connecion
		/// string used for the returned object.</param>
		/// <returns>A connection to a SQL Server database.</returns>
		public static IConnectionHelper GetSQLServerConnection(string connectionString)
		{
			// The connection is only constructed here, not opened. No server is contacted yet, so
			// a bad connection string may not fail until the helper opens it.
			IDbConnection connection = new SqlConnection(connectionString);
			return new SQLServerConnectionHelper(connection);
		}

		/// <summary>
		/// Creates a connection to a Access database.
		/// </summary>
		/// <param name="connectionString">The connection string used
		/// to create the connection.</param>
		/// <returns>A connection to a Access database.</returns>
		public static IConnectionHelper GetAccessConnection(string connectionString)
		{ 
			// Access files are reached through OLE DB, so the provider named in the connection
			// string decides which file formats can be read.
			IDbConnection connection = new OleDbConnection(connectionString);
			return new AccessConnectionHelper(connection);
		}
	}
}

using System;
using System.Data;

namespace SyriFen.Database.ADONET
{
	/// <summary>
	/// helper interface for database connection. it wrapps common operations 
	/// on a database connection. And thru this interface, the implementation can be swapped
	/// between DAO, ADO and ADO.NET, whatever, 
	/// </summary>
	public interface IConnectionHelper
	{

		/// <summary>
		/// Creates a IDataAdapter wrapper
		/// </summary>
		IDbDataAdapter CreateAdapter(string sql);

		/// <summary>
		/// Creates a new CommandBuilder for the IDataAdapter
		/// </summary>
		IDisposable CreateCommandBuilder(IDbDataAdapter adapter);

		/// <summary>
		/// Run a query on the database using the sql passed as argument
		/// </summary>
		/// <param name="sql">Query to be executed</param>
		/// <returns>resultset returned by executing the sql</returns>
		IDataReader Execute(string sql);

		/// <summary>
		/// Run a non query SQL command on the database
		/// </summary>
		/// <param name="sql">SQL statement to be executed</param>
		/// <returns>result set returned by executing the sql</returns>
		int ExecuteNonQuery(string sql);

		/// <summary>
		/// IDbConnection for the database.
		/// </summary>
		IDbConnection Connection{get;}

		/// <summary>
		/// Test method to detect presence of a table in the database
		/// </summary>
		/// <param name="tableName">name of the table whose existence is to be tested</param>
		/// <returns>true if the table exists</returns>
		bool TableExists(string tableName);

		/// <summary>
		/// Test method to detect presence of a column in a table
		/// </summary>
		/// <param name="tableName">name of the table the column should exist</param>
		/// <param name="columnName">name of the column whose existence is to be tested</param>
		/// <returns>true if the column exists.</returns>
		bool ColumnExists(string tableName, string columnName);

		/// <summary>
		/// Test method to detect whether the given constraint already exists on the given column
		/// </summary>
		/// <param name="tableName">name of the table that contains the column</param>
		/// <param name="columnName">name of the column to test for the constrant</param>
		/// <param name="constraintName">naem of the constraint to look for</param>
		/// <returns>true if teh constraint was found along with its column in that table</returns>
		bool ColumnConstraintExists(string tableName, string columnName, string constraintName);
	}
}

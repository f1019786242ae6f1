/*
 * Static helpers that run deletes, updates, inserts and single-value reads against an OleDb
 * connection supplied by the caller. Delete and update statements are built as SQL text from table
 * and field names plus criteria written by the caller, which SQLFormatter.WriteCriteria appends.
 * Updates and inserts load rows into a DataSet through an OleDbDataAdapter and edit them in
 * memory. They then write the rows back with the statements an OleDbCommandBuilder derives from
 * the SELECT. Failures other than argument errors are wrapped in DbOperationException naming the
 * table, while the Read methods have no catch and let provider exceptions pass through unchanged.
 */
using System;
using System.Data;
using System.Data.OleDb;
using System.Text;

namespace SyriFen.Database
{
	/// <summary>
	/// Provides basic supporting functionality for working with the database.
	/// 
	/// Refactored from ProjectFile MBO class and AttachedFile MBO class. Fixed bug
	/// with AddEntry: criteria was not and, it was or (it was 
	/// WHERE fieldName = textValue, should be WHERE fieldName = textValue or
	/// fieldName = textValue2 ....).
	///  
	/// </summary>
	public class DbTableTools
	{
		/// <summary>
		/// Private, because all members are static.
		/// </summary>
		private DbTableTools()
		{}
		
		/// <summary>
		/// Removes entries within a table, both for Access and SQL Server.
		/// Once created, this method must be populated with SQL code for removing 
		/// entries within a specific table, that is specifying the delete criteria.
		/// If more than one entries is matched by the criteria, 
		/// ALL of the entries matching the criteria are deleted.
		/// </summary>
		public static void RemoveEntry(OleDbConnection connection, 
									/// <param name="connection">Database connection.</param>
									string tableName, 
									/// <param name="tableName">Name of table to remove entries from.</param>
									string[] criteria)
									/// <param name="criteria">One or more criteria that must be fullfilled for removal.</param>
		{
			// Arguments are checked before any SQL is built, so a bad call fails with
			// ArgumentException or ArgumentNullException and never reaches the database.
			if(connection==null)
			{
				throw new ArgumentNullException("connection");	
			}
			if(tableName==null)
			{
				throw new ArgumentNullException("tableName");	
			}
			if(tableName.Length==0)
			{
				throw new ArgumentException("Argument cannot be an empty string","tableName");	
			}
			if(criteria==null)
			{
				throw new ArgumentNullException("criteria");	
			}
			if(criteria.Length==0)
			{
				throw new ArgumentException("There must be at least one criteria specified","criteria");	
			}
			
			try
			{
				// Create delete command
				using(OleDbCommand command = connection.CreateCommand())
				{
					// Add criteria
					StringBuilder sb = new StringBuilder(256);
					sb.Append("DELETE FROM ");
					sb.Append(tableName);
					// Whatever WriteCriteria appends follows the table name directly, and the
					// DELETE then removes every row it matches.
					SQLFormatter.WriteCriteria(sb,criteria);
					command.CommandText = sb.ToString();
					command.ExecuteNonQuery();
				}
			}
			catch(Exception exc)
			{
				string message="Failed to remove entry from table "+tableName;
				// The provider's exception is kept as the inner exception; the validation errors
				// above are outside this try, so they reach the caller unwrapped.
				throw new DbOperationException(message, exc);
			}
		}

		/// <summary>
		/// Removes multiple entries in one SQL command. This only works when we want to just perform one test
		/// on a single field with multiple allowed values. If there is just one value, use RemoveEntry instead.
		/// </summary>
		public static void RemoveMultipleEntries(OleDbConnection connection, 
			/// <param name="connection">Database connection.</param>
			string tableName, 
			/// <param name="tableName">Name of table to remove entries from.</param>
			string fieldName,
			/// <param name="fieldName">Name of field to check against.</param>
			string[] fieldValues)
			/// <param name="fieldValues">One or more values, which may constitute a match.</param>
		{
			if(connection==null)
			{
				throw new ArgumentNullException("connection");	
			}
			if(tableName==null)
			{
				throw new ArgumentNullException("tableName");	
			}
			if(tableName.Length==0)
			{
				throw new ArgumentException("Argument cannot be an empty string","tableName");
			}
			if(fieldName==null)
			{
				throw new ArgumentNullException("fieldName");	
			}
			if(fieldName.Length==0)
			{
				throw new ArgumentException("Argument cannot be an empty string","fileldName");
			}
			if(fieldValues==null)
			{
				throw new ArgumentNullException("criteria");	
			}
			if(fieldValues.Length==0)
			{
				throw new ArgumentException("There must be at least one criteria specified","criteria");	
			}
			
			
			try
			{
				// Create delete command
				using(OleDbCommand command = connection.CreateCommand())
				{
					// Add criteria
					StringBuilder sb = new StringBuilder(256);
					sb.Append("DELETE FROM ");
					sb.Append(tableName);
					sb.Append(" WHERE ");
					sb.Append(fieldName);
					sb.Append(" IN (");
					
					// Values are appended verbatim and comma-separated, with no quoting, so the
					// caller supplies SQL literal text. For example, tableName "Files", fieldName
					// "Id" and values {"3","17"} give DELETE FROM Files WHERE Id IN (3,17).
					for(int i=0; i<fieldValues.Length; i++)
					{
						sb.Append(fieldValues[i]);
						// Skips the comma after the last value, so a single value yields IN (3).
						if(i<fieldValues.Length-1)
						{
							sb.Append (",");
						}
					}
					sb.Append(")");
					command.CommandText = sb.ToString();
					command.ExecuteNonQuery();
				}
			}
			catch(Exception exc)
			{
				string message="Failed to remove entries from table "+tableName;
				throw new DbOperationException(message, exc);
			}
			
		}


		/// <summary>
		/// Update one or more fields in a database, identified by a record id.
		///  
		/// </summary>
		public static void UpdateEntry(OleDbConnection connection, 
			/// <param name="connection">Database connection.</param>
			string tableName,
			/// <param name="tableName">Name of table.</param>
			string[] criteria,
			/// <param name="criteria">Criteria indicating the record to be updated.</param>
			string[] fieldNames,
			/// <param name="fieldNames">Fully qualified names of fields to update.</param>
			object[] fieldValues)
			/// <param name="fieldValues">New values of fields to update.</param>
		{
			// Validate all parameters
			if(connection==null)
			{
				throw new ArgumentNullException("connection");	
			}
			if(tableName==null)
			{
				throw new ArgumentNullException("tableName");	
			}
			if(tableName.Length==0)
			{
				throw new ArgumentException("Argument cannot be empty","tableName");
			}
			if(criteria==null)
			{
				throw new ArgumentNullException("criteria");	
			}
			if(criteria.Length==0)
			{
				throw new ArgumentException("There must be at least one criteria specified","criteria");	
			}
			if(fieldNames==null)
			{
				throw new ArgumentNullException("fieldNames");	
			}
			if(fieldNames.Length==0)
			{
				throw new ArgumentException("There must be at least one field name specified","fieldNames");
			}
			if(fieldValues==null)
			{
				throw new ArgumentNullException("fieldValues");
			}
			if(fieldValues.Length==0)
			{
				throw new ArgumentException("There must be at least one field value specified","fieldValues");
			}
			if(fieldValues.Length != fieldNames.Length)
			{
				throw new ArgumentException("fieldNames and fieldValues must have the same length");
			}
			
			// Update database
			OleDbDataAdapter adapter = null;
			DataSet db = null;
			DataRow record  = null;
			OleDbCommandBuilder cmd = null;
			
			try
			{
				// Create data adapter on table
				StringBuilder sb = new StringBuilder(256);
				sb.Append ("SELECT * FROM ");
				sb.Append(tableName);
				// The same criteria select the rows to change; the command builder needs this
				// single-table SELECT to generate the UPDATE that adapter.Update runs later.
				SQLFormatter.WriteCriteria(sb,criteria);
				adapter = new OleDbDataAdapter(sb.ToString(), connection);
				cmd = new OleDbCommandBuilder(adapter);
				
				// Put table into memory
				db = new DataSet();
				// Fill opens and closes the connection itself if it is closed, and it names the
				// DataTable after tableName so that it can be looked up below.
				adapter.Fill(db, tableName);
				
				
				// If we found something, there should be exactly one record
				if(db.Tables[tableName].Rows.Count>=1)
				{
					// Every matched row receives the same values, and a single adapter.Update call
					// afterwards writes all modified rows; zero matches go to the else branch
					// instead.
					for(int j = 0;j<db.Tables[tableName].Rows.Count;j++)
					{
						// Field names are checked inside this loop, again for each row, so when no
						// rows match a null or empty name is never seen.
						record = db.Tables[tableName].Rows[j];
						
						// Update all field values
						for(int i=0; i<fieldNames.Length; i++)
						{
							// Check parameters
							if(fieldNames[i]==null)
							{
								throw new ArgumentNullException("fieldNames","Array cannot contain null strings: idx="+i);
							}
							else if (fieldNames[i].Length==0)
							{
								throw new ArgumentException("Array cannot contain empty strings: "+i, "fieldNames");
							}
							// Update data set
							// Added: if string is empty, set null value insted (do not want it to appear in the database as an empty field)
							if(fieldValues[i] is string && fieldValues[i] != null && ((string) fieldValues[i]).Length == 0)
							{
								// An empty string is assigned as null instead of a zero-length
								// string; every other value, including null, is assigned as given.
								record[fieldNames[i]] = null;
							}
							else
							{
								record[fieldNames[i]] = fieldValues[i];
							}
						}
					}
					
					// Save new values to disk again
					adapter.Update(db,tableName);
				}
				else
				{
					// Thrown inside the try, but the DbOperationException catch below passes it on
					// unwrapped, so it is not nested in a second DbOperationException.
					throw new DbOperationException("Failed to update entry in table "+tableName+"; number of records not equal to 1.");
				}
				
			}
			catch (ArgumentNullException)
			{
				// ArgumentNullException derives from ArgumentException; these rethrows keep the
				// field-name errors raised in the loop from being wrapped by the general catch.
				throw;
			}
			catch (ArgumentException)
			{
				throw;
			}
			catch (DbOperationException)
			{
				throw;
			}
			catch (Exception exc)
			{
				string message="Failed to update entry in table "+tableName;
				throw new DbOperationException(message, exc);
			}
			finally
			{
				// Disposing in finally releases the adapter, DataSet and builder on every path,
				// including the rethrows.
				if(adapter!=null)
					adapter.Dispose();
				if(db!=null)
					db.Dispose();
				if(cmd!=null)
					cmd.Dispose();
				
			}
			
		}
		
		/// <summary>
		/// Adds an entry to the table.
		///  
		/// </summary>
		public static void AddEntry(OleDbConnection connection,
			/// <param name="connection">Database connection.</param>	
			string tableName,
			/// <param name="tableName">Name of table.</param>	
			string[] fieldNames,
			/// <param name="fieldNames">Name of fields to supply values for.</param>			
			Object[] fieldValues)
			/// <param name="fieldValues">Values for all the fields.</param>	
		{
			// Validate all parameters
			if(connection==null)
			{
				throw new ArgumentNullException("connection");	
			}
			if(tableName==null)
			{
				throw new ArgumentNullException("tableName");	
			}
			if(tableName.Length==0)
			{
				throw new ArgumentException("Argument cannot be empty","tableName");
			}
			if(fieldNames==null)
			{
				throw new ArgumentNullException("fieldNames");	
			}
			if(fieldNames.Length==0)
			{
				throw new ArgumentException("There must be at least one field name specified","fieldNames");
			}
			if(fieldValues==null)
			{
				throw new ArgumentException("fieldValues");
			}
			if(fieldValues.Length==0)
			{
				throw new ArgumentException("There must be at least one field value specified","fieldValues");
			}
			if(fieldValues.Length != fieldNames.Length)
			{
				throw new ArgumentException("fieldNames and fieldValues must have the same length");
			}
			
			
			// Update database
			OleDbDataAdapter adapter = null;
			DataSet db = null;
			DataRow record  = null;
			OleDbCommandBuilder cmd = null;
			
			try
			{
				// Create data adapter on table
				StringBuilder sb = new StringBuilder(512);
				// The rows this query returns are not used. The filled table is needed for its
				// column layout and as the base for the INSERT the command builder generates.
				sb.Append("SELECT * FROM ");
				sb.Append(tableName);
				sb.Append(" WHERE ");
				// The literal depends on the type of the first value: with fieldNames[0] "Name",
				// the value "a.txt" gives WHERE Name = 'nothing', while 42 gives WHERE Name =  -1.
				sb.Append(fieldNames[0]);
				// For strings, we want a field begins with empty string
				// For integers, we want a field beginning with -1
				if(fieldValues[0] is string)
				{
					sb.Append(" = 'nothing'");
				}
				else
				{
					sb.Append(" =  -1");
				}
				
				
				adapter = new OleDbDataAdapter(sb.ToString(),connection);
				cmd = new OleDbCommandBuilder(adapter);
				
				// Put table into memory
				db = new DataSet();
				// The filled table supplies the columns for NewRow, so fieldNames must name
				// columns returned by SELECT *. The new row is then added in the Added state,
				// which makes adapter.Update issue an INSERT for it.
				adapter.Fill(db,tableName);
				
				// Create a new record
				record = db.Tables[tableName].NewRow();
				
				// Update all field values
				for(int i=0; i<fieldNames.Length; i++)
				{
					// Update data set
					// Added: if string is empty, set null insted (do not want it to appear in the database as an empty field)
					if(fieldValues[i] is string && fieldValues[i] != null && ((string) fieldValues[i]).Length == 0)
					{
						// Empty strings become null here, as in UpdateEntry, and they skip the
						// name checks, which run only in the else branch.
						record[fieldNames[i]] = null;
					}
					else
					{
						// Check parameters
						if(fieldNames[i]==null)
						{
							throw new ArgumentNullException("fieldNames","Array cannot contain null strings: idx="+i);
						}
						else if (fieldNames[i].Length==0)
						{
							throw new ArgumentException("Array cannot contain empty strings: "+i, "fieldNames");
						}
						record[fieldNames[i]] = fieldValues[i];
					}
				}
				
				// Append row to table
				db.Tables[tableName].Rows.Add(record);
				
				// Save new values to disk again
				adapter.Update(db,tableName);
				
			}
			catch (ArgumentNullException)
			{
				throw;
			}
			catch (ArgumentException)
			{
				throw;
			}
			catch (Exception exc)
			{
				string message;
				// The message names the first field and its value, for example "...; first field:
				// Name = a.txt".
				message = "Failed to add a new entry to table "+tableName+"; first field: "+fieldNames[0]+" = "+fieldValues[0];
				throw new DbOperationException(message,exc);
			}
			finally
			{
				if(adapter!=null)
					adapter.Dispose();
				if(db!=null)
					db.Dispose();
				if(cmd!=null)
					cmd.Dispose();
			}
		}

		/// <summary>
		/// Executes a query and returns the integer in the first field of the first record
		/// (for example the result of a count query).
		/// 
		/// Added in 1.8
		/// </summary>
		public static long GetNoOfEntries(OleDbConnection connection, string sql)
		{

			OleDbCommand command = null;
			OleDbDataReader reader = null;
			
			try
			{
				command = new OleDbCommand(sql, connection);
				reader = command.ExecuteReader();
				reader.Read();
				// The first column of the first row must be a 32-bit integer, because GetInt32
				// does not convert other types; the value is widened to long on return.
				return reader.GetInt32(0);
			}
			finally
			{
				if(command!=null)
					command.Dispose ();
				if(reader!=null)
					reader.Close ();
			}
			
		}

		/// <summary>
		/// Executes a query that reads one string field.
		/// 
		/// Returns true if it read a record, false otherwise (false happens if the SQL had a WHERE statement that was not fullfilled
		/// - for example a file name that was not in the table). Otherwise, returns true.
		/// 
		/// Results are stored as an out parameter rather than a return value in order to be able to distinguish between zero length strings and no results.
		/// </summary>
		public static bool ReadStringField(OleDbConnection connection,string sql, out string result)
		{
			OleDbCommand command = null;
			OleDbDataReader reader = null;
			
			// The out value is set before the query, so it is defined on every path. With no row
			// it stays "", and the return value tells that case apart from a row holding an empty
			// string.
			result = "";
			
			try
			{
				command = new OleDbCommand(sql, connection);
				reader = command.ExecuteReader();
				if(reader.Read())
				{
					// Only the first column of the first row is read; any further rows are
					// ignored.
					result = reader.GetString(0);
					return true;
				}
				else
				{
					return false;
				}
				
			}
			finally
			{
				if(command!=null)
					command.Dispose ();
				if(reader!=null)
					reader.Close ();
			}
		}

		/// <summary>
		/// Executes a query that reads one integer field.
		/// 
		/// Returns true if it read a record, false otherwise (false happens if the SQL had a WHERE statement that was not fullfilled
		/// - for example a file name that was not in the table). Otherwise, returns true.
		/// 
		/// Results are stored as an out parameter rather than a return value in order to be able to distinguish between zero and negative one results 
		/// and null results.
		/// </summary>
		public static bool ReadIntegerField(OleDbConnection connection,string sql, out int result)
		{
			OleDbCommand command = null;
			OleDbDataReader reader = null;
			
			// -1 is left in result when no row is read, so only the return value tells that case
			// apart from a stored -1.
			result = -1;
			
			try
			{
				command = new OleDbCommand(sql, connection);
				reader = command.ExecuteReader();
				if(reader.Read())
				{
					result = reader.GetInt32(0);
					return true;
				}
				else
				{
					return false;
				}
				
			}
			finally
			{
				if(command!=null)
					command.Dispose ();
				if(reader!=null)
					reader.Close ();
			}
		}

		/// <summary>
		/// Works just like the above, but takes a parameterized query. Note that the caller is responsible for closing 
		/// the connection object (this is intentional). 
		/// 
		/// Added May 2002
		/// </summary>
		/// <param name="connection"></param>
		/// <param name="command"></param>
		/// <param name="result"></param>
		/// <returns></returns>
		public static bool ReadIntegerFieldFromParameterizedCommand(OleDbConnection connection,OleDbCommand command, out int result)
		{
			OleDbDataReader reader = null;
			
			result = -1;
			
			try
			{
				// The command must already be bound to an open connection and have its parameters
				// set. It is not disposed here, so the caller keeps ownership of it, while the
				// reader is closed in finally.
				reader = command.ExecuteReader();
				if(reader.Read())
				{
					// As in ReadIntegerField, only the first column of the first row is read, and
					// it must be a 32-bit integer.
					result = reader.GetInt32(0);
					return true;
				}
				else
				{
					return false;
				}
				
			}
			finally
			{
				if(reader!=null)
					reader.Close ();
			}
			
		}

	}
}

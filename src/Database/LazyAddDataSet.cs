using System;
using System.Data;
using System.Data.OleDb;

namespace SyriFen.Database
{
	/// <summary>
	/// Represents a DataSet which adds new rows to the actual table lazily, that is, the DataSet
	/// is filled and the associated DataAdapter is configured only when the first row is added.
	/// <para>This avoids filling the full table when the inserted records are not then needed because
	/// they are never used.</para>
	/// </summary>
	public class LazyAddDataSet
	{
		private OleDbDataAdapter dataAdapter = null;
		private DataSet dataSet = null;
		private OleDbCommandBuilder commandBuilder = null;
		private OleDbConnection connection;
		private string tableName;
		private string[] fieldNames;
		private bool initialized;

		/// <summary>
		/// Initializes a new instance of the LazyAddDataSet class.
		/// </summary>
		/// <param name="connection">A valid MS Access connection</param>
		/// <param name="tableName">The table name to which to add entries</param>
		/// <param name="fieldNames">The list of field names to be added</param>
		public LazyAddDataSet( OleDbConnection connection, string tableName, string[] fieldNames )
		{
			if (connection == null)
			{
				throw new ArgumentNullException("connection");
			}
			if (tableName == null)
			{
				throw new ArgumentNullException("tableName");
			}
			if (tableName.Length == 0)
			{
				throw new ArgumentException("Argument cannot be empty", "tableName");
			}
			if (fieldNames == null)
			{
				throw new ArgumentNullException("fieldNames");
			}
			if (fieldNames.Length == 0)
			{
				throw new ArgumentException("There must be at least one field name specified", "fieldNames");
			}
			this.connection = connection;
			this.fieldNames = fieldNames;
			this.tableName = tableName;
			initialized = false;
		}

		/// <summary>
		/// Adds a new row to the Microsoft Access table. This is only local and not complete until you call Commit()
		/// and everything is successful.
		/// </summary>
		/// <param name="fieldValues">The values of the fields, in the same order as the field names</param>
		public void AddRow( object[] fieldValues )
		{
			if (fieldValues == null)
			{
				throw new ArgumentNullException("fieldValues");
			}
			if (fieldValues.Length == 0)
			{
				throw new ArgumentException("There must be at least one field value specified", "fieldValues");
			}
			if (fieldValues.Length != fieldNames.Length)
			{
				throw new ArgumentException("fieldNames and fieldValues must have the same length");
			}

			try
			{
				// The adapter, command builder and empty table schema are built only on the first
				// row after construction or after Cleanup, so a caller that never adds a row never
				// queries the table.
				if (!initialized)
				{
					// Load dataset adapter with all entries in the associated table
					System.Text.StringBuilder strSQL = new System.Text.StringBuilder(512);

					// Table and field names go into the SQL text unquoted, so they must already be
					// valid Access identifiers.
					strSQL.Append("SELECT * FROM ");
					strSQL.Append(tableName);
					strSQL.Append(" WHERE ");
					strSQL.Append(fieldNames[0]);
					// Only the type of the first value picks the literal; the condition exists so
					// Fill loads the schema while matching no rows, assuming no key equals that
					// literal.
					if (fieldValues[0] is string)
					{
						// This assumes that a productID will not be a 15+ character string of absolutely no interest
						// Used to get a DataAdapter that retrieves no rows
						// We actually don't care about any existing rows; we just need a data adapter
						strSQL.Append(" = \"nothing\"");
					}
					else
					{
						// This assumes that the productIDs will use non-negative integers
						// Used to get a DataAdapter that retrieves no rows
						// We actually don't care about any existing rows; we just need a data adapter
						strSQL.Append(" =  -1");
					}

					dataAdapter = new OleDbDataAdapter(strSQL.ToString(), connection);
					// The command builder must be attached before Update so it can generate the
					// INSERT command from this SELECT.
					commandBuilder = new OleDbCommandBuilder(dataAdapter);
					dataSet = new DataSet();
					dataAdapter.Fill(dataSet, tableName);

					initialized = true;
				}

				DataRow rowNewEntry = dataSet.Tables[tableName].NewRow();
				for (int i = 0; i < fieldNames.Length; i++)
				{
					// Empty strings are stored as null, so a row added with "" reads back as
					// DBNull, not as an empty string.
					if (fieldValues[i] is string && fieldValues[i] != null && (fieldValues[i] as string).Length == 0)
					{
						// An empty string will actually not be permitted as a string value
						// We want to add [Null] values instead
						rowNewEntry[fieldNames[i]] = DBNull.Value;
					}
					else
					{
						rowNewEntry[fieldNames[i]] = fieldValues[i];
					}
				}
				dataSet.Tables[tableName].Rows.Add(rowNewEntry);
			}
			catch (Exception e)
			{
				string message;

				message = "Failed to add a new entry to table " + tableName +
					"; first field: " +
					fieldNames[0] + " = " + fieldValues[0];
				// Any failure discards every row added so far; the next AddRow starts a fresh,
				// empty batch.
				Cleanup();
				throw new DbOperationException(message, e);
			}
		}

		/// <summary>
		/// Commits all changes made to the dataset to the database. After you call this, you cannot
		/// add any more new rows, so don't call this operation until you have finished adding all rows.
		/// </summary>
		public void Commit()
		{
			// With no rows ever added there is nothing to commit, so this returns without touching
			// the database.
			if (!initialized)
			{
				return;
			}

			try
			{
				dataAdapter.Update(dataSet, tableName);
			}
			catch (Exception e)
			{
				string message;
				message = "Failed to commit new added entry to table " + tableName;
				throw new DbOperationException(message, e);
			}
			finally
			{
				// Runs on success and failure alike, so after Commit the pending rows are gone and
				// a later AddRow starts a new batch.
				Cleanup();
			}
		}

		private void Cleanup()
		{
			if (dataAdapter != null)
			{
				dataAdapter.Dispose();
			}
			if (dataSet != null)
			{
				dataSet.Dispose();
			}
			if (commandBuilder != null)
			{
				commandBuilder.Dispose();
			}
			initialized = false;
		}
	}

}

/*
 * Hands out increasing association ids from one counter shared by the whole process. The counter
 * is seeded once from the largest ASSOCIATIONID in the table and then increased in memory under a
 * type lock: with a stored maximum of 17, the next calls return 18 and then 19. RecountId makes
 * the next call reseed, keeping the larger of the counter and the table maximum.
 */
using System;
using System.Data;
using System.Data.OleDb;

namespace SyriFen.Search.KMSearch
{
	/// <summary>
	/// provides unique ID for new records
	/// </summary>

	public class IDMaker
	{
		private const string associationsTableName = "ASSOCIATIONS";
		private static int ID;
		private static bool started;

		public static int GetNextId(OleDbConnection connection)
		{
			lock (typeof (IDMaker))
			{
				if (!started)
				{
					QueryID (connection);
					started = true;
				}

				// Throws instead of letting the counter wrap past int.MaxValue.
				if(ID == int.MaxValue) 
				{
					throw new System.ApplicationException("Knowledge Management Service: No more id is available");
				}

				ID++;

				return ID;
			}
		}

		public static void RecountId()
		{
			started = false;
		}

		private static void QueryID(OleDbConnection connection)
		{
			lock (typeof (IDMaker))
			{
				if (started == true)
				{
					return;
				}

				OleDbCommand oleDbCommand = new OleDbCommand();
				oleDbCommand.Connection = connection;

				OleDbDataAdapter oleDbDataAdapter = new OleDbDataAdapter();
				oleDbDataAdapter.SelectCommand = oleDbCommand;

				int newID = SearchDb(oleDbDataAdapter, associationsTableName, "ASSOCIATIONID");

				ID = Math.Max (ID, newID);
				// Set only once seeded, so a failed query is tried again on the next call.
				started = true;

				oleDbDataAdapter.Dispose();
				oleDbCommand.Dispose();
			}
		}


		private static int SearchDb (OleDbDataAdapter adapter, string table, string field)
		{
			string sqlquery = 
				"SELECT MAX(" + field + ") FROM " + table;

			adapter.SelectCommand.CommandText = sqlquery;

			DataSet dataSet = new DataSet();
			adapter.Fill(dataSet);

			DataTable dataTable = dataSet.Tables[0];

			// MAX over an empty table is DBNull, which becomes 0, so the first id handed out is 1.
			object maxId = dataTable.Rows[0].ItemArray[0];

			if(!Convert.IsDBNull(maxId))
			{
				return (int)maxId;
			}
			else
			{
				return 0;
			}
		}
	}
}

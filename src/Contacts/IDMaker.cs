using System;
using System.Data.OleDb;

using SyriFen.Database;

namespace SyriFen.Contacts
{
	/// <summary>
	/// Hands out the IDs of new contact store rows from the one-row NEXTID table, so that every
	/// process working on the same database draws from one sequence.
	/// </summary>
	public class IDMaker
	{
		private static DbSettings dbSettings;

		private IDMaker()
		{
		}

		/// <summary>
		/// Points the sequence at a database; an empty NEXTID table is seeded with 1.
		/// </summary>
		public static void Initialize(DbSettings settings)
		{
			lock (typeof (IDMaker))
			{
				dbSettings = settings;

				using (OleDbConnection conn = DbTools.OpenDatabaseConnection(dbSettings))
				using (OleDbCommand cmd = new OleDbCommand("SELECT COUNT(*) FROM NEXTID", conn))
				{
					if (Convert.ToInt32(cmd.ExecuteScalar()) == 0)
					{
						cmd.CommandText = "INSERT INTO NEXTID (Id) VALUES (?)";
						cmd.Parameters.AddWithValue("Id", 1);
						cmd.ExecuteNonQuery();
					}
				}
			}
		}

		/// <summary>
		/// Returns the next free ID and advances the stored counter.
		/// </summary>
		public static int GetNextId()
		{
			lock (typeof (IDMaker))
			{
				if (dbSettings == null)
					throw new InvalidOperationException("IDMaker is not initialized");

				using (OleDbConnection conn = DbTools.OpenDatabaseConnection(dbSettings))
				using (OleDbCommand cmd = new OleDbCommand("SELECT MAX(Id) FROM NEXTID", conn))
				{
					int id = Convert.ToInt32(cmd.ExecuteScalar());
					if (id == int.MaxValue)
						throw new ApplicationException("No more id is available");

					cmd.CommandText = "UPDATE NEXTID SET Id = ? WHERE Id = ?";
					cmd.Parameters.AddWithValue("NewId", id + 1);
					cmd.Parameters.AddWithValue("OldId", id);
					cmd.ExecuteNonQuery();
					return id;
				}
			}
		}
	}
}

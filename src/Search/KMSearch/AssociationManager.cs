/*
 * Keeps contact-to-document associations in the ASSOCIATIONS table over one OleDb connection,
 * which the constructor opens after the table has been created or updated. Adds, deletes and
 * lookups each lock the instance, so they run one at a time on that shared connection, and the
 * Async methods hand the same work to Events.RaiseAsync. Each add and delete reports its outcome
 * by raising AssociationAdded or AssociationDeleted with any exception. Lookups turn the matching
 * rows into Forced associations and can pass them to a callback. IDMaker supplies the ids of new
 * rows.
 */
namespace SyriFen.Search.KMSearch
{
	using System;
	using System.Collections;
	using System.IO;
	using System.Runtime.CompilerServices;
    using System.Runtime.Remoting.Messaging;

	using System.Data;
	using System.Data.OleDb;

	using System.Threading;
	using System.Globalization;

	using SyriFen.Application;
	using SyriFen.Contacts;
	using SyriFen.Database;
	using SyriFen.Search.PIMSearch;
    using SyriFen.Utilities;

	public class AssociationManager
	{
		private const string tableName = "ASSOCIATIONS";
		private System.Data.OleDb.OleDbConnection connection = null;

		private delegate Association AddAssociationDelegate (Association a);
		private delegate void DeleteAssociationDelegate (Association a);
		private delegate Association[] GetAssociationsForContactDelegate (IContact c, GetAssociationsHandler handler);

		/// <summary>
		/// The table must exist before the connection is opened. If opening fails, the original
		/// exception is dropped and an ApplicationException is thrown instead.
		/// </summary>
		public AssociationManager (DbSettings dbSettings)
		{
			CreateTables (dbSettings);
			try 
			{ 
				connection = DbTools.OpenDatabaseConnection (dbSettings); 
			}
			catch
			{
				throw new ApplicationException ("Unable to open associations database");
			}
		}

		private AssociationEventHandler _associationAdded;
		public event AssociationEventHandler AssociationAdded
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { _associationAdded += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { _associationAdded -= value; }
		}

		private void OnAssociationAdded (Association a, Exception e)
		{
			if (_associationAdded != null)
			{
				AssociationEventHandler dlg;
				// Copies the handler list into dlg before raising it, so a concurrent remove
				// changes only the field and not the delegate being invoked.
				lock ((dlg = _associationAdded))
				{
					AssociationEventArgs args = new AssociationEventArgs (a, e);
					Events.RaiseAsync (dlg, new object [] { this, args });
				}
			}
		}

		private AssociationEventHandler _associationDeleted;
		public event AssociationEventHandler AssociationDeleted
		{
			[MethodImpl(MethodImplOptions.Synchronized)]
			add { _associationDeleted += value; }
			[MethodImpl(MethodImplOptions.Synchronized)]
			remove { _associationDeleted -= value; }
		}

		private void OnAssociationDeleted (Association a, Exception e)
		{
			if (_associationDeleted != null)
			{
				AssociationEventHandler dlg;
				lock ((dlg = _associationDeleted))
				{
					AssociationEventArgs args = new AssociationEventArgs (a, e);
					
					Events.RaiseAsync (dlg, new object [] { this, args });
				}
			}
		}
	

		/// <summary>
		/// The association that AddAssociation returns is discarded here, so callers learn the
		/// outcome and the new Id only through AssociationAdded.
		/// </summary>
		public void AsyncAddAssociation (Association a)
		{
			AddAssociationDelegate d = new AddAssociationDelegate (this.AddAssociation);
			Events.RaiseAsync (d, new object [] { a });
		}

		public void AsyncDeleteAssociation (Association a)
		{
			DeleteAssociationDelegate d = new DeleteAssociationDelegate (this.DeleteAssociation);
			Events.RaiseAsync (d, new object [] { a });
		}

		public void AsyncDeleteAssociationsForContact (IContact c)
		{
			throw new System.ApplicationException("AsyncDeleteAssociationsForContact is not supported yet.");
		}

		/// <summary>
		/// The handler receives the array of associations, or a single null argument if the query
		/// fails.
		/// </summary>
		public void AsyncGetAssociationsForContact (IContact c, GetAssociationsHandler handler)
		{
			GetAssociationsForContactDelegate d = new GetAssociationsForContactDelegate (this._GetAssociationsForContact);
			Events.RaiseAsync (d, new object [] { c, handler });
		}

		[OneWay]
		public void DeleteAssociation (Association a)
		{
			// Runs under the instance lock, like every other database operation on the shared
			// connection.
			lock (this)
			{
				string [] whereClause = new string [1];
				try
				{
					// The row is matched by ASSOCIATIONID alone, so a.Id must be the id that
					// AddAssociation assigned.
					whereClause [0] = "ASSOCIATIONID=" + Convert.ToString (a.Id, 10);
					DbTableTools.RemoveEntry (this.connection, tableName, whereClause);
					OnAssociationDeleted (a, null);
				}
				catch(Exception e) 
				{
					// A failure still raises AssociationDeleted, this time with the exception. It
					// is logged, not rethrown.
					OnAssociationDeleted (a, e);
					Log.LogError ("Association Service", "Failed to delete an association record. Reason: " + e.Message);
				}
			}
		}

		[OneWay]
		public void DeleteAssociationsForContact (IContact c)
		{
			throw new System.ApplicationException("DeleteAssociationsForContact is not supported yet.");
		}

        /// <summary>
        /// Blocking form of the lookup. Errors reach the caller as DataException.
        /// </summary>
        public Association [] GetAssociationsForContact (IContact c)
		{
			return _GetAssociationsForContact (c, null);
		}

		[OneWay]
		private Association[] _GetAssociationsForContact (IContact c, GetAssociationsHandler handler)
		{
			lock (this)
			{

				OleDbDataAdapter adapter = null;
				DataSet dataSet = null;
				// Saves the thread's cultures so that the finally block can put them back,
				// whatever the query changed.
				CultureInfo current = Thread.CurrentThread.CurrentCulture;
				CultureInfo uiCurrent = Thread.CurrentThread.CurrentUICulture;

				try
				{
					string sql = SelectAssociationsForContact (c);
					adapter = new OleDbDataAdapter (sql, this.connection);
					dataSet = new DataSet ();
					// With startRecord 0 and maxRecords 0, Fill loads every matching row into a
					// table named after the SQL text. That table is the only one in the set, so it
					// is read back as Tables[0].
					adapter.Fill (dataSet, 0, 0, sql);
					Association[] assos = RowsToAssociations (c, dataSet.Tables [0].Rows);

					if (handler != null)
					{
						Events.RaiseAsync (handler, new object [] { assos });
					}

					return assos;
				}
				catch (Exception e)
				{
					if (handler != null)
					{
						// new object[1] passes a single null, which is how the handler is told the
						// lookup failed.
						Events.RaiseAsync (handler, new object [1]);
					}

					Log.LogError ("Association Service", "Exception while retrieving association.", e);
					// The exception is rethrown even after the handler has been notified, so
					// asynchronous callers see both.
					throw new DataException ("Failed to retrieve associations records from the database.", e);
				}
				finally
				{
					if (dataSet != null) { dataSet.Dispose(); }
					if (adapter != null) { adapter.Dispose(); }

					// Just in case, do a recover in case we're paranoid
					Thread.CurrentThread.CurrentCulture = current;
					Thread.CurrentThread.CurrentUICulture = uiCurrent;
				}
			}
		}

		[OneWay]
		public Association AddAssociation (Association a)
		{
			lock (this)
			{
				// a must carry both a contact and a document, because their fields fill the new
				// row.
				IContact c = a.Contact;
				Document d = a.Document;

				string[] fields = new String[7];
				fields [0] = "ASSOCIATIONID";
				fields [1] = "CONTACTID";
				fields [2] = "CONTACTTYPE";
				fields [3] = "PIMTYPE";
				fields [4] = "DOCUMENTPATH";
				fields [5] = "DOCUMENTID";
				fields [6] = "DOCUMENTTYPE";

				SyriFen.Database.LazyAddDataSet dataSet = new SyriFen.Database.LazyAddDataSet (connection, tableName, fields);

				string contactId;
				// The contact key is chosen the same way SelectAssociationsForContact chooses it,
				// so stored rows can be found again. A PIM contact uses PimID, a Yahoo contact
				// uses ForeignKey, and any other contact uses its numeric ID as a decimal string:
				// ID 42 is stored as "42".
				PIMContact pc = c as PIMContact;
				if (pc != null)
				{
					contactId = pc.PimID;
				}
				else if (c.ContactType == ContactType.Yahoo)
				{
					contactId = c.ForeignKey;
				}
				else
				{
					contactId = Convert.ToString (c.ID, 10);
				}

				// The id is taken before the insert, so a failed insert uses it up and it is not
				// handed out again.
				int newId = IDMaker.GetNextId (connection);
				object [] values = new object [7] { newId,
													  contactId,
													  c.ContactType,
													  c.PIMType,
													  d.Path,
													  d.ID,
													  d.DocumentType };
				try
				{
					dataSet.AddRow (values);
					dataSet.Commit ();
				}
				catch (Exception e)
				{
					Log.LogError ("Association Service", "Failed to create an association record. Reason: " + e.Message);
					OnAssociationAdded (a, e);
					// On failure the method returns null, and a keeps its previous Id.
					return null;
				}

				// Id is set only after Commit succeeds.
				a.Id = newId;

				OnAssociationAdded (a, null);
				return a;
			}
		}
		
		/// <summary>
		/// Matches on contact key, contact type and PIM type, the same three columns the
		/// ContactIndex covers. The key is put in double quotes with any embedded quote doubled, so
		/// a"b becomes "a""b". The two types are written as their integer values.
		/// </summary>
		private static string SelectAssociationsForContact (IContact c)
		{
			System.Text.StringBuilder statement = new System.Text.StringBuilder (256);

		
			string contactId;
			PIMContact pc = c as PIMContact;
			if (pc != null)
			{
				contactId = pc.PimID;
			}
			else if (c.ContactType == ContactType.Yahoo)
			{
				contactId = c.ForeignKey;
			}
			else
			{
				contactId = Convert.ToString (c.ID, 10);
			}

			statement.Append ("SELECT * FROM " + tableName + " ");
			statement.Append ("WHERE CONTACTID=\"");
			statement.Append (contactId.Replace ("\"", "\"\""));
			statement.Append ("\" AND ");
			
			statement.Append ("CONTACTTYPE=");
			statement.Append ((int) c.ContactType);
			statement.Append (" AND ");
			
			statement.Append ("PIMTYPE=");
			statement.Append ((int) c.PIMType);

			statement.Append (" ORDER BY DOCUMENTTYPE");

			return statement.ToString ();
		}

		/// <summary>
		/// Each row becomes a Forced association with score 0. A null ASSOCIATIONID becomes -1 and
		/// a null DOCUMENTID becomes "". The three-argument Document constructor completes each
		/// document, so every row consults its data source.
		/// </summary>
		private static Association[] RowsToAssociations (IContact c, DataRowCollection rows)
		{
			ArrayList assos = new ArrayList (rows.Count);

			foreach (DataRow row in rows)
			{
				int id = -1;
				if (!row.IsNull ("ASSOCIATIONID"))
				{
					id = (int) row ["ASSOCIATIONID"];
				}

				Document doc = new Document ((string) row ["DOCUMENTPATH"],
						(row ["DOCUMENTID"] is DBNull) ? "" : (string) row ["DOCUMENTID"],
						(DocumentType) Convert.ToUInt32 (row ["DOCUMENTTYPE"]));

				Association a = new Association ();
				a.AssociationType = AssociationType.Forced;
				a.Document = doc;
				a.Contact = c;
				a.Id = id;
				a.Score = 0;
					
				assos.Add (a);
			}

			return (Association[]) assos.ToArray (typeof (Association));
		}
		
		/// <summary>
		/// Creates the table with the ContactIndex if it is absent; if it is present, it passes the
		/// same column list to UpdateTable.
		/// </summary>
		private void CreateAssociationsTable (DbSettings settings)
		{
			FieldInfo[] fields = new FieldInfo [7];
			fields [0] = new FieldInfo (-1, "ASSOCIATIONID", FieldInfo.DataType.INTEGER, true, true, false, false, true );
			fields [1] = new FieldInfo (255, "CONTACTID", FieldInfo.DataType.VARCHAR, false, false, false, false, false);
			fields [2] = new FieldInfo (-1, "CONTACTTYPE", FieldInfo.DataType.INTEGER, false, false, false, false, false);
			fields [3] = new FieldInfo (-1, "PIMTYPE", FieldInfo.DataType.INTEGER, false, false, false, false, false);
			fields [4] = new FieldInfo (512, "DOCUMENTPATH", FieldInfo.DataType.VARCHAR, false, false, false, false, false);
			fields [5] = new FieldInfo (255, "DOCUMENTID", FieldInfo.DataType.VARCHAR, false, false, true, true, false);
			fields [6] = new FieldInfo (-1, "DOCUMENTTYPE", FieldInfo.DataType.INTEGER, false, false, false, false, false);

			string path = Path.GetDirectoryName (settings.Path);
			string filename = Path.GetFileName (settings.Path);

			if (! DbTools.ContainsTable (path, filename, tableName))
			{
				CreationResult result = DbTools.CreateTable (path, filename, tableName, fields);
				if (result.Result == CreationResultEnum.Failed)
				{
					throw new ApplicationException ("DBTools failed to create table " + tableName);
				} 
				else 
				{
					// When this runs from the constructor the connection is still null, so a
					// connection is opened here just to create the index.
					OleDbCommand command = new OleDbCommand ();

					try 
					{ 
						if (connection == null)
						{
							connection = DbTools.OpenDatabaseConnection (path, filename); 
						}
					}
					catch
					{
						throw new ApplicationException ("Unable to open YA3 database");
					}

					command.Connection = connection;
					command.CommandText = "CREATE INDEX ContactIndex ON " + tableName + " ( CONTACTID ASC, CONTACTTYPE ASC, PIMTYPE ASC )";
					command.ExecuteNonQuery ();
					command.Dispose ();
				}
			}
			else
			{
				DbTools.UpdateTable (path, filename, tableName, fields);
			}
		}

		private void CreateTables (DbSettings settings)
		{
			CreateAssociationsTable (settings);
		}

		/// <summary>
		/// Ids of 0 or below are never looked up, because IDMaker hands out ids starting at 1. A
		/// count of 1 returns true, 0 returns false, and anything else throws.
		/// </summary>
		internal bool AssociationExists (int associationId)
		{
			if (associationId <= 0)
			{
				return false;
			}

			long numRows = DbTableTools.GetNoOfEntries (connection, "SELECT COUNT(*) FROM " + tableName +
				" WHERE ASSOCIATIONID=" + Convert.ToString (associationId, 10));
			if (numRows == 1)
			{
				return true;
			}
			else if (numRows == 0)
			{
				return false;
			}
			else
			{
				throw new ApplicationException ("Unexpected error: there are more than one association with the same AssociationId: " + associationId);
			}
		}
	}
}

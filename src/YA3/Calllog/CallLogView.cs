using System;
using System.Data;
using System.Data.OleDb;
using SyriFen.Contacts;
using static SyriFen.Framework.App;

namespace SyriFen.YA3.Calllog {

	/// <summary>
	/// <para>Gives you access to all subsets of <c>CallLog</c> and the ability to access or modify it.</para>
	/// </summary>
	/// <threadsafe instance="true" />
	/// <nonstandard>This implements the IDisposable interface.</nonstandard>
	public class CallLogView : ICallLogView, IDisposable {

        private readonly ICallLogFilter filter;
        private OleDbConnection connection;
        private	bool	disposed = false;

        /// Only the assembly creates a <c>CallLogView</c>, so the only constructor is internal.
        internal CallLogView(ICallLogFilter filter, IDbConnection connection) {
            lock (this) {
                // Basic argument null checking
                if (filter == null) {
                    throw new ArgumentNullException("filter");
                }
                if (connection == null) {
                    throw new ArgumentNullException("connection");
                }

                // The connection must be different than the one passed in so that
                // changing filters doesn't require disposing the passed in connection.
                try {
                    this.connection = new OleDbConnection(connection.ConnectionString);
                    this.connection.Open();
                } catch (Exception) {
                    // If Open fails, the half-made connection is disposed before the exception is
                    // rethrown, so no handle leaks.
                    if(this.connection != null) {
                        this.connection.Dispose();
                        this.connection = null;
                    }

                    throw;
                }

				// The filter is kept as a clone when possible; a filter that is not ICloneable, or whose
				// clone is not an ICallLogFilter, is kept as passed in.
				this.filter = filter;
				ICloneable c = filter as ICloneable;
				if(c != null) {
					this.filter = (c.Clone() as ICallLogFilter) ?? filter;
				}
            }
        }

        /// This destructor will run only if the Dispose method
        /// does not get called.
        ~CallLogView() {
            lock (this) {
                Cleanup(false);
            }
        }
        
        /// Implement <c>GetWindow</c>
        ICallLogEntry2[] ICallLogView.GetWindow(int start, int length) {
            lock (this) {

                // A negative start throws, while a zero or negative length returns an empty array
                // without touching the database.
                if(start < 0) {
                    throw new ArgumentException("Invalid Argument: " + start + " is an invalid start record.", "start");
                }

                if(length <= 0) {
                    return new CallLogEntry2[0];
                }

                OleDbDataAdapter adapter = null;
                DataSet dataset = null;
                
                try {
					adapter = new OleDbDataAdapter(this.filter.SQLFilter, this.connection);
                    dataset = new DataSet();
                    // Fills at most length rows starting at row start of the filter query, so the
                    // result can be shorter than length near the end.
                    adapter.Fill(dataset, start, length, this.filter.SQLFilter);

                    CallLogEntry2[] entries = new CallLogEntry2[dataset.Tables[0].Rows.Count];
                    int index = 0;
                    foreach(DataRow row in dataset.Tables[0].Rows) {
                        entries[index] = new CallLogEntry2();
                        RowToEntry(entries[index], row);
                        index++;
                    }

                    return entries;
                } finally {
                    if(dataset != null) {
                        dataset.Dispose();
                    }
                    if(adapter != null) {
                        adapter.Dispose();
                    }
                }
            }
        }

        /// Implement <c>GetCursor</c>
        ICallLogCursor ICallLogView.GetCursor() {
            ICallLogCursor cursor;

            lock (this) {
                // The cursor shares this view's open connection and filter, so disposing the view
                // closes the connection under any live cursor.
                cursor = new CallLogCursor(this.filter, this.connection);
			}

            return cursor;
        }

        /// Implement <c>GetLength</c>
        /// Gets the length of the subset
        long ICallLogView.GetLength() {
            lock (this) {

                OleDbCommand command = null;
                OleDbDataReader reader = null;
                
                try {
                    command = new OleDbCommand(this.filter.SQLCount, this.connection);
                    // The count query is expected to return one row whose first column fits in an
                    // Int32; it is widened to long.
                    reader = command.ExecuteReader();
                    reader.Read();
                    
                    return reader.GetInt32(0);
                } finally {
                    if(command != null) {
                        command.Dispose();
                    }
                    if(reader != null) {
                        reader.Close();
                    }
                }
            }
        }
        
        /// <summary>
        /// Internal code to convert DataRow to a Log Entry
        /// </summary>
        internal static void RowToEntry(ICallLogEntry2 entry, DataRow row) {
            // NOTE: This makes no attempt to convert a null value to
            // the correct default value because of consistency. This
            // code ought to be correct.
            
            if (!row.IsNull("annotation")) 
                entry.Annotation = (string)row["annotation"];
            if (!row.IsNull("calldate")) 
                entry.Date = (DateTime)row["calldate"];
            if (!row.IsNull("duration")) 
                entry.Duration = TimeSpan.FromSeconds((int)row["duration"]);
            if (!row.IsNull("callid")) 
                entry.Id = (string)row["callid"];
            if (!row.IsNull("callername")) 
                entry.Name = (string)row["callername"];
            if (!row.IsNull("phonenumber")) 
                entry.Number = (string)row["phonenumber"];
            else 
                entry.Number = string.Empty;
            if (!row.IsNull("recording")) 
                entry.Recording = (string)row["recording"];
            if (!row.IsNull("recordinglength")) 
                entry.RecordingLength = TimeSpan.FromSeconds((int)row["recordinglength"]);
            if (!row.IsNull("stopwatch")) 
                entry.StopWatch = TimeSpan.FromSeconds((int)row["stopwatch"]);
            if(!row.IsNull("calltype")) {
                // The stored calltype value is cast directly to CallType, so unknown values pass
                // through without a check.
                entry.Type = (CallType) row["calltype"];
            }
			if (!row.IsNull("extension")) 
				entry.Extension = (string)row["extension"];
        }

        /// <summary>
        /// Idempotent: only the first call closes the connection and suppresses finalization.
        /// </summary>
        void IDisposable.Dispose() {
            lock (this) {
                // Clean up memory if not disposed already
                if (!disposed) {
                    Cleanup(true);
                
                    GC.SuppressFinalize(this);
                
                    disposed = true;
                }
            }
        }

        /// <summary>
        /// Managed objects are released only when disposing is true; on the finalizer path this
        /// does nothing.
        /// </summary>
        private void Cleanup(bool disposing) {
            //NOTE: the disposing argument gives some information about the origins of this function. If
            //disposing == true, the function was called by an explicit call to Dispose. Otherwise, the
            //function was called in the destructor, and we don't need to (and shouldn't) clean up any
            //references to Managed objects (as they could have already been cleaned up by the garbage
            //collector).

            if (disposing && this.connection != null) {
                this.connection.Close();
                this.connection.Dispose();
                this.connection = null;
            }
        }

	}
}

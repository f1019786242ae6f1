/*
 * Reads call log rows that match a filter's SQL through the cursor's own OleDb connection, and
 * copies each row into an entry supplied by the caller. The constructor opens a new connection
 * from the passed connection's string. MoveFirst runs the filter's query and maps each returned
 * column name to its ordinal. MoveNext then advances the reader one row per call and fills the
 * entry through that map. MoveFirst must come before MoveNext and may be called again to restart
 * the query. Every member locks on the instance, and Dispose closes the reader and the connection.
 */
using System;
using System.Collections;
using System.Data;
using System.Data.OleDb;

namespace SyriFen.YA3.Calllog
{
    public class CallLogCursor : ICallLogCursor,IDisposable
    {
        /// <summary>
        /// The cursor owns this connection and opens it in the constructor; the connection passed
        /// to the constructor supplies only its connection string.
        /// </summary>
        private OleDbConnection connection;
        private bool disposed;
        /// <summary>
        /// Maps each column name to its ordinal for the current reader and is rebuilt by each
        /// MoveFirst. Keys are the names exactly as the query returns them, and Hashtable lookups
        /// are case-sensitive, so MoveNext needs columns named exactly in lower case.
        /// </summary>
        private Hashtable fieldNameToNumber;
        private ICallLogFilter filter;
        private OleDbDataReader reader;

        internal CallLogCursor(ICallLogFilter filter,IDbConnection connection)
        {
            lock(this)
            {
                if(filter == null)
                {
                    throw new ArgumentNullException("filter");
                }

                if(connection == null)
                {
                    throw new ArgumentNullException("connection");
                }

                // Only a filter that implements ICloneable is stored, as its Clone result; any
                // other filter leaves the field null.
                ICloneable cloneable = filter as ICloneable;

                if(cloneable != null)
                {
                    this.filter = cloneable.Clone() as ICallLogFilter;
                }

                this.fieldNameToNumber = new Hashtable();
                this.disposed = false;

                try
                {
                    this.connection = new OleDbConnection(connection.ConnectionString);
                    this.connection.Open();
                }
                catch(Exception)
                {
                    // If Open fails, the partly made connection is disposed and the exception is
                    // rethrown with its original stack, so a failed construction holds no
                    // connection.
                    Application.Log.LogError("CallLogCursor","Error opening Oledb connection");

                    if(this.connection != null)
                    {
                        this.connection.Dispose();
                        this.connection = null;
                    }

                    throw;
                }
            }
        }
        ~CallLogCursor()
        {
            lock(this)
            {
                // Passing false makes the finalizer leave the reader and connection alone, because
                // those managed objects may already have been finalized.
                Cleanup(false);
            }
        }
        void ICallLogCursor.MoveFirst()
        {
            lock(this)
            {
                OleDbCommand command = null;

                try
                {
                    // Closing any earlier reader lets MoveFirst restart the query from the first
                    // row on the same connection.
                    if(this.reader != null)
                    {
                        this.reader.Close();
                        this.reader = null;
                    }

                    this.fieldNameToNumber.Clear();

                    command = new OleDbCommand(this.filter.SQLFilter,this.connection);

                    this.reader = command.ExecuteReader();

                    for(int i = 0;i < this.reader.FieldCount; i++)
                    {
                        this.fieldNameToNumber[this.reader.GetName(i)] = i;
                    }
                }
                finally
                {
                    // Disposing the command here leaves the reader it produced open for MoveNext.
                    if(command != null)
                    {
                        command.Dispose();
                    }
                }
            }
        }

        bool ICallLogCursor.MoveNext(ICallLogEntry2 entry)
        {
            lock(this)
            {
                if(this.reader == null)
                {
                    throw new ApplicationException("Must call MoveFirst before calling MoveNext");
                }

                if(this.reader.Read())
                {
                    // Every field is reset to a default before the columns are read, so a null
                    // column never keeps a value from the previous row when the same entry is
                    // passed in again. A null calldate gives the current time, and a null callid
                    // gives a new GUID string.
                    entry.Annotation = null;
                    entry.Date = DateTime.Now;
                    entry.Duration = new TimeSpan();
                    entry.Id = Guid.NewGuid().ToString();
                    entry.Name = null;
                    entry.Number = null;
                    entry.Recording = null;
                    entry.StopWatch = new TimeSpan();
                    entry.RecordingLength = new TimeSpan();
                    entry.Type = CallType.Unspecified;
                    entry.Extension = null;

                    // Each lookup needs its column in the map: a missing name yields null from the
                    // Hashtable, and unboxing that null to int throws.
                    if(!this.reader.IsDBNull((int)this.fieldNameToNumber["annotation"]))
                    {
                        entry.Annotation = this.reader.GetString((int)this.fieldNameToNumber["annotation"]);
                    }

                    if(!this.reader.IsDBNull((int)this.fieldNameToNumber["calldate"]))
                    {
                        entry.Date = this.reader.GetDateTime((int)this.fieldNameToNumber["calldate"]);
                    }

                    if(!this.reader.IsDBNull((int)this.fieldNameToNumber["duration"]))
                    {
                        // The column holds whole seconds; for example, 90 becomes a TimeSpan of 1
                        // minute 30 seconds.
                        entry.Duration = TimeSpan.FromSeconds(this.reader.GetInt32((int)this.fieldNameToNumber["duration"]));
                    }

                    if(!this.reader.IsDBNull((int)this.fieldNameToNumber["callid"]))
                    {
                        entry.Id = this.reader.GetString((int)this.fieldNameToNumber["callid"]);
                    }

                    if(!this.reader.IsDBNull((int)this.fieldNameToNumber["callername"]))
                    {
                        entry.Name = this.reader.GetString((int)this.fieldNameToNumber["callername"]);
                    }

                    if(!this.reader.IsDBNull((int)this.fieldNameToNumber["phonenumber"]))
                    {
                        entry.Number = this.reader.GetString((int)this.fieldNameToNumber["phonenumber"]);
                    }
                    else
                    {
                        // Unlike the other text fields, a null phone number becomes an empty
                        // string rather than null.
                        entry.Number = string.Empty;
                    }

                    if(!this.reader.IsDBNull((int)this.fieldNameToNumber["recording"]))
                    {
                        entry.Recording = this.reader.GetString((int)this.fieldNameToNumber["recording"]);
                    }

                    if(!this.reader.IsDBNull((int)this.fieldNameToNumber["recordinglength"]))
                    {
                        entry.RecordingLength = TimeSpan.FromSeconds(this.reader.GetInt32((int)fieldNameToNumber["recordinglength"]));
                    }

                    if(!this.reader.IsDBNull((int)this.fieldNameToNumber["stopwatch"]))
                    {
                        entry.StopWatch = TimeSpan.FromSeconds(this.reader.GetInt32((int)this.fieldNameToNumber["stopwatch"]));
                    }

                    if(!this.reader.IsDBNull((int)this.fieldNameToNumber["calltype"]))
                    {
                        // The stored integer is cast to CallType without checking that it is a
                        // defined member.
                        entry.Type = (CallType)this.reader.GetInt32((int)this.fieldNameToNumber["calltype"]);
                    }

                    if(!this.reader.IsDBNull((int)this.fieldNameToNumber["extension"]))
                    {
                        entry.Extension = this.reader.GetString((int)this.fieldNameToNumber["extension"]);
                    }

                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        void IDisposable.Dispose()
        {
            lock(this)
            {
                Cleanup(true);
                // The finalizer is suppressed because Cleanup(true) has already released the
                // reader and the connection.
                GC.SuppressFinalize(this);
            }
        }

        private void Cleanup(bool disposing)
        {
            this.disposed = true;

            // Each release is followed by setting the field to null, so calling Dispose again
            // skips the work.
            if(disposing)
            {
                if(this.reader != null)
                {
                    this.reader.Close();
                    this.reader = null;
                }

                if(this.connection != null)
                {
                    this.connection.Close();
                    ((IDisposable)this.connection).Dispose();
                    this.connection = null;
                }

                if(this.fieldNameToNumber != null)
                {
                    this.fieldNameToNumber.Clear();
                    this.fieldNameToNumber = null;
                }

                this.filter = null;
            }
        }
    }
}

using System;
using System.Diagnostics;

namespace SyriFen.Diagnostics
{
    public class EventLogger : IDisposable 
    {
        private string sourceName;
        private string logName;
        private EventLog eventLog;
        private bool disposed;
        private EventLog EventLog
        {
            get
            {
                // Monitor locks are re-entrant, so this still works when a Log method already
                // holds the same lock.
                lock (this)
                {
                    if (eventLog == null)
                    {
                        eventLog = new EventLog();

                        // A source can be registered to only one log. If it points elsewhere ("."
                        // is the local machine), it is removed so it can be re-created under
                        // logName.
                        if (EventLog.SourceExists(sourceName) && EventLog.LogNameFromSourceName(sourceName, ".") != logName)
                        {
                            EventLog.DeleteEventSource(sourceName);
                        }

                        if (!EventLog.SourceExists(sourceName))
                        {
                            // Registering a source usually needs administrator rights. A failure
                            // here propagates to the caller, where the Log methods swallow it.
                            EventLog.CreateEventSource(sourceName, logName);
                        }

                        eventLog.Source = sourceName;
                        eventLog.Log = logName;
                    }

                    return eventLog;
                }
            }
        }

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="logName">Name of the event log to write to (E.g.: "Application")</param>
        /// <param name="sourceName">The name of the application or service writting to the log</param>
        public EventLogger(string logName, string sourceName)
        {
            this.sourceName = sourceName;
            this.logName = logName;
        }

        /// <summary>
        /// Logs an informational message to the Windows event log
        /// </summary>
        /// <param name="msg">The message body</param>
        public void LogInfo(string msg)
        {
            lock(this)
            {
                // Setup and write failures both end in the catch, so logging never throws to the
                // caller.
                try
                {
                    EventLog.WriteEntry( msg, EventLogEntryType.Information);
                }
                catch (Exception err)
                {
                    //If we get an error, don't do anything because we dono want the application tipping over
                }
            }
        }

        /// <summary>
        /// Logs an Error message to the Windows event log
        /// </summary>
        /// <param name="msg">The message body</param>
        public void LogError(string msg)
        {
            lock (this)
            {
                try
                {
                    EventLog.WriteEntry(msg, EventLogEntryType.Error);
                }
                catch (Exception err)
                {
                    //If we get an error, don't do anything because we dono want the application tipping over
                }
            }
        }
        
        /// <summary>
        /// Logs a warning message to the Windows event log
        /// </summary>
        /// <param name="msg">The message body</param>
        public void LogWarning(string msg)
        {
            lock (this)
            {
                try
                {
                    EventLog.WriteEntry(msg, EventLogEntryType.Warning);
                }
                catch (Exception err)
                {
                    //If we get an error, don't do anything because we dono want the application tipping over
                }
            }
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }
        
        ~EventLogger()
        {
            this.Dispose(false);
        }
        
        private void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                // The finalizer path leaves eventLog alone, since it may already have been
                // finalized itself.
                if (disposing && this.eventLog != null)
                {
                    this.eventLog.Dispose();
                }
            }
            this.disposed = true;
        }
    }
}

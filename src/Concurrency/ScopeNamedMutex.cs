using System;
using System.Threading;

namespace SyriFen.Concurrency
{
    /// <summary>
    /// Creates a named mutex that is acquired on construction and whose
    /// lock is released when the instance is disposed (e.g. at the end of a using block).
    /// </summary>
    public class ScopeNamedMutex : IDisposable
    {
        private bool disposed = false;
        private Mutex mutex;

        public ScopeNamedMutex(string name)
        {
            // Not owned on creation. Ownership comes from the wait below, so construction blocks
            // while another holder keeps it.
            this.mutex = new Mutex(false, name);
            this.mutex.WaitOne();
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);	
        }
        
        private void Dispose(bool disposing)
        {
            if (!this.disposed)
            {
                // Only on explicit Dispose: a mutex can be released only by the thread that
                // acquired it, and the finalizer thread is not that thread.
                if (disposing && this.mutex != null)
                {
                    this.mutex.ReleaseMutex();
                    this.mutex.Close();
                    this.mutex = null;
                }
            }

            this.disposed = true;
        }
        
        ~ScopeNamedMutex()
        {
            this.Dispose(false);
        }
    }
}

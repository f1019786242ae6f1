using System.Threading;

namespace SyriFen.Threading
{
	using System;
	using System.Diagnostics;

	// Summary:
	//     Creates delegate invocation commands to called asynchronously on a ComponentThread.
	public class AsyncEventSource : IDisposable
	{
		private bool disposed = false;
		/// <summary>
		/// Starts at 1 and is incremented before use, so the first worker is suffixed
		/// "_EventSource2".
		/// </summary>
		private static int eventSourceThreadCount = 1;
		private object lockObj = new object();

		public AsyncEventSource()
		{
			StackTrace st = new StackTrace();
			// Frame 1 is the method that called this constructor, so the worker thread is named
			// after that caller's type, cut to at most 25 characters.
			StackFrame sf = st.GetFrame(1);
			string name = sf.GetMethod().ReflectedType.Name;
			name = name.Substring(0, Math.Min(25,name.Length));
			componentThread = new ComponentThread(
					 name + "_EventSource" + 
					Interlocked.Increment( ref eventSourceThreadCount ));
			componentThread.Start();
			// Fire drops events until the thread runs, so the constructor waits for it.
			while (!componentThread.IsRunning)
				Thread.Sleep(0);
		}

		~AsyncEventSource()
		{
			Dispose(false);
		}

		// Summary:
		//     Creates an ComponentThread delegate invoker.
		//
		// Parameters:
		//   thread:
		//     Thread on which to invoke delegate.
		public AsyncEventSource(ComponentThread thread)
		{
			// This thread is not started here; until it runs, Fire logs a warning and drops
			// events.
			componentThread = thread;
		}


		// Summary:
		//     Fires an event by creating command to send the specified arguments to each delegate.
		//
		// Parameters:
		//   evt:
		//     Delegate list to execute. Can be null.
		//   args:
		//     Arguments to send to delegates.
		public void Fire(Delegate evt, params object[] args)
		{
			lock (this.lockObj)
			{
				if (this.disposed)
				{
					throw new ObjectDisposedException("AsyncEventSource");
				}
				if (evt != null)
				{
					if (componentThread.IsRunning == true)
					{
						// Each handler gets its own command, all sharing the same args array.
						foreach (Delegate d in evt.GetInvocationList())
						{
							componentThread.Post(
								new EventSourceCommand(
									new DelegateAndArgs(d, args)));
						}
					}
					else
					{
						SyriFen.Application.Log.LogWarning(
							"EventSource",
							"Component thread is not running. Event will not be fired: " +
							evt.Method.Name + "(..)");
					}
				}
			}
		}


		// Summary:
		//     Disposes internal component thread.
		public void Dispose()
		{
			lock (this.lockObj)
			{
				Dispose(true);
				// Take yourself off the Finalization queue 
				// to prevent finalization code for this object
				// from executing a second time.
				GC.SuppressFinalize(this);
			}
		}
		protected virtual void Dispose(bool disposing)
		{
			lock (this.lockObj)
			{
				// From the finalizer nothing is released and disposed stays false.
				if (disposing)
				{
					if (this.componentThread != null)
					{
						// Stop thread.
						try
						{
							componentThread.Exit();
						}
						catch (InvalidOperationException)
						{
							// The thread was never started or has already stopped.
						}
						// Nulling the thread makes a second Dispose skip Exit.
						componentThread = null;
					}
					// Mark as disposed.
					disposed = true;
				}
			}
		}
		private ComponentThread componentThread;
	}
}

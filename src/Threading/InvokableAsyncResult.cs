/*
 * Carries the outcome of one delegate queued by Invokable.BeginInvoke. On the ComponentThread,
 * InvokableCommand stores the delegate's return value with SetAsyncState and then calls Set. The
 * caller's EndInvoke waits on AsyncWaitHandle, reads AsyncState and then calls Dispose, which
 * closes the event. Once disposed, AsyncState, AsyncWaitHandle, IsCompleted and
 * CompletedSynchronously throw ObjectDisposedException.
 */
using System;
using System.Threading;

namespace SyriFen.Threading
{
	internal class InvokableAsyncResult : IAsyncResult, IDisposable
	{
		private ManualResetEvent waitHandle;
		private bool disposed = false;
		private object asyncState;

		internal InvokableAsyncResult(ManualResetEvent h)
		{
			this.waitHandle = h;
		}

		public bool IsDisposed
		{
			get
			{
				lock (this)
				{
					return this.disposed;
				}
			}
		}

		/// <summary>
		/// Used by worker thead to signal completion of function call
		/// </summary>
		internal bool Set()
		{
			lock (this)
			{
				// Takes the same lock as Dispose, which closes the handle and sets it to null.
				return waitHandle.Set();
			}
		}

		internal void SetAsyncState(object ostate)
		{
			// Called before Set, so a caller woken by the wait handle finds the value already
			// stored.
			this.asyncState = ostate;
		}

		#region IAsyncResult Members

		public object AsyncState
		{
			get
			{
				if (disposed) throw new ObjectDisposedException(GetType().FullName);
				return asyncState;
			}
		}

		public bool CompletedSynchronously
		{
			get
			{
				lock (this)
				{
					if (disposed) throw new ObjectDisposedException(GetType().FullName);
					return false;
				}
			}
		}

		public WaitHandle AsyncWaitHandle
		{
			get
			{
				lock (this)
				{
					if (disposed) throw new ObjectDisposedException(GetType().FullName);
					return waitHandle;
				}
			}
		}

		public bool IsCompleted
		{
			get
			{
				lock (this)
				{
					if (disposed) throw new ObjectDisposedException(GetType().FullName);
					return false;
				}
			}
		}

		#endregion


		public void Dispose()
		{
			lock (this)
			{
				Dispose(true);
				GC.SuppressFinalize(this);
			}
		}

		protected virtual void Dispose(bool disposing)
		{
			lock(this)
			{
				if (disposing)
				{
					if(waitHandle != null)
					{
						// A second Dispose finds the handle null and only sets the flag again.
						waitHandle.Close();
						waitHandle = null;
					}
					this.disposed = true;
				}
			}
		}
		
	}
}

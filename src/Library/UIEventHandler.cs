using System;
using System.Windows.Forms;
using System.Threading;
using SyriFen.Application;

namespace SyriFen.Library
{
	/// <summary>
	/// A global managed UI thread that can be used for event handling.
	/// </summary>
	public class UIEventHandler : IEventHandler
	{
		/// <summary>
		/// Disables the cross-thread check for every control in the process, so wrong-thread access
		/// no longer throws a debug-time exception.
		/// </summary>
		static UIEventHandler()
		{
			// since the main thread is the only thread that can be interacted
			// with without an exception, we set this so things don't crash if
			// operations are performed in the wrong thread
			Control.CheckForIllegalCrossThreadCalls = false;
		}

		/// <summary>
		/// Determines if a target is supported by this event handler
		/// </summary>
		/// <param name="target">the target</param>
		/// <returns>true if target supported</returns>
		public bool CanInvoke(object target)
		{
			return target is IWin32Window;
		}

		/// <summary>
		/// Invokes an event on the sync thread
		/// </summary>
		/// <param name="d">the delegate</param>
		/// <param name="args">the arguments</param>
		public void Invoke(Delegate d, object[] args)
		{
			try
			{
				// Null until SetGlobalSyncObject is called; the exception is caught below, so the
				// event is logged and dropped rather than raised to the caller.
				if (globalSyncObject == null) throw new InvalidOperationException("The global synchronizing object is not present.");
				globalSyncObject.Invoke(d, args);
			}
			catch (Exception ex)
			{
				// Failures of the handler itself are also swallowed here; a static delegate has a
				// null Target, so this line throws in that case.
				Log.LogError("UIEventHandler", "Target=" + d.Target.GetType().ToString() + " Method=" + d.Method.ToString(), ex);
			}
		}
		#region Thread management

		/// <summary>
		/// Synchronization objects; used to synchronize control updates
		/// and event firings.
		/// </summary>
		[ThreadStatic]
		private static Form threadSyncObject;
		private static Form globalSyncObject;
		/// <summary>
		/// Hidden form whose handle ties Invoke calls to the thread that created it.
		/// </summary>
		private class SyncForm : Form
		{
			public SyncForm()
			{
				Hide();
			}
		}

		/// <summary>
		/// Creates a new sync object (if it does not already exist) to tie event handling into the current thread.
		/// </summary>
		/// <returns>the sync object</returns>
		public static Form CreateSyncObject()
		{
			// The field is ThreadStatic, so each thread gets its own form and repeated calls on
			// one thread return the same instance.
			if (threadSyncObject == null)
			{
				threadSyncObject = new SyncForm();
			}
			return threadSyncObject;
		}

		/// <summary>
		/// Sets the global event handling thread.
		/// </summary>
		/// <param name="form">the handling form</param>
		public static void SetGlobalSyncObject(Form form)
		{
			// Replaces any previous form; passing null makes later Invoke calls log and drop
			// events.
			globalSyncObject = form;
		}

		#endregion
	}
}

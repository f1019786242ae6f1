using System;
using System.ComponentModel;
using System.Drawing;
using System.Threading;
using System.Windows.Forms;
using System.Globalization;

using SyriFen.Application;

namespace SyriFen.Library
{
	/// <summary>
	/// Represents a wrapper around a UI thread that can be
	/// remoted with Invoke() calls.
	/// </summary>
	public class UIThread
	{
		/// <summary>
		/// Handle to UI thread sync object
		/// </summary>
		private Form form;

		/// <summary>
		/// Barrier, locked by Run() until shared objects are initialized
		/// </summary>
		private AutoResetEvent ready;

		/// <summary>
		/// Private instance of application-level background thread.
		/// </summary>
		private Thread thread;

		/// <summary>
		/// Flag to check whether the thread has been stopped.
		/// </summary>
		private bool stopped;

		/// <summary>
		/// Creates a background UI thread
		/// </summary>
		/// <param name="name">the name of the thread</param>
		public UIThread(string name)
		{
			stopped = false;
			// STA is required for a thread that runs a Windows Forms message loop, and must be set
			// before Start.
			thread = new Thread(new ThreadStart(Run));
			thread.SetApartmentState(ApartmentState.STA);
			thread.Name = name;
			ready = new AutoResetEvent(false);
			thread.Start();
			// Blocks until Run has created and shown the form, so Execute never sees a null form.
			ready.WaitOne();
		}

		public override string ToString()
		{
			return thread.Name;
		}

		/// <summary>
		/// Invokes work on the background thread, without
		/// invoking the Control constructor
		/// </summary>
		/// <param name="m">the delegate to invoke</param>
		/// <returns>the return value</returns>
		public object Execute(Delegate m)
		{
			lock (this)
			{
				if (stopped)
				{
					throw new ApplicationException("Invalid operation: cannot call Execute after Shutdown.");
				}
			}

			object result;
			try
			{
				// Runs synchronously on the background thread; exceptions thrown by the delegate
				// are rethrown here.
				result = form.Invoke(m);
			}
			catch (Exception x)
			{
				Log.LogError("UIThread", "Exception calling method " + m.Method.Name + " on target " + m.Target.GetType());
				// Rethrowing the caught variable resets its stack trace to this line.
				throw x;
			}

			return result;
		}

		/// <summary>
		/// Invokes work on the background thread with additional method parameters
		/// </summary>
		/// <param name="m">the delegate to invoke</param>
		/// <param name="args">additional arguments</param>
		/// <returns>the return value</returns>
		public object Execute(Delegate m, params object[] args)
		{
			// The lock only guards the stopped check; Shutdown can still run between the check and
			// the Invoke below.
			lock (this)
			{
				if (stopped)
				{
					throw new ApplicationException("Invalid operation: cannot call Execute after Shutdown.");
				}
			}

			// Unlike the overload above, failures here are not logged.
			return form.Invoke(m, args);
		}
		
		/// <summary>
		/// Returns the synchronization target for the background thread
		/// </summary>
		public ISynchronizeInvoke SynchronizingObject
		{
			get { return form; }
		}

		/// <summary>
		/// Shuts down the background thread and releases all acquired resources
		/// </summary>
		public void Shutdown()
		{
			lock (this)
			{
				if (stopped) return;
				stopped = true;
			}
			// ExitThread must run on the loop's own thread, so it is marshalled there and ends
			// Application.Run in Run.
			form.Invoke(new MethodInvoker(System.Windows.Forms.Application.ExitThread));
			// Joining from the background thread itself would deadlock, so that case is
			// skipped.
			if (!Thread.CurrentThread.Equals(thread)) thread.Join();
		}

		/// <summary>
		/// Sets the culture for the UI thread.  
		/// </summary>
		/// <param name="cultureCode">the culture code</param>
		public void SetCulture(string cultureCode)
		{
			try
			{
				// Separate instances for culture and UI culture, with user overrides applied; an
				// unknown code is logged and both cultures stay unchanged.
				CultureInfo c = new CultureInfo(cultureCode, true);
				CultureInfo u = new CultureInfo(cultureCode, true);
				thread.CurrentCulture = c;
				thread.CurrentUICulture = u;
			}
			catch (Exception ex)
			{
				Log.LogError("UIThread", "Exception thrown while trying to set culture on thread.", ex);
			}
		}

		/// <summary>
		/// Gets the current culture
		/// </summary>
		public CultureInfo CurrentCulture
		{
			get { return thread.CurrentCulture; }
		}

		/// <summary>
		/// Gets the current UI culture
		/// </summary>
		public CultureInfo CurrentUICulture
		{
			get { return thread.CurrentUICulture; }
		}

		/// <summary>
		/// Main method for background thread
		/// </summary>
		private void Run()
		{
			Log.LogInfo("UIThread", "Starting UIThread");
			// Registered on this thread, so only exceptions from this thread's message loop reach
			// OnThreadException.
			System.Windows.Forms.Application.ThreadException += new ThreadExceptionEventHandler(OnThreadException);
			System.Windows.Forms.Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
			// Windows raises the help request for F1 itself and keeps the active window in front;
			// under Mono neither is so.
			if (Type.GetType("Mono.Runtime") != null)
			{
				System.Windows.Forms.Application.AddMessageFilter(new HelpKeyFilter());
				System.Windows.Forms.Application.AddMessageFilter(new ActiveWindowFilter());
			}

			form = UIEventHandler.CreateSyncObject();

			form.FormBorderStyle = FormBorderStyle.None;
			form.ShowInTaskbar = false;
			// Show forces creation of the window handle that Invoke needs; the off-screen 1x1
			// borderless placement keeps the brief Show invisible.
			form.Location = new Point(-1000, -1000);
			form.Size = new Size(1, 1);
			form.Show();
			form.Hide();

			// Released only after the handle exists, unblocking the constructor.
			ready.Set();
			// Message loop with no main form; it ends only through ExitThread in Shutdown.
			System.Windows.Forms.Application.Run();

			Log.LogInfo("UIThread", "UIThread finished");
		}

		private static void OnThreadException(object sender, ThreadExceptionEventArgs args)
		{
			Log.LogException("ThreadException", args.Exception);
		}
	}
}

using System;
using System.Threading;

namespace SyriFen.Threading
{
	/// <summary>
	/// Executes queued ComponentThreadCommands within a seperate thread.
	/// </summary>
	public class ComponentThread
	{
		/// <summary>
		/// The thread only processes commands after Start has been called. Post throws until
		/// threadEntry has set threadRunning, so Post can fail for a short time straight after
		/// Start.
		/// </summary>
		private Thread thread;

		private Concurrency.SharedQueue commandQueue = new Concurrency.SharedQueue();

		private bool threadRunning = false;

		/// <summary>
		/// Constructs a ComponentThread
		/// </summary>
		/// <param name="name">
		/// The name of the thread. This will be visible during debugging.
		/// </param>
		public ComponentThread(string name)
		{
			thread = new Thread(new ThreadStart(threadEntry));
			thread.Name = name;
			thread.IsBackground = true; 	
		}

		/// <summary>
		/// Internal property providing controlled access to the underlying thread.
		/// </summary>
		internal System.Threading.Thread _Thread
		{
			get
			{
				return this.thread;
			}
		}

		/// <summary>
		/// Starts the ComponentThread. 
		/// </summary>
		public void Start()
		{
			thread.Start();
		}

		/// <summary>
		/// Adds a command to the ComponentThread's queue.
		/// </summary>
		public void Post(ComponentThreadCommand command)
		{
			// threadRunning is set on the worker thread without a lock or memory barrier, so this
			// check reads whatever value is current at the moment.
			if(!threadRunning)
			{
				string message = string.Format(System.Globalization.CultureInfo.CurrentCulture, ResourceHelper.GetString("InvalidOperationException.ComponentThreadNotRunning"), thread.Name);
				throw new InvalidOperationException(message);
			}

			commandQueue.Enqueue(command);
		}

		/// <summary>
		/// Any command that is currently being executed when Exit() is called
		/// will run to completion.
		/// </summary>
		public void Exit()
		{
			ThreadExitCommand exitCommand = new ThreadExitCommand();
			Post(exitCommand);
			// Join blocks until every command queued before the exit command has run. Calling Exit
			// from the worker thread itself would therefore never return.
			thread.Join();
		}

		/// <summary>
		/// Determines whether the thread is currently processing work.
		/// </summary>
		public bool IsRunning
		{
			get
			{
				return threadRunning;
			}
		}

		private void threadEntry()
		{
			try
			{
				threadRunning = true;
				while(true)
				{
					ComponentThreadCommand command = (ComponentThreadCommand)commandQueue.Dequeue();
					// Only ThreadExitException is caught. Any other exception thrown by a command
					// ends the thread, and Post then throws for every later call.
					command.Execute();
				}
			}
			catch(ThreadExitException)
			{
			}
			finally
			{
				threadRunning = false;
			}
		}
	}
}

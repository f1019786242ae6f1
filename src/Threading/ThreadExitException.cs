using System;

namespace SyriFen.Threading
{
	/// <summary>
	/// Thrown by ThreadExitCommand on the ComponentThread to end its processing loop.
	/// Since commands are processed serially, all commands queued before the
	/// ThreadExitCommand are executed first.
	/// </summary>
	public class ThreadExitException : Exception
	{
		public ThreadExitException()
		{
		}
	}

	/// <summary>
	/// A command used by ComponentThread.Post to gracefully exit a thread
	/// </summary>
	public class ThreadExitCommand : ComponentThreadCommand
	{
		public ThreadExitCommand()
		{
		}

		/// <summary>
		/// This method is primarily for graceful exit from the target thread.
		/// </summary>
		public override void Execute()
		{
			// The exception unwinds ComponentThread's loop. It is caught there, and its finally
			// block clears threadRunning.
			throw new ThreadExitException();
		}
	}
}

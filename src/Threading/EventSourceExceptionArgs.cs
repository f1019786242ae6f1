using System;

namespace SyriFen.Threading
{
	/// <summary>
	/// Exception that was thrown while EventSource delegate was asynchronously called
	/// </summary>
	public class EventSourceExceptionArgs : EventArgs
	{
		/// <summary>
		/// Carries an exception from an asynchronous delegate call to
		/// ThreadingUtils.ExceptionHandler.
		/// </summary>
		private Exception exc;

		public EventSourceExceptionArgs(Exception e)
		{
			this.exc = e;
		}

		public Exception Exception
		{
			get
			{
				return this.exc;
			}
		}
	}
}

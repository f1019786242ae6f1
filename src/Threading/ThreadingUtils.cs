using System;

namespace SyriFen.Threading
{
	/// <summary>
	/// Contains methods and interfaces useful for multithreaded programming. The
	/// ComponentThread class will generally be the fundamental building block of programs 
	/// using multithreading. These tools most effectively utilized by moving the bulk of memory
	/// management and data manipulation to seperate tasks so that the main thread is free from
	/// these activities.
	/// </summary>
	public sealed class ThreadingUtils
	{
		private ThreadingUtils()
		{
		}

		#region static members

		public delegate void EventSourceExceptionHandler(Object sender, EventSourceExceptionArgs args);
		
		/// <summary>
		/// Setting the handler to null turns reporting off. Assignment is not synchronized with the
		/// threads reading it.
		/// </summary>
		public static EventSourceExceptionHandler ExceptionHandler
		{
			get
			{
				return s_exceptionHandler;
			}
			set
			{
				s_exceptionHandler = value;
			}
		}

		internal static void ReportException(Delegate del, Exception e)
		{
			if(s_exceptionHandler != null)
			{
				// An exception thrown by the handler itself propagates to the code that called
				// ReportException.
				s_exceptionHandler.DynamicInvoke(del, new EventSourceExceptionArgs(e));
			}
		}

		private static void DefaultExceptionHandler(object sender, EventSourceExceptionArgs args)
		{
			Application.Log.LogException("ThreadingUtils", args.Exception);
		}

		internal static string GetDelegateFullName(System.Delegate d)
		{
			// A static method has no target, so only the method name is given.
			if (d.Target == null)
				return d.Method.Name + "(..)";
			else
				return d.Target.GetType().FullName + "."  + 
					    d.Method.Name + "(..)";
		}
		#endregion

		/// <summary>
		/// Handler receiving exceptions raised while delegates are called; logs them by default.
		/// </summary>
		private static EventSourceExceptionHandler s_exceptionHandler = new EventSourceExceptionHandler(ThreadingUtils.DefaultExceptionHandler);
	}
}

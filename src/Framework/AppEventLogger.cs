using SyriFen.Diagnostics;

namespace SyriFen.Framework
{
	/// <summary>
	/// AppEventLogger is a singleton to the logger used to record application events.
	/// The event logger is created on first access. The source (sub-area) of the logging
	/// events can be set for all events using SourceName.
	/// </summary>
	public class AppEventLogger
	{
		/// <summary>The only logger to use throughout the app, created on demand</summary>
		private static EventLogger defaultLogger;

		/// <summary>The source (sub-area) to use for all events</summary>
		private static string sourceName = "App";

		// no instance allowed
		private AppEventLogger()
		{}

		/// <summary>
		/// The (singleton) logger to use.
		/// </summary>
		private static EventLogger Logger
		{
			get
			{
				// Creation is guarded so concurrent first calls build only one logger; the lock is
				// shared with any other code locking typeof(EventLogger).
				lock (typeof(EventLogger))
				{
					if (defaultLogger == null)
					{
						// The source name is captured once here, so setting SourceName after the
						// first log call has no effect on this logger.
						defaultLogger = new EventLogger("Application", SourceName);
					}
					return defaultLogger;
				}
			}
		}

		/// <summary>
		/// The default source for all events
		/// </summary>
		public static string SourceName
		{
			get
			{
				return sourceName;
			}
			set 
			{
				// Null or empty values are ignored and the previous source name is kept.
				if (value != null && value.Length > 0)
				{
					sourceName = value;
				}
			}
		}

		/// <summary>
		/// Log a info message for the default source
		/// </summary>
		public static void LogInfo(string msg)
		{
			Logger.LogInfo(msg);
		}

		/// <summary>
		/// Log an error message for the default source
		/// </summary>
		public static void LogError(string msg)
		{ 
			Logger.LogError(msg);
		}

		/// <summary>
		/// Log a warning message for the default source
		/// </summary>
		public static void LogWarning(string msg)
		{
			Logger.LogWarning(msg);
		}
	}
}

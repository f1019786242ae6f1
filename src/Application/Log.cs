using System;
using System.IO;

namespace SyriFen.Application
{
	/// <summary>
	/// The program's log: one line per entry, with time, level and source, appended to FileName.
	/// Until FileName is set, entries go to the trace listeners only.
	/// </summary>
	public sealed class Log
	{
		private static readonly object sync = new object();
		private static string fileName;

		private Log()
		{
		}

		public static string FileName
		{
			get { return fileName; }
			set { fileName = value; }
		}

		public static void LogError(string source, string message)
		{
			Write("ERROR", source, message);
		}

		public static void LogError(string source, string message, Exception e)
		{
			Write("ERROR", source, message + System.Environment.NewLine + e);
		}

		public static void LogException(string source, Exception e)
		{
			Write("EXCEPTION", source, Convert.ToString(e));
		}

		public static void LogWarning(string source, string message)
		{
			Write("WARNING", source, message);
		}

		public static void LogInfo(string source, string message)
		{
			Write("INFO", source, message);
		}

		public static void LogMsg(string source, string message)
		{
			Write("MSG", source, message);
		}

		/// <summary>
		/// Writes an empty line, so one run stands apart from the next in the file.
		/// </summary>
		public static void NewLine()
		{
			WriteLine(string.Empty);
		}

		private static void Write(string level, string source, string message)
		{
			WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + level + " [" + source + "] " + message);
		}

		private static void WriteLine(string line)
		{
			System.Diagnostics.Trace.WriteLine(line);
			if (fileName == null)
				return;
			lock (sync)
			{
				try
				{
					File.AppendAllText(fileName, line + System.Environment.NewLine);
				}
				catch (IOException)
				{
				}
				catch (UnauthorizedAccessException)
				{
				}
			}
		}
	}
}

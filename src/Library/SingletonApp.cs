using System;
using System.IO;

namespace SyriFen.Library
{
	/// <summary>
	/// Lets one copy of a program run at a time: the first copy holds a lock on a file of the
	/// given name in the user's application data until Shutdown; a later copy finds it held.
	/// (Mono does not share a named mutex between processes; a file lock is shared.)
	/// </summary>
	public sealed class SingletonApp
	{
		private static string name = "SingletonApp";
		private static FileStream lockFile;

		private SingletonApp()
		{
		}

		/// <summary>
		/// The name of the lock; set before IsAppStarted.
		/// </summary>
		public static string Name
		{
			get { return name; }
			set { name = value; }
		}

		/// <summary>
		/// True when another copy already runs; otherwise this copy takes the lock.
		/// </summary>
		public static bool IsAppStarted()
		{
			lock (typeof(SingletonApp))
			{
				if (lockFile != null)
				{
					return false;
				}
				string folder = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData);
				Directory.CreateDirectory(folder);
				FileStream file = new FileStream(Path.Combine(folder, name + ".lock"), FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.ReadWrite);
				try
				{
					file.Lock(0, 1);
				}
				catch (IOException)
				{
					file.Close();
					return true;
				}
				lockFile = file;
				return false;
			}
		}

		public static void Shutdown()
		{
			lock (typeof(SingletonApp))
			{
				if (lockFile != null)
				{
					lockFile.Unlock(0, 1);
					lockFile.Close();
					lockFile = null;
				}
			}
		}
	}
}

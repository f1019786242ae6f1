using System.Threading;

namespace SyriFen.Library
{
	/// <summary>
	/// Lets one copy of a program run at a time: the first copy holds a named mutex until
	/// Shutdown; a later copy finds it held.
	/// </summary>
	public sealed class SingletonApp
	{
		private static string name = "SingletonApp";
		private static Mutex mutex;

		private SingletonApp()
		{
		}

		/// <summary>
		/// The name of the mutex; set before IsAppStarted.
		/// </summary>
		public static string Name
		{
			get { return name; }
			set { name = value; }
		}

		/// <summary>
		/// True when another copy already runs; otherwise this copy takes the mutex.
		/// </summary>
		public static bool IsAppStarted()
		{
			lock (typeof(SingletonApp))
			{
				if (mutex != null)
				{
					return false;
				}
				bool createdNew;
				Mutex m = new Mutex(true, name, out createdNew);
				if (!createdNew)
				{
					m.Close();
					return true;
				}
				mutex = m;
				return false;
			}
		}

		public static void Shutdown()
		{
			lock (typeof(SingletonApp))
			{
				if (mutex != null)
				{
					mutex.ReleaseMutex();
					mutex.Close();
					mutex = null;
				}
			}
		}
	}
}

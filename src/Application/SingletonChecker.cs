using System;
using System.Threading;

namespace SyriFen.Application
{
	/// <summary>
	/// Tells whether this process is the first running instance of an application, by owning a
	/// named mutex for as long as the checker is not disposed.
	/// </summary>
	public class SingletonChecker : IDisposable
	{
		private Mutex mutex;
		private bool firstInstance;

		public SingletonChecker(string appName)
		{
			ExceptionHelper.ThrowIfStringNullOrEmpty(appName, "appName");

			bool createdNew;
			this.mutex = new Mutex(true, "SyriFen.Singleton." + appName, out createdNew);
			this.firstInstance = createdNew;
		}

		public bool IsFirstInstance()
		{
			return this.firstInstance;
		}

		public void Dispose()
		{
			if (this.mutex != null)
			{
				if (this.firstInstance)
				{
					this.mutex.ReleaseMutex();
				}
				this.mutex.Close();
				this.mutex = null;
			}
		}
	}
}

using System;
using System.Collections.Generic;

using SyriFen.Application;
using SyriFen.BootStrapper;
using SyriFen.Framework;

namespace SyriFen.YA3
{
	/// <summary>
	/// Keeps named diagnostic counters (event subscriptions, pending timers, ...) that any part of
	/// the client raises and lowers; the counts are written to the log when the service shuts down.
	/// </summary>
	[Bootable(BootableType.Service)]
	public class DiagnosticsUpdateService : StandardService, IBootable
	{
		private static DiagnosticsUpdateService instance;

		// counter name -> current value
		private readonly Dictionary<string, int> counters = new Dictionary<string, int>();

		private DiagnosticsUpdateService()
		{
		}

		/// <summary>
		/// Gets the well known service instance; callers may use it before the service is booted.
		/// </summary>
		public static DiagnosticsUpdateService Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new DiagnosticsUpdateService();
				}
				return instance;
			}
		}

		/// <summary>
		/// Adds one to the named counter, creating it at zero first.
		/// </summary>
		public void UpdateCounterIncrement(string name)
		{
			Update(name, 1);
		}

		/// <summary>
		/// Takes one from the named counter, creating it at zero first.
		/// </summary>
		public void UpdateCounterDecrement(string name)
		{
			Update(name, -1);
		}

		private void Update(string name, int delta)
		{
			lock (counters)
			{
				int value;
				counters.TryGetValue(name, out value);
				counters[name] = value + delta;
			}
		}

		#region IBootable Members

		void IBootable.Initialize()
		{
			lock (this)
			{
				if (!started)
				{
					SyriFen.Framework.App.ServiceRegistry.Add(GetType().FullName, this);
					started = true;
				}
			}
		}

		void IBootable.Shutdown()
		{
			lock (this)
			{
				if (started)
				{
					started = false;

					lock (counters)
					{
						foreach (KeyValuePair<string, int> counter in counters)
						{
							Log.LogInfo("DiagnosticsUpdateService", counter.Key + " = " + counter.Value);
						}
					}

					SyriFen.Framework.App.ServiceRegistry.Remove(GetType().FullName);
				}
			}
		}

		string IBootable.ID
		{
			get { return "Diagnostics Update Service"; }
		}

		#endregion
	}
}

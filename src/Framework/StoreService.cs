using SyriFen.BootStrapper;
using SyriFen.Library;

namespace SyriFen.Framework
{
	/// <summary>
	/// The store of the user's settings (ya.cfg), loaded at boot and saved at shutdown.
	/// </summary>
	[Bootable(BootableType.Service)]
	public sealed class StoreService : Store, IBootable
	{
		private static string storeLocation = Win32Utility.RoamableUserDataDirectory + "\\store.dat";
		private static StoreService instance;

		private StoreService() : base(StoreLocation)
		{
		}

		public static StoreService Instance
		{
			get
			{
				lock (typeof(StoreService))
				{
					if (instance == null)
					{
						instance = new StoreService();
					}
					return instance;
				}
			}
		}

		/// <summary>
		/// The file of the store; set before Instance is first read.
		/// </summary>
		public static string StoreLocation
		{
			get { return storeLocation; }
			set
			{
				if (value != null && value.Length > 0)
				{
					storeLocation = value;
				}
			}
		}

		#region IBootable Members

		string IBootable.ID
		{
			get { return "Store"; }
		}

		void IBootable.Initialize()
		{
			lock (this)
			{
				if (!Initialized)
				{
					Load();
					App.ServiceRegistry.Add(GetType().FullName, this);
				}
			}
		}

		void IBootable.Shutdown()
		{
			lock (this)
			{
				if (Initialized)
				{
					Save();
					App.ServiceRegistry.Remove(GetType().FullName);
					Initialized = false;
				}
			}
		}

		public void Soldering(FastBootManager mgr)
		{
		}

		public bool Powerup(FastBootManager mgr)
		{
			((IBootable) this).Initialize();
			return Initialized;
		}

		public void Poweroff(FastBootManager mgr)
		{
			((IBootable) this).Shutdown();
		}

		#endregion
	}
}

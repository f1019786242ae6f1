/*
 * Wraps one PowerMessageReceiver in a bootable service. Initialize starts the receiver and, only
 * if that succeeds, registers the service under its ID and marks it started; Shutdown closes the
 * receiver, unregisters it and clears the flag. Callers reach the receiver through the Instance
 * singleton.
 */
namespace SyriFen.Power
{
	using System.Windows.Forms;

	using SyriFen.Application;
	using SyriFen.BootStrapper;
	using SyriFen.Framework;
	using App = SyriFen.Framework.App;

	[Bootable(BootableType.Service)]
	public class PowerService : StandardService, IBootable
	{
		#region Singleton support
		private static PowerService s_instance;
		/// <summary>
		/// Created lazily on first access; the private constructor leaves this as the only way to
		/// get the service.
		/// </summary>
		public static PowerService Instance
		{
			get
			{
				if ( s_instance == null )
				{
					s_instance = new PowerService();
				}

				return ( s_instance );
			}
		}
		private PowerMessageReceiver m_powerMessageWindow = new PowerMessageReceiver();
		private PowerService()
		{
		}
		#endregion //Singleton support

		#region IBootable Members
		/// <summary>
		/// The runtime type's full name is the registry key that both Initialize and Shutdown use.
		/// </summary>
		public string ID
		{
			get
			{
				return this.GetType().FullName;
			}
		}

		public void Initialize()
		{
			lock ( this )
			{
				if (!m_powerMessageWindow.Initialize())
				{
					Log.LogError("PowerService", "Failed to init power message window");
					// On failure the service stays unregistered and started stays false.
					return;
				}

                App.ServiceRegistry.Add(ID, this);
				started = true;
			}
		}

        public void Shutdown()
        {
			lock ( this )
			{
				m_powerMessageWindow.Close();
                
                App.ServiceRegistry.Remove( ID );

				started = false;
			}
        }
		#endregion //IBootable Members

		public PowerMessageReceiver PowerMessageReceiver
		{
			get
			{
				return m_powerMessageWindow;
			}
		}
	}
}

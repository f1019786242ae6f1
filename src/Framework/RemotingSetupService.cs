using SyriFen.BootStrapper;
using SyriFen.Library;

namespace SyriFen.Framework
{
	/// <summary>
	/// Registers the process's gtcp:// remoting channel before any other service boots, so the
	/// services that reach remote objects over gtcp:// (licensing server, distributed events,
	/// telephony proxy) find a channel; removes it at shutdown.
	/// </summary>
	[Bootable( BootableType.Service )]
	public class RemotingSetupService : StandardService, IBootable
	{
		private static RemotingSetupService instance;
		private readonly SmartTcpChannel channel = new SmartTcpChannel();

		private RemotingSetupService()
		{
		}

		public static RemotingSetupService Instance
		{
			get
			{
				lock ( typeof( RemotingSetupService ) )
				{
					if ( instance == null )
					{
						instance = new RemotingSetupService();
					}
					return instance;
				}
			}
		}

		#region IBootable Members

		string IBootable.ID
		{
			get { return "Remoting Setup Service"; }
		}

		void IBootable.Initialize()
		{
			lock ( this )
			{
				if ( !started )
				{
					channel.RegisterChannel();
					App.ServiceRegistry.Add( GetType().FullName, this );
					started = true;
				}
			}
		}

		void IBootable.Shutdown()
		{
			lock ( this )
			{
				if ( started )
				{
					App.ServiceRegistry.Remove( GetType().FullName );
					channel.UnregisterChannel();
					started = false;
				}
			}
		}

		#endregion
	}
}

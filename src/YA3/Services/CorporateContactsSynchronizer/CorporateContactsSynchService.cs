/*
 * Runs at boot and starts a background thread that pulls corporate directory entries from a remote
 * server through .NET remoting and merges them into a corporate group in the contact store. The
 * last update time and the last server's address and port are saved in StoreService under keys
 * built from the type's full name. The saved time is sent to the server by ref and written back
 * afterwards. It is reset to DateTime.MinValue when the group is newly created or the server
 * changes. A failed run is retried once after five seconds, and a successful run raises
 * SynchronizingFinished asynchronously.
 */
using System;
using System.Threading;
using System.Resources;

using SyriFen.BootStrapper;
using SyriFen.Framework;
using App = SyriFen.Framework.App;
using SyriFen.Contacts;
using SyriFen.CorporateDirectory;
using SyriFen.Library;
using SyriFen.Application;

namespace SyriFen.YA3.Services.CorporateContactsSynchronizer
{
	[PrerequisiteAttribute( "SyriFen.YA3.SslTunnelService" )]
	[PrerequisiteAttribute( "SyriFen.Contacts.ContactsService" )]
	[BootableAttribute( BootableType.Service )]
	[PrerequisiteAttribute("SyriFen.Framework.StoreService")]
  [PrerequisiteAttribute("SyriFen.Framework.OfflineService")]
	public class CorporateContactsSynchService : StandardService, IBootable
	{
		/// <summary>
		/// Created lazily under a lock on the type. The private constructor makes Instance the only
		/// way to obtain the service.
		/// </summary>
		private static CorporateContactsSynchService instance;

		private Thread            synchThread;

		private CorporateContactsSynchService()
		{
		}

		// singleton method
		public static CorporateContactsSynchService Instance
		{
			get
			{
				lock ( typeof( CorporateContactsSynchService ) )
				{
					if ( instance == null )
					{
						instance = new CorporateContactsSynchService();
					}
					return instance;
				}
			}
		}

		// events
		public event EventHandler SynchronizingFinished;

		/// <summary>
		/// Does nothing once started. It waits for any earlier thread still running before starting
		/// a new one, then registers the service under its full type name.
		/// </summary>
		void IBootable.Initialize()
		{
			lock (this)
			{
				if (false == started)
				{
					if ( synchThread != null && synchThread.IsAlive )
						synchThread.Join();

					synchThread = new Thread(new ThreadStart( SynchronizeCorporateContacts ) );
					// A background thread does not keep the process alive at exit.
					synchThread.IsBackground = true;
					synchThread.Start();

					App.ServiceRegistry.Add(GetType().FullName, this);
					started = true;
				}
			}
		}

		/// <summary>
		/// Gives the running thread up to 5000 ms to finish, then aborts it. The abort lands in
		/// DoSynchronize's ThreadAbortException handler.
		/// </summary>
		void IBootable.Shutdown()
		{
			lock (this)
			{
				if (true == started)
				{
					if ( synchThread != null )
					{
						if ( synchThread.IsAlive )
						{
							synchThread.Join( 5000 );
							synchThread.Abort();
						}
					}
					synchThread = null;

					App.ServiceRegistry.Remove(GetType().FullName);
					started = false;
				}
			}
		}

		string IBootable.ID
		{
			get { return "Corporate Contacts Synchronizer Service"; }
		}

    /// <summary>
    /// Returns false only for an ordinary exception, which is the case that triggers the single
    /// retry. Offline mode and an abort both return true, so no retry follows.
    /// </summary>
    private bool DoSynchronize()
    {
      try
      {
        OfflineService service = (OfflineService)App.ServiceRegistry.Lookup(typeof(OfflineService).FullName);
        if (service.GetOffline() == true)
        {
          Log.LogInfo("ContactsSynchronizer", "Offline mode detected: no synchronization performed.");
          return true;
        }
        
        ContactsService contactsService = ( ContactsService )App.ServiceRegistry.Lookup( typeof( ContactsService ).FullName );

        // These defaults are used when there are no settings or when either setting is null or
        // empty.
        string remoteServerIP = "localhost";
        string remoteServerPort = "2114";
        if ( MainClass.YASettings != null )
        {
          remoteServerIP = MainClass.YASettings["YAAccountInfo_ServerIP"];
          remoteServerPort = MainClass.YASettings["YAAccountInfo_ServerPort"];
          if ( remoteServerIP == null || remoteServerIP.Length <= 0 )
            remoteServerIP = "localhost";
          if ( remoteServerPort == null || remoteServerPort.Length <= 0 )
            remoteServerPort = "2114";
        }

        // construct a register key to store the last update time
        string registerKey = GetType().FullName;

        // get last update DateTime from the store service
        DateTime lastUpdateTime = DateTime.MinValue;
        StoreService storeService = ( StoreService )App.ServiceRegistry.Lookup( typeof( StoreService ).FullName );
        // The stored value is expected to be a DateTime written by an earlier run.
        if ( storeService[ registerKey ] != null )
        {
          lastUpdateTime = ( DateTime )storeService[ registerKey ];
        }

        // check if the corporate group exists in our PIM
        // create it if not
        IGroup corporateRootGroup = null;
        // A Group carrying the root ID stands in for the root when listing top-level groups. The
        // corporate group is found by name.
        IGroup rootNode = new Group( contactsService.RootGroupID, string.Empty );
        IGroup[] groups = contactsService.GetGroups( rootNode );
        foreach ( IGroup group in groups )
        {
          if ( group.Name == Globals.CorporateContactsRootName )
          {
            corporateRootGroup = group;
            break;
          }
        }
        if ( corporateRootGroup == null )
        {
          // The -1 ID is passed for a group not yet stored. The time is reset so the full
          // directory is fetched to fill the new group.
          corporateRootGroup = new Group( -1, Globals.CorporateContactsRootName );
          contactsService.CreateGroup( corporateRootGroup, rootNode, OperationContext.DontCare );
          lastUpdateTime = DateTime.MinValue;
        }

        // reset the time stamp if the server is different from the previous time
        string previousServerRegisterKey = registerKey + "_PreviousServer-IPPort";
        string previousServerIPAndPort = storeService[ previousServerRegisterKey ] as string;
        string currentServerIPAndPort = remoteServerIP + ":" + remoteServerPort;
        // Compares the combined "host:port" text. Changing only the port, for example from 2114 to
        // 2115, still forces a full fetch.
        if ( previousServerIPAndPort == null || previousServerIPAndPort != currentServerIPAndPort )
        {
          lastUpdateTime = DateTime.MinValue;
        }

        // int.Parse throws on a non-numeric port. The general catch then returns false, which
        // leads to one retry.
        IContactMembership[] memberships
          = GetCorporateDirectory( remoteServerIP, int.Parse( remoteServerPort ), ref lastUpdateTime );

        // set the ContactType to Corporate for all requested contacts
        foreach ( IContactMembership membership in memberships )
        {
          // Tags every phone, email and messenger entry as Corporate before merging, so they are
          // distinguishable in the contact store.
          foreach ( IPhone phone in membership.Contact.Phones )
            phone.ContactType = ContactType.Corporate;
          foreach ( IEmail email in membership.Contact.Emails )
            email.ContactType = ContactType.Corporate;
          foreach ( IPresenceContact mContact in membership.Contact.Messengers )
            mContact.ContactType = ContactType.Corporate;
        }

        // perform synchronization
        if ( memberships.Length > 0 )
        {
          Log.LogInfo( "ContactsSynchronizer", "More recent version of corporate directory detected... Performing synchronization." );

          Synchronizer syncher = new Synchronizer();
          syncher.Synchronize( corporateRootGroup, memberships );
        }
        else
        {
          Log.LogInfo( "ContactsSynchronizer", "No changes in corporate directory; no need to synchronize." );
        }

        // update the last update DateTime in the store service
        storeService[ registerKey ] = lastUpdateTime;
        storeService[ previousServerRegisterKey ] = currentServerIPAndPort;

        // fire an event to notify about synchronizaiton process finishing
        if(null != SynchronizingFinished)
        {
          EventArgs eventArg = new EventArgs();
          Events.FireAsync(SynchronizingFinished, this, eventArg);
        }
      }
      catch ( ThreadAbortException )
      {
        // Cancels the abort so the thread can log and exit normally instead of rethrowing; no retry is made.
        Thread.ResetAbort();
        Log.LogError( "ContactsSynchronizer", "Corporate contacts synchronization was aborted." );
        return true;
      }
      catch ( Exception ex )
      {
        Log.LogError( "ContactsSynchronizer", "Failed to synchronize corporate contacts.", ex );
        return false;
      }
      return true;
    }

		/// <summary>
		/// Makes at most two attempts. The second attempt's result is not checked.
		/// </summary>
		private void SynchronizeCorporateContacts()
		{

			Log.LogInfo( "ContactsSynchronizer", "Starting corporate contacts synchronizing thread" );
            if ( !DoSynchronize() )
            {
                Thread.Sleep(5000);
                Log.LogInfo("ContactsSynchronizer", "Try one more time to synchronize corporate contacts.");
                DoSynchronize();
            }

			Log.LogInfo( "ContactsSynchronizer", "Corporate synchronizing thread finished" );
		}

		private static IContactMembership[] GetCorporateDirectory( string remoteServerIP, int remoteServerPort, ref DateTime updateTime )
		{
			try
			{
				Log.LogInfo( "CorporateDirectoryProxy", "Attempting to connect to " + remoteServerIP + " on port " + remoteServerPort );
				SyriFen.Library.RemotingTcpChannel.RegisterChannel();

				ICorporateDirectory cordir = Activator.GetObject( typeof( ICorporateDirectory ), "tcp://" + remoteServerIP + ":" + remoteServerPort + "/YAServer/CorporateDirectoryService" ) as ICorporateDirectory;
				if ( cordir != null )
				{
					return cordir.GetCorporateDirectoryWithNewContact( ref updateTime );
				}

				return new IContactMembership[0];
			}
			finally
			{
				SyriFen.Library.RemotingTcpChannel.UnregisterChannel();
			}
		}
	}
}

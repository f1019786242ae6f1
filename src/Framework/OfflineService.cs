using System;
using System.Collections.Generic;

using SyriFen.Application;
using SyriFen.BootStrapper;
using SyriFen.Library;

namespace SyriFen.Framework
{
	[Prerequisite( "SyriFen.Framework.StoreService" )]
	[Bootable( BootableType.Service )]
	public class OfflineService : StandardService, IBootable
	{
		/// <summary>
		/// Change is fired asynchronously when the offline state flips or the app state changes.
		/// </summary>
		public delegate void OfflineChanged();
		public event OfflineChanged Change;

		public void SetOffline( object sender, bool requestingOffline, bool persist )
		{
			// The app state becomes 1 when requesting offline and 0 otherwise.
			SetOffline( sender, requestingOffline, persist, requestingOffline ? 1 : 0 );
		}

		public void SetOffline( object sender, bool requestingOffline, bool persist, int appstate )
		{
			int appstateBefore;
			lock ( this )
			{
				appstateBefore = appState;
				appState = appstate;

				if ( requestingOffline )
				{
					// Requests are keyed by sender.ToString(), so senders with the same string
					// share one entry. The lists never hold duplicates.
					if ( !offlineNowRequests.Contains( sender.ToString() ) )
						offlineNowRequests.Add( sender.ToString() );
					if ( persist && !deferredOfflineRequests.Contains( sender.ToString() ) )
						deferredOfflineRequests.Add( sender.ToString() );
					if ( offline == false )
					{
						offline = true;
						Events.FireAsync( Change );
						// Returning here fires only one Change event, even if appState also
						// changed.
						return;
					}
				}
				else
				{
					if ( offlineNowRequests.Contains( sender.ToString() ) )
						offlineNowRequests.Remove( sender.ToString() );
					if ( persist && deferredOfflineRequests.Contains( sender.ToString() ) )
					{
						deferredOfflineRequests.Remove( sender.ToString() );
					}
					// Only immediate requests keep the service offline at runtime. Deferred
					// requests affect only the next start.
					if ( offline == true && offlineNowRequests.Count == 0 )
					{
						offline = false;
						Events.FireAsync( Change );
						return;
					}
				}

				// appState is considered a READ ONLY property of this class. It is
				// only used to ensure the 'Change' event is fired if the appState has
				// changed. We don't care about what it has changed to, though.
				if ( appState != appstateBefore && appstateBefore >= 0 )
					Events.FireAsync( Change );
			}
		}

		/// <summary>
		/// This changes only the persisted list. It neither changes the offline flag nor fires
		/// Change.
		/// </summary>
		public void SetOfflineDeferred( object sender, bool requestingOffline )
		{
			lock ( this )
			{
				if ( requestingOffline )
				{
					if ( !deferredOfflineRequests.Contains( sender.ToString() ) )
						deferredOfflineRequests.Add( sender.ToString() );
				}
				else
				{
					if ( deferredOfflineRequests.Contains( sender.ToString() ) )
						deferredOfflineRequests.Remove( sender.ToString() );
				}
			}
		}

		public bool GetOffline()
		{
			lock ( this )
			{
				if ( started )
				{
					return offline;
				}

				// The service reports online before Initialize and after Shutdown.
				return false;
			}
		}

		public bool PersistingOffline
		{
			get
			{
				lock ( this )
				{
					return ( ( deferredOfflineRequests != null ) && ( deferredOfflineRequests.Count > 0 ) );
				}
			}
		}


		public int AppState
		{
			get
			{
				// appState == -1 means that we haven't set this yet with SetOffline
				lock ( this )
				{
					return appState;
				}
			}
		}

		public bool HaveRequestedOffline( string name )
		{
			bool offline = false;

			lock ( this )
			{
				if ( deferredOfflineRequests != null )
					offline = deferredOfflineRequests.Contains( name );
				if ( !offline && offlineNowRequests != null )
					offline = offlineNowRequests.Contains( name );
			}

			return offline;
		}

		#region Member Variables
		int appState = -1;

		private static OfflineService instance;

		// our online/offline status
		private bool offline;

		// who has declared that we're offline
		private List<string> deferredOfflineRequests;
		private List<string> offlineNowRequests;

		private StoreService storeService;
		#endregion

		#region Constructors
		private OfflineService()
		{
		}
		#endregion

		#region Methods

		/// <summary>
		/// Gets the well known service instance that can be used.
		/// </summary>
		public static OfflineService Instance
		{
			get
			{
				if ( instance == null )
				{
					instance = new OfflineService();
				}
				return instance;
			}
		}

		#endregion

		#region IBootable Methods

		void IBootable.Initialize()
		{
			lock ( this )
			{
				if ( !started )
				{
					storeService = ( StoreService ) App.ServiceRegistry.Lookup(
						typeof( StoreService ).FullName );

					if ( storeService[ GetType().FullName ] != null )
					{
						try
						{
							// A stored value of another type gives null here and is replaced by an
							// empty list below.
							deferredOfflineRequests = storeService[ GetType().FullName ] as List<string>;
						}
						catch ( Exception ex )
						{
							Log.LogError( "OfflineService", "Problem getting stored list of offline requesters",
								ex );
						}
					}

					if ( deferredOfflineRequests == null )
						deferredOfflineRequests = new List<string>();

					// NOTE: Currently setup to not persist the offline now requests, though the list is setup to do
					//		 so. The bag's requests would default to offline now after restart. So for now it matches
					//		 what YA 1.1.0 does in this instance.
					offlineNowRequests = new List<string>();
					// The offline flag is restored from the persisted requests, but the immediate
					// list starts empty. So the first SetOffline(false) from any sender turns the
					// service back online.
					offline = deferredOfflineRequests.Count > 0;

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
					started = false;

					// NOTE: Currently setup to not persist the offline now requests, though the list is setup to do
					//		 so. The bag's requests would default to offline now after restart. So for now it matches
					//		 what YA 1.1.0 does in this instance.
					storeService[ GetType().FullName ] = deferredOfflineRequests;

					App.ServiceRegistry.Remove( GetType().FullName );
				}
			}
		}

		string IBootable.ID
		{
			get
			{
				return "Offline Service";
			}
		}

		#endregion

	}
}

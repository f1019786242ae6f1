/*
 * Forwards telephony operations to a remote telephony service over .NET remoting and tracks
 * whether that service and the local network can be reached. Each forwarding method returns -1 or
 * "" without making a remote call while the connected flag is false. Transport exceptions from a
 * call clear that flag, stop the distributed event client and raise LostTelephonyConnection. A
 * 5-second checker timer probes the service and restores the flag. A shared NetworkMonitoringAgent
 * polls the network adapters, and its Connected and Disconnected notifications start or stop the
 * checker. CheckForConnection, the lost and restored handlers and the connectivity handler all
 * read and write the connected flag, the online state and the recorded switch value.
 */
using System;
using System.Collections;
using System.Timers;
using System.Diagnostics;
using System.Net.Sockets;

using System.Runtime.Remoting;
using Belikov.GenuineChannels;

using SyriFen.Telephony.MiTai;
using SyriFen.DistributedEventService;
using SyriFen.Application;
using SyriFen.Research.MiTaiClassLib;
using SyriFen.Library;
using AdapterProperties = SyriFen.Networking.AdapterProperties;

namespace SyriFen.Telephony
{
	public partial class MiTaiProxyClient : IMiTAIdotNETLite, IMiTaiProxyConfigurator, IDisposable
	{
		/// <summary>
		/// Polls the network adapters and reports changes in connectivity.
		/// </summary>
		public class NetworkMonitoringAgent: IDisposable {
			/// <summary>
			/// Represents the method that will return a collection of adapters on the machine.
			/// </summary>
			public delegate ArrayList GetAdaptersHandler();
			#region Public Events
			/// <summary>
			/// Occurs when the connectivity state has changed. Handled by the implementor.
			/// </summary>
			public event ConnectivityChangedEventHandler ConnectivityChangedEvent;
			#endregion // Public Events
			#region Fields
			/// <summary>
			/// Adapter properties from the latest poll, keyed by MAC address. An entry is added
			/// only when an unseen adapter is connected. It is replaced on each poll that still
			/// reports that MAC, and it is removed when a poll no longer reports it.
			/// </summary>
			private readonly System.Collections.Hashtable macAddressToAdapterTable = new Hashtable();
			/// <summary>
			/// Polling timer. Its Elapsed handler stops it while a poll runs and restarts it
			/// afterwards, so polls never overlap even though AutoReset is true.
			/// </summary>
			private readonly Timer timer;
        	/// <summary>
        	/// Supplies the adapter list on each poll. The parameterless constructor uses
        	/// Win32Utility.GetAdapterProperties.
        	/// </summary>
        	private readonly GetAdaptersHandler getAdaptersFunc;
			/// <summary>
			/// Set under lock by Dispose so that a second Dispose does nothing.
			/// </summary>
			private bool disposed = false;
			private static NetworkMonitoringAgent singletonInstance;
			#endregion // Fields
			#region Public Properties
			/// <summary>
			/// Lazily creates one agent that polls every 500 ms and returns it. Every
			/// MiTaiProxyClient subscribes to this same instance, so its timer keeps running after
			/// any single client is disposed.
			/// </summary>
			public static NetworkMonitoringAgent Instance {
				get {
					lock (typeof(NetworkMonitoringAgent)) {
						if (singletonInstance == null) {
							singletonInstance = new NetworkMonitoringAgent();
						}
						return singletonInstance;
					}
				}
			}
			/// <summary>
			/// Gets a value indicating whether the machine is connected to a network.
			/// <returns>True if in a online state. False otherwise.</returns>
			/// </summary>
			public bool Online {
				// Takes a fresh adapter list straight from Win32Utility rather than from the poll
				// cache, and returns true as soon as one adapter reports connected. An empty list
				// gives false. Any exception is logged and the getter then returns true.
				get {
					try {
						bool connected = false;
						ArrayList adapters = Win32Utility.GetAdapterProperties();
						foreach (AdapterProperties adapter in adapters) {
							if (Win32Utility.IsAdapterConnected(adapter)) {
								connected = true;
								break;
							}
						}
						return connected;
					}
					catch (Exception e) {
						Log.LogException("NetworkMonitoringAgent", e);
					}
					// assume the best.
					return true;
				}
			}
			#endregion // Public Properties
			#region Constructors
			/// <summary>
			/// timerPeriod is in milliseconds and polling starts at once. Handlers attached after
			/// construction can miss the notifications of the first polls.
			/// </summary>
			public NetworkMonitoringAgent(GetAdaptersHandler handler, double timerPeriod) {
				getAdaptersFunc = handler;
				this.timer = new Timer(timerPeriod);
				timer.Elapsed += new ElapsedEventHandler(timer_Elapsed);
				timer.AutoReset = true;
				timer.Enabled = true;
				timer.Start();
			}
			/// <summary>
			/// Default agent: Win32 adapter enumeration polled every 500 ms.
			/// </summary>
			public NetworkMonitoringAgent(): this(
				new GetAdaptersHandler(Win32Utility.GetAdapterProperties), 500) {}
			#endregion //Constructors
			#region Public Methods
			/// <summary>
			/// Detaches the poll handler and releases the timer under a lock. A poll that is
			/// already running can still finish and call timer.Start on the disposed timer inside
			/// its finally block.
			/// </summary>
			public void Dispose() {
				lock (this) {
					if (disposed) return;
					timer.Elapsed -= new ElapsedEventHandler(timer_Elapsed);
					timer.Stop();
					timer.Close();
					timer.Dispose();
					disposed = true;
				}
			}
			#endregion // Public Methods
			#region Event Handlers
			/// <summary>
			/// Invokes subscribers synchronously on the timer's thread pool thread, so a slow
			/// handler delays the next poll.
			/// </summary>
			private void OnConnectivityChangedEvent(ConnectivityState state, ArrayList adapters) {
				if (ConnectivityChangedEvent != null) {
					ConnectivityChangedEvent(this, state, adapters);
				}
			}
			#endregion // Event Handlers
			#region Timer Event Handlers
			/// <summary>
			/// Compares this poll with the cache by MAC address and raises up to three batched
			/// notifications. Example: the cache holds A and B, both connected, and the poll
			/// returns A disconnected and C connected. The old A object goes to the removal list
			/// because its state changed. B is never seen, so it is stale and also goes to the
			/// removal list. C is new and connected, so it is cached and added. The result is
			/// Disconnected with [A, B], then Connected with [C].
			/// </summary>
			private void timer_Elapsed(object sender, ElapsedEventArgs e) {
				// disable the timer until the loop completes
				try {
					timer.Stop();
					// Every MAC in the cache starts out as a candidate for removal. Each one found
					// in this poll is struck from the list, and whatever is left afterwards has
					// disappeared.
					ArrayList adapters = getAdaptersFunc();
					// work with a copy of the connection keys. Remove connections as they"re found. 
					// The leftover connections are stale connections.
					ArrayList removedMACAddresses = new ArrayList(macAddressToAdapterTable.Keys);

					ArrayList addList = new ArrayList();
					ArrayList updateList = new ArrayList();
					ArrayList removalList = new ArrayList();

					// Each counter rises together with an add to its list. A notification
					// therefore fires only with a non-empty list, and handlers rely on this when
					// they read element 0.
					int addedCount = 0, updatedCount = 0, removedCount = 0;
					foreach (AdapterProperties adapter in adapters) {
						// Adapters without a MAC are ignored completely: they are never cached and
						// never reported.
						if (adapter.Mac == null || adapter.Mac.Length == 0) {
							continue;
						}
						// A known adapter has its connected state compared between the new object
						// and the cached object.
						if (macAddressToAdapterTable.ContainsKey(adapter.Mac)) {
							removedMACAddresses.Remove(adapter.Mac);
							AdapterProperties existingAdapter = 
								macAddressToAdapterTable[adapter.Mac] as AdapterProperties;
							// don"t copy the mac address:
							// We"ll use it to compare the new objects we"re getting from the
							// MIB2 agent.
							//
							// adapter == new object, existingAdapter == previously cached properties object.
							bool newState = Win32Utility.IsAdapterConnected(adapter);
							// The cached object can be null if a non-AdapterProperties value was
							// stored. The IP comparison below guards against that case.
							bool prevState = Win32Utility.IsAdapterConnected(existingAdapter);
							// test for connected/disconnected state changes.
							if (newState != prevState) {
								// Going from disconnected to connected reports the new object.
								// Going from connected to disconnected reports the cached one,
								// which still holds the IP the adapter had while connected.
								if (newState) {
									addedCount++;
									addList.Add(adapter);
								}
								else {
									removedCount++;
									removalList.Add(existingAdapter);
								}
							}
							// No state change. Inconsequential change.
							else if (newState &&
								existingAdapter != null &&
								adapter.IP != existingAdapter.IP) {
								// Still connected but with a different IP. Changed is raised with
								// the cached object, so subscribers receive the previous IP.
								updatedCount++;
								updateList.Add(existingAdapter);
							}

							// update the object on the registry.
							macAddressToAdapterTable[adapter.Mac] = adapter;
						}
						// Its the MAC address that really identifies
						// an adapter.
						else if (Win32Utility.IsAdapterConnected(adapter)) {
							// new connection. Save for firing the event
							macAddressToAdapterTable.Add(adapter.Mac, adapter);
							// An unknown adapter is cached only if it is connected now. One that
							// shows up disconnected is re-evaluated as new on every poll until it
							// connects.
							addedCount++;
							addList.Add(adapter);
						}
					}
					// test for stale connections.
					foreach (string macAddress in removedMACAddresses) {
						// Stale MACs are reported with their last cached properties and then
						// dropped from the cache.
						removedCount++;
						removalList.Add(macAddressToAdapterTable[macAddress]);
						macAddressToAdapterTable.Remove(macAddress);
					}

					// fire aggregated notifications.
					if (removedCount > 0) {
						// Notifications fire in a fixed order: Disconnected, then Changed, then
						// Connected.
						OnConnectivityChangedEvent(ConnectivityState.Disconnected, removalList);
					}
					if (updatedCount > 0) {
						OnConnectivityChangedEvent(ConnectivityState.Changed, updateList);
					}
					if (addedCount > 0) {
						OnConnectivityChangedEvent(ConnectivityState.Connected, addList);
					}
				}
				finally {
					// re-enable the timer
					timer.Start();
				}
			}
			#endregion // Timer Event Handlers
		}
		#region Fields

		/// <summary>
		/// Address of the switch. It is passed as the first argument of every remote MiTAI call.
		/// </summary>
		private readonly String switchIP						= "";
		private readonly String serverIP						= "";
		private readonly String serverPort						= "";
		/// <summary>
		/// Value last returned by GetSwitchVersion, which CheckForConnection compares on each tick.
		/// A length of zero means nothing has been recorded yet. The SwitchGUID setter can preset
		/// it.
		/// </summary>
		private String switchGUID								= "";

		/// <summary>
		/// Gates LogLineVerbosity. Its state comes from the diagnostics switch configuration named
		/// here.
		/// </summary>
		private readonly BooleanSwitch	verboseLineLogging		= new BooleanSwitch( "VerboseLineMonitorSwitch", "A switch to enable verbose logging of all line monitor related execution such as opening and closing of monitors." );

		/// <summary>
		/// Starts true and becomes false in the constructor when the machine is offline.
		/// HandleLostTelephonyConnection clears it and HandleReEstablishedTelephonyConnection sets
		/// it. Every forwarding method checks it before calling out.
		/// </summary>
		private bool							connected		= true;
        /// <summary>
        /// Five seconds, which becomes the checker timer's 5000 ms interval.
        /// </summary>
        private readonly TimeSpan				autoReconnectTimeSpan = new TimeSpan( 0, 0, 0, 5, 0 );
        /// <summary>
        /// Runs CheckForConnection periodically. It is started and stopped by the constructor, by
        /// the connectivity handler and by TryAnotherAdapter.
        /// </summary>
        private readonly Timer					connectionCheckerTimer;
        /// <summary>
        /// Receives pushed events from the service. It is stopped on connection loss and restarted
        /// on recovery.
        /// </summary>
        private readonly DistributedEventClient	eventClient;

		private bool							disposed;
		#endregion Fields
		#region Events

		/// <summary>
		/// Fires when a MiTaiProxyEvent arrives from the Telephony Service.
		/// </summary>
		public event MiTaiProxyEventHandler MiTaiProxyEventRecieved;
		public event DistributedEventHandler MiTaiLogoutReceived;
		public event EventHandler LostTelephonyConnection;
		public event EventHandler ReEstablisedTelephonyConnection;
		/// <summary>
		/// The shared singleton agent. Dispose only unsubscribes from it.
		/// </summary>
		private readonly NetworkMonitoringAgent m_networkMonitor;
		/// <summary>
		/// Online or Offline as seen by the connectivity handling, read and written through the
		/// locked Online property.
		/// </summary>
		private OnlineState online;
		#endregion Events
		#region Constructors

		/// <summary>
		/// Wires the event client, the checker timer and the network monitor, then decides the
		/// starting mode. If no adapter is connected, connected becomes false and neither the event
		/// client nor the timer starts. Recovery then waits for a Connected notification from the
		/// monitor.
		/// </summary>
		public MiTaiProxyClient( String switchIP, String telephonyServerIP, String telephonyServerPort, SwitchBase iSwitch )
		{
			this.iSwitch = iSwitch;
			this.switchIP = switchIP;
			this.serverIP = telephonyServerIP;
			this.serverPort = telephonyServerPort;
            this.connected = true;

			eventClient = new DistributedEventClient( serverIP, serverPort );
			// Thirty minutes.
			eventClient.IsAliveTimeSpan = new TimeSpan(0/*days*/, 0/*hours*/, 30/*minutes*/, 0/*seconds*/, 0/*milliseconds*/);
			eventClient.DistributedEventRecieved += new DistributedEventHandler( eventClient_DistributedEventRecieved );
			eventClient.LostServerConnection	 += new EventHandler( eventClient_LostServerConnection );

            // AutoReset is set, but the Elapsed handler stops the timer and restarts it around
            // each check. The 5 seconds are therefore counted from the end of one check to the
            // start of the next.
            this.connectionCheckerTimer						= new Timer();
				this.connectionCheckerTimer.AutoReset	    = true;
				this.connectionCheckerTimer.Interval		= this.autoReconnectTimeSpan.TotalMilliseconds;
				this.connectionCheckerTimer.Elapsed		   += new ElapsedEventHandler( connectionCheckerTimer_Elapsed );
				
			this.m_networkMonitor = NetworkMonitoringAgent.Instance;
       		this.m_networkMonitor.ConnectivityChangedEvent += new ConnectivityChangedEventHandler(OnConnectivityChanged);
        	// Takes a live adapter reading once; the connectivity handler updates it afterwards.
        	online = (m_networkMonitor.Online) ? OnlineState.Online : OnlineState.Offline;


			if (online == OnlineState.Online) {
				this.eventClient.Start();
				this.connectionCheckerTimer.Start();
			} else {
				connected = false;
			}
		}
		#endregion Constructors
		#region Public Methods

		/// <summary>
		/// Idempotent under a lock. It stops the event client before disposing it and detaches the
		/// timer handler before disposing the timer. Removing a newly built delegate works because
		/// delegate removal matches on target and method.
		/// </summary>
		public void Dispose()
		{
			lock( this ) {
				if( this.disposed ) {
					return;
				}
				
				eventClient.Stop();
				eventClient.DistributedEventRecieved -= new DistributedEventHandler( eventClient_DistributedEventRecieved );
				eventClient.LostServerConnection     -= new EventHandler( eventClient_LostServerConnection );
				eventClient.Dispose();

				connectionCheckerTimer.Elapsed      -= new ElapsedEventHandler( connectionCheckerTimer_Elapsed );
				connectionCheckerTimer.Stop();      
				connectionCheckerTimer.Close();     
				connectionCheckerTimer.Dispose();

				if (m_networkMonitor != null)
				{
					m_networkMonitor.ConnectivityChangedEvent -= new ConnectivityChangedEventHandler(OnConnectivityChanged);
				}

				this.disposed = true;
			}
		}

		#endregion Public Methods
		#region Properties

		internal static IMiTaiProxyConfigurator GetMiTaiProxyConfigurator( String serverIP, String serverPort ) {
			return Activator.GetObject( typeof(IMiTaiProxyConfigurator), "gtcp://" + serverIP + ":" + serverPort + "/TelephonyService/IMiTaiProxyConfigurator" ) as IMiTaiProxyConfigurator;
		}

		/// <summary>
		/// Returns a new remoting proxy on every access. No proxy is cached between calls.
		/// </summary>
		private IMiTaiProxyConfigurator MiTaiProxyConfigurator {
			get {
				return Activator.GetObject( typeof(IMiTaiProxyConfigurator), "gtcp://" + serverIP + ":" + serverPort + "/TelephonyService/IMiTaiProxyConfigurator" ) as IMiTaiProxyConfigurator;
			}
		}

		/// <summary>
		/// Proxy for the MiTAI operations. Like the configurator proxy, a new one is created on
		/// each access.
		/// </summary>
		private IMiTAIdotNETRemotedLite MiTAIdotNETRemotedLite {
			get {
				return Activator.GetObject( typeof(IMiTAIdotNETRemotedLite), "gtcp://" + serverIP + ":" + serverPort + "/TelephonyService/MiTAIdotNETRemoted" ) as IMiTAIdotNETRemotedLite;
			}
		}

		public DistributedEventClient DistributedEventServiceClient {
			get {
				return (eventClient);
			}
		}

		/// <summary>
		/// Gets a reference to the MiTai interface.
		/// </summary>
		public IMiTAIdotNETLite MiTai {
			get {
				return this;
			}
		}

		/// <summary>
		/// Write-only. It lets a caller preset the value that CheckForConnection compares against.
		/// </summary>
		public String SwitchGUID {
			set {
				this.switchGUID = value;
			}
		}

		public bool Connected {
			get {
				return( this.connected );
            }
		}

		#endregion Properties


		#region MiTAIdotNETLite Methods 

		/// <summary>
		/// Every forwarding method has the same shape. While disconnected it returns -1 at once.
		/// Otherwise it calls the service with switchIP first. A socket, remoting or operation
		/// exception is logged, marks the connection lost and yields -1. Any other exception
		/// propagates to the caller.
		/// </summary>
		public int	StopMonitorACDGroup( int monitorHandle )
		{
			try
			{
				if( ! connected ) {
					return -1;
				}

				// Verbose line logging records the result code together with the handle.
				int retVal = MiTAIdotNETRemotedLite.StopMonitorACDGroup( switchIP, monitorHandle );
				LogLineVerbosity( retVal + "=StopMonitor(" +monitorHandle + ")" );
				return retVal;
			}
			catch( Exception ex )
			{
				HandleExceptionOnRemoteCall( ex );
				return -1;
			}
		}

		public int	AddMonitorACDGroup( String acdGroupDN, ref uint monitorHandle )
		{
			try
			{
                if( ! connected ) {
                    return -1;
                }
				int	hMonitor = 0;

				int retVal = MiTAIdotNETRemotedLite.AddMonitorACDGroup( switchIP, acdGroupDN, ref hMonitor );
				// The service returns a signed handle, which is cast to uint for the caller.
				// Negative values wrap around.
				monitorHandle = (uint)hMonitor;

				LogLineVerbosity( retVal + "=AddMonitorACDGroup(" + acdGroupDN + ",ref " + monitorHandle + ")");
				return retVal;
			}
			catch( Exception ex )
			{
				HandleExceptionOnRemoteCall( ex );
				return -1;
			}
		}

		public int	ACDGetHelp( int monitorHandle, String help )
		{
			try
			{
				if( ! connected ) { 
					return -1;
				}

				return MiTAIdotNETRemotedLite.ACDGetHelp( switchIP, monitorHandle, help );
			}
			catch( Exception ex )
			{
				HandleExceptionOnRemoteCall( ex );
				return -1;
			}
		}

		public int	CancelWorkTimer( int monitorHandle )
		{
			try
			{
				if( ! connected ) { 
					return -1;
				}

				return MiTAIdotNETRemotedLite.CancelWorkTimer( switchIP, monitorHandle );
			}
			catch( Exception ex )
			{
				HandleExceptionOnRemoteCall( ex );
				return -1;
			}
		}
		
		/// <summary>
		/// Does not check the connected flag, so it still asks the service for the text of any code
		/// other than -1.
		/// </summary>
		public String	ErrorText( int errorCode )
		{
			// -1 is returned when the telephony server couldn't be reached, so don't
			// bother trying to retrieve the error text from it.
			if( errorCode == -1 ) {
				return "Telephony Server Unavailable";
			}

			// If the call fails, an empty string is returned after the exception is handled.
			try
			{
				return MiTAIdotNETRemotedLite.ErrorText( switchIP, errorCode );
			}
			catch( Exception ex ) {
				HandleExceptionOnRemoteCall( ex );
				return "";
			}
		}

		public int	GetACDLoginState( int monitorHandle, ref String agent )
		{
			try
			{
				if( ! connected ) { 
					return -1;
				}

				return MiTAIdotNETRemotedLite.GetACDLoginState( switchIP, monitorHandle, ref agent );;
			}
			catch( Exception ex )
			{
				HandleExceptionOnRemoteCall( ex );
				return -1;
			}
		}

		public int	GetACDBusyState( int monitorHandle, ref int on )
		{
			try
			{
				if( ! connected ) { 
					return -1;
				}

				return MiTAIdotNETRemotedLite.GetACDBusyState( switchIP, monitorHandle, ref on );
			}
			catch( Exception ex )
			{
				HandleExceptionOnRemoteCall( ex );
				return -1;
			}
		}
		
		/// <summary>
		/// The string methods use "" instead of -1 for both the disconnected case and the failure
		/// case.
		/// </summary>
		public String	GetMiTAIClientVersion()
		{
			try
			{
				if( ! connected ) { 
					return "";
				}

				return MiTAIdotNETRemotedLite.GetMiTAIClientVersion( switchIP );
			}
			catch( Exception ex )
			{
				HandleExceptionOnRemoteCall( ex );
				return "";
			}
		}

		public String	GetSwitchVersion()
		{
			try
			{
				if( ! connected ) { 
					return "";
				}

				return MiTAIdotNETRemotedLite.GetSwitchVersion( switchIP );
			}
			catch( Exception ex )
			{
				HandleExceptionOnRemoteCall( ex );
				return "";
			}
		}

		public int	GetLineInformation( String dn, ref SyriFen.Research.MiTaiClassLib.LineInformation lineInfo )
		{
			try
			{
				if( ! connected ) { 
					return -1;
				}

				return MiTAIdotNETRemotedLite.GetLineInformation( switchIP, dn, ref lineInfo );
			}
			catch( Exception ex )
			{
				HandleExceptionOnRemoteCall( ex );
				return -1;
			}
		}

		public int	GetLineInfoForDevice( String DN, ref ArrayList lineInfo, ref ArrayList initEvents )
		{
			try
			{
				if( ! connected ) { 
					return -1;
				}

				// Both ArrayLists are ref parameters that the remote call fills in.
				return MiTAIdotNETRemotedLite.GetLineInfoForDevice( switchIP, DN, ref lineInfo, ref initEvents );
			}
			catch( Exception ex )
			{
				HandleExceptionOnRemoteCall( ex );
				return -1;
			}
		}

		public int	MakeCall( int monitorHandle, String destDN )
		{
			try
			{
				if( ! connected ) { 
					return -1;
				}

				return MiTAIdotNETRemotedLite.MakeCall( switchIP, monitorHandle, destDN );
			}
			catch( Exception ex )
			{
				HandleExceptionOnRemoteCall( ex );
				return -1;
			}
		}

		public int	MakeCallWithAccountCode( int monitorHandle, String destDN, String accountCode )
		{
			try
			{
				if( ! connected ) { 
					return -1;
				}

				return MiTAIdotNETRemotedLite.MakeCallWithAccountCode( switchIP, monitorHandle, destDN, accountCode );
			}
			catch( Exception ex )
			{
				HandleExceptionOnRemoteCall( ex );
				return -1;
			}
		}

		public int	AnswerCall( int monitorHandle )
		{
			try
			{
				if( ! connected ) { 
					return -1;
				}

				return MiTAIdotNETRemotedLite.AnswerCall( switchIP, monitorHandle );
			}
			catch( Exception ex )
			{
				HandleExceptionOnRemoteCall( ex );
				return -1;
			}
		}

		public int	HoldCall( int monitorHandle )
		{
			try
			{
				if( ! connected ) { 
					return -1;
				}

				return MiTAIdotNETRemotedLite.HoldCall( switchIP, monitorHandle );
			}
			catch( Exception ex )
			{
				HandleExceptionOnRemoteCall( ex );
				return -1;
			}
		}

		public int	RetrieveCall( int monitorHandle )
		{
			try
			{
				if( ! connected ) { 
					return -1;
				}

				return MiTAIdotNETRemotedLite.RetrieveCall( switchIP, monitorHandle );
			}
			catch( Exception ex )
			{
				HandleExceptionOnRemoteCall( ex );
				return -1;
			}
		}

		public int	ClearCall( int monitorHandle )
		{
			try
			{
				if( ! connected ) { 
					return -1;
				}

				return MiTAIdotNETRemotedLite.ClearCall( switchIP, monitorHandle );
			}
			catch( Exception ex )
			{
				HandleExceptionOnRemoteCall( ex );
				return -1;
			}
		}

		public int	ClearCallByID( int monitorHandle, uint callID )
		{
			try
			{
				if( ! connected ) { 
					return -1;
				}

				return MiTAIdotNETRemotedLite.ClearCallByID( switchIP, monitorHandle, callID );
			}
			catch( Exception ex )
			{
				HandleExceptionOnRemoteCall( ex );
				return -1;
			}
		}

		public int	CamponCall( int monitorHandle )
		{
			try
			{
				if( ! connected ) { 
					return -1;
				}

				return MiTAIdotNETRemotedLite.CamponCall( switchIP, monitorHandle );
			}
			catch( Exception ex )
			{
				HandleExceptionOnRemoteCall( ex );
				return -1;
			}
		}

		public int	RedirectCall( int monitorHandle, String destDN )
		{
			try
			{
				if( ! connected ) { 
					return -1;
				}

				return MiTAIdotNETRemotedLite.RedirectCall( switchIP, monitorHandle, destDN );
			}
			catch( Exception ex )
			{
				HandleExceptionOnRemoteCall( ex );
				return -1;
			}
		}

		public int	ConsultationCall( int monitorHandle, String destDN )
		{
			try
			{
				if( ! connected ) { 
					return -1;
				}

				return MiTAIdotNETRemotedLite.ConsultationCall( switchIP, monitorHandle, destDN );
			}
			catch( Exception ex )
			{
				HandleExceptionOnRemoteCall( ex );
				return -1;
			}
		}

		public int	MakeConferenceCall( int monitorHandle )
		{
			try
			{
				if( ! connected ) { 
					return -1;
				}

				return MiTAIdotNETRemotedLite.MakeConferenceCall( switchIP, monitorHandle );
			}
			catch( Exception ex )
			{
				HandleExceptionOnRemoteCall( ex );
				return -1;
			}
		}

		public int	AlternateCall( int monitorHandle )
		{
			try
			{
				if( ! connected ) { 
					return -1;
				}

				return MiTAIdotNETRemotedLite.AlternateCall( switchIP, monitorHandle );
			}
			catch( Exception ex )
			{
				HandleExceptionOnRemoteCall( ex );
				return -1;
			}
		}

		public int	TradeCall( int monitorHandle )
		{
			try
			{
				if( ! connected ) { 
					return -1;
				}

				return MiTAIdotNETRemotedLite.TradeCall( switchIP, monitorHandle );
			}
			catch( Exception ex )
			{
				HandleExceptionOnRemoteCall( ex );
				return -1;
			}
		}

		public int	TransferCall( int monitorHandle )
		{
			try
			{
				if( ! connected ) { 
					return -1;
				}

				return MiTAIdotNETRemotedLite.TransferCall( switchIP, monitorHandle );
			}
			catch( Exception ex )
			{
				HandleExceptionOnRemoteCall( ex );
				return -1;
			}
		}

		public int	SplitConferenceCall( int monitorHandle )
		{
			try
			{
				if( ! connected ) { 
					return -1;
				}

				return MiTAIdotNETRemotedLite.SplitConferenceCall( switchIP, monitorHandle );
			}
			catch( Exception ex )
			{
				HandleExceptionOnRemoteCall( ex );
				return -1;
			}
		}

		public int	CancelConsultationCall( int monitorHandle )
		{
			try
			{
				if( ! connected ) { 
					return -1;
				}

				return MiTAIdotNETRemotedLite.CancelConsultationCall( switchIP, monitorHandle );
			}
			catch( Exception ex )
			{
				HandleExceptionOnRemoteCall( ex );
				return -1;
			}
		}

		public int	OutpulseDigits( int monitorHandle, String digits )
		{
			try
			{
				if( ! connected ) { 
					return -1;
				}

				return MiTAIdotNETRemotedLite.OutpulseDigits( switchIP, monitorHandle, digits );
			}
			catch( Exception ex )
			{
				HandleExceptionOnRemoteCall( ex );
				return -1;
			}
		}

		public int	IntrudeCall( int monitorHandle )
		{
			try
			{
				if( ! connected ) { 
					return -1;
				}

				return MiTAIdotNETRemotedLite.IntrudeCall( switchIP, monitorHandle );
			}
			catch( Exception ex )
			{
				HandleExceptionOnRemoteCall( ex );
				return -1;
			}
		}

		public int	SetCallMeBack( int monitorHandle )
		{
			try
			{
				if( ! connected ) { 
					return -1;
				}

				return MiTAIdotNETRemotedLite.SetCallMeBack( switchIP, monitorHandle );
			}
			catch( Exception ex )
			{
				HandleExceptionOnRemoteCall( ex );
				return -1;
			}
		}

		public int	SetAccountCode( int monitorHandle, String accountCode )
		{
			try
			{
				if( ! connected ) { 
					return -1;
				}

				return MiTAIdotNETRemotedLite.SetAccountCode( switchIP, monitorHandle, accountCode );
			}
			catch( Exception ex )
			{
				HandleExceptionOnRemoteCall( ex );
				return -1;
			}
		}

		/// <summary>
		/// Call forwarding is looked up by prime DN. The overload below uses a monitor handle
		/// instead. Each forwarding type comes back as a number plus a set flag.
		/// </summary>
		public int	GetCallForward( String primeDN,
									ref String unconditional, ref bool unconditionalSet,
									ref String busyExternal, ref bool busyExternalSet,
									ref String busyInternal, ref bool busyInternalSet,
									ref String naExternal, ref bool naExternalSet,
									ref String naInternal, ref bool naInternalSet )
		{
			try
			{
				if( ! connected ) { 
					return -1;
				}

				return MiTAIdotNETRemotedLite.GetCallForward( switchIP, primeDN, ref unconditional, ref unconditionalSet, ref busyExternal, ref busyExternalSet, ref busyInternal, ref busyInternalSet, ref naExternal, ref naExternalSet, ref naInternal, ref naInternalSet );
			}
			catch( Exception ex )
			{
				HandleExceptionOnRemoteCall( ex );
				return -1;
			}
		}

		public int	GetCallForward( int monitorHandle,
									ref String unconditional, ref bool unconditionalSet,
									ref String busyExternal, ref bool busyExternalSet,
									ref String busyInternal, ref bool busyInternalSet,
									ref String naExternal, ref bool naExternalSet,
									ref String naInternal, ref bool naInternalSet )
		{
			try
			{
				if( ! connected ) { 
					return -1;
				}

				return MiTAIdotNETRemotedLite.GetCallForward( switchIP, monitorHandle, ref unconditional, ref unconditionalSet, ref busyExternal, ref busyExternalSet, ref busyInternal, ref busyInternalSet, ref naExternal, ref naExternalSet, ref naInternal, ref naInternalSet );
			}
			catch( Exception ex )
			{
				HandleExceptionOnRemoteCall( ex );
				return -1;
			}
		}


		public int SetCallForward( String primeDN,
									String unconditional, bool unconditionalSet,
									String busyExternal, bool busyExternalSet,
									String busyInternal, bool busyInternalSet,
									String naExternal, bool naExternalSet,
									String naInternal, bool naInternalSet )
		{
			try
			{
				if( ! connected ) { 
					return -1;
				}

				return MiTAIdotNETRemotedLite.SetCallForward( switchIP, primeDN, unconditional, unconditionalSet, busyExternal, busyExternalSet, busyInternal, busyInternalSet, naExternal, naExternalSet, naInternal, naInternalSet );
			}
			catch( Exception ex )
			{
				HandleExceptionOnRemoteCall( ex );
				return -1;
			}
		}

		public int	SetCallForward( int monitorHandle,
									String unconditional, bool unconditionalSet,
									String busyExternal, bool busyExternalSet,
									String busyInternal, bool busyInternalSet,
									String naExternal, bool naExternalSet,
									String naInternal, bool naInternalSet )
		{
			try
			{
				if( ! connected ) { 
					return -1;
				}

				return MiTAIdotNETRemotedLite.SetCallForward( switchIP, monitorHandle, unconditional, unconditionalSet, busyExternal, busyExternalSet, busyInternal, busyInternalSet, naExternal, naExternalSet, naInternal, naInternalSet );
			}
			catch( Exception ex )
			{
				HandleExceptionOnRemoteCall( ex );
				return -1;
			}
		}


		public int	GetDNDState( int monitorHandle, ref int on )
		{
			try
			{
				if( ! connected ) { 
					return -1;
				}

				return MiTAIdotNETRemotedLite.GetDNDState( switchIP, monitorHandle, ref on );
			}
			catch( Exception ex )
			{
				HandleExceptionOnRemoteCall( ex );
				return -1;
			}
		}

		public int	GetDNDState( String dn, ref int on )
		{
			try
			{
				if( ! connected ) { 
					return -1;
				}

				return MiTAIdotNETRemotedLite.GetDNDState( switchIP, dn, ref on );
			}
			catch( Exception ex )
			{
				HandleExceptionOnRemoteCall( ex );
				return -1;
			}
		}
		
		public int	SetDNDState( int monitorHandle, bool on )
		{
			try
			{
				if( ! connected ) { 
					return -1;
				}

				return MiTAIdotNETRemotedLite.SetDNDState( switchIP, monitorHandle, on );
			}
			catch( Exception ex )
			{
				HandleExceptionOnRemoteCall( ex );
				return -1;
			}
		}

		public int	SetDNDState( String dn, bool on )
		{
			try
			{
				if( ! connected ) { 
					return -1;
				}

				return MiTAIdotNETRemotedLite.SetDNDState( switchIP, dn, on );
			}
			catch( Exception ex )
			{
				HandleExceptionOnRemoteCall( ex );
				return -1;
			}
		}
		
		public int	GetAutoAnswerState( int monitorHandle, ref int on )
		{
			try
			{
				if( ! connected ) { 
					return -1;
				}

				return MiTAIdotNETRemotedLite.GetAutoAnswerState( switchIP, monitorHandle, ref on );
			}
			catch( Exception ex )
			{
				HandleExceptionOnRemoteCall( ex );
				return -1;
			}
		}

		public int	GetAutoAnswerState( String dn, ref int on )
		{
			try
			{
				if( ! connected ) { 
					return -1;
				}

				return MiTAIdotNETRemotedLite.GetAutoAnswerState( switchIP, dn, ref on );
			}
			catch( Exception ex )
			{
				HandleExceptionOnRemoteCall( ex );
				return -1;
			}
		}

		public int	SetAutoAnswerState( int monitorHandle, bool on )
		{
			try
			{
				if( ! connected ) { 
					return -1;
				}

				return MiTAIdotNETRemotedLite.SetAutoAnswerState( switchIP, monitorHandle, on );
			}
			catch( Exception ex )
			{
				HandleExceptionOnRemoteCall( ex );
				return -1;
			}
		}

		public int	SetAutoAnswerState( String dn, bool on )
		{
			try
			{
				if( ! connected ) { 
					return -1;
				}

				return MiTAIdotNETRemotedLite.SetAutoAnswerState( switchIP, dn, on );
			}
			catch( Exception ex )
			{
				HandleExceptionOnRemoteCall( ex );
				return -1;
			}
		}

		public int	GetMessageWaitingState( int monitorHandle, ref int on )
		{
			try
			{
				if( ! connected ) { 
					return -1;
				}

				return MiTAIdotNETRemotedLite.GetMessageWaitingState( switchIP, monitorHandle, ref on );
			}
			catch( Exception ex )
			{
				HandleExceptionOnRemoteCall( ex );
				return -1;
			}
		}

		public int SetACDMakeBusy( int monitorHandle, int reason, bool on )
		{
			try
			{
				if( ! connected ) { 
					return -1;
				}

				return MiTAIdotNETRemotedLite.SetACDMakeBusy( switchIP, monitorHandle, reason, on );
			}
			catch( Exception ex )
			{
				HandleExceptionOnRemoteCall( ex );
				return -1;
			}
		}

        public int SetACDState( int monitorHandle, string code )
        {
			try
			{
                if (!connected)
                {
					return -1;
				}
				return MiTAIdotNETRemotedLite.SetACDState(switchIP, monitorHandle, code);
			}
			catch( Exception ex )
			{
				HandleExceptionOnRemoteCall( ex );
				return -1;
			}
        }
		#endregion MiTAIdotNETLite Methods
		#region IMiTaiProxyConfigurator Methods

		/// <summary>
		/// The configurator methods skip the connected check. Transport failures still go through
		/// HandleExceptionOnRemoteCall.
		/// </summary>
		public void	ClosePbxMonitor( String pbxIP )
		{
			try
			{
				this.MiTaiProxyConfigurator.ClosePbxMonitor( pbxIP );
			}
			catch( Exception ex )
			{
				HandleExceptionOnRemoteCall( ex );
			}
		}

		/// <summary>
		/// Unlike the other configurator calls, this one logs and rethrows every exception. A
		/// failure here does not change the connected flag.
		/// </summary>
		public void	OpenPbxMonitor( String pbxIP )
		{
			try
			{
				this.MiTaiProxyConfigurator.OpenPbxMonitor( pbxIP );
			}
			catch( Exception ex )
			{
				Log.LogError( "MiTaiProxyClient:" + this.switchIP, "An unexpected error occurred while opening pbx on this Telephony Server " + serverIP + ":" + serverPort + ": " + ex.Message );
				throw;
			}  
		}

		/// <summary>
		/// Same error handling as OpenPbxMonitor, but it returns the service's boolean result.
		/// </summary>
		public bool	OpenPbxMonitor2( String pbxIP )
		{
			try {
				return MiTaiProxyConfigurator.OpenPbxMonitor2( pbxIP );
			}
			catch( Exception ex )
			{
				Log.LogError( "MiTaiProxyClient:" + this.switchIP, "An unexpected error occurred while opening pbx on this Telephony Server " + serverIP + ":" + serverPort + ": " + ex.Message );
				throw;
			}  
		}

		public void	RefreshPbxMonitor( String pbxIP )
		{
			try
			{
				this.MiTaiProxyConfigurator.RefreshPbxMonitor( pbxIP );
			}
			catch( Exception ex )
			{
				HandleExceptionOnRemoteCall( ex );
			}  
		}

		public ISwitchCacheRefreshSettings GetPbxCacheRefreshSettings( String pbxIP )
		{
			try
			{
				return this.MiTaiProxyConfigurator.GetPbxCacheRefreshSettings( pbxIP );
			}
			catch( Exception ex )
			{
				HandleExceptionOnRemoteCall( ex );
				// If the service is unreachable, the caller gets newly constructed default
				// settings instead of an exception.
				return new SwitchCacheRefreshSettings();
			}  
		}

		public void	SetPbxCacheRefreshSettings( String pbxIP, ISwitchCacheRefreshSettings settings )
		{
			try
			{
				this.MiTaiProxyConfigurator.SetPbxCacheRefreshSettings( pbxIP, settings );
			}
			catch( Exception ex )
			{
				HandleExceptionOnRemoteCall( ex );
			} 
		}

		/// <summary>
		/// Kept only to satisfy the interface. Both cached-line methods always throw.
		/// </summary>
		[Obsolete("Use IMiTAIdotNETLite.GetLineInfoForDevice")] 
		public ArrayList GetCachedLineInfoForDevice( String pbxIP, String DN, out ArrayList initEvents )
		{
			throw new NotSupportedException("Use IMiTAIdotNETLite.GetLineInfoForDevice");
		}

		[Obsolete("Use IMiTAIdotNETLite.GetLineInfoForDevice")]
		public void		SetCachedLineInfoForDevice( String pbxIP, String DN, ArrayList info )
		{
			throw new NotSupportedException("Use IMiTAIdotNETLite.GetLineInfoForDevice");
		}

		/// <summary>
		/// Forwards the login to the service. A transport failure marks the connection lost and is
		/// not reported to the caller.
		/// </summary>
		public void	Login( String loginName, String computerName,
							String pbxIP, String softphoneDN )
		{
			try
			{
				this.MiTaiProxyConfigurator.Login( loginName, computerName,
											   pbxIP, softphoneDN );
			}
			catch( Exception ex )
			{
				HandleExceptionOnRemoteCall( ex );
			} 
		}

		public void	Logout( String loginName, String computerName,
							String pbxIP, String softphoneDN )
		{
			try
			{
				this.MiTaiProxyConfigurator.Logout( loginName, computerName,
				pbxIP, softphoneDN );
			}
			catch( Exception ex )
			{
				HandleExceptionOnRemoteCall( ex );
			} 
		}
		
		#endregion IMiTaiProxyConfigurator Methods
		#region Event Handlers

		/// <summary>
		/// Fires the MiTaiLogout event.
		/// </summary>
		/// <param name="e"></param>
		private void OnMiTaiLogoutReceived( DistributedEventArgs e ) {
			if( this.MiTaiLogoutReceived != null ) {
				this.MiTaiLogoutReceived( this, e );
			}
		}

		/// <summary>
		/// Fires a <see cref="MiTaiProxyEventHandler"/> event.
		/// </summary>
		/// <param name="e"></param>
		private void OnMiTaiProxyEventRecieved( MiTaiProxyEventArgs e )
		{
			if( this.MiTaiProxyEventRecieved != null ) {
				this.MiTaiProxyEventRecieved( this, e );
			}
		}

		/// <summary>
		/// Hands the event to Events.FireAsync only when there are subscribers.
		/// </summary>
		private void OnLostTelephonyConnectionAsync( EventArgs e ) {
			if( LostTelephonyConnection != null ) {
				global::SyriFen.Library.Events.FireAsync( LostTelephonyConnection, this, e );
			}
		}

		private void OnReEstablisedTelephonyConnectionAsync( EventArgs e ) {
			if( ReEstablisedTelephonyConnection != null ) {
				global::SyriFen.Library.Events.FireAsync( ReEstablisedTelephonyConnection, this, e );
			}
		}

		/// <summary>
		/// Checks the flag without the lock so that repeated loss reports from the event client do
		/// not log again. HandleLostTelephonyConnection checks the flag again under the lock.
		/// </summary>
		private void HandleLostEventConnection()
		{
			if( !this.connected ) {
				return;
			}
			Log.LogError( "MiTaiProxyClient:" + this.switchIP, "The connection to the distributed event service " + serverIP + ":" + serverPort + " has been lost." );
			this.HandleLostTelephonyConnection();
		}

		/// <summary>
		/// The lock lets exactly one caller move connected from true to false. That caller stops
		/// the event client and raises the lost event; later callers return early.
		/// </summary>
		private void HandleLostTelephonyConnection() {
			lock( this ) {
				if( !this.connected ) {
					return;
				}
				Log.LogInfo( "MiTaiProxyClient:" + this.switchIP, "The connection to the Telephony Server " + serverIP + ":" + serverPort + " has been lost." );
				this.connected = false;
			}
			// No dual-networked retries. Stop the distributed event service.
			eventClient.Stop();

			OnLostTelephonyConnectionAsync( new EventArgs() );
		}

		/// <summary>
		/// Sets connected outside any lock, raises ReEstablisedTelephonyConnection and then
		/// restarts the event client. This happens even when the client is already running on the
		/// ApplicationException path in CheckForConnection.
		/// </summary>
		private void HandleReEstablishedTelephonyConnection() {
			Log.LogInfo( "MiTaiProxyClient:" + this.switchIP, "Reestablishing the connection to the Telephony Server " + serverIP + ":" + serverPort );
			this.connected = true;
			OnReEstablisedTelephonyConnectionAsync( new EventArgs() );

			// Telephony server has recovered. Restart the distributed event service.
			eventClient.Start();
		}

		/// <summary>
		/// Only socket, remoting and operation exceptions are treated as connectivity loss. They
		/// are logged, and the connection is marked lost if it was up. Every other exception is
		/// thrown again to the caller.
		/// </summary>
		private void HandleExceptionOnRemoteCall( Exception ex )
		{
			if( ex is SocketException || ex is RemotingException || ex is OperationException ) {
                Log.LogError( "MiTaiProxyClient:" + this.switchIP, "An unexpected error occurred while connecting to the Telephony Server " + serverIP + ":" + serverPort + ": " + ex.Message );
                if( this.connected ) {
                    HandleLostTelephonyConnection(); 
                }
                return;
			}

			// Not a remoting exception: it's up to the app to deal with it.
			throw ex;
		}

		/// <summary>
		/// Writes the message only when the verbose line switch is on.
		/// </summary>
		private void LogLineVerbosity( String msg ) {
			if( this.verboseLineLogging.Enabled ) {
				Log.LogInfo( "MiTaiProxyClient:" + this.switchIP, msg );
			}
		}

		/// <summary>
		/// Resolves s and returns true only when the first address returned matches s as a string,
		/// for example when s is already a literal address that resolves to itself. Null returns
		/// false.
		/// </summary>
		private static bool IsServerIP( String s ) {
			if( s == null ) {
				return false;
			}

			String serverIP = String.Empty;
			String[] ipAddresses = SyriFen.Networking.Dns.GetIPAddressesByName(s);
			if( ipAddresses.Length > 0 ) {
				serverIP = ipAddresses[0];
			}
			
			return (s == serverIP);
		}

        /// <summary>
        /// This method checks to see that
        /// 1. The port we're supposed to be connected to 
        /// 2. Has the server we want to be connected to
        /// 3. Is the port being listened to?
        ///   a) Confirm that the GUID of the Telephony local 
        ///   service is still the original one.
        /// </summary>
        private void CheckForConnection()
        {
			// The inner try handles the probe result. The outer try makes sure nothing thrown by
			// the lost or restored handlers escapes into the timer.
			try {
				try {
					// The probe is GetSwitchVersion. Its return value is what gets stored in
					// switchGUID and compared on each tick.
					String runningSwitchGUID = MiTAIdotNETRemotedLite.GetSwitchVersion( switchIP );
                    // While disconnected, any successful probe restores the connection and records
                    // the new value.
                    if (!this.connected)
                    {
                        this.switchGUID = runningSwitchGUID;
                        HandleReEstablishedTelephonyConnection();
                    }
					else if( this.switchGUID.Length == 0 ) {
						this.switchGUID = runningSwitchGUID;
					}
					else if( this.switchGUID != runningSwitchGUID ) {
						// Example: with "A" recorded while connected and "B" returned by the
						// probe, "B" is recorded and the exception below is raised. The catch then
						// either restores the connection or marks it lost, and in the lost case
						// the next tick restores it.
						this.switchGUID = runningSwitchGUID;
						throw new ApplicationException("New telephony server instance.");
					}
				}
				catch( Exception ex ) {
					// This is certainly an application exception. Getting
					// a null value returned for the GUID could mean that:
					//	- Another telephony service instance was started.
					if( ex is ApplicationException ) {
						// If the MiTaiProxyClient is connected to a local telephony 
						// service on the current machine (loopback), skip the network test
						// that checks to make sure the server is local.
						if( !this.connected || !IsServerIP( this.switchIP ) ) {
							// Reached when disconnected, or when switchIP does not pass
							// IsServerIP. The connection is treated as restored and the method
							// returns without marking it lost.
							HandleReEstablishedTelephonyConnection();
							// Don't break if the telephony check fails as well.
							return;
						}
					}
					// One of the above conditions has been met. The server is down.
					if( connected ) {
						// Any other probe failure while connected marks the connection lost. While
						// already disconnected nothing happens, and the next tick probes again.
						HandleLostTelephonyConnection();
					}
				}
			}
			catch( Exception e ) {

				// Catches anything thrown by the handlers called above and only logs it.
				Log.LogError( "MiTaiProxyClient", "CheckForConnection - Uncaught exception", e );
			}
        }
		#endregion Event Handlers
		#region Distributed Event Handler Proxies
		/// <summary>
		/// Called when the event client reports its server link gone. It is routed to the same loss
		/// handling as a failed remote call.
		/// </summary>
		private void eventClient_LostServerConnection( object sender, EventArgs e )
		{
			HandleLostEventConnection();
		}
		#endregion

		#region Timer Event Handlers
        /// <summary>
        /// This method preps for, and then calls CheckForConnection.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
		private void connectionCheckerTimer_Elapsed( object sender, ElapsedEventArgs e ) {
			// Stopping first keeps ticks from overlapping while a slow remote probe runs.
			try {
				this.connectionCheckerTimer.Stop();
				CheckForConnection();
			}
			finally {
				// Restarts in finally, even if the check threw or the timer was stopped elsewhere
				// during the check.
				connectionCheckerTimer.Start();
			}
		}

		/// <summary>
		/// Runs through Events.FireAsync after a best-adapter loss. It pauses 250 ms, then probes
		/// again under the client lock.
		/// </summary>
		private void TryAnotherAdapter(object sender, EventArgs e) {
			// give the system a chance to handle any other network events.
			System.Threading.Thread.Sleep(250);
			// Dispose takes the same lock, so a disposal during the pause is seen here and the
			// method does nothing.
			lock (this) {
				// dispose called while sleeping.
				if (this.disposed) {
					return;
				}
				Log.LogInfo("MiTaiProxyClient", "Trying another available adapter.");
				// CheckForConnection can take this lock again inside
				// HandleLostTelephonyConnection. Monitor locks allow this because they are
				// re-entrant.
				CheckForConnection();
				if (this.connected) {
					this.Online = OnlineState.Online;
					this.connectionCheckerTimer.Start();
				}
			}
		}
		#endregion // Timer Event Handlers
		#region Properties

		/// <summary>
		/// Every read and write of online happens under the client lock, because it is used from
		/// the timer, monitor and async threads.
		/// </summary>
		private OnlineState Online {
			get {
				lock(this) {
					return online;
				}
			}
			set {
				lock(this) {
					online = value;
				}
			}
		}

		#endregion Properties

		private	readonly SwitchBase iSwitch;
		/// <summary>
		/// Handles the monitor's batched notifications; Changed is ignored. Connected only matters
		/// when the client is offline: it marks the client online, probes at once and restarts the
		/// checker. Disconnected only matters when the client is online: it goes offline if no
		/// adapter remains, or if the lost adapter is the softphone's best adapter. Exceptions are
		/// logged by message only.
		/// </summary>
		private void OnConnectivityChanged(object sender, ConnectivityState state, ArrayList adapters) {
			try {
				switch (state) {
					case ConnectivityState.Connected:
						if ( Online == OnlineState.Offline) {
							// Safe to index because the monitor raises a notification only with a
							// non-empty list.
							AdapterProperties properties = adapters[0] as AdapterProperties;
							if (properties != null) {
								Log.LogInfo("MiTaiProxyClient", "Going on line. " + properties.IP);
							}
							this.Online = OnlineState.Online;
							// Restart the connection attempts.
							CheckForConnection();
							this.connectionCheckerTimer.Start();
						}
						break;
					// The first test skips repeated Disconnected notifications once the client is
					// already offline.
					case ConnectivityState.Disconnected:
						if (this.Online == OnlineState.Offline) {
							return;
						}
						// Takes a fresh reading of all adapters. If none is connected, the client
						// goes fully offline.
						if (!this.m_networkMonitor.Online) {
							AdapterProperties properties = adapters[0] as AdapterProperties;
							if (properties != null) {
								Log.LogInfo("MiTaiProxyClient", "Going off line. " + properties.IP);
							}
							// stop the reconnect timer.
							lock (this.connectionCheckerTimer) {
								// The state change and the timer stop happen under one lock on the
								// timer.
								this.Online = OnlineState.Offline;
								this.connectionCheckerTimer.Stop();
							}
							HandleLostTelephonyConnection();
						}
						// Although, we may not have connectivity on this adapter,
						// The library can try another adapeter before the BestAdapter property
						// changes.
						else if(this.iSwitch.SoftPhone != null){
							// Some adapter is still up. Only an adapter whose IP equals the
							// softphone's best adapter IP causes a disconnect and a retry on
							// another adapter; if several removed adapters match, this happens
							// once for each.
							foreach(AdapterProperties properties in adapters) {
								// otherwise, check the disconnected adapter against the best adapater.
								if (properties.IP == this.iSwitch.SoftPhone.BestAdapterIP) {
									// stop the reconnect timer.
									Log.LogInfo("MiTaiProxyClient", "Going off line. " + properties.IP);
									lock (this.connectionCheckerTimer) {
										this.Online = OnlineState.Offline;
										this.connectionCheckerTimer.Stop();
									}
									// Marks the connection lost before TryAnotherAdapter is
									// scheduled. The retry then probes from the disconnected state
									// and restarts the timer if the service answers.
									HandleLostTelephonyConnection();
									// Each time we switch adapters, we should:
									// - check whether the telephony service is available on the connected adapter.
									// - need to verify that the client is the same, even if the service is available
									//	 on another one of the server's IPs.
									Events.FireAsync(new EventHandler(TryAnotherAdapter), this, EventArgs.Empty);
									// When we choose another adapter, try to reconnect. This is latent, so
									// use an asynch thread.
								}
							}
						}
						break;
				}
			}
			catch (Exception e) {
				// Only the message is logged, so the stack trace is lost.
				Log.LogError("MiTaiProxyClient", e.Message);
			}
		}
	}
}

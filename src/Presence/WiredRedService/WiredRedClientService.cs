/*
 * Keeps one client login to the presence server going for a given user and retries on a background
 * thread. ConnectWiredRed stores the user and calls ReconnectWiredRed, which starts
 * connectToWiredRedThread. That loop calls ConnectWiredRedImpl every 2 seconds until it succeeds,
 * the service shuts down, or the thread is aborted. Login results arrive through the
 * ConnectComplete handler, which records m_wiredRedLoggedIn and wakes the waiting attempt. A
 * disconnect or the offline service coming back online both lead back to ReconnectWiredRed, and
 * Initialize must run first because it finds OfflineService and hooks the events that drive this
 * cycle.
 */
using System;
using System.Collections.Specialized;
using System.Configuration;
using System.Text;
using System.Threading;
using SyriFen.Application;
using SyriFen.BootStrapper;
using SyriFen.Framework;
using SyriFen.Library;
using SyriFen.YA3;
using SyriFen.Text;
using App = SyriFen.Framework.App;

namespace SyriFen.Presence.WiredRedService
{
	/// <summary>
	/// Boots as a service after OfflineService; the constructor is private, so Instance is the only
	/// object of this type.
	/// </summary>
	[PrerequisiteAttribute("SyriFen.Framework.OfflineService")]
	[BootableAttribute(BootableType.Service)]
	public class WiredRedClientService : StandardService, IBootable
	{
		private static readonly object syncObj = new object();
		private static WiredRedClientService singletonInstance = null;
		private readonly WiredRedService m_wrs = WiredRedService.Instance;
		private Thread wrcThread;
		/// <summary>
		/// Set by m_wrs_ConnectComplete and awaited for up to 5 seconds by ConnectWiredRedImpl
		/// after each Login call; auto-reset, so each Set releases one wait.
		/// </summary>
		private readonly AutoResetEvent m_waitConnectWiredRed = new AutoResetEvent(false);
		private bool m_wiredRedLoggedIn;
		/// <summary>
		/// Set by Shutdown; it makes ConnectWiredRedImpl report success and the disconnect handler
		/// return at once, so no new login starts during teardown.
		/// </summary>
		private bool ignoreWiredRedDisconnect = false;

		/// <summary>
		/// Mirror of the OfflineService state, refreshed in Initialize and on every Change event;
		/// while it is false, ConnectWiredRedImpl fails without trying.
		/// </summary>
		private bool online = true;
		private OfflineService offlineService;

		private string UID;
		private string FirstName;
		private string MiddleName;
		private string LastName;
		/// <summary>
		/// Optional server override set by SetServer; null or empty means the address and port come
		/// from account info or config instead.
		/// </summary>
		private string serverIP;
		private string serverPort;

		#region [B]ootstrap
		private WiredRedClientService() {} //You lost your singleton privledge.
		string IBootable.ID {get {return "Wired Red Client Service";}}
		public void Initialize()
		{
			// Locking on Instance and checking started make a repeated Initialize call do nothing.
			lock(Instance)
			{
				if (!Instance.started)
				{
					App.ServiceRegistry.Add(this.GetType().FullName, Instance);
					Instance.started = true;

					// Throws when OfflineService is not registered, so that service must have
					// booted first.
					offlineService = App.ServiceRegistry.Lookup(typeof(OfflineService).FullName) as OfflineService;
					if (offlineService == null) throw new Exception("Could not find OfflineService.");

					online = !offlineService.GetOffline();
					offlineService.Change += new OfflineService.OfflineChanged(this.OnOfflineServiceChanged);

					m_wrs.Initialize();

					this.ConnectToEvents();
				}
			}
		}

		public void Shutdown()
		{
			lock(Instance)
			{
				if (Instance.started)
				{
					App.ServiceRegistry.Remove(this.GetType().FullName);
					Instance.started = false;

					offlineService.Change -= new OfflineService.OfflineChanged(this.OnOfflineServiceChanged);

					// Set before unhooking and disconnecting, so a Disconnected raised now, or a
					// running retry loop, does not start another login.
					this.ignoreWiredRedDisconnect = true;
					m_wrs.CommsError -= new CommsErrorHandler(m_wrs_CommsError);
					m_wrs.Disconnected -= new DisconnectedHandler(this.m_wrs_Disconnected);
					m_wrs.ConnectComplete -= new ConnectCompleteHandler(this.m_wrs_ConnectComplete);

					m_wrs.Disconnect();
					m_wrs.Shutdown();
				}
			}
		}
		#endregion

		#region Properties
		public static WiredRedClientService Instance
		{
			get
			{
				lock(typeof(WiredRedClientService))
				{
					if (singletonInstance == null)
					{
						singletonInstance = new WiredRedClientService();
					}
					return singletonInstance;
				}
			}
		}

		public WiredRedService WiredRedService {get { return m_wrs; }}
		#endregion
		#region APIs
		public void SetServer(string ip, string port)
		{
			this.serverIP = ip;
			this.serverPort = port;
		}

		/// <summary>
		/// Connect to the WiredRed server
		/// </summary>
		/// <param name="theUid"></param>
		/// <param name="DPExtension"></param>
		/// <param name="SPExtension"></param>
		/// <param name="theFirstName"></param>
		/// <param name="theMiddleName"></param>
		/// <param name="theLastName"></param>
		public void ConnectWiredRed(string theUid, string DPExtension, string SPExtension, string theFirstName, string theMiddleName, string theLastName)
		{
			this.UID = theUid;
			this.FirstName = theFirstName;
			this.MiddleName = theMiddleName;
			this.LastName = theLastName;

			this.ReconnectWiredRed();
		}

		/// <summary>
		/// Join waits up to 10 seconds for a running login thread; if it is logged in by then,
		/// nothing changes, otherwise the thread is aborted and the service reset. A new background
		/// thread then starts, as it also does at once when no thread is alive. syncObj keeps two
		/// callers from starting threads at the same time.
		/// </summary>
		private void ReconnectWiredRed()
		{
			lock(syncObj)
			{
				if ((wrcThread != null) && wrcThread.IsAlive)
				{
					wrcThread.Join(TimeSpan.FromSeconds(10));

					//It's alive or it's logged in and we don't need to look further. Otherwise, we need to kill it and start fresh.
					if(m_wiredRedLoggedIn) return;

					wrcThread.Abort();
					m_wrs.ResetService();
				}

				//Else, start a new one
				wrcThread = new Thread(new ThreadStart(this.connectToWiredRedThread));
				wrcThread.IsBackground = true;
				wrcThread.Start();
			}
		}

		/// <summary>
		/// One login attempt, returning true without trying when already logged in or shutting
		/// down. Otherwise Login sends the resolved address, port and display name, and the method
		/// waits up to 5 seconds for m_wrs_ConnectComplete. Only a signal that arrives with
		/// m_wiredRedLoggedIn true counts as success.
		/// </summary>
		private bool ConnectWiredRedImpl()
		{
			if (!online) return false;

			if (this.ignoreWiredRedDisconnect || m_wiredRedLoggedIn)
				return true;

			Log.LogInfo("WiredRedClientService", "Connect to wired server ....");

			if(!m_wrs.Login(UID, this.getWiredRedIP(), this.getWiredRedPort(), GetSpacedName(FirstName, MiddleName, LastName)))
			{
				Log.LogError("YAClient", "Unable to login to presence server for UID: "+UID);
				return false;
			}

			if (!m_waitConnectWiredRed.WaitOne(5000, false))
			{
				Log.LogError("YAClient", "Timed out logging in to presence server for UID: "+UID);
				return false;
			}

			if(m_wiredRedLoggedIn)
			{
				Log.LogInfo("YAClient", "Successfully logged in to presence server");
				return true;
			}

			Log.LogError("YAClient", "Failed to login to presence server -- check UID in YA Settings database");
			return false;
		}

		/// <summary>
		/// Joins non-empty first and middle names with single spaces before the last name, e.g.
		/// "Ann", "", "Lee" gives "Ann Lee". First and middle names must not be null, and the last
		/// name is always appended.
		/// </summary>
		private static string GetSpacedName(string firstName, string middleName, string lastName)
		{
			StringBuilder sb = new StringBuilder();

			if (firstName.Length > 0)
			{
				sb.Append(firstName);
				sb.Append(" ");
			}

			if (middleName.Length > 0)
			{
				sb.Append(middleName);
				sb.Append(" ");
			}

			sb.Append(lastName);

			return sb.ToString();
		}

		private string getWiredRedIP()
		{
			//IP address set by the YAApplication.exe if we are the client.
			if (serverIP !=null && serverIP.Length > 0)
				return serverIP;

			const string defaultIP = "127.0.0.1";
			string wrIP = defaultIP;

			StoreService store = App.ServiceRegistry.Lookup(typeof(StoreService).FullName) as StoreService;
			IYAAccountInfo accountInfo = store["YALoginServiceProxy::YAAccountInfo"] as IYAAccountInfo;
			if (accountInfo != null && StringTools.NotNull(accountInfo.WRServerIP).Length > 0)
			{
				wrIP = accountInfo.WRServerIP;
			}
			else
			{
				NameValueCollection settings = ConfigurationManager.GetSection("YASettings") as NameValueCollection;
				if (settings == null)	return wrIP;

				wrIP = settings.Get("WiredRedServer_IP");
				if ((wrIP == null) || (wrIP.Length <= 0))
					wrIP = defaultIP;
			}

			return wrIP;
		}

		/// <summary>
		/// Follows the same priority as getWiredRedIP, and an account port of 0 counts as unset. A
		/// SetServer port goes straight to int.Parse. A missing section, an empty setting or config
		/// text that cannot be parsed, e.g. "abc", gives 35000.
		/// </summary>
		private int getWiredRedPort()
		{
			//Port set by the YAApplication.exe if we are the client.
			if (serverPort != null && serverPort.Length > 0)
				return int.Parse(serverPort);
			
			const int kDefPort = 35000;
			int wrPort = kDefPort;

			StoreService store = App.ServiceRegistry.Lookup(typeof(StoreService).FullName) as StoreService;
			IYAAccountInfo accountInfo = store["YALoginServiceProxy::YAAccountInfo"] as IYAAccountInfo;
			if (accountInfo != null && accountInfo.WRServerPort != 0)
			{
				wrPort = accountInfo.WRServerPort;
			}
			else
			{
				NameValueCollection settings = ConfigurationManager.GetSection("YASettings") as NameValueCollection;
				if (settings == null) return wrPort;
			
				string portS = settings.Get("WiredRedServer_Port");
				if ((portS == null) || (portS.Length <= 0)) portS = kDefPort.ToString();
                try
                {
                    wrPort = int.Parse(portS);
                }
                catch
                {
                    wrPort = kDefPort;
                }
            }

			return wrPort;
		}

		private void ConnectToEvents()
		{
			m_wrs.CommsError += new CommsErrorHandler(m_wrs_CommsError);
			m_wrs.Disconnected += new DisconnectedHandler(m_wrs_Disconnected);
			m_wrs.ConnectComplete += new ConnectCompleteHandler(m_wrs_ConnectComplete);
		}

		/// <summary>
		/// Runs on each offline-state change. Going online with a known user calls
		/// ReconnectWiredRed; going offline only records the state, which makes pending attempts
		/// fail.
		/// </summary>
		private void OnOfflineServiceChanged()
		{
			this.online = !offlineService.GetOffline();
			// Before ConnectWiredRed has given the user there is no one to log in yet.
			if (!online || UID == null) return;

			//If our connection is down, reconnect.
			this.ReconnectWiredRed();
		}
		#endregion

		/// <summary>
		/// Records the outcome before Set, so the waiting ConnectWiredRedImpl reads the result of
		/// this login.
		/// </summary>
		private void m_wrs_ConnectComplete(object sender, bool succeeded, string error)
		{
			m_wiredRedLoggedIn = succeeded;

			if (!succeeded)
				Log.LogError("YAClient", "Presence service login failed: "+error);
			m_waitConnectWiredRed.Set();
		}

		private static void m_wrs_CommsError(object sender, string message)
		{
			Log.LogWarning("YAClient", "Communication error with presence server: "+message);
		}

		/// <summary>
		/// Clears the login flag so the next attempt really logs in again; does nothing during
		/// shutdown.
		/// </summary>
		private void m_wrs_Disconnected(object sender)
		{
			if(ignoreWiredRedDisconnect) return;	

			m_wiredRedLoggedIn = false;

			Log.LogWarning("YAClient", "Disconnected from the presence server. Retrying connection every 5 minutes");	
			
			// A refused logon of the login thread disconnects too; that thread retries by itself.
			if ((wrcThread != null) && wrcThread.IsAlive) return;

			this.ReconnectWiredRed();
		}

		/// <summary>
		/// Body of the login thread, sleeping 2 seconds between failed attempts. The abort from
		/// ReconnectWiredRed is caught and reset so the thread ends quietly; any other exception is
		/// logged and ends the loop.
		/// </summary>
		private void connectToWiredRedThread()
		{
			try
			{
				while(!this.ConnectWiredRedImpl())
				{
					if (this.ignoreWiredRedDisconnect)
						break;

					Thread.Sleep(TimeSpan.FromSeconds(2));
				}
			}
			catch (ThreadAbortException)
			{
				Thread.ResetAbort();
			}
			catch (Exception ex)
			{
				Log.LogException("WiredRedClientService", ex);
			}
		}
	}
}

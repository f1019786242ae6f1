/*
 * Logs the server side into the presence server under a persistent service UID and keeps retrying
 * when the link drops. Initialize registers the service, hooks events and queues
 * ConnectToWiredRedThread on the thread pool. That loop calls ConnectWiredRed and waits up to 2
 * minutes after each failure. The ConnectComplete handler records the result and wakes the attempt
 * waiting in ConnectWiredRed. A disconnect while started queues a new loop unless one is already
 * tracked, and Shutdown wakes the loop and waits for it before shutting down m_wrs.
 */
using System;
using System.Collections.Specialized;
using System.Configuration;
using System.Threading;
using SyriFen.Application;
using SyriFen.BootStrapper;
using SyriFen.Framework;
using SyriFen.Library;
using App = SyriFen.Framework.App;

namespace SyriFen.Presence.WiredRedService
{
	[BootableAttribute(BootableType.Service)]
	[PrerequisiteAttribute("SyriFen.Framework.StoreService")]
	public class WiredRedServerService : StandardService, IBootable
	{
		private static WiredRedServerService singletonInstance = null;
		/// <summary>
		/// Together with m_wcbConnect, marks a loop queued by OnWrsDisconnected; the loop clears
		/// both when it ends.
		/// </summary>
		private bool m_bWiredRedConnectThread;
		private WaitCallback m_wcbConnect;
		private readonly WiredRedService m_wrs = WiredRedService.Instance;
		private readonly AutoResetEvent m_waitConnectWiredRed = new AutoResetEvent(false);
		private bool m_wiredRedLoggedIn;
		/// <summary>
		/// Interruptible sleep between login attempts; Shutdown sets it to wake the loop early.
		/// </summary>
		AutoResetEvent connectThreadSleep = new AutoResetEvent(false);
		/// <summary>
		/// Starts out set, so Shutdown does not block when no connect loop has ever run. It is reset
		/// when a loop is queued, and each loop sets it when it ends.
		/// </summary>
		ManualResetEvent connectThreadFinished = new ManualResetEvent(true);
		#region [B]ootstrap
		private WiredRedServerService() {} //You lost your singleton privledge.
		string IBootable.ID {get {return "Wired Red Server Service";}}
		public void Initialize()
		{
			lock(Instance)
			{
				if (!Instance.started)
				{
					App.ServiceRegistry.Add(this.GetType().FullName, Instance);
					Instance.started = true;
					m_wrs.Initialize();
					SubscribeToEvents(true);
					// Reset before queuing so that a later Shutdown waits for this loop.
					connectThreadFinished.Reset();
					ThreadPool.QueueUserWorkItem(new WaitCallback(ConnectToWiredRedThread));
				}
			}
		}

		public void Shutdown()
		{
			lock(Instance)
			{
				if (Instance.started)
				{
					SubscribeToEvents(false);
					App.ServiceRegistry.Remove(this.GetType().FullName);
					Instance.started = false;
					// Wakes a sleeping loop, which then sees started as false and exits. Waiting
					// on connectThreadFinished means m_wrs.Shutdown runs only after the loop is
					// done.
					connectThreadSleep.Set();
					connectThreadFinished.WaitOne();
					m_wrs.Shutdown();
				}
			}
		}
		#endregion

		#region Properties
		public static WiredRedServerService Instance
		{
			get
			{
				lock(typeof(WiredRedServerService))
				{
					if (singletonInstance == null)
					{
						singletonInstance = new WiredRedServerService();
					}
					return singletonInstance;
				}
			}
		}

		public WiredRedService WiredRedService {get { return m_wrs; }}
		#endregion

		#region Tools
		/// <summary>
		/// Reads WiredRedServer_Port from YAServerSettings; a missing section, an empty value or
		/// unparseable text gives 35000.
		/// </summary>
		private static int GetWiredRedPort()
		{
			const int kDefPort = 35000;
			int wrPort = kDefPort;

			NameValueCollection settings = ConfigurationManager.GetSection("YAServerSettings") as NameValueCollection;
			if (settings == null)	return wrPort;
			
			string portS = settings["WiredRedServer_Port"];
			if ((portS == null) || (portS.Length <= 0)) portS = kDefPort.ToString();
			try{wrPort = int.Parse(portS);}
			catch{wrPort = kDefPort;}

			return wrPort;
		}

		/// <summary>
		/// Defaults to the first address SyriFen.Networking.Dns returns for an empty name; a
		/// non-empty WiredRedServer_IP setting replaces it.
		/// </summary>
		private static string GetWiredRedIP()
		{
			string ip = SyriFen.Networking.Dns.GetIPAddressesByName(string.Empty)[0];
			
			NameValueCollection settings = ConfigurationManager.GetSection("YAServerSettings") as NameValueCollection;
			if (settings == null)	return ip;

			string wrIP = settings["WiredRedServer_IP"];
			if ((wrIP == null) || (wrIP.Length <= 0)) return ip;

			return wrIP;																					
		}

		/// <summary>
		/// Returns the stored PresenceServiceUID, or "" when the store cannot be found. A missing
		/// value, or one that is not exactly 38 characters, is replaced by a new m_wrs.CreateUID
		/// result and saved, so later runs reuse it.
		/// </summary>
		private string GetPresenceServiceUID() 
		{

			StoreService ss = null;
			try
			{
				ss = App.ServiceRegistry.Lookup(typeof(StoreService).FullName) as StoreService;
			}
			catch(Exception ex)
			{
				Log.LogError("WiredRedServerService", "Exception when looking up StoreService:\r\n" + ex.Message + "\r\n" + ex.StackTrace);
			}
			if (ss == null) 
			{
				Log.LogError("WiredRedServerService", "Could not find store service.");
				return "";
			}

			string uid = (string) ss["PresenceServiceUID"];

			// Create new presence service UID if it's missing or invalid
			if (uid == null || uid.Length != 38) 
			{
				uid = m_wrs.CreateUID();
				ss["PresenceServiceUID"] = uid;
			}

			return uid;
		}
		#endregion

		private void SubscribeToEvents(bool subscribe)
		{
			if (m_wrs == null) return;

			if (subscribe)
			{
				m_wrs.CommsError	+= new CommsErrorHandler(OnWrsCommsError);
				m_wrs.Disconnected	+= new DisconnectedHandler(this.OnWrsDisconnected);
				m_wrs.ConnectComplete+=new ConnectCompleteHandler(this.OnWrsConnectComplete);
			}
			else
			{
				m_wrs.CommsError	-= new CommsErrorHandler(OnWrsCommsError);
				m_wrs.Disconnected	-= new DisconnectedHandler(this.OnWrsDisconnected);
				m_wrs.ConnectComplete-=new ConnectCompleteHandler(this.OnWrsConnectComplete);
			}
		}

		/// <summary>
		/// One login attempt: Login with the configured address, port, stored UID and the localized
		/// rs_wired_red_server_service name, then a wait of up to 5 seconds for
		/// OnWrsConnectComplete. On success it turns on AutoStatus and requests status for all.
		/// </summary>
		private bool ConnectWiredRed()
		{
			m_wrs.SetStatusBlockRouting(true);

			string ip = WiredRedServerService.GetWiredRedIP();
			int port = WiredRedServerService.GetWiredRedPort();
			string uid = this.GetPresenceServiceUID();
			Log.LogInfo("WiredRedServerService", "Attempting to log in to presence server as: "+uid);
			if(!m_wrs.Login(uid, ip, port, LocalizationHelper.LoadString("rs_wired_red_server_service", ResourceHelper.GetResourceManager())))
			{
				Log.LogError("WiredRedServerService", "Unable to login to presence server");
				return false;
			}

			if (!m_waitConnectWiredRed.WaitOne(5000, false))
			{
				Log.LogError("WiredRedServerService", "Timed out logging in to presence server");
				return false;
			}

			if(m_wiredRedLoggedIn)
			{
				Log.LogInfo("WiredRedServerService", "Successfully logged in to presence server");
				m_wrs.AutoStatus = true;
				m_wrs.RequestStatusForAll();
				return true;
			}

			Log.LogError("WiredRedServerService", "Failed to login to presence server -- check username/password");
			return false;
		}

		#region Events
		private void ConnectToWiredRedThread(object ostate) 
		{
			// Clears any leftover wake signal so the first wait really sleeps.
			connectThreadSleep.Reset();
			Log.LogInfo("WiredRedServerService", "Trying presence login...");
			// Repeats while started and login fails, waiting 120000 ms (2 minutes) or until woken;
			// stops early if m_wrs reports Connected in the meantime.
			while(this.started && !ConnectWiredRed())
			{
				Log.LogInfo("WiredRedServerService", "Failed presence login.");
				connectThreadSleep.WaitOne(120000, false);
				if (m_wrs.Connected)
					break;
			}
			// Clearing these lets the next disconnect queue a new loop; setting
			// connectThreadFinished releases a waiting Shutdown.
			m_bWiredRedConnectThread = false;
			m_wcbConnect = null;
			connectThreadFinished.Set();
		}

		private void OnWrsConnectComplete(object sender, bool succeeded, string error)
		{
			m_wiredRedLoggedIn = succeeded;

			if (!succeeded)
				Log.LogError("WiredRedServerService", "presence login failed: "+error);
			m_waitConnectWiredRed.Set();
		}

		private static void OnWrsCommsError(object sender, string message)
		{
			Log.LogWarning("WiredRedServerService", "Communication error with presence server: "+message);
		}

		private void OnWrsDisconnected(object sender)
		{
			if (WiredRedServerService.Instance.started)
			{
				AppEventLogger.LogWarning("WiredRedServerService: Disconnected from the Presence Server. Retrying connection every 2 minutes.");
				Log.LogWarning("WiredRedServerService", "Disconnected from the presence server. Retrying connection every 2 minutes.");

				// Queues a loop only when none is tracked, so repeated disconnects do not stack
				// loops.
				if (!m_bWiredRedConnectThread && m_wcbConnect == null)
				{
					m_bWiredRedConnectThread = true;
					m_wcbConnect = new WaitCallback(ConnectToWiredRedThread);
					connectThreadFinished.Reset();
					ThreadPool.QueueUserWorkItem(m_wcbConnect);
				}
			}
		}
		#endregion
	}
}

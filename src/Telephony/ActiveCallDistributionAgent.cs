/*
 * Wraps one MiTAI line's ACD agent features: login, logout, make-busy, help requests, the work
 * timer, and monitoring of a single ACD group. Commands go through the inherited
 * InvokeMitaiOperation helpers, which log failures and return a success flag. Line events reach
 * HandleMitaiEvent, which turns them into agent events. Group events reach HandleAcdGroupEvent,
 * which fills a table of remote path names from DN to name. That table is loaded from and saved to
 * the StoreService under a key for each switch and extension whenever group monitoring starts or
 * stops.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Resources;
using System.Threading;
using Microsoft.Win32;
using SyriFen.Application;
using SyriFen.Framework;
using App = SyriFen.Framework.App;
using SyriFen.Library;
using SyriFen.Research.MiTaiClassLib;

namespace SyriFen.Telephony
{
	public class ActiveCallDistributionAgent : MitaiOperationInvoker, IActiveCallDistributionAgent, IActiveCallDistribution
	{
		#region Constants
		public const int ACDAgentFeature = 1100;
		internal const int ACDAgentBlockedFeature = 1101;
		#endregion
		
		#region Member Data
		/// <summary>
		/// Loaded lazily by RemotePath. If LoadString returns null, the next read tries again.
		/// </summary>
		static string remotePath;
		static readonly object sync = new object();
		
		Dictionary<string, string> lastRemotePathNameTable;
		/// <summary>
		/// Handle of the monitored ACD group. -1 means no group is monitored, and
		/// StopMonitoringACDGroup uses it as that test.
		/// </summary>
		int groupMonitor = -1;
		/// <summary>
		/// Starts as null and becomes string.Empty after a stop or a failed start, so those two
		/// states compare differently in StartMonitoringACDGroup.
		/// </summary>
		string acdGroupDN;
		readonly MitaiLine line;
		#endregion

		public static string RemotePath
		{
			get
			{
				lock (sync)
				{
					if (remotePath == null)
					{
						remotePath = LocalizationHelper.LoadString("acdremotepath", new ResourceManager("SyriFen.Telephony.Messages", Assembly.GetExecutingAssembly()));
					}
				}
				return remotePath;
			}
		}

		public event EventHandler<AcdEventRoutingRequestedEventArgs> StartRoutingRequested;
		public event EventHandler<AcdEventRoutingRequestedEventArgs> StopRoutingRequested;
		
		public ActiveCallDistributionAgent(MitaiLine line)
			: base(line.Mitai)
		{
			this.line = line;
			// Events for the line's own monitor are routed to HandleMitaiEvent from construction
			// on.
			line.EventPump.AddListener(Monitor, HandleMitaiEvent);
		}
		
		public int Monitor
		{
			get
			{
				return this.line.Monitor;
			}
		}
		
		public Dictionary<string, string> LastRemotePathNameTable
		{
			get
			{
				return lastRemotePathNameTable;
			}
		}
		
		public int GroupMonitor
		{
			get
			{
				return groupMonitor;
			}
		}
		
		public string AcdGroupDN
		{
			get
			{
				return acdGroupDN;
			}
		}
		
		#region Methods
		/// <summary>
		/// Logging in is SetACDState with the agent code. The result is true only when MiTAI
		/// returns S_OK.
		/// </summary>
		public bool ACDLogin(string agentCode)
		{
			return InvokeMitaiOperation<int,string>(Mitai.SetACDState, Monitor, agentCode);
		}
		
		public void ACDGetHelp(string sDN)
		{
			InvokeMitaiOperation<int,string>(Mitai.ACDGetHelp, Monitor, sDN);
		}
		
		public void ACDLogout()
		{
			// A null code logs the agent out. Group monitoring is stopped only if that call
			// succeeds.
			if (InvokeMitaiOperation<int,string>(Mitai.SetACDState, Monitor, null))
			{
				StopMonitoringACDGroup();
			}
		}
		
		public void ACDMakeBusy(int reason)
		{
			int hResult;
			// This calls MiTAI directly rather than through InvokeMitaiOperation, so a failure is
			// only logged and never reported to the caller.
			hResult = Mitai.SetACDMakeBusy(Monitor, reason, true);
			if (hResult != NativeMethods.S_OK )
			{
				Log.LogError("MitaiTelephonyService", "ACDMakeBusy failed " +Mitai.ErrorText(hResult));
			}
		}
		
		public void ACDCancelBusy()
		{
			int hResult;
			hResult = Mitai.SetACDMakeBusy(Monitor, 0, false);
			if (hResult != NativeMethods.S_OK)
			{
				Log.LogError("MitaiTelephonyService", "ACDCancelBusy failed " + Mitai.ErrorText(hResult));
			}
		}
		
		public string GetACDLogin()
		{
			string state = "";
			lock (this)
			{
				// If the call fails, the empty string set above is returned.
				InvokeMitaiOperation<int,string>(Mitai.GetACDLoginState, Monitor, ref state);
			}
			return state;
		}
		
		public bool GetACDBusy()
		{
			int busy = 0;
			InvokeMitaiOperation<int,int>(Mitai.GetACDBusyState, Monitor, ref busy);
			// A failed call leaves busy at 0, so failure reads as not busy.
			return busy > 0;
		}
		#endregion
		
		#region IACD Members
		public event EventHandler<FeatureEnabledStatusChangedEventArgs> ACDAgentLoginStatusChanged;
		public event EventHandler ACDAgentWorkTimerExpired;
		public event EventHandler<FeatureEnabledStatusChangedEventArgs> ACDAgentMakeBusyStatusChanged;
		#endregion
		
		public void CancelTimer()
		{
			InvokeMitaiOperation<int>(Mitai.CancelWorkTimer, Monitor);
		}
		
		/// <summary>
		/// Each switch and prime extension pair gets its own stored table, so agents on different
		/// lines do not share remote path names.
		/// </summary>
		private string ACDRemotePathNameTableKey
		{
			get
			{
				return "RemotePathNameTable-" + line.SwitchIP + "-" + line.PrimeExtension;
			}
		}
		
		public void StartMonitoringACDGroup(string acdGroupDN)
		{
			lock (this)
			{
				// Asking again for the group already monitored does nothing. Calling with null
				// before any group was started also does nothing, since the field is still null.
				if (acdGroupDN != this.acdGroupDN)
				{
					// The table is loaded only once per instance and then kept, and added to,
					// across later group changes.
					if (lastRemotePathNameTable == null)
					{
						if (App.ServiceRegistry.IsRegistered(typeof(StoreService).FullName))
						{
							StoreService store = (StoreService)App.ServiceRegistry.Lookup(typeof(StoreService).FullName);
							Dictionary<string, string> previousPathNameTable = (Dictionary<string, string>)store[ACDRemotePathNameTableKey];
							if (previousPathNameTable != null)
							{
								// A copy, so the stored table itself is never changed by the event
								// handler.
								lastRemotePathNameTable = new Dictionary<string, string>(previousPathNameTable);
							}
						}
						if (lastRemotePathNameTable == null)
						{
							lastRemotePathNameTable = new Dictionary<string, string>();
						}
					}
					// Saves the table and releases any previous group before the new one is added,
					// so at most one group is monitored at a time.
					StopMonitoringACDGroup();
					uint groupMonitor = 0;
					if (InvokeMitaiOperation<string, uint>(Mitai.AddMonitorACDGroup, acdGroupDN, ref groupMonitor))
					{
						this.groupMonitor = (int)groupMonitor;
						this.acdGroupDN = acdGroupDN;
						line.EventPump.AddListener(this.groupMonitor, HandleAcdGroupEvent);
						// Routing handlers are invoked directly, on the caller's thread, while the
						// lock on this instance is still held.
						OnStartRoutingRequested(new AcdEventRoutingRequestedEventArgs(line, this.groupMonitor, this.acdGroupDN));
					}
					else
					{
						this.groupMonitor = -1;
						this.acdGroupDN = string.Empty;
					}
				}
			}
		}
		
		void HandleAcdGroupEvent(MiTaiEvent2 me)
		{
			// Only remote-path-idle events that carry a device are recorded. A later event for the
			// same DN overwrites the earlier name.
			if ((me.EventCause == EventCause.ECRemotePathIdle) && (me.ACDRemotePathDevice != null))
			{
				LastRemotePathNameTable[me.ACDRemotePathDevice.DN] = me.ACDRemotePathDevice.NAME;
			}
		}
		
		protected virtual void OnStartRoutingRequested(AcdEventRoutingRequestedEventArgs e)
		{
			EventHandler<AcdEventRoutingRequestedEventArgs> handler = StartRoutingRequested;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		
		public void StopMonitoringACDGroup()
		{
			lock (this)
			{
				if (groupMonitor != -1)
				{
					// The table is saved before the monitor is stopped. The next
					// StartMonitoringACDGroup, on this or a new instance for the same line, can
					// then reload it.
					if ((lastRemotePathNameTable != null) && (App.ServiceRegistry.IsRegistered(typeof(StoreService).FullName)))
					{
						StoreService store = (StoreService)App.ServiceRegistry.Lookup(typeof(StoreService).FullName);
						store[ACDRemotePathNameTableKey] = lastRemotePathNameTable;
					}
					Mitai.StopMonitorACDGroup(groupMonitor);
					// The stop event carries the old handle and DN, because they are reset only
					// afterwards.
					OnStopRoutingRequested(new AcdEventRoutingRequestedEventArgs(line,groupMonitor,acdGroupDN));
					this.groupMonitor = -1;
					this.acdGroupDN = string.Empty;
				}
			}
		}
		
		void OnStopRoutingRequested(AcdEventRoutingRequestedEventArgs e)
		{
			EventHandler<AcdEventRoutingRequestedEventArgs> handler = StopRoutingRequested;
			if (handler != null)
			{
				handler(this, e);
			}
		}
		
		void HandleMitaiEvent(MiTaiEvent2 me)
		{
			// StatusChanged counts only for feature 1100 and BusyStatus only for the make-busy
			// feature. WorkTimerExpired is always raised, and other event types are ignored.
			switch (me.EventType)
			{
				case EventType.StatusChanged:
					if (me.EventFeature == ActiveCallDistributionAgent.ACDAgentFeature)
					{
						OnLoginStatusChanged(new FeatureEnabledStatusChangedEventArgs(MitaiCall.GetFeatureEnableStatus(me.State)));
					}
					break;
				case EventType.WorkTimerExpired:
					OnWorkTimerExpired(EventArgs.Empty);
					break;
				case EventType.BusyStatus:
					if (me.EventFeature == MiTaiEvent.FeatureMakeBusy)
					{
						OnMakeBusyStatusChanged(new FeatureEnabledStatusChangedEventArgs(MitaiCall.GetFeatureEnableStatus(me.State)));
					}
					break;
			}
		}
		
		protected internal virtual void OnLoginStatusChanged(FeatureEnabledStatusChangedEventArgs e)
		{
			EventHandler<FeatureEnabledStatusChangedEventArgs> handler = this.ACDAgentLoginStatusChanged;
			if (handler != null)
			{
				// Raised through the shared EventRaiser, an AsyncEventRaiser unless it has been
				// replaced, unlike the routing events, which are invoked inline.
				EventRaiser.RaiseEvent(handler, this, e);
			}
		}
		
		protected internal virtual void OnWorkTimerExpired(EventArgs e)
		{
			EventHandler handler = this.ACDAgentWorkTimerExpired;
			if (handler != null)
			{
				EventRaiser.RaiseEvent(handler, this, e);
			}
		}
		
		protected internal virtual void OnMakeBusyStatusChanged(FeatureEnabledStatusChangedEventArgs e)
		{
			EventHandler<FeatureEnabledStatusChangedEventArgs> handler = this.ACDAgentMakeBusyStatusChanged;
			if (handler != null)
			{
				EventRaiser.RaiseEvent(handler, this, e);
			}
		}
	}
}

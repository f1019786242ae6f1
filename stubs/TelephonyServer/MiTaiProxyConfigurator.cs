// Stand-in for the telephony server's configurator (SyriFen.Telephony.MiTai's IMiTaiProxyConfigurator): opens, refreshes
// and closes the connections to the phone systems, keeps the cache refresh settings the client
// sets, and tells the other sessions of a login when it logs in elsewhere.
using System;
using System.Collections;
using SyriFen.Telephony;
using SyriFen.Telephony.MiTai;

namespace Stubs.TelephonyServer
{
	public class MiTaiProxyConfigurator : MarshalByRefObject, IMiTaiProxyConfigurator
	{
		private readonly MiTAIdotNETRemoted remoted;
		private readonly DistributedEventSource events;
		private readonly Hashtable refreshSettings = Hashtable.Synchronized(new Hashtable());

		public MiTaiProxyConfigurator(MiTAIdotNETRemoted remoted, DistributedEventSource events)
		{
			this.remoted = remoted;
			this.events = events;
		}

		public void OpenPbxMonitor(string pbxIP)
		{
			remoted.OpenPbx(pbxIP);
		}

		public bool OpenPbxMonitor2(string pbxIP)
		{
			return remoted.OpenPbx(pbxIP) != null;
		}

		public void ClosePbxMonitor(string pbxIP)
		{
			remoted.ClosePbx(pbxIP);
		}

		public void RefreshPbxMonitor(string pbxIP)
		{
			remoted.OpenPbx(pbxIP);
		}

		public ArrayList GetCachedLineInfoForDevice(string pbxIP, string DN, out ArrayList initEvents)
		{
			throw new NotSupportedException("Use IMiTAIdotNETRemotedLite.GetLineInfoForDevice");
		}

		public void SetCachedLineInfoForDevice(string pbxIP, string DN, ArrayList info)
		{
			throw new NotSupportedException("Use IMiTAIdotNETRemotedLite.GetLineInfoForDevice");
		}

		/// <summary>The sessions of the login on other computers are told that it logged in here.</summary>
		public void Login(string loginName, string computerName, string pbxIP, string softphoneDN)
		{
			events.Signal(new MiTaiLogoutEvent(Globals.Events.GetLogoutEventName(loginName), loginName, computerName));
		}

		public void Logout(string loginName, string computerName, string pbxIP, string softphoneDN)
		{
		}

		public ISwitchCacheRefreshSettings GetPbxCacheRefreshSettings(string pbxIP)
		{
			return refreshSettings[pbxIP] as ISwitchCacheRefreshSettings ?? new SwitchCacheRefreshSettings();
		}

		public void SetPbxCacheRefreshSettings(string pbxIP, ISwitchCacheRefreshSettings settings)
		{
			refreshSettings[pbxIP] = settings;
		}

		public override object InitializeLifetimeService()
		{
			return null;
		}
	}
}

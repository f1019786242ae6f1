// Stand-in for the telephony server's remoted phone-system object (a subclass of SyriFen.Telephony.MiTai's
// MiTAIdotNETRemotedBase): one MiTaiClassLib MiTai per phone-system address, opened on first use. Each
// connection's events are read from its event queue on one thread and published, in the order
// the phone system sent them, as MiTaiProxyEventLite under the name the client subscribes to for
// the device (the ACD group name for group monitors). Monitor handles are the phone system's own.
using System;
using System.Collections;
using System.Threading;
using SyriFen.Research.MiTaiClassLib;
using SyriFen.Telephony;
using SyriFen.Telephony.MiTai;

namespace Stubs.TelephonyServer
{
	public class MiTAIdotNETRemoted : MiTAIdotNETRemotedBase
	{
		private readonly DistributedEventSource events;
		private readonly string token = Guid.NewGuid().ToString();
		private readonly Hashtable pbxs = new Hashtable();			// address -> MiTai
		private readonly Hashtable lineMonitors = new Hashtable();	// line monitor -> address + "/" + DN, one each time a client asks for the lines
		private readonly Hashtable monitorSet = new Hashtable();		// monitor -> its MonitorSet event

		public MiTAIdotNETRemoted(DistributedEventSource events)
		{
			this.events = events;
		}

		protected override IMiTAIdotNET GetPbx(string pbxIP)
		{
			return OpenPbx(pbxIP);
		}

		/// <summary>The connection to the phone system at the address, opened on first use; null if it cannot be opened.</summary>
		internal MiTai OpenPbx(string pbxIP)
		{
			lock (pbxs)
			{
				MiTai pbx = pbxs[pbxIP] as MiTai;
				if (pbx != null)
					return pbx;
				pbx = new MiTai();
				if (pbx.OpenPBX2(pbxIP, null) != 0)
					return null;
				pbxs[pbxIP] = pbx;
				pbx.Disconnected += delegate { events.Signal(new MiTaiProxyEventLite(Globals.Events.GetPbxDisconnectedEventName(pbxIP), null, -1)); };
				pbx.Reconnected += delegate { events.Signal(new MiTaiProxyEventLite(Globals.Events.GetPbxConnectedEventName(pbxIP), null, -1)); };
				Thread publisher = new Thread(delegate() { Publish(pbxIP, pbx.SharedEventQueue); });
				publisher.IsBackground = true;
				publisher.Name = "Events of " + pbxIP;
				publisher.Start();
				return pbx;
			}
		}

		internal void ClosePbx(string pbxIP)
		{
			MiTai pbx;
			lock (pbxs)
			{
				pbx = pbxs[pbxIP] as MiTai;
				pbxs.Remove(pbxIP);
			}
			if (pbx != null)
			{
				pbx.ClosePBX();
				pbx.SharedEventQueue.Shutdown();
			}
		}

		protected override string GetPbxToken()
		{
			return token;
		}

		protected override int TranslateVirtualMonitor(string pbxIP, int monitorHandle)
		{
			return monitorHandle;
		}

		/// <summary>
		/// Monitors the device's one line (calls, and its features), after stopping the monitor an
		/// earlier client was given for it, and hands back the line and its MonitorSet event.
		/// </summary>
		protected override int GetLineInfoForDeviceLite(string pbxIP, string DN, ref ArrayList lineInfo, ref ArrayList initEvents)
		{
			MiTai pbx = OpenPbx(pbxIP);
			if (pbx == null)
				return 1225;
			uint hMon = 0;
			int ret = pbx.AddMonitorA(DN, ref hMon);
			if (ret == 0)
				ret = pbx.AddFeatureMonitor((int)hMon);
			if (ret != 0)
				return ret;
			lock (lineMonitors)
				lineMonitors[(int)hMon] = pbxIP + "/" + DN;
			LineCreateParams line = new LineCreateParams();
			line.LINE_DN = DN;
			line.LINE_SWITCHIP = pbxIP;
			line.LINE_MONITOR = (int)hMon;
			lineInfo = new ArrayList();
			lineInfo.Add(line);
			initEvents = new ArrayList();
			lock (monitorSet)
			{
				DateTime until = DateTime.Now.AddSeconds(5);
				while (!monitorSet.ContainsKey(hMon) && DateTime.Now < until)
					Monitor.Wait(monitorSet, 100);
				initEvents.Add(monitorSet[hMon]);
				monitorSet.Remove(hMon);
			}
			return 0;
		}

		private void Publish(string pbxIP, SharedQueue queue)
		{
			MiTaiEvent2 e;
			while ((e = queue.Dequeue()) != null)
			{
				if (e.EventType == MiTaiEvent.EventMonitorSet)
				{
					lock (monitorSet)
					{
						monitorSet[e.MonitorHandle] = e;
						Monitor.PulseAll(monitorSet);
					}
					continue;
				}
				bool line;
				lock (lineMonitors)
					line = lineMonitors.ContainsKey((int)e.MonitorHandle);
				string name = line
					? Globals.Events.GetStatusChangedEventNameLite(pbxIP, e.ThisDeviceNumber)
					: Globals.Events.GetStatusChangedEventName2(pbxIP, e.ThisDeviceNumber);
				events.Signal(new MiTaiProxyEventLite(name, e, (int)e.MonitorHandle));
			}
		}

		public override object InitializeLifetimeService()
		{
			return null;
		}
	}
}

#region Using directives

using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Diagnostics;

#endregion

namespace SyriFen.Research.MiTaiClassLib
{
	public unsafe partial class MiTai
	{
		#region Initialization functions

		/// <summary>
		/// Opens the switch at pbxIP from the network adapter the finder picks for it (none given:
		/// the switch library chooses). The address and finder are kept for Reconnect.
		/// </summary>
		unsafe virtual public int OpenPBX2(string pbxIP, BestAdapterFinderDelegate bestAdapterFinder)
		{
			try
			{
				if (pbxIP == null || pbxIP.Length == 0)
					return 1279;
				m_nsPBXIP = pbxIP;
				m_bestAdapterFinder = bestAdapterFinder;
				int ret = m_commStatus.Initialize();
				if (0 != ret)
					return ret;
				string adapter = bestAdapterFinder != null ? bestAdapterFinder(pbxIP) : null;
				NetString ip = new NetString(pbxIP);
				NetString localIP = new NetString(adapter);
				uint* hPBX = null;
				ret = Module1.SXOpenPBX(2001, ip.ToAnsiString(), 2002, localIP.ToAnsiString(), 2048, &hPBX, 0);
				if (0 == ret)
				{
					m_hPBX = hPBX;
					m_commStatus.AddItem(new IntPtr(hPBX), this);
					m_state = STATE_CONNECTED;
				}
				return ret;
			}
			catch (Exception e)
			{
				Debug.WriteLine(e.ToString());
				return 1215;
			}
		}

		unsafe virtual public int ClosePBX()
		{
			try
			{
				uint* pbx = m_hPBX;
				if (pbx == null)
					return 1225;
				m_hPBX = null;
				m_commStatus.RemoveItem(new IntPtr(pbx));
				m_state = STATE_DISCONNECTED;
				return Module1.SXClosePBX(2048, pbx, 0);
			}
			catch (Exception e)
			{
				Debug.WriteLine(e.ToString());
				return 1215;
			}
		}

		#endregion

		#region Monitor functions

		unsafe virtual public int AddMonitorA(string dn, ref uint hMon)
		{
			try
			{
				if (m_hPBX == null)
					return 1225;
				if (dn == null || dn.Length == 0)
					return 1291;
				NetString ns_dn = new NetString(dn);
				uint mon = 0;
				int ret = Module1.SXMonitorDevice(2048, m_hPBX, 2029, ns_dn.ToAnsiString(), 2044, &mon, 0);
				if (0 == ret)
					hMon = mon;
				return ret;
			}
			catch (Exception e)
			{
				Debug.WriteLine(e.ToString());
				return 1215;
			}
		}

		unsafe virtual public int AddMonitorKeyline(string primeDN, string keylineDN, ref uint hMon)
		{
			try
			{
				if (m_hPBX == null)
					return 1225;
				if (primeDN == null || primeDN.Length == 0 || keylineDN == null || keylineDN.Length == 0)
					return 1291;
				NetString ns_prime = new NetString(primeDN);
				NetString ns_keyline = new NetString(keylineDN);
				uint mon = 0;
				int ret = Module1.SXMonitorDevice(2048, m_hPBX, 2029, ns_keyline.ToAnsiString(), 2008, ns_prime.ToAnsiString(), 2044, &mon, 0);
				if (0 == ret)
					hMon = mon;
				return ret;
			}
			catch (Exception e)
			{
				Debug.WriteLine(e.ToString());
				return 1215;
			}
		}

		unsafe virtual public int AddMonitorTrunk(int trunkNumber, ref uint monitorObject)
		{
			try
			{
				if (m_hPBX == null)
					return 1225;
				uint mon = 0;
				int ret = Module1.SXMonitorDevice(2048, m_hPBX, 2009, trunkNumber, 2044, &mon, 0);
				if (0 == ret)
					monitorObject = mon;
				return ret;
			}
			catch (Exception e)
			{
				Debug.WriteLine(e.ToString());
				return 1215;
			}
		}

		unsafe virtual public int AddMonitorACDGroup(string acdGroupDN, ref uint pmonitorObject)
		{
			try
			{
				if (m_hPBX == null)
					return 1225;
				if (acdGroupDN == null || acdGroupDN.Length == 0)
					return 1291;
				NetString ns_dn = new NetString(acdGroupDN);
				uint mon = 0;
				int ret = Module1.SXMonitorDevice(2048, m_hPBX, 2029, ns_dn.ToAnsiString(), 2011, 1, 2044, &mon, 0);
				if (0 == ret)
					pmonitorObject = mon;
				return ret;
			}
			catch (Exception e)
			{
				Debug.WriteLine(e.ToString());
				return 1215;
			}
		}

		unsafe virtual public int AddMonitorGroupMember(int hMon, int group_member, ref uint memberMonitor)
		{
			try
			{
				if (m_hPBX == null)
					return 1225;
				if (hMon == 0)
					return 1227;
				uint mon = 0;
				int ret = Module1.SXMonitorDevice(2048, m_hPBX, 2042, hMon, 2010, group_member, 2044, &mon, 0);
				if (0 == ret)
					memberMonitor = mon;
				return ret;
			}
			catch (Exception e)
			{
				Debug.WriteLine(e.ToString());
				return 1215;
			}
		}

		#endregion

		#region Device information

		/// <summary>
		/// Fills pLineInfo for the number: its line type and number of members. IS_VALID is false
		/// when the switch does not know the number.
		/// </summary>
		unsafe virtual public int GetLineInformation(string dn, ref LineInformation pLineInfo)
		{
			try
			{
				if (dn == null || dn.Length == 0)
					return 1291;
				if (m_hPBX == null)
					return 1225;
				if (pLineInfo == null)
					pLineInfo = new LineInformation();
				NetString ns_dn = new NetString(dn);
				int type = 0;
				int members = 0;
				int ret = Module1.SXQueryDeviceFeature(2048, m_hPBX, 2029, ns_dn.ToAnsiString(), 2019, &type, 2020, &members, 0);
				pLineInfo.IS_VALID = (0 == ret);
				pLineInfo.DN = dn;
				pLineInfo.LINE_NAME = "";
				if (0 == ret)
				{
					pLineInfo.LINE_TYPE = type;
					pLineInfo.NUM_MEMBERS = members;
				}
				return ret;
			}
			catch (Exception e)
			{
				Debug.WriteLine(e.ToString());
				return 1215;
			}
		}

		/// <summary>
		/// One LineInformation per line of the prime number; a voice set has the one line.
		/// </summary>
		unsafe virtual public int TranslateAll(string primeDN, ref ArrayList pLineInfo)
		{
			LineInformation li = null;
			int ret = GetLineInformation(primeDN, ref li);
			if (0 == ret)
			{
				pLineInfo = new ArrayList();
				pLineInfo.Add(li);
			}
			return ret;
		}

		#endregion

		#region Feature state functions

		unsafe private int QueryFeature(int hMon, string dn, int feature, ref int value)
		{
			try
			{
				uint* pbx = m_hPBX;
				if (dn == null && hMon == 0)
					return 1227;
				if (dn != null && dn.Length == 0)
					return 1291;
				if (pbx == null)
					return 1225;
				int v = 0;
				int ret;
				if (dn == null)
					ret = Module1.SXQueryDeviceFeature(2048, pbx, 2042, hMon, feature, &v, 0);
				else
				{
					NetString ns_dn = new NetString(dn);
					ret = Module1.SXQueryDeviceFeature(2048, pbx, 2029, ns_dn.ToAnsiString(), feature, &v, 0);
				}
				if (0 == ret)
					value = v;
				return ret;
			}
			catch (Exception e)
			{
				Debug.WriteLine(e.ToString());
				return 1215;
			}
		}

		unsafe private int QueryFeature(int hMon, string dn, int feature, ref string text, ref bool set)
		{
			try
			{
				uint* pbx = m_hPBX;
				if (dn == null && hMon == 0)
					return 1227;
				if (dn != null && dn.Length == 0)
					return 1291;
				if (pbx == null)
					return 1225;
				int v = 0;
				sbyte* cp = null;
				int ret;
				if (dn == null)
					ret = Module1.SXQueryDeviceFeature(2048, pbx, 2042, hMon, feature, &v, &cp, 0);
				else
				{
					NetString ns_dn = new NetString(dn);
					ret = Module1.SXQueryDeviceFeature(2048, pbx, 2029, ns_dn.ToAnsiString(), feature, &v, &cp, 0);
				}
				if (0 == ret)
				{
					set = (0 != v);
					text = new NetString(cp).ToManagedString();
				}
				return ret;
			}
			catch (Exception e)
			{
				Debug.WriteLine(e.ToString());
				return 1215;
			}
		}

		unsafe private int GetCallForward(int hMon, string dn,
			ref string unconditional, ref bool unconditionalSet,
			ref string busyExternal, ref bool busyExternalSet,
			ref string busyInternal, ref bool busyInternalSet,
			ref string naExternal, ref bool naExternalSet,
			ref string naInternal, ref bool naInternalSet)
		{
			int ret = QueryFeature(hMon, dn, ForwardModes.GetForwardModeALWAYS, ref unconditional, ref unconditionalSet);
			if (0 == ret)
				ret = QueryFeature(hMon, dn, ForwardModes.GetForwardModeBEXT, ref busyExternal, ref busyExternalSet);
			if (0 == ret)
				ret = QueryFeature(hMon, dn, ForwardModes.GetForwardModeBINT, ref busyInternal, ref busyInternalSet);
			if (0 == ret)
				ret = QueryFeature(hMon, dn, ForwardModes.GetForwardModeNAEXT, ref naExternal, ref naExternalSet);
			if (0 == ret)
				ret = QueryFeature(hMon, dn, ForwardModes.GetForwardModeNAINT, ref naInternal, ref naInternalSet);
			return ret;
		}

		virtual public int GetCallForward(int hMon,
			ref string unconditional, ref bool unconditionalSet,
			ref string busyExternal, ref bool busyExternalSet,
			ref string busyInternal, ref bool busyInternalSet,
			ref string naExternal, ref bool naExternalSet,
			ref string naInternal, ref bool naInternalSet)
		{
			return GetCallForward(hMon, null, ref unconditional, ref unconditionalSet, ref busyExternal, ref busyExternalSet,
				ref busyInternal, ref busyInternalSet, ref naExternal, ref naExternalSet, ref naInternal, ref naInternalSet);
		}

		virtual public int GetCallForward(string primeDN,
			ref string unconditional, ref bool unconditionalSet,
			ref string busyExternal, ref bool busyExternalSet,
			ref string busyInternal, ref bool busyInternalSet,
			ref string naExternal, ref bool naExternalSet,
			ref string naInternal, ref bool naInternalSet)
		{
			if (primeDN == null)
				return 1291;
			return GetCallForward(0, primeDN, ref unconditional, ref unconditionalSet, ref busyExternal, ref busyExternalSet,
				ref busyInternal, ref busyInternalSet, ref naExternal, ref naExternalSet, ref naInternal, ref naInternalSet);
		}

		virtual public int GetDNDState(string dn, ref int bOn)
		{
			return dn == null ? 1291 : QueryFeature(0, dn, 2015, ref bOn);
		}

		virtual public int GetDNDState(int hMon, ref int bOn)
		{
			return QueryFeature(hMon, null, 2015, ref bOn);
		}

		virtual public int GetAutoAnswerState(string dn, ref int bOn)
		{
			return dn == null ? 1291 : QueryFeature(0, dn, 2004, ref bOn);
		}

		virtual public int GetAutoAnswerState(int hMon, ref int bOn)
		{
			return QueryFeature(hMon, null, 2004, ref bOn);
		}

		virtual public int GetMessageWaitingState(int hMon, ref int bOn)
		{
			return QueryFeature(hMon, null, 2016, ref bOn);
		}

		/// <summary>
		/// agent is the code the agent logged in with, empty when logged out.
		/// </summary>
		virtual public int GetACDLoginState(int hMon, ref string agent)
		{
			bool loggedIn = false;
			return QueryFeature(hMon, null, 2031, ref agent, ref loggedIn);
		}

		virtual public int GetACDBusyState(int hMon, ref int bOn)
		{
			return QueryFeature(hMon, null, 2003, ref bOn);
		}

		#endregion

		#region Internal functions

		/// <summary>
		/// Runs on the thread started by _HandleError: the link is marked down, Disconnected fires,
		/// and with auto-reconnect on the reconnect loop starts. Only one error is handled at a time.
		/// </summary>
		private void handleErrorThread()
		{
			if (m_errorLock.AquireLockNoWait())
			{
				try
				{
					_SetStateDisconnected();
					raise_Disconnected();
					if (m_bAutoReconn)
						_AutoReconnect();
				}
				finally
				{
					m_errorLock.Signal();
				}
			}
		}

		/// <summary>
		/// An event of the switch for one of this connection's monitors: it is queued on the
		/// SharedEventQueue and handed to the EventCallback.
		/// </summary>
		internal void OnSwitchEvent(SXEvent ev)
		{
			MiTaiEvent2 mte = new MiTaiEvent2((uint)ev.Monitor);
			mte.EventType = ev.Type;
			mte.State = ev.State;
			mte.EventCause = ev.Cause;
			mte.EventCallID = ev.CallID;
			mte.EventTime = ev.Time;
			mte.EventFeature = ev.Feature;
			mte.FeaturesAllowed = ev.FeaturesAllowed;
			mte.ThisDeviceNumber = ev.ThisDevice;
			mte.CallingDevice2 = ToDeviceInfo2(ev.CallingDevice);
			mte.CalledDevice2 = ToDeviceInfo2(ev.CalledDevice);
			mte.ConnectedDevice2 = ToDeviceInfo2(ev.ConnectedDevice);
			mte.OtherDevice2 = ToDeviceInfo2(ev.OtherDevice);
			mte.OriginalDestDevice2 = ToDeviceInfo2(ev.OriginalDestDevice);
			mte.TransferringDevice2 = ToDeviceInfo2(ev.TransferringDevice);
			mte.DroppedDevice2 = ToDeviceInfo2(ev.DroppedDevice);
			mte.ACDAgentGroup = ToDeviceInfo2(ev.AcdGroupDevice).ToDeviceInfo();
			ArrayList parties = new ArrayList();
			foreach (string dn in ev.Parties)
				parties.Add(ToDeviceInfo2(dn));
			mte.Parties2 = parties;
			mte.DialledDigits = ev.DialledDigits;
			m_sq.Enqueue(mte);
			MiTaiEventDelegate mted = m_mted;
			if (mted != null)
				mted(this, mte);
		}

		private static DeviceInfo2 ToDeviceInfo2(string dn)
		{
			DeviceInfo2 di = new DeviceInfo2();
			di.DN = dn;
			return di;
		}

		/// <summary>
		/// Closes the connection if it is open and stops the event queue. ReleaseResources calls it
		/// once, directly.
		/// </summary>
		protected void Finalize()
		{
			if (m_hPBX != null)
				ClosePBX();
			m_sq.Shutdown();
		}

		#endregion
	}
}

/*
 * Exposes PBX call control to remote callers as a MarshalByRefObject that implements two
 * interfaces explicitly, so its members can be reached only through an interface reference. Every
 * call names its switch by IP address. The subclass resolves that address to an IMiTAIdotNET
 * connection through GetPbx, and each method forwards its arguments and returns the library's
 * result unchanged. Full-interface members pass monitor handles straight through. Lite members
 * that take a monitor handle first map it through TranslateVirtualMonitor, except
 * StopMonitorACDGroup. Monitor-creating methods receive a uint handle from the library and hand it
 * back as int.
 */
using System;
using System.Collections;
using SyriFen.Research.MiTaiClassLib;
using SyriFen.DistributedEventService;

namespace SyriFen.Telephony.MiTai
{
	/// <summary>
	/// Holds no state of its own. A subclass decides how addresses map to connections, which string
	/// reports the switch version, how Lite handles translate and how device line info is gathered.
	/// </summary>
	public abstract class MiTAIdotNETRemotedBase : MarshalByRefObject, IMiTAIdotNETRemoted, IMiTAIdotNETRemotedLite
	{
        /// <summary>
        /// Called once per forwarded operation, and its result is dereferenced at once, so a null
        /// return shows up as a NullReferenceException in the calling method rather than as an
        /// error code.
        /// </summary>
        protected abstract IMiTAIdotNET GetPbx(string pbxIP);
        /// <summary>
        /// Feeds both GetSwitchVersion implementations; it is given no address, so this base
        /// reports the same string for every switch.
        /// </summary>
        protected abstract string GetPbxToken();
        /// <summary>
        /// Maps a handle supplied by a Lite caller to the handle passed to the library for that
        /// switch.
        /// </summary>
        protected abstract int TranslateVirtualMonitor(string pbxIP, int monitorHandle);
        /// <summary>
        /// Backs the Lite GetLineInfoForDevice directly; both lists are passed by ref, so the
        /// implementation may fill them or replace them.
        /// </summary>
        protected abstract int GetLineInfoForDeviceLite(string pbxIP, string DN, ref ArrayList lineInfo, ref ArrayList initEvents);

		/// <summary>
		/// Full-interface members hand the caller's handle to the library untouched, so callers
		/// here must already hold library handles, not ones meant for TranslateVirtualMonitor.
		/// </summary>
		int IMiTAIdotNETRemoted.AlternateCall(string pbxIP, int monitorHandle)
		{
			// The connection is looked up on every call and no reference to it is kept, so a
			// subclass may swap connections between calls.
			return GetPbx(pbxIP).AlternateCall(monitorHandle);
		}
		int IMiTAIdotNETRemoted.TransferCall(string pbxIP, int monitorHandle)
		{
			return GetPbx(pbxIP).TransferCall(monitorHandle);
		}
		int IMiTAIdotNETRemoted.SetCallMeBack(string pbxIP, int monitorHandle)
		{
			return GetPbx(pbxIP).SetCallMeBack(monitorHandle);
		}
		/// <summary>
		/// pbxIP only selects the connection; the version string itself comes from the library.
		/// </summary>
		string IMiTAIdotNETRemoted.GetMiTAIClientVersion(string pbxIP)
		{
			return GetPbx(pbxIP).GetMiTAIClientVersion();
		}
		int IMiTAIdotNETRemoted.RedirectCall(string pbxIP, int monitorHandle, string destDN)
		{
			return GetPbx(pbxIP).RedirectCall(monitorHandle, destDN);
		}
		/// <summary>
		/// Overloads addressed by DN or by monitor handle exist side by side; this one passes the
		/// DN, the next passes the handle.
		/// </summary>
		int IMiTAIdotNETRemoted.SetAutoAnswerState(string pbxIP, string dn, bool on)
		{
			return GetPbx(pbxIP).SetAutoAnswerState(dn, on);
		}
		int IMiTAIdotNETRemoted.SetAutoAnswerState(string pbxIP, int monitorHandle, bool on)
		{
			return GetPbx(pbxIP).SetAutoAnswerState(monitorHandle, on);
		}
		int IMiTAIdotNETRemoted.TradeCall(string pbxIP, int monitorHandle)
		{
			return GetPbx(pbxIP).TradeCall(monitorHandle);
		}
		/// <summary>
		/// The state comes back through the ref int; the return value carries the library's result
		/// code.
		/// </summary>
		int IMiTAIdotNETRemoted.GetDNDState(string pbxIP, string dn, ref int on)
		{
			return GetPbx(pbxIP).GetDNDState(dn, ref on);
		}
		int IMiTAIdotNETRemoted.GetDNDState(string pbxIP, int monitorHandle, ref int on)
		{
			return GetPbx(pbxIP).GetDNDState(monitorHandle, ref on);
		}
        /// <summary>
        /// Ignores pbxIP and never calls GetPbx, so an address that GetPbx cannot resolve does not
        /// fail here.
        /// </summary>
        string IMiTAIdotNETRemoted.GetSwitchVersion(string pbxIP)
        {
            return GetPbxToken();
        }
        /// <summary>
        /// The library fills or replaces the caller's ArrayList through ref; this layer does not
        /// inspect it.
        /// </summary>
        int IMiTAIdotNETRemoted.TranslateAll(string pbxIP, string primeDN, ref ArrayList pLineInfo)
        {
            return GetPbx(pbxIP).TranslateAll(primeDN, ref pLineInfo);
        }
        int IMiTAIdotNETRemoted.GetAutoAnswerState(string pbxIP, string dn, ref int on)
        {
            return GetPbx(pbxIP).GetAutoAnswerState(dn, ref on);
        }
        int IMiTAIdotNETRemoted.GetAutoAnswerState(string pbxIP, int monitorHandle, ref int on)
        {
            return GetPbx(pbxIP).GetAutoAnswerState(monitorHandle, ref on);
        }
        int IMiTAIdotNETRemoted.MakeConferenceCall(string pbxIP, int monitorHandle)
        {
            return GetPbx(pbxIP).MakeConferenceCall(monitorHandle);
        }
        int IMiTAIdotNETRemoted.HoldCall(string pbxIP, int monitorHandle)
        {
            return GetPbx(pbxIP).HoldCall(monitorHandle);
        }
        /// <summary>
        /// Takes a call monitor handle rather than a DN; the library's result is returned as is.
        /// </summary>
        int IMiTAIdotNETRemoted.AddFeatureMonitor(string pbxIP, int callMonitor)
        {
            return GetPbx(pbxIP).AddFeatureMonitor(callMonitor);
        }
        int IMiTAIdotNETRemoted.StopFeatureMonitor(string pbxIP, int callMonitor)
        {
            return GetPbx(pbxIP).StopFeatureMonitor(callMonitor);
        }
        /// <summary>
        /// Every forwarding target travels with its own bool flag, and all ten values reach the
        /// library in the same order they arrive.
        /// </summary>
        int IMiTAIdotNETRemoted.SetCallForward(string pbxIP, int monitorHandle, string unconditional, bool unconditionalSet, string busyExternal, bool busyExternalSet, string busyInternal, 
        	bool busyInternalSet, string naExternal, bool naExternalSet, string naInternal, bool naInternalSet)
        {
            return GetPbx(pbxIP).SetCallForward(monitorHandle, unconditional, unconditionalSet, busyExternal, busyExternalSet, busyInternal, busyInternalSet, naExternal, naExternalSet, naInternal, naInternalSet);
        }
        /// <summary>
        /// Same forwarding as the handle overload above, but the line is identified by its prime
        /// DN.
        /// </summary>
        int IMiTAIdotNETRemoted.SetCallForward(string pbxIP, string primeDN, string unconditional, bool unconditionalSet, string busyExternal, bool busyExternalSet, string busyInternal, bool busyInternalSet, string naExternal, bool naExternalSet, string naInternal, bool naInternalSet)
        {
            return GetPbx(pbxIP).SetCallForward(primeDN, unconditional, unconditionalSet, busyExternal, busyExternalSet, busyInternal, busyInternalSet, naExternal, naExternalSet, naInternal, naInternalSet);
        }
        /// <summary>
        /// All ten forwarding values are read back through ref parameters; only the int result is a
        /// return value.
        /// </summary>
        int IMiTAIdotNETRemoted.GetCallForward(string pbxIP, int monitorHandle, ref string unconditional, ref bool unconditionalSet, ref string busyExternal, ref bool busyExternalSet, 
        	ref string busyInternal, ref bool busyInternalSet, ref string naExternal, ref bool naExternalSet, ref string naInternal, ref bool naInternalSet)
        {
            return GetPbx(pbxIP).GetCallForward(monitorHandle, ref unconditional, ref unconditionalSet, ref busyExternal, ref busyExternalSet, ref busyInternal, 
				ref busyInternalSet, ref naExternal, ref naExternalSet, ref naInternal, ref naInternalSet);
        }
        int IMiTAIdotNETRemoted.GetCallForward(string pbxIP, string primeDN, ref string unconditional, ref bool unconditionalSet, ref string busyExternal, ref bool busyExternalSet, 
        	ref string busyInternal, ref bool busyInternalSet, ref string naExternal, ref bool naExternalSet, ref string naInternal, ref bool naInternalSet)
        {
            return GetPbx(pbxIP).GetCallForward(primeDN, ref unconditional, ref unconditionalSet, ref busyExternal, ref busyExternalSet, ref busyInternal, ref busyInternalSet, ref naExternal, ref naExternalSet, ref naInternal, ref naInternalSet);
        }
        int IMiTAIdotNETRemoted.IntrudeCall(string pbxIP, int monitorHandle)
        {
            return GetPbx(pbxIP).IntrudeCall(monitorHandle);
        }
        int IMiTAIdotNETRemoted.AnswerCall(string pbxIP, int monitorHandle)
        {
            return GetPbx(pbxIP).AnswerCall(monitorHandle);
        }
        int IMiTAIdotNETRemoted.ConsultationCall(string pbxIP, int monitorHandle, string destDN)
        {
            return GetPbx(pbxIP).ConsultationCall(monitorHandle, destDN);
        }
        int IMiTAIdotNETRemoted.MakeCall(string pbxIP, int monitorHandle, string destDN)
        {
            return GetPbx(pbxIP).MakeCall(monitorHandle, destDN);
        }
        int IMiTAIdotNETRemoted.OutpulseDigits(string pbxIP, int monitorHandle, string digits)
        {
            return GetPbx(pbxIP).OutpulseDigits(monitorHandle, digits);
        }
        int IMiTAIdotNETRemoted.SplitConferenceCall(string pbxIP, int monitorHandle)
        {
            return GetPbx(pbxIP).SplitConferenceCall(monitorHandle);
        }
        /// <summary>
        /// The call ID is a uint and is passed through without conversion, unlike monitor handles.
        /// </summary>
        int IMiTAIdotNETRemoted.ClearCallByID(string pbxIP, int monitorHandle, uint callID)
        {
            return GetPbx(pbxIP).ClearCallByID(monitorHandle, callID);
        }
        int IMiTAIdotNETRemoted.ClearCall(string pbxIP, int monitorHandle)
        {
            return GetPbx(pbxIP).ClearCall(monitorHandle);
        }
        /// <summary>
        /// lineInfo is filled through ref; the return is the library's result code.
        /// </summary>
        int IMiTAIdotNETRemoted.GetLineInformation(string pbxIP, string dn, ref LineInformation lineInfo)
        {
            return GetPbx(pbxIP).GetLineInformation(dn, ref lineInfo);
        }
        int IMiTAIdotNETRemoted.GetNumberOfLines(string pbxIP, int groupMonitor, ref int numLines)
        {
            return GetPbx(pbxIP).GetNumberOfLines(groupMonitor, ref numLines);
        }
        /// <summary>
        /// Turns a library result code into text using the named switch's connection, so GetPbx
        /// must resolve even when only error text is wanted.
        /// </summary>
        string IMiTAIdotNETRemoted.ErrorText(string pbxIP, int errorCode)
        {
            return GetPbx(pbxIP).ErrorText(errorCode);
        }
        int IMiTAIdotNETRemoted.CancelConsultationCall(string pbxIP, int monitorHandle)
        {
            return GetPbx(pbxIP).CancelConsultationCall(monitorHandle);
        }
        int IMiTAIdotNETRemoted.MakeCallWithAccountCode(string pbxIP, int monitorHandle, string destDN, string accountCode)
        {
            return GetPbx(pbxIP).MakeCallWithAccountCode(monitorHandle, destDN, accountCode);
        }
        int IMiTAIdotNETRemoted.GetDeviceType(string pbxIP, int monitorHandle, ref int devType)
        {
            return GetPbx(pbxIP).GetDeviceType(monitorHandle, ref devType);
        }
        int IMiTAIdotNETRemoted.SetDNDState(string pbxIP, string dn, bool on)
        {
            return GetPbx(pbxIP).SetDNDState(dn, on);
        }
        int IMiTAIdotNETRemoted.SetDNDState(string pbxIP, int monitorHandle, bool on)
        {
            return GetPbx(pbxIP).SetDNDState(monitorHandle, on);
        }
        int IMiTAIdotNETRemoted.StopMonitor(string pbxIP, int monitorHandle)
        {
            return GetPbx(pbxIP).StopMonitor(monitorHandle);
        }
        /// <summary>
        /// Both handle arrays go to the library as given, with no translation or filtering.
        /// </summary>
        int IMiTAIdotNETRemoted.StopAllMonitors(string pbxIP, int[] feaMonHandles, int[] monHandles)
        {
            return GetPbx(pbxIP).StopAllMonitors(feaMonHandles, monHandles);
        }
        int IMiTAIdotNETRemoted.GetMessageWaitingState(string pbxIP, int monitorHandle, ref int on)
        {
            return GetPbx(pbxIP).GetMessageWaitingState(monitorHandle, ref on);
        }
        /// <summary>
        /// The library writes the new handle into a uint, which is copied back with a cast to int;
        /// in the default unchecked context, values above int.MaxValue come out negative
        /// (4294967295 becomes -1). The copy happens whatever result code the library returns.
        /// </summary>
        int IMiTAIdotNETRemoted.AddMonitorGroupMember(string pbxIP, int groupMonitor, int groupMember, ref int monitorHandle)
        {
            // Starts at 0 because a ref argument must be assigned first; if the library leaves it
            // alone, the caller receives 0.
            uint newMonitorHandle = 0;
            int retVal = GetPbx(pbxIP).AddMonitorGroupMember(groupMonitor, groupMember, ref newMonitorHandle);
            monitorHandle = (int)newMonitorHandle;
            return retVal;
        }
        /// <summary>
        /// Same uint-to-int handle copy as AddMonitorGroupMember, for a keyline under a prime DN.
        /// </summary>
        int IMiTAIdotNETRemoted.AddMonitorKeyline(string pbxIP, string primeDN, string keylineDN, ref int monitorHandle)
        {
            uint newMonitorHandle = 0;
            int retVal = GetPbx(pbxIP).AddMonitorKeyline(primeDN, keylineDN, ref newMonitorHandle);
            monitorHandle = (int)newMonitorHandle;
            return retVal;
        }
        int IMiTAIdotNETRemoted.SetAccountCode(string pbxIP, int monitorHandle, string accountCode)
        {
            return GetPbx(pbxIP).SetAccountCode(monitorHandle, accountCode);
        }
        int IMiTAIdotNETRemoted.CamponCall(string pbxIP, int monitorHandle)
        {
            return GetPbx(pbxIP).CamponCall(monitorHandle);
        }
        int IMiTAIdotNETRemoted.RetrieveCall(string pbxIP, int monitorHandle)
        {
            return GetPbx(pbxIP).RetrieveCall(monitorHandle);
        }
        /// <summary>
        /// Same uint-to-int handle copy, keyed by trunk number.
        /// </summary>
        int IMiTAIdotNETRemoted.AddMonitorTrunk(string pbxIP, int trunkNumber, ref int monitorHandle)
        {
            uint newMonitorHandle = 0;
            int retVal = GetPbx(pbxIP).AddMonitorTrunk(trunkNumber, ref newMonitorHandle);
            monitorHandle = (int)newMonitorHandle;
            return retVal;
        }
        int IMiTAIdotNETRemoted.AddMonitor(string pbxIP, string dn, ref int monitorHandle)
        {
            uint newMonitorHandle = 0;
            // Forwards to the library's AddMonitorA; the handle is then copied to int as in the
            // other Add methods.
            int retVal = GetPbx(pbxIP).AddMonitorA(dn, ref newMonitorHandle);
            monitorHandle = (int)newMonitorHandle;
            return retVal;
        }
        /// <summary>
        /// The ACD members take the handle as hMon and, on this interface, forward it without
        /// translation.
        /// </summary>
        int IMiTAIdotNETRemoted.SetACDState(string pbxIP, int hMon, string code)
        {
            return GetPbx(pbxIP).SetACDState(hMon, code);
        }
        int IMiTAIdotNETRemoted.SetACDMakeBusy(string pbxIP, int hMon, int reason, bool busy)
        {
            return GetPbx(pbxIP).SetACDMakeBusy(hMon, reason, busy);
        }
        int IMiTAIdotNETRemoted.GetACDLoginState(string pbxIP, int hMon, ref string agent)
        {
            return GetPbx(pbxIP).GetACDLoginState(hMon, ref agent);
        }
        int IMiTAIdotNETRemoted.GetACDBusyState(string pbxIP, int hMon, ref int bOn)
        {
            return GetPbx(pbxIP).GetACDBusyState(hMon, ref bOn);
        }
        int IMiTAIdotNETRemoted.CancelWorkTimer(string pbxIP, int hMon)
        {
            return GetPbx(pbxIP).CancelWorkTimer(hMon);
        }
        int IMiTAIdotNETRemoted.ACDGetHelp(string pbxIP, int hMon, string superDN)
        {
            return GetPbx(pbxIP).ACDGetHelp(hMon, superDN);
        }
        /// <summary>
        /// The handle for the new ACD group monitor is copied to int the same way as the other Add
        /// methods.
        /// </summary>
        int IMiTAIdotNETRemoted.AddMonitorACDGroup(string pbxIP, string acdGroupDN, ref int monitorHandle)
        {
            uint newMonitorHandle = 0;
            int retVal = GetPbx(pbxIP).AddMonitorACDGroup(acdGroupDN, ref newMonitorHandle);
            monitorHandle = (int)newMonitorHandle;
            return retVal;
        }

        /// <summary>
        /// Lite members that need no monitor handle (error text, versions, line information)
        /// forward exactly like their full-interface twins.
        /// </summary>
        string IMiTAIdotNETRemotedLite.ErrorText(string pbxIP, int errorCode)
		{
			return GetPbx(pbxIP).ErrorText(errorCode);
        }
        string IMiTAIdotNETRemotedLite.GetMiTAIClientVersion(string pbxIP)
        {
            return GetPbx(pbxIP).GetMiTAIClientVersion();
        }
        string IMiTAIdotNETRemotedLite.GetSwitchVersion(string pbxIP)
        {
            return GetPbxToken();
        }
		int IMiTAIdotNETRemotedLite.GetLineInformation(string pbxIP, string dn, ref LineInformation lineInfo)
		{
			return GetPbx(pbxIP).GetLineInformation(dn, ref lineInfo);
		}
		/// <summary>
		/// Goes straight to the subclass, with no GetPbx call in this base.
		/// </summary>
		int IMiTAIdotNETRemotedLite.GetLineInfoForDevice(string pbxIP, string DN, ref ArrayList lineInfo, ref ArrayList initEvents)
		{
            return GetLineInfoForDeviceLite(pbxIP, DN, ref lineInfo, ref initEvents);
		}
		/// <summary>
		/// Translation runs before GetPbx, so TranslateVirtualMonitor sees the caller's raw handle
		/// and the library sees only the translated one; if translation throws, no library call is
		/// made.
		/// </summary>
		int IMiTAIdotNETRemotedLite.MakeCall(string pbxIP, int monitorHandle, string destDN)
		{
			int mon = TranslateVirtualMonitor(pbxIP, monitorHandle);
			return GetPbx(pbxIP).MakeCall(mon, destDN);
		}
		int IMiTAIdotNETRemotedLite.MakeCallWithAccountCode(string pbxIP, int monitorHandle, string destDN, string accountCode)
		{
			int mon = TranslateVirtualMonitor(pbxIP, monitorHandle);
			return GetPbx(pbxIP).MakeCallWithAccountCode(mon, destDN, accountCode);
		}
		int IMiTAIdotNETRemotedLite.AnswerCall(string pbxIP, int monitorHandle)
		{
			int mon = TranslateVirtualMonitor(pbxIP, monitorHandle);
			return GetPbx(pbxIP).AnswerCall(mon);
		}
		int IMiTAIdotNETRemotedLite.HoldCall(string pbxIP, int monitorHandle)
		{
			int mon = TranslateVirtualMonitor(pbxIP, monitorHandle);
			return GetPbx(pbxIP).HoldCall(mon);
		}
		int IMiTAIdotNETRemotedLite.RetrieveCall(string pbxIP, int monitorHandle)
		{
			int mon = TranslateVirtualMonitor(pbxIP, monitorHandle);
			return GetPbx(pbxIP).RetrieveCall(mon);
		}
		int IMiTAIdotNETRemotedLite.ClearCall(string pbxIP, int monitorHandle)
		{
			int mon = TranslateVirtualMonitor(pbxIP, monitorHandle);
			return GetPbx(pbxIP).ClearCall(mon);
		}
		int IMiTAIdotNETRemotedLite.ClearCallByID(string pbxIP, int monitorHandle, uint callID)
		{
			int mon = TranslateVirtualMonitor(pbxIP, monitorHandle);
			return GetPbx(pbxIP).ClearCallByID(mon, callID);
		}
		int IMiTAIdotNETRemotedLite.CamponCall(string pbxIP, int monitorHandle)
		{
			int mon = TranslateVirtualMonitor(pbxIP, monitorHandle);
			return GetPbx(pbxIP).CamponCall(mon);
		}
		int IMiTAIdotNETRemotedLite.RedirectCall(string pbxIP, int monitorHandle, string destDN)
		{
			int mon = TranslateVirtualMonitor(pbxIP, monitorHandle);
			return GetPbx(pbxIP).RedirectCall(mon, destDN);
		}
		int IMiTAIdotNETRemotedLite.ConsultationCall(string pbxIP, int monitorHandle, string destDN)
		{
			int mon = TranslateVirtualMonitor(pbxIP, monitorHandle);
			return GetPbx(pbxIP).ConsultationCall(mon, destDN);
		}
		int IMiTAIdotNETRemotedLite.MakeConferenceCall(string pbxIP, int monitorHandle)
		{
			int mon = TranslateVirtualMonitor(pbxIP, monitorHandle);
			return GetPbx(pbxIP).MakeConferenceCall(mon);
		}
		int IMiTAIdotNETRemotedLite.AlternateCall(string pbxIP, int monitorHandle)
		{
			int mon = TranslateVirtualMonitor(pbxIP, monitorHandle);
			return GetPbx(pbxIP).AlternateCall(mon);
		}
		int IMiTAIdotNETRemotedLite.TradeCall(string pbxIP, int monitorHandle)
		{
			int mon = TranslateVirtualMonitor(pbxIP, monitorHandle);
			return GetPbx(pbxIP).TradeCall(mon);
		}
		int IMiTAIdotNETRemotedLite.TransferCall(string pbxIP, int monitorHandle)
		{
			int mon = TranslateVirtualMonitor(pbxIP, monitorHandle);
			return GetPbx(pbxIP).TransferCall(mon);
		}
		int IMiTAIdotNETRemotedLite.SplitConferenceCall(string pbxIP, int monitorHandle)
		{
			int mon = TranslateVirtualMonitor(pbxIP, monitorHandle);
			return GetPbx(pbxIP).SplitConferenceCall(mon);
		}
		int IMiTAIdotNETRemotedLite.CancelConsultationCall(string pbxIP, int monitorHandle)
		{
			int mon = TranslateVirtualMonitor(pbxIP, monitorHandle);
			return GetPbx(pbxIP).CancelConsultationCall(mon);
		}
		int IMiTAIdotNETRemotedLite.OutpulseDigits(string pbxIP, int monitorHandle, string digits)
		{
			int mon = TranslateVirtualMonitor(pbxIP, monitorHandle);
			return GetPbx(pbxIP).OutpulseDigits(mon, digits);
		}
		int IMiTAIdotNETRemotedLite.IntrudeCall(string pbxIP, int monitorHandle)
		{
			int mon = TranslateVirtualMonitor(pbxIP, monitorHandle);
			return GetPbx(pbxIP).IntrudeCall(mon);
		}
		int IMiTAIdotNETRemotedLite.SetCallMeBack(string pbxIP, int monitorHandle)
		{
			int mon = TranslateVirtualMonitor(pbxIP, monitorHandle);
			return GetPbx(pbxIP).SetCallMeBack(mon);
		}
		int IMiTAIdotNETRemotedLite.SetAccountCode(string pbxIP, int monitorHandle, string accountCode)
		{
			int mon = TranslateVirtualMonitor(pbxIP, monitorHandle);
			return GetPbx(pbxIP).SetAccountCode(mon, accountCode);
		}
		/// <summary>
		/// This prime-DN overload has no handle, so nothing is translated; the handle overload
		/// below does translate.
		/// </summary>
		int IMiTAIdotNETRemotedLite.GetCallForward(string pbxIP, string primeDN, ref string unconditional, ref bool unconditionalSet, ref string busyExternal, ref bool busyExternalSet, 
			ref string busyInternal, ref bool busyInternalSet, ref string naExternal, ref bool naExternalSet, ref string naInternal, ref bool naInternalSet)
		{
			return GetPbx(pbxIP).GetCallForward(primeDN, ref unconditional, ref unconditionalSet, ref busyExternal, ref busyExternalSet, ref busyInternal, 
				ref busyInternalSet, ref naExternal, ref naExternalSet, ref naInternal, ref naInternalSet);
		}
		int IMiTAIdotNETRemotedLite.GetCallForward(string pbxIP, int monitorHandle, ref string unconditional, ref bool unconditionalSet, ref string busyExternal, 
			ref bool busyExternalSet, ref string busyInternal, ref bool busyInternalSet, ref string naExternal, ref bool naExternalSet, ref string naInternal, 
			ref bool naInternalSet)
		{
			int mon = TranslateVirtualMonitor(pbxIP, monitorHandle);
			return GetPbx(pbxIP).GetCallForward(mon, ref unconditional, ref unconditionalSet, ref busyExternal, ref busyExternalSet, ref busyInternal, 
				ref busyInternalSet, ref naExternal, ref naExternalSet, ref naInternal, ref naInternalSet);
		}
		int IMiTAIdotNETRemotedLite.SetCallForward(string pbxIP, string primeDN, string unconditional, bool unconditionalSet, string busyExternal, bool busyExternalSet, 
			string busyInternal, bool busyInternalSet, string naExternal, bool naExternalSet, string naInternal, bool naInternalSet)
		{
			return GetPbx(pbxIP).SetCallForward(primeDN, unconditional, unconditionalSet, busyExternal, busyExternalSet, busyInternal, busyInternalSet, naExternal, naExternalSet, 
				naInternal, naInternalSet);
		}
		int IMiTAIdotNETRemotedLite.SetCallForward(string pbxIP, int monitorHandle, string unconditional, bool unconditionalSet, string busyExternal, bool busyExternalSet, 
			string busyInternal, bool busyInternalSet, string naExternal, bool naExternalSet, string naInternal, bool naInternalSet)
		{
			int mon = TranslateVirtualMonitor(pbxIP, monitorHandle);
			return GetPbx(pbxIP).SetCallForward(mon, unconditional, unconditionalSet, busyExternal, busyExternalSet, busyInternal, busyInternalSet, naExternal, naExternalSet, naInternal, naInternalSet);
		}
		int IMiTAIdotNETRemotedLite.GetDNDState(string pbxIP, int monitorHandle, ref int on)
		{
			int mon = TranslateVirtualMonitor(pbxIP, monitorHandle);
			return GetPbx(pbxIP).GetDNDState(mon, ref on);
		}
		/// <summary>
		/// DN-addressed overloads skip translation because no monitor handle is involved.
		/// </summary>
		int IMiTAIdotNETRemotedLite.GetDNDState(string pbxIP, string dn, ref int on)
		{
			return GetPbx(pbxIP).GetDNDState(dn, ref on);
		}
		int IMiTAIdotNETRemotedLite.SetDNDState(string pbxIP, int monitorHandle, bool on)
		{
			int mon = TranslateVirtualMonitor(pbxIP, monitorHandle);
			return GetPbx(pbxIP).SetDNDState(mon, on);
		}
		int IMiTAIdotNETRemotedLite.SetDNDState(string pbxIP, string dn, bool on)
		{
			return GetPbx(pbxIP).SetDNDState(dn, on);
		}
		int IMiTAIdotNETRemotedLite.GetAutoAnswerState(string pbxIP, int monitorHandle, ref int on)
		{
			int mon = TranslateVirtualMonitor(pbxIP, monitorHandle);
			return GetPbx(pbxIP).GetAutoAnswerState(mon, ref on);
		}
		int IMiTAIdotNETRemotedLite.GetAutoAnswerState(string pbxIP, string dn, ref int on)
		{
			return GetPbx(pbxIP).GetAutoAnswerState(dn, ref on);
		}
		int IMiTAIdotNETRemotedLite.SetAutoAnswerState(string pbxIP, int monitorHandle, bool on)
		{
			int mon = TranslateVirtualMonitor(pbxIP, monitorHandle);
			return GetPbx(pbxIP).SetAutoAnswerState(mon, on);
		}
		int IMiTAIdotNETRemotedLite.SetAutoAnswerState(string pbxIP, string dn, bool on)
		{
			return GetPbx(pbxIP).SetAutoAnswerState(dn, on);
		}
		int IMiTAIdotNETRemotedLite.GetMessageWaitingState(string pbxIP, int monitorHandle, ref int on)
		{
			int mon = TranslateVirtualMonitor(pbxIP, monitorHandle);
			return GetPbx(pbxIP).GetMessageWaitingState(mon, ref on);
		}
		/// <summary>
		/// The ACD members on this interface translate hMon the same way the call-control members
		/// do.
		/// </summary>
		int IMiTAIdotNETRemotedLite.SetACDState(string pbxIP, int hMon, string code)
		{
			int mon = TranslateVirtualMonitor(pbxIP, hMon);
			return GetPbx(pbxIP).SetACDState(mon, code);
		}
		int IMiTAIdotNETRemotedLite.SetACDMakeBusy(string pbxIP, int hMon, int reason, bool busy)
		{
			int mon = TranslateVirtualMonitor(pbxIP, hMon);
			return GetPbx(pbxIP).SetACDMakeBusy(mon, reason, busy);
		}
		int IMiTAIdotNETRemotedLite.GetACDLoginState(string pbxIP, int hMon, ref string agent)
		{
			int mon = TranslateVirtualMonitor(pbxIP, hMon);
			return GetPbx(pbxIP).GetACDLoginState(mon, ref agent);
		}
		int IMiTAIdotNETRemotedLite.GetACDBusyState(string pbxIP, int hMon, ref int bOn)
		{
			int mon = TranslateVirtualMonitor(pbxIP, hMon);
			return GetPbx(pbxIP).GetACDBusyState(mon, ref bOn);
		}
		int IMiTAIdotNETRemotedLite.CancelWorkTimer(string pbxIP, int hMon)
		{
			int mon = TranslateVirtualMonitor(pbxIP, hMon);
			return GetPbx(pbxIP).CancelWorkTimer(mon);
		}
		int IMiTAIdotNETRemotedLite.ACDGetHelp(string pbxIP, int hMon, string superDN)
		{
			int mon = TranslateVirtualMonitor(pbxIP, hMon);
			return GetPbx(pbxIP).ACDGetHelp(mon, superDN);
        }
        /// <summary>
        /// Unlike the other Lite handle methods, the handle returned here is the library's own,
        /// cast to int, and is not passed through TranslateVirtualMonitor.
        /// </summary>
        int IMiTAIdotNETRemotedLite.AddMonitorACDGroup(string pbxIP, String acdGroupDN, ref int monitorHandle)
        {
            uint newMonitorHandle = 0;
            int retVal = GetPbx(pbxIP).AddMonitorACDGroup(acdGroupDN, ref newMonitorHandle);
            monitorHandle = (int)newMonitorHandle;
            return retVal;
        }
        /// <summary>
        /// Calls the full interface's StopMonitor through a cast, because explicit implementations
        /// cannot be called on this directly. The handle is not translated, which matches
        /// AddMonitorACDGroup above returning untranslated library handles.
        /// </summary>
        int IMiTAIdotNETRemotedLite.StopMonitorACDGroup(string pbxIP, int monitorHandle)
        {
            return ((IMiTAIdotNETRemoted)this).StopMonitor(pbxIP, monitorHandle);
        }
	}
}

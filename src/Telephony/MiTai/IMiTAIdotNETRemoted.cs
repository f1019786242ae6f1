/*
 * Declares a call-control API where every method names its target switch by a pbxIP string as the
 * first argument, so one implementation can serve several switches. Apart from ErrorText and the
 * two version getters, which return strings, each method returns an int. ErrorText turns an int
 * error code into text for a given switch. Monitor handles tie the methods together: the
 * AddMonitor variants write a handle into a ref argument, the call, forwarding, DND, auto-answer
 * and ACD methods take an int handle, and StopMonitor and StopAllMonitors take handles back as
 * input.
 */
using System.Collections;
using SyriFen.Research.MiTaiClassLib;

namespace SyriFen.Telephony.MiTai
{
	/// <summary>
	/// Unlike IMiTAIdotNETRemotedLite, this set has the general monitor management calls, but no
	/// GetLineInfoForDevice or StopMonitorACDGroup.
	/// </summary>
	public interface IMiTAIdotNETRemoted
	{
		string ErrorText(string pbxIP, int errorCode);
		string GetMiTAIClientVersion(string pbxIP);
		string GetSwitchVersion(string pbxIP);
		/// <summary>
		/// Fills a caller-supplied ArrayList by ref for one prime DN; the list is untyped, so
		/// callers must cast each entry.
		/// </summary>
		int TranslateAll(string pbxIP, string primeDN, ref ArrayList pLineInfo);
		int GetNumberOfLines(string pbxIP, int groupMonitor, ref int numLines);
		int GetDeviceType(string pbxIP, int monitorHandle, ref int devType);
		/// <summary>
		/// Takes an existing call monitor handle and, unlike the AddMonitor methods, writes no new
		/// handle back.
		/// </summary>
		int AddFeatureMonitor(string pbxIP, int callMonitor);
		int StopFeatureMonitor(string pbxIP, int callMonitor);
		/// <summary>
		/// Starts from an existing group monitor handle plus a groupMember value, and writes the
		/// new handle into monitorHandle.
		/// </summary>
		int AddMonitorGroupMember(string pbxIP, int groupMonitor, int groupMember, 
			ref int monitorHandle);
		int AddMonitor(string pbxIP, string dn, ref int monitorHandle);
		int AddMonitorKeyline(string pbxIP, string primeDN, string keylineDN, 
			ref int monitorHandle);
		int AddMonitorTrunk(string pbxIP, int trunkNumber, ref int monitorHandle);
		int GetLineInformation(string pbxIP, string dn, ref LineInformation lineInfo);
		int StopMonitor(string pbxIP, int monitorHandle);
		/// <summary>
		/// Feature monitor handles and ordinary monitor handles come in as two separate arrays, so
		/// the caller must keep the two kinds apart.
		/// </summary>
		int StopAllMonitors(string pbxIP, int[] feaMonHandles, int[] monHandles);
		int MakeCall(string pbxIP, int monitorHandle, string destDN);
		int MakeCallWithAccountCode(string pbxIP, int monitorHandle, string destDN, 
			string accountCode);
		int AnswerCall(string pbxIP, int monitorHandle);
		int HoldCall(string pbxIP, int monitorHandle);
		int RetrieveCall(string pbxIP, int monitorHandle);
		int ClearCall(string pbxIP, int monitorHandle);
		int ClearCallByID(string pbxIP, int monitorHandle, uint callID);
		int CamponCall(string pbxIP, int monitorHandle);
		int RedirectCall(string pbxIP, int monitorHandle, string destDN);
		int ConsultationCall(string pbxIP, int monitorHandle, string destDN);
		int MakeConferenceCall(string pbxIP, int monitorHandle);
		int AlternateCall(string pbxIP, int monitorHandle);
		int TradeCall(string pbxIP, int monitorHandle);
		int TransferCall(string pbxIP, int monitorHandle);
		int SplitConferenceCall(string pbxIP, int monitorHandle);
		int CancelConsultationCall(string pbxIP, int monitorHandle);
		int OutpulseDigits(string pbxIP, int monitorHandle, string digits);
		int IntrudeCall(string pbxIP, int monitorHandle);
		int SetCallMeBack(string pbxIP, int monitorHandle);
		int SetAccountCode(string pbxIP, int monitorHandle, string accountCode);
		/// <summary>
		/// Each forwarding overload addresses the line by prime DN or by monitor handle and carries
		/// five target/flag pairs: unconditional, busy external, busy internal, naExternal and
		/// naInternal. The Get forms return them through ref and the Set forms take them by value.
		/// </summary>
		int GetCallForward(string pbxIP, string primeDN, ref string unconditional, ref bool unconditionalSet, 
			ref string busyExternal, ref bool busyExternalSet, ref string busyInternal, ref bool busyInternalSet, 
			ref string naExternal, ref bool naExternalSet, ref string naInternal, ref bool naInternalSet);
		int GetCallForward(string pbxIP, int monitorHandle, ref string unconditional, ref bool unconditionalSet, 
			ref string busyExternal, ref bool busyExternalSet, ref string busyInternal, ref bool busyInternalSet, 
			ref string naExternal, ref bool naExternalSet, ref string naInternal, ref bool naInternalSet);
		int SetCallForward(string pbxIP, string primeDN, string unconditional, bool unconditionalSet, 
			string busyExternal, bool busyExternalSet, string busyInternal, bool busyInternalSet, 
			string naExternal, bool naExternalSet, string naInternal, bool naInternalSet);
		int SetCallForward(string pbxIP, int monitorHandle, string unconditional, bool unconditionalSet, 
			string busyExternal, bool busyExternalSet, string busyInternal, bool busyInternalSet, 
			string naExternal, bool naExternalSet, string naInternal, bool naInternalSet);
		int GetDNDState(string pbxIP, int monitorHandle, ref int on);
		int GetDNDState(string pbxIP, string dn, ref int on);
		int SetDNDState(string pbxIP, int monitorHandle, bool on);
		int SetDNDState(string pbxIP, string dn, bool on);
		int GetAutoAnswerState(string pbxIP, int monitorHandle, ref int on);
		int GetAutoAnswerState(string pbxIP, string dn, ref int on);
		int SetAutoAnswerState(string pbxIP, int monitorHandle, bool on);
		int SetAutoAnswerState(string pbxIP, string dn, bool on);
		int GetMessageWaitingState(string pbxIP, int monitorHandle, ref int on);
		int SetACDState(string pbxIP, int hMon, string code);
		int SetACDMakeBusy(string pbxIP, int hMon, int reason, bool busy);
		int GetACDLoginState(string pbxIP, int hMon, ref string agent);
		int GetACDBusyState(string pbxIP, int hMon, ref int bOn);
		int CancelWorkTimer(string pbxIP, int hMon);
		int ACDGetHelp(string pbxIP, int hMon, string superDN);
		/// <summary>
		/// The ACD group handle is written as an int here, whereas IMiTAIdotNETLite declares it as
		/// uint.
		/// </summary>
		int AddMonitorACDGroup(string pbxIP, string acdGroupDN, ref int monitorHandle);
	}
}

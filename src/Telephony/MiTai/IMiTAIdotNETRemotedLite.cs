/*
 * Mirrors IMiTAIdotNETLite in the pbxIP-first style of IMiTAIdotNETRemoted: each IMiTAIdotNETLite
 * method appears here with the switch's pbxIP string added as its first parameter. The only other
 * difference is that AddMonitorACDGroup writes its handle as an int rather than a uint. It leaves
 * out the general AddMonitor, StopMonitor and feature-monitor calls. Apart from
 * AddMonitorACDGroup, no method here writes out a monitor handle.
 */
using System.Collections;
using SyriFen.Research.MiTaiClassLib;

namespace SyriFen.Telephony.MiTai
{
	public interface IMiTAIdotNETRemotedLite
	{
		string ErrorText(string pbxIP, int errorCode);
		string GetMiTAIClientVersion(string pbxIP);
		string GetSwitchVersion(string pbxIP);
		int GetLineInformation(string pbxIP, string dn, ref LineInformation lineInfo);
		/// <summary>
		/// Fills two caller-owned ArrayLists by ref for the DN, one with line information and one
		/// with initEvents. Both are untyped, so their entries need casting.
		/// </summary>
		int GetLineInfoForDevice(string pbxIP, string DN, ref ArrayList lineInfo, ref ArrayList initEvents);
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
		/// <summary>
		/// The DND and auto-answer getters report state as a ref int, while the matching setters
		/// take a bool.
		/// </summary>
		int GetDNDState(string pbxIP, int monitorHandle, ref int on);
		int GetDNDState(string pbxIP, string dn, ref int on);
		int SetDNDState(string pbxIP, int monitorHandle, bool on);
		int SetDNDState(string pbxIP, string dn, bool on);
		int GetAutoAnswerState(string pbxIP, int monitorHandle, ref int on);
		int GetAutoAnswerState(string pbxIP, string dn, ref int on);
		int SetAutoAnswerState(string pbxIP, int monitorHandle, bool on);
		int SetAutoAnswerState(string pbxIP, string dn, bool on);
		int GetMessageWaitingState(string pbxIP, int monitorHandle, ref int on);
		/// <summary>
		/// The ACD methods call their handle hMon rather than monitorHandle, but take the same int
		/// type.
		/// </summary>
		int SetACDState(string pbxIP, int hMon, string code);
		int SetACDMakeBusy(string pbxIP, int hMon, int reason, bool busy);
		int GetACDLoginState(string pbxIP, int hMon, ref string agent);
		int GetACDBusyState(string pbxIP, int hMon, ref int bOn);
		int CancelWorkTimer(string pbxIP, int hMon);
		int ACDGetHelp(string pbxIP, int hMon, string superDN);
		int AddMonitorACDGroup(string pbxIP, string acdGroupDN, ref int monitorHandle);
		/// <summary>
		/// Pairs with AddMonitorACDGroup, taking the int handle that method writes out.
		/// </summary>
		int StopMonitorACDGroup(string pbxIP, int monitorHandle);
	}
}

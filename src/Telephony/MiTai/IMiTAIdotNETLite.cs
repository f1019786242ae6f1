using System.Collections;
using SyriFen.Research.MiTaiClassLib;

namespace SyriFen.Telephony.MiTai
{
	/// <summary>
	/// The IMiTAIdotNet interface defines the API used to interact with an Avaya PBX. It is full featured and does not match
	/// the functionality exposed by the original MiTai API.
	/// </summary>
	public interface IMiTAIdotNETLite
	{
		/// <summary>
		/// Gets error text for the given 
		/// <paramref name="errorCode"/>
		/// </summary>
		/// <param name="errorCode"></param>
		/// <returns></returns>
		string ErrorText(int errorCode);

		/// <summary>
		/// Gets the revision number of the MiTai client that the library is using to communicate with the MiTai server 
		/// at the active Avaya PBX
		/// </summary>
		/// <returns></returns>
		string GetMiTAIClientVersion();

		/// <summary>
		/// Gets the version number of the software on the active Avaya PBX.
		/// </summary>
		/// <returns></returns>
		string GetSwitchVersion();

		/// <summary>
		/// Determines the keyline extensions (alternate directory numbers or ADNs) for the specified primary extension/directory number (DN or PDN).
		/// </summary>
		/// <param name="dn"></param>
		/// <param name="lineInfo"></param>
		/// <returns></returns>
		int GetLineInformation(string dn, ref LineInformation lineInfo);

		/// <summary>
		/// Gets line info for
		/// <paramref name="DN"/>
		/// </summary>
		/// <param name="DN"></param>
		/// <param name="lineInfo"></param>
		/// <param name="initEvents"></param>
		/// <returns></returns>
		int GetLineInfoForDevice(string DN, ref ArrayList lineInfo, ref ArrayList initEvents);

		/// <summary>
		/// Causes the phone to attempt to place a call to the specified DN. 
		/// It serves the same function as lifting the handset and dialing the number. 
		/// (The Handset must be off hook before the call is answered.)
		/// </summary>
		/// <param name="monitorHandle"></param>
		/// <param name="destDN"></param>
		/// <returns></returns>
		int MakeCall(int monitorHandle, string destDN);

		/// <summary>
		/// Make a call using account codes
		/// </summary>
		/// <param name="monitorHandle"></param>
		/// <param name="destDN"></param>
		/// <param name="accountCode"></param>
		/// <returns></returns>
		int MakeCallWithAccountCode(int monitorHandle, string destDN, string accountCode);

		/// <summary>
		/// Answers an incoming call.
		/// </summary>
		/// <param name="monitorHandle"></param>
		/// <returns></returns>
		int AnswerCall(int monitorHandle);

		/// <summary>
		/// Places the connected call on hold. Equivalent to pressing the Hold/Drop key.
		/// </summary>
		/// <param name="monitorHandle"></param>
		/// <returns></returns>
		int HoldCall(int monitorHandle);
    
		/// <summary>
		/// Retrieve a held call. Equivalent to pressing Hold/Drop key.
		/// </summary>
		/// <param name="monitorHandle"></param>
		/// <returns></returns>
		int RetrieveCall(int monitorHandle);

		/// <summary>
		/// Hang up the phone on the specified monitorHandle.
		/// </summary>
		/// <param name="monitorHandle"></param>
		/// <returns></returns>
		int ClearCall(int monitorHandle);

		/// <summary>
		/// Clears the call by ID specified on the device that represents the monitor handle
		/// </summary>
		/// <param name="monitorHandle"></param>
		/// <param name="callID"></param>
		/// <returns></returns>
		int ClearCallByID(int monitorHandle, uint callID);

		/// <summary>
		/// Puts the specified monitorHandle's call on HOLD and puts the specified calling AE's call into the talking state.
		/// </summary>
		/// <param name="monitorHandle"></param>
		/// <returns></returns>
		int CamponCall(int monitorHandle);
    
		/// <summary>
		/// Redirects a call to another DN as if it were a ring-no-answer forward.
		/// </summary>
		/// <param name="monitorHandle"></param>
		/// <param name="destDN"></param>
		/// <returns></returns>
		int RedirectCall(int monitorHandle, string destDN);

		/// <summary>
		/// Like Trade, but sets up the link for Answering Extension to talk with the second Call. Once set, all bridging is failed, and Answering is free to go. It will not leave you connected to both.
		/// </summary>
		/// <param name="monitorHandle"></param>
		/// <param name="destDN"></param>
		/// <returns></returns>
		int ConsultationCall(int monitorHandle, string destDN);

		/// <summary>
		/// Conferences together the connected and held calls on the specified monitorHandle line. If multiple calls are held, they are all released to talking in the conference call.
		///
		/// Requires appropriate Class of Service on the switch to do this. A telecom representative should be able to determine appropriate features for a switch.
		/// </summary>
		/// <param name="monitorHandle"></param>
		/// <returns></returns>
		int MakeConferenceCall(int monitorHandle);
    
		/// <summary>
		/// Places the connected call on hold and retrieves the held call to talking state.
		/// </summary>
		/// <param name="monitorHandle"></param>
		/// <returns></returns>
		int AlternateCall(int monitorHandle);
    
		/// <summary>
		/// Tells the Avaya switch to talk to a held call independent of its talking call, without putting the talking call on hold. This is sort of a "Whisper" function.
		/// </summary>
		/// <param name="monitorHandle"></param>
		/// <returns></returns>
		int TradeCall(int monitorHandle);
    
		/// <summary>
		/// After putting the 2nd call on HOLD, allows connected calls to talk to each other without transferring the AE out of the process. Like TSTGetLink.
		/// </summary>
		/// <param name="monitorHandle"></param>
		/// <returns></returns>
		int TransferCall(int monitorHandle);
    
		/// <summary>
		/// Splits calls that have been bridged together in Conference Calling on the specified monitorHandle line. Calls that are talking will be placed on hold, and calls that are 
		/// held will be retrieved.
		/// </summary>
		/// <param name="monitorHandle"></param>
		/// <returns></returns>
		int SplitConferenceCall(int monitorHandle);
    
		/// <summary>
		/// Cancels the consultative attempt with another extension (2nd call) by clearing the 2nd call and retrieving the held call.
		/// </summary>
		/// <param name="monitorHandle"></param>
		/// <returns></returns>
		int CancelConsultationCall(int monitorHandle);

		/// <summary>
		/// Outpulses digits on the talking call of the specified monitorhandle.
		/// </summary>
		/// <param name="monitorHandle"></param>
		/// <param name="digits"></param>
		/// <returns></returns>
		int OutpulseDigits(int monitorHandle, string digits);
    
		/// <summary>
		/// Interrupts another talking call on an SCCAN line.
		/// </summary>
		/// <param name="monitorHandle"></param>
		/// <returns></returns>
		int IntrudeCall(int monitorHandle);

		/// <summary>
		/// Sends an outgoing callback request to a local station that is off-hook.
		/// </summary>
		/// <param name="monitorHandle"></param>
		/// <returns></returns>
		int SetCallMeBack(int monitorHandle);
    
		/// <summary>
		/// Assigns a value for Account Code and transmits it at the beginning of a call().
		/// Use Account codes if:
		/// - Toll restriction is assigned and you need to override it
		/// - Recording block call records is enabled
		///
		/// Account code values can have a maximum of 15 characters and may include a comma for pauses.
		/// </summary>
		/// <param name="monitorHandle"></param>
		/// <param name="accountCode"></param>
		/// <returns></returns>
		int SetAccountCode(int monitorHandle, string accountCode);

		/// <summary>
		/// Gets call forward info for the specified parameters.
		/// </summary>
		/// <param name="primeDN"></param>
		/// <param name="unconditional"></param>
		/// <param name="unconditionalSet"></param>
		/// <param name="busyExternal"></param>
		/// <param name="busyExternalSet"></param>
		/// <param name="busyInternal"></param>
		/// <param name="busyInternalSet"></param>
		/// <param name="naExternal"></param>
		/// <param name="naExternalSet"></param>
		/// <param name="naInternal"></param>
		/// <param name="naInternalSet"></param>
		/// <returns></returns>
		int GetCallForward(string primeDN, ref string unconditional, ref bool unconditionalSet, ref string busyExternal, 
			ref bool busyExternalSet, ref string busyInternal, ref bool busyInternalSet, ref string naExternal, ref bool naExternalSet, 
			ref string naInternal, ref bool naInternalSet);

		/// <summary>
		/// Gets call forward info for the specified parameters.
		/// </summary>
		/// <param name="monitorHandle"></param>
		/// <param name="unconditional"></param>
		/// <param name="unconditionalSet"></param>
		/// <param name="busyExternal"></param>
		/// <param name="busyExternalSet"></param>
		/// <param name="busyInternal"></param>
		/// <param name="busyInternalSet"></param>
		/// <param name="naExternal"></param>
		/// <param name="naExternalSet"></param>
		/// <param name="naInternal"></param>
		/// <param name="naInternalSet"></param>
		/// <returns></returns>
		int GetCallForward(int monitorHandle, ref string unconditional, ref bool unconditionalSet, ref string busyExternal, 
			ref bool busyExternalSet, ref string busyInternal, ref bool busyInternalSet, ref string naExternal, ref bool naExternalSet, 
			ref string naInternal, ref bool naInternalSet);

		/// <summary>
		/// Sets call forward info using the specified parameters.
		/// </summary>
		/// <param name="primeDN"></param>
		/// <param name="unconditional"></param>
		/// <param name="unconditionalSet"></param>
		/// <param name="busyExternal"></param>
		/// <param name="busyExternalSet"></param>
		/// <param name="busyInternal"></param>
		/// <param name="busyInternalSet"></param>
		/// <param name="naExternal"></param>
		/// <param name="naExternalSet"></param>
		/// <param name="naInternal"></param>
		/// <param name="naInternalSet"></param>
		/// <returns></returns>
		int SetCallForward(string primeDN, string unconditional, bool unconditionalSet, string busyExternal, bool busyExternalSet, 
			string busyInternal, bool busyInternalSet, string naExternal, bool naExternalSet, string naInternal, bool naInternalSet);

		/// <summary>
		/// Sets call forward info using the specified parameters.
		/// </summary>
		/// <param name="monitorHandle"></param>
		/// <param name="unconditional"></param>
		/// <param name="unconditionalSet"></param>
		/// <param name="busyExternal"></param>
		/// <param name="busyExternalSet"></param>
		/// <param name="busyInternal"></param>
		/// <param name="busyInternalSet"></param>
		/// <param name="naExternal"></param>
		/// <param name="naExternalSet"></param>
		/// <param name="naInternal"></param>
		/// <param name="naInternalSet"></param>
		/// <returns></returns>
		int SetCallForward(int monitorHandle, string unconditional, bool unconditionalSet, string busyExternal, 
			bool busyExternalSet, string busyInternal, bool busyInternalSet, string naExternal, bool naExternalSet, 
			string naInternal, bool naInternalSet);

		/// <summary>
		/// Queries the switch for the "Do Not Disturb" status of a device.
		/// </summary>
		/// <param name="monitorHandle"></param>
		/// <param name="on"></param>
		/// <returns></returns>
		int GetDNDState(int monitorHandle, ref int on);

		/// <summary>
		/// Queries the switch for the DND status of a device.
		/// </summary>
		/// <param name="dn"></param>
		/// <param name="on"></param>
		/// <returns></returns>
		int GetDNDState(string dn, ref int on);

		/// <summary>
		/// Sets the "Do Not Disturb" status of a device.
		/// </summary>
		/// <param name="monitorHandle"></param>
		/// <param name="on"></param>
		/// <returns></returns>
		int SetDNDState(int monitorHandle, bool on);

		/// <summary>
		/// Sets the "Do Not Disturb" status of a device.
		/// </summary>
		/// <param name="dn"></param>
		/// <param name="on"></param>
		/// <returns></returns>
		int SetDNDState(string dn, bool on);

		/// <summary>
		/// Queries the switch for the auto-answer status on a device.
		/// </summary>
		/// <param name="monitorHandle"></param>
		/// <param name="on"></param>
		/// <returns></returns>
		int GetAutoAnswerState(int monitorHandle, ref int on);

		/// <summary>
		/// Same as the monitor-handle overload, but the device is named by its directory number
		/// instead of an open monitor handle.
		/// </summary>
		int GetAutoAnswerState(string dn, ref int on);

		/// <summary>
		/// Sets the auto-answer status on a device.
		/// </summary>
		/// <param name="monitorHandle"></param>
		/// <param name="on"></param>
		/// <returns></returns>
		int SetAutoAnswerState(int monitorHandle, bool on);

		/// <summary>
		/// Sets the auto-answer status on a device.
		/// </summary>
		/// <param name="dn"></param>
		/// <param name="on"></param>
		/// <returns></returns>
		int SetAutoAnswerState(string dn, bool on);

		/// <summary>
		/// Queries the switch for the message waiting status of a device.
		/// </summary>
		/// <param name="monitorHandle"></param>
		/// <param name="on"></param>
		/// <returns></returns>
		int GetMessageWaitingState(int monitorHandle, ref int on);
		
		/// <summary>
		/// Sets the agent state of an ACD
		/// </summary>
		/// <param name="hMon"></param>
		/// <param name="code"></param>
		/// <returns></returns>
		int SetACDState(int hMon, string code);

		/// <summary>
		/// Sets the agent's busy/available state of an ACD monitor handle
		/// </summary>
		/// <param name="hMon"></param>
		/// <param name="reason"></param>
		/// <param name="busy"></param>
		/// <returns></returns>
		int SetACDMakeBusy(int hMon, int reason, bool busy);

		/// <summary>
		/// Gets the agent's login state of an ACD monitor handle
		/// </summary>
		/// <param name="hMon"></param>
		/// <param name="agent"></param>
		/// <returns></returns>
		int GetACDLoginState(int hMon, ref string agent);

		/// <summary>
		/// Get the agent busy state of an ACD monitor handle
		/// </summary>
		/// <param name="hMon"></param>
		/// <param name="bOn"></param>
		/// <returns></returns>
		int GetACDBusyState(int hMon, ref int bOn);

		/// <summary>
		/// Cancels the worktimer state of an agent
		/// </summary>
		/// <param name="hMon"></param>
		/// <returns></returns>
		int CancelWorkTimer(int hMon);

		/// <summary>
		/// Redirects the call to the supervisor monitored by the ACD monitor handle.
		/// </summary>
		/// <param name="hMon"></param>
		/// <param name="superDN"></param>
		/// <returns></returns>
		int ACDGetHelp(int hMon, string superDN);

		/// <summary>
		/// Add a monitor for an acd group and gets back a monitor handle on success.
		/// </summary>
		/// <param name="acdGroupDN"></param>
		/// <param name="monitorHandle"></param>
		/// <returns></returns>
		int AddMonitorACDGroup(string acdGroupDN, ref uint monitorHandle);

		/// <summary>
		/// Stops the monitoring of the acd group with thegiven monitor handle
		/// </summary>
		/// <param name="monitorHandle"></param>
		/// <returns></returns>
		int StopMonitorACDGroup(int monitorHandle);
	}
}

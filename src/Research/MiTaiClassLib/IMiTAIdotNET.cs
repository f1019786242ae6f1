using System;
using System.Collections;
using System.Runtime.InteropServices;


namespace SyriFen.Research.MiTaiClassLib
{
	// public delegates for user supplied network adapter resolution
	public delegate string BestAdapterFinderDelegate(string serverIp);

	// interface for v3 MiTAI C# API
	public interface IMiTAIdotNET
	{
		/// <summary>
		/// Turns an int status code returned by the other members into readable text.
		/// </summary>
		string ErrorText(int error);

		int OpenPBX(string pbxIP);

		//MiTAI_Y2K_Patch_v27
		string GetMiTAIClientVersion();

		string GetSwitchVersion();

		/// <summary>
		/// Fills pLineInfo with one entry per line found for the prime DN; passed by ref so the
		/// list can be replaced.
		/// </summary>
		int TranslateAll(string primeDN, ref ArrayList pLineInfo);

		int GetNumberOfLines(int hMon, ref int numLines);
		int GetDeviceType(int hMon, ref int devType);

		int AddFeatureMonitor(int hMon);
		int AddMonitorGroupMember(int hMon, int group_member, ref System.UInt32 memberMonitor);
		
		/// <summary>
		/// On success the new monitor handle is written to hMon. Most call-control members below
		/// take that handle as an int even though it is issued as a uint.
		/// </summary>
		int AddMonitorA(string dn, ref uint hMon);

		int AddMonitorKeyline(string primeDN, string keylineDN, ref uint hMon);
 
		int AddMonitorTrunk(int trunkNumber, ref System.UInt32 monitorObject);
		int AddMonitorACDGroup(string acdGroupDN, ref uint pmonitorObject);

		int GetLineInformation(string dn, ref LineInformation pLineInfo);
		int ClosePBX();

		int StopFeatureMonitor(int hMon);
		int StopMonitor(int hMon);
		/// <summary>
		/// Stops every feature monitor and line monitor in the two arrays with a single call.
		/// </summary>
		int StopAllMonitors(Array hFeaMons, Array hMons);
		
		int MakeCall(int hMon, string dest_dn);
		//MiTAI_Y2K_Patch_v22
		int MakeCallWithAccountCode(int hMon, string dest_dn, string accountCode);

		int AnswerCall(int hMon);
		
		int HoldCall(int hMon);
		int RetrieveCall(int hMon);
		int ClearCall(int hMon);
		int ClearCallByID(int hMon, System.UInt32 callID);
		
		int CamponCall(int hMon);
		
		int RedirectCall(int hMon, string dest_dn);
		
		int ConsultationCall(int hMon, string dest_dn);
		int MakeConferenceCall(int hMon);
		
		int AlternateCall(int hMon);
		int TradeCall(int hMon);
		int TransferCall(int hMon);
		
		int SplitConferenceCall(int hMon);

		int CancelConsultationCall(int hMon);
		
		int OutpulseDigits(int hMon, string digits);
		int IntrudeCall(int hMon);

		//MiTAI_Y2K_Patch_v23
		int SetCallMeBack(int hMon);
		//MiTAI_Y2K_Patch_v22
		int SetAccountCode(int hMon, string accountCode);
		
		/// <summary>
		/// Each forward type is returned in a pair: the destination string and a flag saying
		/// whether that forward is set.
		/// </summary>
		int GetCallForward(int hMon, 
				                ref string unconditional,     ref bool unconditionalSet,
				                ref string busyExternal,      ref bool busyExternalSet,
				                ref string busyInternal,      ref bool busyInternalSet,
				                ref string naExternal,        ref bool naExternalSet,
				                ref string naInternal,        ref bool naInternalSet);

		int GetCallForward(string primeDN, 
			                    ref string unconditional,     ref bool unconditionalSet,
				                ref string busyExternal,      ref bool busyExternalSet,
				                ref string busyInternal,      ref bool busyInternalSet,
				                ref string naExternal,        ref bool naExternalSet,
				                ref string naInternal,        ref bool naInternalSet);

		/// <summary>
		/// The bool flags are marshalled as one byte (U1) so they match a native single-byte bool
		/// rather than a 4-byte BOOL.
		/// </summary>
		int SetCallForward(string dn,
				                string unconditional,     
								[MarshalAs(UnmanagedType.U1)] bool unconditionalSet,
				                string busyExternal,      
								[MarshalAs(UnmanagedType.U1)] bool busyExternalSet,
				                string busyInternal,      
								[MarshalAs(UnmanagedType.U1)] bool busyInternalSet,
				                string naExternal,        
								[MarshalAs(UnmanagedType.U1)] bool naExternalSet,
				                string naInternal,        
								[MarshalAs(UnmanagedType.U1)] bool naInternalSet);


		int SetCallForward(int hMon, 
						        string unconditional,     
								[MarshalAs(UnmanagedType.U1)] bool unconditionalSet,
						        string busyExternal,      
								[MarshalAs(UnmanagedType.U1)] bool busyExternalSet,
						        string busyInternal,      
								[MarshalAs(UnmanagedType.U1)] bool busyInternalSet,
						        string naExternal,        
								[MarshalAs(UnmanagedType.U1)] bool naExternalSet,
						        string naInternal,        
								[MarshalAs(UnmanagedType.U1)] bool naInternalSet);
								
		/// <summary>
		/// The state comes back as an int flag through bOn, while the Set counterparts take a
		/// one-byte bool.
		/// </summary>
		int GetDNDState(string dn, ref int bOn);
		int GetDNDState(int hMon, ref int bOn);
		
		int SetDNDState(string dn, [MarshalAs(UnmanagedType.U1)] bool bOn);
		int SetDNDState(int hMon, [MarshalAs(UnmanagedType.U1)] bool bOn);
		
		int GetAutoAnswerState(string dn, ref int bOn);
		int GetAutoAnswerState(int hMon, ref int bOn);
		
		int SetAutoAnswerState(string dn, [MarshalAs(UnmanagedType.U1)] bool bOn);
		int SetAutoAnswerState(int hMon, [MarshalAs(UnmanagedType.U1)] bool bOn);
		
		int GetMessageWaitingState(int hMon, ref int bOn);

		int SetACDState(int hMon, string code);
		/// <summary>
		/// Sets or clears make-busy for the agent on this monitor; reason goes with the busy state.
		/// </summary>
		int SetACDMakeBusy(int hMon, int reason, [MarshalAs(UnmanagedType.U1)] bool busy);
		int GetACDLoginState(int hMon, ref string agent);
		int GetACDBusyState(int hMon, ref int bOn);
		int CancelWorkTimer( int hMon );

		// MiTAI_Y2K_Patch_v28
		int ACDGetHelp(int hMon, string superDN);
	}

	// interface for MiTAI C# API deals with user defined adapter resolution
	public interface IMiTAIdotNET2 : IMiTAIdotNET
	{
		//MiTAI_Y2K_Patch_v19
		int OpenPBX2(string pbxIP, BestAdapterFinderDelegate bestAdapterFinder);
	}
	
	// move event delegate into API space
	public delegate void MiTaiEventDelegate(object sender, MiTaiEvent mte);
}

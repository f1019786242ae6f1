/*
 * Holds the data model for telephony events and a small producer/consumer channel that carries
 * them. MiTaiEvent stores one event's identifiers, state, cause and device records, plus a bit
 * mask of allowed call features that the Can* properties decode. MiTaiEvent2 adds more devices and
 * DeviceInfo2 records, and each of its *2 setters also writes a plain DeviceInfo copy into the
 * matching base property so both views agree. MiTaiEventConversion builds a base event from an
 * extended one and remaps some event type codes. SharedQueue pairs a synchronized Queue with the
 * counting Semaphore, so a consumer blocks in Dequeue until Enqueue or Shutdown signals it.
 */
using System;
using System.Collections;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Runtime.Remoting;
using System.Threading;
using System.Security;

namespace SyriFen.Research.MiTaiClassLib
{
	/// <summary>
	/// Plain device record. All three strings start empty, so a fresh instance never holds null,
	/// though the public fields can still be assigned null later.
	/// </summary>
	[Serializable]
	public class DeviceInfo
	{
		public DeviceInfo()
		{
			String cleardata = "";
			DN = cleardata; NAME = cleardata; TRUNK_NUMBER = cleardata;
		}
		public String DN;
		public String NAME;
		public String TRUNK_NUMBER;
		/// <summary>
		/// Removes this object from the finalization queue through GC.SuppressFinalize, so any
		/// finalizer it has will not run. The ForceFinalize* methods on the other classes do the
		/// same for their own instances.
		/// </summary>
		public void ForceFinalizeDeviceInfo() {System.GC.SuppressFinalize(this);}
	}
	/// <summary>
	/// Adds two privacy flags to DeviceInfo. They default to false, and ToDeviceInfo drops them.
	/// </summary>
	[Serializable]
	public class DeviceInfo2 : DeviceInfo
	{
		//From DeviceInfo, { DN: String, NAME: String, TRUNK_NUMBER: String }
		public void GetObjectData( SerializationInfo pInfo, StreamingContext context )
		{
			// The fields are found through GetType(), so fields added by a subclass are written
			// too. Each value is stored under its field name.
			MemberInfo[] mi = FormatterServices.GetSerializableMembers( GetType(), context );
			for ( int i = 0; i < mi.Length; i++ ) {
				FieldInfo pf = mi[i] as FieldInfo;
				pInfo.AddValue( mi[i].Name, pf.GetValue( this ) );
			}
		}
		/// <summary>
		/// Copies only the three base strings into a new DeviceInfo, so the PRIVATE_* flags are
		/// lost in the copy.
		/// </summary>
		public DeviceInfo ToDeviceInfo() {
			DeviceInfo tmp = new DeviceInfo();
			tmp.DN = this.DN; tmp.NAME = this.NAME; tmp.TRUNK_NUMBER = this.TRUNK_NUMBER;
			return tmp;
		}
		public bool PRIVATE_DN;
		public bool PRIVATE_NAME;
		public void ForceFinalizeDeviceInfo2() {System.GC.SuppressFinalize(this);}
	}
	[Serializable]
	public partial class MiTaiEvent
	{
	#region CONSTANTS
		//Event States
		public const int StateOriginated 		= 7;
		/// <summary>
		/// State codes are not in numeric order. 12 and 13 equal FeatureDisabledV and
		/// FeatureEnabledV below, so a State can be compared with either pair.
		/// </summary>
		public const int StateFailed			= 4;
		public const int StateNil				= 0;
		public const int StateDelivered			= 1;
		public const int StateEstablished	= 2;
		public const int StateHeld				= 5;
		public const int StateIdle				= 6;
		public const int StateOutOfService		= 8;
		public const int StateQueued			= 9;
		public const int StateReceived			= 10;
		public const int StateUnavailable		= 11;
		public const int StateExtInUse			= 14;
		public const int StateFeatureEnabled	= 13;
		public const int StateFeatureDisabled	= 12;
		//Event Causes
		public const ushort CauseCallQueued					= 164;
		public const ushort CauseCallIsWaiting				= 169;
		public const ushort CauseTransferToBusy				= 173;
		public const ushort CauseCallbackMatured			= 181; 
		public const ushort CauseRecallHeldParty			= 201;
		public const ushort CauseNewCall					= 197;
		public const ushort CauseACDCallReceived			= 385;
		public const ushort CauseConsHold						= 133;
		public const ushort CauseConsCallInvoked				= 150;
		public const ushort CauseOtherDeviceCleared 			= 161;
		public const ushort CauseCallbackInvoked				= 146;
		public const ushort CauseNewCallInvoked					= 158;
		public const ushort CauseConsHeldPartyDropped		= 245;
		public const ushort CauseConferenceMemberDropped 	= 241;
		public const ushort CauseHardHeldPartyDropped		= 249;
		public const ushort CauseQueuedPartyDropped			= 257;
		public const ushort CauseOtherDeviceDropped			= 253;
		public const ushort CauseThisDeviceDropped			= 262;
		public const ushort CauseACDSilentMonitorDropped	= 445;
		public const ushort CauseDestinationBusy			= 100;
		public const ushort CauseDestinationDND				= 104;
		public const ushort CauseDestinationNotObtainable 	= 108;
		public const ushort CauseErrorDetected				= 112;
		public const ushort CauseNetworkBusy				= 324;
		public const ushort CauseNetworkNotObtainable	 	= 328;
		/// <summary>
		/// CauseInvalidAcctCode and CauseInvalidAccountCode both equal 116, so the two names are
		/// interchangeable and cannot both be case labels in one switch.
		/// </summary>
		public const ushort CauseInvalidAcctCode			= 116;
		public const ushort CauseNoAnswer					= 120;
		public const ushort CauseNoSuchNumber				= 124;
		public const ushort CausePrivilegeViolation   		= 128;
		public const ushort CauseDestinationUnavailable		= 388;
		public const ushort CauseTrunkBusy					= 460;
		public const ushort CauseAlternateCallInvoked 		= 226;
		public const ushort CauseConfRetrieveInvoked  		= 437;
		public const ushort CauseRetrieve  					= 229;
		public const ushort CauseRetrieveInvoked  			= 234;
		public const ushort CauseHardHold 					= 137;
		public const ushort CauseHardHoldInvoked			= 142;
		public const ushort CauseRedirectedTo				= 52;
		public const ushort CauseUnsupervisedTransfer		= 56;
		public const ushort CauseConferenceSplitInvoked    = 86;
		public const ushort CauseConferenceSplit		   = 81;
		public const ushort CauseAnswered				   = 73;
		public const ushort CauseSupervisedTransfer  	   = 97;
		public const ushort CausePickupInvoked			   = 94;
		public const ushort CauseAccountCodeSetSuccess	   = 394;
		public const ushort CauseInvalidAccountCode	       = 116;
		public const ushort CauseACDSilentMonitorEst  	   = 282;
		public const ushort CauseACDSilentMonitor	   	   = 285;
		public const ushort CauseACDRemoteCallQueued  	   = 449;
		public const ushort CauseACDRemoteCallDequeued     = 453;
		public const ushort CauseACDRemoteCallDistributed  = 457;
		//Event Types
		public const int EventCallOriginated       = 3008;
		/// <summary>
		/// MiTaiEventConversion remaps 3025, 3027, 3028 and 3029 when it builds a base event, so a
		/// converted event can carry a different code for these four.
		/// </summary>
		public const int EventCallCleared          = 3001;
		public const int EventCallConferenced      = 3002;
		public const int EventCallDelivered        = 3003;
		public const int EventCallDiverted         = 3004;
		public const int EventCallEstablished      = 3005;
		public const int EventCallFailed           = 3006;
		public const int EventCallHeld             = 3007;
		public const int EventCallQueued           = 3009;
		public const int EventCallReceived         = 3010;
		public const int EventCallRetrieved        = 3011;
		public const int EventCallTransferred      = 3012;
		public const int EventDeviceDropped        = 3013;
		public const int EventExtInUse             = 3014;
		public const int EventInService            = 3015;
		public const int EventMonitorSet           = 3016;
		public const int EventOutOfService         = 3017;
		public const int EventWorkTimerExpired     = 3018;
		public const int EventConferenceHeld       = 3020;
		public const int EventCmdResponse          = 3021;
		public const int EventForwardFeature	   = 3029;
		public const int EventActivateFeature      = 3027;
		public const int EventAccountCodeSet	   = 3022;
		public const int EventRemotePartyUpdate    = 3025;
		public const int EventACDAgentFeature	   = 3028;
		public const int EventInitialLineStatus    = 4000;
		//Feature Indicators
		public const int FeatureAutoAnswer              = 1000;
		public const int FeatureMsgWaitingIndicator     = 1002;
		public const int FeatureDND						= 1001;
		public const int FeatureDNDAll					= 1005;
		public const int FeatureCFAlways				= 1200;
		public const int FeatureCFBusyExternal			= 1201;
		public const int FeatureCFBusyInternal			= 1202;
		public const int FeatureCFNoAnswerInternal		= 1203;
		public const int FeatureCFNoAnswerExternal		= 1204;
		public const int FeatureCFNoAnswerBusy			= 1205;
		public const int FeatureMakeBusy				= 1004;
		//Feature Values
		public const int FeatureEnabledV			    = 13;
		public const int FeatureDisabledV			    = 12;
		//Event Types part 2
		public const int EventACD2Group = 3031;
	#endregion //CONSTANTS

		/// <summary>
		/// Starts in StateUnavailable (11) with every feature bit set, an empty ConnectedDevice,
		/// and empty name and digits. The other DeviceInfo properties stay null until assigned, so
		/// readers must check them.
		/// </summary>
		public MiTaiEvent(uint hMon)
		{
			m_hMon = hMon;
			m_eventName = "";
			m_eventType = 0;
			m_state = StateUnavailable;
			m_parties = new ArrayList();
			m_connDev = new DeviceInfo();
			m_dialledDigits = "";
			m_allowedFeatures = 0xFFFFFFFF;
		}
		/// <summary>
		/// Same defaults as the handle constructor, but MonitorHandle is left at 0.
		/// </summary>
		public MiTaiEvent()
		{
			m_eventName = "";
			m_eventType = 0;
			m_state = StateUnavailable;
			m_parties = new ArrayList();
			m_connDev = new DeviceInfo();
			m_dialledDigits = "";
			m_allowedFeatures = 0xFFFFFFFF;
		}
		public string EventName
		{
			set {m_eventName = value;}
			get {return m_eventName;}
		}
		public uint MonitorHandle
		{
			set {m_hMon = value;}
			get {return m_hMon;}
		}
		public int State
		{
			get {return m_state;}
			set {m_state = value;}
		}
		public int EventType
		{
			get {return m_eventType;}
			set {m_eventType = value;}
		}
		public int EventTime
		{
			get {return m_eventTime;}
			set {m_eventTime = value;}
		}
		public uint EventCallID
		{
			get {return m_eventCallID;}
			set {m_eventCallID = value;}
		}
		public int EventFeature
		{
			get {return m_eventFeature;}
			set {m_eventFeature = value;}
		}
		/// <summary>
		/// Each Can* property shifts m_allowedFeatures right by its bit number and masks with 1.
		/// Example: a mask of 0x0A (bits 1 and 3) makes CanAnswerCall and CanRedirectCall true and
		/// every other Can* false. The U1 return marshalling passes the bool to native callers as a
		/// single byte.
		/// </summary>
		public bool CanAnswerCall //feature answer
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				//1<<1 - TSFeatureAnswer = (1<<1)
				uint ui = m_allowedFeatures >> 1;
				uint uiand = ui & 1;
				return Convert.ToBoolean((byte)uiand);
			}
		}
		public bool CanRedirectCall //feature redirect
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				//1<<3, others are not important to me
				uint ui = m_allowedFeatures >> 3;
				uint uiand = ui & 1;
				return Convert.ToBoolean((byte)uiand);
			}
		}
		public bool CanCamponCall //feature camponto
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				//1<<4
				uint ui = m_allowedFeatures >> 4;
				uint uiand = ui & 1;
				return Convert.ToBoolean((byte)uiand);
			}
		}
		public bool CanSetCallMeBack //feature callbackset
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				//1<<5
				uint ui = m_allowedFeatures >> 5;
				uint uiand = ui & 1;
				return Convert.ToBoolean((byte)uiand);
			}
		}
		public bool CanIntrudeCall //feature intrude
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				//1<<6
				uint ui = m_allowedFeatures >> 6;
				uint uiand = ui & 1;
				return Convert.ToBoolean((byte)uiand);
			}
		}
		public bool CanAlternateCall //feature alternatecall
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				//1<<7 
				uint ui = m_allowedFeatures >> 7;
				uint uiand = ui & 1;
				return Convert.ToBoolean((byte)uiand);
			}
		}
		public bool CanTransferCall //feature transfer
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				//1<<13
				uint ui = m_allowedFeatures >> 13;
				uint uiand = ui & 1;
				return Convert.ToBoolean((byte)uiand);
			}
		}
		public bool CanSendCallbackMessage //feature callbackSendMessage
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				//1<<(14 SENDMSG, 15 CALLBACK, 17 SETFORWARD, 18 N7, 21 SISET)
				uint ui = m_allowedFeatures >> 14;
				uint uiand = ui & 1;
				return Convert.ToBoolean((byte)uiand);
			}
		}
		public bool CanSetAccountCode //feature acctcodeSet
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				//1<<16
				uint ui = m_allowedFeatures >> 16;
				uint uiand = ui & 1;
				return Convert.ToBoolean((byte)uiand);
			}
		}
		public bool CanClearCall //feature clearConnection
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				//1<<18
				uint ui = m_allowedFeatures >> 18;
				uint uiand = ui & 1;
				return Convert.ToBoolean((byte)uiand);
			}
		}
		public bool CanOutpulseDigits //feature sendDTMF
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				//1<<19
				uint ui = m_allowedFeatures >> 19;
				uint uiand = ui & 1;
				return Convert.ToBoolean((byte)uiand);
			}
		}
		public bool CanHoldCall //feature holdCall
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				//1<<21
				uint ui = m_allowedFeatures >> 21;
				uint uiand = ui & 1;
				return Convert.ToBoolean((byte)uiand);
			}
		}
		public bool CanTradeCall //feature swapHold
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				//1<<8
				uint ui = m_allowedFeatures >> 8;
				uint uiand = ui & 1;
				return Convert.ToBoolean((byte)uiand);
			}
		}
		public bool CanRetrieveCall //feature retrieveCall
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				//1<<22
				uint ui = m_allowedFeatures >> 22;
				uint uiand = ui & 1;
				return Convert.ToBoolean((byte)uiand);
			}
		}
		public bool CanConferenceCall //feature conferenceJoin
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				//1<<9
				uint ui = m_allowedFeatures >> 9;
				uint uiand = ui & 1;
				return Convert.ToBoolean((byte)uiand);
			}
		}
		public bool CanListenCall //feature listenon
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				//1<<29
				uint ui = m_allowedFeatures >> 29;
				uint uiand = ui & 1;
				return Convert.ToBoolean((byte)uiand);
			}
		}
		public bool CanSplitConference //feature confsplit
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				//1<<10
				uint ui = m_allowedFeatures >> 10;
				uint uiand = ui & 1;
				return Convert.ToBoolean((byte)uiand);
			}
		}
		public bool CanAssignCallerId //feature excluson
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				//1<<30
				uint ui = m_allowedFeatures >> 30;
				uint uiand = ui & 1;
				return Convert.ToBoolean((byte)uiand);
			}
		}
		public bool CanMakeConsultationCall //feature consultationcall
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				//1<<11
				uint ui = m_allowedFeatures >> 11;
				uint uiand = ui & 1;
				return Convert.ToBoolean((byte)uiand);
			}
		}
		public bool CanCancelConsultationCall //feature cncl consult call
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				//1<<12
				uint ui = m_allowedFeatures >> 12;
				uint uiand = ui & 1;
				return Convert.ToBoolean((byte)uiand);
			}
		}
		/// <summary>
		/// Bit 31 is the top bit of a uint, so the shift alone leaves 0 or 1 and no mask is needed.
		/// </summary>
		public bool CanAlterDeviceFeature_Worktimer //feature alterfeature
		{
			[return: MarshalAs(UnmanagedType.U1)]
			get
			{
				//1<<31
				uint ui = m_allowedFeatures >> 31;
				return Convert.ToBoolean((byte)ui);
			}
		}
		/// <summary>
		/// Write-only. A value of 0 is stored as 0xFFFFFFFF, so passing 0 makes every Can* property
		/// true rather than false. Bits 0, 2, 15, 17, 20 and 23 to 28 are not read by any property
		/// here.
		/// </summary>
		public uint FeaturesAllowed
		{
			set { if(0 == value) {m_allowedFeatures = 0xFFFFFFFF;} else { m_allowedFeatures = value;} }
		}
		public DeviceInfo ACDAgentGroup
		{
			set { m_acdAgentGroup = value; }
			get { return m_acdAgentGroup; }
		}
		/// <summary>
		/// These DeviceInfo properties hold references as given. MiTaiEvent2's *2 setters overwrite
		/// them with fresh copies.
		/// </summary>
		public DeviceInfo CallingDevice
		{
			set {m_callingDev = value;} get {return m_callingDev;}
		}
		public DeviceInfo OtherDevice
		{
			set {m_otherDev = value;} get {return m_otherDev;}
		}
		public DeviceInfo ConnectedDevice
		{
			set {m_connDev = value;} get {return m_connDev;}
		}
		public DeviceInfo CalledDevice
		{
			set {m_calledDev = value;} get {return m_calledDev;}
		}
		public DeviceInfo OriginalDestDevice
		{
			set {m_origDestDev = value;} get {return m_origDestDev;}
		}
		public DeviceInfo TransferringDevice
		{
			set {m_transDev = value;} get {return m_transDev;}
		}
		public DeviceInfo DroppedDevice
		{
			set {m_droppedDev = value;} get {return m_droppedDev;}
		}
		/// <summary>
		/// Untyped list. MiTaiEvent2.Parties2 fills it with DeviceInfo copies, and
		/// MiTaiEventConversion passes the same list instance on.
		/// </summary>
		public ArrayList Parties
		{
			set {m_parties = value;} get {return m_parties;}
		}
		public ushort EventCause
		{
			set {m_eventCause = value;} get {return m_eventCause;}
		}
		public string DialledDigits
		{
			set {m_dialledDigits = value;} get {return m_dialledDigits;}
		}
		/// <summary>
		/// Passes the cause, between two fixed arguments, to Module1.SXGetText and reads the
		/// returned native pointer as a null-terminated ANSI string. A zero pointer makes
		/// PtrToStringAnsi return null.
		/// </summary>
		public String GetEventCauseText(ushort cause)
		{
			unsafe 
			{
				IntPtr pstr = new IntPtr((void*)Module1.SXGetText(2017,(int)cause,0));
				return Marshal.PtrToStringAnsi(pstr);
			}
		}
		/// <summary>
		/// Same lookup as GetEventCauseText, with a different first argument and the state code.
		/// </summary>
		public String GetEventStateText(int state)
		{
			unsafe
			{
				IntPtr pstr = new IntPtr((void*)Module1.SXGetText(2018, state, 0));
				return Marshal.PtrToStringAnsi(pstr);
			}
		}
		
		//all of the variables are declared private, and accessed with a property case

		private uint m_hMon;
		private int m_eventType;
		private int m_state;
		private int m_eventFeature;
		private int m_eventTime; 
		private String m_eventName;
		private DeviceInfo m_callingDev;
		private DeviceInfo m_calledDev;
		private DeviceInfo m_origDestDev;
		private DeviceInfo m_transDev;
		private DeviceInfo m_otherDev;
		private DeviceInfo m_droppedDev;
		private DeviceInfo m_connDev;
		private uint m_eventCallID;
		private ArrayList m_parties;
		private ushort m_eventCause;
		/// <summary>
		/// Feature bit mask read by the Can* properties. It starts as all ones and changes only
		/// through FeaturesAllowed.
		/// </summary>
		private uint m_allowedFeatures;
		private string m_dialledDigits;
		private DeviceInfo m_acdAgentGroup;
		public void ForceFinalizeMiTaiEvent() {System.GC.SuppressFinalize(this);}
	}
	/// <summary>
	/// Implements ISerializable, so serialization goes through GetObjectData and the protected
	/// constructor. Both walk the same serializable fields of GetType() and use the field names as
	/// keys, so they must stay symmetric.
	/// </summary>
	[Serializable]
	public class MiTaiEvent2 : MiTaiEvent, ISerializable
	{
		/// <summary>
		/// The base parameterless constructor runs first, so the base defaults apply
		/// (StateUnavailable, all feature bits). The m_featuresAllowed copy here starts at 0 and is
		/// read by the getter until FeaturesAllowed is set.
		/// </summary>
		public MiTaiEvent2()
		{
			m_thisDeviceNumber = "";
			m_IsWorkTimerActive = 0;
		}
		/// <summary>
		/// Sets MonitorHandle through the base. m_IsWorkTimerActive keeps its default of 0, the
		/// same value the parameterless constructor assigns.
		/// </summary>
		public MiTaiEvent2(uint hMon) : base(hMon)
		{
			m_thisDeviceNumber = "";
		}
		/// <summary>
		/// Runs the base parameterless constructor first, then overwrites every serializable field,
		/// inherited ones included, with the value stored under its name. A name missing from pInfo
		/// makes GetValue throw SerializationException.
		/// </summary>
		protected MiTaiEvent2( SerializationInfo pInfo, StreamingContext context )
		{
			MemberInfo[] mi = FormatterServices.GetSerializableMembers( GetType(), context );
			for ( int i = 0; i < mi.Length; i++ ) {
				FieldInfo pf = mi[i] as FieldInfo;
				pf.SetValue( this, pInfo.GetValue( mi[i].Name, pf.FieldType ) );
			}
		}
		public string ThisDeviceNumber {
			set {m_thisDeviceNumber = value;}
			get {return m_thisDeviceNumber;}
		}
		/// <summary>
		/// Hides the write-only base property with a readable one. The setter keeps its own copy
		/// under the same 0-to-all-ones rule and forwards the raw value to the base setter, which
		/// applies the rule again, so this getter and the Can* properties agree. Example: setting 0
		/// stores 0xFFFFFFFF in both.
		/// </summary>
		public new uint FeaturesAllowed
		{
			get {return m_featuresAllowed;}
			set { if(0 == value) {m_featuresAllowed = 0xFFFFFFFF;} else { m_featuresAllowed = value;}
			      base.FeaturesAllowed = value;
			}
		}
		public int IsWorkTimerActive
		{
			get {return m_IsWorkTimerActive;}
			set {m_IsWorkTimerActive = value;}
		}
		public DeviceInfo ACDRemotePathDevice {
			get {return m_ACDRemotePathDevice;}
			set {m_ACDRemotePathDevice = value;}
		}
		public DeviceInfo ACDCallerDevice {
			get {return m_ACDCallerDevice;}
			set {m_ACDCallerDevice = value;}
		}
		public DeviceInfo ACDAgentDevice {
			get {return m_ACDAgentDevice;}
			set {m_ACDAgentDevice = value;}
		}
		/// <summary>
		/// Each *2 setter keeps the DeviceInfo2 and writes a fresh DeviceInfo copy into the
		/// matching base property. Code that reads only base properties then sees the same DN, NAME
		/// and TRUNK_NUMBER, without the privacy flags. A null value throws NullReferenceException
		/// from ToDeviceInfo after the *2 field is set but before the base property changes.
		/// Assigning the base property directly never updates the *2 field.
		/// </summary>
		public DeviceInfo2 CallingDevice2 {
			set {m_callingDev2 = value; CallingDevice = value.ToDeviceInfo();}
			get {return m_callingDev2;}
		}
		public DeviceInfo2 OtherDevice2 {
			set {m_otherDev2 = value; this.OtherDevice = value.ToDeviceInfo();}
			get {return m_otherDev2;}
		}
		public DeviceInfo2 ConnectedDevice2 {
			set {m_connDev2 = value; this.ConnectedDevice = value.ToDeviceInfo();}
			get {return m_connDev2;}
		}
		public DeviceInfo2 CalledDevice2 {
			set {m_calledDev2 = value; this.CalledDevice = value.ToDeviceInfo();}
			get {return m_calledDev2;}
		}
		public DeviceInfo2 OriginalDestDevice2 {
			set {m_origDestDev2 = value; this.OriginalDestDevice = value.ToDeviceInfo();}
			get {return m_origDestDev2;}
		}
		public DeviceInfo2 TransferringDevice2 {
			set {m_transDev2 = value; this.TransferringDevice = value.ToDeviceInfo();}
			get {return m_transDev2;}
		}
		public DeviceInfo2 DroppedDevice2 {
			set {m_droppedDev2 = value; this.DroppedDevice = value.ToDeviceInfo();}
			get {return m_droppedDev2;}
		}
		/// <summary>
		/// Keeps the given list and builds a new, same-order list of DeviceInfo copies for the base
		/// Parties. Every element must be a DeviceInfo2 or the cast throws InvalidCastException,
		/// and a null list throws NullReferenceException. Later changes to the stored list do not
		/// reach Parties.
		/// </summary>
		public ArrayList Parties2
		{
			set {
				m_parties2 = value;
				ArrayList al = new ArrayList(value.Count);
				for(int i = 0;i<value.Count; i++)
				{
					al.Add( ((DeviceInfo2)m_parties2[i]).ToDeviceInfo() );
				}
				this.Parties = al;
			}
			get {return m_parties2;}
		}
		/// <summary>
		/// Virtual so a subclass can extend it. It writes each serializable field of the runtime
		/// type under its name, and the protected constructor reads them back by the same names.
		/// </summary>
		public virtual void GetObjectData( SerializationInfo pInfo, StreamingContext context )
		{
			MemberInfo[] mi = FormatterServices.GetSerializableMembers( GetType(), context );
			for ( int i = 0; i < mi.Length; i++ ) {
				FieldInfo pf = mi[i] as FieldInfo;
				pInfo.AddValue( mi[i].Name, pf.GetValue( this ) );
			}
		}
		private string m_thisDeviceNumber;
		private uint m_featuresAllowed;
		private int m_IsWorkTimerActive;

		private DeviceInfo m_ACDRemotePathDevice;
		private DeviceInfo m_ACDCallerDevice;
		private DeviceInfo m_ACDAgentDevice;

		/// <summary>
		/// These stay in step with the base DeviceInfo fields only through the *2 setters.
		/// </summary>
		private DeviceInfo2 m_callingDev2;
		private DeviceInfo2 m_calledDev2;
		private DeviceInfo2 m_origDestDev2;
		private DeviceInfo2 m_transDev2;
		private DeviceInfo2 m_otherDev2;
		private DeviceInfo2 m_droppedDev2;
		private DeviceInfo2 m_connDev2;
		private ArrayList m_parties2;
		public void ForceFinalizeMiTaiEvent2() {System.GC.SuppressFinalize(this);}
	}

	/// <summary>
	/// Builds a plain MiTaiEvent from a MiTaiEvent2 and drops the fields that only MiTaiEvent2 has.
	/// </summary>
	public class MiTaiEventConversion
	{
		public static MiTaiEvent MiTaiEvent2_to_MiTaiEvent(MiTaiEvent2 pmte2)
		{
			// Device records and the Parties list are assigned by reference, so the result shares
			// those objects with pmte2.
			MiTaiEvent pmte = new MiTaiEvent(pmte2.MonitorHandle);
			pmte.ACDAgentGroup = pmte2.ACDAgentGroup;
			pmte.CalledDevice = pmte2.CalledDevice;
			pmte.CallingDevice = pmte2.CallingDevice;
			pmte.ConnectedDevice = pmte2.ConnectedDevice;
			pmte.DialledDigits = pmte2.DialledDigits;
			pmte.DroppedDevice = pmte2.DroppedDevice;
			pmte.EventCallID = pmte2.EventCallID;
			pmte.EventCause = pmte2.EventCause;
			pmte.EventFeature = pmte2.EventFeature;
			pmte.EventName = pmte2.EventName;
			pmte.EventTime = pmte2.EventTime;
			// Remaps four type codes and passes the rest through: 3025 becomes 3030, 3027 becomes
			// 3025, 3028 becomes 3026 and 3029 becomes 3027. Example: EventForwardFeature (3029)
			// comes out as EventActivateFeature, while EventCallHeld (3007) stays 3007.
			switch(pmte2.EventType){
				case(MiTaiEvent.EventRemotePartyUpdate): { pmte.EventType = 3030; break;}
				case(MiTaiEvent.EventActivateFeature): { pmte.EventType = MiTaiEvent.EventRemotePartyUpdate; break;}
				case(MiTaiEvent.EventACDAgentFeature): { pmte.EventType = 3026; break;}
				case(MiTaiEvent.EventForwardFeature): { pmte.EventType = MiTaiEvent.EventActivateFeature; break;}
				default:{ pmte.EventType = pmte2.EventType; break;}
			}
			// Reads the MiTaiEvent2 getter. The base setter's 0 rule then applies again, which
			// leaves a nonzero mask unchanged.
			pmte.FeaturesAllowed = pmte2.FeaturesAllowed;
			pmte.OriginalDestDevice = pmte2.OriginalDestDevice;
			pmte.OtherDevice = pmte2.OtherDevice;
			pmte.Parties = pmte2.Parties;
			pmte.State = pmte2.State;
			pmte.TransferringDevice = pmte2.TransferringDevice;
			return pmte;
		}
	}

	/* Semaphore is used to signal a running worker thread
	 * provides a method to signal/acquire a "lock"
	 */
	public class Semaphore {
		/// <summary>
		/// Counting semaphore built on this object's Monitor. The count is how many acquisitions
		/// can succeed without waiting. SharedQueue passes 0, so its first wait blocks until a
		/// Signal.
		/// </summary>
		public Semaphore( int initialCount ) {
			m_count = initialCount;
		}
		/// <summary>
		/// Blocks until the count is positive, then takes one unit. Monitor.Wait releases the lock
		/// while sleeping and retakes it before returning. The while loop checks the count again
		/// because another caller may take the unit between the Pulse and the wake-up.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool AquireLockWait() {
			try {
				Monitor.Enter(this);
				while(m_count <= 0) {
					if(!Monitor.Wait(this)) { Monitor.Exit(this); return false; }
				}
				m_count--;
			} finally { Monitor.Exit(this); }
			return true;
		}
		/// <summary>
		/// Fails only when another thread holds the monitor. Otherwise it decrements without
		/// checking the count, so the count can drop below zero, and later AquireLockWait calls
		/// then block until enough Signal calls raise it above zero.
		/// </summary>
		[return: MarshalAs(UnmanagedType.U1)]
		public bool AquireLockNoWait() {
			if(!Monitor.TryEnter(this)) { return false; }
			try {
				m_count--;
			} finally { Monitor.Exit(this); }
			return true;
		}
		/// <summary>
		/// Adds one unit and wakes at most one waiter. The count is raised under the lock before
		/// Pulse, so the woken thread finds it already incremented. With no waiter, the unit is
		/// kept for the next acquire.
		/// </summary>
		public void Signal() {
			try {
				Monitor.Enter(this);
				m_count++;
				Monitor.Pulse(this);
			} finally { Monitor.Exit(this); }
		}
		public void ForceFinalizeSemaphore() {System.GC.SuppressFinalize(this);}
		int m_count;
	}

	/* SharedQueue -
	 * used to share communications between service (this class, a "library" to developer)
	 * and a messaging system who is passed commands from service and provides asynchronous
	 * results to service via this class.
	 */
	public class SharedQueue {
		/// <summary>
		/// Queue.Synchronized makes each Enqueue, Dequeue and Count call atomic, and 10 is only the
		/// initial capacity. The semaphore starts at 0, so Dequeue waits for the first Signal.
		/// </summary>
		public SharedQueue() {
			m_q = Queue.Synchronized(new Queue(10));
			m_sem = new Semaphore(0);
			shuttingDown = false;
		}
		/// <summary>
		/// Sets the flag before signalling so the woken consumer sees it and returns null. One
		/// Signal releases one blocked Dequeue.
		/// </summary>
		public void Shutdown() { shuttingDown = true; m_sem.Signal(); }
		/// <summary>
		/// Enqueues before signalling, so a consumer woken by the Signal finds the item. Each event
		/// adds one unit to the semaphore.
		/// </summary>
		public void Enqueue(MiTaiEvent2 mte2) { m_q.Enqueue(mte2); m_sem.Signal(); }
		// Waits for the next event; null once Shutdown has been called.
		public MiTaiEvent2 Dequeue() {
			// The queue is checked before each wait, so units left over from items already taken
			// only cause an extra pass round the loop. After Shutdown, events still in the queue
			// are not returned.
			while(m_q.Count == 0 && !shuttingDown) { m_sem.AquireLockWait(); }
			return shuttingDown ? null : (MiTaiEvent2)m_q.Dequeue();
		}

		bool shuttingDown;
		Queue m_q;
		Semaphore m_sem;
		public void ForceFinalizeSharedQueue() {System.GC.SuppressFinalize(this);}
	}
	/// <summary>
	/// Numeric codes for setting and reading each forward mode. Each Get code is the matching Set
	/// code plus 6, for example NAINT 2087 and 2093.
	/// </summary>
	public class ForwardModes {
		public const int SetForwardModeNAINT = 2087;
		public const int SetForwardModeNAEXT = 2086;
		public const int SetForwardModeBINT = 2089;
		public const int SetForwardModeBEXT = 2088;
		public const int SetForwardModeALWAYS = 2090;

		public const int GetForwardModeNAINT = 2093;
		public const int GetForwardModeNAEXT = 2092;
		public const int GetForwardModeBINT = 2095;
		public const int GetForwardModeBEXT = 2094;
		public const int GetForwardModeALWAYS = 2096;
		public void ForceFinalizeForwardModes() {System.GC.SuppressFinalize(this);}
	}
	/// <summary>
	/// Public-field record of a line. IS_VALID defaults to false and the strings to null until a
	/// caller fills them, unlike DeviceInfo, which starts with empty strings.
	/// </summary>
	[Serializable]
	public class LineInformation {
		public const int LINE_TYPE_VOICE_SET = 9212;
		public const int LINE_TYPE_MULTICALL_GROUP = 9208;
		public const int LINE_TYPE_KEYLINE = 9211;
		public bool IS_VALID;
		public int LINE_TYPE;
		public int NUM_MEMBERS;
		public string LINE_NAME;
		public string DN;
		public void ForceFinalizeLineInformation() {System.GC.SuppressFinalize(this);}
	}
}

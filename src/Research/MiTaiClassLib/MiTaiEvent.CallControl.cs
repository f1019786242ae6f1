using System;

namespace SyriFen.Research.MiTaiClassLib
{
	/* The call-control event types, causes and states of the newer MiTAI event set. Where
	 * a name stands for an event, cause or state already defined in PBX.cs it takes that value.
	 */
	public partial class MiTaiEvent
	{
	#region CONSTANTS
		//Event Types (call control)
		public const int EvtTypeCallControlCallCleared			= 3001;
		public const int EvtTypeCallControlCallConferenced		= 3002;
		public const int EvtTypeCallControlCallDelivered		= 3003;
		public const int EvtTypeCallControlCallEstablished		= 3005;
		public const int EvtTypeCallControlCallFailed			= 3006;
		public const int EvtTypeCallControlCallHeld				= 3007;
		public const int EvtTypeCallControlCallOriginated		= 3008;
		public const int EvtTypeCallControlCallQueued			= 3009;
		public const int EvtTypeCallControlCallReceived			= 3010;
		public const int EvtTypeCallControlCallRetrieved		= 3011;
		public const int EvtTypeCallControlCallTransferred		= 3012;
		public const int EvtTypeCallControlConferenceHeld		= 3020;
		public const int EvtTypeCallControlAccountCodeSet		= 3022;
		public const int EvtTypeCallControlRemotePartyUpdate	= 3025;
		// A call dropped from this device; EventDeviceDropped (3013) is a device leaving a call.
		public const int EvtTypeCallControlCallDropped			= 3019;

		//States
		public const int StateDestAccepted			= 13;
		public const int StateDestInService			= 12;
		public const int StateCallingDeviceHeld		= 15;
		public const int StateDestQueuedAttempted	= 16;

		//Causes
		public const ushort CauseBusy							= 100;
		public const ushort CauseGeneralFailure					= 112;
		public const ushort CauseConsultationHold				= 133;
		public const ushort CauseCallRetrieved					= 229;
		public const ushort CauseIncomingCall					= 197;
		public const ushort CauseAdhocConference				= 500;
		public const ushort CauseAgentDisconnecting				= 501;
		public const ushort CauseCallFailedReorderTone			= 502;
		public const ushort CauseCallHoldPartyRecovery			= 503;
		public const ushort CauseCallParked						= 504;
		public const ushort CauseCallReleasedWithoutHangup		= 505;
		public const ushort CauseCallUnassigned					= 506;
		public const ushort CauseCallUnheld						= 507;
		public const ushort CauseCallerAbandoned				= 508;
		public const ushort CauseConnectedDeviceAccountCodeEntered	= 509;
		public const ushort CauseDirectPage						= 510;
		public const ushort CauseExecutiveQueue					= 511;
		public const ushort CauseForcedAvailable				= 512;
		public const ushort CauseHolding						= 513;
		public const ushort CauseLocalHold						= 514;
		public const ushort CauseNoAnswerSourceDirected			= 515;
		public const ushort CauseOtherQualityRecording			= 516;
		public const ushort CauseOutOfService					= 517;
		public const ushort CauseParkedCall						= 518;
		public const ushort CauseRedirectOnNoAnswer				= 519;
		public const ushort CauseResourcesNotAvailable			= 520;
		public const ushort CauseRetrieveParked					= 521;
		public const ushort CauseSourceOutOfService				= 522;
		public const ushort CauseSourceQualityRecording			= 523;
		public const ushort CauseTransferingCall				= 524;
		public const ushort CauseTrunkFailure					= 525;
		public const ushort CauseUnholdingDevice				= 526;
	#endregion //CONSTANTS
	}
}

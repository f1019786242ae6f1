/*
 * Turns MiTaiEvent2 records into readable log text. EventToString is the entry point: it joins the
 * event's name, monitor handle, time and call ID with a directory number passed in by the caller.
 * It calls EventStateToString and EventCauseToString to replace the state and cause codes with the
 * names of the matching MiTaiEvent constants. None of the methods keep state of their own; they
 * only read the event they are given. Codes with no matching case fall back to their raw ToString
 * text rather than failing, so every event can still be logged.
 */
using System;

using SyriFen.Research.MiTaiClassLib;
using System.Text;

namespace SyriFen.Telephony
{
    /// <summary>
    /// Being static and internal, it is reachable only from this assembly and is called without
    /// creating an instance.
    /// </summary>
    internal static class MitaiLoggingUtil
    {
        /// <summary>
        /// Returns the name of the MiTaiEvent constant equal to the event's State. A null event
        /// throws NullReferenceException when State is read.
        /// </summary>
        public static String EventStateToString(MiTaiEvent2 mte)
        {
            switch (mte.State)
            {
                case MiTaiEvent.StateDelivered:
                    return "StateDelivered";
                case MiTaiEvent.StateEstablished:
                    return "StateEstablished";
                case MiTaiEvent.StateExtInUse:
                    return "StateExtInUse";
                case MiTaiEvent.StateFailed:
                    return "StateFailed";
                case MiTaiEvent.StateHeld:
                    return "StateHeld";
                case MiTaiEvent.StateIdle:
                    return "StateIdle";
                case MiTaiEvent.StateNil:
                    return "StateNil";
                case MiTaiEvent.StateOriginated:
                    return "StateOriginated";
                case MiTaiEvent.StateOutOfService:
                    return "StateOutOfService";
                case MiTaiEvent.StateQueued:
                    return "StateQueued";
                case MiTaiEvent.StateReceived:
                    return "StateReceived";
                case MiTaiEvent.StateUnavailable:
                    return "StateUnavailable";
                default:
                    // A state equal to none of the listed constants is still logged, as its plain
                    // ToString text, instead of throwing or being dropped.
                    return mte.State.ToString();
            }
        }

        /// <summary>
        /// Works like EventStateToString but reads EventCause and checks it against the cause
        /// constants listed below.
        /// </summary>
        public static String EventCauseToString(MiTaiEvent2 mte)
        {
            switch (mte.EventCause)
            {
                // Each name is the constant's own name, so log searches use that spelling.
                case MiTaiEvent.CauseAccountCodeSetSuccess:
                    return "CauseAccountCodeSetSuccess";
                case MiTaiEvent.CauseACDCallReceived:
                    return "CauseACDCallReceived";
                case MiTaiEvent.CauseACDSilentMonitor:
                    return "CauseACDSilentMonitor";
                case MiTaiEvent.CauseACDSilentMonitorDropped:
                    return "CauseACDSilentMonitorDropped";
                case MiTaiEvent.CauseACDSilentMonitorEst:
                    return "CauseACDSilentMonitorEst";
                case MiTaiEvent.CauseAlternateCallInvoked:
                    return "CauseAlternateCallInvoked";
                case MiTaiEvent.CauseAnswered:
                    return "CauseAnswered";
                case MiTaiEvent.CauseCallbackInvoked:
                    return "CauseCallbackInvoked";
                case MiTaiEvent.CauseCallbackMatured:
                    return "CauseCallbackMatured";
                case MiTaiEvent.CauseCallIsWaiting:
                    return "CauseCallIsWaiting";
                case MiTaiEvent.CauseCallQueued:
                    return "CauseCallQueued";
                case MiTaiEvent.CauseConferenceMemberDropped:
                    return "CauseConferenceMemberDropped";
                case MiTaiEvent.CauseConferenceSplit:
                    return "CauseConferenceSplit";
                case MiTaiEvent.CauseConferenceSplitInvoked:
                    return "CauseConferenceSplitInvoked";
                case MiTaiEvent.CauseConfRetrieveInvoked:
                    return "CauseConfRetrieveInvoked";
                case MiTaiEvent.CauseConsCallInvoked:
                    return "CauseConsCallInvoked";
                case MiTaiEvent.CauseConsHeldPartyDropped:
                    return "CauseConsHeldPartyDropped";
                case MiTaiEvent.CauseConsHold:
                    return "CauseConsHold";
                case MiTaiEvent.CauseDestinationBusy:
                    return "CauseDestinationBusy";
                case MiTaiEvent.CauseDestinationDND:
                    return "CauseDestinationDND";
                case MiTaiEvent.CauseDestinationNotObtainable:
                    return "CauseDestinationNotObtainable";
                case MiTaiEvent.CauseDestinationUnavailable:
                    return "CauseDestinationUnavailable";
                case MiTaiEvent.CauseErrorDetected:
                    return "CauseErrorDetected";
                case MiTaiEvent.CauseHardHeldPartyDropped:
                    return "CauseHardHeldPartyDropped";
                case MiTaiEvent.CauseHardHold:
                    return "CauseHardHold";
                case MiTaiEvent.CauseHardHoldInvoked:
                    return "CauseHardHoldInvoked";
                case MiTaiEvent.CauseInvalidAccountCode:
                    return "CauseInvalidAccountCode";
                case MiTaiEvent.CauseNetworkBusy:
                    return "CauseNetworkBusy";
                case MiTaiEvent.CauseNetworkNotObtainable:
                    return "CauseNetworkNotObtainable";
                case MiTaiEvent.CauseNewCall:
                    return "CauseNewCall";
                case MiTaiEvent.CauseNoAnswer:
                    return "CauseNoAnswer";
                case MiTaiEvent.CauseNoSuchNumber:
                    return "CauseNoSuchNumber";
                case MiTaiEvent.CauseOtherDeviceCleared:
                    return "CauseOtherDeviceCleared";
                case MiTaiEvent.CauseOtherDeviceDropped:
                    return "CauseOtherDeviceDropped";
                case MiTaiEvent.CausePrivilegeViolation:
                    return "CausePrivilegeViolation";
                case MiTaiEvent.CauseQueuedPartyDropped:
                    return "CauseQueuedPartyDropped";
                case MiTaiEvent.CauseRecallHeldParty:
                    return "CauseRecallHeldParty";
                case MiTaiEvent.CauseRedirectedTo:
                    return "CauseRedirectedTo";
                case MiTaiEvent.CauseRetrieve:
                    return "CauseRetrieve";
                case MiTaiEvent.CauseRetrieveInvoked:
                    return "CauseRetrieveInvoked";
                case MiTaiEvent.CauseSupervisedTransfer:
                    return "CauseSupervisedTransfer";
                case MiTaiEvent.CauseThisDeviceDropped:
                    return "CauseThisDeviceDropped";
                case MiTaiEvent.CauseTransferToBusy:
                    return "CauseTransferToBusy";
                case MiTaiEvent.CauseTrunkBusy:
                    return "CauseTrunkBusy";
                case MiTaiEvent.CauseUnsupervisedTransfer:
                    return "CauseUnsupervisedTransfer";
                default:
                    // An unlisted cause prints as its raw value, so the log line is still
                    // complete.
                    return mte.EventCause.ToString();
            }
        }

        /// <summary>
        /// Builds one log fragment per event. The dn argument is not read from the event, so the
        /// caller must supply the directory number it links to the monitor.
        /// </summary>
        public static String EventToString(MiTaiEvent2 mte2, String dn)
        {
            // The result starts with a colon, so it can follow other colon-separated log text
            // directly. With dn "2001", a StateIdle state and a CauseNewCall cause, the result
            // reads
            // :MiTaiEvent(name):Mon(handle):State(StateIdle):DN(2001):Time(time):EventCallID(id):Cause(CauseNewCall):CallID(id).
            // A null mte2 throws NullReferenceException when EventName is read.
            StringBuilder mte2sb = new StringBuilder(":MiTaiEvent(");
            mte2sb.Append(mte2.EventName);
            mte2sb.Append("):Mon(");
            mte2sb.Append(mte2.MonitorHandle);
            mte2sb.Append("):State(");
            mte2sb.Append(MitaiLoggingUtil.EventStateToString(mte2));
            mte2sb.Append("):DN(");
            // StringBuilder.Append with a null string appends nothing, so a null dn gives DN()
            // rather than an exception.
            mte2sb.Append(dn);
            mte2sb.Append("):Time(");
            // EventTime is written in whatever form its own ToString produces.
            mte2sb.Append(mte2.EventTime);
            mte2sb.Append(")");
            // From here on the parts are joined by string concatenation before being appended; a
            // null part becomes empty text.
            mte2sb.Append(":EventCallID(" + mte2.EventCallID + ")");
            // The call ID is written a second time, under the CallID label after the cause, so
            // both the EventCallID and CallID labels appear in every result with the same value.
            mte2sb.Append(":Cause(" + MitaiLoggingUtil.EventCauseToString(mte2) + "):CallID(" + mte2.EventCallID + ")");
            // Each call builds a new string from scratch; the StringBuilder is not kept or reused
            // between calls.
            return mte2sb.ToString();
        }
    }
}

/*
 * Tracks one monitored line's call on a MiTAI switch and issues call operations for it. Each
 * switch event enters HandleMitaiEvent, which stores it as LastEvent, dispatches call-control
 * types through HandleCallControlEvent to a fire… handler, and then signals settling for the
 * background waiters. The handlers rewrite activeCall's status, detail and party list, then raise
 * the matching client event plus StatusChanged. Public operations take the same lock(this) and
 * send requests with the monitor handle through the invoker. Digits after commas, account codes
 * and hang-up-after-retrieve run on background threads that wait on the three pooled
 * AutoResetEvents until the events they depend on arrive.
 */
namespace SyriFen.Telephony
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics;
    using System.Text.RegularExpressions;
    using System.Threading;
    using SyriFen.Application;
    using SyriFen.Library;
    using SyriFen.Research.MiTaiClassLib;
    using SyriFen.Telephony.MiTai;
    using SyriFen.Text;

    public class MitaiCall : ICall, IDisposable
    {
        #region Call Variables
        #region Parent class variables
        /// <summary>
        /// Causes of the last ten events, oldest first. The LastEvent setter appends to it and
        /// trims it, and setting Monitor clears it. fireCallEstablished reads the second-last entry
        /// to learn what the cause was just before the current event.
        /// </summary>
        protected readonly List<ushort> causeList = new List<ushort>(10);
        /// <summary>
        /// Directory numbers that GetAllConferenceParties must not add as parties. Conference
        /// events caused by this line's own transfer or by an ad hoc conference add the last listed
        /// party. Park-related conference causes remove entries, and fireCallCleared empties the
        /// list.
        /// </summary>
        protected readonly List<string> ignoreList = new List<string>();
        #endregion Parent class variables

        /// <summary>
        /// Pool of wait handles shared by all instances, always accessed under lock(events).
        /// GetEvent takes handles from it, and Dispose returns them through ReleaseEvent.
        /// </summary>
        private static Queue<AutoResetEvent> events = new Queue<AutoResetEvent>();
        /// <summary>
        /// Static lock held while fireCallReceived scans the device's lines for a recall binding,
        /// so two lines cannot run that scan at the same time.
        /// </summary>
        private static object cblock = new object();

        /// <summary>
        /// Background thread that sends the digit groups following the first comma of a dialled
        /// number. StartOutpulseDigits aborts and joins any live instance before it creates a new
        /// one.
        /// </summary>
        private Thread dtmfThread;
        /// <summary>
        /// Set by fireCallOriginated. InvokeDialOperation resets it before queuing
        /// DialAccountCodeThread, which waits up to 10 seconds for it before dialling an account
        /// code.
        /// </summary>
        private readonly AutoResetEvent waitCallOriginated = GetEvent(false);
        /// <summary>
        /// UnholdAndHangup resets it before requesting the retrieve. HandleCallControlEvent sets it
        /// on every Retrieved event and on Held events whose CanHoldCall flag is set, which wakes
        /// HangupRetrievedThread.
        /// </summary>
        private readonly AutoResetEvent waitCallRetrieved = GetEvent(false);
        /// <summary>
        /// Set by signalCallStatusChange for settling event types. OutpulseDigitsThread blocks on
        /// it without a timeout before it sends any DTMF group.
        /// </summary>
        private readonly AutoResetEvent waitCallSettled = GetEvent(false);

        /// <summary>
        /// One entry per comma-separated group after the dialled number. An empty entry is a pause:
        /// it raises an Outpulsing event with no digits and waits like any other group.
        /// </summary>
        private readonly Queue<string> dtmfDigitsQueue = new Queue<string>();

        /// <summary>
        /// Count of settling events since StartOutpulseDigits reset it to zero. The settling event
        /// that releases the DTMF thread makes it 1; a second one makes it 2, and
        /// AbortOutpulseDigits then stops sending.
        /// </summary>
        private uint callStatusChangedCounter;

        /// <summary>
        /// True while OutpulseDigitsThread is inside its send loop. The thread's finally block
        /// clears it on every exit path.
        /// </summary>
        private bool outpulsingDigits;
        /// <summary>
        /// Set by UnholdAndHangup when a held call must first be retrieved. HangupRetrievedThread
        /// clears it after the retrieve has been seen and the hang-up attempted.
        /// </summary>
        private bool isHangingUp;

        /// <summary>
        /// Index of another line on the same device that an auto-recall call on this line is bound
        /// to, or -1. fireCallReceived sets it; Monitor, CallCleared and CallEstablished reset it.
        /// Answer uses it to answer on the bound line instead.
        /// </summary>
        private int callbackLineId = -1;

        /// <summary>
        /// Null until first assigned; the matching properties hand out a new empty event instead,
        /// so callers can always read EventCallID and device fields.
        /// </summary>
        private MiTaiEvent2 _lastACD2GroupEvent, _lastACDCallReceivedEvent;
        /// <summary>
        /// Starts as an empty event so that the Can… properties and handlers can be read before the
        /// switch has sent anything.
        /// </summary>
        private MiTaiEvent2 lastEvent = new MiTaiEvent2();
        /// <summary>
        /// Set when an Established event carries the direct-page cause. While set, CanHold and
        /// CanMakeConsultationCall are false. Cleared, Dropped, Failed and Retrieved events reset
        /// it.
        /// </summary>
        protected bool directPage;
        /// <summary>
        /// Reset to false, together with moderatorURL, by signalCallStatusChange on cleared,
        /// received, device-dropped, in-service and out-of-service events.
        /// </summary>
        private bool qcOriented;
        private string moderatorURL;
        /// <summary>
        /// Stamped into every StatusChangeEventArgs this call raises, and used in the
        /// recall-binding log message.
        /// </summary>
        private readonly int lineNumber;

        /// <summary>
        /// Every switch request passes through this wrapper together with the current monitor
        /// handle; the Mitai property exposes and replaces its interface.
        /// </summary>
        private readonly MitaiOperationInvoker mitaiInvoker;

        /// <summary>
        /// Monitor handle sent with every operation. A value of -1 makes CanDial false.
        /// </summary>
        private int monitor;
        private readonly string extension;

        protected readonly MitaiLine line;
        /// <summary>
        /// Holds the current call. The LineStatus property reads and writes its Status, so it must
        /// not be null when any handler runs; EnsureActiveCall creates one before each call-control
        /// event.
        /// </summary>
        private MitaiCallData activeCall = new MitaiCallData();

        /// <summary>
        /// Read only by LogVerbose, so it has no effect unless DEBUG is defined and the switch is
        /// enabled in configuration.
        /// </summary>
        private readonly BooleanSwitch verboseLogging = new BooleanSwitch("VerboseTelephonySwitch",
            "A switch to enable verbose logging of all telephony related execution.");
        #endregion Call Variables

        #region Constructors
        /// <summary>
        /// Seeds the shared pool with three handles, as many as each instance takes in its field
        /// initialisers, so the first instance does not allocate.
        /// </summary>
        static MitaiCall()
        {
            for (var i = 0; i < 3; i++)
            {
                events.Enqueue(new AutoResetEvent(false));
            }
        }

        /// <summary>
        /// Stores the collaborators only. No request is sent to the switch here; the call's state
        /// starts to change only when events arrive.
        /// </summary>
        public MitaiCall(int lineNum, IMiTAIdotNETLite mtai, int hMon, String dn, MitaiLine line)
        {
            this.lineNumber = lineNum;
            this.mitaiInvoker = new MitaiOperationInvoker(mtai);
            this.monitor = hMon;
            this.extension = dn;
            this.moderatorURL = string.Empty;
            this.line = line;
        }
        #endregion

        /// <summary>
        /// Entry point for switch events on this line's monitor. The whole body runs under
        /// lock(this), so event handling never interleaves with the public operations or with the
        /// background threads' locked sections.
        /// </summary>
        internal void HandleMitaiEvent(MiTaiEvent2 mte2)
        {
            lock (this)
            {
                LastEvent = mte2;
                // Only the listed types reach a fire… handler. Any other type, for example
                // InService or MonitorSet, only replaces LastEvent and goes on to the settling
                // signal below.
                switch (LastEvent.EventType)
                {
                    case MiTaiEvent.EvtTypeCallControlCallCleared:
                    case MiTaiEvent.EvtTypeCallControlCallConferenced:
                    case MiTaiEvent.EvtTypeCallControlCallDelivered:
                    case MiTaiEvent.EvtTypeCallControlCallDropped:
                    case MiTaiEvent.EvtTypeCallControlCallEstablished:
                    case MiTaiEvent.EvtTypeCallControlCallFailed:
                    case MiTaiEvent.EvtTypeCallControlCallHeld:
                    case MiTaiEvent.EvtTypeCallControlCallOriginated:
                    case MiTaiEvent.EvtTypeCallControlCallQueued:
                    case MiTaiEvent.EvtTypeCallControlCallReceived:
                    case MiTaiEvent.EvtTypeCallControlCallRetrieved:
                    case MiTaiEvent.EvtTypeCallControlCallTransferred:
                    // Device-dropped events are routed to fireDeviceDropped through
                    // HandleCallControlEvent.
                    case MiTaiEvent.EventDeviceDropped:
                    case MiTaiEvent.EvtTypeCallControlConferenceHeld:
                    case MiTaiEvent.EvtTypeCallControlRemotePartyUpdate:
                    case MiTaiEvent.EvtTypeCallControlAccountCodeSet:
                        this.HandleCallControlEvent();
                        break;
                }
                // Runs after the handler so that a waiter released here sees the status the
                // handler has just written.
                this.signalCallStatusChange();
            }
        }

        /// <summary>
        /// Calls to this method are removed by the compiler unless DEBUG is defined; even then it
        /// logs only when the boolean switch is enabled.
        /// </summary>
        [Conditional("DEBUG")]
        void LogVerbose(String message)
        {
            if (this.verboseLogging.Enabled)
            {
                Log.LogMsg("MitaiCall", message);
            }
        }

        private MiTaiEvent2 LastEvent
        {
            get { return this.lastEvent; }
            set
            {
                this.lastEvent = value;
                // Every event that becomes LastEvent is recorded here, including the replayed ACD
                // event in HandleAcd2GroupEvent.
                this.causeList.Add(value.EventCause);
                // Keeps at most ten causes. The eleventh addition removes the oldest, so Count
                // stays at 10.
                if (this.causeList.Count > 10)
                {
                    this.causeList.RemoveAt(0);
                }
            }
        }

        #region Properties
        #region ICall and IMiTAIdotNetLite properties.

        public IMitaiLine Line
        {
            get { return this.line; }
        }

        public string Extension
        {
            get { return this.line.Extension; }
        }

        public ICallData CallData
        {
            get { return this.activeCall.Published(); }
        }

        /// <summary>
        /// The capability properties forward flags of the last event received, so they describe the
        /// switch's view at that event rather than a live query.
        /// </summary>
        public bool CanTransfer
        {
            get { return this.LastEvent.CanTransferCall; }
        }

        /// <summary>
        /// A direct page blocks consultation even when the switch reports it as possible.
        /// </summary>
        public bool CanMakeConsultationCall
        {
            get { return this.LastEvent.CanMakeConsultationCall && !this.directPage; }
        }

        public bool CanConference
        {
            get { return this.LastEvent.CanConferenceCall; }
        }

        public bool CanTrade
        {
            get { return this.LastEvent.CanAlternateCall; }
        }

        public bool CanTradeToCampedOn
        {
            get { return this.LastEvent.CanTradeCall; }
        }

        public bool CanRedirect
        {
            get { return this.LastEvent.CanRedirectCall; }
        }

        public bool CanSetCallMeBack
        {
            get { return this.LastEvent.CanSetCallMeBack; }
        }

        public virtual bool CanAnswer
        {
            get { return this.LastEvent.CanAnswerCall; }
        }

        public bool CanSplit
        {
            get { return this.LastEvent.CanSplitConference; }
        }

        /// <summary>
        /// This property and the two after it read under lock(this), unlike the other capability
        /// properties.
        /// </summary>
        public bool CanHangup
        {
            get
            {
                lock (this)
                {
                    return this.LastEvent.CanClearCall;
                }
            }
        }

        public bool IsHangingUp
        {
            get
            {
                lock (this)
                {
                    return this.isHangingUp;
                }
            }
        }

        public bool IsOutpulsingDigits
        {
            get
            {
                lock (this)
                {
                    return this.outpulsingDigits;
                }
            }
        }

        public bool CanUnhold
        {
            get { return this.LastEvent.CanRetrieveCall; }
        }

        /// <summary>
        /// Depends on local state only: a valid monitor handle and a status of Disconnected,
        /// Dialtone or TransConfDialtone. LastEvent's flags are not consulted.
        /// </summary>
        public virtual bool CanDial
        {
            get { return ((this.monitor != -1) && ((this.LineStatus == LineStatus.Disconnected) || (this.LineStatus == LineStatus.Dialtone) || (this.LineStatus == LineStatus.TransConfDialtone))); }
        }

        /// <summary>
        /// Requires both the switch flag and one of the four TransConf statuses. Hangup relies on
        /// this to choose cancelling the consultation over clearing the call.
        /// </summary>
        public bool CanCancelConsultationCall
        {
            get
            {
                return this.LastEvent.CanCancelConsultationCall && ((this.LineStatus == LineStatus.TransConfIdle) || (this.LineStatus == LineStatus.TransConfDialtone) || (this.LineStatus == LineStatus.TransConfRingback) || (this.LineStatus == LineStatus.TransConfFailed));
            }
        }

        public bool CanHold
        {
            get { return this.LastEvent.CanHoldCall && !this.directPage; }
        }

        /// <summary>
        /// A new monitor handle drops the recall binding and the cause history, so neither carries
        /// over from the previous monitor.
        /// </summary>
        public int Monitor
        {
            get { return this.monitor; }
            set
            {
                this.callbackLineId = -1;
                this.monitor = value;
                this.causeList.Clear();
            }
        }

        public void Unhold()
        {
            lock (this)
            {
                InvokeMitaiOperation(this.Mitai.RetrieveCall);
            }
        }

        /// <summary>
        /// A held call is cleared in two steps: request a retrieve now, then let a pool thread wait
        /// for the Retrieved event and hang up. A call that is not held but can be cleared is hung
        /// up at once.
        /// </summary>
        public void UnholdAndHangup()
        {
            lock (this)
            {
                if (this.CallData.Status == LineStatus.ConversationHold)
                {
                    this.isHangingUp = true;
                    // Reset before the request so that a signal left from an earlier hold or
                    // retrieve cannot release the hang-up thread early.
                    this.waitCallRetrieved.Reset();
                    InvokeMitaiOperation(this.Mitai.RetrieveCall);
                    // The queued thread needs lock(this) to hang up, so it cannot act until this
                    // method and the event that answers the retrieve have released the lock.
                    ThreadPool.QueueUserWorkItem(this.HangupRetrievedThread);
                }
                else if (this.CanHangup)
                {
                    this.Hangup();
                }
            }
        }

        public void CompleteTransfer()
        {
            lock (this)
            {
                InvokeMitaiOperation(this.Mitai.TransferCall);
            }
        }

        /// <summary>
        /// Prefers the switch's alternate operation and falls back to trade; when neither flag is
        /// set, nothing is sent and an error is logged.
        /// </summary>
        public void Trade()
        {
            lock (this)
            {
                if (this.LastEvent.CanAlternateCall)
                {
                    InvokeMitaiOperation(this.Mitai.AlternateCall);
                }
                else if (this.LastEvent.CanTradeCall)
                {
                    InvokeMitaiOperation(this.Mitai.TradeCall);
                }
                else
                {
                    Log.LogError("MiTAITelephonyService", "CanTrade and CanAlternateCall are both false");
                }
            }
        }

        public void Hold()
        {
            lock (this)
            {
                InvokeMitaiOperation(this.Mitai.HoldCall);
            }
        }

        /// <summary>
        /// Dial operation results are reported through events, except that a failed request raises
        /// the Disconnected handler with whatever status the call currently has, so listeners can
        /// drop the attempt.
        /// </summary>
        public bool Dial(string number)
        {
            lock (this)
            {
                var success = this.InvokeDialOperation(number, this.Mitai.MakeCall);
                if (!success)
                {
                    this.RaiseTelephonyEvent(this.Disconnected);
                }
                return success;
            }
        }

        /// <summary>
        /// Redirect keeps only the part before the first comma and strips it to dialable
        /// characters; the parsed account code is not sent. For example, "9-555*12#,33" is sent as
        /// "9555*12#".
        /// </summary>
        public bool Redirect(string number)
        {
            lock (this)
            {
                String numberToReroute, accountCode;
                StringTools.ParseNumber(out numberToReroute, out accountCode, number);
                var numberWithOptPause = numberToReroute.Split(',');
                numberToReroute = ExtractMiTAIDiallableNumber(numberWithOptPause[0]);
                return this.InvokeMitaiOperation(this.Mitai.RedirectCall, numberToReroute);
            }
        }

        /// <summary>
        /// When this line shows a site-monitored recall bound to another line, the answer request
        /// is sent on that line's call and monitor instead of this one.
        /// </summary>
        public void Answer()
        {
            lock(this)
            {
                MitaiCall otherCall = null;
                if (this.ActiveCall != null && 
                    this.ActiveCall.StatusDetail == LineStatusDetail.SITE_MONITORED &&
                    this.callbackLineId != -1 &&
                    this.Line.LineNumber != this.callbackLineId)
                {
                    otherCall = (MitaiCall)((this.Line as MitaiLine).Device.GetLine(this.callbackLineId).Call);
                }
                if (otherCall != null)
                {
                    // Uses the other call's invoker and Mitai interface, so the request carries
                    // that call's monitor handle.
                    otherCall.InvokeMitaiOperation(otherCall.Mitai.AnswerCall);
                }
                else
                {
                    InvokeMitaiOperation(this.Mitai.AnswerCall);
                }
            }
        }

        public void Split()
        {
            lock (this)
            {
                InvokeMitaiOperation(this.Mitai.SplitConferenceCall);
            }
        }

        /// <summary>
        /// The call is hung up only when the switch accepted the call-me-back request.
        /// </summary>
        public void SetCallMeBack()
        {
            lock (this)
            {
                if (InvokeMitaiOperation(this.Mitai.SetCallMeBack))
                {
                    Hangup();
                }
            }
        }

        /// <summary>
        /// Null or empty digits send nothing. OutpulseDigitsThread calls this once per digit, so
        /// each call here may carry a single character.
        /// </summary>
        public virtual void GenerateDigits(string digits, int duration)
        {
            lock (this)
            {
                if (!String.IsNullOrEmpty(digits))
                {
                    this.InvokeMitaiOperation(this.Mitai.OutpulseDigits, digits);
                }
            }
        }

        /// <summary>
        /// Starts a consultation call through the same parsing, comma-digit and account-code
        /// handling as Dial, but a failure raises no Disconnected event.
        /// </summary>
        public bool TransConfInit(string dn)
        {
            lock (this)
            {
                return this.InvokeDialOperation(dn, this.Mitai.ConsultationCall);
            }
        }

        public void CompleteConference()
        {
            lock (this)
            {
                InvokeMitaiOperation(this.Mitai.MakeConferenceCall);
            }
        }

        /// <summary>
        /// The order of the tests matters: a held call is retrieved and then cleared, a pending
        /// consultation is cancelled, an ad hoc conference is cleared by the last event's call ID,
        /// and anything else is cleared on the monitor.
        /// </summary>
        public virtual void Hangup()
        {
            lock (this)
            {
                if (this.LineStatus == LineStatus.ConversationHold)
                {
                    UnholdAndHangup();
                }
                else if (this.CanCancelConsultationCall)
                {
                    // Cancelling leaves the held original call in place instead of clearing the
                    // whole call.
                    InvokeMitaiOperation(this.Mitai.CancelConsultationCall);
                }
                else if (this.LastEvent.EventCause == MiTaiEvent.CauseAdhocConference)
                {
                    // Clears the call identified by the last event rather than everything on the
                    // monitor.
                    InvokeMitaiOperation(this.Mitai.ClearCallByID, this.LastEvent.EventCallID);
                }
                else
                {
                    InvokeMitaiOperation(this.Mitai.ClearCall);
                }
            }
        }

        #region Events

        /// <summary>
        /// These events are raised either directly by a handler or through RaiseTelephonyEvent's
        /// status mapping; StatusChanged accompanies every raise. OutpulsingDigits comes from the
        /// DTMF thread.
        /// </summary>
        public event StatusChangeEventHandler TransConfConnected;
        public event StatusChangeEventHandler TransConfDialtone;
        public event StatusChangeEventHandler Holding;
        public event StatusChangeEventHandler TransConfDisconnected;
        public event StatusChangeEventHandler StatusChanged;
        public event StatusChangeEventHandler Disconnected;
        public event StatusChangeEventHandler TransConfRingback;
        public event StatusChangeEventHandler Conferenced;
        public event StatusChangeEventHandler Ringback;
        public event StatusChangeEventHandler RemoteHolding;
        public event StatusChangeEventHandler Connected;
        public event StatusChangeEventHandler Dialtone;
        public event OutpulseDigitsEventHandler OutpulsingDigits;
        public event StatusChangeEventHandler Offering;
        public event StatusChangeEventHandler Failed;
        public event StatusChangeEventHandler TransConfFailed;
        #endregion
        #endregion
        #endregion

        #region Implementation Methods

        /// <summary>
        /// Keeps only digits, '#' and '*'. For example, "9-555*12#" becomes "9555*12#", and a
        /// string with none of those characters becomes empty.
        /// </summary>
        private static String ExtractMiTAIDiallableNumber(String s)
        {
            return Regex.Replace(s, @"[^0123456789#\*]", "");
        }

        /// <summary>
        /// The first switch picks the events after which the call is considered settled; Delivered,
        /// Originated, Received, Queued and Retrieved are not among them. The second switch clears
        /// quality-control state when a call ends or arrives or the device changes service.
        /// </summary>
        private void signalCallStatusChange()
        {
            lock (this)
            {
                switch (LastEvent.EventType)
                {
                    case MiTaiEvent.EvtTypeCallControlCallCleared:
                    case MiTaiEvent.EvtTypeCallControlCallDropped:
                    case MiTaiEvent.EvtTypeCallControlCallEstablished:
                    case MiTaiEvent.EvtTypeCallControlCallFailed:
                    case MiTaiEvent.EvtTypeCallControlCallHeld:
                    case MiTaiEvent.EvtTypeCallControlCallTransferred:
                    case MiTaiEvent.EventDeviceDropped:
                    case MiTaiEvent.EventInService:
                    case MiTaiEvent.EventMonitorSet:
                    case MiTaiEvent.EventOutOfService:
                    case MiTaiEvent.EvtTypeCallControlConferenceHeld:
                        // Releases OutpulseDigitsThread. When dialling "555,12", Established is
                        // the first settling event, so "12" is sent only after the call connects.
                        waitCallSettled.Set();
                        ++this.callStatusChangedCounter;
                        break;
                }
                switch(LastEvent.EventType)
                {    
                    case MiTaiEvent.EvtTypeCallControlCallCleared:        
                    case MiTaiEvent.EvtTypeCallControlCallReceived:    
                    case MiTaiEvent.EventDeviceDropped:    
                    case MiTaiEvent.EventInService: 
                    case MiTaiEvent.EventOutOfService: 
                    {
                        this.qcOriented = false;
                        this.moderatorURL = string.Empty;
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// A clear in the queued-attempted state with the new-call cause is treated as a fresh
        /// origination (dial tone) rather than the end of the call.
        /// </summary>
        protected virtual void fireCallCleared()
        {
            lock (this)
            {
                this.callbackLineId = -1;
                this.ignoreList.Clear();
                if (LastEvent.State == MiTaiEvent.StateDestQueuedAttempted && LastEvent.EventCause == MiTaiEvent.CauseNewCall)
                {
                    this.fireCallOriginated();
                }
                else
                {
                    if (MiTaiEvent.EvtTypeCallControlCallDropped == LastEvent.EventType)
                    {
                        // A Dropped event ends the call with DISCONNECT_THIS; a Cleared event ends
                        // it with no detail.
                        this.EndCall(LineStatusDetail.DISCONNECT_THIS);
                    }
                    else
                    {
                        this.EndCall();
                    }

                    this.RaiseTelephonyEvent(this.Disconnected);

                    // Ending a call marks the line in service again and tells its listeners, if it
                    // had been flagged out of service.
                    if (!line.IsInService)
                    {
                        line.IsInService = true;
                        line.OnInServiceChanged(EventArgs.Empty);
                    }

                    CallRegister.ClearCallRegister(line, 0xffff);
                }
            }
        }

        protected virtual void fireCallConferenced()
        {
            lock (this)
            {
                // A conference caused by this line's own transfer: the last entry of the event's
                // party list is taken as the party just added and put on the ignore list, and the
                // party list is rebuilt from the event.
                if (MiTaiEvent.CauseTransferingCall == LastEvent.EventCause)
                {
                    //self action, adding party to existing call.
                    this.UpdateCall(LineStatus.Connected, LineStatusDetail.CALL_HAO);
                    int partiesCount = LastEvent.Parties.Count;
                    DeviceInfo di = (DeviceInfo)LastEvent.Parties[partiesCount - 1];
                    this.ignoreList.Add(di.DN);

                    this.activeCall.PartiesMap.Clear();
                    this.GetAllConferenceParties(this.activeCall);
                    this.RaiseTelephonyEvent();
                    return;
                }
                else if (LastEvent.EventCause == MiTaiEvent.CauseAdhocConference)
                {
                    // An ad hoc conference reaching an offered call turns it into a connected call
                    // with a newly registered ID; otherwise only the last listed party is ignored
                    // before the list is rebuilt.
                    if (LineStatus.Offering == this.LineStatus)
                    {
                        this.UpdateCall(LineStatus.Connected, LineStatusDetail.CALL_HAO);
                        this.activeCall.PartiesMap.Clear();
                        this.activeCall.CallID = CallRegister.RegisterCall(line, LastEvent.EventCallID);
                        this.activeCall.Origin = Origin.Internal;
                    }
                    else
                    {
                        this.activeCall.PartiesMap.Clear();
                        int partiesCount = LastEvent.Parties.Count;
                        DeviceInfo di = LastEvent.Parties[partiesCount - 1] as DeviceInfo;
                        this.ignoreList.Add(di.DN);
                    }
                    this.GetAllConferenceParties(this.activeCall);
                    this.RaiseTelephonyEvent();
                    return;
                }
                else if (LastEvent.EventCause == MiTaiEvent.CauseCallParked ||
                    LastEvent.EventCause == 18)
                {
                    // For park causes and cause 18, parties now listed by the event are taken off
                    // the ignore list so they can appear again; processing then continues with the
                    // general comparison below.
                    if (this.ignoreList.Count > 0)
                    {
                        foreach (DeviceInfo info in LastEvent.Parties)
                        {
                            this.ignoreList.Remove(info.DN);
                        }
                    }
                }

                // Compares known parties with the event's list minus this line. For example, 3
                // known against 3 listed (2 others) means a party is being traded, giving
                // TransConfIdle; 2 known against 3 listed means a party changed identity, giving
                // Connected; fewer known builds a new call.
                if ((this.activeCall.PartiesMap.Count > (LastEvent.Parties.Count - 1)) && this.CanTrade)
                {
                    this.LineStatus = LineStatus.TransConfIdle;
                    foreach (Party p in this.activeCall.PartiesMap)
                    {
                        if (p.Status == LineStatus.ConversationHold)
                        {
                            // Parties that were held and now appear in the event's list (other
                            // than this line's prime extension) become Connected. Every other
                            // party is set to ConversationHold, so the held and active roles swap.
                            Predicate<DeviceInfo> dp = (
                                DeviceInfo devInfo) => (devInfo.DN != line.PrimeExtension) && (devInfo.DN == p.Number);
                            if (this.FindDeviceInfo(dp) != null)
                            {
                                p.Status = LineStatus.Connected;
                                continue;
                            }
                        }
                        p.Status = LineStatus.ConversationHold;
                    }
                }
                else if (this.activeCall.PartiesMap.Count == (LastEvent.Parties.Count - 1))
                {
                    // The first known party missing from the event's list is taken as the one
                    // whose identity changed.
                    this.LineStatus = LineStatus.Connected;
                    Party p = this.activeCall.PartiesMap.Find(
                        delegate(Party party) { return this.FindDeviceInfo(party) == null; });

                    // The first listed device that is neither this line nor a known party gives
                    // the new number and name. UpdateParty moves the old ones into the redirecting
                    // fields.
                    foreach (DeviceInfo devInfo in LastEvent.Parties)
                    {
                        if (devInfo.DN != line.PrimeExtension && this.activeCall.PartiesMap.Find(
                            delegate(Party party) { return devInfo.DN == party.Number; }) == null)
                        {
                            // Check for non-null party and Non zero length update
                            if (p != null && devInfo.DN.Length > 0)
                            {
                                UpdateParty(p, devInfo.DN, devInfo.NAME);
                            }
                            // The loop stops at the first device not yet listed, whether or not an
                            // update happened.
                            break;
                        }
                    }
                    foreach (Party p0 in this.activeCall.PartiesMap)
                    {
                        p0.Status = this.LineStatus;
                    }
                }
                else
                {
                    // Any other count is rebuilt as a new conference with a freshly registered
                    // call ID and a restarted call timer.
                    this.UpdateCall(LineStatus.Connected, LineStatusDetail.NONE);
                    this.activeCall.PartiesMap.Clear();
                    this.activeCall.CallID = CallRegister.RegisterCall(line, LastEvent.EventCallID);
                    this.GetAllConferenceParties(this.activeCall);
                }
                this.RaiseTelephonyEvent();
            }
        }

        protected virtual void fireCallDelivered()
        {
            lock (this)
            {
                // Only the first delivery sets the original destination; later deliveries during
                // the same call keep it.
                if (this.activeCall.OriginalDestination.Length == 0)
                {
                    this.activeCall.OriginalDestination = LastEvent.OtherDevice.DN;
                }
                String redirNum, redirName;
                this.GetRedirectingInfo(out redirNum, out redirName);
                switch (this.activeCall.Status)
                {
                    // While consulting, the called device is added as a ringing consult party next
                    // to the held ones.
                    case LineStatus.TransConfDialtone:
                    case LineStatus.TransConfRingback:
                    case LineStatus.TransConfFailed:
                        this.UpdateCallAddParty(LineStatus.TransConfRingback, LastEvent.CalledDevice, redirNum, redirName);
                        this.RaiseTelephonyEvent(this.TransConfRingback);
                        break;

                    // Plain call states: the list is replaced by the single called party, and the
                    // call shows Ringback.
                    case LineStatus.Dialtone:
                    case LineStatus.Disconnected:
                    case LineStatus.Failed:
                    case LineStatus.Offering:
                    case LineStatus.Ringback:
                        this.activeCall.PartiesMap.Clear();
                        this.UpdateCallAddParty(LineStatus.Ringback, LastEvent.CalledDevice, redirNum, redirName);
                        this.RaiseTelephonyEvent(this.Ringback);
                        break;

                    // A remote-held call now ringing elsewhere: the held party is marked ringing
                    // and renamed only when its number equals the called device's number.
                    case LineStatus.Conferenced:
                        this.LineStatus = LineStatus.Ringback;
                        this.activeCall.StatusDetail = LineStatusDetail.NONE;
                        Party party = this.activeCall.FindParty(LineStatus.Conferenced);
                        if (party != null)
                        {
                            if (party.Number == LastEvent.CalledDevice.DN)
                            {
                                UpdateParty(party, LastEvent.CalledDevice.DN, LastEvent.CalledDevice.NAME);
                            }
                            party.Status = LineStatus.Ringback;
                        }
                        this.RaiseTelephonyEvent(this.Ringback);
                        break;

                    // An unsupervised transfer reaching a connected two-party call: its party is
                    // renamed to the called device, with the old identity moving to the
                    // redirecting fields.
                    case LineStatus.Idle:
                        Log.LogInfo("telephonydebug", "CallDelivered event with cause UnsupervisedTransfer while in state Connected");
                        this.LineStatus = LineStatus.Ringback;
                        this.activeCall.StatusDetail = LineStatusDetail.NONE;
                        // FindParty can return null here. UpdateParty tolerates that, and the
                        // Status assignment is skipped.
                        Party party1 = this.activeCall.FindParty(LineStatus.Idle);
                        UpdateParty(party1, LastEvent.CalledDevice.DN, LastEvent.CalledDevice.NAME);
                        if (party1 != null)
                        {
                            party1.Status = LineStatus.Ringback;
                        }

                        this.RaiseTelephonyEvent(this.Ringback);
                        break;

                    // In a consultation, each party marked Conferenced takes the called device's
                    // identity and is shown as ringing.
                    case LineStatus.TransConfIdle:
                        this.LineStatus = LineStatus.TransConfRingback;
                        this.activeCall.StatusDetail = LineStatusDetail.NONE;
                        foreach (Party p in this.activeCall.PartiesMap)
                        {
                            if (LineStatus.Conferenced == p.Status)
                            {
                                UpdateParty(p, LastEvent.CalledDevice.DN, LastEvent.CalledDevice.NAME);
                                p.Status = LineStatus.Ringback;
                            }
                        }
                        this.RaiseTelephonyEvent();
                        break;
                }
            }
        }

        /// <summary>
        /// Update ActiveCall with Info and add Party.
        /// </summary>
        /// <param name="status"></param>
        /// <param name="devInfo"></param>
        /// <param name="redirNum"></param>
        /// <param name="redirName"></param>
        private void UpdateCallAddParty(LineStatus status, DeviceInfo devInfo, String redirNum, String redirName)
        {
            // The status goes through LineStatus, so the call and the new party carry the same
            // value. Unlike UpdateCall, the call timer is left unchanged.
            this.LineStatus = status;
            this.activeCall.StatusDetail = LineStatusDetail.NONE;
            this.activeCall.PartiesMap.Add(new Party(devInfo.DN, devInfo.NAME, redirNum, redirName, status));
        }

        /// <summary>
        /// A null party is ignored. Otherwise the old identity becomes the redirecting one: party
        /// 200 "A" updated to 300 "B" ends with number 300, name B, redirecting 200 and A.
        /// </summary>
        private static void UpdateParty(Party p, String newNumber, String newName)
        {
            if (p != null)
            {
                p.RedirectingName = p.Name;
                p.RedirectingNumber = p.Number;
                p.Number = newNumber;
                p.Name = newName;
            }
        }

        /// <summary>
        /// Chooses by the incoming-call cause first and then by the status before the event.
        /// RaiseTelephonyEvent maps Idle to the Connected event and Connected to Conferenced, so
        /// Idle here means a connected two-party call.
        /// </summary>
        protected virtual void fireCallEstablished()
        {
            lock (this)
            {
                this.callbackLineId = -1;
                String redirNum, redirName;
                this.GetRedirectingInfo(out redirNum, out redirName);
                if (MiTaiEvent.CauseIncomingCall == LastEvent.EventCause) 
                {
                    // More than one party other than this line makes it a conference; otherwise it
                    // is a two-party call.
                    this.LineStatus = this.moreThanOneNotMe() ? LineStatus.Connected : LineStatus.Idle;
                    Party p = null;
                    // With several listed parties, the first known party still in the event's list
                    // is renamed; with one known party, that party is renamed. Otherwise p stays
                    // null and UpdateParty does nothing.
                    if (LastEvent.Parties.Count > 1)
                    {
                        p = this.activeCall.PartiesMap.Find(
                            delegate(Party party) { return this.FindDeviceInfo(party) != null; });
                    }
                    else if (this.activeCall.PartiesMap.Count == 1)
                    {
                        p = this.activeCall.PartiesMap[0];
                    }
                    UpdateParty(p, LastEvent.ConnectedDevice.DN, LastEvent.ConnectedDevice.NAME);
                    foreach (Party p0 in this.activeCall.PartiesMap)
                    {
                        p0.Status = this.LineStatus;
                    }

                    this.RaiseTelephonyEvent();
                }
                else if (this.activeCall.Status == LineStatus.TransConfRingback)
                {
                    // The consulted party answered: held parties are kept, everything else is
                    // dropped, and the answering device is added as the consult party.
                    this.LineStatus = LineStatus.TransConfIdle;
                    this.activeCall.StatusDetail = LineStatusDetail.NONE;
                    List<Party> tempList = 
                        this.activeCall.PartiesMap.FindAll(delegate (Party p) { return p.Status == LineStatus.ConversationHold; });
                    this.activeCall.PartiesMap.Clear();
                    this.activeCall.PartiesMap.AddRange(tempList);
                    Party party = new Party(LastEvent.ConnectedDevice.DN, LastEvent.ConnectedDevice.NAME, redirNum, redirName, LineStatus.TransConfIdle);
                    this.activeCall.PartiesMap.Add(party);
                    this.RaiseTelephonyEvent(this.TransConfConnected);
                }
                else if (this.activeCall.Status == LineStatus.Connected)
                {
                    // A consultation established from a connected call. The first party that
                    // IsSameParty matches becomes the consult party and the rest go on hold; a
                    // party still showing the trunk number gets the device number, with the trunk
                    // number kept as redirecting.
                    if (LastEvent.EventCause == MiTaiEvent.CauseHolding)
                    {
                        this.LineStatus = LineStatus.TransConfIdle;
                        this.activeCall.StatusDetail = LineStatusDetail.NONE;
                        bool found = false;
                        foreach (Party p in this.activeCall.PartiesMap)
                        {
                            if (IsSameParty(LastEvent.ConnectedDevice, p) && !found)
                            {
                                p.Status = LineStatus.TransConfIdle;
                                if (p.Number == LastEvent.ConnectedDevice.TRUNK_NUMBER)
                                {
                                    p.Number = LastEvent.ConnectedDevice.DN;
                                    p.RedirectingNumber = LastEvent.ConnectedDevice.TRUNK_NUMBER;
                                }
                                found = true;
                            }
                            else
                            {
                                p.Status = LineStatus.ConversationHold;
                            }
                        }
                        this.RaiseTelephonyEvent(this.TransConfConnected);
                    }
                    else if (LastEvent.EventCause == MiTaiEvent.CauseUnholdingDevice)
                    {
                        // The party list is replaced by the unheld device alone, as a two-party
                        // call.
                        this.activeCall.PartiesMap.Clear();
                        this.UpdateCallAddParty(LineStatus.Idle, LastEvent.ConnectedDevice, string.Empty, string.Empty);
                        this.RaiseTelephonyEvent(this.Connected);
                    }
                }
                else if (this.activeCall.Status == LineStatus.Ringback)
                {
                    // An outgoing call answered: the timer restarts, an empty party list is built
                    // from the event, and each party takes the answering device's identity when
                    // its number is not empty.
                    this.UpdateCall(LineStatus.Idle, LineStatusDetail.NONE);
                    if (this.activeCall.PartiesMap.Count == 0)
                    {
                        this.UpdateParties(this.activeCall);
                    }
                    foreach (Party p in this.activeCall.PartiesMap)
                    {
                        // If valid new caller number.
                        if (this.LastEvent.ConnectedDevice.DN.Length > 0)
                        {
                            p.Number = this.LastEvent.ConnectedDevice.DN;
                            p.Name = LastEvent.ConnectedDevice.NAME;
                            p.RedirectingNumber = redirNum;
                            p.RedirectingName = redirName;

                            this.activeCall.OriginalDestination = this.LastEvent.ConnectedDevice.DN;
                        }
                        p.Status = LineStatus.Idle;
                    }
                    this.RaiseTelephonyEvent(this.Connected);
                }
                else if (this.activeCall.Status == LineStatus.Dialtone)
                {
                    // A direct page from dial tone blocks hold and consultation for the rest of
                    // the call.
                    if (MiTaiEvent.CauseDirectPage == LastEvent.EventCause)
                    {
                        this.directPage = true;
                        Log.LogMsg("MiTAITelephonyService", "Direct Page outgoing call");
                    }

                    this.UpdateCall(LineStatus.Idle, LineStatusDetail.NONE);
                    this.activeCall.PartiesMap.Add(new Party (LastEvent.ConnectedDevice.DN, LastEvent.ConnectedDevice.NAME, this.LineStatus));
                    this.RaiseTelephonyEvent(this.Connected);
                }
                else if(this.activeCall.Status == LineStatus.Offering)
                {
                    // An offered call answered. The timer restarts only when at least two causes
                    // are recorded and the second-last is not a held-party recall, so a recall
                    // keeps the start time that fireCallReceived copied.
                    this.LineStatus = LineStatus.Idle;
                    this.activeCall.StatusDetail = LineStatusDetail.NONE;

                    // Track call start time, exempting times due to hold-away event.
                    if (this.causeList.Count > 1 && this.causeList[this.causeList.Count - 2] != MiTaiEvent.CauseRecallHeldParty)
                    {
                        this.activeCall.StartTime = TimerService.Instance.CurrentTime;
                    }
                    this.activeCall.EndTime = TimeSpan.Zero;

                    foreach (Party p in this.activeCall.PartiesMap)
                    {
                        // If valid new caller number.
                        if (this.LastEvent.CallingDevice.DN.Length > 0)
                        {
                            p.Number = this.LastEvent.CallingDevice.DN;
                            p.Name = this.LastEvent.CallingDevice.NAME;
                            p.RedirectingNumber = redirNum;
                            p.RedirectingName = redirName;
                        }
                        p.Status = LineStatus.Idle;
                    }
                    this.RaiseTelephonyEvent(this.Connected);
                }
                else if (this.activeCall.Status == LineStatus.Conferenced)
                {
                    // A remote-held call becomes an active two-party call again, with parties
                    // rebuilt from the event.
                    this.LineStatus = LineStatus.Idle;
                    this.activeCall.StatusDetail = LineStatusDetail.NONE;
                    this.UpdateParties(this.activeCall);
                    this.RaiseTelephonyEvent(this.Connected);
                }
                else if (this.activeCall.Status == LineStatus.Idle)
                {
                    // Only a direct page adds a party and raises TransConfConnected. Otherwise
                    // only StatusChanged is raised, although the status has already become
                    // TransConfIdle when parties exist.
                    if (this.activeCall.PartiesMap.Count > 0)
                    {
                        this.LineStatus = LineStatus.TransConfIdle;
                        this.activeCall.StatusDetail = LineStatusDetail.NONE;
                        if (MiTaiEvent.CauseDirectPage == LastEvent.EventCause)
                        {
                            this.activeCall.PartiesMap.Add(new Party(LastEvent.ConnectedDevice.DN, LastEvent.ConnectedDevice.NAME, LineStatus.Idle));
                            this.RaiseTelephonyEvent(this.TransConfConnected);
                            return;
                        }
                    }
                    this.RaiseTelephonyEvent(null);
                }
                else
                {
                    // A direct page arriving at a disconnected line or during consultation dial
                    // tone. From TransConfDialtone it is handled as an outgoing consult page; from
                    // Disconnected, as a new incoming call.
                    if (MiTaiEvent.CauseDirectPage == LastEvent.EventCause)
                    {
                        if ((this.LineStatus == LineStatus.Disconnected) || (this.LineStatus == LineStatus.TransConfDialtone))
                        {
                            this.directPage = true;
                            // Computed before the status changes, because the status is
                            // overwritten on the next line.
                            bool isExternalAlert = this.LineStatus == LineStatus.TransConfDialtone;
                            this.LineStatus = LineStatus.Idle;
                            this.activeCall.TimeOfCall = Time_tToDateTime(LastEvent.EventTime);
                            this.activeCall.OriginalDestination = LastEvent.OtherDevice.DN;
                            this.activeCall.StatusDetail = LineStatusDetail.NONE;
                            if (isExternalAlert)
                            {
                                this.activeCall.Status = LineStatus.TransConfIdle;
                                this.activeCall.Origin = Origin.Park;
                                Log.LogMsg("MiTAITelephonyService", "Direct Page outgoing call");
                            }
                            else
                            {
                                this.activeCall.PartiesMap.Clear();
                                this.activeCall.Status = LineStatus.Idle;
                                this.activeCall.Origin = Origin.Internal;
                                this.activeCall.CallID = CallRegister.RegisterNewCall(line, LastEvent.EventCallID);
                                Log.LogMsg("MiTAITelephonyService", "Direct Page incoming call");
                            }
                            Party party = new Party(LastEvent.CalledDevice.DN, LastEvent.CalledDevice.NAME, redirNum, redirName, LineStatus.Idle);
                            this.activeCall.PartiesMap.Add(party);
                            if (isExternalAlert)
                            {
                                this.RaiseTelephonyEvent(this.TransConfConnected);
                            }
                            else
                            {
                                this.RaiseTelephonyEvent(this.Connected);
                            }
                            return;
                        }
                    }
                    // Any other combination changes nothing and is only logged.
                    Log.LogWarning("MiTAITelephonyService", "Unexpected transition:\r\n\tEvent: " +
                        LastEvent.EventName + "\r\n\tFrom State: " + this.LineStatus);
                }
            }
        }

        /// <summary>
        /// Restarts the call timer from now and clears the end time, in addition to setting status
        /// and detail.
        /// </summary>
        private void UpdateCall(LineStatus status, LineStatusDetail statusDetail)
        {
            this.LineStatus = status;
            this.activeCall.StartTime = TimerService.Instance.CurrentTime;
            this.activeCall.EndTime = TimeSpan.Zero;
            this.activeCall.StatusDetail = statusDetail;
        }

        /// <summary>
        /// Matches the party's number against the DNs in the last event's party list and returns
        /// null when none matches.
        /// </summary>
        private DeviceInfo FindDeviceInfo(Party p)
        {
            return FindDeviceInfo(
                delegate (DeviceInfo d) { return d.DN == p.Number; });
        }

        /// <summary>
        /// Find device list that match predicate
        /// </summary>
        /// <param name="predicate"></param>
        /// <returns></returns>
        private DeviceInfo FindDeviceInfo(Predicate<DeviceInfo> predicate)
        {
            // Returns the first match in list order, or null when the list is empty or nothing
            // matches.
            foreach (DeviceInfo info in LastEvent.Parties)
            {
                if (predicate(info))
                {
                    return info;
                }
            }
            return null;
        }

        /// <summary>
        /// The number must equal the device DN. When the party has a redirecting number and the
        /// trunk number is not "0", the two must also match: party 200 redirecting 9000 matches DN
        /// 200 trunk 9000 but not trunk 9001.
        /// </summary>
        private static bool IsSameParty(DeviceInfo devInfo, Party party)
        {
            if (party.Number == devInfo.DN)
            {
                if (party.RedirectingNumber.Length > 0 && devInfo.TRUNK_NUMBER != "0")
                {
                    // If this is consult call. We should use RedirectingNumber value to find which party we should update
                    if (party.RedirectingNumber == devInfo.TRUNK_NUMBER)
                    {
                        return true;
                    }
                }
                else
                {
                    // if this is hold, we use party.Number to find party we should update
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Marks the party whose number matches the connected device as Conferenced, which this
        /// class uses for a remote-held party, and raises RemoteHolding.
        /// </summary>
        protected void fireConferenceHeld()
        {
            lock (this)
            {
                this.LineStatus = LineStatus.Connected;
                this.activeCall.StatusDetail = LineStatusDetail.NONE;
                foreach (Party party in this.activeCall.PartiesMap)
                {
                    if (party.Number == LastEvent.ConnectedDevice.DN)
                    {
                        party.Status = LineStatus.Conferenced;
                    }
                }
                this.RaiseTelephonyEvent(this.RemoteHolding);
            }
        }

        /// <summary>
        /// Branches in order: local hold on a busy line, consultation hold on a site-open hold,
        /// other consultation holds, the far end holding a connected call, and a fallback that
        /// marks parties remote-held.
        /// </summary>
        protected void fireCallHeld()
        {
            lock (this)
            {
                // The site-open hold clears the parties and sets SITE_OPEN, which
                // HandleCallControlEvent keeps and later branches test.
                if ((MiTaiEvent.CauseLocalHold == LastEvent.EventCause) && (this.line.State == MitaiLineState.Busy))
                {
                    this.activeCall.PartiesMap.Clear();
                    this.LineStatus = LineStatus.ConversationHold;
                    this.activeCall.StatusDetail = LineStatusDetail.SITE_OPEN;
                    this.RaiseTelephonyEvent(this.Holding);
                }
                else if ((LastEvent.EventCause == MiTaiEvent.CauseConsultationHold) &&
                    (this.activeCall.Status == LineStatus.ConversationHold) &&
                    (this.activeCall.StatusDetail == LineStatusDetail.SITE_OPEN))
                {
                    // Site Open consult call
                    this.LineStatus = LineStatus.Conferenced;
                    // A consult from a site-open hold is tracked as a new call built from this
                    // event, replacing the held call data.
                    this.ActiveCall = this.CreateCallData(LineStatus.Conferenced);
                    this.RaiseTelephonyEvent(this.RemoteHolding);
                }
                else if (MiTaiEvent.CauseConsultationHold == LastEvent.EventCause)
                {
                    // A consult party that was still ringing is removed before the remaining
                    // parties are put on hold.
                    if (LineStatus.TransConfRingback == this.LineStatus)
                    {
                        Party consultParty = this.activeCall.FindParty(LineStatus.TransConfRingback);
                        this.activeCall.PartiesMap.Remove(consultParty);
                    }
                    this.LineStatus = LineStatus.ConversationHold;
                    foreach (Party party in this.activeCall.PartiesMap)
                    {
                        // A lone party with no number takes the other device's identity.
                        if (party.Number.Length == 0 && this.activeCall.PartiesMap.Count == 1)
                        {
                            party.Number = LastEvent.OtherDevice.DN;
                            party.Name = LastEvent.OtherDevice.NAME;
                        }
                        party.Status = LineStatus.ConversationHold;
                    }
                    this.RaiseTelephonyEvent(this.Holding);
                }
                else if (this.activeCall.Status == LineStatus.Connected)
                {
                    // The far end holding a two-party call: the list becomes that device alone,
                    // marked as remote-held.
                    this.LineStatus = LineStatus.Conferenced;
                    this.activeCall.PartiesMap.Clear();
                    this.activeCall.PartiesMap.Add(new Party(LastEvent.ConnectedDevice.DN, LastEvent.ConnectedDevice.NAME, LineStatus.Conferenced));
                    this.RaiseTelephonyEvent(this.RemoteHolding);
                }
                else
                {
                    // Parties already held or remote-held keep their status; with more than one
                    // party the call is a consultation, otherwise a remote hold.
                    foreach (Party party in this.activeCall.PartiesMap)
                    {
                        // Party may appear on hold prior to this event.
                        if ((party.Status != LineStatus.ConversationHold) && (party.Status != LineStatus.Conferenced))
                        {
                            party.Status = LineStatus.Conferenced;
                        }
                    }
                    if (this.activeCall.PartiesMap.Count > 1)
                    {
                        this.LineStatus = LineStatus.TransConfIdle;
                        this.RaiseTelephonyEvent(this.TransConfConnected);
                    }
                    else
                    {
                        this.LineStatus = LineStatus.Conferenced;
                        this.RaiseTelephonyEvent(this.RemoteHolding);
                    }
                }
            }
        }

        protected void fireCallOriginated()
        {
            // Set before taking the lock, but HandleMitaiEvent already holds lock(this), so
            // DialAccountCodeThread wakes and then waits for the lock until this handler has set
            // the new status.
            this.waitCallOriginated.Set();
            lock (this)
            {
                // A parked call gives consultation dial tone, with every existing party held.
                if (LastEvent.EventCause == MiTaiEvent.CauseParkedCall)
                {
                    this.LineStatus = LineStatus.TransConfDialtone;
                    this.activeCall.StatusDetail = LineStatusDetail.NONE;
                    this.activeCall.Origin = Origin.Park;
                    foreach (Party party in this.activeCall.PartiesMap)
                    {
                        party.Status = LineStatus.ConversationHold;
                    }
                    this.RaiseTelephonyEvent(this.TransConfDialtone);
                }
                else if (LastEvent.EventCause == MiTaiEvent.CauseRetrieveParked && this.activeCall != null && this.activeCall.PartiesMap.Count >= 2)
                {
                    // Retrieving a park while two or more parties are known: parties that are not
                    // held are dropped and TransConfDisconnected is raised.
                    this.LineStatus = LineStatus.TransConfDialtone;
                    this.activeCall.StatusDetail = LineStatusDetail.NONE;
                    this.ClearPartiesNotOnHold();
                    this.RaiseTelephonyEvent(this.TransConfDisconnected);
                }
                else
                {
                    // A plain origination replaces the call data with a newly registered call at
                    // dial tone.
                    this.ActiveCall = new MitaiCallData();
                    this.LineStatus = LineStatus.Dialtone;
                    this.activeCall.CallID = CallRegister.RegisterNewCall(line, LastEvent.EventCallID);
                    this.activeCall.TimeOfCall = Time_tToDateTime(LastEvent.EventTime);
                    this.activeCall.Origin = Origin.Park;
                    this.RaiseTelephonyEvent(this.Dialtone);
                }
            }

        }

        /// <summary>
        /// Removes the parties that are not on hold from the active call.
        /// </summary>
        private void ClearPartiesNotOnHold()
        {
            Predicate<Party> pred = delegate(Party p) { return (LineStatus.ConversationHold != p.Status); };
            this.activeCall.PartiesMap.RemoveAll(pred);
        }

        /// <summary>
        /// A held-party recall with an empty, non-private connected device returns the call to
        /// offering with the consult party removed; other receives start a new offered call,
        /// possibly bound to a held call on another line.
        /// </summary>
        protected virtual void fireCallReceived()
        {
            lock (this)
            {
                if ((MiTaiEvent.CauseRecallHeldParty == LastEvent.EventCause) &&
                     (LastEvent.ConnectedDevice.DN.Length == 0) &&
                     (!LastEvent.ConnectedDevice2.PRIVATE_DN))
                {
                    this.LineStatus = LineStatus.Offering;
                    Party consultParty = this.activeCall.FindParty(LineStatus.TransConfRingback);
                    this.activeCall.PartiesMap.Remove(consultParty);
                    this.activeCall.StatusDetail = LineStatusDetail.CALL_CONSULTED;
                    this.RaiseTelephonyEvent(this.Offering);
                }
                else
                {
                    // A new or ACD call arriving while the line is still offering ends the
                    // previous offer and returns without offering the new call.
                    if (this.LineStatus == LineStatus.Offering)
                    {
                        if ((MiTaiEvent.CauseNewCall == LastEvent.EventCause) ||
                            (MiTaiEvent.CauseACDCallReceived == LastEvent.EventCause))
                        {
                            this.LineStatus = LineStatus.Disconnected;
                            this.activeCall.StatusDetail = LineStatusDetail.NONE;
                            this.activeCall.EndTime = TimerService.Instance.CurrentTime;
                            this.activeCall.PartiesMap.Clear();
                            this.RaiseTelephonyEvent(this.Disconnected);
                            CallRegister.ClearCallRegister(line, 0xffff);
                            return;
                        }
                    }
                    bool isAutoRecallCall = MiTaiEvent.CauseRecallHeldParty == LastEvent.EventCause;
                    string recallOrigin = null;
                    TimeSpan recallStartTime = TimeSpan.Zero;
                    string originalDestination = null;
                    Origin origin = Origin.Offered;

                    // A recall is bound only once: the scan runs only while callbackLineId is
                    // still -1.
                    if (isAutoRecallCall && this.callbackLineId == -1)
                    {
                        object obj;
                        System.Threading.Monitor.Enter(obj = cblock);
                        try
                        {
                            // A line qualifies when it has a call in progress that is held, or
                            // whose call's callbackLineId equals that line's own index, and when
                            // its original destination equals the recalled connected device.
                            MitaiLine[] lines = ((Device)this.line.Device).GetLines();
                            for (int i = 0; i < lines.Length; i++)
                            {
                                MitaiCall call = lines[i].Call as MitaiCall;
                                if (lines[i].CallInProgress)
                                {
                                    if ((lines[i].CallData.Status == LineStatus.ConversationHold) ||
                                        (call.callbackLineId == i))
                                    {
                                        if (this.LastEvent.ConnectedDevice.DN == lines[i].CallData.OriginalDestination)
                                        {
                                            Log.LogInfo("MitaiCall", "callback on line " + this.lineNumber + " is bound to line " + i);
                                            this.callbackLineId = i;
                                            recallOrigin = lines[i].CallData.CallID;
                                            recallStartTime = ((MitaiCallData)lines[i].CallData).StartTime;
                                            originalDestination = lines[i].CallData.OriginalDestination;
                                            origin = lines[i].CallData.Origin;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        finally
                        {
                            System.Threading.Monitor.Exit(obj);
                        }
                    }
                    // New call data for every receive. Non-recalls get a registered ID; bound
                    // recalls inherit ID, timer, destination and origin; an unbound recall gets
                    // neither.
                    this.ActiveCall = new MitaiCallData();
                    this.LineStatus = LineStatus.Offering;

                    if (!isAutoRecallCall)
                    {
                        this.activeCall.CallID = CallRegister.RegisterCall(line, LastEvent.EventCallID);
                        this.activeCall.TimeOfCall = Time_tToDateTime(LastEvent.EventTime);
                        this.activeCall.Origin = Origin.Internal;
                    }
                    else if (null != recallOrigin)
                    {
                        this.activeCall.StartTime = recallStartTime;
                        this.activeCall.EndTime = TimeSpan.Zero;
                        this.activeCall.CallID = recallOrigin;
                        this.activeCall.OriginalDestination = originalDestination;
                        this.activeCall.Origin = origin;
                    }

                    // The ACD group's name, or its DN when the name is empty.
                    this.activeCall.AgentGroup = string.IsNullOrEmpty(LastEvent.ACDAgentGroup.NAME) ? LastEvent.ACDAgentGroup.DN : LastEvent.ACDAgentGroup.NAME;

                    // The calling device is the party, with the transferring device as its
                    // redirecting identity.
                    Party p = new Party(LastEvent.CallingDevice.DN, LastEvent.CallingDevice.NAME,
                    LastEvent.TransferringDevice.DN, LastEvent.TransferringDevice.NAME, LineStatus.Offering);
                    // Set after the recall branch, so the calling number is the value the call
                    // keeps.
                    this.activeCall.OriginalDestination = p.Number;
                    this.activeCall.PartiesMap.Add(p);
                    // A held-party recall gets SITE_MONITORED here, which Answer checks before
                    // answering on the bound line.
                    this.SetStatusDetailFromEventCause();
                    this.RaiseTelephonyEvent(this.Offering);
                }
            }
        }

        /// <summary>
        /// Acts on the cause; causes outside the switch only raise the current state again.
        /// </summary>
        protected virtual void fireCallRetrieved()
        {
            lock (this)
            {
                switch (LastEvent.EventCause)
                {
                    // Held and non-held parties swap: held ones become the consult party and all
                    // others go on hold.
                    case MiTaiEvent.CauseAgentDisconnecting:
                        this.SetAllPartiesStatus(p => p.Status = ((p.Status == LineStatus.ConversationHold) ? 
                            LineStatus.TransConfIdle : LineStatus.ConversationHold));
                        break;
                    case MiTaiEvent.CauseCallUnheld:
                        // The caller still holds the call, so every party stays held.
                        if (LastEvent.State == MiTaiEvent.StateCallingDeviceHeld)
                        {
                            this.LineStatus = LineStatus.ConversationHold;
                            this.SetAllPartiesStatus(LineStatus.ConversationHold);
                        }
                        else if (this.moreThanOneNotMe())
                        {
                            // A conference resumes; held parties keep their status.
                            this.LineStatus = LineStatus.Connected;
                            this.SetAllPartiesStatus(p => { if(p.Status != LineStatus.ConversationHold) p.Status = LineStatus.Connected; });
                        }
                        else if (this.activeCall.PartiesMap.Count > 1)
                        {
                            // Two or more known parties but at most one other in the event: the
                            // remote-held party matching the connected device becomes the consult
                            // party.
                            this.LineStatus = LineStatus.TransConfIdle;
                            Party p = this.activeCall.FindParty(LastEvent.ConnectedDevice.DN, LineStatus.Conferenced);
                            if (null != p)
                            {
                                p.Status = LineStatus.TransConfIdle;
                            }
                        }
                        else
                        {
                            // A two-party call resumes; a party with a different number takes the
                            // connected device's identity.
                            this.LineStatus = LineStatus.Idle;
                            foreach (Party p in this.activeCall.PartiesMap)
                            {
                                p.Status = LineStatus.Idle;
                                if (p.Number != LastEvent.ConnectedDevice.DN)
                                {
                                    UpdateParty(p, LastEvent.ConnectedDevice.DN, LastEvent.ConnectedDevice.NAME);
                                }
                            }
                        }
                        break;
                    case MiTaiEvent.CauseCallRetrieved:
                        if (this.activeCall.Status == LineStatus.Dialtone || this.activeCall.Status == LineStatus.Ringback)
                        {
                            // A retrieve during dial tone or ringback is handled as an
                            // establishment, which raises its own event, so this method returns
                            // before its final raise.
                            this.fireCallEstablished();
                            return;
                        }
                        else
                        {
                            this.HandleCauseRetrieveInvoked(LineStatus.Idle);
                        }
                        break;
                    case MiTaiEvent.CauseCallHoldPartyRecovery:
                        this.HandleCauseRetrieveInvoked(LineStatus.Connected);
                        break;
                }
                this.RaiseTelephonyEvent();
            }
        }

        /// <summary>
        /// Shared by the retrieved and hold-party-recovery causes; status gives the two-party value
        /// (Idle or Connected) for the site-open case.
        /// </summary>
        private void HandleCauseRetrieveInvoked(LineStatus status)
        {
            // A site-open hold retrieved becomes a new call built from the event, with status as
            // its state.
            if (this.activeCall.Status == LineStatus.ConversationHold && this.activeCall.StatusDetail == LineStatusDetail.SITE_OPEN) // Site Open
            {
                this.ActiveCall = this.CreateCallData(status);
                return;
            }
            if (LastEvent.State == MiTaiEvent.StateCallingDeviceHeld)
            {
                this.LineStatus = LineStatus.Conferenced;
            }
            else
            {
                // Otherwise parties that are not held are dropped, and the status is conference or
                // two-party by the event's count of other parties.
                this.LineStatus = this.moreThanOneNotMe() ? LineStatus.Connected : LineStatus.Idle;
                this.ClearPartiesNotOnHold();
            }
            // Every remaining party takes the call's new status.
            this.SetAllPartiesStatus(this.LineStatus);
        }

        /// <summary>
        /// Gives every known party the same status, through the delegate overload.
        /// </summary>
        public void SetAllPartiesStatus(LineStatus status)
        {
            this.SetAllPartiesStatus(
                delegate(Party party) { party.Status = status; });
        }

        /// <summary>
        /// Runs action on each party of the current call data in list order.
        /// </summary>
        public void SetAllPartiesStatus(System.Action<Party> action)
        {
            this.activeCall.PartiesMap.ForEach(action);
        }

        /// <summary>
        /// Counts listed devices other than this line's prime extension and needs at least two. For
        /// [self, 200, 300] it is true; for [self, 200] or an empty list, false.
        /// </summary>
        private bool moreThanOneNotMe()
        {
            int count = 0;
            foreach (DeviceInfo info in LastEvent.Parties)
            {
                if (info.DN != line.PrimeExtension)
                {
                    ++count;
                }
            }
            return count > 1;
        }

        /// <summary>
        /// This line has transferred away, so the call ends here with no detail.
        /// </summary>
        protected virtual void fireCallTransferred()
        {
            lock (this)
            {
                this.EndCall();
                this.RaiseTelephonyEvent(this.Disconnected);
            }
        }

        /// <summary>
        /// Adjusts the status by cause, then removes the dropped device from the parties and
        /// raises. The other-quality-recording cause returns early after removing the other device
        /// instead.
        /// </summary>
        protected void fireDeviceDropped()
        {
            lock (this)
            {
                switch (LastEvent.EventCause)
                {
                    case MiTaiEvent.CauseOtherQualityRecording:
                        this.LineStatus = LineStatus.Idle;
                        this.activeCall.PartiesMap.Remove(this.activeCall.FindParty(LastEvent.OtherDevice.DN));
                        this.activeCall.StatusDetail = LineStatusDetail.SCREEN_MONITOR; 
                        this.RaiseTelephonyEvent();
                        return;
                    // A dropped consulted or queued party ends the consultation: TransConf
                    // statuses fall back to their plain forms.
                    case MiTaiEvent.CauseConsHeldPartyDropped:
                    case MiTaiEvent.CauseQueuedPartyDropped:
                        this.LineStatus = ConvertTransConfStatusToStatus(this.LineStatus);                        
                        break;
                    // Released without a hang-up: held stays held, an empty party list ends the
                    // call, anything else becomes two-party.
                    case MiTaiEvent.CauseCallReleasedWithoutHangup:
                        if (LastEvent.State == MiTaiEvent.StateCallingDeviceHeld)
                        {
                            this.LineStatus = LineStatus.ConversationHold;
                        }
                        else if (LastEvent.Parties.Count == 0)
                        {
                            this.EndCall();
                        }
                        else
                        {
                            this.LineStatus = LineStatus.Idle;
                        }
                        break;
                    // When the recording source leaves a call that showed as a conference with at
                    // most one other party, it becomes two-party.
                    case MiTaiEvent.CauseSourceQualityRecording: 
                        if (!this.moreThanOneNotMe() && LineStatus.Connected == this.LineStatus)
                        {
                            this.LineStatus = LineStatus.Idle;
                        }
                        break;
                    case MiTaiEvent.CauseRedirectOnNoAnswer:
                        this.EndCall();

                        break;
                }
                // Removal is by the dropped device's DN after any status change above.
                this.activeCall.PartiesMap.Remove(this.activeCall.FindParty(LastEvent.DroppedDevice.DN));
                this.RaiseTelephonyEvent();
            }
        }

        /// <summary>
        /// Ends the call and raises Disconnected, as fireCallTransferred does, without any event
        /// from the switch.
        /// </summary>
        internal virtual void ForceCallDisconnected()
        {
            this.EndCall();
            this.RaiseTelephonyEvent(this.Disconnected);
        }

        #region End Call
        /// <summary>
        /// Ends the call with no status detail.
        /// </summary>
        private void EndCall()
        {
            this.EndCall(LineStatusDetail.NONE);
        }

        /// <summary>
        /// Sets Disconnected, records the end time and empties the party list; statusDetail records
        /// why the call ended.
        /// </summary>
        private void EndCall(LineStatusDetail statusDetail)
        {
            this.LineStatus = LineStatus.Disconnected;
            if(this.activeCall != null)
            {
                this.activeCall.StatusDetail = statusDetail;
                this.activeCall.EndTime = TimerService.Instance.CurrentTime;
                this.activeCall.PartiesMap.Clear();
            }
        }
        #endregion

        #region Conversion
        /// <summary>
        /// Maps each TransConf status to its plain form; any other status is returned unchanged.
        /// This is the inverse of ConvertStatusToTransConfStatus on the four paired values.
        /// </summary>
        private static LineStatus ConvertTransConfStatusToStatus(LineStatus status)
        {
            switch (status)
            {
                case LineStatus.TransConfIdle:
                    return LineStatus.Idle;
                case LineStatus.TransConfRingback:
                    return LineStatus.Ringback;
                case LineStatus.TransConfDialtone:
                    return LineStatus.Dialtone;
                case LineStatus.TransConfFailed:
                    return LineStatus.Failed;
                default:
                    return status;
            }
        }

        /// <summary>
        /// Maps Idle, Dialtone, Ringback and Failed to their TransConf forms; any other value, such
        /// as ConversationHold, is returned unchanged.
        /// </summary>
        private static LineStatus ConvertStatusToTransConfStatus(LineStatus s)
        {
            switch (s)
            {
                case LineStatus.Idle:
                    return LineStatus.TransConfIdle;
                case LineStatus.Dialtone:
                    return LineStatus.TransConfDialtone;
                case LineStatus.Ringback:
                    return LineStatus.TransConfRingback;
                case LineStatus.Failed:
                    return LineStatus.TransConfFailed;
                default:
                    return s;
            }
        }
        #endregion

        protected void fireCallQueued()
        {
            lock (this)
            {
                // An executive queue puts the call and each party into TransConf form and adds the
                // queued device as a held party.
                if (MiTaiEvent.CauseExecutiveQueue == LastEvent.EventCause)
                {
                    this.LineStatus = ConvertStatusToTransConfStatus(this.LineStatus);
                    foreach (Party party in this.activeCall.PartiesMap)
                    {
                        party.Status = ConvertStatusToTransConfStatus(party.Status);
                    }

                    // Add the parties receiving the call
                    this.activeCall.PartiesMap.Add(new Party(LastEvent.ConnectedDevice.DN, LastEvent.ConnectedDevice.NAME, LineStatus.ConversationHold));
                }
                else if (MiTaiEvent.CauseNoAnswerSourceDirected == LastEvent.EventCause)
                {
                    // This cause only sets the detail; status and parties are unchanged.
                    this.activeCall.StatusDetail = LineStatusDetail.RETRANSFER_ABORTED;
                }
                this.RaiseTelephonyEvent();
            }
        }

        protected void fireRemotePartyUpdate()
        {
            lock (this)
            {
                // Only a call with exactly one party is renamed and raised; for any other count
                // nothing happens.
                if (this.activeCall.PartiesMap.Count == 1)
                {
                    UpdateParty(this.activeCall.PartiesMap[0], this.LastEvent.ConnectedDevice.DN, this.LastEvent.ConnectedDevice.NAME);
                    this.RaiseTelephonyEvent();
                }
            }
        }

        protected virtual void fireFailed()
        {
            lock (this)
            {
                String redirNum, redirName;
                this.GetRedirectingInfo(out redirNum, out redirName);
                // The failure concerns a called device when the event names one, by number or as
                // private.
                bool isFromCTI = (!string.IsNullOrEmpty(LastEvent.CalledDevice.DN)) || LastEvent.CalledDevice2.PRIVATE_DN;
                if (isFromCTI)
                {
                    // A remote-held party becomes failed; if the party is missing, or is known but
                    // in another status, a new failed party is added instead.
                    Party p = this.activeCall.FindParty(LastEvent.CalledDevice.DN);
                    if (p != null && p.Status == LineStatus.Conferenced)
                    {
                        p.Status = LineStatus.Failed;
                    }
                    else if (p == null || p.Status != LineStatus.Failed)
                    {
                        p = new Party(LastEvent.CalledDevice.DN, LastEvent.CalledDevice.NAME, redirNum, redirName, LineStatus.Failed);
                        this.activeCall.PartiesMap.Add(p);
                    }
                }
                // A failure during consultation dial tone or with several parties is a failed
                // consultation; otherwise the whole call has failed.
                if ((LineStatus.TransConfDialtone == this.LineStatus) || (this.activeCall.PartiesMap.Count > 1))
                {
                    this.LineStatus = LineStatus.TransConfFailed;
                }
                else
                {
                    this.LineStatus = LineStatus.Failed;
                }
                this.SetStatusDetailFromEventCause();
                this.RaiseTelephonyEvent(this.Failed);
            }
        }

        /// <summary>
        /// Translates the event cause into a status detail, with several causes sharing a detail
        /// and any cause not listed giving NONE. Used by received and failed events.
        /// </summary>
        private void SetStatusDetailFromEventCause()
        {
            switch (this.LastEvent.EventCause)
            {
                case MiTaiEvent.CauseBusy:
                    this.activeCall.StatusDetail = LineStatusDetail.BUSY;
                    break;
                case MiTaiEvent.CauseGeneralFailure:
                    this.activeCall.StatusDetail = LineStatusDetail.GENERAL_FAILURE;
                    break;
                case MiTaiEvent.CauseDestinationNotObtainable:
                    this.activeCall.StatusDetail = LineStatusDetail.INVALID_ADDRESS;
                    break;
                case MiTaiEvent.CauseNoAnswer:
                    this.activeCall.StatusDetail = LineStatusDetail.NO_ANSWER;
                    break;
                case MiTaiEvent.CauseOutOfService:
                    this.activeCall.StatusDetail = LineStatusDetail.BUSY;
                    break;
                case MiTaiEvent.CauseResourcesNotAvailable:
                    this.activeCall.StatusDetail = LineStatusDetail.NETWORK_CONGESTION;
                    break;
                case MiTaiEvent.CauseTrunkFailure:
                    this.activeCall.StatusDetail = LineStatusDetail.BAD_TRUNK;
                    break;
                case MiTaiEvent.CauseCallUnassigned:
                    this.activeCall.StatusDetail = LineStatusDetail.INVALID_ADDRESS;
                    break;
                case MiTaiEvent.CauseCallerAbandoned:
                    this.activeCall.StatusDetail = LineStatusDetail.RING_TIMEOUT;
                    break;
                case MiTaiEvent.CauseCallFailedReorderTone:
                    this.activeCall.StatusDetail = LineStatusDetail.BAD_TRUNK;
                    break;
                case MiTaiEvent.CauseSourceOutOfService:  
                    this.activeCall.StatusDetail = LineStatusDetail.OUT_OF_SERVICE;
                    break;
                case MiTaiEvent.CauseForcedAvailable :
                    this.activeCall.StatusDetail = LineStatusDetail.BUSY;
                    break;
                case MiTaiEvent.CauseCallbackMatured:
                    this.activeCall.StatusDetail = LineStatusDetail.CALL_CONSULTED;
                    break;
                case MiTaiEvent.CauseACDCallReceived:
                    this.activeCall.StatusDetail = LineStatusDetail.AGENT_FORCED_AVAILABLE;
                    break;
                case MiTaiEvent.CauseRecallHeldParty:
                    this.activeCall.StatusDetail = LineStatusDetail.SITE_MONITORED;
                    break;
                default:
                    this.activeCall.StatusDetail = LineStatusDetail.NONE;
                    break;
            }
        }
        /// <summary>
        /// Re-raises the current state without changing it.
        /// </summary>
        internal void SignalCallStatus()
        {
            this.RaiseTelephonyEvent();
        }

        /// <summary>
        /// Maps status to event: Idle raises Connected, Connected raises Conferenced, Conferenced
        /// raises RemoteHolding, ConversationHold raises Holding. Statuses not listed raise only
        /// StatusChanged. Unlike the overload that takes a handler, Disconnected gets no idle
        /// follow-up.
        /// </summary>
        protected void RaiseTelephonyEvent()
        {
            var e = StatusChangeEventArgsFactory.MakeStatusChangeEventArgs(
                this.lineNumber, this.LineStatus, this.ActiveCall, (0 != this.LastEvent.IsWorkTimerActive));
            switch (this.LineStatus)
            {
                case LineStatus.Failed:
                    this.OnFailed(e);
                    break;
                case LineStatus.Idle:
                    this.OnConnected(e);
                    break;
                case LineStatus.Dialtone:
                    this.OnDialtone(e);
                    break;
                case LineStatus.Ringback:
                    this.OnRingback(e);
                    break;
                case LineStatus.ConversationHold:
                    this.OnHolding(e);
                    break;
                case LineStatus.Conferenced:
                    this.OnRemoteHolding(e);
                    break;
                case LineStatus.Connected:
                    this.OnConferenced(e);
                    break;
                case LineStatus.Disconnected:
                    this.OnDisconnected(e);
                    break;
                case LineStatus.TransConfIdle:
                    this.OnTransConfConnected(e);
                    break;
                case LineStatus.TransConfDialtone:
                    this.OnTransConfDialtone(e);
                    break;
                case LineStatus.TransConfFailed:
                    this.OnTransConfFailed(e);
                    break;
                case LineStatus.TransConfRingback:
                    this.OnTransConfRingback(e);
                    break;
            }
            // StatusChanged follows the specific event for every status.
            this.OnStatusChanged(e);
        }

        #region On... events.

        /// <summary>
        /// Each On… method hands its delegate to the shared event raiser; they are virtual so
        /// subclasses can intercept them, except OnDialtone, which is private.
        /// </summary>
        protected virtual void OnStatusChanged(StatusChangeEventArgs e)
        {
            MitaiOperationInvoker.EventRaiser.RaiseEvent(this.StatusChanged, this, e);
        }

        protected virtual void OnTransConfRingback(StatusChangeEventArgs e)
        {
            MitaiOperationInvoker.EventRaiser.RaiseEvent(this.TransConfRingback, this, e);
        }

        protected virtual void OnTransConfFailed(StatusChangeEventArgs e)
        {
            MitaiOperationInvoker.EventRaiser.RaiseEvent(this.TransConfFailed, this, e);
        }

        protected virtual void OnTransConfDialtone(StatusChangeEventArgs e)
        {
            MitaiOperationInvoker.EventRaiser.RaiseEvent(this.TransConfDialtone, this, e);
        }

        protected virtual void OnTransConfConnected(StatusChangeEventArgs e)
        {
            MitaiOperationInvoker.EventRaiser.RaiseEvent(this.TransConfConnected, this, e);
        }

        protected virtual void OnDisconnected(StatusChangeEventArgs e)
        {
            MitaiOperationInvoker.EventRaiser.RaiseEvent(this.Disconnected, this, e);
        }

        protected virtual void OnConferenced(StatusChangeEventArgs e)
        {
            MitaiOperationInvoker.EventRaiser.RaiseEvent(this.Conferenced, this, e);
        }

        protected virtual void OnRemoteHolding(StatusChangeEventArgs e)
        {
            MitaiOperationInvoker.EventRaiser.RaiseEvent(this.RemoteHolding, this, e);
        }

        protected virtual void OnHolding(StatusChangeEventArgs e)
        {
            MitaiOperationInvoker.EventRaiser.RaiseEvent(this.Holding, this, e);
        }
        
        protected virtual void OnRingback(StatusChangeEventArgs e)
        {
            MitaiOperationInvoker.EventRaiser.RaiseEvent(this.Ringback, this, e);
        }

        private void OnDialtone(StatusChangeEventArgs e)
        {
            MitaiOperationInvoker.EventRaiser.RaiseEvent(this.Dialtone, this, e);
        }

        protected virtual void OnConnected(StatusChangeEventArgs e)
        {
            MitaiOperationInvoker.EventRaiser.RaiseEvent(this.Connected, this, e);
        }

        protected virtual void OnFailed(StatusChangeEventArgs e)
        {
            MitaiOperationInvoker.EventRaiser.RaiseEvent(this.Failed, this, e);
        }

        #endregion On... events.
        
        /// <summary>
        /// Handles the account code event: marks an account code update, or a failed account code.
        /// </summary>
        protected void fireAccountCodeSet()
        {
            // The entered-account-code cause marks an update; any other cause marks the call
            // failed with AC_FAIL.
            lock (this)
            {
                if (MiTaiEvent.CauseConnectedDeviceAccountCodeEntered == LastEvent.EventCause)
                {
                    this.activeCall.StatusDetail = LineStatusDetail.AG_ACC_UPDATE;
                }
                else
                {
                    this.activeCall.Status = LineStatus.Failed;
                    this.activeCall.StatusDetail = LineStatusDetail.AC_FAIL;
                }
                // No specific handler, so only StatusChanged, or the disconnection pair, is
                // raised.
                this.RaiseTelephonyEvent(null);
            }
        }

        /// <summary>
        /// The accepted state maps to Enabled and in-service to OK; every other state code gives
        /// Unavailable.
        /// </summary>
        internal static FeatureEnableStatus GetFeatureEnableStatus(int state)
        {
            if (state == MiTaiEvent.StateDestAccepted)
            {
                return FeatureEnableStatus.Enabled;
            }
            else if (state == MiTaiEvent.StateDestInService)
            {
                return FeatureEnableStatus.OK;
            }
            else
            {
                return FeatureEnableStatus.Unavailable;
            }
        }
        #endregion

        /// <summary>
        /// Writes status to the current call first, then builds new data from LastEvent with a
        /// newly registered ID, parties, event time, internal origin and a start time of now.
        /// Callers assign the result to ActiveCall.
        /// </summary>
        internal MitaiCallData CreateCallData(LineStatus status)
        {
            this.LineStatus = status;
            MitaiCallData callData = new MitaiCallData();
            callData.Status = status;
            // UpdateParties below gives new parties this.LineStatus, which the first line has
            // already set to status.
            callData.CallID = CallRegister.RegisterNewCall(this.line, this.LastEvent.EventCallID);
            this.UpdateParties(callData);
            callData.TimeOfCall = Time_tToDateTime(LastEvent.EventTime);
            callData.Origin = Origin.Internal;
            callData.StartTime = TimerService.Instance.CurrentTime;
            return callData;
        }

        /// <summary>
        /// Dispatches a call control event to its handler.
        /// </summary>
        private void HandleCallControlEvent()
        {
            // Guarantees call data exists, or replaces an offered call that is being conferenced,
            // before any handler reads LineStatus.
            this.EnsureActiveCall();
            // The detail is reset before every handler except SITE_OPEN, which fireCallHeld and
            // HandleCauseRetrieveInvoked must still see on the next event.
            if (this.activeCall.StatusDetail != LineStatusDetail.SITE_OPEN)
            {
                this.activeCall.StatusDetail = LineStatusDetail.NONE;
            }
            switch (this.LastEvent.EventType)
            {
                case MiTaiEvent.EvtTypeCallControlAccountCodeSet:
                    this.fireAccountCodeSet();
                    break;
                case MiTaiEvent.EvtTypeCallControlRemotePartyUpdate:
                    this.fireRemotePartyUpdate();
                    break;
                case MiTaiEvent.EvtTypeCallControlCallCleared:
                case MiTaiEvent.EvtTypeCallControlCallDropped:
                    this.directPage = false;
                    this.fireCallCleared();
                    break;
                case MiTaiEvent.EvtTypeCallControlCallConferenced:
                    this.fireCallConferenced();
                    break;
                case MiTaiEvent.EvtTypeCallControlCallDelivered:
                    this.fireCallDelivered();
                    break;
                case MiTaiEvent.EvtTypeCallControlCallEstablished:
                    this.fireCallEstablished();
                    break;
                case MiTaiEvent.EvtTypeCallControlCallFailed:
                    this.directPage = false;
                    this.fireFailed();
                    break;
                // A Held event with CanHoldCall also wakes HangupRetrievedThread.
                case MiTaiEvent.EvtTypeCallControlCallHeld:
                    if (this.LastEvent.CanHoldCall)
                    {
                        this.waitCallRetrieved.Set();
                    }
                    this.fireCallHeld();
                    break;
                case MiTaiEvent.EvtTypeCallControlCallOriginated:
                    this.fireCallOriginated();
                    break;
                case MiTaiEvent.EvtTypeCallControlCallQueued:
                    this.fireCallQueued();
                    break;
                case MiTaiEvent.EvtTypeCallControlCallReceived:

                    // An ACD call with no transferring device gets its remote path from the group
                    // monitor's event, or from the agent's fixed RemotePath when there is no group
                    // monitor.
                    if (LastEvent.EventCause == MiTaiEvent.CauseACDCallReceived && 
                        LastEvent.TransferringDevice.DN == string.Empty)
                    {
                        if (this.AcdAgent.GroupMonitor != -1)
                        {
                            // When the group event for this call ID has not arrived, the receive
                            // is parked and nothing is handled; HandleAcd2GroupEvent replays it
                            // later.
                            if (this.LastEvent.EventCallID != this.LastACD2GroupEvent.EventCallID)
                            {
                                this.LastACDCallReceivedEvent = this.LastEvent;
                                return;
                            }

                            this.LastEvent.TransferringDevice.NAME = this.LastACD2GroupEvent.ACDRemotePathDevice.NAME;
                            this.LastEvent.TransferringDevice.DN = this.LastACD2GroupEvent.ACDRemotePathDevice.DN;
                        }
                        else
                        {
                            this.LastEvent.TransferringDevice.NAME = ActiveCallDistributionAgent.RemotePath;
                            this.LastEvent.TransferringDevice.DN = ActiveCallDistributionAgent.RemotePath;
                        }
                    }
                    
                    this.fireCallReceived();
                    break;
                case MiTaiEvent.EvtTypeCallControlCallRetrieved:
                    // Every Retrieved event wakes the hang-up waiter before the handler runs.
                    this.waitCallRetrieved.Set();
                    this.directPage = false;
                    this.fireCallRetrieved();
                    break;
                case MiTaiEvent.EvtTypeCallControlCallTransferred:
                    this.fireCallTransferred();
                    break;
                case MiTaiEvent.EvtTypeCallControlConferenceHeld:
                    this.fireConferenceHeld();
                    break;
                case MiTaiEvent.EventDeviceDropped:
                        this.fireDeviceDropped();
                    break;
            }
        }

        private void EnsureActiveCall()
        {
            // A missing call gets fresh data; an offered call hit by a Conferenced event becomes a
            // new connected call built from that event.
            if (this.activeCall == null)
            {
                this.ActiveCall = new MitaiCallData();
            }
            else if (this.ActiveCall.Origin == Origin.Offered && LastEvent.EventType == MiTaiEvent.EvtTypeCallControlCallConferenced)
            {
                this.ActiveCall = this.CreateCallData(LineStatus.Connected);
            }
        }

        /// <summary>
        /// Stores the group event and fills the remote path name from the agent's name table when
        /// empty; if a parked ACD receive has the same call ID, it becomes LastEvent and is handled
        /// now.
        /// </summary>
        internal void HandleAcd2GroupEvent(MiTaiEvent2 me)
        {
            LastACD2GroupEvent = me;

            if (string.IsNullOrEmpty(LastACD2GroupEvent.ACDRemotePathDevice.NAME))
            {
                String remotePathName;
                this.AcdAgent.LastRemotePathNameTable.TryGetValue(LastACD2GroupEvent.ACDRemotePathDevice.DN, out remotePathName);
                // A DN missing from the table leaves remotePathName null, which NotNull converts
                // before it is stored.
                LastACD2GroupEvent.ACDRemotePathDevice.NAME = StringTools.NotNull(remotePathName);
            }

            if (this.LastACDCallReceivedEvent.EventCallID == this.LastACD2GroupEvent.EventCallID)
            {
                this.LastEvent = this.LastACDCallReceivedEvent;
                this.LastEvent.TransferringDevice.NAME = this.LastACD2GroupEvent.ACDRemotePathDevice.NAME;
                this.LastEvent.TransferringDevice.DN = this.LastACD2GroupEvent.ACDRemotePathDevice.DN;
                
                this.fireCallReceived();
            }
        }

        /// <summary>
        /// Pool-thread half of UnholdAndHangup. It waits up to 5 seconds for the retrieve, then
        /// hangs up under lock(this) if the switch allows clearing.
        /// </summary>
        private void HangupRetrievedThread(Object ostate)
        {
            try
            {
                // On a timeout nothing runs: no hang-up is sent and the flag is not touched.
                if (this.waitCallRetrieved.WaitOne(5000, true))
                {
                    // Hangup is reached only after the retrieve event, so the call is no longer
                    // held and Hangup does not return to UnholdAndHangup.
                    lock (this)
                    {
                        try
                        {
                            if (this.CanHangup)
                            {
                                this.Hangup();
                            }
                        }
                        finally
                        {
                            this.isHangingUp = false;
                        }
                    }
                }
            }
            catch (AbandonedMutexException ue)
            {
                Log.LogException("HangupRetrievedThread", ue);
            }
            catch (ObjectDisposedException de)
            {
                Log.LogException("HangupRetrievedThread", de);
            }
        }

        /// <summary>
        /// Invokes a dial operation. If the DialNumber consists of an PRI Network pause,
        /// the actual teleserver interface is expected to do the heavy lifting for the specific 
        /// PRI network.
        /// </summary>
        /// <param name="number"></param>
        /// <param name="action"></param>
        /// <returns></returns>
        private bool InvokeDialOperation(String number, TwoArgAction<int, String> action)
        {
            // Parsing splits the account code from the number; nothing is dialled for an empty
            // number, and the method returns false.
            String dialnum, accountCode;
            StringTools.ParseNumber(out dialnum, out accountCode, number);
            // A leading '^' is stripped from the account code: "^12" becomes "12".
            if (StringTools.LeftString(accountCode, 1) == "^")
            {
                accountCode = StringTools.RightString(accountCode, accountCode.Length - 1);
            }

            // Cannot issue empty MakeCall
            if (String.IsNullOrEmpty(dialnum))
            {
                Log.LogError("Line", "Can not dial an empty number");
                return false;
            }
            // "5551234,,22,3" dials "5551234" and queues "", "22" and "3"; the empty group becomes
            // a two-second pause before "22".
            String[] numberWithOptPause = dialnum.Split(',');
            dialnum = numberWithOptPause[0];

            // We cannot leave Outpulsing thread alive - we need to start a new thread to cater for successful MakeCall operation
            this.StartOutpulseDigits(numberWithOptPause);

            // Stripped only after the split, so commas still separate the groups.
            dialnum = ExtractMiTAIDiallableNumber(dialnum);
            if (!this.InvokeMitaiOperation(action, dialnum))
            {
                // A rejected request stops the DTMF thread just started and empties its queue.
                this.StartOutpulseDigits(new String[0]);
                return false;
            }

            // Only the number accepted by the switch is recorded on the line.
            line.lastDialled = dialnum;

            // The account code is dialled on a pool thread that waits for the origination event.
            if (accountCode.Length > 0)
            {
                this.waitCallOriginated.Reset();
                ThreadPool.QueueUserWorkItem(this.DialAccountCodeThread, accountCode);
            }

            return true;
        }

        /// <summary>
        /// Sends one-argument operations with this call's current monitor handle.
        /// </summary>
        private bool InvokeMitaiOperation<T>(TwoArgAction<int, T> operation, T argument)
        {
            return this.mitaiInvoker.InvokeMitaiOperation(operation, this.monitor, argument);
        }

        /// <summary>
        /// Sends argument-less operations with this call's current monitor handle.
        /// </summary>
        private bool InvokeMitaiOperation( Action<int> operation)
        {
            return this.mitaiInvoker.InvokeMitaiOperation( operation,  this.monitor );
        }

        /// <summary>
        /// Replaces any previous outpulsing run: aborts and joins a live thread, then clears the
        /// queue. With no comma in the number there are no groups, and no thread is started.
        /// </summary>
        private void StartOutpulseDigits(String[] digitsGroup)
        {
            
            if (this.dtmfThread != null && this.dtmfThread.IsAlive)
            {
                this.dtmfThread.Abort();
                this.dtmfThread.Join();
            }

            this.dtmfDigitsQueue.Clear();

            // A single group is the dialled number itself, which MakeCall sends.
            if (digitsGroup.Length <= 1)
            {
                return;
            }

            for (int i = 1; i < digitsGroup.Length; i++)
            {
                this.dtmfDigitsQueue.Enqueue(digitsGroup[i]);
            }

            // Reset so that only settling events after this dial release the new thread.
            this.waitCallSettled.Reset();
            this.callStatusChangedCounter = 0;
            // A background thread does not keep the process alive.
            this.dtmfThread = new Thread(this.OutpulseDigitsThread);
            this.dtmfThread.IsBackground = true;
            this.dtmfThread.Start();
        }

        /// <summary>
        /// Waits for the first settling event, then sends each group digit by digit, checking
        /// before each group and each digit whether to stop, and pausing two seconds between
        /// groups.
        /// </summary>
        private void OutpulseDigitsThread()
        {
            try
            {
                // Ensure we are in known state before initiating outpulse digits thread.
                this.waitCallSettled.WaitOne();

                // Written without lock(this), so IsOutpulsingDigits may briefly read the old
                // value.
                this.outpulsingDigits = true;
                while (this.dtmfDigitsQueue.Count > 0)
                {
                    if (this.AbortOutpulseDigits())
                    {
                        return;
                    }

                    // Groups are dequeued only here, after the abort check.
                    String dtmfDigits = this.dtmfDigitsQueue.Dequeue();
                    if (!String.IsNullOrEmpty(dtmfDigits))
                    {
                        for (int i = 0; i < dtmfDigits.Length; i++)
                        {
                            string digit = dtmfDigits[i].ToString();
                            Log.LogMsg("OutpulseDTMF", "Out pulsing digits: " + digit);
                            this.RaiseOnOutpulseDigits(digit, OutpulseState.Outpulsing);

                            if (this.AbortOutpulseDigits())
                            {
                                return;
                            }

                            // GenerateDigits takes lock(this) for each digit, so event handling
                            // can run between digits.
                            GenerateDigits(digit, 0);
                        }
                    }
                    else
                    {
                        // Fire Outpulsing digits event with empty digits, notify consumers
                        // that we are busy Outpulsing digits ... 
                        this.RaiseOnOutpulseDigits(String.Empty, OutpulseState.Outpulsing);
                    }

                    // After the last group, Complete is raised and the thread ends.
                    if (this.dtmfDigitsQueue.Count == 0)
                    {
                        this.outpulsingDigits = false;
                        this.RaiseOnOutpulseDigits(String.Empty, OutpulseState.Complete);
                        return;
                    }

                    // This is safe, outpulse digits operation is calledd on a non-GUI thread      
                    Thread.Sleep(2000);
                }
            }
            catch (ThreadAbortException)
            {
                // Aborted by StartOutpulseDigits: listeners are told, and ResetAbort stops the
                // abort from propagating.
                this.RaiseOnOutpulseDigits(String.Empty, OutpulseState.Aborted);
                Thread.ResetAbort();
            }
            catch (Exception e)
            {
                // Any other failure is also reported as Aborted and logged.
                this.RaiseOnOutpulseDigits(String.Empty, OutpulseState.Aborted);
                Log.LogError("Line", "Failed to outpulse DTMF digits", e);
            }
            finally
            {
                Log.LogMsg("OutpulseDTMF", "Out pulsing digits thread is being terminated");
                this.outpulsingDigits = false;
            }
        }

        /// <summary>
        /// A utility method to determine when to abort outpulsing digits.
        /// Outpulsing is aborted when the call is no longer connected, or when
        /// more than one status changed event has occurred.
        /// </summary>
        /// <returns>True to abort outpulsing digits, false to continue</returns>
        private bool AbortOutpulseDigits()
        {
            // Stops when the call is no longer in a connected status, or after two settling events
            // since the dial; either way Aborted is raised before returning true.
            lock (this)
            {
                switch (this.LineStatus)
                {
                    case LineStatus.Idle:
                    case LineStatus.TransConfIdle:
                    case LineStatus.Connected:
                        break;
                    default:
                        RaiseOnOutpulseDigits(String.Empty, OutpulseState.Aborted);
                        return true;
                }
                if (this.callStatusChangedCounter > 1)
                {
                    RaiseOnOutpulseDigits(String.Empty, OutpulseState.Aborted);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Skips the raiser when nobody subscribes.
        /// </summary>
        private void RaiseOnOutpulseDigits(String digits, OutpulseState state)
        {
            if (this.OutpulsingDigits != null)
            {
                MitaiOperationInvoker.EventRaiser.RaiseEvent(this.OutpulsingDigits,
                    this, new OutpulseDigitsEventArgs(digits, state));
            }
        }

        /// <summary>
        /// Pool-thread account-code dialler. It waits up to 10 seconds for the origination, then
        /// sends each code character as its own MakeCall while the call is still at dial tone.
        /// </summary>
        private void DialAccountCodeThread(Object ostate)
        {
            try
            {
                String accountCode = (String)ostate;
                // Timed out waiting for confirmation, we don't want to dial the account code into the air
                if (!this.waitCallOriginated.WaitOne(10000, false))
                {
                    Log.LogInfo("MiTAITelephonyService", "No call originated event, so cannot dial the account code");
                    return;
                }

                // If the call has already progressed, don't dial the account code
                lock (this)
                {
                    // Once the call is ringing or connected, the code is not dialled.
                    switch (this.LineStatus)
                    {
                        case LineStatus.Ringback:
                        case LineStatus.TransConfRingback:
                        case LineStatus.Idle:
                        case LineStatus.TransConfIdle:
                            Log.LogInfo("MiTAITelephonyService", "Too much time has elapsed, will not dial account code (status == " + this.LineStatus + ")");
                            return;
                    }
                    for (int i = 0; i < accountCode.Length; i++)
                    {
                        // For account code "12", MakeCall is sent with "1" and then "2".
                        String digit = new String(accountCode[i], 1);
                        if (!this.InvokeMitaiOperation(this.Mitai.MakeCall, digit))
                        {
                            // Only a failure on the first character is logged; failures on later
                            // characters are silent.
                            if (i == 0)
                            {
                                Log.LogError("MiTAITelephonyService", ": Failed to MakeCall with account code (" + accountCode + ")");
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                Log.LogException("DialAccountCodeThread", e);
            }
        }

        #region Events

        /// <summary>
        /// Raises handler if given, then StatusChanged. When the status is Disconnected,
        /// StatusChanged is raised twice through a single dispatch: once with the disconnected
        /// arguments and once with the IdleLine arguments.
        /// </summary>
        private void RaiseTelephonyEvent(Delegate handler)
        {
            var e = StatusChangeEventArgsFactory.MakeStatusChangeEventArgs(
                this.lineNumber, this.LineStatus, this.ActiveCall, (0 != this.LastEvent.IsWorkTimerActive));
            if (handler != null)
            {
              MitaiOperationInvoker.EventRaiser.RaiseEvent(handler, this, e);
            }
            if (this.LineStatus != LineStatus.Disconnected)
            {
                MitaiOperationInvoker.EventRaiser.RaiseEvent(this.StatusChanged, this, e);
                return;
            }
            // An ended call leaves its line idle, the last status it raises (published as Idle), on
            // which the client's handlers let the call go and show the idle line's features again;
            // both are raised in turn, so that the idle line comes after the disconnection.
            this.LineStatus = LineStatus.IdleLine;
            // e was built before the status change, so it still carries Disconnected while idle
            // carries IdleLine.
            var idle = StatusChangeEventArgsFactory.MakeStatusChangeEventArgs(
                this.lineNumber, this.LineStatus, this.ActiveCall, (0 != this.LastEvent.IsWorkTimerActive));
            // Copies the subscriber list now, so both raises inside the dispatched delegate reach
            // the same subscribers.
            StatusChangeEventHandler changed = this.StatusChanged;
            MitaiOperationInvoker.EventRaiser.RaiseEvent(new EventHandler(delegate
            {
                global::SyriFen.Utilities.Events.Raise(changed, this, e);
                global::SyriFen.Utilities.Events.Raise(changed, this, idle);
            }), this, EventArgs.Empty);
        }

        /// <summary>
        /// Get redirect Number and Name information from Transfer Event.
        /// </summary>
        /// <param name="redirNum"></param>
        /// <param name="redirName"></param>
        protected void GetRedirectingInfo(out string redirNum, out string redirName)
        {
            // Both outputs are empty unless the original destination differs from the connected
            // device, is not this line's prime extension and is not "0". A call for 200 answered
            // at 300 gives 200 and its name.
            redirNum = "";
            redirName = "";
            if ((LastEvent.OriginalDestDevice.DN != LastEvent.ConnectedDevice.DN) &&
                (LastEvent.OriginalDestDevice.DN != this.line.PrimeExtension) &&
                (LastEvent.OriginalDestDevice.DN != "0"))
            {
                // Redirect or unsupervised transfer.
                redirNum = LastEvent.OriginalDestDevice.DN;
                redirName = LastEvent.OriginalDestDevice.NAME;
            }
        }

        /// <summary>
        /// Update Party information into CallData.
        /// </summary>
        /// <param name="callData"></param>
        protected void UpdateParties(CallData callData)
        {
            // Rebuilds callData's parties from LastEvent; cleared and transferred events leave it
            // empty.
            String redirNum, redirName;
            this.GetRedirectingInfo(out redirNum, out redirName);

            callData.PartiesMap.Clear();
            if ((MiTaiEvent.EvtTypeCallControlCallCleared != this.LastEvent.EventType) && (MiTaiEvent.EvtTypeCallControlCallTransferred != this.LastEvent.EventType))
            {
                if (LastEvent.Parties.Count == 0)
                {// Two party call.
                    // A two-party event adds the other device when its number is not empty.
                    if ((LastEvent.OtherDevice.DN.Length > 0) && (null == callData.FindParty(LastEvent.OtherDevice.DN)))
                    {
                        callData.PartiesMap.Add(new Party(LastEvent.OtherDevice.DN, LastEvent.OtherDevice.NAME,
                          redirNum, redirName, this.LineStatus));
                    }
                }
                else
                {// Conferenced call.
                    this.GetAllConferenceParties(callData);
                }
            }
        }

        /// <summary>
        /// Populate DeviceInfo list into Party list.
        /// </summary>
        /// <param name="callData"></param>
        protected void GetAllConferenceParties(CallData callData)
        {
            // Skips devices with an empty number that are not private, and this line itself. A
            // device already known as Conferenced in ActiveCall takes the current status;
            // otherwise it is added to callData unless ignored.
            foreach (DeviceInfo2 device in LastEvent.Parties2)
            {
                if (!string.IsNullOrEmpty(device.DN) || device.PRIVATE_DN)
                {
                    if (device.DN != line.PrimeExtension)
                    {
                        // Looks up ActiveCall but adds to callData; when CreateCallData passes new
                        // data, the two differ.
                        Party p = ActiveCall.FindParty(device.DN, LineStatus.Conferenced);
                        if (p != null)
                        {
                            p.Status = this.LineStatus;
                        }
                        else if (!this.ignoreList.Contains(device.DN))
                        {
                            callData.PartiesMap.Add(new Party(device.DN, device.NAME, LineStatus));
                        }
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Counts time_t seconds from the Unix epoch, with an unspecified DateTimeKind; 86400 gives
        /// midnight one day after the epoch.
        /// </summary>
        protected static DateTime Time_tToDateTime(int time_t)
        {
            DateTime epoch = new DateTime(1970, 1, 1, 0, 0, 0, 0);
            return epoch + new TimeSpan(0, 0, time_t);
        }

        #region Static methods
        /// <summary>
        /// Reuses a pooled handle when there is one, setting or resetting it to initialState;
        /// otherwise it creates a new one.
        /// </summary>
        private static AutoResetEvent GetEvent(bool initialState)
        {
            AutoResetEvent evt;

            lock (events)
            {
                if (events.Count == 0)
                {
                    evt = new AutoResetEvent(initialState);
                }
                else
                {
                    evt = events.Dequeue();
                    if (initialState)
                    {
                        evt.Set();
                    }
                    else
                    {
                        evt.Reset();
                    }
                }
            }
            return evt;
        }

        /// <summary>
        /// Returns a handle to the shared pool for the next instance.
        /// </summary>
        private static void ReleaseEvent(AutoResetEvent evt)
        {
            lock (events)
            {
                events.Enqueue(evt);
            }
        }
        #endregion

        /// <summary>
        /// Never returns null: a new empty event stands in until a group event is stored.
        /// </summary>
        private MiTaiEvent2 LastACD2GroupEvent
        {
            get
            {
                if (_lastACD2GroupEvent == null) return new MiTaiEvent2();
                return _lastACD2GroupEvent;
            }
            set { _lastACD2GroupEvent = value; }
        }

        /// <summary>
        /// Never returns null, so comparing EventCallID is always possible.
        /// </summary>
        private MiTaiEvent2 LastACDCallReceivedEvent
        {
            get
            {
                return _lastACDCallReceivedEvent ?? new MiTaiEvent2();
            }
            set { _lastACDCallReceivedEvent = value; }
        }

        /// <summary>
        /// Read and written under lock(this); signalCallStatusChange resets it when calls end or
        /// arrive.
        /// </summary>
        public bool QCOriented
        {
            get
            {
                lock (this)
                {
                    return this.qcOriented;
                }
            }
            set
            {
                lock (this)
                {
                    this.qcOriented = value;
                }
            }
        }

        /// <summary>
        /// Reset to empty together with QCOriented; unlike QCOriented, it is accessed without the
        /// lock.
        /// </summary>
        public String QCModeratorURL
        {
            get
            {
                return this.moderatorURL;
            }
            set
            {
                this.moderatorURL = value;
            }
        }
        
        /// <summary>
        /// The line's ACD agent, which supplies the group monitor handle and the remote path name
        /// table.
        /// </summary>
        private IActiveCallDistributionAgent AcdAgent
        {
            get { return line.AcdAgent; }
        }
        
        /// <summary>
        /// Reads and replaces the interface inside the invoker, so later operations use the
        /// replacement.
        /// </summary>
        protected internal IMiTAIdotNETLite Mitai
        {
            get { return this.mitaiInvoker.Mitai; }
            set { this.mitaiInvoker.Mitai = value; }
        }

        /// <summary>
        /// Replacing the call data also changes LineStatus, which lives in it.
        /// </summary>
        internal MitaiCallData ActiveCall
        {
            get { return this.activeCall; }
            set { this.activeCall = value; }
        }

        /// <summary>
        /// Stored in activeCall, so every read and write needs the call data to exist.
        /// </summary>
        public LineStatus LineStatus
        {
            get { return this.activeCall.Status; }
            set
            {
                this.activeCall.Status = value;
            }
        }

        #region Dispose

        /// <summary>
        /// Returns the three wait handles to the shared pool.
        /// </summary>
        public virtual void Dispose()
        {
            ReleaseEvent(this.waitCallOriginated);
            ReleaseEvent(this.waitCallRetrieved);
            ReleaseEvent(this.waitCallSettled);
        }
        #endregion
    }
}

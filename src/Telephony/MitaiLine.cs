namespace SyriFen.Telephony
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using Application;
    using MiTai;
    using Research.MiTaiClassLib;

    /// <summary>
    /// MiTAI implementation of ILine
    /// </summary>
    public class MitaiLine : Line, IMitaiLine
    {
        /// <summary>
        /// Performs switch operations against the current monitor handle (see
        /// InvokeMitaiOperation).
        /// </summary>
        readonly MitaiOperationInvoker mitaiInvoker;
        private readonly string primeDN;
        private readonly string switchIP;

        protected readonly ManualResetEvent waitInit= new ManualResetEvent(false);
        protected bool isInService = true;

        /// <summary>
        /// Last event accepted by HandleMitaiEvent. An out-of-service event that is dropped as
        /// stale does not replace it.
        /// </summary>
        private MiTaiEvent2 _lastEvent;
        internal readonly MitaiEventPump eventPump = new MitaiEventPump();

        private IDevice device;

        private ActiveCallDistributionAgent agent;

        private bool initialized;

        /// <summary>
        /// Used by GetTrunkNumberValue as a fallback number. FixOutgoingDialledNumber clears it
        /// after each event that goes through its trunk step.
        /// </summary>
        internal string lastDialled;
        private int lineNumber;
        private int monitor;
        private MitaiLineState lineState;
        /// <summary>
        /// Maps a trunk number to the number shown for the party on it. ExclusiveCallStarted and
        /// DigitsCleared empty it so a new call starts fresh.
        /// </summary>
        private readonly Dictionary<string, string> trunkToDialledMap = new Dictionary<string, string>();
        /// <summary>
        /// Set when a Connected/NeedToSwitchline event ends a single-party call. OnCallShutdown
        /// reads it to replay that event as a reconnect.
        /// </summary>
        private bool callOriginatedEndedCall;

        public MitaiLine()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MitaiLine"/> class.
        /// </summary>
        /// <param name="lineNum">The line num.</param>
        /// <param name="mitai">The mitai.</param>
        /// <param name="lcp">The LCP.</param>
        /// <param name="primeDN">The prime DN.</param>
        /// <param name="device">The device.</param>
        public MitaiLine(int lineNum, IMiTAIdotNETLite mitai, LineCreateParams lcp, String primeDN, IDevice device)
            : this(lineNum, mitai, lcp.LINE_DN, primeDN, lcp.LINE_SWITCHIP, lcp.LINE_MONITOR, device)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="MitaiLine"/> class.
        /// </summary>
        /// <param name="lineNum">The line num.</param>
        /// <param name="mitai">The mitai.</param>
        /// <param name="dn">The area code + phone number.</param>
        /// <param name="primeDN">The prime DN.</param>
        /// <param name="switchIP">Ip Address.</param>
        /// <param name="hMon">The monitor handle.</param>
        /// <param name="device">The device.</param>
        public MitaiLine(int lineNum, IMiTAIdotNETLite mitai, String dn, String primeDN, string switchIP, int hMon, IDevice device)
        {
            mitaiInvoker = new MitaiOperationInvoker(mitai);
            lineNumber = lineNum;
            this.primeDN = primeDN;
            monitor = hMon;
            Extension = dn;
            this.device = device;
            eventPump.AddListener(monitor, HandleMitaiEvent);
            if (lineNum == 0 && device is Device)
                eventPump.AddListener(monitor, ((Device)device).HandleMitaiEvent);
            this.switchIP = switchIP;
        }

        // ReSharper disable InconsistentNaming
        private MiTaiEvent2 LastEvent
        {
            // Returns a blank event before any event has arrived, so the EventType and EventTime
            // comparisons in HandleMitaiEvent do not need a null check.
            get
            {
                if (_lastEvent == null)
                    return new MiTaiEvent2();
                return _lastEvent;
            }
            set { _lastEvent = value; }
        }
        // ReSharper restore InconsistentNaming

        /// <summary>
        /// Gets or sets the line status on the call data.
        /// </summary>
        public LineStatus LineStatus
        {
            get
            {
                return ((MitaiCall)Call).ActiveCall.Status;
            }
            // Writes only while a call is in progress; otherwise the value is discarded. The
            // getter has no such guard and needs Call to be a MitaiCall.
            set
            {
                if (CallInProgress)
                    ((MitaiCall)Call).ActiveCall.Status = value;
            }
        }

        internal MitaiEventPump EventPump
        {
            get { return eventPump; }
        }

        internal IMiTAIdotNETLite Mitai
        {
            get
            {
                return mitaiInvoker.Mitai;
            }
            set
            {
                mitaiInvoker.Mitai = value;
            }
        }

        public IDevice Device
        {
            get
            {
                return device;
            }
            set
            {
                device = value;
            }
        }

        /// <summary>
        /// Always passes the monitor as it is at call time, so operations follow a later change of
        /// Monitor.
        /// </summary>
        private bool InvokeMitaiOperation(Action<int> operation)
        {
            return mitaiInvoker.InvokeMitaiOperation(operation, monitor);
        }

        /// <summary>
        /// Sets/gets the monitor handle for a line
        /// </summary>
        public int Monitor
        {
            get
            {
                return monitor;
            }
            // Clearing initialized lets the next MonitorSet run HandleMonitorSet again. For
            // example, going from 5 to 9 moves handle 5's listeners onto 9. Setting -1 moves
            // nothing, so the listeners stay on the old handle.
            set
            {
                initialized = false;
                if (value != -1)
                    eventPump.TradeListeners(monitor, value);
                monitor = value;
            }
        }

        /// <summary>
        /// Gets/sests the line number.
        /// </summary>
        /// <value>The line number.</value>
        public int LineNumber
        {
            get { return lineNumber; }
            set { lineNumber = value; }
        }

        /// <summary>
        /// Gets the prime extension.
        /// </summary>
        public string PrimeExtension
        {
            get { return primeDN; }
        }

        /// <summary>
        /// Gets a value indicting whether the line is in erivce.
        /// </summary>
        public bool IsInService
        {
            get
            {
                lock (this)
                    return isInService;
            }
            internal set { isInService = value; }
        }

        ICall IMitaiLine.Call
        {
            get { return Call; }
        }

        string IMitaiLine.Extension
        {
            get { return Extension; }
        }

        public ICallData CallData
        {
            get
            {
                // Hands out the active call's Published() result rather than the call data object
                // itself, or null when there is no call.
                lock (this)
                    return Call != null ? ((MitaiCall)Call).ActiveCall.Published() : null;
            }
        }

        /// <summary>
        /// Gets the MiTAI switch IP Address.
        /// </summary>
        public string SwitchIP
        {
            get { return switchIP; }
        }

        /// <summary>
        /// Gets the state of the line
        /// </summary>
        public MitaiLineState State
        {
            get { return lineState; }
            protected set { lineState = value; }
        }
        /// <summary>
        /// Gets the ACD Agent.
        /// </summary>
        public IActiveCallDistributionAgent AcdAgent
        {
            get
            {
                // Created lazily under the line lock. The else-if branch of HandleMitaiEvent reads
                // this property, so a non-matching event can create the agent.
                lock (this)
                {
                    if (agent == null)
                    {
                        agent = new ActiveCallDistributionAgent(this);
                        // Starting routing makes group-monitor events reach HandleMitaiEvent,
                        // which accepts only CallFailed events for this prime extension. Stopping
                        // routing removes every listener on that handle.
                        agent.StartRoutingRequested += (d, e) => eventPump.AddListener(agent.GroupMonitor, HandleMitaiEvent);
                        agent.StopRoutingRequested += (d, e) => eventPump.ClearListeners(agent.GroupMonitor);
                    }
                    return agent;
                }
            }
        }

        public bool IsIdle
        {
            get { return !CallInProgress; }
        }

        /// <summary>
        /// Occurs when in service changed.
        /// </summary>
        public event EventHandler InServiceChanged;

        /// <summary>
        /// Occurs when status back in-use.
        /// </summary>
        public event StatusChangeEventHandler ExtensionInUse;

        /// <summary>
        /// Occurs when call created.
        /// </summary>
        public event EventHandler CallCreated;

        /// <summary>
        /// Handles a mitai event.
        /// </summary>
        /// <param name="mte2">The MTE2.</param>
        public void HandleEvent(MiTaiEvent2 mte2)
        {
            // Routing is by the event's own handle, so an event whose handle has no listeners is
            // dropped silently.
            eventPump.Pump((int)mte2.MonitorHandle, mte2);
        }

        /// <summary>
        /// Waits for initialization signal.
        /// </summary>
        /// <param name="timeout">Timeout in milli seconds.</param>
        /// <returns>Returns <see langword="true"/> if the line has been successfully initialized; otherwise, <see langword="false"/>.</returns>
        public bool WaitForInitialization(int timeout)
        {
            // Returns true once MarkAsInitialized has run, and false if the timeout passes first.
            return waitInit.WaitOne(timeout, false);
        }

        #region Event handling

        /// <summary>
        /// Handles a mitai event.
        /// </summary>
        /// <param name="me">The MiTAI event.</param>
        protected virtual void HandleMitaiEvent(MiTaiEvent2 me)
        {
            lock (this)
            {
                if (me.MonitorHandle == monitor)
                {
                    #region if out-of-service
                    // An out-of-service event is stale when the previous event was InService or
                    // MonitorSet and its EventTime is not later. For example, InService at 100
                    // followed by OutOfService at 100 is dropped, while OutOfService at 101 is
                    // handled.
                    if (me.EventType == (int)MitaiEventType.OutOfService)
                    {
                        if ((LastEvent.EventType == (int)MitaiEventType.InService ||
                             LastEvent.EventType == (int)MitaiEventType.MonitorSet) &&
                            me.EventTime <= LastEvent.EventTime)
                        {
                            Log.LogMsg("MiTAITelephonyService", "Dropping Out-of-service event " + primeDN + " Line(" + lineNumber + ") " + Extension);
                            return;
                        }
                    }
                    #endregion

                    // Numbers are rewritten before the event is stored and dispatched, so
                    // LastEvent and the call handlers see the filled-in DNs.
                    FixOutgoingDialledNumber(me);
                    LastEvent = me;

                    switch ((MitaiEventType)LastEvent.EventType)
                    {
                        #region Proc Call/Dev Evnets
                        case MitaiEventType.AttemptCompleted:
                            break;
                        #endregion

                        #region Monitor Set
                        case MitaiEventType.MonitorSet:        // Protected
                            // Runs the initial-state logic only while the line is not yet
                            // initialized.
                            InitialStatusEvent();
                            break;
                        #endregion

                        #region Connected: Send to call data
                        case MitaiEventType.Connected:
                            // A single-party call whose connection reports NeedToSwitchline is
                            // ended rather than updated. The flag lets OnCallShutdown re-feed this
                            // event as PlaceReconnect.
                            if ((MitaiEventReason)LastEvent.EventCause == MitaiEventReason.NeedToSwitchline &&
                                            CallInProgress && ((MitaiCall)Call).ActiveCall.PartiesMap.Count == 1)
                            {
                                callOriginatedEndedCall = true;
                                DisconnectCall();
                            }
                            else
                            {
                                if (CallInProgress)
                                    ((MitaiCall)Call).HandleMitaiEvent(me);
                                else
                                {
                                    // CallCreated is raised before the call sees the event.
                                    // CreateCallCore keeps a Ringing state, which is promoted to
                                    // InUse here once the event has been handled.
                                    MitaiCall mtCall = (MitaiCall)CreateCall();
                                    OnCallCreated(EventArgs.Empty);
                                    mtCall.HandleMitaiEvent(me);

                                    if (lineState == MitaiLineState.Ringing)
                                        lineState = MitaiLineState.InUse;
                                }
                            }
                            break;
                        #endregion
                        #region Monitor Error
                        case MitaiEventType.MonitorError:        // Protected
                            // Unlike MonitorSet, this skips the initialized check, so each monitor
                            // error re-evaluates the initial state and raises its notices again.
                            HandleMonitorSet();
                            break;
                        #endregion
                        #region Exclusive Call
                        case MitaiEventType.ExclusiveCallStarted:        // Single Protected
                            // An exclusive call in InvisibleState goes through HandleExtInUse,
                            // which ends any call and reports the extension as in use. Any other
                            // state is treated as a call event.
                            if (LastEvent.State == (int)MitaiDeviceState.InvisibleState)
                            {
                                HandleExtInUse();
                            }
                            else
                            {
                                if (CallInProgress)
                                    ((MitaiCall)Call).HandleMitaiEvent(me);
                                else
                                {
                                    MitaiCall mtCall = (MitaiCall)CreateCall();
                                    OnCallCreated(EventArgs.Empty);
                                    mtCall.HandleMitaiEvent(me);

                                    if (lineState == MitaiLineState.Ringing)
                                        lineState = MitaiLineState.InUse;
                                }
                            }
                            break;
                        // Runs the same handling as an InvisibleState start, so both the start and
                        // the end of such a call raise ExtensionInUse.
                        case MitaiEventType.ExclusiveCallEnded:       // Single Protected
                            HandleExtInUse();
                            break;
                        case MitaiEventType.OutOfService:
                            HandleOutOfService();
                            break;
                        case MitaiEventType.InService:
                            HandleInService();
                            break;
                        #endregion
                        #region Protected set of extended features
                        // Next 3 not known or being used somewhere.
                        case MitaiEventType.CallInformation:
                        case MitaiEventType.OpenOk:
                        case MitaiEventType.OpenFailed:
                            break;
                        // Feature changes of the feature monitor are the device's and the ACD
                        // agent's (their listeners share this monitor), not a call's.
                        case MitaiEventType.Device:
                        case MitaiEventType.DeviceFNUpdate:
                        case (MitaiEventType)EventType.StatusChanged:
                        case (MitaiEventType)EventType.WorkTimerExpired:
                            break;
                        #endregion

                        default:
                            // Every other event type goes to the active call, or to a call created
                            // for it, with the same Ringing-to-InUse promotion as the Connected
                            // case.
                            if (CallInProgress)
                            {
                                ((MitaiCall)Call).HandleMitaiEvent(me);
                            }
                            else
                            {
                                // No Call was in process (no guid assigned) And we have a totally valid event (SO WHAT IS IT)
                                MitaiCall mtCall = (MitaiCall)CreateCall();
                                OnCallCreated(EventArgs.Empty);
                                mtCall.HandleMitaiEvent(me);

                                if (lineState == MitaiLineState.Ringing)
                                    lineState = MitaiLineState.InUse;
                            }
                            break;
                    }
                }
                else if (me.MonitorHandle == AcdAgent.GroupMonitor && (MitaiEventReason)me.EventCause == MitaiEventReason.CallFailed && me.ACDAgentDevice.DN == PrimeExtension && CallInProgress)
                    ((MitaiCall)Call).HandleAcd2GroupEvent(me);
            }
        }

        /// <summary>
        /// Handle status changes
        /// </summary>
        /// <param name="e">Event Data</param>
        protected virtual void OnExtensionInUse(StatusChangeEventArgs e)
        {
            MitaiOperationInvoker.EventRaiser.RaiseEvent(ExtensionInUse, this, e);
        }

        protected internal virtual void OnInServiceChanged(EventArgs e)
        {
            MitaiOperationInvoker.EventRaiser.RaiseEvent(InServiceChanged, this, e);
        }

        protected virtual void OnCallCreated(EventArgs e)
        {
            // The handler is copied to a local first, so an unsubscribe between the null check and
            // the call cannot leave a null delegate.
            var handler = CallCreated;
            if (handler != null) handler(this, e);
        }
        #endregion

        #region Line Status.

        /// <summary>
        /// Handles the monitor set event.
        /// </summary>
        protected void HandleMonitorSet()
        {
            // Exactly one of four branches runs. Every branch except the last is decided by
            // LastEvent.State, and the middle two also depend on the device model.
            lock (this)
            {
                Log.LogMsg("MiTAITelephonyService", "MonitorSet: " + monitor);
                var lineStateFromMitaiState = GetLineStateFromMiTaiState(LastEvent.State);
                lineState = lineStateFromMitaiState;

                Log.LogMsg("MiTAITelephonyService", "SoundDevice " + primeDN + " Line(" + lineNumber + ") " + Extension + " Initial State(MonitorSet)=" + lineStateFromMitaiState);

                // Extension is in Exclusive Mode so that qualifies as a call
                if (lineStateFromMitaiState == MitaiLineState.Ringing)
                {
                    // For InvisibleState, GetStatusFromMiTaiState returns Unknown, so the new call
                    // data has status Unknown. It gets one "Unknown" party when the event supplied
                    // none.
                    MarkAsInitialized();

                    var mtCall = (MitaiCall)CreateCall();
                    OnCallCreated(EventArgs.Empty);
                    mtCall.HandleMitaiEvent(LastEvent);
                    var status = GetStatusFromMiTaiState(LastEvent.State, LastEvent.EventCause);
                    mtCall.ActiveCall = mtCall.CreateCallData(status);
                    if (mtCall.ActiveCall.PartiesMap.Count == 0)
                        mtCall.ActiveCall.PartiesMap.Add(new Party("Unknown", "", status));
                    mtCall.SignalCallStatus();
                }
                else if (LastEvent.State == (int) MitaiDeviceState.DiscardedState &&
                            device.ModelNumber == PhoneModel.MiTAI2)
                // Using the crossware MiTAI, if the phone comes online and is already in discarded state
                // then we assume it was disconnected before an InService event could arrive
                {
                    // In service is set here without raising InServiceChanged.
                    isInService = true;
                    MarkAsInitialized();
                }
                else if (LastEvent.State == (int)MitaiDeviceState.MessageWaiting &&
                            device.ModelNumber != PhoneModel.MiTAI2)
                // With the nortel we are getting a message waiting event when the line comes online
                // and we are treating it as out of service.
                {
                    // The line state is already OutOfService from the state map.
                    // HandleOutOfService also disconnects any call and raises InServiceChanged.
                    MarkAsInitialized();
                    HandleOutOfService();
                }
                else // phones are In-Service
                {
                    isInService = true;
                    MarkAsInitialized();
                    OnInServiceChanged(EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Any state not listed, including DiscardedState, maps to Idle.
        /// </summary>
        private MitaiLineState GetLineStateFromMiTaiState(int state)
        {
            switch ((MitaiDeviceState) state)
            {
                case MitaiDeviceState.BlockedState:
                case MitaiDeviceState.BusyState:
                case MitaiDeviceState.HeldState:
                case MitaiDeviceState.HoldingState:
                case MitaiDeviceState.ReorderState:
                case MitaiDeviceState.WrapupState:
                    return MitaiLineState.InUse;
                case MitaiDeviceState.MessageWaiting:
                    return MitaiLineState.OutOfService;
                case MitaiDeviceState.InvisibleState:
                    return MitaiLineState.Ringing;
            }
            return MitaiLineState.Idle;
        }

        /// <summary>
        /// Handles the out of service event.
        /// </summary>
        protected virtual void HandleOutOfService()
        {
            lock (this)
            {
                // The call is ended before the flag and event change, so InServiceChanged handlers
                // already see no call.
                DisconnectCall();
                isInService = false;
                lineState = MitaiLineState.OutOfService;
                OnInServiceChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Handles the ext in use event.
        /// </summary>
        protected virtual void HandleExtInUse()
        {
            lock (this)
            {
                // Ringing is set before the disconnect so that OnCallShutdown leaves it in place,
                // and so that the event reports LineStatus.Ringing.
                lineState = MitaiLineState.Ringing;
                var callData = DisconnectCall();
                // The arguments carry the data of the call just ended (null if there was none) and
                // whether LastEvent reports an active work timer.
                var args = StatusChangeEventArgsFactory.MakeStatusChangeEventArgs(lineNumber, TranslateLineState(lineState), callData, LastEvent.IsWorkTimerActive != 0);
                OnExtensionInUse(args);
            }
        }

        /// <summary>
        /// Destroys the current call.
        /// </summary>
        /// <returns>A call data object</returns>
        internal MitaiCallData DisconnectCall()
        {
            // Returns the ended call's data, or null when no call was in progress. The register is
            // cleared of this line even without a call, removing it from every call id except
            // 65535.
            MitaiCallData callData = null;
            if (CallInProgress)
            {
                var call = (MitaiCall)Call;
                
                callData = call.ActiveCall;
                call.ForceCallDisconnected();
            }
            CallRegister.ClearCallRegister(this, eventCallId: 65535);

            return callData;
        }

        /// <summary>
        /// Idle and unlisted states report Unknown, and InUse reports LineStatus.Idle.
        /// </summary>
        private static LineStatus TranslateLineState(MitaiLineState state)
        {
            switch (state)
            {
                case MitaiLineState.Idle:
                    return LineStatus.Unknown;

                case MitaiLineState.Ringing:
                    return LineStatus.Ringing;

                case MitaiLineState.InUse:
                    return LineStatus.Idle;

                case MitaiLineState.OutOfService:
                    return LineStatus.OutOfService;

                default:
                    return LineStatus.Unknown;
            }
        }

        /// <summary>
        /// Gets the initial line status.
        /// </summary>
        protected void InitialStatusEvent()
        {
            lock (this)
            {
                if (!initialized)
                {
                    HandleMonitorSet();
                }
            }
        }

        /// <summary>
        /// Fills empty DNs in the event from trunk numbers, caching one number per trunk. For
        /// example, for trunk "12" with DialledDigits "5551234" and an empty connected DN, "12"
        /// maps to "5551234", and an empty calling DN becomes "5551234" with a blank name.
        /// </summary>
        private void FixOutgoingDialledNumber(MiTaiEvent2 me)
        {
            switch ((MitaiEventType)me.EventType)
            {
                case MitaiEventType.ExclusiveCallStarted:
                case MitaiEventType.DigitsCleared:
                    // The map is cleared first, but the party loop below still runs and can re-add
                    // trunks from this event.
                    trunkToDialledMap.Clear();
                    break;
                case MitaiEventType.Connected:
                case MitaiEventType.MonitorError:
                case MitaiEventType.QueryConnectedDevice:
                    break;
                default:
                    string trunkNumberKey = me.ConnectedDevice.TRUNK_NUMBER;
                    // An empty trunk or "0" means the connected device is not on a trunk, so the
                    // event's device numbers are left as they are.
                    if (trunkNumberKey.Length > 0 && trunkNumberKey != "0")
                    {
                        string trunkNumberValue;
                       if (!trunkToDialledMap.TryGetValue(trunkNumberKey, out trunkNumberValue))
                       {
                           // Called only for a trunk not yet in the map, so the cache keeps the
                           // first number seen for that trunk until the next clear.
                           trunkNumberValue = GetTrunkNumberValue(me, trunkNumberKey);
                           trunkToDialledMap.Add(trunkNumberKey, trunkNumberValue);
                        }
                        if (me.CallingDevice.DN.Length == 0)
                            SetDeviceInfoData(me.CallingDevice, trunkNumberValue, string.Empty);
                        if (me.CalledDevice.DN.Length == 0)
                        {
                            SetDeviceInfoData(me.CalledDevice, trunkNumberValue, string.Empty);
                            me.OriginalDestDevice.TRUNK_NUMBER = me.CalledDevice.TRUNK_NUMBER.Trim();
                        }
                        if (me.ConnectedDevice.DN.Length == 0)
                        {
                            SetDeviceInfoData(me.ConnectedDevice, trunkNumberValue, string.Empty);
                            me.OriginalDestDevice.TRUNK_NUMBER = trunkNumberKey.Trim();
                        }
                        if (me.DroppedDevice.DN.Length == 0)
                            me.DroppedDevice.DN = trunkNumberValue;
                    }
                    // Cleared after every event of this kind, with or without a trunk, so a stored
                    // value can serve only the next one.
                    lastDialled = null;
                    break;
            }

            // Each party other than this extension on a trunk takes its DN from the map. An unseen
            // trunk maps to itself, so a party on new trunk "34" shows "34" and keeps its trimmed
            // name.
            foreach (DeviceInfo party in me.Parties)
            {
                if (party.DN != Extension && party.TRUNK_NUMBER.Length > 0 && party.TRUNK_NUMBER != "0")
                {
                    if (!trunkToDialledMap.ContainsKey(party.TRUNK_NUMBER))
                    {
                        trunkToDialledMap.Add(party.TRUNK_NUMBER, party.TRUNK_NUMBER);
                    }
                    // Load party DN from dialled sequence
                    SetDeviceInfoData(party, trunkToDialledMap[party.TRUNK_NUMBER], party.NAME.Trim());
                }
            }
            
        }

        private static void SetDeviceInfoData(DeviceInfo device, string dn, string name)
        {
            device.DN = dn;
            device.NAME = name;
        }

        /// <summary>
        /// Precedence is the connected DN, then the dialled digits (except on CallCompleted), then
        /// lastDialled, then the trunk number itself.
        /// </summary>
        private string GetTrunkNumberValue(MiTaiEvent2 me, string trunkNumberKey)
        {
            // IP Connections already have a Device Number so no translation is necessary
            if (me.ConnectedDevice.DN.Length > 0)
            {
                return me.ConnectedDevice.DN;
            }

            if (me.DialledDigits.Length > 0 && me.EventType != (int)MitaiEventType.CallCompleted)
            {
                return me.DialledDigits;
            }

            if (!trunkToDialledMap.ContainsKey(trunkNumberKey))
            {
                if (lastDialled != null)
                {
                    return lastDialled;
                }
                return trunkNumberKey;
            }
            return null;
        }

        /// <summary>
        /// Handles the in service event.
        /// </summary>
        private void HandleInService()
        {
            lock(this)
            {
                isInService = true;
                // A call in progress with status Idle is turned into an outgoing ring: two feature
                // bits are set on LastEvent, the parties are cleared and the detail becomes
                // IncomingExternal.
                if (CallInProgress && LineStatus == LineStatus.Idle)
                {
                    Log.LogMsg("MiTAITelephonyService", "Device " + primeDN + " Line(" + lineNumber + ") " + Extension + " Initial State(InService)=" + LineStatus);
                    uint featuresAllowed = LastEvent.FeaturesAllowed;
                    featuresAllowed |= 0x00040000;
                    featuresAllowed |= 0x00400000;
                    LastEvent.FeaturesAllowed = featuresAllowed;

                    LineStatus = LineStatus.OutgoingRing;
                    var mtCall = (MitaiCall)Call;
                    mtCall.ActiveCall.PartiesMap.Clear();
                    mtCall.ActiveCall.StatusDetail = LineStatusDetail.IncomingExternal;
                }
                else if (lineState != MitaiLineState.Ringing)
                {
                    // With no call in progress, the LineStatus setter discards this value, so only
                    // lineState changes. A Ringing line keeps its state in either case.
                    LineStatus = LineStatus.Unknown;
                    lineState = MitaiLineState.Idle;
                }
                Log.LogMsg("MiTAITelephonyService", string.Format("Device {0} Line({1}) {2} Initial State(InService)={3}", primeDN, lineNumber, Extension, lineState));
                // Raised on every InService event, whichever branch ran.
                OnInServiceChanged(EventArgs.Empty);
            }
        }

        private static LineStatus GetStatusFromMiTaiState(int state, int cause)
        {
            switch ((MitaiDeviceState) state)
            {
                case MitaiDeviceState.BlockedState:
                    return LineStatus.DoNotDisturb;
                case MitaiDeviceState.BusyState:
                    return LineStatus.Idle;
                // A held state depends on the cause: RingBack gives OutgoingRing,
                // TransactionInProgress gives Callback, and any other cause gives Idle.
                case MitaiDeviceState.HeldState:
                    if ((MitaiEventReason) cause == MitaiEventReason.RingBack)
                        return LineStatus.OutgoingRing;
                    if ((MitaiEventReason) cause == MitaiEventReason.TransactionInProgress)
                        return LineStatus.Callback;
                    return LineStatus.Idle;
                case MitaiDeviceState.HoldingState:
                    return LineStatus.Connected;
                case MitaiDeviceState.WrapupState:
                    return LineStatus.WrapUp;
                case MitaiDeviceState.ReorderState:
                    return LineStatus.Busy;
            }
            return LineStatus.Unknown;
        }

        #endregion

        /// <summary>
        /// Releases every thread blocked in WaitForInitialization. The event is only set here, so
        /// later waits return at once.
        /// </summary>
        private void MarkAsInitialized()
        {
            initialized = true;
            waitInit.Set();
        }

        /// <summary>
        /// Create a new MiTAI call instance.
        /// </summary>
        /// <returns>Instance of ICall</returns>
        protected override ICall CreateCallCore()
        {
            // The call is bound to the monitor as it is now, so it keeps that handle even if
            // Monitor changes later.
            var call = new MitaiCall(lineNumber, Mitai, monitor, Extension, this);
            if (lineState != MitaiLineState.Ringing)
                lineState = MitaiLineState.InUse;
            return call;
        }
        
        protected override void OnCallShutdown()
        {
            base.OnCallShutdown();

            // A Ringing line keeps its state after a call ends. That is what lets HandleExtInUse
            // keep reporting the extension as in use.
            if (lineState != MitaiLineState.Ringing)
            {
                lineState = MitaiLineState.Idle;

                if (callOriginatedEndedCall && LastEvent.EventType == (int)MitaiEventType.Connected &&
                    (MitaiEventReason)LastEvent.EventCause == MitaiEventReason.NeedToSwitchline)
                {
                    // The flag is cleared before the replay, and the cause changes from
                    // NeedToSwitchline to PlaceReconnect. The replayed Connected event therefore
                    // takes the ordinary path and starts a new call instead of ending one again.
                    callOriginatedEndedCall = false;
                    LastEvent.EventCause = (ushort)MitaiEventReason.PlaceReconnect;
                    HandleMitaiEvent(LastEvent);
                }
            }
        }
    }
}

/*
 * Represents one phone on the switch that is reached through MiTAI. It holds the phone's lines,
 * with index 0 as the prime line, and caches auto-answer, DND, message-waiting and call-forwarding
 * state that is read from the switch on first access. Setters push changes through
 * MitaiOperationInvoker against the prime line's monitor. HandleMitaiEvent, fed with switch
 * events, refreshes the cached flags or drops the forwarding cache and raises the matching change
 * event. For an S3Phantom whose paired inactive device's extension appears among its lines, DND
 * changes and auto-answer enabling are mirrored onto that device. Switch queries and setters are
 * guarded by a non-empty line list because they all address PrimeLine.Monitor, and most members
 * lock on the instance.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using System.Collections.ObjectModel;


using SyriFen.Application;
using SyriFen.Diagnostics;
using SyriFen.Research.MiTaiClassLib;
using SyriFen.Telephony.MiTai;
using System.Runtime.CompilerServices;

namespace SyriFen.Telephony
{
    public class Device : Phone<MitaiLine>, IDevice
    {
        #region Declarations

        #region Fields

        private bool isActive;
        private readonly PhoneModel model;
        private string switchIP;
        /// <summary>
        /// The three nullable flags are caches: null means not yet read, and each getter fills its
        /// flag from the switch once. HandleMitaiEvent overwrites them with values the switch
        /// pushes. The setters leave them untouched, so a getter keeps returning the old value
        /// until HandleMitaiEvent delivers the switch's report.
        /// </summary>
        private bool? autoAnswerIsOn;
        private bool? dndIsOn;
        private bool? messageWaiting;
        /// <summary>
        /// Cached forwarding settings. Null makes the next ForwardingInfo read query the switch; it
        /// is cleared after every forwarding write and on a DeviceFNUpdate event.
        /// </summary>
        private LineForwardInfo forwardInfo;
        /// <summary>
        /// Paired device that receives mirrored DND and auto-answer changes, but only when
        /// SPhasDPLineAppearances finds its extension on one of this device's lines.
        /// </summary>
        private IDevice inactiveDevice;
        /// <summary>
        /// Created once in the protected constructor; the Mitai property reads and replaces the
        /// handle it carries, so all MiTAI calls from this class go through it.
        /// </summary>
        private readonly MitaiOperationInvoker mitaiInvoker;
        /// <summary>
        /// Line that Dial prefers while it is Free. It is reset to null when the lines are
        /// replaced.
        /// </summary>
        private IMitaiLine dialingLine = null;

        #endregion

        #region Events

        public event EventHandler DndChanged;
        public event EventHandler ForwardingChanged;
        public event EventHandler AutoAnswerChanged;
        public event SetForwardingErrorHandler SetForwardingErrorOccurred;
        public event EventHandler MessageWaitingChanged;
        public event EventHandler DialingLineChanged;

        #endregion

        #endregion

        #region Properties

        /// <summary>
        /// Demo devices never talk to the switch: state getters return false and setters do
        /// nothing. Nor does a device of a switch configured without a telephony server (no
        /// MiTAI), as when the YA server could not be reached.
        /// </summary>
        private bool IsDemo
        {
            // Evaluated on every access rather than fixed at construction, because the Mitai
            // setter can swap the handle, including to null, at any time.
            get
            {
                return this.model == PhoneModel.Demo || this.Mitai == null;
            }
        }

        /// <summary>
        /// Every public constructor chains through here, so each instance gets its own invoker and
        /// its extension before anything else is set.
        /// </summary>
        protected Device(IMiTAIdotNETLite mtai, string primeDN)
        {
            base.Extension = primeDN;
            this.mitaiInvoker = new MitaiOperationInvoker(mtai);
        }

        public Device(IMiTAIdotNETLite mtai, string primeDN, string switchIP, bool isActive, PhoneModel model) : this(mtai, primeDN)
        {
            this.switchIP = switchIP;
            this.isActive = isActive;
            this.model = model;
        }

        /// <summary>
        /// Copies the array into a list and registers it through AddLines so each line's
        /// CallCreated is hooked. lines[0] becomes PrimeLine.
        /// </summary>
        public Device(IMiTAIdotNETLite mtai, string primeDN, string switchIP, bool isActive, PhoneModel model, MitaiLine[] lines) : this(mtai, primeDN, switchIP, isActive, model)
        {
            List<MitaiLine> newLines = new List<MitaiLine>();

            foreach (MitaiLine line in lines)
            {
                newLines.Add(line);
            }

            this.AddLines(newLines);
        }

        /// <summary>
        /// These are the MitaiLines in the Device.
        /// We only have these hanging around so 
        /// we don't have to store the MitaiLines'
        /// number off in a Dictionary collection.
        /// It's really only used in ConvertTo_Dn.
        /// </summary>
        internal List<MitaiLine> MitaiLines
        {
            get
            {
                return base.Lines;
            }
        }

        /// <summary>
        /// Null when there are no lines, which is why callers test Lines.Count before addressing
        /// PrimeLine.Monitor.
        /// </summary>
        public IMitaiLine PrimeLine
        {
            get
            {
                if (base.Lines.Count > 0)
                {
                    return base.Lines[0];
                }

                return null;
            }
        }

        public IActiveCallDistributionAgent AcdAgent
        {
            get
            {
                if (this.PrimeLine != null)
                {
                    return this.PrimeLine.AcdAgent;
                }

                return null;
            }
        }

        protected MitaiOperationInvoker MitaiInvoker
        {
            get
            {
                return this.mitaiInvoker;
            }
        }

        protected internal IMiTAIdotNETLite Mitai
        {
            get
            {
                return this.mitaiInvoker.Mitai;
            }
            set
            {
                this.mitaiInvoker.Mitai = value;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Ignored without a switch or without lines. The success flag from the invoker is
        /// discarded, so a failure is not reported to the caller.
        /// </summary>
        public void SetAccountCode(string code)
        {
            lock (this)
            {
                if (this.IsDemo)
                {
                    return;
                }

                if (this.Lines.Count > 0)
                {
                    this.InvokeMitaiOperation(Mitai.SetAccountCode, code);
                }
            }
        }

        #region IDevice Members

        public string SwitchIP
        {
            get
            {
                return switchIP;
            }
            set
            {
                switchIP = value;
            }
        }

        public LineForwardInfo ForwardingInfo
        {
            get
            {
                // The read of the switch and the filling of the cache happen under the same lock
                // as the setters, so two readers cannot both query the switch for an empty cache.
                lock (this)
                {
                    if (this.Lines.Count == 0)
                    {
                        return null;
                    }
                    if (this.forwardInfo == null)
                    {
                        bool unconditionalForward = false;
                        bool busyForwardExternal = false;
                        bool busyForwardInternal = false;
                        bool naForwardExternal = false;
                        bool naForwardInternal = false;
                        string unconditionalNumber = null;
                        string busyForwardExternalNumber = null;
                        string busyForwardInternalNumber = null;
                        string naForwardExternalNumber = null;
                        string naForwardInternalNumber = null;

                        // A single call fills all five numbers and all five enable flags for the
                        // prime line's monitor through the ref parameters.
                        int error = this.Mitai.GetCallForward(this.PrimeLine.Monitor,
                            ref unconditionalNumber, ref unconditionalForward,
                            ref busyForwardExternalNumber, ref busyForwardExternal,
                            ref busyForwardInternalNumber, ref busyForwardInternal,
                            ref naForwardExternalNumber, ref naForwardExternal,
                            ref naForwardInternalNumber, ref naForwardInternal);

                        if (error != (int)MitaiError.X_SUCCESS)
                        {
                            // On failure the cache stays null, so the next read tries the switch
                            // again instead of keeping a failure result.
                            Log.LogError("MiTAITelephonyService", this.Mitai.ErrorText(error) + ": MiTAI error retrieving call forwarding");
                            return null;
                        }

                        this.forwardInfo = new LineForwardInfo();
                        this.forwardInfo.Unconditional = unconditionalNumber;
                        this.forwardInfo.BusyExternal = busyForwardExternalNumber;
                        this.forwardInfo.BusyInternal = busyForwardInternalNumber;
                        this.forwardInfo.NaExternal = naForwardExternalNumber;
                        this.forwardInfo.NaInternal = naForwardInternalNumber;

                        // BIG assumption
                        // Since all lines are on the same CFW setting, check the first line only.

                        if (unconditionalForward)
                        {
                            this.forwardInfo.State = LineForwardState.Unconditional;
                            return this.forwardInfo;
                        }

                        // Any one of the four busy or no-answer flags is enough. For example, only
                        // naForwardInternal true gives Conditional.
                        if (busyForwardExternal || busyForwardInternal || naForwardExternal || naForwardInternal)
                        {
                            this.forwardInfo.State = LineForwardState.Conditional;
                            return this.forwardInfo;
                        }

                        // All five flags are false. The numbers read from the switch are still
                        // kept in the returned object.
                        this.forwardInfo.State = LineForwardState.Off;
                    }

                    return this.forwardInfo;
                }
            }
            set
            {
                // The assigned object is not cached here. SetForwardingAsync writes it to the
                // switch and then clears the cache, so the next read reflects what the switch
                // actually accepted.
                if (this.Lines.Count > 0)
                {
                    this.SetForwardingAsync(value);
                }
            }
        }

        public virtual bool AutoAnswer
        {
            get
            {
                lock (this)
                {
                    if (this.IsDemo)
                    {
                        return false;
                    }

                    if (autoAnswerIsOn == null)
                    {
                        // If the lines are empty or the call fails, GetMitaiState returns false
                        // and that false is cached as the state until an event replaces it.
                        autoAnswerIsOn = this.GetMitaiState(this.Mitai.GetAutoAnswerState);
                    }

                    return autoAnswerIsOn.Value;
                }
            }
            set
            {
                lock (this)
                {
                    if (this.IsDemo)
                    {
                        return;
                    }

                    if (this.Lines.Count > 0)
                    {
                        // Mirroring is one-way and only for enabling: turning auto-answer on here
                        // turns it off on the inactive device, while turning it off here leaves
                        // that device as it is.
                        if (this.InvokeMitaiOperation(this.Mitai.SetAutoAnswerState, value))
                        {
                            // Change subordinate DP line, if necessary.
                            if (this.SPhasDPLineAppearances())
                            {
                                if (value)
                                {
                                    this.inactiveDevice.AutoAnswer = false;
                                }
                            }
                        }
                    }
                }
            }
        }

        public PhoneModel ModelNumber
        {
            get
            {
                return this.model;
            }
        }

        public virtual bool DND
        {
            get
            {
                lock (this)
                {
                    if (this.IsDemo)
                    {
                        return false;
                    }

                    if (dndIsOn == null)
                    {
                        dndIsOn = this.GetMitaiState(this.Mitai.GetDNDState);
                    }

                    return dndIsOn.Value;
                }
            }
            set
            {
                lock (this)
                {
                    if (this.IsDemo)
                    {
                        return;
                    }

                    if (this.Lines.Count > 0)
                    {
                        // The && short-circuits, so the pairing check runs only after the switch
                        // accepted the change. The same DND value is then applied to the inactive
                        // device.
                        if (this.InvokeMitaiOperation(this.Mitai.SetDNDState, value) && SPhasDPLineAppearances())
                        {
                            this.inactiveDevice.DND = value;
                        }
                    }
                }
            }
        }

        public bool IsActive
        {
            get
            {
                return this.isActive;
            }
            set
            {
                this.isActive = value;
            }
        }

        public bool CanDial
        {
            get
            {
                // True when the base class can supply a free line. The preferred DialingLine is
                // not considered here.
                return (base.GetFreeLine() != null);
            }
        }
        public bool HasMessageWaiting
        {
            get
            {
                lock (this)
                {
                    if (this.IsDemo)
                    {
                        return false;
                    }

                    if (messageWaiting == null)
                    {
                        messageWaiting = this.GetMitaiState(this.Mitai.GetMessageWaitingState);
                    }

                    return messageWaiting.Value;
                }
            }
        }

        public IDevice InactiveDev
        {
            get
            {
                return this.inactiveDevice;
            }
            set
            {
                this.inactiveDevice = value;
            }
        }

        public IMitaiLine DialingLine
        {
            get
            {
                lock (this)
                {
                    return this.dialingLine;
                }
            }
            // The lock is held while DialingLineChanged is raised, so handlers run inside it.
            set
            {
                lock (this)
                {
                    // Comparison is by reference. Assigning the current line again, or null when
                    // it is already null, raises no event.
                    if (!object.ReferenceEquals(this.dialingLine, value))
                    {
                        this.dialingLine = value;
                        this.OnDialingLineChanged(EventArgs.Empty);
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// An index at or past the end gives null. A negative index still reaches the List indexer,
        /// which throws ArgumentOutOfRangeException.
        /// </summary>
        public IMitaiLine GetLine(int line)
        {
            if (line < base.Lines.Count)
            {
                return base.Lines[line];
            }

            return null;
        }

        /// <summary>
        /// Returns a snapshot: the list is copied before it is wrapped, so later ChangeLines calls
        /// do not show up in a collection already returned.
        /// </summary>
        public ReadOnlyCollection<IMitaiLine> GetMitaiLines()
        {
            List<IMitaiLine> collection = this.Lines.ConvertAll(l => l as IMitaiLine);
            return new ReadOnlyCollection<IMitaiLine>(collection);
        }

        /// <summary>
        /// Returns true only when a call object was produced. Demo devices, a null call and an
        /// InvalidOperationException from dialing all give false with call set to null.
        /// </summary>
        public bool Dial(string number, out ICall call)
        {
            try
            {
                if (this.IsDemo) {
                    call = null;
                    return false;
                }
                // The preferred line is used only while Free. Otherwise the base overload without
                // a line chooses one.
                if (this.dialingLine != null &&
                    this.dialingLine.State == MitaiLineState.Free)
                {
                    call = this.Dial(number, this.dialingLine as Line);
                }
                else
                {
                    call = this.Dial(number);
                }
            }
            catch (System.InvalidOperationException)
            {
                call = null;
            }

            return !(call == null);
        }

        /// <summary>
        /// Raises the <see cref="MessageWaitingChanged"/> event.
        /// </summary>
        /// <param name="e">The event data.</param>
        /// <remarks>
        /// The <see cref="OnMessageWaitingChanged"/> method also allows derived classes 
        /// to handle the event. This approach is more efficient than attaching a delegate 
        /// to the event.
        /// </remarks>
        protected internal virtual void OnMessageWaitingChanged(EventArgs e)
        {
            if (this.MessageWaitingChanged != null)
            {
                MitaiOperationInvoker.EventRaiser.RaiseEvent(this.MessageWaitingChanged, this, e);
            }
        }

        /// <summary>
        /// Raises the <see cref="AutoAnswerChanged"/> event.
        /// </summary>
        /// <param name="e">The event data.</param>
        /// <remarks>
        /// The <see cref="OnAutoAnswerChanged"/> method also allows derived classes 
        /// to handle the event. This approach is more efficient than attaching a delegate 
        /// to the event.
        /// </remarks>
        protected internal virtual void OnAutoAnswerChanged(EventArgs e)
        {
            if (this.AutoAnswerChanged != null)
            {
                MitaiOperationInvoker.EventRaiser.RaiseEvent(this.AutoAnswerChanged, this, e);
            }
        }

        /// <summary>
        /// Raises the <see cref="DndChanged"/> event.
        /// </summary>
        /// <param name="e">The event data.</param>
        /// <remarks>
        /// The <see cref="OnDndChanged"/> method also allows derived classes 
        /// to handle the event. This approach is more efficient than attaching a delegate 
        /// to the event.
        /// </remarks>
        protected internal virtual void OnDndChanged(EventArgs e)
        {
            if (this.DndChanged != null)
            {
                MitaiOperationInvoker.EventRaiser.RaiseEvent(this.DndChanged, this, e);
            }
        }

        /// <summary>
        /// Raises the <see cref="ForwardingChanged"/> event.
        /// </summary>
        /// <param name="e">The event data.</param>
        /// <remarks>
        /// The <see cref="OnForwardingChanged"/> method also allows derived classes 
        /// to handle the event. This approach is more efficient than attaching a delegate 
        /// to the event.
        /// </remarks>
        protected internal virtual void OnForwardingChanged(EventArgs e)
        {
            if (this.ForwardingChanged != null)
            {
                MitaiOperationInvoker.EventRaiser.RaiseEvent(this.ForwardingChanged, this, e);
            }
        }

        
        /// <summary>
        /// Follows the same pattern as the other raisers: it raises through EventRaiser only when
        /// there are subscribers.
        /// </summary>
        protected internal virtual void OnDialingLineChanged(EventArgs e)
        {
            if (this.DialingLineChanged != null)
            {
                MitaiOperationInvoker.EventRaiser.RaiseEvent(this.DialingLineChanged, this, e);
            }
        }


        /// <summary>
        /// Maps the integer state from the switch to a flag: any value above 0 is on, so 1 gives
        /// true and 0 gives false. An empty line list or a failed call also gives false.
        /// </summary>
        private bool GetMitaiState(TwoArgRefAction<int, int> operation)
        {
            if (this.Lines.Count > 0)
            {
                int state = 0;
                if (InvokeMitaiOperation(operation, ref state))
                {
                    return state > 0;
                }
            }
            return false;
        }

        private delegate void SetForwardingAsyncCallBack(LineForwardInfo info);
        /// <summary>
        /// Runs synchronously under the instance lock. Unconditional enables only the unconditional
        /// entry and switches the four conditional ones off. Conditional enables all four busy and
        /// no-answer entries but not unconditional. Off disables all five. The numbers always come
        /// from info. A failure is reported through SetForwardingErrorOccurred rather than thrown.
        /// The cache is dropped whatever the outcome.
        /// </summary>
        private void SetForwardingAsync(LineForwardInfo info)
        {
            lock (this)
            {
                SetForwardingErrorEventArgs err = null;
                switch (info.State)
                {
                    case LineForwardState.Unconditional:
                        err = this.SetCallForward(info, this.PrimeLine, true, false, false, false, false);
                        break;
                    case LineForwardState.Conditional:
                        err = this.SetCallForward(info, this.PrimeLine, false, true, true, true, true);
                        break;
                    case LineForwardState.Off:
                        err = this.SetCallForward(info, this.PrimeLine, false, false, false, false, false);
                        break;
                }

                if (err != null && this.SetForwardingErrorOccurred != null)
                {
                    MitaiOperationInvoker.EventRaiser.RaiseEvent(this.SetForwardingErrorOccurred, this, err);
                }

                this.forwardInfo = null;
            }
        }
        /// <summary>
        /// Logs the MiTAI error text and returns args with code Unknown for any non-success result.
        /// It returns null on success, and SetForwardingAsync relies on that null to skip the error
        /// event.
        /// </summary>
        private SetForwardingErrorEventArgs SetCallForward(LineForwardInfo info,
            IMitaiLine primeLine,
            bool unconditionalSet, bool busyExternalSet, bool busyInternalSet,
            bool naExternalSet, bool naInternalSet)
        {
            int error = this.Mitai.SetCallForward(primeLine.Monitor,
                info.Unconditional, unconditionalSet,
                info.BusyExternal, busyExternalSet,
                info.BusyInternal, busyInternalSet,
                info.NaExternal, naExternalSet,
                info.NaInternal, naInternalSet);

            if (error != (int)MitaiError.X_SUCCESS)
            {
                Log.LogError("MiTAITelephonyService", this.Mitai.ErrorText(error) + ": Unable to set call forwarding.");
                return new SetForwardingErrorEventArgs(SetForwardingErrorCode.Unknown);
            }

            return null;
        }

        /// <summary>
        /// Both overloads pass the prime line's monitor as the first argument, so callers must
        /// first make sure the line list is not empty.
        /// </summary>
        private bool InvokeMitaiOperation<T>(TwoArgRefAction<int, T> action, ref T value)
        {
            return this.mitaiInvoker.InvokeMitaiOperation(action, this.PrimeLine.Monitor, ref value);
        }

        private bool InvokeMitaiOperation<T>(TwoArgAction<int, T> action, T value)
        {
            return this.mitaiInvoker.InvokeMitaiOperation(action, this.PrimeLine.Monitor, value);
        }

        private bool SPhasDPLineAppearances()
        {
            if (this.model == PhoneModel.S3Phantom && this.inactiveDevice != null)
            {
                for (int i = 0; i < base.Lines.Count; i++)
                {
                    if (base.Lines[i].Extension == this.inactiveDevice.Extension)
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        internal void HandleMitaiEvent(MiTaiEvent2 me)
        {
            if (me.EventType == (short)MitaiEventType.Device)
            {
                // Only FeatureEnableStatus.Enabled counts as on, and every other status becomes
                // false. Device events for features other than the three handled ones are ignored.
                bool state = MitaiCall.GetFeatureEnableStatus(me.State) == FeatureEnableStatus.Enabled;

                switch (me.EventFeature)
                {
                    case (short)MiTaiEventFeature.MessageWaiting:
                        this.messageWaiting = state;
                        this.OnMessageWaitingChanged(EventArgs.Empty);
                        break;
                    case (short)MiTaiEventFeature.AutoAnswer:
                        this.autoAnswerIsOn = state;
                        this.OnAutoAnswerChanged(EventArgs.Empty);
                        break;
                    case (short)MiTaiEventFeature.DoNotDisturb:
                        this.dndIsOn = state;
                        this.OnDndChanged(EventArgs.Empty);
                        break;
                }
            }
            else if (me.EventType == (short)MitaiEventType.DeviceFNUpdate)
            {
                // The update carries no forwarding values, so the cache is dropped and listeners
                // of ForwardingChanged re-read ForwardingInfo, which queries the switch again.
                this.forwardInfo = null;
                this.OnForwardingChanged(EventArgs.Empty);
            }
        }

        /// <summary>
        /// Appends lines after any existing ones, so the first line ever added stays PrimeLine.
        /// Each line's CallCreated is hooked so that a new call on it raises this phone's ringing
        /// event.
        /// </summary>
        internal void AddLines(List<MitaiLine> newLines)
        {
            foreach (MitaiLine newLine in newLines)
            {
                newLine.CallCreated += this.Line_CallCreated;
                base.Lines.Add(newLine);
            }
        }

        internal void ChangeLines(List<MitaiLine> newLines)
        {
            // The snapshot is taken before clearing so that LinesChanged can report both the old
            // and the new lines.
            MitaiLine[] oldLines = base.GetLines();
            // Remove all the lines from the list (each entity will have a single line
            // at this point in time, but in the future we will need another method
            // to remove more specific lines).
            foreach (MitaiLine line in base.Lines)
            {
                // Unhooking first stops the replaced lines from raising ringing events on this
                // device after they leave it.
                line.CallCreated -= this.Line_CallCreated;
            }

            base.Lines.Clear();
            // Add them all back in (back in our case)
            this.AddLines(newLines);

            base.OnLinesChanged(new LinesChangedEventArgs<MitaiLine>(oldLines, base.GetLines()));

            // Reset DialingLine to null (just incase this is happening mid-dial);
            this.DialingLine = null;
        }

        /// <summary>
        /// Expects the sender to be a MitaiLine. It forwards that line's current Call as the
        /// phone's ringing event.
        /// </summary>
        private void Line_CallCreated(object sender, EventArgs e)
        {
            base.OnRinging(new PhoneRingingEventArgs(((MitaiLine)sender).Call));
        }
        #endregion
    }
}

/*
 * Keeps one annotation per telephone call: a free-text note, a stopwatch timing the call and a
 * Recorder for its audio, held in a static dictionary keyed by the call. The constructor
 * subscribes to the call's state events. Each handler first drops events whose call ID differs
 * from this call's, then drives the stopwatch and pauses, resumes, stops or terminates the
 * recording as the call goes on hold, reconnects, conferences or ends. Private flags such as
 * onHold and isDisconnected carry state from one event to the next. On disconnect the entry leaves
 * the dictionary and the elapsed time, note and recording details are written into the call log
 * entry.
 */
#region Namespace declarations

using System;
using System.Collections.Generic;
using System.ComponentModel;
using SyriFen.Framework;
using static SyriFen.Framework.App;
using SyriFen.Telephony;
using SyriFen.YA3.CommunicationWindow;

#endregion Namespace declarations

namespace SyriFen.YA3
{
    /// <summary>
    /// Tags a note to a call.
    /// </summary>
    public class CallAnnotation : INotifyPropertyChanged
    {
        /// <summary>
        /// Shared by all instances and changed from the call event handlers: RememberAnnotation
        /// adds entries and OnLineDisconnected removes the call's entry.
        /// </summary>
        private static readonly Dictionary<ICall, CallAnnotation> annotations = new Dictionary<ICall, CallAnnotation>();

        private string note;
        private readonly Stopwatch stopwatch;
        private readonly Recorder recorder;
        private readonly ICall call;
        /// <summary>
        /// Set once HangUpSoftPhone has run, so HandleLingeringSoftPhone hangs up the softphone at
        /// most once.
        /// </summary>
        private bool softphoneHungUp;

        /// <summary>
        /// Set by the hold, held-by and transfer/conference dial-tone handlers and cleared on dial
        /// tone; OnLineConnected only tries to terminate or resume recording while it is set.
        /// </summary>
        private bool onHold;
        /// <summary>
        /// Set on dial tone so that the next Connected event restarts the stopwatch from zero.
        /// </summary>
        private bool isDisconnected;
        /// <summary>
        /// Set by the first soft/hard conference Connected event; the next such event hangs up the
        /// softphone instead.
        /// </summary>
        private bool stoppedRecording;
        private readonly DeviceType deviceType;

        /// <summary>
        /// Set through UpdateCallLogEntry(entry, true); while it is true,
        /// UpdateAnnotationInCallLogEntry writes nothing.
        /// </summary>
        private bool shuttingDown;

        public static Dictionary<ICall, CallAnnotation> Annotations
        {
            get { return annotations; }
        }

        /// <summary>
        /// Returns null when no annotation was remembered for the call.
        /// </summary>
        public static CallAnnotation GetAnnotation(ICall call)
        {
            CallAnnotation annotation;
            annotations.TryGetValue(call, out annotation);
            return annotation;
        }

        /// <summary>
        /// A call already present keeps its first annotation; a later one for the same call is
        /// ignored.
        /// </summary>
        public static void RememberAnnotation(CallAnnotation a)
        {
            if (!annotations.ContainsKey(a.call))
            {
                annotations.Add(a.call, a);
            }
        }

        /// <summary>
        /// Enumerates lazily over the live dictionary, so if an entry is removed while a caller is
        /// still iterating, as OnLineDisconnected does, the enumerator throws
        /// InvalidOperationException.
        /// </summary>
        public static IEnumerable<CallAnnotation> GetActiveAnnotations()
        {
            foreach (KeyValuePair<ICall, CallAnnotation> kvp in annotations)
            {
                yield return kvp.Value;
            }
        }

        /// <summary>
        /// The subscriptions last for the life of the object. The Recorder built here also
        /// subscribes itself to the shared recording service. TransConfDisconnected goes to the
        /// same handler as Dialtone, so both stop the stopwatch and the recording.
        /// </summary>
        public CallAnnotation(ICall call, DeviceType deviceType)
        {
            stopwatch = new Stopwatch();
            this.deviceType = deviceType;
            recorder = new Recorder(call, deviceType);
            this.call = call;
            this.call.Disconnected += OnLineDisconnected;
            this.call.Connected += OnLineConnected;
            this.call.Holding += OnLineHold;
            this.call.Conferenced += OnLineConferenced;
            this.call.RemoteHolding += OnLineHeldby;
            this.call.Dialtone += OnLineDialtone;
            this.call.TransConfDisconnected += OnLineDialtone;
            this.call.TransConfDialtone += OnlineTransConfDialtone;
        }

        internal ICall Call
        {
            get { return call; }
        }

        public Recorder Recorder
        {
            get { return recorder; }
        }

        internal RecordingState RecordingState
        {
            get { return recorder.RecordingState; }
            set { recorder.RecordingState = value; }
        }

        public string Note
        {
            get { return note; }
            set
            {
                // Strings compare by value, so setting the same text again raises no
                // PropertyChanged. The note reaches the call log through
                // UpdateAnnotationInCallLogEntry or UpdateCallLogEntry.
                if (note != value)
                {
                    note = value;
                    OnPropertyChanged(new PropertyChangedEventArgs("Note"));
                }
            }
        }

        public Stopwatch Stopwatch
        {
            get { return stopwatch; }
        }

        internal System.ComponentModel.ISynchronizeInvoke SynchronizingObject
        {
            set
            {
                // Both the call stopwatch and the recording stopwatch need a synchronizing object
                // before Stopwatch.Start, which otherwise throws. The object also marshals their
                // timer ticks onto its thread.
                this.Stopwatch.StopwatchTimer.SynchronizingObject = value;
                this.Recorder.Stopwatch.StopwatchTimer.SynchronizingObject = value;
            }
        }

        #region INotifyPropertyChanged Members

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, e);
            }
        }

        #endregion INotifyPropertyChanged Members

        private void OnLineDialtone(object sender, StatusChangeEventArgs args)
        {
            if (args.CallData.CallID != call.CallData.CallID)
            {
                return;
            }

            // Dial tone means the line has dropped back from this call: timing stops, hold ends,
            // and a recording that is recording or paused is stopped if the service allows it.
            Stopwatch.Stop();

            onHold = false;

            if (this.Recorder.Recording != null)
            {
                if (this.RecordingState == YA3.RecordingState.paused
                    || this.RecordingState == YA3.RecordingState.recording)
                {
                    if (this.Recorder.CanStopRecording)
                    {
                        this.Recorder.Stop();
                    }
                }
            }

            isDisconnected = true;
        }

        private void OnLineConnected(object sender, StatusChangeEventArgs args)
        {
            if (args.CallData.CallID != call.CallData.CallID)
            {
                return;
            }

            if (isDisconnected)
            {
                isDisconnected = false;
                // The stopwatch was stopped on dial tone; zeroing it here makes its next Start
                // count as a first start.
                this.Stopwatch.Reset();
            }

            // if on hold
            if (onHold)
            {
                // While on hold, a softphone recording that is recording or paused outside a
                // soft/hard conference is terminated outright. Otherwise a paused or pausing
                // recording that the user did not pause is resumed, unless the call is hanging up.
                if ((this.RecordingState == YA3.RecordingState.recording || this.RecordingState == YA3.RecordingState.paused)
                    && deviceType == DeviceType.SoftPhone
                    && !CommunicationWindowController.InSoftHardConference(args.CallData))
                {
                    HandleSoftPhoneDisconnect();
                }
                else
                {
                    if (!this.call.IsHangingUp && ((this.RecordingState == YA3.RecordingState.paused || this.RecordingState == YA3.RecordingState.pausing)))
                    {
                        if (!recorder.UserInitiated)
                        {
                            this.Recorder.ResumePaused();
                        }
                    }
                }
            }

            // In a soft/hard conference each Connected event moves HandleLingeringSoftPhone on by
            // one step.
            if (CommunicationWindowController.InSoftHardConference(args.CallData))
            {
                HandleLingeringSoftPhone();
            }
        }

        private void HandleLingeringSoftPhone()
        {
            // telephone connected, hang up the softphone which still hasn't been disconnected
            if (!stoppedRecording)
            {
                // first stop recording
                if (this.Recorder.CanStopRecording)
                {
                    this.Recorder.Stop();
                }
                stoppedRecording = true;
            }
            else
            {
                if (!softphoneHungUp)
                {
                    HangUpSoftPhone();
                }
            }
        }

        private void HandleSoftPhoneDisconnect()
        {
            // Terminates through the service instead of stopping, and clears UserInitiated so a
            // user pause does not carry over to a later recording.
            this.Recorder.TerminateRecording();
            this.Recorder.UserInitiated = false;
        }

        private void HangUpSoftPhone()
        {
            // Hangs up every active softphone call that allows it, not only this call, and sets
            // softphoneHungUp even when none could be hung up. The cast requires the soft phone to
            // be a Phone<MitaiLine>.
            foreach (ICall call in ((Phone<MitaiLine>)YAApplication.SoftPhone).GetActiveCalls())
            {
                if (call.CanHangup)
                {
                    call.Hangup();
                }
            }
            softphoneHungUp = true;
        }

        private void OnLineDisconnected(object sender, StatusChangeEventArgs args)
        {
            if (args.CallData.CallID != call.CallData.CallID)
            {
                return;
            }

            // Final handler for the call: stops timing and recording, removes the annotation from
            // the shared dictionary, then writes timing, note and recording into the call log
            // entry.
            Stopwatch.Stop();

            if (this.Recorder.Recording != null)
            {
                this.Recorder.Stop();
            }

            // A softphone recording still in the starting state after the stop request leads to
            // hanging up every active softphone call.
            if (this.Recorder.Recording != null
                && this.RecordingState == YA3.RecordingState.starting
                && deviceType == DeviceType.SoftPhone)
            {
                HangUpSoftPhone();
            }


            annotations.Remove(call);

            Calllog.CallLogService callLogService = (Calllog.CallLogService)App.ServiceRegistry.Lookup(typeof(Calllog.CallLogService).FullName);
            // UpdateCallLogEntry does nothing with a null entry, but it is still passed to Update.
            // The call log service writes the call's duration on this same disconnect, on another
            // thread and under its own lock (its methods are synchronized); the entry is read and
            // written back under that lock, so neither write is lost to the other.
            lock (callLogService)
            {
                Calllog.ICallLogEntry2 clog = callLogService.GetCall(call.CallData.CallID);
                UpdateCallLogEntry(clog);
                callLogService.Update(clog);
            }
        }

        private void OnLineHold(object sender, StatusChangeEventArgs args)
        {
            if (args.CallData.CallID != call.CallData.CallID)
            {
                return;
            }

            // Hold, remote hold and transfer/conference dial tone all mark the call as held and
            // pause a running recording with UserInitiated false, so OnLineConnected or
            // OnLineConferenced may resume it later.
            onHold = true;

            if (this.RecordingState == YA3.RecordingState.recording)
            {
                this.Recorder.Pause();
            }
        }

        private void OnLineConferenced(object sender, StatusChangeEventArgs args)
        {
            if (args.CallData.CallID != call.CallData.CallID)
            {
                return;
            }

            // Only pauses the user did not choose are resumed; a user pause stays paused.
            if (this.RecordingState == YA3.RecordingState.paused && !this.Recorder.UserInitiated)
            {
                this.Recorder.ResumePaused();
            }
        }

        private void OnlineTransConfDialtone(object sender, StatusChangeEventArgs args)
        {
            if (args.CallData.CallID != call.CallData.CallID)
            {
                return;
            }

            onHold = true;
            if (this.RecordingState == YA3.RecordingState.recording)
            {
                this.Recorder.Pause();
            }
        }

        private void OnLineHeldby(object sender, StatusChangeEventArgs args)
        {
            if (args.CallData.CallID != call.CallData.CallID)
            {
                return;
            }

            onHold = true;

            if (this.RecordingState == YA3.RecordingState.recording)
            {
                this.Recorder.Pause();
            }
        }

        public void UpdateAnnotationInCallLogEntry()
        {
            // Writes only the note. The entry is read and updated under the service lock, and
            // nothing is written when no entry exists for the call ID or after a shutdown update.
            if (!shuttingDown)
            {
                Calllog.CallLogService callLogService = (Calllog.CallLogService)App.ServiceRegistry.Lookup(typeof(Calllog.CallLogService).FullName);

                lock (callLogService)
                {
                    Calllog.ICallLogEntry2 clog = callLogService.GetCall(call.CallData.CallID);
                    if (clog != null)
                    {
                        clog.Annotation = Note;
                        callLogService.Update(clog);
                    }
                }
            }
        }

        public void UpdateCallLogEntry(Calllog.ICallLogEntry2 callLogEntry)
        {
            UpdateCallLogEntry(callLogEntry, false);
        }

        public void UpdateCallLogEntry(Calllog.ICallLogEntry2 callLogEntry, bool shuttingDown)
        {
            // Fills the entry under this annotation's lock. Zero times are not copied, so an
            // unstarted stopwatch leaves the entry's existing value; a recorder stopwatch at zero
            // also writes no file name or length and leaves the recorder subscribed. When a length
            // is written, FinalizeRecording detaches the recorder from the recording service.
            lock (this)
            {
                if (callLogEntry != null)
                {
                    TimeSpan elapsedTime = this.Stopwatch.ElapsedTime;
                    if (elapsedTime.Ticks > 0)
                    {
                        callLogEntry.StopWatch = this.Stopwatch.ElapsedTime;
                    }

                    callLogEntry.Annotation = Note;

                    if (this.Recorder.Recording != null)
                    {
                        if (this.Recorder.Stopwatch.ElapsedTime.Ticks > 0)
                        {
                            callLogEntry.Recording = this.Recorder.Recording.FileName;
                            callLogEntry.RecordingLength = this.Recorder.Stopwatch.ElapsedTime;
                            this.Recorder.FinalizeRecording();
                        }
                    }
                }
                // Recorded even when the entry is null, so that UpdateAnnotationInCallLogEntry
                // stops writing after a shutdown call.
                this.shuttingDown = shuttingDown;
            }
        }
    }
}

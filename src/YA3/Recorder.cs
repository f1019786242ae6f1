/*
 * Drives one call's audio recording through a RecordingService shared by all recorders and looked
 * up once from the service registry. Record, Pause, ResumePaused and Stop set a transitional
 * RecordingState (starting, pausing, stopping) and ask the service to act. The service's started,
 * paused and stopped events, matched by recording instance, then set the settled state and start
 * or stop the recording stopwatch. CreateRecording must run first so that Recording is set, and
 * FinalizeRecording ends the cycle by unsubscribing from the service.
 */
#region Namespace declarations

using System;
using System.ComponentModel;
using System.IO;
using SyriFen.Framework;
using static SyriFen.Framework.App;
using SyriFen.Library;

#endregion Namespace declarations

namespace SyriFen.YA3
{
    /// <summary>
    /// Records an audio file for a telephone call.
    /// </summary>
    public class Recorder
    {
        private IRecording recording;
        private readonly Stopwatch stopwatch;
        /// <summary>
        /// True when the current pause was asked for by the user; CallAnnotation only auto-resumes
        /// pauses where it is false. Resuming and stopping clear it.
        /// </summary>
        private bool userInitiated;
        private RecordingState recordingState;
        private readonly Telephony.ICall call;
        private readonly Telephony.DeviceType deviceType;

        /// <summary>
        /// Looked up when the class is first used, so the service must already be registered by
        /// then.
        /// </summary>
        private static readonly RecordingService recordingService = (RecordingService)App.ServiceRegistry.Lookup(typeof(RecordingService).FullName);

        public event EventHandler RecordingStateChanged;

        public Recorder(Telephony.ICall call, Telephony.DeviceType deviceType)
        {
            this.call = call;
            this.deviceType = deviceType;
            // Every recorder stays subscribed until FinalizeRecording, so the handlers compare the
            // event's recording with this one.
            recordingService.OnRecordingFailed += OnRecordingFailed;
            recordingService.OnRecordingPaused += OnRecordingPaused;
            recordingService.OnRecordingStarted += OnRecordingStarted;
            recordingService.OnRecordingStopped += OnRecordingStopped;
            stopwatch = new Stopwatch();
        }

        public void CreateRecording(string origCallId)
        {
            // The file is named after the call id with .wav, in a Recorded Calls folder under the
            // roamable user data directory that is created if absent; for example, id 42 gives
            // Recorded Calls\42.wav.
            string recordedCallsDir = Path.Combine(Win32Utility.RoamableUserDataDirectory, "Recorded Calls");
            if (!Directory.Exists(recordedCallsDir))
            {
                Directory.CreateDirectory(recordedCallsDir);
            }
            string recordingfileName = Path.Combine(recordedCallsDir, origCallId + ".wav");
            recording = recordingService.GetRecording(recordingfileName);
        }

        public IRecording Recording
        {
            get { return recording; }
        }

        public Stopwatch Stopwatch
        {
            get { return stopwatch; }
        }

        public void ResumePaused()
        {
            // Unlike Record, this keeps the existing synchronizing object and stopwatch time, so
            // the stopwatch continues from where the pause left it.
            if (recordingService.CanStartRecording(this.Recording))
            {
                this.RecordingState = YA3.RecordingState.starting;
                recordingService.StartRecording(this.Recording);
                userInitiated = false;
            }
        }

        public bool UserInitiated
        {
            get { return userInitiated; }
            set { userInitiated = value; }
        }

        internal RecordingState RecordingState
        {
            get { return recordingState; }
            set
            {
                if (recordingState != value)
                {
                    recordingState = value;
                    OnRecordingStateChanged(EventArgs.Empty);
                }
            }
        }

        public bool CanRecord
        {
            get { return recordingService.CanRecord; }
        }

        public bool CanStopRecording
        {
            get { return recordingService.CanStopRecording(this.Recording); }
        }

        public void Reset()
        {
            // Stops recording, zeroes the stopwatch and deletes the file, so Recording must
            // already have been created.
            StopRecording();
            stopwatch.Reset();
            File.Delete(this.Recording.FileName);
        }

        public void TerminateRecording()
        {
            this.RecordingState = YA3.RecordingState.stopping;
            recordingService.TerminateRecording();
        }

        public void Record(ISynchronizeInvoke sync)
        {
            // The synchronizing object must be set before the service reports the start, because
            // OnRecordingStarted calls Stopwatch.Start, which throws without one.
            if (recordingService.CanStartRecording(this.Recording))
            {
                this.RecordingState = YA3.RecordingState.starting;
                stopwatch.StopwatchTimer.SynchronizingObject = sync;
                recordingService.StartRecording(this.Recording);
            }
        }

        public void Stop()
        {
            StopRecording();
            stopwatch.Stop();
        }

        private void StopRecording()
        {
            if (recording != null && recordingService != null && recordingService.CanStopRecording(this.Recording))
            {
                this.RecordingState = YA3.RecordingState.stopping;
                recordingService.StopRecording(this.Recording);
                userInitiated = false;
            }
        }

        public void Pause()
        {
            Pause(false);
        }

        public void Pause(bool userInitiated)
        {
            // The flag is stored even when the service refuses to pause.
            this.userInitiated = userInitiated;
            if (recordingService.CanPauseRecording(this.Recording))
            {
                this.RecordingState = YA3.RecordingState.pausing;
                recordingService.PauseRecording(this.Recording);
            }
        }

        public void FinalizeRecording()
        {
            // Sets the field directly, so RecordingStateChanged is not raised for this last
            // change.
            recordingState = YA3.RecordingState.stopped;
            recordingService.OnRecordingFailed -= OnRecordingFailed;
            recordingService.OnRecordingPaused -= OnRecordingPaused;
            recordingService.OnRecordingStarted -= OnRecordingStarted;
            recordingService.OnRecordingStopped -= OnRecordingStopped;
        }

        private void OnRecordingStarted(object sender, RecordingEventArgs e)
        {
            if (e.Recording == this.Recording)
            {
                // for a Softphone recording started, add an event to the softphonephone's InService changed
                // event to check if softphone went out of service during the recording
                if (deviceType == Telephony.DeviceType.SoftPhone)
                {
                    Telephony.IMitaiLine softline = YAApplication.SoftPhone.GetLine(0);
                    softline.InServiceChanged += new EventHandler(OnSoftLineOutOfService);
                }

                // A call that can be unheld is on hold, so the newly started recording is paused
                // at once and the stopwatch stays stopped.
                if (call.CanUnhold)
                {
                    // too quick to pause...
                    Pause();
                }
                else
                {
                    this.Stopwatch.Start();
                    this.RecordingState = RecordingState.recording;
                }
            }
        }

        private void OnRecordingPaused(object sender, RecordingEventArgs e)
        {
            if (e.Recording == this.Recording)
            {
                this.RecordingState = RecordingState.paused;
                this.Stopwatch.Stop();
            }
        }

        private void OnRecordingStopped(object sender, RecordingEventArgs e)
        {
            if (e.Recording == this.Recording)
            {
                if (deviceType == Telephony.DeviceType.SoftPhone)
                {
                    Telephony.IMitaiLine softline = YAApplication.SoftPhone.GetLine(0);
                    // A new delegate with the same target and method removes the one added on
                    // start.
                    softline.InServiceChanged -= new EventHandler(OnSoftLineOutOfService);
                }

                this.Stopwatch.Stop();
                // Runs only for this recorder's own recording.
                this.RecordingState = RecordingState.stopped;
            }
        }

        private void OnRecordingFailed(object sender, RecordingEventArgs e)
        {
            this.RecordingState = RecordingState.stopped;
        }

        /// <summary>
        /// When the soft phone line goes out of service, stop the recording.
        /// </summary>
        private void OnSoftLineOutOfService(object sender, EventArgs e)
        {
            Telephony.IMitaiLine theLine = (Telephony.IMitaiLine)sender;
            if (theLine.State == Telephony.MitaiLineState.OutOfService)
            {
                Stop();
            }
        }

        private void OnRecordingStateChanged(EventArgs e)
        {
            // Copying the handler first keeps the null check and the call on the same delegate.
            EventHandler handler = RecordingStateChanged;
            if (handler != null)
            {
                handler(this, e);
            }
        }
    }
}

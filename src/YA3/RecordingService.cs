/*
 * Records the audio of a live phone call into a file, either straight from the softphone or, when
 * the desk phone is the active device, by pulling the softphone into the desk phone call as a
 * conference party and recording on the softphone side. Callers are expected to get a recording
 * object, check the matching Can method, then call StartRecording, PauseRecording and
 * StopRecording; the status runs NoStatus, Recording, Paused, Recording and back to NoStatus. A
 * fresh start hands its work to a background thread, which reports the result through
 * OnRecordingStarted or OnRecordingFailed. That thread drives the conference step by step, waiting
 * on AutoResetEvents that the private call-event handlers set. Public members lock on the
 * instance; the lock is reentrant, so nested Can checks inside a locked method do not deadlock.
 */
using System;
using System.IO;
using System.Threading;

using Framework = SyriFen.Framework;
using SyriFen.Application;
using SyriFen.Library;
using Telephony = SyriFen.Telephony;
using ElderixSoftphone = SyriFen.ElderixSoftphone;

namespace SyriFen.YA3
{
    /// <summary>
    /// Provides the ability to record conversations into a file.
    /// </summary>
    [SyriFen.BootStrapper.Prerequisite("SyriFen.Telephony.TelephonyControllerService")]
    [SyriFen.BootStrapper.Prerequisite("SyriFen.YA3.AppSettingsService")]
    [SyriFen.BootStrapper.Bootable(SyriFen.BootStrapper.BootableType.Service)]
    public class RecordingService : SyriFen.Framework.StandardService, SyriFen.BootStrapper.IBootable
    {
        /// <summary>
        /// NoStatus covers both "never started" and "stopped", and it also stays in place while the
        /// background thread is still setting up the conference; Recording is set only after the
        /// sound layer has accepted the file.
        /// </summary>
        private enum RecordingStatus : int
        {
            Recording,
            Paused,
            NoStatus
        }

        /// <summary>
        /// Snapshot of softphone state that the desk phone path changes. SaveSoftphoneSettings
        /// fills it and RecordingSoftphoneSettings writes it back. Because it is a struct held in a
        /// field, the assignments through this.softPhoneSettings update the field in place.
        /// </summary>
        private struct SoftPhoneSettings
        {
            public bool DndWasOn;
            public bool AutoAnswerWasOn;
            public bool MicrophoneWasMuted;
            public bool SpeakerWasOn;
            public int SpeakerVolume;
        }

        private AppSettingsService appSettings;
        private SyriFen.Framework.OfflineService offlineService;
        /// <summary>
        /// Initialize sets either device only if the switch reports it available, so either one may
        /// be null.
        /// </summary>
        private Telephony.IDevice softPhoneDevice;     // the telephone device to use for recording
        private Telephony.IDevice hardPhoneDevice;	     // hardphone
        /// <summary>
        /// Comparing this against hardPhoneDevice chooses the path everywhere in the class: equal
        /// means the conference path, anything else means direct softphone recording.
        /// </summary>
        private Telephony.IDevice activeDevice;				// device to use to record ans to use for computing available lines

        /// <summary>
        /// RecordingThread always sets this to 0; StopRecording and TerminateRecording use it as an
        /// index into the softphone's active calls to find the conference leg to hang up.
        /// </summary>
        private int softPhoneConferenceLineId;
        /// <summary>
        /// Line number of the first desk phone call that can be held; if no call can be held, the
        /// value from the previous run is kept (0 on the first run).
        /// </summary>
        private int hardPhoneRecordingLineId;
        /// <summary>
        /// Created only for a fresh start, never for a resume; Shutdown joins it.
        /// </summary>
        private Thread recordingThread;

        /// <summary>
        /// The single recording this service owns; null means the service is free, which CanRecord
        /// requires.
        /// </summary>
        private IRecording currentRecording;

        #region threading
        /// <summary>
        /// Set by Shutdown and placed at index 0 of every WaitAny in RecordingThread, so a shutdown
        /// wakes a blocked wait early; the thread then checks exiting to tell this case apart from
        /// a real signal.
        /// </summary>
        private readonly System.Threading.AutoResetEvent exitEvent = new AutoResetEvent(false);
        /// <summary>
        /// Each of these events is set by exactly one handler below. RecordingThread resets all of
        /// them before dialing, so a signal left over from an earlier attempt cannot satisfy a new
        /// wait.
        /// </summary>
        private readonly System.Threading.AutoResetEvent transConfDialToneEvent = new AutoResetEvent(false);
        private readonly System.Threading.AutoResetEvent transConfRingBackEvent = new AutoResetEvent(false);
        private readonly System.Threading.AutoResetEvent transConfConnectedEvent = new AutoResetEvent(false);
        private readonly System.Threading.AutoResetEvent conferencedEvent = new AutoResetEvent(false);
        private readonly System.Threading.AutoResetEvent disconnectedEvent = new AutoResetEvent(false);
        #endregion

        private RecordingStatus currentRecordingStatus = RecordingStatus.NoStatus;

        private SoftPhoneSettings softPhoneSettings = new SoftPhoneSettings();

        /// <summary>
        /// Shutdown sets this before it sets exitEvent, so a wait woken by exitEvent always finds
        /// it true.
        /// </summary>
        private bool exiting = false;

        #region recording events
        /// <summary>
        /// All four are raised through Events.FireAsync. OnRecordingFailed carries a null recording
        /// in its event args.
        /// </summary>
        public event RecordingHandler OnRecordingStarted;
        public event RecordingHandler OnRecordingStopped;
        public event RecordingHandler OnRecordingPaused;
        public event RecordingHandler OnRecordingFailed;
        #endregion

        private string soundRoot;

        /// <summary>
        /// Its country is set lazily by the SoundRoot getter, not in the constructor.
        /// </summary>
        private readonly ToneHelper toneHelper;

        public RecordingService() : base()
        {
            toneHelper = new ToneHelper();
        }

        /// <summary>
        /// Lazy: the first read copies the sound path from appSettings and sets the tone helper's
        /// country. It needs Initialize to have run first. In SoundRoot +
        /// toneHelper.GetRecordingTone(), C# evaluates the operands left to right, so the country
        /// is already set when the tone file is chosen.
        /// </summary>
        private string SoundRoot
        {
            get
            {
                if (this.soundRoot == null)
                {
                    this.soundRoot = this.appSettings.SoundRoot;
                    this.toneHelper.SetCountry(this.appSettings.Country);
                }

                return this.soundRoot;
            }
        }

        #region ControllerService Members

        /// <summary>
        /// True only when no recording is held, the offline service reports online, and
        /// CanCaptureVoice passes. CanCaptureVoice takes the same lock again, which is allowed
        /// because the lock is reentrant.
        /// </summary>
        public bool CanRecord
        {
            get
            {
                lock (this)
                {
                    return currentRecording == null && !this.offlineService.GetOffline() && this.CanCaptureVoice;
                }
            }
        }

        /// <summary>
        /// Creates a recording for the file name without storing it; the service takes ownership
        /// only when StartRecording assigns currentRecording. The exception is thrown whenever
        /// CanRecord is false, which includes being offline or having no capture device.
        /// </summary>
        public IRecording GetRecording(string fileName)
        {
            lock (this)
            {
                if (!CanRecord)
                {
                    throw new ApplicationException("Cannot Record. Another recording is already in progress.");
                }

                return new Recording(fileName);
            }
        }

        /// <summary>
        /// The argument is only null-checked, never compared with currentRecording. A Paused status
        /// returns true so the recording can be resumed. A Recording status returns false. For
        /// NoStatus, the active device needs a connected, ringback or held call. After that, the
        /// desk phone path also needs a free softphone line to receive the conference leg, and the
        /// softphone path needs at least one line.
        /// </summary>
        public bool CanStartRecording(IRecording recording)
        {
            lock (this)
            {
                if (recording == null)
                {
                    throw new ArgumentException("Cannot start a null recording", "recording");
                }

                // startRecording only supports two states - recording has 
                // not yet been started or recording is paused

                // if paused, return true - recording can be resumed
                if (this.currentRecordingStatus == RecordingStatus.Paused)
                {
                    return true;
                }

                // suppose recording has been stopped, which means
                // we have to start again
                if (this.currentRecordingStatus != RecordingStatus.NoStatus)
                {
                    Log.LogMsg("RecordingService", "CanStartRecording failed - already recording");
                    return false;
                }

                // must have at least on active call
                bool callFound = false;

                // The first call in any of the three states is enough; a call in any other status,
                // such as idle or ringing in, does not count.
                foreach (Telephony.ICall call in ((Telephony.IPhone)this.activeDevice).GetActiveCalls())
                {
                    if (call.CallData.Status == Telephony.LineStatus.Connected ||
                         call.CallData.Status == Telephony.LineStatus.Ringback ||
                         call.CallData.Status == Telephony.LineStatus.ConversationHold)
                    {
                        callFound = true;
                        break;
                    }
                }

                if (!callFound)
                {
                    Log.LogMsg("RecordingService", "CanStartRecording failed - no active calls");
                    return false;
                }
                // In desk phone mode the softphone is dialed as the conference party, so it must
                // have a line free.
                if (this.activeDevice != softPhoneDevice)
                {
                    bool canMakeCall = ((Telephony.IPhone)this.softPhoneDevice).HasFreeLine;

                    if (!canMakeCall)
                    {
                        Log.LogMsg("RecordingService", "CanStartRecording faild - Softphone has no free lines");
                    }
                    return canMakeCall;
                }

                return (this.activeDevice.GetMitaiLines().Count > 0);
            }
        }

        /// <summary>
        /// Returns true only while the status is Recording, so a paused or not-yet-started
        /// recording cannot be paused.
        /// </summary>
        public bool CanPauseRecording(IRecording recording)
        {
            lock (this)
            {
                if (recording == null)
                {
                    throw new ArgumentException("Cannot pause a null recording", "recording");
                }

                // status must be recording
                if (this.currentRecordingStatus != RecordingStatus.Recording)
                {
                    Log.LogMsg("RecordingService", "CanPauseRecording failed - not recording");
                    return false;
                }

                if (this.currentRecordingStatus == RecordingStatus.Paused)
                {
                    SyriFen.Application.Log.LogMsg("RecordingService", "CanPauseRecording failed - already paused");
                    return false;

                }

                return true;
            }
        }

        /// <summary>
        /// Any status other than NoStatus may be stopped, so a paused recording can be stopped
        /// directly. Whether the argument is the current recording is checked by StopRecording.
        /// </summary>
        public bool CanStopRecording(IRecording recording)
        {
            lock (this)
            {
                return (recording != null) && (this.currentRecordingStatus != RecordingStatus.NoStatus);
            }
        }

        /// <summary>
        /// Either resumes a paused recording synchronously or starts a new one by launching
        /// RecordingThread. In the new-start case this returns before recording begins, and callers
        /// learn the outcome from OnRecordingStarted or OnRecordingFailed. The argument and the
        /// file name are checked before anything changes.
        /// </summary>
        public void StartRecording(IRecording recording)
        {
            lock (this)
            {
                try
                {
                    if (recording == null)
                    {
                        throw new ArgumentException("Agugment cannot be null", "recording");
                    }

                    // Passing the same object again is allowed, since a resume reuses the
                    // recording that was paused; a different object is rejected while one is held.
                    if (currentRecording != recording && currentRecording != null)
                    {
                        throw new Exception("A recording is already in progress.");
                    }

                    if ((recording.FileName == null) || (recording.FileName.Length == 0))
                    {
                        throw new ArgumentException("Invalid filename.", "recording");
                    }

                    // Assigned before CanStartRecording runs; if any step below throws, the catch
                    // clears it again so the service is free and the exception still reaches the
                    // caller.
                    this.currentRecording = recording;

                    if (!CanStartRecording(currentRecording))
                    {
                        throw new ApplicationException("Cannot start recording at this time.");
                    }

                    // A resume restarts the voice path and records into the same file name, then
                    // raises the started event from here, because no thread is involved.
                    if (this.currentRecordingStatus == RecordingStatus.Paused)
                    {
                        // resume recording
                        ElderixSoftphone.SoundFactory.SoundInstance.StartVoicePath();
                        ElderixSoftphone.SoundFactory.SoundInstance.StartRecording(currentRecording.FileName);
                        this.currentRecordingStatus = RecordingStatus.Recording;
                        Events.FireAsync(OnRecordingStarted, this, new RecordingEventArgs(currentRecording));
                    }
                    else
                    {
                        // perform the recording in a new thread.
                        ElderixSoftphone.SoundFactory.SoundInstance.StartVoicePath();
                        // The voice path is started here on the caller's thread; the conference
                        // setup and the start of the recording run on a background thread, so
                        // application exit does not wait for it.
                        this.recordingThread = new Thread(new ThreadStart(this.RecordingThread));
                        this.recordingThread.Name = "Recording Thread";
                        this.recordingThread.IsBackground = true;
                        this.recordingThread.Start();
                    }
                }
                catch (Exception)
                {
                    // Only failures raised inside this method get here; failures inside
                    // RecordingThread are handled by its own catch.
                    this.currentRecording = null;
                    throw;
                }
            }
        }

        /// <summary>
        /// The recording must be the current one and in the Recording status. A failure in the
        /// sound layer is logged and swallowed, and the status still becomes Paused and
        /// OnRecordingPaused still fires.
        /// </summary>
        public void PauseRecording(IRecording recording)
        {
            lock (this)
            {
                if (recording == null)
                {
                    throw new ArgumentException("Argugment cannot be null", "recording");
                }

                if (recording != this.currentRecording)
                {
                    throw new Exception("Specified recording is not the current recording.");
                }

                if (!CanPauseRecording(this.currentRecording))
                {
                    throw new ApplicationException("Cannot pause recording at this time.");
                }

                try
                {
                    ElderixSoftphone.SoundFactory.SoundInstance.PauseRecording(this.currentRecording.FileName);
                }
                catch (Exception e)
                {
                    SyriFen.Application.Log.LogError("RecordingService", "Error while pausing recording", e);
                }

                this.currentRecordingStatus = RecordingStatus.Paused;
                Events.FireAsync(OnRecordingPaused, this, new RecordingEventArgs(currentRecording));
            }
        }

        /// <summary>
        /// In desk phone mode this stops the file and the voice path, hangs up the softphone
        /// conference leg, and restores the softphone settings. In softphone mode it only stops the
        /// file. Errors are logged, not thrown, so the stopped event and the state reset always
        /// happen.
        /// </summary>
        public void StopRecording(IRecording recording)
        {
            lock (this)
            {
                if (recording == null)
                {
                    throw new ArgumentException("Argument cannot be null", "recording");
                }

                if (recording != this.currentRecording)
                {
                    throw new Exception("Specified recording is not the current recording.");
                }

                if (!CanStopRecording(this.currentRecording))
                {
                    throw new ApplicationException("Cannot stop recording at this time");
                }

                if (activeDevice == hardPhoneDevice)
                {
                    // just stop the recording and end the softphone call
                    try
                    {
                        ElderixSoftphone.SoundFactory.SoundInstance.StopRecording(this.currentRecording.FileName);
                        ElderixSoftphone.SoundFactory.SoundInstance.StopVoicePath();
                        // The guard below looks up position softPhoneConferenceLineId (0) in this
                        // array, so an empty array skips the hangup.
                        Telephony.ICall[] activeCalls = ((Telephony.IPhone)softPhoneDevice).GetActiveCalls();
                        // When the other party left first, the conference leg ended with the
                        // desk phone's call and the softphone has no call left to hang up.
                        if (activeCalls.Length > softPhoneConferenceLineId && activeCalls[softPhoneConferenceLineId].CanHangup)
                        {
                            activeCalls[softPhoneConferenceLineId].Hangup();
                        }

                        // Runs only if the steps before it did not throw; an exception in the
                        // hangup skips the restore.
                        RestoreSoftphoneSettings();
                    }
                    catch (Exception e)
                    {
                        SyriFen.Application.Log.LogError("RecordingService", "Error while trying to stop recording", e);
                    }
                }
                else
                {
                    // just stop the recording
                    try
                    {
                        ElderixSoftphone.SoundFactory.SoundInstance.StopRecording(this.currentRecording.FileName);
                    }
                    catch (Exception e)
                    {
                        SyriFen.Application.Log.LogError("RecordingService", "Error while trying to stop recording", e);
                    }
                }

                // Raised before currentRecording is cleared, so the event args still carry the
                // recording that stopped.
                Events.FireAsync(OnRecordingStopped, this, new RecordingEventArgs(currentRecording));
                this.currentRecording = null;
                this.currentRecordingStatus = RecordingStatus.NoStatus;
            }
        }

        /// <summary>
        /// Takes no lock and skips the Can checks and the current-recording match. If
        /// currentRecording is null, the first call throws inside the try, the catch logs a
        /// warning, and the stopped event still fires with a null recording before the state
        /// resets.
        /// </summary>
        public void TerminateRecording()
        {
            try
            {
                // just stop the recording
                ElderixSoftphone.SoundFactory.SoundInstance.StopRecording(this.currentRecording.FileName);
                // end the softphone's conference leg; in softphone mode its call is the user's own
                if (activeDevice == hardPhoneDevice)
                {
                    Telephony.ICall[] softCalls = ((Telephony.IPhone)softPhoneDevice).GetActiveCalls();
                    softCalls[softPhoneConferenceLineId].Hangup();
                }
            }
            catch
            {
                Log.LogWarning("RecordingService", "An error occurred while stopping recording.");
            }
            Events.FireAsync(OnRecordingStopped, this, new RecordingEventArgs(currentRecording));
            this.currentRecording = null;
            this.currentRecordingStatus = RecordingStatus.NoStatus;
        }
        #endregion

        #region event handlers
        /// <summary>
        /// This and the four handlers below only signal their AutoResetEvent for RecordingThread.
        /// The thread attaches each handler just before the call action that triggers it and
        /// detaches it after the wait. Detaching with a new delegate works because delegates
        /// compare equal by target and method.
        /// </summary>
        private void OnTransConfDialTone(object o, Telephony.StatusChangeEventArgs e)
        {
            try
            {
                Log.LogMsg("RecordingThread", "OnTransConfDialTone");
                this.transConfDialToneEvent.Set();
            }
            catch (Exception ex)
            {
                Log.LogError("RecordingService", "", ex);
                throw;
            }
        }

        private void OnTransConfRingBack(object o, Telephony.StatusChangeEventArgs e)
        {
            try
            {
                Log.LogMsg("RecordingThread", "OnTransConfRingBack");
                this.transConfRingBackEvent.Set();

            }
            catch (Exception ex)
            {
                Log.LogError("RecordingService", "", ex);
                throw;
            }
        }

        private void OnTransConfConnected(object o, Telephony.StatusChangeEventArgs e)
        {
            try
            {
                Log.LogMsg("RecordingThread", "TransConfConnected");
                this.transConfConnectedEvent.Set();
            }
            catch (Exception ex)
            {
                Log.LogError("RecordingService", "", ex);
                throw;
            }
        }

        private void OnConferenced(object o, Telephony.StatusChangeEventArgs e)
        {
            try
            {
                Log.LogMsg("RecordingThread", "Conferenced");
                this.conferencedEvent.Set();
            }
            catch (Exception ex)
            {
                Log.LogError("RecordingService", "", ex);
                throw;
            }
        }

        private void OnDisconnected(object sender, Telephony.StatusChangeEventArgs args)
        {
            try
            {
                Log.LogMsg("RecordingThread", "Disconnected");
                this.disconnectedEvent.Set();
            }
            catch (Exception ex)
            {
                Log.LogError("RecordingService", "", ex);
                throw;
            }
        }
        #endregion

        /// <summary>
        /// In desk phone mode this first builds a three-way conference. It saves the softphone
        /// settings, puts the desk phone call into a transfer-conference dial to the softphone,
        /// waits for dial tone and then ringback, answers on the softphone, waits for the
        /// connection, and completes the conference. Each wait lasts up to 10 seconds. Any failure
        /// undoes the setup and fires OnRecordingFailed. Both modes then play the recording tone
        /// and start writing the file.
        /// </summary>
        private void RecordingThread()
        {
            Log.LogInfo("RecordingService", "Starting recording thread");
            ElderixSoftphone.ISound player = SyriFen.ElderixSoftphone.SoundFactory.SoundInstance;

            if (this.activeDevice == hardPhoneDevice)
            {
                Telephony.MitaiLine recordingLine = null;
                try
                {
                    SaveSoftphoneSettings();

                    Telephony.MitaiLine conferenceLine;
                    Telephony.ICall[] calls = ((Telephony.IPhone)hardPhoneDevice).GetActiveCalls();
                    // The first call that can be held is taken as the call to record, because the
                    // transfer-conference has to put it on hold.
                    for (int i = 0; i < calls.Length; i++)
                    {
                        if (calls[i].CanHold)
                        {
                            hardPhoneRecordingLineId = calls[i].Line.LineNumber;
                            break;
                        }
                    }

                    Log.LogMsg("RecordingThread", "Using call " + hardPhoneRecordingLineId);
                    // The softphone's first line receives the conference leg.
                    softPhoneConferenceLineId = 0;
                    recordingLine = (Telephony.MitaiLine)hardPhoneDevice.GetLine(hardPhoneRecordingLineId);
                    conferenceLine = (Telephony.MitaiLine)softPhoneDevice.GetLine(softPhoneConferenceLineId);

                    // DND is cleared so the incoming conference leg can ring on the softphone.
                    // Auto-answer is cleared because the thread answers that call itself further
                    // down. Both are restored afterwards.
                    if (softPhoneDevice.DND)
                        softPhoneDevice.DND = false;
                    if (softPhoneDevice.AutoAnswer)
                        softPhoneDevice.AutoAnswer = false;

                    // Muting the microphone and turning the speaker off keep the local user's
                    // audio out of the conference leg.
                    player.Muted = true;
                    player.SpeakerOn = false;

                    transConfDialToneEvent.Reset();
                    transConfRingBackEvent.Reset();
                    transConfConnectedEvent.Reset();
                    conferencedEvent.Reset();
                    disconnectedEvent.Reset();

                    Log.LogMsg("RecordingThread", "Starting softphone conference");

                    int waitResult;

                    Telephony.ICall recordingCall = recordingLine.Call;
                    // Handlers are attached before TransConfInit so a quick event is not missed;
                    // an AutoResetEvent keeps its signal until a wait takes it.
                    recordingCall.TransConfDialtone += new Telephony.StatusChangeEventHandler(OnTransConfDialTone);
                    recordingCall.TransConfRingback += new Telephony.StatusChangeEventHandler(OnTransConfRingBack);

                    Log.LogMsg("RecordingThread", "Dialing");
                    recordingCall.TransConfInit(conferenceLine.Extension);
                    // Index 0 is exitEvent and index 1 is the dial-tone event; 10000 ms gives a
                    // 10-second limit, and WaitHandle.WaitTimeout is returned when it runs out.
                    waitResult = WaitHandle.WaitAny(new WaitHandle[] { this.exitEvent, this.transConfDialToneEvent }, 10000, false);

                    recordingCall.TransConfDialtone -= new Telephony.StatusChangeEventHandler(OnTransConfDialTone);

                    if (waitResult == WaitHandle.WaitTimeout)
                    {
                        throw new ApplicationException("WaitAny() timeout on TransConfDialTone");
                    }

                    // A wait that returned index 0 means Shutdown signaled, so setup is abandoned
                    // through the catch.
                    if (this.exiting == true)
                    {
                        throw new ApplicationException("app is going to exit");
                    }

                    waitResult = WaitHandle.WaitAny(new WaitHandle[] { this.exitEvent, this.transConfRingBackEvent }, 10000, false);
                    recordingCall.TransConfRingback -= new Telephony.StatusChangeEventHandler(OnTransConfRingBack);

                    if (waitResult == WaitHandle.WaitTimeout)
                    {
                        throw new ApplicationException("WaitAny() timeout on TransConfRingBack");
                    }

                    // Ringback means the softphone should now be ringing; if its line has no call
                    // in progress, there is nothing to answer.
                    if (!conferenceLine.CallInProgress)
                    {
                        throw new ApplicationException("Can not answer from softphone");
                    }

                    if (this.exiting == true)
                    {
                        throw new ApplicationException("app is going to exit");
                    }

                    Log.LogMsg("RecordingThread", "Answering");
                    // Attached before Answer so the connected event cannot arrive ahead of the
                    // subscription.
                    recordingCall.TransConfConnected += new Telephony.StatusChangeEventHandler(OnTransConfConnected);
                    conferenceLine.Call.Answer();

                    // Mute is set again after answering, in case the answer changes the
                    // softphone's mute state.
                    player.Muted = true;

                    waitResult = WaitHandle.WaitAny(new WaitHandle[] { this.exitEvent, this.transConfConnectedEvent }, 10000, false);
                    recordingCall.TransConfConnected -= new Telephony.StatusChangeEventHandler(OnTransConfConnected);

                    if (waitResult == WaitHandle.WaitTimeout)
                    {
                        throw new ApplicationException("WaitAny() timeout on TransConfConnected");
                    }

                    // The desk phone call must allow completing the conference, otherwise the
                    // softphone leg would stay a separate consultation call.
                    if (!recordingCall.CanConference || this.exiting == true)
                    {
                        throw new ApplicationException("Can not set up conference from hardphone call or app is going to exit");
                    }

                    Log.LogMsg("RecordingThread", "Completing conference");
                    recordingCall.Conferenced += new Telephony.StatusChangeEventHandler(OnConferenced);
                    recordingCall.Disconnected += new Telephony.StatusChangeEventHandler(OnDisconnected);
                    recordingCall.CompleteConference();

                    // Index 2 is the disconnected event, so a far end that hangs up during
                    // completion ends the wait early instead of running out the 10 seconds.
                    waitResult = WaitHandle.WaitAny(new WaitHandle[] { this.exitEvent, this.conferencedEvent, this.disconnectedEvent }, 10000, false);

                    recordingCall.Disconnected -= new Telephony.StatusChangeEventHandler(OnDisconnected);
                    recordingCall.Conferenced -= new Telephony.StatusChangeEventHandler(OnConferenced);

                    if (waitResult == WaitHandle.WaitTimeout)
                    {
                        throw new ApplicationException("WaitAny() timeout on Conferenced");
                    }

                    if (this.exiting == true)
                    {
                        throw new ApplicationException("Application is going to exit");
                    }
                    else if (waitResult == 2)
                    {
                        throw new ApplicationException("Line was disconnected while waiting for conference");
                    }
                }
                catch (Exception ex)
                {
                    // Failure cleanup: all five handlers are detached whether or not they were
                    // attached, the desk phone call is hung up if it allows it, the softphone
                    // settings are restored, and the recording is released. The status is left as
                    // it was, which is NoStatus on a fresh start.
                    Log.LogError("RecordingThread", "Recording", ex);

                    if (recordingLine != null)
                    {
                        Telephony.ICall recordingCall = recordingLine.Call;
                        recordingCall.TransConfDialtone -= new Telephony.StatusChangeEventHandler(OnTransConfDialTone);
                        recordingCall.TransConfRingback -= new Telephony.StatusChangeEventHandler(OnTransConfRingBack);
                        recordingCall.TransConfConnected -= new Telephony.StatusChangeEventHandler(OnTransConfConnected);
                        recordingCall.Conferenced -= new Telephony.StatusChangeEventHandler(OnConferenced);
                        recordingCall.Disconnected -= new Telephony.StatusChangeEventHandler(OnDisconnected);

                        if (recordingCall.CanHangup)
                        {
                            recordingCall.Hangup();
                        }
                    }

                    RestoreSoftphoneSettings();
                    this.currentRecording = null;
                    // The failed event carries a null recording, so handlers cannot tell from the
                    // args which file was meant.
                    Events.FireAsync(this.OnRecordingFailed, this, new RecordingEventArgs(null));
                    Log.LogError("RecordingThread", ex.Message);
                    return;
                }
            }

            Log.LogMsg("RecordingThread", "Playing recording tone");
            try
            {
                // The tone goes to both the phone sound device and the output device, so the other
                // party and the local user both hear it before recording starts.
                player.WavePlaySound(ElderixSoftphone.SoundDevice.Phone, SoundRoot + toneHelper.GetRecordingTone(), false);
                player.WavePlaySound(ElderixSoftphone.SoundDevice.Output, SoundRoot + toneHelper.GetRecordingTone(), false);
                // sleep to let the recording tone ring
                Thread.Sleep(toneHelper.GetRecordingDelay());
                // stop the ring sounds
                player.WaveStopPlayingSound(ElderixSoftphone.SoundDevice.Output);
                player.WaveStopPlayingSound(ElderixSoftphone.SoundDevice.Phone);
            }
            catch (FileNotFoundException e)
            {
                // A missing tone file is only logged; recording still starts without the tone.
                Log.LogError("RecordingThread", "Unable to find file " + e.FileName);
            }

            Log.LogMsg("RecordingThread", "Starting recording");

            try
            {
                // The status becomes Recording only after the file is opened. On failure,
                // currentRecording is cleared and the error is only logged.
                player.StartRecording(currentRecording.FileName);
                this.currentRecordingStatus = RecordingStatus.Recording;
                Events.FireAsync(this.OnRecordingStarted, this, new RecordingEventArgs(currentRecording));
            }
            catch (Exception e)
            {
                // this can happen if the recorded person hangs up.
                Log.LogError("RecordingService", "Failed to start recording, the call may have been hang up.", e);
                this.currentRecording = null;
            }

            Log.LogInfo("RecordingService", "Recording thread finished");
        }

        /// <summary>
        /// SpeakerWasOn is stored as true whatever the speaker's state, so the restore always turns
        /// the speaker on. The volume is read from RealSpeakerVolume.
        /// </summary>
        private void SaveSoftphoneSettings()
        {
            Log.LogMsg("RecordingService", "Saving softphone settings");

            this.softPhoneSettings.MicrophoneWasMuted = ElderixSoftphone.SoundFactory.SoundInstance.Muted;
            this.softPhoneSettings.DndWasOn = this.softPhoneDevice.DND;
            this.softPhoneSettings.AutoAnswerWasOn = this.softPhoneDevice.AutoAnswer;
            this.softPhoneSettings.SpeakerWasOn = true;
            this.softPhoneSettings.SpeakerVolume = ElderixSoftphone.SoundFactory.SoundInstance.RealSpeakerVolume;
        }

        /// <summary>
        /// DND and auto-answer are written only when they differ from the saved values, which
        /// avoids needless device updates. Mute, speaker and volume are always written, and the
        /// volume goes back through SpeakerVolume.
        /// </summary>
        private void RestoreSoftphoneSettings()
        {
            Log.LogMsg("RecordingService", "Restoring softphone settings");
            ElderixSoftphone.SoundFactory.SoundInstance.Muted = this.softPhoneSettings.MicrophoneWasMuted;

            if (this.softPhoneDevice.DND != this.softPhoneSettings.DndWasOn)
            {
                this.softPhoneDevice.DND = this.softPhoneSettings.DndWasOn;
            }

            if (this.softPhoneDevice.AutoAnswer != this.softPhoneSettings.AutoAnswerWasOn)
            {
                this.softPhoneDevice.AutoAnswer = this.softPhoneSettings.AutoAnswerWasOn;
            }

            ElderixSoftphone.SoundFactory.SoundInstance.SpeakerOn = this.softPhoneSettings.SpeakerWasOn;
            ElderixSoftphone.SoundFactory.SoundInstance.SpeakerVolume = this.softPhoneSettings.SpeakerVolume;
        }

        #region event handlers
        /// <summary>
        /// Called when the offline state changes. On going offline, a Recording or Paused recording
        /// is stopped through StopRecording, which takes the lock itself. A recording still being
        /// set up on the thread has the NoStatus status, so it is not stopped here.
        /// </summary>
        private void OnOfflineChanged()
        {
            if (this.offlineService.GetOffline())
            {
                if (
                    (this.currentRecordingStatus == RecordingStatus.Recording) ||
                    (this.currentRecordingStatus == RecordingStatus.Paused))
                {
                    // must stop any recordings
                    StopRecording(currentRecording);
                }
            }
        }
        #endregion

        /// <summary>
        /// Needs both an input and a phone sound device, plus both device objects. A softphone
        /// active device passes at once. A desk phone active device passes only if some call is
        /// connected, in ringback or held and can make a consultation call, since that call is what
        /// the conference dial uses. Any exception counts as false.
        /// </summary>
        private bool CanCaptureVoice
        {
            get
            {
                try
                {
                    lock (this)
                    {
                        // check that we have a mic
                        if (!ElderixSoftphone.SoundFactory.SoundInstance.AreAnyDevicesAvailable(ElderixSoftphone.SoundDevice.Input) ||
                            (!ElderixSoftphone.SoundFactory.SoundInstance.AreAnyDevicesAvailable(ElderixSoftphone.SoundDevice.Phone)))
                        {
                            return false;
                        }

                        // we need an active device and a softphone device
                        if (this.activeDevice == null || this.softPhoneDevice == null)
                        {
                            return false;
                        }

                        // if the active device is the softphone, we have an active call,
                        // so we can capture voice
                        if (this.activeDevice == this.softPhoneDevice)
                        {
                            return true;
                        }

                        // now we must check the available lines
                        Telephony.ICall[] lines = ((Telephony.IPhone)this.activeDevice).GetActiveCalls();
                        foreach (Telephony.ICall line in lines)
                        {
                            if ((line.CallData.Status == Telephony.LineStatus.Connected) ||
                                (line.CallData.Status == Telephony.LineStatus.Ringback) ||
                                (line.CallData.Status == Telephony.LineStatus.ConversationHold))
                            {
                                if (line.CanMakeConsultationCall)
                                {
                                    return true;
                                }
                            }
                        }

                        return false;
                    }
                }
                catch (Exception e)
                {
                    SyriFen.Application.Log.LogError("RecordingService", "Failed to test call ", e);
                    return false;
                }
            }
        }

        #region IBootable Members

        /// <summary>
        /// Registers this service, then resolves the offline, settings and telephony services;
        /// settings must come first because the switch address and extensions come from them.
        /// Repeated calls return early once started is set.
        /// </summary>
        void SyriFen.BootStrapper.IBootable.Initialize()
        {
            lock (this)
            {
                // check if we've already been initialised, if so return
                // we need this as the object is a singleton so its possible for it to be intiailised
                // more than once
                if (this.started)
                {
                    return;
                }

                // register service's object type with framework
                Framework.App.ServiceRegistry.Add(this.GetType().FullName, this);

                this.offlineService = (Framework.OfflineService)Framework.App.ServiceRegistry.Lookup(typeof(Framework.OfflineService).FullName);
                this.offlineService.Change += new Framework.OfflineService.OfflineChanged(this.OnOfflineChanged);

                // get AppSettings
                this.appSettings = (AppSettingsService)Framework.App.ServiceRegistry.Lookup(typeof(AppSettingsService).FullName);

                if (this.appSettings == null)
                {
                    throw new ApplicationException("Lookup of AppSettingsService failed.");
                }

                SyriFen.Telephony.ITelephonyService tcs = (Telephony.ITelephonyService)Framework.App.ServiceRegistry.Lookup(typeof(Telephony.TelephonyService).FullName);
                if (tcs == null)
                {
                    throw new ApplicationException("Lookup of TelephonyService failed.");
                }

                if (tcs.GetSwitch(this.appSettings.SwitchIP).IsDeviceAvailable(this.appSettings.DPExtension))
                {
                    this.hardPhoneDevice = tcs.GetSwitch(this.appSettings.SwitchIP).GetDevice(this.appSettings.DPExtension);
                }

                // The softphone device is picked up only when the softphone feature is enabled as
                // well as available on the switch.
                if (Framework.App.FeatureTable[(int)YAFeature.Softphone].Enabled && tcs.GetSwitch(this.appSettings.SwitchIP).IsDeviceAvailable(this.appSettings.SPExtension))
                {
                    this.softPhoneDevice = tcs.GetSwitch(this.appSettings.SwitchIP).GetDevice(this.appSettings.SPExtension);
                }

                // Any DefaultDevice value other than DeskPhone selects the softphone, even when
                // the softphone device is null.
                if (this.appSettings.DefaultDevice == Telephony.DeviceType.DeskPhone)
                {
                    this.activeDevice = this.hardPhoneDevice;
                }
                else
                {
                    this.activeDevice = this.softPhoneDevice;
                }

                started = true;
            }
        }

        /// <summary>
        /// Stops a Recording or Paused recording, detaches from offline changes, then wakes and
        /// joins the recording thread. Waits in that thread return at once on exitEvent, but its
        /// tone delay sleep is not interrupted, so the join may wait for it.
        /// </summary>
        void SyriFen.BootStrapper.IBootable.Shutdown()
        {
            lock (this)
            {
                if (started)
                {
                    if ((currentRecordingStatus == RecordingStatus.Recording) ||
                        (currentRecordingStatus == RecordingStatus.Paused))
                    {
                        // must stop any recordings
                        this.StopRecording(this.currentRecording);
                    }

                    if (this.offlineService != null)
                    {
                        this.offlineService.Change -= new Framework.OfflineService.OfflineChanged(this.OnOfflineChanged);
                    }

                    // Set before exitEvent so the thread sees the flag as soon as its wait
                    // returns.
                    this.exiting = true;
                    exitEvent.Set();

                    if (recordingThread != null)
                    {
                        recordingThread.Join();
                    }

                    // unregier ourselves
                    Framework.App.ServiceRegistry.Remove(this.GetType().FullName);
                    started = false;
                }
            }
        }

        /// <summary>
        /// Fixed identifier "Recording" that this service reports through the boot interface.
        /// </summary>
        string SyriFen.BootStrapper.IBootable.ID { get { return "Recording"; } }

        #endregion
    }
}

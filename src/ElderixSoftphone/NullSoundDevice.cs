/*
 * Stands in for a real sound device and does no audio work. One lazily created instance logs once
 * when it is built. It keeps mute, speaker and volume values in fields and raises the matching
 * event through Events.FireAsync on each set. Device queries report no devices and no
 * availability, and device selection returns false. The current device is always "System Default",
 * and the playback, recording and voice-path methods do nothing.
 */
using Application = SyriFen.Application;
using Events = SyriFen.Library.Events;

namespace SyriFen.ElderixSoftphone {
    public class NullSoundDevice : ISound {
        /// <summary>
        /// Stays null until Instance is first read, then holds the single shared object.
        /// </summary>
        static ISound instance;
        /// <summary>
        /// Starts with the speaker on and the microphone muted; speakerVolume starts at 0.
        /// </summary>
        bool speakerOn = true;
        bool muted = true;
        int speakerVolume;
        /// <summary>
        /// Private, so Instance is the only way to obtain an object, and the log line appears only
        /// when that object is created.
        /// </summary>
        NullSoundDevice() {
            Application.Log.LogInfo( "ElderixSoftPhone", "Using null sound device" );
        }

        internal static ISound Instance {
            get {
                if( instance == null ) {
                    instance = new NullSoundDevice();
                }
                return instance;
            }
        }

        #region ISound Members

        public event VolumeChangedHandler VolumeChanged;

        public event SpeakerStatusChangedHandler SpeakerStatusChanged;

        public event MicStatusChangedHandler MicStatusChanged;

        public event DeviceChangeEventHandler DeviceChanged;

        public string DefaultDevice {
            get { return "System Default"; }
        }

        public string EmptyDeviceName {
            get { return "None"; }
        }

        /// <summary>
        /// Each set raises MicStatusChanged even when the value does not change, passing the new
        /// Muted value as MicOn.
        /// </summary>
        public bool Muted {
            get {
                return muted;
            }
            set {
                muted = value;
                Events.FireAsync( MicStatusChanged, this, new MicStatusChangedArgs( value ) );
            }
        }

        /// <summary>
        /// As with Muted, every assignment raises SpeakerStatusChanged, whether or not the value
        /// changed.
        /// </summary>
        public bool SpeakerOn {
            get {
                return speakerOn;
            }
            set {
                speakerOn = value;
                Events.FireAsync( SpeakerStatusChanged, this, new SpeakerStatusChangedArgs( value ) );
            }
        }

        /// <summary>
        /// Stays false even after StartVoicePath, because that method does nothing.
        /// </summary>
        public bool VoicePathStarted {
            get { return false; }
        }

        /// <summary>
        /// Stores any integer without clamping and raises VolumeChanged with it.
        /// </summary>
        public int SpeakerVolume {
            get {
                return speakerVolume;
            }
            set {
                speakerVolume = value;
                Events.FireAsync( VolumeChanged, this, new VolumeChangedArgs( value ) );
            }
        }

        /// <summary>
        /// Always 0 and independent of SpeakerVolume: after SpeakerVolume = 50, SpeakerVolume reads
        /// 50 but this still reads 0.
        /// </summary>
        public int RealSpeakerVolume {
            get { return 0; }
        }

        public void StartRecording( string fileName ) {
        }

        public void StopRecording( string fileName ) {
        }

        public void StartVoicePath() {
        }

        public void StopVoicePath() {
        }

        public void PauseRecording( string fileName ) {
        }

        public void WavePlaySound( SoundDevice soundDevice, string soundName, bool repeat ) {
        }

        public void WaveStopPlayingSound( SoundDevice soundDevice ) {
        }

        public void PlaySound( string soundName, bool repeat ) {
        }

        public void StopPlaySound() {
        }

        /// <summary>
        /// Returns an empty array rather than null, so callers can enumerate it without a null
        /// check.
        /// </summary>
        public string[] GetDeviceNames( SoundDevice soundDeviceType ) {
            return new string[ 0 ];
        }

        /// <summary>
        /// Gives the same DefaultDevice text for both playback and recording.
        /// </summary>
        public string GetCurrentDevice( SoundDevice soundDeviceType ) {
            return DefaultDevice;
        }

        public bool AreAnyDevicesAvailable( SoundDevice soundDeviceType ) {
            return false;
        }

        public bool IsDeviceAvailable( SoundDevice soundDeviceType, string deviceName ) {
            return false;
        }

        /// <summary>
        /// Returns false for any name, so no device can be selected and the current device never
        /// changes.
        /// </summary>
        public bool SetWaveDevice( SoundDevice soundDevice, string deviceName ) {
            return false;
        }

        public void SetToDefaultDevices() {
        }

        public void Shutdown() {
        }

        public void Restart() {
        }
        #endregion
    }
}

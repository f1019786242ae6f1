using System;

namespace SyriFen.ElderixSoftphone
{
    /// <summary>
    /// The sound paths
    /// </summary>
    public enum SoundDevice
    {
        /// <summary>
        /// A microphone device.
        /// </summary>
        Input,
        /// <summary>
        /// A speaker device.
        /// </summary>
        Output,
        /// <summary>
        /// The DSP Phone device.
        /// </summary>
        Phone,
        /// <summary>
        /// The DSP Alert device.
        /// </summary>
        Alert,
        /// <summary>
        /// N/A -- used for detecting if a sound or device is playing.
        /// </summary>
        None
    }



#region Handler Definitions
    /// <summary>
    /// a speaker volume changed
    /// </summary>
    public delegate void VolumeChangedHandler( Object sender, VolumeChangedArgs args );

    /// <summary>
    /// a speaker mute status changed
    /// </summary>
    public delegate void SpeakerStatusChangedHandler( Object sender, SpeakerStatusChangedArgs args );

    /// <summary>
    /// the mute status of the microphone changed
    /// </summary>
    public delegate void MicStatusChangedHandler( Object sender, MicStatusChangedArgs args );
    #endregion

    /// <summary>
    /// A library for managing audio devices.
    /// </summary>
    public interface ISound
    {
        /// <summary>
        /// The name of the default device
        /// </summary>
        String DefaultDevice { get; }

        /// <summary>
        /// The value to use when there is no device name.
        /// </summary>
        String EmptyDeviceName { get; }

        /// <summary>
        /// Indicates if the microphone paths are muted.
        /// </summary>
        Boolean Muted { get; set; }

        /// <summary>
        /// Indicates if the speaker path is enabled.
        /// </summary>
        Boolean SpeakerOn { get; set; }

        /// <summary>
        /// Indicates if the voice pathway has been started.
        /// </summary>
        Boolean VoicePathStarted { get; }

        /// <summary>
        /// Sets or gets the desired speaker volume. The real speaker volume may be different.
        /// </summary>
        Int32 SpeakerVolume { get; set; }

        /// <summary>
        /// THe actual speaker volume. May be different from what the user sets.
        /// </summary>
        Int32 RealSpeakerVolume { get; }

        /// <summary>
        /// Starts recording a mono sound.
        /// </summary>
        /// <param name="fileName">The name of the sound file.</param>
        void StartRecording( String fileName );

        /// <summary>
        /// Stops recording the sound.
        /// </summary>
        /// <param name="fileName">The name of the sound file.</param>
        void StopRecording( String fileName );

        /// <summary>
        /// Starts the voice path.
        /// </summary>
        void StartVoicePath();

        /// <summary>
        /// Stops the voice path.
        /// </summary>
        void StopVoicePath();

        /// <summary>
        /// Pauses the recording.
        /// </summary>
        /// <param name="fileName">The name of the sound file</param>
        void PauseRecording( String fileName );

        /// <summary>
        /// Plays a wave file.
        /// </summary>
        /// <param name="soundDevice">The device to attach to.</param>
        /// <param name="soundName">The name of the sound file</param>
        /// <param name="repeat">Indicates if the file should be repeated.</param>
        void WavePlaySound( SoundDevice soundDevice, String soundName, Boolean repeat );

        /// <summary>
        /// Stops playing a sound.
        /// </summary>
        /// <param name="soundDevice">The device sound is attached to.</param>
        void WaveStopPlayingSound( SoundDevice soundDevice );

        /// <summary>
        /// Plays a wave file.
        /// </summary>
        /// <param name="soundName">The name of the sound file</param>
        /// <param name="repeat">Indicates if the file should be repeated.</param>
        void PlaySound( String soundName, Boolean repeat );

        /// <summary>
        /// Stops playing a sound.
        /// </summary>
        void StopPlaySound();

        /// <summary>
        /// Returns the names of all devices of the specified type.
        /// </summary>
        /// <param name="soundDeviceType">The type of device.</param>
        /// <returns>An array containing the names of each device.</returns>
        String[] GetDeviceNames( SoundDevice soundDeviceType );

        /// <summary>
        /// Gets the name of the current device.
        /// </summary>
        /// <param name="soundDeviceType">The device type.</param>
        /// <returns>The name of the device.</returns>
        String GetCurrentDevice( SoundDevice soundDeviceType );

        /// <summary>
        /// Indicates if a device is available.
        /// </summary>
        /// <param name="soundDeviceType">The device type.</param>
        /// <returns>True if a device is available, false if not.</returns>
        Boolean AreAnyDevicesAvailable( SoundDevice soundDeviceType );

        /// <summary>
        /// Indicates if the device requested is available.
        /// </summary>
        /// <param name="soundDeviceType">The device type.</param>
        /// <param name="deviceName">The name of the device.</param>
        /// <returns>True if available, false if not.</returns>
        Boolean IsDeviceAvailable( SoundDevice soundDeviceType, String deviceName );

        /// <summary>
        /// Sets the device of the given type to the named device.
        /// </summary>
        /// <param name="soundDevice">The device type.</param>
        /// <param name="deviceName">The name of the device.</param>
        /// <returns>True if successful, false if not.</returns>
        Boolean SetWaveDevice( SoundDevice soundDevice, String deviceName );

        /// <summary>
        /// Sets the device to the default device configured on the computer.
        /// </summary>
        void SetToDefaultDevices();

        /// <summary>
        /// Shuts down the audio system.
        /// </summary>
        void Shutdown();

        /// <summary>
        /// Restarts the sound system.
        /// </summary>
        void Restart();

        /// <summary>
        /// Raised when the speaker volume changes.
        /// </summary>
        event VolumeChangedHandler VolumeChanged;

        /// <summary>
        /// Raised when the speaker mutes or un-mutes.
        /// </summary>
        event SpeakerStatusChangedHandler SpeakerStatusChanged;

        /// <summary>
        /// Raised when the mic mutes or un-mutes.
        /// </summary>
        event MicStatusChangedHandler MicStatusChanged;

        /// <summary>
        /// Raised when the sound device changes.
        /// </summary>
        event DeviceChangeEventHandler DeviceChanged;
    }
}

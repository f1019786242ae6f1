/*
 * Shared sound types: the device kind, the kinds of device change, and the handler delegates for
 * volume, speaker, microphone and device-change events, each taking a sender and its payload.
 */
namespace SyriFen.ElderixSoftphone {
    /// <summary>
    /// Backed by int, with Playback = 0 and Recording = 1.
    /// </summary>
    public enum SoundDevice : int {
        Playback,
        Recording,
    }

    public enum ChangeType {
        DeviceAppeared,
        DeviceClosedDown,
        CurrentDeviceSuppressed
    }

    public delegate void VolumeChangedHandler( object sender, VolumeChangedArgs args );

    public delegate void SpeakerStatusChangedHandler( object sender, SpeakerStatusChangedArgs args );

    public delegate void MicStatusChangedHandler( object sender, MicStatusChangedArgs args );

    public delegate void DeviceChangeEventHandler( object sender, DeviceChangeEventArgs args );
}

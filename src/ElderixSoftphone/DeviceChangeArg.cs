/*
 * Describes one sound-device change: which kind of device, what happened to it, and the device's
 * name, all fixed at construction.
 */
namespace SyriFen.ElderixSoftphone {
    public class DeviceChangeArg {
        public readonly SoundDevice soundDeviceType;
        public readonly string name;
        public readonly ChangeType changeType;
        
        /// <summary>
        /// The parameter order (device kind, change type, name) differs from the field order, so
        /// positional callers must follow this signature.
        /// </summary>
        public DeviceChangeArg(SoundDevice soundDeviceType, ChangeType changeType, string name) {
            this.soundDeviceType = soundDeviceType;
            this.name = name;
            this.changeType = changeType;
        }        
    }
}

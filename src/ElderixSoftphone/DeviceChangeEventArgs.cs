/*
 * Groups one or more device changes with the ISound object that reported them, for DeviceChanged
 * handlers.
 */
using System;

namespace SyriFen.ElderixSoftphone {
    public class DeviceChangeEventArgs : EventArgs {
        public readonly DeviceChangeArg[] args;
        public readonly ISound sender;

        /// <summary>
        /// Because of params, callers can list the changes inline, and passing none gives an empty
        /// array.
        /// </summary>
        public DeviceChangeEventArgs(ISound sender, params DeviceChangeArg[] args) {
            this.sender = sender;
            this.args = args;
        }
    }
}

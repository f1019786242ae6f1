#region Using Directives


#endregion


namespace SyriFen.HidService
{
    /// <summary>
    /// This class contains the arguments for the ConnectedHidDevicesChanged event.
    /// </summary>
    public class ConnectedHidDevicesChangedEventArgs
    {
        /// <summary>
        /// This cotains all the devices.
        /// </summary>
        public HidDevicePathsDictionary devices;

        /// <summary>
        /// Constructor.
        /// </summary>
        public ConnectedHidDevicesChangedEventArgs(HidDevicePathsDictionary devices)
        {
            // The service builds a new table on each scan and never edits the one it hands out
            // here, so this instance stays as it was when the event was raised.
            this.devices = devices;
        }
    }
}

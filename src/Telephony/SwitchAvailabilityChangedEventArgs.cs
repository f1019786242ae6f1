namespace SyriFen.Telephony
{
    using System;


    /// <summary>
    /// Whether a switch can be used now, and whether its user was logged out.
    /// </summary>
    public class SwitchAvailabilityChangedEventArgs : EventArgs
    {
        public bool isAvailable;
        public bool isLoggedOut;
        public string switchIP;
    }
}

namespace SyriFen.Telephony
{
    using System;


    /// <summary>
    /// Where a switch is and through which telephony server it is reached.
    /// </summary>
    public class SwitchConfigParams
    {
        private readonly string switchIP;
        private string resolvedSwitchIP;
        private readonly string telephonyServerIP;
        private readonly string telephonyServerPort;
        private readonly bool isDemo;

        /// <summary>
        /// The resolved address starts as the given one.
        /// </summary>
        public SwitchConfigParams(string switchIP, string telephonyServerIP, string telephonyServerPort, bool isDemo)
        {
            this.switchIP = switchIP;
            this.resolvedSwitchIP = switchIP;
            this.telephonyServerIP = telephonyServerIP;
            this.telephonyServerPort = telephonyServerPort;
            this.isDemo = isDemo;
        }

        public string SwitchIP
        {
            get { return switchIP; }
        }

        public string ResolvedSwitchIP
        {
            get { return resolvedSwitchIP; }
            set { resolvedSwitchIP = value; }
        }

        public string TelephonyServerIP
        {
            get { return telephonyServerIP; }
        }

        public string TelephonyServerPort
        {
            get { return telephonyServerPort; }
        }

        public bool IsDemo
        {
            get { return isDemo; }
        }
    }
}

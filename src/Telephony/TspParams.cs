namespace SyriFen.Telephony
{
    using System;


    /// <summary>
    /// What the softphone needs to register with the switch.
    /// </summary>
    public class TspParams
    {
        private readonly string localSwitchIP;
        private readonly string dpExtension;
        private readonly string spExtension;
        private readonly string registrationCode;
        private readonly string computerName;
        private readonly string loginName;
        private readonly string switchIP;

        /// <param name="localSwitchIP">The address the softphone registers at (the teleworker gateway, or the switch).</param>
        /// <param name="dpExtension">The desk phone extension.</param>
        /// <param name="spExtension">The softphone extension.</param>
        /// <param name="registrationCode">The softphone registration code.</param>
        /// <param name="computerName">This computer.</param>
        /// <param name="loginName">The user.</param>
        /// <param name="switchIP">The switch.</param>
        public TspParams(string localSwitchIP, string dpExtension, string spExtension, string registrationCode,
            string computerName, string loginName, string switchIP)
        {
            this.localSwitchIP = localSwitchIP;
            this.dpExtension = dpExtension;
            this.spExtension = spExtension;
            this.registrationCode = registrationCode;
            this.computerName = computerName;
            this.loginName = loginName;
            this.switchIP = switchIP;
        }

        public string LocalSwitchIP
        {
            get { return localSwitchIP; }
        }

        public string DPExtension
        {
            get { return dpExtension; }
        }

        public string SPExtension
        {
            get { return spExtension; }
        }

        public string RegistrationCode
        {
            get { return registrationCode; }
        }

        public string ComputerName
        {
            get { return computerName; }
        }

        public string LoginName
        {
            get { return loginName; }
        }

        public string SwitchIP
        {
            get { return switchIP; }
        }
    }
}

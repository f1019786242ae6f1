namespace SyriFen.Telephony
{
    using System;


    /// <summary>
    /// Asks that the events of an ACD group monitor be routed to a line, or no longer be.
    /// </summary>
    public class AcdEventRoutingRequestedEventArgs : EventArgs
    {
        private readonly IMitaiLine line;
        private readonly int acdMonitor;
        private readonly string acdGroupDN;

        public AcdEventRoutingRequestedEventArgs(IMitaiLine line, int acdMonitor, string acdGroupDN)
        {
            this.line = line;
            this.acdMonitor = acdMonitor;
            this.acdGroupDN = acdGroupDN;
        }

        public IMitaiLine Line
        {
            get { return line; }
        }

        public int AcdMonitor
        {
            get { return acdMonitor; }
        }

        public string AcdGroupDN
        {
            get { return acdGroupDN; }
        }
    }
}

namespace SyriFen.Telephony
{
    using System;


    public class SoftphoneStatusChangedEventArgs : EventArgs
    {
        private readonly SoftphoneStatus status;

        public SoftphoneStatusChangedEventArgs(SoftphoneStatus status)
        {
            this.status = status;
        }

        public SoftphoneStatus Status
        {
            get { return status; }
        }
    }
}

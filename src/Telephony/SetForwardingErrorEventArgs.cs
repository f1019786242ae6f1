namespace SyriFen.Telephony
{
    using System;


    public class SetForwardingErrorEventArgs : EventArgs
    {
        private readonly SetForwardingErrorCode setForwardingErrorCode;

        public SetForwardingErrorEventArgs(SetForwardingErrorCode setForwardingErrorCode)
        {
            this.setForwardingErrorCode = setForwardingErrorCode;
        }

        public SetForwardingErrorCode SetForwardingErrorCode
        {
            get { return setForwardingErrorCode; }
        }
    }
}

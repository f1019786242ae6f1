namespace SyriFen.Telephony
{
    using System;


    /// <summary>
    /// A call has been created on one of a phone's lines.
    /// </summary>
    public class PhoneRingingEventArgs : EventArgs
    {
        private readonly ICall call;

        public PhoneRingingEventArgs(ICall call)
        {
            this.call = call;
        }

        public ICall Call
        {
            get { return call; }
        }
    }
}

namespace SyriFen.Telephony
{
    using System;


    public class DTMFDigitEventArgs : EventArgs
    {
        private readonly string digit;

        public DTMFDigitEventArgs(string digit)
        {
            this.digit = digit;
        }

        public string Digit
        {
            get { return digit; }
        }
    }
}

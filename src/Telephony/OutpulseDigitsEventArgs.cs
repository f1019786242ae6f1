namespace SyriFen.Telephony
{
    using System;


    public class OutpulseDigitsEventArgs : EventArgs
    {
        private readonly string digits;
        private readonly OutpulseState currentState;

        public OutpulseDigitsEventArgs(string digits, OutpulseState currentState)
        {
            this.digits = digits;
            this.currentState = currentState;
        }

        /// <summary>
        /// The digit just sent; empty for the start, end or abort of the sequence.
        /// </summary>
        public string Digits
        {
            get { return digits; }
        }

        public OutpulseState CurrentState
        {
            get { return currentState; }
        }
    }
}

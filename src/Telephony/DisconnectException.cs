/*
 * Signals that the telephony server cannot be reached, using a fixed message.
 */
namespace SyriFen.Telephony
{
    using System;

    public class DisconnectException : ApplicationException
    {
        public DisconnectException()
            : base("Telephony Server Unavailable")
        { }
    }
}

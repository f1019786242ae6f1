namespace SyriFen.Telephony
{

    /// <summary>
    /// Progress of sending DTMF digits on a call.
    /// </summary>
    public enum OutpulseState
    {
        Outpulsing,
        Complete,
        Aborted
    }
}

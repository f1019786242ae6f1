namespace SyriFen.Telephony
{

    /// <summary>
    /// State of a monitored line.
    /// </summary>
    public enum MitaiLineState
    {
        Idle,
        Free,
        InUse,
        Ringing,
        OutOfService,
        Registered,
        Busy,
        Comp,
        BusyWith3rdPartyPhoneSet
    }
}

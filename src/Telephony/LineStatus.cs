namespace SyriFen.Telephony
{

    /// <summary>
    /// State of a call (or of one party of it) as the line reports it. The TransConf values describe the
    /// consultation leg of a transfer or conference.
    /// </summary>
    public enum LineStatus
    {
        Unknown,
        Idle,
        IdleLine,
        Offering,
        Ringing,
        Ringback,
        OutgoingRing,
        Dialtone,
        Connected,
        Established,
        ConversationHold,
        HoldLine,
        Conferenced,
        Disconnected,
        Failed,
        Busy,
        Callback,
        DoNotDisturb,
        WrapUp,
        OutOfService,
        TransConfIdle,
        TransConfDialtone,
        TransConfRingback,
        TransConfFailed
    }
}

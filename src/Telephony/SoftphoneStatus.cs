namespace SyriFen.Telephony
{

    /// <summary>
    /// Registration state of the softphone with the switch.
    /// </summary>
    public enum SoftphoneStatus
    {
        Unknown,
        Connected,
        IdleOnHook,
        Reconnecting,
        Timedout,
        Closed
    }
}

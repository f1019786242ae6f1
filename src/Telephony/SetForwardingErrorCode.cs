namespace SyriFen.Telephony
{

    /// <summary>
    /// Why setting call forwarding failed.
    /// </summary>
    public enum SetForwardingErrorCode
    {
        Unknown,
        UnconditionalForwardingFailed,
        ConditionalForwardingFailed
    }
}

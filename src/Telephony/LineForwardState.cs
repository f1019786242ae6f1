namespace SyriFen.Telephony
{

    /// <summary>
    /// Call forwarding set on a device.
    /// </summary>
    public enum LineForwardState
    {
        Off,
        Unconditional,
        Conditional
    }
}

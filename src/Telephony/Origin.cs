namespace SyriFen.Telephony
{

    /// <summary>
    /// Where a call came from.
    /// </summary>
    public enum Origin
    {
        Unknown,
        Internal,
        Offered,
        Park
    }
}

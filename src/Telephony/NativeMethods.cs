namespace SyriFen.Telephony
{

    /// <summary>
    /// Result codes of the switch operations.
    /// </summary>
    internal static class NativeMethods
    {
        public const int S_OK = 0;
    }
}

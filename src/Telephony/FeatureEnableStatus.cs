namespace SyriFen.Telephony
{

    /// <summary>
    /// State a feature event (DND, ACD login, make busy) reports.
    /// </summary>
    public enum FeatureEnableStatus
    {
        None,
        Enabled,
        OK,
        Unavailable
    }
}

namespace SyriFen.Telephony
{

    /// <summary>
    /// How the telephony server refreshes what it caches of a switch.
    /// </summary>
    public interface ISwitchCacheRefreshSettings
    {
    }
}

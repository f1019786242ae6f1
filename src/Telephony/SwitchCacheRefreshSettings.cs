namespace SyriFen.Telephony
{
    using System;


    /// <summary>
    /// Cache refresh settings of a switch, passed to and from the telephony server.
    /// </summary>
    [Serializable]
    public class SwitchCacheRefreshSettings : ISwitchCacheRefreshSettings
    {
    }
}

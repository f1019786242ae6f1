/*
 * Declares switch administration: sink subscription, set, get (all or by id), remove, refresh by
 * switch IP, and read and write of cache refresh settings for one switch, keyed by IP.
 */
using SyriFen.Telephony;

namespace SyriFen.YA3
{
    public interface IYASwitchSettingsAdminService
    {
        void SubscribeToChanges(YASwitchSettingsAdminEventSink sink);

        void UnSubscribeToChanges(YASwitchSettingsAdminEventSink sink);

        int[] SetSwitches(IYASwitchSettings[] settings);
        
        IYASwitchSettings[] GetSwitches();

        IYASwitchSettings[] GetSwitches(int[] ids);

        void RemoveSwitches(IYASwitchSettings[] settings);

        /// <summary>
        /// Refresh is keyed by switch IP strings, whereas GetSwitches(int[]) selects by numeric id.
        /// </summary>
        void RefreshSwitches(string[] switchIPs);

        ISwitchCacheRefreshSettings GetSwitchCacheRefreshSettings(string switchIP);

        void SetSwitchCacheRefreshSettings(string switchIP, ISwitchCacheRefreshSettings settings);
    }
}

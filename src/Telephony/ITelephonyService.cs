namespace SyriFen.Telephony
{

    /// <summary>
    /// The telephony engine: the switches it is configured for and the softphone.
    /// </summary>
    public interface ITelephonyService
    {
        void Initialize();
        void Shutdown();
        void ConfigureMiAudio(TspParams tspParams);
        void ConfigureSwitch(string switchIP);
        void ConfigureSwitch(string switchIP, bool bDemo);
        void ConfigureSwitches(string[] switchIPs);
        void UnConfigureSwitches(string[] switchIPs);
        void RefreshSwitches(string[] switchIPs);
        ISwitch GetSwitch(string switchIP);
        ISwitch[] GetSwitches();
        ISwitchCacheRefreshSettings GetSwitchCacheRefreshSettings(string name);
        void SetSwitchCacheRefreshSettings(string name, ISwitchCacheRefreshSettings settings);
    }
}

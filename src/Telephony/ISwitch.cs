namespace SyriFen.Telephony
{

    /// <summary>
    /// A phone switch and the devices configured on it.
    /// </summary>
    public interface ISwitch
    {
        string IP { get; }
        string ResolvedIP { get; set; }
        bool IsAvailable { get; }
        ISoftPhone SoftPhone { get; set; }
        TelephonyDeviceParameters[] DeviceParameters { get; }
        SwitchConfigParams SwitchConfigParams { get; }

        void Configure(SwitchConfigParams switchParams);
        void ConfigureDevices(TelephonyDeviceParameters[] pbs);
        void ConfigureDevices(TelephonyDeviceParameters pb);
        void UnConfigureDevices(string[] extensions);
        IDevice GetDevice(string extension);
        IDevice[] GetDevices();
        IActiveCallDistributionAgent GetAgent(string extension);
        bool IsDeviceConfigured(string extension);
        bool IsDeviceAvailable(string deviceExtension);
        void Refresh();
        ISwitchCacheRefreshSettings GetCacheRefreshSettings();
        void SetCacheRefreshSettings(ISwitchCacheRefreshSettings settings);
        void ReserveSoftphoneForUserOnComputer(string softExt, string userName, string computerName);
        void RegainSoftphone();
        void Shutdown();

        event SwitchAvailabilityChangedHandler SwitchAvailabilityChanged;
    }
}

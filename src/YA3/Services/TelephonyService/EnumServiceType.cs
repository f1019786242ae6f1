namespace SyriFen.YA3.Services.TelephonyService
{
    /// <summary>
    /// The call handlers that PhoneWatcherSetupService shuts down itself, numbered from 1 in the
    /// order they are shut down: the tray icon first.
    /// </summary>
    public enum EnumServiceType
    {
        TrayIcon = 1,
        CommunicationWindow,
        PopupWindow,
        DialService,
        HidActionService,
        CallLogService
    }
}

namespace SyriFen.Telephony
{

    /// <summary>
    /// Which of the user's phones a device is; Default marks the phone calls go to by default.
    /// </summary>
    public enum DeviceType
    {
        Default,
        DeskPhone,
        SoftPhone
    }
}

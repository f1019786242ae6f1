namespace WAVEAndSoftphoneLib
{
    using System.Runtime.InteropServices;

    /// <summary>
    /// The .NET events of the _ISoftphoneEvents source interface. Handlers added here are
    /// connected to the component through _ISoftphoneEvents_EventProvider.
    /// </summary>
    [ComEventInterface(typeof(_ISoftphoneEvents), typeof(_ISoftphoneEvents_EventProvider))]
    [TypeLibType((short)16)]
    [ComVisible(false)]
    public interface _ISoftphoneEvents_Event
    {
        event _ISoftphoneEvents_OnPhoneStateEventHandler OnPhoneState;
        event _ISoftphoneEvents_OnPhoneDisplayEventHandler OnPhoneDisplay;
        event _ISoftphoneEvents_OnPhoneDTMFDigitEventHandler OnPhoneDTMFDigit;
        event _ISoftphoneEvents_OnMediaRXOpenEventHandler OnMediaRXOpen;
        event _ISoftphoneEvents_OnMediaRxCloseEventHandler OnMediaRxClose;
        event _ISoftphoneEvents_OnMediaTxOpenEventHandler OnMediaTxOpen;
        event _ISoftphoneEvents_OnMediaTxCloseEventHandler OnMediaTxClose;
    }
}

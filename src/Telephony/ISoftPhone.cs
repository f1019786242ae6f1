namespace SyriFen.Telephony
{
    using System;


    /// <summary>
    /// The softphone registered with the switch on this computer.
    /// </summary>
    public interface ISoftPhone
    {
        string Extension { get; }
        string SwitchIP { get; }
        string BestAdapterIP { get; }
        SoftphoneStatus SoftphoneStatus { get; }

        void OnHook();
        void OffHook();
        void SendDTMF(string dtmfDigits);
        void Stop();
        bool ReRegister();

        event SoftphoneStatusChangedEventHandler SoftphoneStatusChanged;
        event DTMFDigitEventHandler DTMFDigit;
        event EventHandler MediaRxOpen;
        event EventHandler MediaRxClose;
        event EventHandler MediaTxOpen;
        event EventHandler MediaTxClose;
    }
}

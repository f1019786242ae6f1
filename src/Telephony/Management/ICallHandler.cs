namespace SyriFen.Telephony.Management
{

    /// <summary>
    /// Told of each new call on the phones a PhoneWatcher watches.
    /// </summary>
    public interface ICallHandler
    {
        /// <summary>
        /// True when the handler wants only the calls of the default phone.
        /// </summary>
        bool DefaultPhoneOnly { get; }

        void OnNewCall(ICall call);
    }
}

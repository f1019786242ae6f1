namespace CommunicatorAPI
{
    using System.Runtime.InteropServices;
    
    
    /// <summary>
    /// The coclass interface: "new MessengerNative()" creates a MessengerNativeClass. It shares the id of IMessenger3.
    /// </summary>
    [CoClass(typeof(MessengerNativeClass))]
    [Guid("D50C3386-0F89-48F8-B204-3604629DEE10")]
    [ComImport()]
    public interface MessengerNative : IMessenger3, DMessengerEvents_Event
    {
    }
}

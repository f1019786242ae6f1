namespace CommunicatorAPI
{
    using System.Runtime.InteropServices;
    
    
    /// <summary>
    /// The coclass interface: "new Messenger()" creates a MessengerClass. It shares the id of IMessenger3.
    /// </summary>
    [CoClass(typeof(MessengerClass))]
    [Guid("D50C3386-0F89-48F8-B204-3604629DEE10")]
    [ComImport()]
    public interface Messenger : IMessenger3, DMessengerEvents_Event
    {
    }
}

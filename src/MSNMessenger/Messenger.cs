using System.Runtime.InteropServices;

namespace MSNMessenger
{
    /// <summary>
    /// The coclass interface: "new Messenger()" creates a MessengerClass. It shares the id of
    /// IMessenger3.
    /// </summary>
    [ComImport, Guid("D50C3386-0F89-48F8-B204-3604629DEE10"), CoClass(typeof(MessengerClass))]
    public interface Messenger : IMessenger3, DMessengerEvents_Event
    {
    }
}

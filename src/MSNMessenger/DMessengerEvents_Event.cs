using System.Runtime.InteropServices;

namespace MSNMessenger
{
    /// <summary>
    /// The client's events as .NET events; subscribing goes through DMessengerEvents_EventProvider.
    /// </summary>
    [ComEventInterface(typeof(DMessengerEvents), typeof(DMessengerEvents_EventProvider)), TypeLibType(TypeLibTypeFlags.FHidden), ComVisible(false)]
    public interface DMessengerEvents_Event
    {
        event DMessengerEvents_OnContactListAddEventHandler OnContactListAdd;
        event DMessengerEvents_OnContactListRemoveEventHandler OnContactListRemove;
        event DMessengerEvents_OnContactFriendlyNameChangeEventHandler OnContactFriendlyNameChange;
        event DMessengerEvents_OnContactStatusChangeEventHandler OnContactStatusChange;
        event DMessengerEvents_OnMyStatusChangeEventHandler OnMyStatusChange;
    }
}

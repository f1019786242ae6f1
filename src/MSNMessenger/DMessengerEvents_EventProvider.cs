using System.Runtime.InteropServices;

namespace MSNMessenger
{
    /// <summary>
    /// Subscribes handlers to the client's DMessengerEvents connection point: each handler is
    /// called when the client fires the DispId of its event.
    /// </summary>
    internal sealed class DMessengerEvents_EventProvider : DMessengerEvents_Event
    {
        private readonly object m_source;

        public DMessengerEvents_EventProvider(object objSource)
        {
            m_source = objSource;
        }

        public event DMessengerEvents_OnContactListAddEventHandler OnContactListAdd
        {
            add { ComEventsHelper.Combine(m_source, typeof(DMessengerEvents).GUID, 1026, value); }
            remove { ComEventsHelper.Remove(m_source, typeof(DMessengerEvents).GUID, 1026, value); }
        }
        public event DMessengerEvents_OnContactListRemoveEventHandler OnContactListRemove
        {
            add { ComEventsHelper.Combine(m_source, typeof(DMessengerEvents).GUID, 1027, value); }
            remove { ComEventsHelper.Remove(m_source, typeof(DMessengerEvents).GUID, 1027, value); }
        }
        public event DMessengerEvents_OnContactFriendlyNameChangeEventHandler OnContactFriendlyNameChange
        {
            add { ComEventsHelper.Combine(m_source, typeof(DMessengerEvents).GUID, 1028, value); }
            remove { ComEventsHelper.Remove(m_source, typeof(DMessengerEvents).GUID, 1028, value); }
        }
        public event DMessengerEvents_OnContactStatusChangeEventHandler OnContactStatusChange
        {
            add { ComEventsHelper.Combine(m_source, typeof(DMessengerEvents).GUID, 1030, value); }
            remove { ComEventsHelper.Remove(m_source, typeof(DMessengerEvents).GUID, 1030, value); }
        }
        public event DMessengerEvents_OnMyStatusChangeEventHandler OnMyStatusChange
        {
            add { ComEventsHelper.Combine(m_source, typeof(DMessengerEvents).GUID, 1031, value); }
            remove { ComEventsHelper.Remove(m_source, typeof(DMessengerEvents).GUID, 1031, value); }
        }
    }
}

namespace CommunicatorAPI
{
    using System;
    using System.Runtime.InteropServices;
    
    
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
        
        public event DMessengerEvents_OnSigninEventHandler OnSignin
        {
            add { ComEventsHelper.Combine(m_source, typeof(DMessengerEvents).GUID, 1024, value); }
            remove { ComEventsHelper.Remove(m_source, typeof(DMessengerEvents).GUID, 1024, value); }
        }
        
        public event DMessengerEvents_OnSignoutEventHandler OnSignout
        {
            add { ComEventsHelper.Combine(m_source, typeof(DMessengerEvents).GUID, 1025, value); }
            remove { ComEventsHelper.Remove(m_source, typeof(DMessengerEvents).GUID, 1025, value); }
        }
        
        public event DMessengerEvents_OnAppShutdownEventHandler OnAppShutdown
        {
            add { ComEventsHelper.Combine(m_source, typeof(DMessengerEvents).GUID, 1032, value); }
            remove { ComEventsHelper.Remove(m_source, typeof(DMessengerEvents).GUID, 1032, value); }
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
        
        public event DMessengerEvents_OnMyFriendlyNameChangeEventHandler OnMyFriendlyNameChange
        {
            add { ComEventsHelper.Combine(m_source, typeof(DMessengerEvents).GUID, 1029, value); }
            remove { ComEventsHelper.Remove(m_source, typeof(DMessengerEvents).GUID, 1029, value); }
        }
        
        public event DMessengerEvents_OnMyStatusChangeEventHandler OnMyStatusChange
        {
            add { ComEventsHelper.Combine(m_source, typeof(DMessengerEvents).GUID, 1031, value); }
            remove { ComEventsHelper.Remove(m_source, typeof(DMessengerEvents).GUID, 1031, value); }
        }
        
        public event DMessengerEvents_OnMyPhoneChangeEventHandler OnMyPhoneChange
        {
            add { ComEventsHelper.Combine(m_source, typeof(DMessengerEvents).GUID, 1038, value); }
            remove { ComEventsHelper.Remove(m_source, typeof(DMessengerEvents).GUID, 1038, value); }
        }
        
        public event DMessengerEvents_OnMyPropertyChangeEventHandler OnMyPropertyChange
        {
            add { ComEventsHelper.Combine(m_source, typeof(DMessengerEvents).GUID, 1033, value); }
            remove { ComEventsHelper.Remove(m_source, typeof(DMessengerEvents).GUID, 1033, value); }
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
        
        public event DMessengerEvents_OnContactPropertyChangeEventHandler OnContactPropertyChange
        {
            add { ComEventsHelper.Combine(m_source, typeof(DMessengerEvents).GUID, 1034, value); }
            remove { ComEventsHelper.Remove(m_source, typeof(DMessengerEvents).GUID, 1034, value); }
        }
        
        public event DMessengerEvents_OnContactBlockChangeEventHandler OnContactBlockChange
        {
            add { ComEventsHelper.Combine(m_source, typeof(DMessengerEvents).GUID, 1035, value); }
            remove { ComEventsHelper.Remove(m_source, typeof(DMessengerEvents).GUID, 1035, value); }
        }
        
        public event DMessengerEvents_OnContactPagerChangeEventHandler OnContactPagerChange
        {
            add { ComEventsHelper.Combine(m_source, typeof(DMessengerEvents).GUID, 1036, value); }
            remove { ComEventsHelper.Remove(m_source, typeof(DMessengerEvents).GUID, 1036, value); }
        }
        
        public event DMessengerEvents_OnContactPhoneChangeEventHandler OnContactPhoneChange
        {
            add { ComEventsHelper.Combine(m_source, typeof(DMessengerEvents).GUID, 1037, value); }
            remove { ComEventsHelper.Remove(m_source, typeof(DMessengerEvents).GUID, 1037, value); }
        }
        
        public event DMessengerEvents_OnUnreadEmailChangeEventHandler OnUnreadEmailChange
        {
            add { ComEventsHelper.Combine(m_source, typeof(DMessengerEvents).GUID, 1039, value); }
            remove { ComEventsHelper.Remove(m_source, typeof(DMessengerEvents).GUID, 1039, value); }
        }
        
        public event DMessengerEvents_OnGroupAddedEventHandler OnGroupAdded
        {
            add { ComEventsHelper.Combine(m_source, typeof(DMessengerEvents).GUID, 1045, value); }
            remove { ComEventsHelper.Remove(m_source, typeof(DMessengerEvents).GUID, 1045, value); }
        }
        
        public event DMessengerEvents_OnGroupRemovedEventHandler OnGroupRemoved
        {
            add { ComEventsHelper.Combine(m_source, typeof(DMessengerEvents).GUID, 1046, value); }
            remove { ComEventsHelper.Remove(m_source, typeof(DMessengerEvents).GUID, 1046, value); }
        }
        
        public event DMessengerEvents_OnGroupNameChangedEventHandler OnGroupNameChanged
        {
            add { ComEventsHelper.Combine(m_source, typeof(DMessengerEvents).GUID, 1047, value); }
            remove { ComEventsHelper.Remove(m_source, typeof(DMessengerEvents).GUID, 1047, value); }
        }
        
        public event DMessengerEvents_OnContactAddedToGroupEventHandler OnContactAddedToGroup
        {
            add { ComEventsHelper.Combine(m_source, typeof(DMessengerEvents).GUID, 1048, value); }
            remove { ComEventsHelper.Remove(m_source, typeof(DMessengerEvents).GUID, 1048, value); }
        }
        
        public event DMessengerEvents_OnContactRemovedFromGroupEventHandler OnContactRemovedFromGroup
        {
            add { ComEventsHelper.Combine(m_source, typeof(DMessengerEvents).GUID, 1049, value); }
            remove { ComEventsHelper.Remove(m_source, typeof(DMessengerEvents).GUID, 1049, value); }
        }
        
        public event DMessengerEvents_OnIMWindowCreatedEventHandler OnIMWindowCreated
        {
            add { ComEventsHelper.Combine(m_source, typeof(DMessengerEvents).GUID, 1041, value); }
            remove { ComEventsHelper.Remove(m_source, typeof(DMessengerEvents).GUID, 1041, value); }
        }
        
        public event DMessengerEvents_OnIMWindowDestroyedEventHandler OnIMWindowDestroyed
        {
            add { ComEventsHelper.Combine(m_source, typeof(DMessengerEvents).GUID, 1042, value); }
            remove { ComEventsHelper.Remove(m_source, typeof(DMessengerEvents).GUID, 1042, value); }
        }
        
        public event DMessengerEvents_OnIMWindowContactAddedEventHandler OnIMWindowContactAdded
        {
            add { ComEventsHelper.Combine(m_source, typeof(DMessengerEvents).GUID, 1043, value); }
            remove { ComEventsHelper.Remove(m_source, typeof(DMessengerEvents).GUID, 1043, value); }
        }
        
        public event DMessengerEvents_OnIMWindowContactRemovedEventHandler OnIMWindowContactRemoved
        {
            add { ComEventsHelper.Combine(m_source, typeof(DMessengerEvents).GUID, 1044, value); }
            remove { ComEventsHelper.Remove(m_source, typeof(DMessengerEvents).GUID, 1044, value); }
        }
    }
}

namespace CommunicatorAPI
{
    using System.Runtime.InteropServices;
    
    
    /// <summary>
    /// The client's events as .NET events; subscribing goes through DMessengerEvents_EventProvider.
    /// </summary>
    [ComEventInterface(typeof(DMessengerEvents), typeof(DMessengerEvents_EventProvider))]
    [TypeLibType(((short)(16)))]
    [ComVisible(false)]
    public interface DMessengerEvents_Event
    {
        event DMessengerEvents_OnSigninEventHandler OnSignin;
        
        event DMessengerEvents_OnSignoutEventHandler OnSignout;
        
        event DMessengerEvents_OnAppShutdownEventHandler OnAppShutdown;
        
        event DMessengerEvents_OnContactListAddEventHandler OnContactListAdd;
        
        event DMessengerEvents_OnContactListRemoveEventHandler OnContactListRemove;
        
        event DMessengerEvents_OnMyFriendlyNameChangeEventHandler OnMyFriendlyNameChange;
        
        event DMessengerEvents_OnMyStatusChangeEventHandler OnMyStatusChange;
        
        event DMessengerEvents_OnMyPhoneChangeEventHandler OnMyPhoneChange;
        
        event DMessengerEvents_OnMyPropertyChangeEventHandler OnMyPropertyChange;
        
        event DMessengerEvents_OnContactFriendlyNameChangeEventHandler OnContactFriendlyNameChange;
        
        event DMessengerEvents_OnContactStatusChangeEventHandler OnContactStatusChange;
        
        event DMessengerEvents_OnContactPropertyChangeEventHandler OnContactPropertyChange;
        
        event DMessengerEvents_OnContactBlockChangeEventHandler OnContactBlockChange;
        
        event DMessengerEvents_OnContactPagerChangeEventHandler OnContactPagerChange;
        
        event DMessengerEvents_OnContactPhoneChangeEventHandler OnContactPhoneChange;
        
        event DMessengerEvents_OnUnreadEmailChangeEventHandler OnUnreadEmailChange;
        
        event DMessengerEvents_OnGroupAddedEventHandler OnGroupAdded;
        
        event DMessengerEvents_OnGroupRemovedEventHandler OnGroupRemoved;
        
        event DMessengerEvents_OnGroupNameChangedEventHandler OnGroupNameChanged;
        
        event DMessengerEvents_OnContactAddedToGroupEventHandler OnContactAddedToGroup;
        
        event DMessengerEvents_OnContactRemovedFromGroupEventHandler OnContactRemovedFromGroup;
        
        event DMessengerEvents_OnIMWindowCreatedEventHandler OnIMWindowCreated;
        
        event DMessengerEvents_OnIMWindowDestroyedEventHandler OnIMWindowDestroyed;
        
        event DMessengerEvents_OnIMWindowContactAddedEventHandler OnIMWindowContactAdded;
        
        event DMessengerEvents_OnIMWindowContactRemovedEventHandler OnIMWindowContactRemoved;
    }
}

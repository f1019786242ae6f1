namespace CommunicatorAPI
{
    public partial class MessengerClass
    {
        public virtual extern event DMessengerEvents_OnSigninEventHandler OnSignin;
        
        public virtual extern event DMessengerEvents_OnSignoutEventHandler OnSignout;
        
        public virtual extern event DMessengerEvents_OnAppShutdownEventHandler OnAppShutdown;
        
        public virtual extern event DMessengerEvents_OnContactListAddEventHandler OnContactListAdd;
        
        public virtual extern event DMessengerEvents_OnContactListRemoveEventHandler OnContactListRemove;
        
        public virtual extern event DMessengerEvents_OnMyFriendlyNameChangeEventHandler OnMyFriendlyNameChange;
        
        public virtual extern event DMessengerEvents_OnMyStatusChangeEventHandler OnMyStatusChange;
        
        public virtual extern event DMessengerEvents_OnMyPhoneChangeEventHandler OnMyPhoneChange;
        
        public virtual extern event DMessengerEvents_OnMyPropertyChangeEventHandler OnMyPropertyChange;
        
        public virtual extern event DMessengerEvents_OnContactFriendlyNameChangeEventHandler OnContactFriendlyNameChange;
        
        public virtual extern event DMessengerEvents_OnContactStatusChangeEventHandler OnContactStatusChange;
        
        public virtual extern event DMessengerEvents_OnContactPropertyChangeEventHandler OnContactPropertyChange;
        
        public virtual extern event DMessengerEvents_OnContactBlockChangeEventHandler OnContactBlockChange;
        
        public virtual extern event DMessengerEvents_OnContactPagerChangeEventHandler OnContactPagerChange;
        
        public virtual extern event DMessengerEvents_OnContactPhoneChangeEventHandler OnContactPhoneChange;
        
        public virtual extern event DMessengerEvents_OnUnreadEmailChangeEventHandler OnUnreadEmailChange;
        
        public virtual extern event DMessengerEvents_OnGroupAddedEventHandler OnGroupAdded;
        
        public virtual extern event DMessengerEvents_OnGroupRemovedEventHandler OnGroupRemoved;
        
        public virtual extern event DMessengerEvents_OnGroupNameChangedEventHandler OnGroupNameChanged;
        
        public virtual extern event DMessengerEvents_OnContactAddedToGroupEventHandler OnContactAddedToGroup;
        
        public virtual extern event DMessengerEvents_OnContactRemovedFromGroupEventHandler OnContactRemovedFromGroup;
        
        public virtual extern event DMessengerEvents_OnIMWindowCreatedEventHandler OnIMWindowCreated;
        
        public virtual extern event DMessengerEvents_OnIMWindowDestroyedEventHandler OnIMWindowDestroyed;
        
        public virtual extern event DMessengerEvents_OnIMWindowContactAddedEventHandler OnIMWindowContactAdded;
        
        public virtual extern event DMessengerEvents_OnIMWindowContactRemovedEventHandler OnIMWindowContactRemoved;
    }
}

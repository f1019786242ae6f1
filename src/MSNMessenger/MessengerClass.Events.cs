namespace MSNMessenger
{
    public partial class MessengerClass
    {
        public virtual extern event DMessengerEvents_OnContactListAddEventHandler OnContactListAdd;
        public virtual extern event DMessengerEvents_OnContactListRemoveEventHandler OnContactListRemove;
        public virtual extern event DMessengerEvents_OnContactFriendlyNameChangeEventHandler OnContactFriendlyNameChange;
        public virtual extern event DMessengerEvents_OnContactStatusChangeEventHandler OnContactStatusChange;
        public virtual extern event DMessengerEvents_OnMyStatusChangeEventHandler OnMyStatusChange;
    }
}

/*
 * Adapts the COM MessengerAPI messenger to IMessengerClass. The constructor creates one
 * MessengerClass and attaches five private handlers to its events. Each handler re-raises the
 * matching public event only when something is subscribed, converting statuses to MISTATUSW and,
 * for removals, keeping only MSN contacts. Contact and service wrappers are rebuilt on every
 * property read, while the COM services collection is fetched once and cached.
 */
using System.Collections.Generic;
using System;
using MessengerAPI;

namespace SyriFen.MSN {
    internal class WindowsMessengerClass : IMessengerClass {
        /// <summary>
        /// The one COM messenger that every member and handler goes through.
        /// </summary>
        MessengerClass messenger;
        /// <summary>
        /// Null until Services is first read, then reused for the object's lifetime.
        /// </summary>
        IMessengerServices messengerServices;

        public WindowsMessengerClass() {
            messenger = new MessengerClass();
            messenger.OnMyStatusChange += new DMessengerEvents_OnMyStatusChangeEventHandler(messenger_OnMyStatusChange);
            messenger.OnContactStatusChange += new DMessengerEvents_OnContactStatusChangeEventHandler(messenger_OnContactStatusChange);
            messenger.OnContactListAdd += new DMessengerEvents_OnContactListAddEventHandler(messenger_OnContactListAdd);
            messenger.OnContactListRemove += new DMessengerEvents_OnContactListRemoveEventHandler(messenger_OnContactListRemove);
            messenger.OnContactFriendlyNameChange += new DMessengerEvents_OnContactFriendlyNameChangeEventHandler(messenger_OnContactFriendlyNameChange);
        }

        #region IMessengerClass Members

        public event MyStatusChangeHandler OnMyStatusChange;

        public event ContactStatusChangeHandler OnContactStatusChange;

        public event ContactListAddHandler OnContactListAdd;

        public event ContactListRemoveHandler OnContactListRemove;

        public event ContactFriendlyNameChangeHandler OnContactFriendlyNameChange;


        /// <summary>
        /// Each read walks the COM MyContacts collection and wraps every item anew, so the list is
        /// a snapshot of membership while each wrapper reads its fields live.
        /// </summary>
        public List<IMessengerContact> MyContacts {
            get {
                List<IMessengerContact> contacts = new List<IMessengerContact>();
                IMessengerContacts myContacts = (IMessengerContacts)messenger.MyContacts;
                foreach (MessengerAPI.IMessengerContact contact in myContacts) {
                    contacts.Add(new WindowsMessengerContact(contact));
                }
                return contacts;
            }
        }

        /// <summary>
        /// Returns the raw COM contact object unwrapped, unlike MyContacts.
        /// </summary>
        public object GetContact(string bstrSigninName, string bstrServiceId) {
            return messenger.GetContact(bstrSigninName, bstrServiceId);
        }

        /// <summary>
        /// Indexes the cached collection from 0 to Count - 1, building new service wrappers on each
        /// read.
        /// </summary>
        public List<IMessengerService> Services {
            get {
                List<IMessengerService> services = new List<IMessengerService>();
                if (messengerServices == null)
                    messengerServices = messenger.Services as IMessengerServices;
                for (int i = 0; i < messengerServices.Count; i++) {
                    services.Add(new WindowsMessengerService(messengerServices.Item(i) as MessengerAPI.IMessengerService));
                }
                return services;
            }
        }


        public void SendMail(object vContact) {
            messenger.SendMail(vContact);
        }

        public void InstantMessage(object vContact) {
            messenger.InstantMessage(vContact);
        }

        /// <summary>
        /// Both directions are plain numeric casts: setting MISTATUS_BUSY hands 10 straight to the
        /// COM property, so this enum's numbers must equal MessengerAPI's.
        /// </summary>
        public MISTATUS MyStatus {
            get {
                return (MISTATUS)messenger.MyStatus;
            }
            set {
                messenger.MyStatus = (MessengerAPI.MISTATUS)value;
            }
        }

        #endregion

        #region MessengerClass Handlers

        /// <summary>
        /// Only notifications with an hr of 0 are raised; the status is cast to MISTATUS by number,
        /// then converted by ToMISTATUSW.
        /// </summary>
        void messenger_OnMyStatusChange(int hr, MessengerAPI.MISTATUS mMyStatus) {
            if (OnMyStatusChange != null && hr == 0) {
                OnMyStatusChange(MSNMessengerService.ToMISTATUSW((MISTATUS)mMyStatus));
            }
        }

        /// <summary>
        /// Forwards every notification with hr unchanged, leaving subscribers to check it, unlike
        /// the add, remove and own-status handlers.
        /// </summary>
        void messenger_OnContactFriendlyNameChange(int hr, object pMContact, string bstrPrevFriendlyName) {
            if (OnContactFriendlyNameChange != null) {
                OnContactFriendlyNameChange(hr, pMContact, bstrPrevFriendlyName);
            }
        }

        /// <summary>
        /// Only successful removals are considered; wrapping through CreateContactForObject gives
        /// access to ServiceName and ServiceId for the provider check.
        /// </summary>
        void messenger_OnContactListRemove(int hr, object pMContact) {
            if (OnContactListRemove != null && hr == 0) {
                IMessengerContact contact = MSNMessengerService.CreateContactForObject(pMContact);
                // Removals are raised only for contacts whose service maps to MSN;
                // others are ignored.
                switch (MSNMessengerService.ServiceNameToPresenceProvider(contact.ServiceName, contact.ServiceId)) {
                    case SyriFen.Contacts.PresenceProvider.MSN:
                        OnContactListRemove(contact, SyriFen.Contacts.PresenceProvider.MSN);
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Successful additions pass on the raw COM contact, not a wrapper.
        /// </summary>
        void messenger_OnContactListAdd(int hr, object pMContact) {
            if (OnContactListAdd != null && hr == 0) {
                OnContactListAdd(pMContact);
            }
        }

        /// <summary>
        /// This event carries no result code, so every change is forwarded after the same status
        /// conversion used for own-status changes.
        /// </summary>
        void messenger_OnContactStatusChange(object pMContact, MessengerAPI.MISTATUS mStatus) {
            if (OnContactStatusChange != null) {
                OnContactStatusChange(pMContact, MSNMessengerService.ToMISTATUSW((MISTATUS)mStatus));
            }
        }

        #endregion

        #region IDisposable Members

        public void Dispose() {
        }

        #endregion
    }
}

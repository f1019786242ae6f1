/*
 * Messenger operations the program relies on: five notification events, contact lookup and
 * listing, service listing, SendMail and InstantMessage calls, and reading or setting one's own
 * status, all disposable.
 */
using System.Collections.Generic;
using System;

namespace SyriFen.MSN {
    public interface IMessengerClass : IDisposable {
        event MyStatusChangeHandler OnMyStatusChange;
        event ContactStatusChangeHandler OnContactStatusChange;
        event ContactListAddHandler OnContactListAdd;
        event ContactListRemoveHandler OnContactListRemove;
        event ContactFriendlyNameChangeHandler OnContactFriendlyNameChange;

        List<IMessengerContact> MyContacts { get; }
        object GetContact(string bstrSigninName, string bstrServiceId);
        List<IMessengerService> Services { get; }
        void SendMail(object vContact);
        void InstantMessage(object vContact);
        /// <summary>
        /// Uses MISTATUS numbering, while the status events report MISTATUSW.
        /// </summary>
        MISTATUS MyStatus { get; set; }
    }

}

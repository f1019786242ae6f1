/*
 * Adapts a single COM contact to IMessengerContact, forwarding each property to it at read time;
 * Status alone converts its value.
 */
using System;
using MessengerAPI;

namespace SyriFen.MSN {
    /// <summary>
    /// Wraps one COM contact object so callers see only the SyriFen contact interface; the wrapped
    /// object is never null after construction.
    /// </summary>
    internal class WindowsMessengerContact : IMessengerContact {
        /// <summary>
        /// Set once by the constructor and never reassigned.
        /// </summary>
        MessengerAPI.IMessengerContact contact;

        public WindowsMessengerContact(MessengerAPI.IMessengerContact contact) {
            if (contact == null) {
                throw new ArgumentNullException("contact");
            }
            this.contact = contact;
        }

        #region IMessengerContact Members

        /// <summary>
        /// The setter writes straight through to the COM contact.
        /// </summary>
        public bool Blocked {
            get { return contact.Blocked; }
            set { contact.Blocked = value; }
        }

        public bool CanPage {
            get { return contact.CanPage; }
        }

        public string FriendlyName {
            get { return contact.FriendlyName; }
        }

        public bool IsSelf {
            get { return contact.IsSelf; }
        }

        public string ServiceId {
            get { return contact.ServiceId; }
        }

        public string ServiceName {
            get { return contact.ServiceName; }
        }

        public string SigninName {
            get { return contact.SigninName; }
        }

        /// <summary>
        /// Cast to MISTATUS by number, then converted by ToMISTATUSW, the same path
        /// WindowsMessengerClass uses for status events.
        /// </summary>
        public MISTATUSW Status {
            get { return MSNMessengerService.ToMISTATUSW((MISTATUS)contact.Status); }
        }

        #endregion

        #region IMessengerContact Members


        /// <summary>
        /// Returns the object given to the constructor, so it is never null.
        /// </summary>
        public object ToObject() {
            return contact;
        }

        #endregion
    }
}

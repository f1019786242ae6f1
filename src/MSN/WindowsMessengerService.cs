/*
 * Wraps one COM messenger service, forwarding each read to it live and casting its status to
 * MISTATUS by number; Dispose releases the COM reference once.
 */
using System;
using System.Runtime.InteropServices;
using MessengerAPI;

namespace SyriFen.MSN {
    internal class WindowsMessengerService : IMessengerService {
        MessengerAPI.IMessengerService service;

        public WindowsMessengerService(MessengerAPI.IMessengerService service) {
            if (service == null) {
                throw new ArgumentNullException("service");
            }
            this.service = service;
        }

        #region IMessengerService Members

        public string MyFriendlyName {
            get { return service.MyFriendlyName; }
        }

        public string MySigninName {
            get { return service.MySigninName; }
        }

        public MISTATUS MyStatus {
            get { return (MISTATUS)service.MyStatus; }
        }

        public string ServiceId {
            get { return service.ServiceId; }
        }

        public string ServiceName {
            get { return service.ServiceName; }
        }


        /// <summary>
        /// Nulling the field after ReleaseComObject makes repeated Dispose calls do nothing; any
        /// property read after disposal throws NullReferenceException.
        /// </summary>
        public void Dispose() {
            if (service != null) {
                Marshal.ReleaseComObject(service);
                service = null;
            }
        }

        #endregion
    }
}

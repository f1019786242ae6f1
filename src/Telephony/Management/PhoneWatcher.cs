namespace SyriFen.Telephony.Management
{
    using System;
    using System.Collections.Generic;


    /// <summary>
    /// Watches phones for new calls and passes each call once to every call handler, including
    /// handlers added after the call came up (see QueryNewCallsSuggested). A handler that wants
    /// only the calls of the default phone gets no calls of the other phones.
    /// </summary>
    public class PhoneWatcher
    {
        private readonly IPhone defaultPhone;
        private readonly List<IPhone> phones = new List<IPhone>();
        private readonly List<ICallHandler> callHandlers = new List<ICallHandler>();
        /// <summary>
        /// The handlers each call has been passed to, until the call disconnects.
        /// </summary>
        private readonly Dictionary<ICall, List<ICallHandler>> knownCalls = new Dictionary<ICall, List<ICallHandler>>();

        /// <param name="defaultPhone">The phone of the user's default extension.</param>
        public PhoneWatcher(IPhone defaultPhone)
        {
            this.defaultPhone = defaultPhone;
        }

        public List<ICallHandler> CallHandlers
        {
            get { return callHandlers; }
        }

        public void AddPhoneToWatch(IPhone phone)
        {
            if (phone == null)
            {
                throw new ArgumentNullException("phone");
            }

            lock (phones)
            {
                if (phones.Contains(phone))
                {
                    return;
                }
                phones.Add(phone);
            }
            phone.Ringing += Phone_Ringing;
        }

        /// <summary>
        /// Passes the calls the watched phones already have to every handler that has not had them
        /// yet, such as calls that were up before the client started or before a handler was
        /// added.
        /// </summary>
        public void QueryNewCallsSuggested()
        {
            IPhone[] watched;
            lock (phones)
            {
                watched = phones.ToArray();
            }

            foreach (IPhone phone in watched)
            {
                foreach (ICall call in phone.GetActiveCalls())
                {
                    NewCall(phone, call);
                }
            }
        }

        private void Phone_Ringing(object sender, PhoneRingingEventArgs e)
        {
            if (e.Call != null)
            {
                NewCall((IPhone)sender, e.Call);
            }
        }

        private void NewCall(IPhone phone, ICall call)
        {
            bool isDefaultPhone = IsDefaultPhone(phone);

            ICallHandler[] handlers;
            lock (callHandlers)
            {
                handlers = callHandlers.ToArray();
            }

            List<ICallHandler> toTell = new List<ICallHandler>();
            lock (knownCalls)
            {
                List<ICallHandler> told;
                if (!knownCalls.TryGetValue(call, out told))
                {
                    told = new List<ICallHandler>();
                    knownCalls.Add(call, told);
                    call.Disconnected += Call_Disconnected;
                }

                foreach (ICallHandler handler in handlers)
                {
                    if ((handler.DefaultPhoneOnly && !isDefaultPhone) || told.Contains(handler))
                    {
                        continue;
                    }
                    told.Add(handler);
                    toTell.Add(handler);
                }
            }

            foreach (ICallHandler handler in toTell)
            {
                // One failing handler must not keep the call from the others.
                try
                {
                    handler.OnNewCall(call);
                }
                catch (Exception ex)
                {
                    SyriFen.Application.Log.LogError("PhoneWatcher", "Call handler " + handler.GetType().FullName + " failed on a new call", ex);
                }
            }
        }

        private bool IsDefaultPhone(IPhone phone)
        {
            if (defaultPhone == null)
            {
                return false;
            }
            return object.ReferenceEquals(phone, defaultPhone) || phone.Extension == defaultPhone.Extension;
        }

        private void Call_Disconnected(object sender, StatusChangeEventArgs e)
        {
            ICall call = (ICall)sender;
            call.Disconnected -= Call_Disconnected;
            lock (knownCalls)
            {
                knownCalls.Remove(call);
            }
        }
    }
}

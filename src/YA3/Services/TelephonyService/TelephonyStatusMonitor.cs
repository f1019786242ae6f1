using System;
using System.Collections;
using SyriFen.Framework;
using IMSNMessengerService = SyriFen.Presence.IMSNMessengerService;
using SyriFen.Telephony;
using SyriFen.Telephony.Management;

namespace SyriFen.YA3.Services.TelephonyService
{
    /// <summary>
    /// Shows the user as "on the phone" in MSN/Windows Messenger and Communicator while a call on
    /// the default phone is connected, and as online again once the last such call has ended. The
    /// messenger service changes only an online status to on the phone, and only on the phone back
    /// to online.
    /// </summary>
    public class TelephonyStatusMonitor : ICallHandler
    {
        private readonly ArrayList connectedCalls = new ArrayList();

        public bool DefaultPhoneOnly
        {
            get { return true; }
        }

        public void OnNewCall(ICall call)
        {
            call.Connected += new StatusChangeEventHandler(OnCallConnected);
            call.Disconnected += new StatusChangeEventHandler(OnCallDisconnected);
        }

        private void OnCallConnected(object sender, StatusChangeEventArgs args)
        {
            lock (this)
            {
                if (connectedCalls.Contains(sender))
                {
                    return;
                }
                connectedCalls.Add(sender);
                if (connectedCalls.Count == 1)
                {
                    SetOnThePhone(true);
                }
            }
        }

        private void OnCallDisconnected(object sender, StatusChangeEventArgs args)
        {
            ICall call = sender as ICall;
            if (call != null)
            {
                call.Connected -= new StatusChangeEventHandler(OnCallConnected);
                call.Disconnected -= new StatusChangeEventHandler(OnCallDisconnected);
            }

            lock (this)
            {
                if (!connectedCalls.Contains(sender))
                {
                    return;
                }
                connectedCalls.Remove(sender);
                if (connectedCalls.Count == 0)
                {
                    SetOnThePhone(false);
                }
            }
        }

        private static void SetOnThePhone(bool onThePhone)
        {
            IMSNMessengerService messengerService =
                App.ServiceRegistry.Lookup("SyriFen.MSN.MSNMessengerService") as IMSNMessengerService;
            if (messengerService == null)
            {
                return;
            }

            messengerService.SetMsnOnThePhoneStatus(onThePhone);
            messengerService.SetLcsOnThePhoneStatus(onThePhone);
        }
    }
}

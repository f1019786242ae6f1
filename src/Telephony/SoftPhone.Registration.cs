using System;
using System.Runtime.InteropServices;

using SyriFen.Application;
using SyriFen.Networking;

using WAVEAndSoftphoneLib;

namespace SyriFen.Telephony
{
    /// <summary>
    /// Creating the softphone component, registering it with the switch and releasing it again.
    /// </summary>
	public partial class SoftPhone
	{
        /// <summary>
        /// Creates the softphone component, hooks its events and registers the extension with the
        /// switch from the adapter the computer uses to reach the switch. The registration is
        /// reported later through softphone_OnPhoneState.
        /// </summary>
        private void Restart()
        {
            bestAdapterIP = Adapter.GetClientIPAddress(switchIP);

            softphone = new SoftphoneClass();
            softphone.OnPhoneState += new _ISoftphoneEvents_OnPhoneStateEventHandler(softphone_OnPhoneState);
            softphone.OnPhoneDTMFDigit += new _ISoftphoneEvents_OnPhoneDTMFDigitEventHandler(softphone_OnPhoneDTMFDigit);
            softphone.OnMediaRXOpen += new _ISoftphoneEvents_OnMediaRXOpenEventHandler(softphone_OnMediaRXOpen);
            softphone.OnMediaRxClose += new _ISoftphoneEvents_OnMediaRxCloseEventHandler(softphone_OnMediaRxClose);
            softphone.OnMediaTxOpen += new _ISoftphoneEvents_OnMediaTxOpenEventHandler(softphone_OnMediaTxOpen);
            softphone.OnMediaTxClose += new _ISoftphoneEvents_OnMediaTxCloseEventHandler(softphone_OnMediaTxClose);

            Log.LogInfo("MiTAITelephonyService", "Registering softphone " + sPExtension + " with " + switchIP + " from " + bestAdapterIP);
            softphone.Register(switchIP, bestAdapterIP, sPExtension, registrationCode, string.Empty);

            stopped = false;
        }

        /// <summary>
        /// Deregisters the softphone from the switch, then unhooks and releases the component.
        /// </summary>
        internal void Shutdown()
        {
            if (softphone == null) return;

            try
            {
                softphone.Deregister();

                softphone.OnPhoneState -= new _ISoftphoneEvents_OnPhoneStateEventHandler(softphone_OnPhoneState);
                softphone.OnPhoneDTMFDigit -= new _ISoftphoneEvents_OnPhoneDTMFDigitEventHandler(softphone_OnPhoneDTMFDigit);
                softphone.OnMediaRXOpen -= new _ISoftphoneEvents_OnMediaRXOpenEventHandler(softphone_OnMediaRXOpen);
                softphone.OnMediaRxClose -= new _ISoftphoneEvents_OnMediaRxCloseEventHandler(softphone_OnMediaRxClose);
                softphone.OnMediaTxOpen -= new _ISoftphoneEvents_OnMediaTxOpenEventHandler(softphone_OnMediaTxOpen);
                softphone.OnMediaTxClose -= new _ISoftphoneEvents_OnMediaTxCloseEventHandler(softphone_OnMediaTxClose);
            }
            finally
            {
                Marshal.ReleaseComObject(softphone);
                softphone = null;
            }
        }

        private partial class TWGatewayRegisterer
        {
            /// <summary>
            /// Registers the DN with the teleworker gateway from the adapter the computer uses to
            /// reach it, so the gateway learns this computer's address, then deregisters again.
            /// </summary>
            /// <returns>true when the gateway accepted the registration.</returns>
            public bool Register(string gatewayIP, string spDN, string regCode)
            {
                string adapterIP = Adapter.GetClientIPAddress(gatewayIP);

                softphone = new SoftphoneClass();
                try
                {
                    softphone.OnPhoneState += new _ISoftphoneEvents_OnPhoneStateEventHandler(softphone_OnPhoneState);
                    softphone.Register(gatewayIP, adapterIP, spDN, regCode, string.Empty);

                    registerEvent.WaitOne();

                    softphone.OnPhoneState -= new _ISoftphoneEvents_OnPhoneStateEventHandler(softphone_OnPhoneState);
                    softphone.Deregister();
                }
                finally
                {
                    Marshal.ReleaseComObject(softphone);
                    softphone = null;
                    registerEvent.Close();
                }

                Log.LogInfo("MiTAITelephonyService", "Teleworker gateway " + gatewayIP + " registration of " + spDN + ": " + status);
                return status == Telephony.SoftphoneStatus.Connected;
            }
        }
	}
}

using System;
using System.Collections.Specialized;
using System.Configuration;

using SyriFen.Application;
using SyriFen.Library;
using SyriFen.ElderixSoftphone;

using WAVEAndSoftphoneLib;

namespace SyriFen.Telephony
{
    /// <summary>
    /// The class that contains the implementation details of the Softphone. 
    /// Create an instance of the Softphone class using the CreateSoftPhone static method.
    /// All other methods are available though the ISoftPhone interface implemented by this class.
    /// </summary>
	public partial class SoftPhone : ISoftPhone
	{
		#region Private Member Variables ****************************
		/// <summary>
		/// Phone state codes passed to softphone_OnPhoneState; any other value maps to Unknown.
		/// </summary>
		private const int							PhoneStateDisconnected = 0;
		private const int							PhoneStateConnected = 1;
		private const int							PhoneStateReconnecting = 3;
		private const int							PhoneStateTimedout = 4;

		private Softphone							softphone;
		private SoftphoneStatus						status;
		private string								bestAdapterIP;
		private string								switchIP;
		private string								sPExtension;
		private string							    registrationCode = string.Empty;
        /// <summary>
        /// Starts true, so Stop does nothing until the phone has been started.
        /// </summary>
        private bool                                stopped = true;
		private System.Threading.ManualResetEvent	connectedEvent;
		private static SoftPhone					instance;
		#endregion private member variables

		#region constructors *****************************************
		/// <summary>
		/// Initializes a new instance of the <see cref="SoftPhone"/> class.
		/// </summary>
		/// <param name="tspParams">Parameters for the TSP.</param>
		public SoftPhone(TspParams tspParams)
		{
			Initialize(tspParams);
		}
		#endregion constructors

		#region public methods *****************************************

		/// <summary>
		/// Creates the soft phone.
		/// </summary>
		/// <remarks>This method can be called only once.</remarks>
		/// <param name="tspParams">The TSP params.</param>
		/// <returns></returns>
		internal static SoftPhone CreateSoftPhone(TspParams tspParams)
		{
			if (instance != null)
			{
				throw new InvalidOperationException("An instance of softphone already exists.");
			}

			instance = new SoftPhone(tspParams);

			return instance;
		}


        /// <summary>
        /// Initializes the specified TSP params.
        /// </summary>
        /// <param name="tspParams">The TSP params.</param>
		private void Initialize(TspParams tspParams)
		{
            switchIP = tspParams.SwitchIP;
            sPExtension = tspParams.SPExtension;
            registrationCode = tspParams.RegistrationCode;
            
            Restart();

		}

        /// <summary>
        /// Gets the Elderix QoS option. This can be used to overcome VPN issues.
        /// </summary>
        /// <returns></returns>
        private static string GetQoSOption()
        {
            string responseBit;

            NameValueCollection config = ConfigurationManager.GetSection("TelephonyServiceSettings") as NameValueCollection;
            if (config != null && config["QoSOption"] != null)
            {
                responseBit = config["QoSOption"];
            }
            else
            {
                responseBit = "0";
            }

            return responseBit;
        }

        /// <summary>
        /// Stops this instance of the soft phone.
        /// </summary>
        public void Stop()
        {
            // Validate state
            if (stopped) return;

            try
            {
                // Persist WAVE settings for restoration once stopped
                string speakerDevice = SoundFactory.SoundInstance.GetCurrentDevice(SoundDevice.Output);
                string microphoneDevice = SoundFactory.SoundInstance.GetCurrentDevice(SoundDevice.Input);
                string ringerDevice = SoundFactory.SoundInstance.GetCurrentDevice(SoundDevice.Alert);
                bool muted = SoundFactory.SoundInstance.Muted;
                bool speakerOn = SoundFactory.SoundInstance.SpeakerOn;
                int speakerVolume = SoundFactory.SoundInstance.SpeakerVolume;

                // Shutdown handles
                Shutdown();
                SoundFactory.SoundInstance.Shutdown();

                // Stop wave
                ProcessShutdownSynchronizer pss = new ProcessShutdownSynchronizer("wave", "Meltafen.Wave.Exe.SharedMem");
                pss.ShutDownAndWait();  

                SoundFactory.Restart();

                // Restore the following audio settings if we were restarting
                try { SoundFactory.SoundInstance.SetWaveDevice(SoundDevice.Output, speakerDevice); }
                catch { }
                try { SoundFactory.SoundInstance.SetWaveDevice(SoundDevice.Input, microphoneDevice); }
                catch { }
                try { SoundFactory.SoundInstance.SetWaveDevice(SoundDevice.Alert, ringerDevice); }
                catch { }

                // Restore on/off settings for bridges
                try
                {
                    SoundFactory.SoundInstance.Muted = muted;
                    SoundFactory.SoundInstance.SpeakerOn = speakerOn;
                    SoundFactory.SoundInstance.SpeakerVolume = speakerVolume;
                }
                catch { }

                // Set only when the whole shutdown succeeds; after a failure stopped stays false,
                // so a later Stop tries again.
                stopped = true;
            }
            catch (Exception e)
            {
                Log.LogError("MiTAITelephonyService", "Failed to stop softphone", e);
                throw;
            }
        }

        /// <summary>
        /// Re-registers the soft phone.
        /// </summary>
        /// <returns></returns>
		public bool ReRegister()
		{
            try
            {
                // Ensure we're shutdown
                if (!stopped) Stop();

                // Setup control variables
                connectedEvent = new System.Threading.ManualResetEvent(false);

                // Restart
                Restart();

                // And wait until connected, disconnected or timed out before continuing
                connectedEvent.WaitOne();
                connectedEvent.Close();
                connectedEvent = null;

                return this.status == Telephony.SoftphoneStatus.Connected;
            }
            catch (Exception e)
            {
                Log.LogError("MiTAITelephonyService", "Failed to re-register softphone", e);
            }

            return false;
		}

		#endregion public methods

		#region Event Handlers *****************************************
		private void softphone_OnMediaTxClose()
		{
			if (MediaTxClose != null)
			{
				Events.FireAsync(MediaTxClose, 
										   new object[] { this, EventArgs.Empty });
			}
		}
  
		private void softphone_OnMediaTxOpen()
		{
			if (MediaTxOpen != null)
			{
				Events.FireAsync(MediaTxOpen,
										   new object[] { this, EventArgs.Empty });
			}
		}
        
		private void softphone_OnMediaRxClose()
		{
			if (MediaRxClose != null)
			{
				Events.FireAsync(MediaRxClose, 
										   new object[] { this, EventArgs.Empty });
			}
		}

		private void softphone_OnMediaRXOpen()
		{
			if (MediaRxOpen != null)
			{
				Events.FireAsync(MediaRxOpen,
										   new object[] { this, EventArgs.Empty });
			}
		}

		private void softphone_OnPhoneDTMFDigit(string digit)
		{
			if (DTMFDigit != null)
			{
				Events.FireAsync(DTMFDigit,
										   new object[] { this, new DTMFDigitEventArgs(digit) });
			}
		}

		/// <summary>
		/// Maps the native state code to SoftphoneStatus; Connected, Disconnected and Timedout also
		/// release a ReRegister call that is waiting.
		/// </summary>
		private void softphone_OnPhoneState(int status)
		{
			switch (status)
			{
				case PhoneStateDisconnected:
                    this.status = Telephony.SoftphoneStatus.Closed;

					if (connectedEvent != null)
					{
						connectedEvent.Set();
					}
					break;

				case PhoneStateConnected:
					this.status = Telephony.SoftphoneStatus.Connected;

					if (connectedEvent != null)
					{
						connectedEvent.Set();
					}

					break;

				case PhoneStateReconnecting:
					this.status = Telephony.SoftphoneStatus.Reconnecting;
					break;

				case PhoneStateTimedout:
					this.status = Telephony.SoftphoneStatus.Timedout;

					if (connectedEvent != null)
					{
						connectedEvent.Set();
					}
					break;

				default:
					this.status = Telephony.SoftphoneStatus.Unknown;
					break;
			}

			Log.LogInfo("MiTAITelephonyService", "Softphone has changed status. Status=" + this.status);

			if (SoftphoneStatusChanged != null)
			{
				Events.FireAsync(SoftphoneStatusChanged, 
										   new object[] { this, new SoftphoneStatusChangedEventArgs(this.status) });
			}
		}
		#endregion Event Handlers

		#region Public Properties ***************************************
		public SoftphoneStatus SoftphoneStatus
		{
			get { return this.status; }
		}

		public string Extension
		{
			get { return this.sPExtension; }
		}

		public string SwitchIP
		{
			get { return this.switchIP; }
		}

		public string BestAdapterIP
		{
			get { return this.bestAdapterIP; }
		}

		#endregion Public Properties


		#region Public Events

		public event SoftphoneStatusChangedEventHandler SoftphoneStatusChanged;
		public event DTMFDigitEventHandler DTMFDigit;
		public event EventHandler MediaRxOpen;
		public event EventHandler MediaRxClose;
		public event EventHandler MediaTxOpen;
		public event EventHandler MediaTxClose;
		#endregion Public Events

        #region ISoftphone Members

        /// <summary>
        /// Puts the phone on hook.
        /// </summary>
        public void OnHook()
        {
            if (softphone == null)
            {
                throw new InvalidOperationException("softphone is not operational");
            }

            softphone.OnHook();
        }

        /// <summary>
        /// Takes the phone off hook.
        /// </summary>
        public void OffHook()
        {
            if (softphone == null)
            {
                throw new InvalidOperationException("softphone is not operational");
            }

            softphone.OffHook();
        }

        /// <summary>
        /// Sends the DTMF.
        /// </summary>
        /// <param name="dtmfDigits">The DTMF digits.</param>
        public void SendDTMF(string dtmfDigits)
        {
            if (softphone == null)
            {
                throw new InvalidOperationException("softphone is not operational");
            }

            softphone.SendDTMF(dtmfDigits);
        }


        #endregion

        /// <summary>
        ///Registers the MAC address with TW  gatewat.
        /// </summary>
        /// <param name="gatewayIP">The gateway IP.</param>
        /// <param name="spDN">The SP DN.</param>
        /// <returns></returns>
        public static bool RegisterMACAddressWithTWGateway(string gatewayIP, string spDN, string regCode)
        {
            TWGatewayRegisterer twgr = new TWGatewayRegisterer();
            return twgr.Register(gatewayIP, spDN, regCode);
        }

        #region TWGatewayRegisterer

        private partial class TWGatewayRegisterer
        {
            private WAVEAndSoftphoneLib.Softphone softphone;

            private readonly System.Threading.ManualResetEvent registerEvent;
            private SoftphoneStatus status;

            public TWGatewayRegisterer()
            {
                registerEvent = new System.Threading.ManualResetEvent(false);
            }
            
            /// <summary>
            /// Any state change releases the wait, but only Connected marks the registration as
            /// done.
            /// </summary>
            private void softphone_OnPhoneState(int status)
            {
                if (status == PhoneStateConnected)
                {
                    this.status = Telephony.SoftphoneStatus.Connected;
                }

                registerEvent.Set();
            }
        }

        #endregion TWGatewayRegisterer
    }
}

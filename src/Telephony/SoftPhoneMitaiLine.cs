using System;

using SyriFen.ElderixSoftphone;
using SyriFen.Telephony.MiTai;

namespace SyriFen.Telephony
{
	/// <summary>
    /// Represents a telephone line, with the ability to make and receive calls, etc.
	/// </summary>
	public class SoftPhoneMitaiLine : MitaiLine
	{
		#region class private variables ******************************

        readonly ISound sound;
		ISoftPhone softPhone;
        private readonly TelephonyDeviceParameters deviceParameters;
        #endregion class private variables
        #region constructors/destructors *****************************

		/// <summary>
		/// Initializes a new instance of the <see cref="SoftPhoneMitaiLine"/> class.
		/// </summary>
		/// <param name="lineNum">The line num.</param>
		/// <param name="mitai">The mitai.</param>
		/// <param name="lcp">The LCP.</param>
		/// <param name="primeDN">The prime DN.</param>
		/// <param name="device">The device.</param>
		/// <param name="deviceParameters">The device parameters.</param>
		/// <param name="softPhone">The soft phone.</param>
		/// <param name="sound">The sound.</param>
		public SoftPhoneMitaiLine(int lineNum, IMiTAIdotNETLite mitai, LineCreateParams lcp, string primeDN, IDevice device, TelephonyDeviceParameters deviceParameters, ISoftPhone softPhone, ISound sound) : base(lineNum, mitai, lcp, primeDN, device)
		{
			this.sound = sound;
			this.softPhone = softPhone;
			this.deviceParameters = deviceParameters;
		}

		#endregion constructors/destructors

        #region protected members *************************************


        /// <summary>
        /// Called when [ext in use].
        /// </summary>
		protected override void HandleExtInUse()
		{
			base.HandleExtInUse();
			
			if (this.Call != null)
		    {
				((SoftPhoneMitaiCall)Call).StopPlayingSound();
		    }
		}

        /// <summary>
        /// Handles the out of service.
        /// </summary>
		protected override void HandleOutOfService()
		{
			base.HandleOutOfService();
			
			if (Call != null)
			{
				((SoftPhoneMitaiCall)Call).StopPlayingSound();
			}
		}

        /// <summary>
        /// Creates the call core.
        /// </summary>
        /// <returns></returns>
        protected override ICall CreateCallCore()
		{
			//
			// If we don't have a soft phone, get it from the parent switch
			//
			if (softPhone == null)
			{
                ISwitch parentSwitch = TelephonyService.Instance.GetSwitch(this.SwitchIP);
				softPhone = parentSwitch.SoftPhone;

				if (softPhone == null)
				{
					throw new ApplicationException("Softphone not initialized yet");
				}
			}

			// The line is registered while its softphone is registered (Connected) with the switch;
			// otherwise it is set to OutOfService before the call is created.
			if (softPhone.SoftphoneStatus != SoftphoneStatus.Connected)
            {
                State = MitaiLineState.OutOfService;
            }

			return new SoftPhoneMitaiCall(LineNumber, Mitai, Monitor, Extension, this, Device, deviceParameters, softPhone, this.sound);
		}


        #endregion protected members
    }
}

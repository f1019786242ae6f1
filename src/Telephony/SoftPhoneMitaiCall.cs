/*
 * Extends a MiTAI call for a softphone device by playing local tones, such as ringing, ringback
 * and busy, through the sound object as call events arrive. It also starts and stops the voice
 * path when the softphone opens or closes its media channels. The tone flags and the ringing-line
 * id are static and guarded by the static sync object, so all instances share one tone at a time.
 * Each event override calls the base first and then starts or stops that shared tone. The
 * constructor hooks the softphone events and Dispose unhooks them.
 */
namespace SyriFen.Telephony
{
	using System;

	using SyriFen.Library;
	using SyriFen.ElderixSoftphone;
	using SyriFen.Framework;
    using SyriFen.Application;
    using SyriFen.Telephony.MiTai;
    using SyriFen.YA3;
    using SyriFen.Text;
    using ToneType = SyriFen.YA3.ToneHelper.ToneType;
	
	public class SoftPhoneMitaiCall : MitaiCall
	{
		internal static object		sync = new object();
		/// <summary>
		/// Holds the number of the line that started ringing, and -1 when none is ringing.
		/// fireCallReceived sets it, and StopPlayingSound and StopOutputDevice reset it to -1.
		/// </summary>
		internal static int			lineIdPlayingOffering = -1;

		/// <summary>
		/// True while some instance has started a tone. Starting tones checks it so a second line
		/// does not start over the first.
		/// </summary>
		protected static bool		playingSound = false;
        /// <summary>
        /// Set when fireCallReceived plays ringback for a call in CASetup. fireCallDelivered uses
        /// it to stop that ringback and start its own.
        /// </summary>
        protected static bool       playingCallMeBack = false;

		private readonly string		tonesRoot;
		private readonly TelephonyDeviceParameters deviceParameters;
		private readonly ISoftPhone	softPhone;
		protected readonly ISound	sound;
		private IDevice				device;
		private readonly ToneHelper toneHelper = new ToneHelper();


		/// <summary>
		/// The country is set before any tone is looked up. The softphone hook comes last, so its
		/// handlers never see unset fields.
		/// </summary>
		public SoftPhoneMitaiCall(int lineNum, IMiTAIdotNETLite mtai, int hMon, string dn, MitaiLine line, IDevice device, TelephonyDeviceParameters deviceParameters, ISoftPhone softPhone, ISound sound)			
			: base(lineNum, mtai, hMon, dn, line)
		{
            this.deviceParameters = deviceParameters;
            this.softPhone = softPhone;
			this.toneHelper.SetCountry(this.deviceParameters.CountryTonesID);

			this.tonesRoot = this.deviceParameters.TonesRoot;
			
			this.sound = sound;
			this.Device = device;

			HookToSoftPhone();
		}
		
		
		private IDevice Device
		{
			get
			{
				return this.device;
			}
			
			set
			{
				device = value;
			}
		}


        public override bool CanDial
        {
            get
            {
                // Dialling is refused while the softphone is anywhere but idle on hook, whatever
                // the base would allow.
                if (this.softPhone.SoftphoneStatus != SoftphoneStatus.IdleOnHook)
                {
                    return false;
                }
                else
                {
                    return base.CanDial;
                }
            }
        }

		/// <summary>
		/// Failures from SendDTMF are logged and swallowed, so the caller still sees the pause. The
		/// call is padded to at least 250 ms; for example, if SendDTMF returns after 40 ms, the
		/// thread sleeps 210 ms.
		/// </summary>
		public override void GenerateDigits(string digits, int duration)
		{
			DateTime start = DateTime.Now;
		   
			try
			{
				softPhone.SendDTMF(digits); // will throw an exception if DTMF is in progress
			}
			catch (Exception ex)
			{
				Log.LogError("MiTAITelephonyService", "Error generating digits", ex);
			}

			TimeSpan elapsed = DateTime.Now - start;
			if (elapsed.Milliseconds < 250)
			{
				System.Threading.Thread.Sleep(250 - elapsed.Milliseconds); // so that successive calls to this runs slower than it should
			}
		}

		/// <summary>
		/// The base hangup runs first, then the softphone is put on hook.
		/// </summary>
		public override void Hangup()
		{
			base.Hangup();
			
			softPhone.OnHook();
		}


		#region ICall Members

		internal override void ForceCallDisconnected()
		{
			base.ForceCallDisconnected();
			StopPlayingSound();
		}

		#endregion

		#region event handling etc

		protected override void fireCallCleared()
		{
			base.fireCallCleared();
			StopPlayingSound();
		}

		protected override void fireCallEstablished()
		{
			base.fireCallEstablished();
			StopPlayingSound();
		}

		protected override void fireCallConferenced()
		{
			base.fireCallConferenced();
			StopPlayingSound();
		}

		/// <summary>
		/// Only the first offering line may ring, and only while every other line is idle, held or
		/// disconnected. The flags are set even when the device is inactive, so no later line
		/// starts a ring until they are cleared. Under do-not-disturb, only a call in CASetup still
		/// sounds, and it plays ringback. Otherwise the offering tone under tonesRoot is used,
		/// unless the ringtone service has a non-empty file for this Extension.
		/// </summary>
		protected override void fireCallReceived()
		{
			base.fireCallReceived();

			lock (sync)
			{
				if (lineIdPlayingOffering == -1)
				{
					// check that all other lines are idle or held
					if (AllOtherLinesIdleOrHold())
					{
						playingSound = true;
						lineIdPlayingOffering = this.line.LineNumber;
						if (this.Device.IsActive)
						{
							if (!this.Device.DND || this.ActiveCall.StatusDetail== LineStatusDetail.CASetup)
							{
                                // we still want to play callmeback even if in dnd format
                                if (this.ActiveCall != null && this.ActiveCall.StatusDetail == LineStatusDetail.CASetup)
                                {
                                    // Ringback goes to both the output and the phone device, and
                                    // playingCallMeBack records it so a later delivered event can
                                    // replace it.
                                    this.sound.WavePlaySound(SoundDevice.Output, tonesRoot + toneHelper.GetTone(ToneType.RingBack), true);
                                    this.sound.WavePlaySound(SoundDevice.Phone, tonesRoot + toneHelper.GetTone(ToneType.RingBack), true);
                                    playingCallMeBack = true;
                                }
                                else
                                {
                                    string ringTone = tonesRoot + toneHelper.GetTone(ToneType.Offering);

                                    if (RingtoneService.Instance != null)
                                    {
                                        Ringtone ringtone = RingtoneService.Instance.GetAssociatedRingtone(Extension);
                                        if (ringtone != null && ringtone.FilePath.Length > 0)
                                        {
                                            ringTone = ringtone.FilePath;
                                        }
                                    }

                                    this.sound.WavePlaySound(SoundDevice.Output, ringTone, true);
                                    this.sound.WavePlaySound(SoundDevice.Phone, ringTone, true);
                                }
							}
						}
					}
				}
			}
		}

		/// <summary>
		/// Ringback is played only when the first party's number counts as internal, and only on
		/// the output device. It replaces a CASetup ringback, but does not override any other tone
		/// already playing.
		/// </summary>
		protected override void fireCallDelivered()
		{
			base.fireCallDelivered();

			lock (sync)
			{
				bool isInternal = false;

				// With no parties, isInternal stays false and no tone is played.
				if (this.ActiveCall.Parties.Length > 0)
				{
					isInternal = IsInternalNumber(this.ActiveCall.Parties[0].Number);
				}

				if (isInternal)   // doesn't take telephone or PSTN notifications
				{
					if (!playingSound || playingCallMeBack)
					{
                        if (playingCallMeBack)
                        {
                            this.sound.WaveStopPlayingSound(SoundDevice.Output);
                            this.sound.WaveStopPlayingSound(SoundDevice.Phone);
                            playingCallMeBack = false;
                        }

						playingSound = true;
						if (this.Device.IsActive)
						{
							this.sound.WavePlaySound(SoundDevice.Output, tonesRoot + toneHelper.GetTone(ToneType.RingBack), true);
						}
					}
				}
			}
		}

		/// <summary>
		/// A failure with any detail other than NormalClearing or None plays busy tone if nothing
		/// else is sounding. NormalClearing and None stop the tone instead.
		/// </summary>
		protected override void fireFailed()
		{
			base.fireFailed();

			lock (sync)
			{
				// campaign dials invalid numbers and we do get a failed event, so to ignore those ...
				if (this.ActiveCall.StatusDetail != LineStatusDetail.NormalClearing && this.ActiveCall.StatusDetail != LineStatusDetail.None)
				{
					if (!playingSound)
					{
						playingSound = true;
						if (this.Device.IsActive)
						{
							this.sound.WavePlaySound(SoundDevice.Output, tonesRoot + toneHelper.GetTone(ToneType.BusyTone), true);
						}
					}
				}
				else if (this.ActiveCall.StatusDetail == LineStatusDetail.NormalClearing  || this.ActiveCall.StatusDetail == LineStatusDetail.None)
				{
					this.StopOutputDevice();
				}
			}
		}

		/// <summary>
		/// Taking a call off hold silences any tone still playing.
		/// </summary>
		protected override void fireCallRetrieved()
		{
			base.fireCallRetrieved();

			this.StopOutputDevice();
		}

		/// <summary>
		/// Unlike StopPlayingSound, this leaves playingCallMeBack untouched and always stops both
		/// devices when the device is active.
		/// </summary>
		private void StopOutputDevice()
		{
			lock (sync)
			{
				// The headset is stopped with the speaker, as the ring of fireCallReceived plays on
				// both and clearing playingSound makes a later StopPlayingSound skip it.
				if (playingSound)
				{
					playingSound = false;
					if (this.Device.IsActive)
					{
						this.sound.WaveStopPlayingSound(SoundDevice.Output);
						this.sound.WaveStopPlayingSound(SoundDevice.Phone);
					}

					lineIdPlayingOffering = -1;
				}
			}
		}

		protected override void fireCallTransferred()
		{
			base.fireCallTransferred();
			StopPlayingSound();
		}

		/// <summary>
		/// A number counts as internal when what StringTools.ExtractNumber returns is no longer
		/// than InternalExtensionLength. With length 4, "2001" is internal but "6135551234" is not.
		/// </summary>
		private bool IsInternalNumber(string number)
		{
            int internalExtensionLength = this.deviceParameters.InternalExtensionLength;
			string digits = StringTools.ExtractNumber(number);
			return (digits.Length <= internalExtensionLength);
		}

		/// <summary>
		/// Lines with no call count as free. Any other status than Disconnected, Idle or HoldLine
		/// on another line blocks ringing.
		/// </summary>
		private bool AllOtherLinesIdleOrHold()
		{
			foreach (IMitaiLine mtLine in this.Device.GetMitaiLines())
			{
				if (mtLine.LineNumber != this.line.LineNumber)
				{
					ICall call = mtLine.Call;
					if (call != null &&
							call.CallData.Status != LineStatus.Disconnected &&
							call.CallData.Status != LineStatus.Idle && 
							call.CallData.Status != LineStatus.HoldLine)
						return false;
				}
			}
			return true;
		}
		
		
		/// <summary>
		/// Stops the voice path first, then any tone.
		/// </summary>
		public void StopAllSounds()
		{
            sound.StopVoicePath();
            StopPlayingSound();
		}


        /// <summary>
        /// Does nothing unless a tone is flagged. playingCallMeBack is cleared only when the device
        /// is active.
        /// </summary>
        internal void StopPlayingSound()
        {
            lock (sync)
            {
                if (playingSound)
                {
                    playingSound = false;
                    if (this.Device.IsActive)
                    {
                        playingCallMeBack = false;
                        this.sound.WaveStopPlayingSound(SoundDevice.Output);
                        this.sound.WaveStopPlayingSound(SoundDevice.Phone);
                    }

                    lineIdPlayingOffering = -1;
                }
            }
        }
		
		/// <summary>
		/// Receive and transmit open share one handler, and so do the two closes. The
		/// VoicePathStarted checks make the second event of each pair a no-op.
		/// </summary>
		private void HookToSoftPhone()
		{
            softPhone.MediaRxOpen += new EventHandler(sp_MediaTxOpen);
            softPhone.MediaTxOpen += new EventHandler(sp_MediaTxOpen);

            softPhone.MediaRxClose += new EventHandler(sp_MediaTxClose);
			softPhone.MediaTxClose += new EventHandler(sp_MediaTxClose);
		}

		private void sp_MediaTxClose(object sender, EventArgs e)
		{
			if (this.sound.VoicePathStarted)
			{
            	this.sound.StopVoicePath();
			}
		}

		/// <summary>
		/// The ring or ringback is stopped before the voice path starts, so the tone does not keep
		/// sounding over the call audio.
		/// </summary>
		private void sp_MediaTxOpen(object sender, EventArgs e)
		{
			if (!this.sound.VoicePathStarted)
			{
				StopPlayingSound();
                this.sound.StartVoicePath();
			}
		}

		#endregion

		
		/// <summary>
		/// New delegates with the same target and method compare equal, so these removals detach
		/// the handlers added in HookToSoftPhone.
		/// </summary>
		public override void Dispose()
		{
			this.softPhone.MediaRxOpen -= new EventHandler(sp_MediaTxOpen);
			this.softPhone.MediaTxOpen -= new EventHandler(sp_MediaTxOpen);

			this.softPhone.MediaRxClose -= new EventHandler(sp_MediaTxClose);
			this.softPhone.MediaTxClose -= new EventHandler(sp_MediaTxClose);

			base.Dispose ();
		}
	}
}

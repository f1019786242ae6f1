/*
 * Wraps a COM wave/softphone object as a lazily created singleton ISound, keeping cached
 * device-name lists, speaker and microphone state, recording state and the sound currently being
 * played. Restart builds the COM objects, fills the input and output name arrays, derives the
 * alert list as the output list plus an empty-device sentinel, and starts a background watcher
 * thread. The watcher polls the COM device lists every second under the same lock most members
 * take, raises DeviceChanged with the differences, and rebuilds the COM object and reapplies the
 * remembered devices if a poll throws. Alert and Output sounds play through irrKlang engines, one
 * per device name, on the main UI thread, while Phone sounds go through the COM object.
 */
using System;
using System.Runtime.InteropServices;
using WAVEAndSoftphoneLib;
using IrrKlang;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Threading;
using SyriFen.Library;
using SyriFen.Framework;

namespace SyriFen.ElderixSoftphone
{
	/// <summary>
	/// This class provides a C# wrapper to the COM library WaveAndSoftphoneLib-1.0.
	/// Note: this is a the true Singleton pattern, NOT just a static class.
	/// </summary>
	public class Sound : ISound
	{
		/// <summary>
		/// Sentinel appended as the last entry of the alert list; selecting it for Alert disables
		/// alert playback instead of choosing a device.
		/// </summary>
		private const string emptyDeviceName = "rs_none";
		private static Sound instance = null;
		/// <summary>
		/// Name treated as "whatever the system default is": IsDeviceAvailable maps it to
		/// AreAnyDevicesAvailable, and it is passed unchanged to setDeviceByName.
		/// </summary>
		public static readonly string defaultDeviceName = "System Default";
		public static readonly string defaultDeviceNameTag = "systemdefault";
		public event DeviceChangeEventHandler DeviceChanged;
		/// <summary>
		/// Hands the event to Library.Events.FireAsync, so the watcher thread that calls this does
		/// not wait for handlers.
		/// </summary>
		protected virtual void OnDeviceChange(DeviceChangeEventArgs args)
		{
			if (DeviceChanged != null)
				Library.Events.FireAsync(DeviceChanged, new object[] { args });
		}
		string ISound.DefaultDevice { get { return defaultDeviceName; } }
		string ISound.EmptyDeviceName { get { return emptyDeviceName; } }

		private void StartDeviceWatcher()
		{
			// The watcher copies the UI thread's culture settings, and IsBackground keeps it from
			// holding the process open at exit.
			deviceWatcherThread =
				new Thread(CheckDevicesAvaliability);
			deviceWatcherThread.CurrentCulture = SyriFen.Framework.App.MainUIThread.CurrentCulture;
			deviceWatcherThread.CurrentUICulture = SyriFen.Framework.App.MainUIThread.CurrentUICulture;
			deviceWatcherThread.IsBackground = true;
			deviceWatcherThread.Start();
		}

		/// <summary>
		/// With getAdded true, returns names in newDevices that are absent from oldDevices; with
		/// false, names in oldDevices absent from newDevices. Example: old {A,B}, new {B,C} gives
		/// {C} for added and {A} for removed. Matching is exact string equality, and a name
		/// repeated in the list being scanned is reported once per occurrence.
		/// </summary>
		private ArrayList GetDevicesChanged(string[] oldDevices, string[] newDevices, bool getAdded)
		{
			string[] bigList = getAdded ? newDevices : oldDevices;
			string[] littleList = getAdded ? oldDevices : newDevices;
			ArrayList changedDevices = new ArrayList();
			foreach (string device in bigList)
			{
				bool isFound = false;
				foreach (string device2 in littleList)
				{
					if (device == device2)
					{
						isFound = true;
						break;
					}
				}
				if (!isFound)
					changedDevices.Add(device);
			}
			return changedDevices;
		}

		/// <summary>
		/// Runs for the thread's lifetime: poll, diff, publish, sleep one second, and on any other
		/// exception rebuild the COM object and continue.
		/// </summary>
		private void CheckDevicesAvaliability()
		{
			try
			{
				while (true)
				{
					try
					{
						// Holding the lock keeps the device arrays, recent* names and the COM
						// object consistent with the other members while they are replaced.
						lock (this)
						{
						IHxVARIANTCollection coll = wave.getDeviceNames((int)SoundDevice.Input) as IHxVARIANTCollection;
						string[] newInput = CollectionToStringArray(coll);

						coll = wave.getDeviceNames((int)SoundDevice.Output) as IHxVARIANTCollection;
						string[] newOutput = CollectionToStringArray(coll);

						// Diffs are computed against the arrays from the previous poll or from
						// Restart, so each change is reported once.
						ArrayList addedInput = GetDevicesChanged(inputDevices, newInput, true);
						ArrayList removedInput = GetDevicesChanged(inputDevices, newInput, false);

						ArrayList addedOutput = GetDevicesChanged(outputDevices, newOutput, true);
						ArrayList removedOutput = GetDevicesChanged(outputDevices, newOutput, false);
						// The alert list is derived from the output list, so alert changes are
						// exactly the output changes.
						ArrayList addedAlert = addedOutput;
						ArrayList removedAlert = removedOutput;

						ArrayList arrChanges = new ArrayList();

						foreach (string newVal in removedInput)
							arrChanges.Add(new DeviceChangeArg(SoundDevice.Input, ChangeType.Remove, newVal));
						foreach (string newVal in removedOutput)
							arrChanges.Add(new DeviceChangeArg(SoundDevice.Output, ChangeType.Remove, newVal));
						foreach (string newVal in removedAlert)
							arrChanges.Add(new DeviceChangeArg(SoundDevice.Alert, ChangeType.Remove, newVal));

						foreach (string newVal in addedInput)
							arrChanges.Add(new DeviceChangeArg(SoundDevice.Input, ChangeType.Added, newVal));
						foreach (string newVal in addedOutput)
							arrChanges.Add(new DeviceChangeArg(SoundDevice.Output, ChangeType.Added, newVal));
						foreach (string newVal in addedAlert)
							arrChanges.Add(new DeviceChangeArg(SoundDevice.Alert, ChangeType.Added, newVal));

						if (arrChanges.Count > 0)
						{

							// If the voice path is running and its remembered input or output
							// device disappeared, it is stopped before listeners are told.
							if (voicePathStarted)
							{
								if (removedOutput.Contains(recentOutput) ||
								   removedInput.Contains(recentInput))
									((ISound)this).StopVoicePath();
							}
							DeviceChangeArg[] changes = (DeviceChangeArg[])arrChanges.ToArray(typeof(DeviceChangeArg));

							// New arrays replace the old ones instead of being edited in place, so
							// arrays already returned by GetDeviceNames keep their contents; the
							// alert list is rebuilt with the sentinel at the end.
							inputDevices = newInput;
							outputDevices = newOutput;
							alertDevices = new string[outputDevices.Length + 1];
							outputDevices.CopyTo(alertDevices, 0);
							alertDevices[outputDevices.Length] = ((ISound)this).EmptyDeviceName;
							OnDeviceChange(new DeviceChangeEventArgs(this, changes));
						}
						}

						// The one-second wait is only on the successful path; after a completed
						// rebuild the loop polls again at once.
						Thread.Sleep(1000);
					}
					catch (System.Threading.ThreadAbortException) { }
					catch (Exception)
					{
						//if some fatal error happened:
						try
						{
							lock (this)
							{
							// The failed COM object is shut down and released with each step's
							// errors ignored, then a fresh object is initialized with the same
							// voice-effect mode.
							if (wave != null)
							{
								try { wave.shutdown(); }
								catch { }
								try { Marshal.ReleaseComObject(wave); }
								catch { }
							}
							wave = new HxWave2Class();
							wave.initialize(voiceEffectMode);
							// Reapplies the last devices chosen through SetWaveDevice; the lock is
							// re-entrant, so these calls can lock again on this thread.
							if (recentAlert != null)
								((ISound)this).SetWaveDevice(SoundDevice.Alert, recentAlert);
							if (recentInput != null)
								((ISound)this).SetWaveDevice(SoundDevice.Input, recentInput);
							if (recentOutput != null)
								((ISound)this).SetWaveDevice(SoundDevice.Output, recentOutput);
							}
						}
						catch (Exception) { Thread.Sleep(1000); }
					}
				}
			}
			catch (ThreadAbortException)
			{
				// Cancels the abort so the thread ends quietly when Shutdown aborts it.
				Thread.ResetAbort();
			}
		}

		/// <summary>
		/// Filled by PlaySoundFileImpl with one irrKlang engine per device name, reused for later
		/// sounds on that device.
		/// </summary>
		readonly Dictionary<string, ISoundEngine> engines = new Dictionary<string, ISoundEngine>();
		/// <summary>
		/// Role of the last sound started by WavePlaySound; None means SetWaveDevice has no
		/// device-routed sound to replay.
		/// </summary>
		private SoundDevice playingSoundDevice = SoundDevice.None;

		/// <summary>
		/// Null throws; empty or the default name is true when any device of that type exists; the
		/// empty-device sentinel is always true; otherwise the name must be in the cached list.
		/// Types other than Input, Output and Alert search an empty list and return false.
		/// </summary>
		public bool IsDeviceAvailable(SoundDevice soundDeviceType, string deviceName)
		{
			lock (this)
			{
				if (deviceName == null)
					throw new ArgumentNullException("deviceName");

				if (deviceName == string.Empty || deviceName == defaultDeviceName)
					return ((ISound)this).AreAnyDevicesAvailable(soundDeviceType);

				if (deviceName == ((ISound)this).EmptyDeviceName)
					return true;

				string[] names = new string[0];
				if (soundDeviceType == SoundDevice.Input)
					names = inputDevices;
				else if (soundDeviceType == SoundDevice.Output)
					names = outputDevices;
				else if (soundDeviceType == SoundDevice.Alert)
					names = alertDevices;

				foreach (string d in names)
					if (d == deviceName) return true;

				return false;
			}
		}

		private Sound()
		{
			((ISound)this).Restart();
		}

		/// <summary>
		/// Created once under a lock on the type; the constructor runs Restart, so if that throws,
		/// instance stays null and the next access tries again.
		/// </summary>
		internal static ISound Instance
		{
			get
			{
				lock (typeof(Sound))
				{
					if (instance == null)
						instance = new Sound();

					return instance;
				}
			}
		}

		bool micIsMuted;
		/// <summary>
		/// Getter returns the cached flag that Restart read from the device.
		/// </summary>
		bool ISound.Muted
		{
			get
			{
				lock (this)
				{
					return micIsMuted;
				}
			}
			set
			{
				lock (this)
				{
					// We don't need to throw an exception if there is no device available:
					if (DeviceCount > 0)
					{
						if (!((ISound)this).AreAnyDevicesAvailable(SoundDevice.Input)) throw new ApplicationException("Input device not available");
						// If the device is already in the requested mute state, returns without
						// updating the cached flag or raising MicStatusChanged.
						if ((wave.getMuteInputState() == 1) == value) return;

						micIsMuted = value;
						if (micIsMuted)
							wave.muteInput();
						else
							wave.unmuteInput();
						Library.Events.FireAsync(MicStatusChanged, new object[] { this, new MicStatusChangedArgs(value) });
					}
				}
			}
		}

		int speakerVolume;
		int ISound.SpeakerVolume
		{
			// Returns the remembered volume (0–100), not a fresh device reading; RealSpeakerVolume
			// reads the device.
			get
			{
				lock (this)
				{
					if (!((ISound)this).AreAnyDevicesAvailable(SoundDevice.Output)) return 0;

					return speakerVolume;
				}
			}
			set
			{
				// The flag lets VolumeChanged be raised synchronously after the lock is released.
				bool fireEvent = false;
				lock (this)
				{
					// Don't throw any exceptions when no device is available.
					if (DeviceCount > 0)
					{
						// if device is null just return.
						if (!((ISound)this).AreAnyDevicesAvailable(SoundDevice.Output)) return;

						// if the value is invalid throw an exception:
						if (value < 0 || value > 100) throw new ArgumentOutOfRangeException("value");

						// if the current value is the same as the new value then return:
						if (speakerVolume == value)	return;

						// Only applied while the speaker is on; when it is off, the new value is
						// neither stored nor sent, and no event fires.
						if (speakerIsOn)
						{
							if (!((ISound)this).AreAnyDevicesAvailable(SoundDevice.Output)) throw new ApplicationException("Output device not available");
							speakerVolume = value;
							wave.setDeviceVolume((int)SoundDevice.Output, speakerVolume);
							fireEvent = true;
						}
					}
				}
				if (fireEvent)
				{
					Library.Events.Fire(VolumeChanged, new object[] { this, new VolumeChangedArgs(value) });
				}
			}
		}


		#region ISound Members

		int ISound.RealSpeakerVolume
		{
			get
			{
				lock (this)
				{
					if (!((ISound)this).AreAnyDevicesAvailable(SoundDevice.Output)) return 0;

					// Reads the live output volume from the COM object, unlike SpeakerVolume.
					return wave.getDeviceVolume((int)SoundDevice.Output);
				}
			}
		}

		bool speakerIsOn;
		bool ISound.SpeakerOn
		{
			get
			{
				lock (this)
				{
					if (!((ISound)this).AreAnyDevicesAvailable(SoundDevice.Output)) return false;

					return speakerIsOn;
				}
			}
			set
			{
				lock (this)
				{
					// Don't throw any exceptions when no device is available.
					if (DeviceCount > 0)
					{
						if (!((ISound)this).AreAnyDevicesAvailable(SoundDevice.Output)) return;

						//if already true and we're not initializing for the first time then there is nothing more to do:
						if (speakerIsOn == value && !firstTimePlaying) return;



						speakerIsOn = value;
						if (speakerIsOn)
						{

							// Turning on restores the volume that turning off saved; turning off
							// stores the live volume and then sets the device to 0.
							wave.setDeviceVolume((int)SoundDevice.Output, speakerVolume);
						}
						else
						{
							//save the current volume to the member field:
							speakerVolume = wave.getDeviceVolume((int)SoundDevice.Output);
							//then set the volume to zero (i.e. mute the speaker)
							wave.setDeviceVolume((int)SoundDevice.Output, 0);
						}
						Library.Events.FireAsync(SpeakerStatusChanged, new object[] { this, new SpeakerStatusChangedArgs(value) });
					}
				}
			}
		}


		bool voicePathStarted;
		bool ISound.VoicePathStarted
		{
			get
			{
				// Read without the lock.
				return voicePathStarted;
			}
		}

		bool isRecording;
		void ISound.StartRecording(string fileName)
		{
			lock (this)
			{
				// Don't throw any exceptions when no device is available.
				if (DeviceCount > 0)
				{
					if (fileName == null) throw new ArgumentNullException("fileName");
					// isRecording is set only after startRecording returns, so a throwing call
					// leaves the flag as it was.
					wave.startRecording(fileName);
					isRecording = true;
				}
			}
		}

		void ISound.StopRecording(string fileName)
		{
			lock (this)
			{
				// Don't throw any exceptions when no device is available.
				if (DeviceCount > 0)
				{
					// if the file name is null throw an exception:
					if (fileName == null) throw new ArgumentNullException("fileName");
					// if we're not recording then throw an exception:
					if (!isRecording) throw new ApplicationException("Cannot stop while not recording");

					try
					{
						wave.stopRecording(fileName);
					}
					finally
					{
						// Cleared even when stopRecording throws, so a later StartRecording is not
						// blocked by a stale flag.
						isRecording = false;
					}
				}
			}
		}

		void ISound.StartVoicePath()
		{
			lock (this)
			{
				// Don't throw any exceptions when no device is available.
				if (DeviceCount > 0)
				{
					wave.startVoicePath();
					voicePathStarted = true;
				}
			}
		}
		/// <summary>
		/// Number of output devices; most members use it as a gate and do nothing while it is zero.
		/// </summary>
		public int DeviceCount { get { return outputDevices.Length; } }

		void ISound.StopVoicePath()
		{
			lock (this)
			{
				// Don't throw any exceptions when no device is available.
				if (DeviceCount > 0)
				{
					// The flag is cleared before the COM call, so it stays false even if
					// stopVoicePath throws.
					voicePathStarted = false;
					wave.stopVoicePath();
				}
			}
		}

		void ISound.PauseRecording(string fileName)
		{
			lock (this)
			{
				// Don't throw any exceptions when no device is available.
				if (DeviceCount > 0)
				{
					// if the file name is null throw an exception:
					if (fileName == null) throw new ArgumentNullException("fileName");

					// if we're not recording then throw an exception:
					if (!isRecording) throw new ApplicationException("Cannot pause while not recording");

					wave.pauseRecording(fileName);
				}
			}
		}

		/// <summary>
		/// Checks the arguments, skips when alerts are disabled, avoids playing twice when Output
		/// and Alert resolve to the same device, records what is playing so device changes can
		/// replay it, then routes Phone sounds to the COM object and others to an irrKlang engine.
		/// </summary>
		void ISound.WavePlaySound(SoundDevice soundDevice, string soundName, bool repeat)
		{
			lock (this)
			{
				// Don't throw any exceptions when no device is available.
				if (DeviceCount > 0)
				{
					if (soundName == null) throw new ArgumentNullException("soundName");
					if (!((ISound)this).AreAnyDevicesAvailable(soundDevice)) throw new ApplicationException("Output device not available");
					if (!System.IO.File.Exists(soundName)) throw new System.IO.FileNotFoundException("Unable to find the specified WAV file", soundName);
					if ((soundDevice == SoundDevice.Alert) && !alertDeviceEnabled) return;

					// if we're trying to play a sound that is already playing
					// just return without doing anything.
					if (((ISound)this).GetCurrentDevice(SoundDevice.Output) == ((ISound)this).GetCurrentDevice(SoundDevice.Alert)
						|| (((ISound)this).GetCurrentDevice(SoundDevice.Output) == defaultDeviceName && wave.isDefaultDevice((int)SoundDevice.Alert))
						|| (((ISound)this).GetCurrentDevice(SoundDevice.Alert) == defaultDeviceName && wave.isDefaultDevice((int)SoundDevice.Output)))
					{
						// In that case, if the other role's sound is already playing, this request
						// is dropped so the device does not play two sounds.
						if ((soundDevice == SoundDevice.Output && playingSound[(int)SoundDevice.Alert]) ||
							(soundDevice == SoundDevice.Alert && playingSound[(int)SoundDevice.Output]))
							return;
					}
					// (int)soundDevice indexes the four-slot playingSound array that Restart
					// creates.
					playingSound[(int)soundDevice] = true;
					try
					{
						playingSoundDevice = soundDevice;
						this.soundName = soundName;
						this.repeat = repeat;
						if (soundDevice == SoundDevice.Phone)
							wave.playFileToDevice((int)soundDevice, soundName, repeat ? 1 : 0);
						else
							PlaySoundFile(soundName, ((ISound)this).GetCurrentDevice(soundDevice), repeat);
					}
					catch (Exception ex)
					{
						playingSoundDevice = SoundDevice.None;
						this.soundName = null;
						this.repeat = false;
						Application.Log.LogWarning("AudioLib", "An error occurred while trying to play the sound " + soundName + " - " + ex.Message);
					}
					// The first Output playback after Restart reads the live volume and derives
					// speakerIsOn from it (0 means off); later playbacks leave both unchanged.
					if (firstTimePlaying && (soundDevice == SoundDevice.Output))
					{
						speakerVolume = wave.getDeviceVolume((int)SoundDevice.Output);
						if (speakerVolume > 0)
							speakerIsOn = true;
						else
							speakerIsOn = false;
						firstTimePlaying = false;
					}
				}
			}
		}

		void ISound.WaveStopPlayingSound(SoundDevice soundDevice)
		{
			lock (this)
			{
				// Don't throw any exceptions when no device is available.
				if (DeviceCount > 0)
				{
					// Playback state is cleared before the alert-disabled check, so SetWaveDevice
					// stops replaying this sound even when nothing is stopped here.
					playingSoundDevice = SoundDevice.None;
					soundName = null;
					repeat = false;
					playingSound[(int)soundDevice] = false;
					if (soundDevice == SoundDevice.Alert && !alertDeviceEnabled)
						return;
					if (soundDevice == SoundDevice.Phone)
						wave.stopPlayingToDevice((int)soundDevice);
					else
						StopAllSounds(((ISound)this).GetCurrentDevice(soundDevice));
				}
			}
		}

		string soundName;
		bool repeat;
		/// <summary>
		/// Plays through the separate COM sound player and records the name and repeat flag so a
		/// device change replays it; playingSoundDevice is left alone.
		/// </summary>
		void ISound.PlaySound(string soundName, bool repeat)
		{
			lock (this)
			{
				// Don't throw any exceptions when no device is available.
				if (DeviceCount > 0)
				{
					if (soundName == null) throw new ArgumentNullException("soundName");
					if (!System.IO.File.Exists(soundName)) throw new System.IO.FileNotFoundException("Unable to find the specified WAV file", soundName);

					this.soundName = soundName;
					this.repeat = repeat;
					playSound.play(soundName, repeat ? 1 : 0, 0);
				}
			}
		}

		void ISound.StopPlaySound()
		{
			lock (this)
			{
				// Don't throw any exceptions when no device is available.
				if (DeviceCount > 0)
				{
					soundName = null;
					repeat = false;
					playSound.stop();
				}
			}
		}

		/// <summary>
		/// Returns the cached arrays themselves; the watcher replaces them rather than changing
		/// them, so a returned array keeps its contents. Other device types throw.
		/// </summary>
		string[] ISound.GetDeviceNames(SoundDevice soundDeviceType)
		{
			lock (this)
			{
				if (soundDeviceType == SoundDevice.Input)
					return inputDevices;
				else if (soundDeviceType == SoundDevice.Output)
					return outputDevices;
				else if (soundDeviceType == SoundDevice.Alert)
					return alertDevices;

				throw new ArgumentOutOfRangeException("soundDeviceType");
			}
		}

		string ISound.GetCurrentDevice(SoundDevice soundDeviceType)
		{
			lock (this)
			{
				// With alerts disabled, reports the sentinel instead of asking the COM object.
				if (soundDeviceType == SoundDevice.Alert && !alertDeviceEnabled) return ((ISound)this).EmptyDeviceName;
				return wave.getDeviceName((int)soundDeviceType);
			}
		}

		bool ISound.AreAnyDevicesAvailable(SoundDevice soundDeviceType)
		{
			lock (this)
			{
				if (soundDeviceType == SoundDevice.Input)
					return inputDevices.Length > 0 ? true : false;
				else if (soundDeviceType == SoundDevice.Output)
					return outputDevices.Length > 0 ? true : false;
				else if (soundDeviceType == SoundDevice.Alert)
					return alertDevices.Length > 1 ? true : false;
				// Phone and any other type are always reported as available.
				return true;
			}
		}

		#endregion

		/// <summary>
		/// Set by Restart and replaced by the watcher; alertDevices is outputDevices plus the
		/// sentinel at the end.
		/// </summary>
		string[] inputDevices;
		string[] outputDevices;
		string[] alertDevices;
		/// <summary>
		/// Last names applied by SetWaveDevice, used to reapply devices after a COM rebuild and to
		/// decide whether a removed device stops the voice path.
		/// </summary>
		string recentInput;
		string recentOutput;
		string recentAlert;
		bool alertDeviceEnabled;
		int voiceEffectMode;
		Thread deviceWatcherThread;
		/// <summary>
		/// True from Restart until the first Output playback or speaker switch reaches the device.
		/// </summary>
		bool firstTimePlaying;
		bool[] playingSound;

		/// <summary>
		/// Returns false only when no device of that type exists. The sentinel for Alert just
		/// disables alerts; a null or empty name means the default; an unlisted name falls back to
		/// the first listed device that is not the sentinel, e.g. "Headset" with outputs
		/// {"Speakers","USB"} selects "Speakers".
		/// </summary>
		bool ISound.SetWaveDevice(SoundDevice soundDevice, string deviceName)
		{
			lock (this)
			{
				if ((soundDevice == SoundDevice.Alert) && (deviceName == ((ISound)this).EmptyDeviceName))
				{
					alertDeviceEnabled = false;
					return true;
				}
				if (deviceName == null) deviceName = defaultDeviceName;
				if (deviceName == string.Empty) deviceName = defaultDeviceName;
				if (!((ISound)this).AreAnyDevicesAvailable(soundDevice)) return false;
				if (!IsDeviceAvailable(soundDevice, deviceName))
				{
					string[] devices = null;
					if (soundDevice == SoundDevice.Input)
						devices = inputDevices;
					else if (soundDevice == SoundDevice.Output)
						devices = outputDevices;
					else
						devices = alertDevices;

					foreach (string s in devices)
					{
						if (s != ((ISound)this).EmptyDeviceName && IsDeviceAvailable(soundDevice, s))
						{
							deviceName = s;
							break;
						}
					}
				}
				// Apply the device, re-enable alerts, remember the name, then restart the voice
				// path and replay any current sound so they move to the new device.
				wave.setDeviceByName((int)soundDevice, deviceName);
				if (soundDevice == SoundDevice.Alert)
					alertDeviceEnabled = true;
				if (soundDevice == SoundDevice.Alert)
					recentAlert = deviceName;
				else if (soundDevice == SoundDevice.Input)
					recentInput = deviceName;
				else if (soundDevice == SoundDevice.Output)
					recentOutput = deviceName;

				// if voicePath was already started then restarts it:
				// If we don't restart the voicePath it will be dead since
				// the device(s) it was using were changed.
				if (voicePathStarted)
					((ISound)this).StartVoicePath();

				// if playing a sound then restart the sound with the new
				// device(s). The same applies as with the voice path.
				if (playingSoundDevice != SoundDevice.None && soundName != null)
				{
					((ISound)this).WavePlaySound(playingSoundDevice, soundName, repeat);
				}
				else if (soundName != null)
				{
					((ISound)this).PlaySound(soundName, repeat);
				}
				return true;
			}
		}

		/// <summary>
		/// Points each type that has devices at the default name; recentInput, recentOutput and
		/// recentAlert keep their earlier values, so a watcher rebuild reapplies those.
		/// </summary>
		void ISound.SetToDefaultDevices()
		{
			lock (this)
			{
				if (((ISound)this).AreAnyDevicesAvailable(SoundDevice.Input))
					wave.setDeviceByName((int)SoundDevice.Input, defaultDeviceName);
				if (((ISound)this).AreAnyDevicesAvailable(SoundDevice.Output))
					wave.setDeviceByName((int)SoundDevice.Output, defaultDeviceName);
				if (((ISound)this).AreAnyDevicesAvailable(SoundDevice.Alert))
					wave.setDeviceByName((int)SoundDevice.Alert, defaultDeviceName);

				// if voicePath was already started then restarts it:
				// If we don't restart the voicePath it will be dead since
				// the device(s) it was using were changed.
				if (voicePathStarted)
					((ISound)this).StartVoicePath();

				// if playing a sound then restart the sound with the new
				// device(s). The same applies as with the voice path.
				if (playingSoundDevice != SoundDevice.None && soundName != null)
				{
					((ISound)this).WavePlaySound(playingSoundDevice, soundName, repeat);
				}
				else if (soundName != null)
				{
					((ISound)this).PlaySound(soundName, repeat);
				}
			}
		}

		/// <summary>
		/// Runs without the lock: stops the watcher first so it cannot rebuild the COM object
		/// during teardown, then releases the COM objects and silences every irrKlang engine.
		/// </summary>
		void ISound.Shutdown()
		{
			// Stop the Device Change monitor
			try
			{
				if (deviceWatcherThread != null)
				{
					// Abort raises ThreadAbortException in the watcher, which resets it and
					// returns, so Join ends.
					deviceWatcherThread.Abort();
					deviceWatcherThread.Join();
					deviceWatcherThread = null;
				}
			}
			catch { }

			// Shut down all wave devices
			try
			{
				if (wave != null)
				{
					// While a recording is open, waits up to 10 × 100 ms = 1 s before shutting
					// down the COM object.
					for (int retry = 10; isRecording && retry > 0; retry--)
						Thread.Sleep(100);

					wave.shutdown();
					Marshal.ReleaseComObject(wave);
				}
			}
			catch { }
			finally { wave = null; }

			// Release playsound object
			try { if (playSound != null) Marshal.ReleaseComObject(playSound); }
			catch { }

			//stop all engines
			foreach (var kvp in engines)
			{
				kvp.Value.StopAllSounds();
				kvp.Value.RemoveAllSoundSources();
			}

			// Finally Clear the 'play sound' member
			playSound = null;
		}

		private IHxWave wave;
		private ISoundPlayer playSound;
		/// <summary>
		/// Reads the voice-effect mode from configuration, creates and initializes the COM wave
		/// object, loads the device lists, creates the sound player, derives speaker, mute and
		/// alert state from the device, and starts the watcher. Initialization failures are logged
		/// and rethrown as ApplicationException.
		/// </summary>
		void ISound.Restart()
		{
			lock (this)
			{
				try
				{
					// Read default configuration setting:
					voiceEffectMode = 0;
					soundName = null;
					// The optional TelephonyServiceSettings section supplies VoiceEffect as an
					// integer; without it the mode stays 0.
					NameValueCollection softphoneSettings = ConfigurationManager.GetSection("TelephonyServiceSettings") as NameValueCollection;
					if (softphoneSettings != null && softphoneSettings["VoiceEffect"] != null)
						voiceEffectMode = Convert.ToInt32(softphoneSettings["VoiceEffect"]);
					wave = new HxWave2Class();
					wave.initialize(voiceEffectMode);

					IHxVARIANTCollection coll = wave.getDeviceNames((int)SoundDevice.Input) as IHxVARIANTCollection;
					inputDevices = CollectionToStringArray(coll);
					coll = wave.getDeviceNames((int)SoundDevice.Output) as IHxVARIANTCollection;
					outputDevices = CollectionToStringArray(coll);
					// The alert list is the output list plus the sentinel, so alerts can always be
					// turned off.
					alertDevices = new string[outputDevices.Length + 1];
					outputDevices.CopyTo(alertDevices, 0);
					alertDevices[outputDevices.Length] = ((ISound)this).EmptyDeviceName;
				}
				catch (Exception e)
				{
					Application.Log.LogError("Sound", "Error initializing HxWaveClass");
					throw new ApplicationException("Unable to initialize wave object: " + e.Message);
				}

				try
				{
					playSound = new SoundPlayer2Class();
				}
				catch (COMException e)
				{
					Application.Log.LogError("Sound", "Error initializing HxPlaysoundClass");
					throw new ApplicationException("Unable to initialize playsound object: " + e.Message);
				}

				firstTimePlaying = true;
				// Speaker state is derived from the live volume: above 0 means on.
				speakerVolume = ((ISound)this).RealSpeakerVolume;
				if (speakerVolume > 0)
					speakerIsOn = true;
				else
					speakerIsOn = false;
				if (wave.getMuteInputState() == 1)
					micIsMuted = true;
				else
					micIsMuted = false;
				isRecording = false;
				// Alerts start enabled only when at least one real output device exists.
				alertDeviceEnabled = ((ISound)this).AreAnyDevicesAvailable(SoundDevice.Alert);
				playingSound = new bool[4];
				for (int i = 0; i < playingSound.Length; ++i)
					playingSound[i] = false;
				voicePathStarted = false;


				StartDeviceWatcher();
			}
		}

		/// <summary>
		/// The COM collection is 1-based, so element i+1 fills slot i; each element is cast
		/// directly to string.
		/// </summary>
		private string[] CollectionToStringArray(IHxVARIANTCollection collection)
		{
			string[] devices = new string[collection.Count];
			for (int i = 0; i < collection.Count; i++)
				devices[i] = (string)collection[i + 1];
			return devices;
		}

		private delegate void PlaySoundFileDelegate(string soundFile, string deviceName, bool loop);
		private delegate bool SetDeviceDelegate(SoundDevice soundDevice, string deviceName);
		/// <summary>
		/// Reuses the cached engine for the device name, or finds the irrKlang device whose
		/// description equals the name (the last match wins) and creates an engine for it. If none
		/// matches, a default-device engine is created and cached under that name.
		/// </summary>
		private void PlaySoundFileImpl(string soundFile, string deviceName, bool loop)
		{
			ISoundEngine engine;
			if (engines.ContainsKey(deviceName) && engines[deviceName] != null)
			{
				engine = engines[deviceName];
			}
			else
			{
				ISoundDeviceList devices = new ISoundDeviceList();
				string deviceId = "";
				for (int i = 0; i < devices.DeviceCount; i++)
				{
					if (deviceName == devices.getDeviceDescription(i))
						deviceId = devices.getDeviceID(i);
				}

				if (deviceId.Length > 0)
					engine = new ISoundEngine(SoundOutputDriver.AutoDetect, SoundEngineOptionFlag.MultiThreaded | SoundEngineOptionFlag.LoadPlugins | SoundEngineOptionFlag.Use3DBuffers | SoundEngineOptionFlag.PrintDebugInfoToDebugger | SoundEngineOptionFlag.PrintDebugInfoToStdOut, deviceId);
				else // use local machine's default device
					engine = new ISoundEngine();

				engines[deviceName] = engine;
			}

			engine.Play2D(soundFile, loop);
		}
		/// <summary>
		/// Queued with BeginInvoke on the main UI thread's synchronizing object and not awaited, so
		/// engine creation and playback run on that thread after this returns.
		/// </summary>
		private void PlaySoundFile(string soundFile, string deviceName, bool loop)
		{
			var synchronizer = SyriFen.Framework.App.MainUIThread.SynchronizingObject;
			synchronizer.BeginInvoke(new PlaySoundFileDelegate(PlaySoundFileImpl), new object[] { soundFile, deviceName, loop });
		}

		private delegate void StopAllSoundsDelegate(string deviceName);
		/// <summary>
		/// Names with no cached engine are ignored.
		/// </summary>
		private void StopAllSoundsImpl(string deviceName)
		{
			if (engines.ContainsKey(deviceName) && engines[deviceName] != null)
			{
				var engine = engines[deviceName];
				engine.StopAllSounds();
				engine.RemoveAllSoundSources();
			}
		}
		/// <summary>
		/// Queued on the UI thread like PlaySoundFile, so a stop issued after a play runs after it
		/// in the same queue.
		/// </summary>
		private void StopAllSounds(string deviceName)
		{
			var synchronizer = SyriFen.Framework.App.MainUIThread.SynchronizingObject;
			synchronizer.BeginInvoke(new StopAllSoundsDelegate(StopAllSoundsImpl), new object[] { deviceName });
		}
		#region ISound Members

		/// <summary>
		/// VolumeChanged is raised synchronously outside the lock; SpeakerStatusChanged and
		/// MicStatusChanged go through FireAsync.
		/// </summary>
		public event VolumeChangedHandler VolumeChanged;
		public event SpeakerStatusChangedHandler SpeakerStatusChanged;
		public event MicStatusChangedHandler MicStatusChanged;

		#endregion
	}
}

/*
 * Brings up the telephony devices at startup and makes one of them active. ChooseDevice first
 * stops the external wave process and sets up sound. It then configures the switch, lets
 * ChoosePhone pick a default device, and builds the device parameters, desk phone first and
 * softphone second when that feature is on. Next it waits for the softphone's lines and settles
 * which phone is active and which is inactive. It finishes by checking the active phone's lines,
 * offering offline mode if they fail. CloseDevice stores a softphone auto-answer flag and forwards
 * the softphone to the desk phone; ChooseDevice later reads that flag back. Shutdown stops sound
 * and the wave process.
 */
using System;
using System.Collections.Generic;
using System.Resources;
using System.Threading;
using System.Windows.Forms;

using SyriFen.Application;
using App = SyriFen.Framework.App;
using SyriFen.BootStrapper;
using SyriFen.Controls;
using SyriFen.Framework;
using SyriFen.Library;
using SyriFen.Licensing;
using SyriFen.ElderixSoftphone;
using SyriFen.Telephony;
using SyriFen.Library.Advisory;

namespace SyriFen.YA3
{
	/// <summary>
	/// This class pulls together functionality performed at the top level for
	/// acquiring the device and its associated lines, establishes the 
	/// primary line and makes the device active.
	/// </summary>
	public class DeviceChooser
	{
		/// <summary>
		/// The private constructor prevents instances; every member is static.
		/// </summary>
		private DeviceChooser(){}

		/// <summary>
		/// Returns false only when ChoosePhone.SetDefaultDevice fails or the user cancels the
		/// offline prompt, and it cancels fast boot in both cases; otherwise it returns true.
		/// </summary>
		public static bool ChooseDevice(Splash splashScreen)
		{
			AppSettingsService settings = (AppSettingsService)App.ServiceRegistry.Lookup(typeof(AppSettingsService).FullName);
			ITelephonyService telephonyService = (ITelephonyService)App.ServiceRegistry.Lookup(typeof(TelephonyService).FullName);
			OfflineService offlineService = (OfflineService)App.ServiceRegistry.Lookup(typeof(OfflineService).FullName);

			ProcessShutdownSynchronizer meltafenShutdownSynchronizer = new ProcessShutdownSynchronizer("wave", "Meltafen.Wave.Exe.SharedMem");
			// Blocks until the wave process has shut down, so the sound configuration below starts
			// without it.
			meltafenShutdownSynchronizer.ShutDownAndWait();

			if(App.FeatureTable[(int)YAFeature.Softphone].Enabled)
			{
				SoundFactory.Configure(false);
			}
			else
			{
				// With the softphone feature off, the softphone extension is cleared, so every
				// later lookup by SPExtension uses the cleared value.
				settings.SPExtension = string.Empty;
				SoundFactory.Configure(true);
			}

			bool hideSplashScreen = false;
			// The splash is hidden only when the device selection window will be shown;
			// hideSplashScreen records this so the splash is restored once devices are configured.
			if(!settings.SupressDeviceSelectionWindow && settings.PromptDeviceSelectionWindow && splashScreen != null)
			{
				splashScreen.Invoke(new MethodInvoker(splashScreen.HideSplash));
				hideSplashScreen = true;
			}


			/////
			// Add the switch to the telephonyService object here based on the 
			// settings.SwitchIP.
			string telephonyServerIP;
			string telephonyServerTCPPort;
			GetTelephonyServerSettings(out telephonyServerIP, out telephonyServerTCPPort);
			// The second argument is true when the client is not connected to the YA server.
			telephonyService.ConfigureSwitch(settings.SwitchIP, !settings.ConnectedToYAServer);
			ISwitch switchObj = telephonyService.GetSwitch(settings.SwitchIP);
			/////

			if(!ChoosePhone.SetDefaultDevice(settings, telephonyService, offlineService, splashScreen))
			{
				FastBootManager.Instance.CancelBooting();
				return false;
			}

			// Local vairables for configure step below (because they may change due to offline operation).
			PhoneModel DPdeviceModel = settings.PhoneModel;
			PhoneModel SPdeviceModel = PhoneModel.Model480;

			bool offline = offlineService.GetOffline();
			if(offline)
			{
				// set to offline mode settings
				DPdeviceModel = PhoneModel.StandAlone;
				SPdeviceModel = PhoneModel.StandAlone;

				if(settings.RunInTeleworkerMode)
				{
					SslTunnelService.Instance.StopTunnels();
				}

				// if persisting offline mode, we just exit.
				if(offlineService.PersistingOffline)
				{
					settings.FirstRun = false;

					return true;
				}
			}

			// construct device configurations
			var deviceConfigs = new List<TelephonyDeviceParameters>(2);

			// The order matters: index 0 is the desk phone and index 1 is the softphone, which
			// InitWaveDevices reads below.
			deviceConfigs.Add(new TelephonyDeviceParameters(
				settings.DPExtension, DPdeviceModel, settings.AudioAlertDevice, settings.InternalNumberLength,
				settings.SoundRoot, settings.Country, settings.DefaultDevice, settings.AudioInputDevice,
				settings.AudioOutputDevice));

			if(App.FeatureTable[(int)YAFeature.Softphone].Enabled)
			{
				if(offline== false)
				{
					// call irregardless of teleworking status
					ConfigureMiAudioAsync();
				}

				deviceConfigs.Add(new TelephonyDeviceParameters(
					settings.SPExtension, SPdeviceModel, settings.AudioAlertDevice, settings.InternalNumberLength,
					settings.SoundRoot, settings.Country, settings.DefaultDevice, settings.AudioInputDevice,
					settings.AudioOutputDevice));

				InitWaveDevices(deviceConfigs[1]);
			}

			// configure devices with proper settings
			switchObj.ConfigureDevices(deviceConfigs.ToArray());

			// read configured devices
			Device sp = null;
			try
			{
				sp = (Device)switchObj.GetDevice(settings.SPExtension);

				if(sp != null)
				{
					bool inService = false;
					Splash lsplashScreen = splashScreen;

					if(lsplashScreen != null)
					{
						lsplashScreen.Invoke(new MethodInvoker(lsplashScreen.RestoreSplash));
					}

					// Polls up to 40 times, 500 ms apart, for about 20 s in all. It stops early
					// once any softphone line is in service. Counter i adds a dot to the splash
					// status on five of every six ticks and resets on the sixth.
					int i = 0;
					int n = 40;
					IMitaiLine[] lines = ((Phone<MitaiLine>)sp).GetLines();

					while(!inService && n > 0)
					{
						// A phone with no lines ends the wait at once, without sleeping.
						if(lines.Length < 1) break;

						for(int j = 0; j < lines.Length; j++)
						{
							if(lines[j].IsInService)
							{
								inService = true;
								break;
							}
						}

						Thread.Sleep(500);
						n--;
						i++;

						if(lsplashScreen != null)
						{
							if(i == 6)
							{
								i = 0;
							}
							else
							{
								// Invoke runs UpdateStatus on the splash's own UI thread.
								lsplashScreen.Invoke(new UpdateStatusText(UpdateStatus), ".", lsplashScreen);
							}
						}
					}
				}
			}
			catch(Exception err)
			{
				// Any failure while reading the softphone clears its extension, so the selection
				// below works with the cleared extension.
				Log.LogError("DeviceChooser", "Failed to ConfigureTSP, Softphone will not be in service.", err);
				settings.SPExtension = string.Empty;
			}

			if(hideSplashScreen)
			{
				splashScreen.Invoke(new MethodInvoker(splashScreen.RestoreSplash));
			}

			// Need to reset the default line type
			if(settings.RunInTeleworkerMode
				|| (settings.DefaultDevice == DeviceType.DeskPhone
				&& !switchObj.IsDeviceAvailable(settings.DPExtension)
				&& switchObj.IsDeviceAvailable(settings.SPExtension))
			)
			{
				settings.DefaultDevice = DeviceType.SoftPhone;
			}

			// This is the reverse fallback, from softphone to desk phone, and it is skipped in
			// teleworker mode.
			if(!settings.RunInTeleworkerMode  // Bug4145 
				&& settings.DefaultDevice == DeviceType.SoftPhone
				&& !switchObj.IsDeviceAvailable(settings.SPExtension)
				&& switchObj.IsDeviceAvailable(settings.DPExtension)
			)
			{
				settings.DefaultDevice = DeviceType.DeskPhone;
			}

			// set the default (active) and inactive phones
			Device activePhone = null;
			Device inactivePhone = null;
			if(settings.DefaultDevice == DeviceType.DeskPhone
				&& switchObj.IsDeviceAvailable(settings.DPExtension))
			{
				activePhone = (Device)switchObj.GetDevice(settings.DPExtension);
				if(switchObj.IsDeviceAvailable(settings.SPExtension))
				{
					inactivePhone = (Device)switchObj.GetDevice(settings.SPExtension);
				}
			}
			if(settings.DefaultDevice == DeviceType.SoftPhone
				&& switchObj.IsDeviceAvailable(settings.SPExtension))
			{
				activePhone = (Device)switchObj.GetDevice(settings.SPExtension);
				if(switchObj.IsDeviceAvailable(settings.DPExtension))
				{
					inactivePhone = (Device)switchObj.GetDevice(settings.DPExtension);
				}
			}

			// Wait for the first line to be established b/c it could be a
			// ringing line initially.
			if(activePhone != null)
			{
				// Waits up to 5 s for each line; a timeout is only logged and startup continues.
				foreach(MitaiLine line in ((Phone<MitaiLine>)activePhone).GetLines())
				{
					if(line.WaitForInitialization(5000) == false)
					{
						Log.LogWarning("DeviceChooser", "The call was not initialized "
							+ "in the expected amount of time.  Initial device "
							+ "status may be incorrect.");
					}
				}
			}

			// make active
			if(activePhone != null)
			{
				// The active phone keeps a reference to the inactive one, which may be null.
				activePhone.IsActive = true;
				activePhone.InactiveDev = (IDevice)inactivePhone;
			}
			if(inactivePhone != null)
			{
				inactivePhone.IsActive = false;
			}

			// With the softphone active and the desk phone available, forwarding is cleared on
			// both phones, and the desk phone's DND and auto answer are turned off. Softphone auto
			// answer is restored from the store flag that CloseDevice wrote. The flag is checked
			// for null before it is cast.
			if(activePhone != null 
				&& settings.DefaultDevice == DeviceType.SoftPhone
				&& telephonyService.GetSwitch(settings.SwitchIP).IsDeviceAvailable(settings.DPExtension))
			{
				Device dp = (Device)telephonyService.GetSwitch(settings.SwitchIP).GetDevice(settings.DPExtension);
				Device sp1 = (Device)telephonyService.GetSwitch(settings.SwitchIP).GetDevice(settings.SPExtension);
				LineForwardInfo lineForwardInfo = new LineForwardInfo(LineForwardState.Off);
				lineForwardInfo.Unconditional = ""; //Bug5421: If calls forwarded to wrong phone currently, clear forwarding when user is telecommuting
				dp.ForwardingInfo = lineForwardInfo;
				sp1.ForwardingInfo = lineForwardInfo;
				dp.DND = false;
				dp.AutoAnswer = false;

				if((((Store)StoreService.Instance)["DeviceChooser.TurnOnAutoAnswer"]!=null) && ((bool)((Store)StoreService.Instance)["DeviceChooser.TurnOnAutoAnswer"]))
				{
					sp1.AutoAnswer = true;
				}
			}
			//Bug5996: Check all lines of test device for in service before continuing to report to available.
			bool result;
			// The result depends on every line of the active phone, not just one.
			if(activePhone != null)
			{
				result = CheckInService(((Phone<MitaiLine>)activePhone).GetLines(), offlineService);
			}
			else
			{
				result = GoOffline(offlineService);
			}

			settings.FirstRun = false;

			return result;
		}


		#region Helpers
		
		private delegate void UpdateStatusText(string status, Splash splash);

		/// <summary>
		/// Appends text to the splash status; callers marshal it onto the splash thread.
		/// </summary>
		private static void UpdateStatus(string status, Splash splash)
		{
			splash.StatusText += status;
		}


		// used to set the CTI Telephony Client back to standalone
		public static void CloseDevice()
		{
			ITelephonyService telephonyService = (ITelephonyService)App.ServiceRegistry.Lookup(typeof(TelephonyService).FullName);
			AppSettingsService settings = (AppSettingsService)App.ServiceRegistry.Lookup(typeof(AppSettingsService).FullName);

			// restore any forwarding
			((Store)StoreService.Instance)["DeviceChooser.TurnOnAutoAnswer"] = false;
			if(settings.DefaultDevice == DeviceType.SoftPhone 
				&& telephonyService.GetSwitch(settings.SwitchIP).IsDeviceAvailable(settings.DPExtension))
			{
				IDevice dp = telephonyService.GetSwitch(settings.SwitchIP).GetDevice(settings.DPExtension);
				IDevice sp = telephonyService.GetSwitch(settings.SwitchIP).GetDevice(settings.SPExtension);

				if(sp.AutoAnswer==true)
				{
					((Store)StoreService.Instance)["DeviceChooser.TurnOnAutoAnswer"] = true;
				}

				sp.DND = false;
				sp.AutoAnswer = false;
				LineForwardInfo lineForwardInfo = new LineForwardInfo(LineForwardState.Unconditional);
				lineForwardInfo.Unconditional = ((IPhone)dp).Extension;
				sp.ForwardingInfo = lineForwardInfo;
			}
		}


		//Need this here so that YA3
		//doesn't need the YA3Utils.dll reference
		private static void GetTelephonyServerSettings(
			out string host, out string port)
		{
			host = "localhost";
			port = "0";

			if(MainClass.YASettings != null)
			{
				host = MainClass.YASettings["TelephonyServerIP"];
				port = MainClass.YASettings["TelephonyServerPort"];

				if(host == null || host.Length <= 0) host = "localhost";
				if(port == null || port.Length <= 0) port = "2114";
			}
		}

		/// <summary>
		/// Checks up to 20 times, one second apart, and returns true at the first check where every
		/// line is in service. An empty array passes at once because inService starts true. After
		/// 20 failed checks it falls through to GoOffline.
		/// </summary>
		private static bool CheckInService(IMitaiLine[] lines, OfflineService offlineService)
		{
			//Check if lines can stay in service for at least 20 seconds after initial InService is achieved.
			for(int n = 20; n > 0; n--)
			{
				bool inService = true;
				
				foreach(IMitaiLine line in lines)
				{
					inService = inService && line.IsInService;
				}
				if(inService)
				{
					return true;
				}

				Thread.Sleep(1000);
			}

			return GoOffline(offlineService);
		}

		/// <summary>
		/// Returns true at once if already offline. Otherwise it shows a modal prompt: Cancel
		/// cancels fast boot and returns false, and any other answer switches to offline mode and
		/// returns true.
		/// </summary>
		private static bool GoOffline(OfflineService offlineService)
		{
			// if not already offline then ask user if they want to operate in offline mode.
			bool offline = offlineService.GetOffline();

			if(offline)
			{
				return true;
			}

			MessageBoxForm msgBox1 = MessageHelper.AskUserModal("warninglowercase",
				"warninguppercase",
				"gotoofflinemode", null, null, ResourceHelper.GetResourceManager()); //Offline mode can be entered from the  settings rather than here.

			if(msgBox1.DialogResult == DialogResult.Cancel)
			{
				FastBootManager.Instance.CancelBooting();
				return false;
			}

			offlineService.SetOffline("TelephonyAvailability", true, false, 4);

			return true;
		}


		private static void ShowMessageBox(string caption, string title, string text)
		{	
			ResourceManager languageResources = ResourceHelper.GetResourceManager();
			MessageHelper.ShowModalMessage(caption, title, text, "", languageResources);
		}

		private static void InitWaveDevices(TelephonyDeviceParameters parameters)
		{
			InitWaveDevices(parameters.InputAudioDevice, parameters.OutputAudioDevice, parameters.AlertAudioDevice);
		}

		/// <summary>
		/// Each device is set in its own try block, so one failure does not skip the rest. A failed
		/// set adds a localized label and device name to deviceList, with the default device name
		/// shown as its localized tag. An exception is only logged and does not set hasError. One
		/// message then lists all failures.
		/// </summary>
		private static void InitWaveDevices(
			string inputAudioDevice, string outputAudioDevice, string alertAudioDevice)
		{
			bool hasError = false;
			string deviceList = "";
			ResourceManager rm = ResourceHelper.GetResourceManager();
			try
			{
				if(!(SoundFactory.SoundInstance).SetWaveDevice(SoundDevice.Input,
					inputAudioDevice))
				{
					hasError = true;
					if(inputAudioDevice == Sound.defaultDeviceName)
					{
						deviceList += "\n " + LocalizationHelper.LoadString("rs_microphone", rm)
							+ ": " + LocalizationHelper.LoadString(Sound.defaultDeviceNameTag, rm);
					}
					else
					{
						deviceList += "\n " + LocalizationHelper.LoadString("rs_microphone", rm)
							+ ": " + inputAudioDevice;
					}
					Log.LogWarning("MiTAITelephonyService",
						"Unable to set audio input device '" + inputAudioDevice
						+ "'");
				}
			}
			catch(Exception err)
			{
				Log.LogError("MiTaiTelephonyService", "An error occurred "
					+ "while setting the wave device " + inputAudioDevice + ":",
					err);
			}
			try
			{
				if(!(SoundFactory.SoundInstance).SetWaveDevice(
					SoundDevice.Output, outputAudioDevice))
				{
					if(outputAudioDevice == Sound.defaultDeviceName)
					{
						deviceList += "\n " + LocalizationHelper.LoadString("rs_speaker", rm)
							+ ": " + LocalizationHelper.LoadString(Sound.defaultDeviceNameTag, rm);
					}
					else
					{
						deviceList += "\n " + LocalizationHelper.LoadString("rs_speaker", rm)
							+ ": " + outputAudioDevice;
					}
					hasError = true;
					Log.LogWarning("MiTAITelephonyService",
						"Unable to set audio output device '"
						+ outputAudioDevice + "'");
				}
			}
			catch(Exception err)
			{
				Log.LogError("MiTaiTelephonyService", "An error occurred "
					+ "while setting the wave device " + outputAudioDevice
					+ ":", err);
			}
			try
			{
				if(!(SoundFactory.SoundInstance).SetWaveDevice(
					SoundDevice.Alert, alertAudioDevice))
				{
					if(alertAudioDevice == Sound.defaultDeviceName)
					{
						deviceList += "\n " + LocalizationHelper.LoadString("rs_alert", rm)
							+ ": " + LocalizationHelper.LoadString(Sound.defaultDeviceNameTag, rm);
					}
					else
					{
						deviceList += "\n " + LocalizationHelper.LoadString("rs_alert", rm)
							+ ": " + alertAudioDevice;
					}
					hasError = true;
					Log.LogWarning("MiTAITelephonyService",
						"Unable to set audio alert device '" + alertAudioDevice
						+ "'");
				}
			}
			catch(Exception err)
			{
				Log.LogError("MiTaiTelephonyService", "An error occurred "
					+ "while setting the wave device " + alertAudioDevice
					+ ":", err);
			}
			if(hasError)
			{
				// The message box is marshalled onto the main UI thread because this can run
				// during startup off that thread.
				App.MainUIThread.SynchronizingObject.Invoke(
					new ShowMessageBoxDelegate(ShowMessageBox),
					new object[]{"erroruppercase","erroruppercase",
									"rs_unabletosetaudiodevice%%" + deviceList});
			}
		}

		private delegate void ShowMessageBoxDelegate(string caption, string title, string text);

		/// <summary>
		/// A background thread does not keep the process alive at exit.
		/// </summary>
		private static void ConfigureMiAudioAsync()
		{
			new Thread(_ConfigureMiAudioAsync)
			{
				IsBackground = true
			}.Start();
		}

		private static void _ConfigureMiAudioAsync()
		{
			try
			{
				AppSettingsService settings = (AppSettingsService)App.ServiceRegistry.Lookup(typeof(AppSettingsService).FullName);
				ITelephonyService telephonyService = (ITelephonyService)App.ServiceRegistry.Lookup(typeof(TelephonyService).FullName);

				// Teleworker mode sends the gateway IP from the stored TeleworkerSettings, and
				// other modes send the switch IP. Citrix mode outside teleworker makes no call,
				// and any exception is logged rather than thrown.
				if(settings.RunInTeleworkerMode)
				{
					TeleworkerSettings telSettings = (TeleworkerSettings)((Store)StoreService.Instance)["TeleworkerSettings"];

					telephonyService.ConfigureMiAudio(new TspParams(
						telSettings.GatewayIP, settings.DPExtension, settings.SPExtension,
						settings.RegistrationCode,
						SystemInformation.ComputerName, UserInfo.CurrentUserFullName, settings.SwitchIP));
				}
				else if(!settings.CitrixMode)
				{
					telephonyService.ConfigureMiAudio(new TspParams(
						settings.SwitchIP, settings.DPExtension, settings.SPExtension,
						settings.RegistrationCode,
						SystemInformation.ComputerName, UserInfo.CurrentUserFullName, settings.SwitchIP));
				}
			}
			catch(Exception e)
			{
				Log.LogException("ConfigureMiAudioAsync", e);
			}
		}

		/// <summary>
		/// Stops alerts and the sound instance before signalling the wave process. Unlike startup,
		/// it does not wait for that process to exit.
		/// </summary>
		public static void Shutdown()
		{
			AudibleAlerts.StopAnySound();

			SoundFactory.SoundInstance.Shutdown();

			ProcessShutdownSynchronizer meltafenShutdownSynchronizer = new ProcessShutdownSynchronizer("wave", "Meltafen.Wave.Exe.SharedMem");
			meltafenShutdownSynchronizer.ShutDownNoWait();
		}

		#endregion
	}
}

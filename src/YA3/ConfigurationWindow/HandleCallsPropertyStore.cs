/*
 * Keeps an editable copy of the call-handling device settings. The single instance loads the
 * default device, the prompt flag and three audio device names from the registered
 * AppSettingsService when it is first requested. Setters change only this copy, and Save writes
 * all five values back to the service, which keeps its old values until then.
 */
using System;
using SyriFen.Telephony;
using SyriFen.Framework;
using static SyriFen.Framework.App;

namespace SyriFen.YA3.ConfigurationWindow
{
	/// <summary>
	/// Summary description for HandleCallsPropertyStore.
	/// </summary>
	internal class HandleCallsPropertyStore
	{
		private static HandleCallsPropertyStore instance;
		private bool initialized;

		private DeviceType defaultDevice;
		private bool prompt;
		private String audioInputDevice;
		private String audioOutputDevice;
		private String audioAlertDevice;	

		public DeviceType DefaultDevice{get{return defaultDevice;} set{defaultDevice = value;}}
		public bool PromptDeviceSelectionWindow{get{return prompt;} set{prompt = value;}}
		public String AudioInputDevice{get{return audioInputDevice;} set{audioInputDevice = value;}}
		public String AudioOutputDevice{get{return audioOutputDevice;} set{audioOutputDevice = value;}}
		public String AudioAlertDevice{get{return audioAlertDevice;} set{audioAlertDevice = value;}}
		public static HandleCallsPropertyStore Instance
		{
			get
			{
				// The first access builds the instance and loads the settings. Later accesses
				// return the same object, so unsaved edits stay visible to every later caller.
				if (instance == null)
				{
					instance = new HandleCallsPropertyStore();
				}
				return instance;
			}
		}

		private HandleCallsPropertyStore()
		{
			Initialize();
		}

		private void Initialize()
		{
			// The cast expects the registry to hold an AppSettingsService under this key; any
			// other type throws InvalidCastException.
			AppSettingsService appSettings = (AppSettingsService)ServiceRegistry.Lookup("SyriFen.YA3.AppSettingsService");
			defaultDevice = appSettings.DefaultDevice;
			prompt = appSettings.PromptDeviceSelectionWindow;
			audioInputDevice = appSettings.AudioInputDevice;
			audioOutputDevice = appSettings.AudioOutputDevice;
			audioAlertDevice = appSettings.AudioAlertDevice;

			this.initialized = true;
		}

		public void Save()
		{
			// The service is looked up again here instead of being kept from Initialize. Every
			// field is then copied back, whether it was edited or not.
			AppSettingsService appSettings = (AppSettingsService)ServiceRegistry.Lookup("SyriFen.YA3.AppSettingsService");
			appSettings.DefaultDevice = defaultDevice;
			appSettings.PromptDeviceSelectionWindow = prompt;
			appSettings.AudioInputDevice = audioInputDevice;
			appSettings.AudioOutputDevice = audioOutputDevice;
			appSettings.AudioAlertDevice = audioAlertDevice;
		}
	}
}

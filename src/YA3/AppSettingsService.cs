/*
 * Keeps the application's user settings in one process-wide object, loads them from the store
 * service at boot and hands them back to it at shutdown. A private serializable Settings class
 * holds each value as a field whose initializer is its default. It writes the values under fixed
 * key names and reads each key back in its own try block, so a missing key leaves that default in
 * place. AppSettingsService is reached through the lazily created Instance. IBootable.Initialize
 * swaps in the stored Settings object and registers the service, and IBootable.Shutdown puts the
 * current object back into the store and unregisters the service. Most properties wrap one field
 * under lock(this), many getters substitute defaults for null or empty values, and most setters
 * raise Changed through Events.FireAsync.
 */
using System;
using System.Resources;
using System.Security.Cryptography;
using System.Runtime.Serialization;
using System.Windows.Forms;
using SyriFen.BootStrapper;
using SyriFen.Framework;
using SyriFen.Library;
using SyriFen.Text;
using SyriFen.Telephony;
using NameDisplayFormat = SyriFen.Search.NameDisplayFormat;

namespace SyriFen.YA3
{
	/// <summary>
	/// The second Prerequisite name is the same one Initialize passes to App.ServiceRegistry.Lookup
	/// to reach the store service.
	/// </summary>
	[BootableAttribute(BootableType.Service)]
	[PrerequisiteAttribute("SyriFen.Framework.HelpService.HelpService")]
	[PrerequisiteAttribute("SyriFen.Framework.StoreService")]
	public class AppSettingsService : StandardService, IBootable
	{
		/// <summary>
		/// The key names in GetObjectData and in the serialization constructor must stay identical
		/// for stored values to load. Several keys differ from their field names (IdleEnabled,
		/// KMEnabled, KMFolders, RecdDir, ScreenPopInfoTable), so renaming a key on only one side
		/// silently drops that value on the next load.
		/// </summary>
		[Serializable]
		private class Settings : ISerializable, ICloneable
		{
			/// <summary>
			/// The three audio getters fall back to these initializer values, read from a freshly
			/// built Settings, whenever the stored device name is null or empty.
			/// </summary>
			public string audioInputDevice = "System Default";
			public string audioOutputDevice = "System Default";
			public string audioAlertDevice = "System Default";
			/// <summary>
			/// 0 stands for no account code; on load, any stored value outside 2 to 12 is reset to
			/// 0.
			/// </summary>
			public int AccountCodeLength = 0;
			/// <summary>
			/// The four collab fields have no initializer, so they start as null; their getters
			/// wrap them in StringTools.NotNull.
			/// </summary>
			public string collab_password;
			public string collab_serverip;
			public string collab_serverPort;
			public string collab_userName;
			public bool collab_isAdministrator = false;
			public bool kmEnabled = false;
			public string kmFolders = "";
			/// <summary>
			/// For an empty stored value the Country getter does not use this initializer; it
			/// builds its fallback from ToneHelper.Country.NorthAmerica instead.
			/// </summary>
			public string Country = "northamerica";
			public DeviceType DefaultDevice = DeviceType.DeskPhone;
			public NameDisplayFormat DefaultNameFormat = NameDisplayFormat.FirstMiddleLast;
			public string DiallingPrefix = "";
			public string dpExtension = "";
			public bool FirstRun = true;
			public bool idleEnabled = true;
			public int InternalNumberLength = 4;
			public string Language = "english";
			public int minutesToIdle = 10;
			public bool onDemandPresenceEnabled = false;
			public PhoneModel PhoneModel = PhoneModel.Avaya6210Phone;
			public bool PopupChatWindow = true;
			public bool DisplayOnlyMainExtensionsMissedCalls = false;
			public bool Pro = true;
			public bool PromptDeviceSelectionWindow = true;
			public string receivedFilesDirectory = "";
			public string registrationCode = "";
			/// <summary>
			/// Starts as an empty table, so the cloning getter and setter have something to work on
			/// even when nothing was stored.
			/// </summary>
			public ScreenPopInfoTable ScreenPopTable = new ScreenPopInfoTable();
			public bool ShowChatQuitConfirmation = true;
			public bool ShowDeleteContactsConfirmation = true;
			public bool ShowDialPadWarning = true;
			public bool ShowExitConfirmation = true;
			public string spExtension = "";
			public bool SupressDeviceSelectionWindow = false;
			public string switchIP = "";
			public TelephonySource telephonySource = TelephonySource.LanTelephony;
			public string userID = "";
			public string Version = "";
			public string VoicemailNumber = "";

			// web preferences
			public bool webAlwaysOn = false;
			public string webDefaultURL = "about:blank";
			public bool webShowWebWindow = false;
			public string webURL = "about:blank";
			public bool webUserModifiable = true;
			public string wiredRedUID = "";
			/// <summary>
			/// GetObjectData does not write this field; the serialization constructor copies
			/// switchIP into it, so after a load it equals the stored switchIP until RealSwitchIP
			/// is set.
			/// </summary>
			public string realSwitchIP = "";
			public bool userCanConfigureUSBDevices = false;
			/// <summary>
			/// GetObjectData writes neither runInTeleworkerMode, citrixMode and connectedToYAServer
			/// nor VoicemailNumber, so every load starts them again from these initializers.
			/// </summary>
			public bool runInTeleworkerMode = false;
			public bool citrixMode = false;
			public bool connectedToYAServer = false;
			private ResourceManager rm = ResourceHelper.GetResourceManager();

			/// <summary>
			/// Gives the plain defaults; the service constructor, Clone and the audio getters all
			/// build their objects through it.
			/// </summary>
			public Settings() {}

			/// <summary>
			/// The formatter calls this with the stored key-value pairs. A missing key makes
			/// SerializationInfo throw SerializationException, which is swallowed. The field
			/// therefore keeps its initializer value and the remaining keys are still read.
			/// </summary>
			protected Settings (SerializationInfo info, StreamingContext context)
				: this()
			{
				try
				{
					Country = info.GetString("Country");
				}
				catch (SerializationException){}

				try
				{
					// Enumerations come back as Int32 and are cast. The cast does not check that
					// the number names a defined member, so an unknown number is kept as is.
					// InvalidCastException covers a stored value that cannot convert to Int32.
					DefaultDevice =
						(DeviceType)info.GetInt32("DefaultDevice");
				}
				catch (SerializationException){}
				catch (System.InvalidCastException){}

				try
				{
					DefaultNameFormat =
						(NameDisplayFormat)info.GetInt32("DefaultNameFormat");
				}
				catch (SerializationException){}

				try
				{
					DiallingPrefix = info.GetString("DiallingPrefix");
				}
				catch (SerializationException){}

				try
				{
					FirstRun = info.GetBoolean("FirstRun");
				}
				catch (SerializationException){}

				try
				{
					InternalNumberLength = info.GetInt32("InternalNumberLength");
				}
				catch (SerializationException){}

				try
				{
					AccountCodeLength = info.GetInt32("AccountCodeLength");
				}
				catch (SerializationException)
				{}
				finally
				{
					// The finally block runs whether or not the key was found, so the range check
					// also covers the default. A stored 8 stays 8, a stored 1 or 13 becomes 0, and
					// a missing key leaves 0.
					if (AccountCodeLength < 2 || AccountCodeLength > 12) AccountCodeLength = 0;
				}

				try
				{
					Language = info.GetString("Language");
				}
				catch (SerializationException){}

				try
				{
					PhoneModel =
						(PhoneModel)info.GetInt32("PhoneModel");
				}
				catch (SerializationException){}
				catch (System.InvalidCastException){}

				try
				{
					Pro = info.GetBoolean("Pro");
				}
				catch (SerializationException){}

				try
				{
					PromptDeviceSelectionWindow = info.GetBoolean("PromptDeviceSelectionWindow");
				}
				catch (SerializationException){}

				try
				{
					onDemandPresenceEnabled = info.GetBoolean("onDemandPresenceEnabled");
				}
				catch (SerializationException) {}

				try
				{
					ShowExitConfirmation = info.GetBoolean("ShowExitConfirmation");
				}
				catch (SerializationException){}

				try
				{
					ShowChatQuitConfirmation = info.GetBoolean("ShowChatQuitConfirmation");
				}
				catch (SerializationException) {}

				try
				{
					ShowDeleteContactsConfirmation = info.GetBoolean("ShowDeleteContactsConfirmation");
				}
				catch (SerializationException) {}

				try
				{
					ShowDialPadWarning = info.GetBoolean("ShowDialPadWarning");
				}
				catch (SerializationException) {}

				try
				{
					Version = info.GetString("Version");
				}
				catch (SerializationException){}

				try
				{
					audioInputDevice = info.GetString("audioInputDevice");
				}
				catch (SerializationException){}

				try
				{
					audioOutputDevice = info.GetString("audioOutputDevice");
				}
				catch (SerializationException){}

				try
				{
					audioAlertDevice = info.GetString("audioAlertDevice");
				}
				catch (SerializationException){}

				try
				{
					dpExtension = info.GetString("dpExtension");
				}
				catch (SerializationException){}

				try
				{
					spExtension = info.GetString("spExtension");
				}
				catch (SerializationException){}

				try
				{
					registrationCode = info.GetString("registrationCode");
				}
				catch (SerializationException){}

				try
				{
					switchIP = info.GetString("switchIP");
					// realSwitchIP is set only when the switchIP key is present; otherwise it
					// keeps its empty initializer.
					realSwitchIP = switchIP;
				}
				catch (SerializationException){}

				try
				{
					wiredRedUID = info.GetString("wiredRedUID");
				}
				catch (SerializationException){}

				try
				{
					userID = info.GetString("userID");
				}
				catch (SerializationException){}

				try
				{
					minutesToIdle = info.GetInt32("minutesToIdle");
				}
				catch (SerializationException){}

				try
				{
					// The key is IdleEnabled with a capital I, the same spelling GetObjectData
					// writes.
					idleEnabled = info.GetBoolean("IdleEnabled");
				}
				catch (SerializationException){}

				try
				{
					kmEnabled = info.GetBoolean("KMEnabled");
				}
				catch (SerializationException){}

				try
				{
					kmFolders = info.GetString("KMFolders");
				}
				catch (SerializationException){}

				try
				{
					SupressDeviceSelectionWindow = info.GetBoolean("SupressDeviceSelectionWindow");
				}
				catch (SerializationException){}

				try
				{
					// The key is RecdDir rather than the field name. Here and in several later
					// reads the catch takes every exception, not just SerializationException, so a
					// value of the wrong type also falls back to the default.
					receivedFilesDirectory = info.GetString("RecdDir");
				}
				catch {}

				try
				{
					collab_userName = info.GetString("collab_userName");
				}
				catch {}

				try
				{
					collab_password = info.GetString("collab_password");
				}
				catch {}

				try
				{
					collab_serverip = info.GetString("collab_serverip");
				}
				catch {}

				try
				{
					collab_serverPort = info.GetString("collab_serverPort");
				}
				catch {}

				try
				{
					collab_isAdministrator = info.GetBoolean("collab_isAdministrator");
				}
				catch {}

				try
				{
					// The telephony source comes back as a number and is cast like the other
					// enumerations above.
					telephonySource = (TelephonySource)info.GetInt32("telephonySource");
				}
				catch (SerializationException) {}

				try {
					// The screen-pop table is a nested object read with GetValue; a missing key
					// leaves the empty table from the initializer.
					ScreenPopTable = (ScreenPopInfoTable)info.GetValue("ScreenPopInfoTable",typeof(ScreenPopInfoTable));
				} catch (SerializationException) {}

				try
				{
					PopupChatWindow = info.GetBoolean("PopupChatWindow");
				}
				catch (SerializationException) {}

				try
				{
					DisplayOnlyMainExtensionsMissedCalls = info.GetBoolean("DisplayOnlyMainExtensionsMissedCalls");
				}
				catch (SerializationException) {}

				try
				{
					webAlwaysOn = info.GetBoolean("webAlwaysOn");
				}
				catch {}

				try
				{
					webDefaultURL = info.GetString("webDefaultURL");
				}
				catch {}

				try
				{
					webShowWebWindow = info.GetBoolean("webShowWebWindow");
				}
				catch {}

				try
				{
					webURL = info.GetString("webURL");
				}
				catch {}

				try
				{
					webUserModifiable = info.GetBoolean("webUserModifiable");
				}
				catch {}

				try
				{
					userCanConfigureUSBDevices = info.GetBoolean("userCanConfigureUSBDevices");
				}
				catch {}
			}

			/// <summary>
			/// Each field written here needs a matching try block in the serialization constructor
			/// under the same key, or it will not load. realSwitchIP, VoicemailNumber,
			/// runInTeleworkerMode, citrixMode and connectedToYAServer are not written.
			/// </summary>
			public void GetObjectData (SerializationInfo info,
				StreamingContext context)
			{
				info.AddValue("AccountCodeLength", AccountCodeLength);
				info.AddValue("audioInputDevice", audioInputDevice);
				info.AddValue("audioOutputDevice", audioOutputDevice);
				info.AddValue("audioAlertDevice", audioAlertDevice);
				info.AddValue("collab_userName", collab_userName);
				info.AddValue("collab_password", collab_password);
				info.AddValue("collab_serverip", collab_serverip);
				info.AddValue("collab_serverPort", collab_serverPort);
				info.AddValue("collab_isAdministrator", collab_isAdministrator);
				info.AddValue("Country", Country);
				// The enumerations are written as their numbers: Mono's SOAP reader hands an
				// enumeration member of an ISerializable object back as its default value.
				info.AddValue("DefaultDevice", (int)DefaultDevice);
				info.AddValue("DefaultNameFormat", (int)DefaultNameFormat);
				info.AddValue("DiallingPrefix", DiallingPrefix);
				info.AddValue("dpExtension", dpExtension);
				info.AddValue("FirstRun", FirstRun);
				info.AddValue("IdleEnabled", idleEnabled);
				info.AddValue("InternalNumberLength", InternalNumberLength);
				info.AddValue("KMEnabled", kmEnabled);
				info.AddValue("KMFolders", kmFolders);
				info.AddValue("Language", Language);
				info.AddValue("minutesToIdle", minutesToIdle);
				info.AddValue("onDemandPresenceEnabled", onDemandPresenceEnabled);
				info.AddValue("PhoneModel", (int)PhoneModel);
				info.AddValue("PopupChatWindow", PopupChatWindow);
				info.AddValue("DisplayOnlyMainExtensionsMissedCalls", DisplayOnlyMainExtensionsMissedCalls);
				info.AddValue("Pro", Pro);
				info.AddValue("PromptDeviceSelectionWindow",
					PromptDeviceSelectionWindow);
				info.AddValue("RecdDir", receivedFilesDirectory);
				info.AddValue("registrationCode", registrationCode);
				// Giving the type records the table as a ScreenPopInfoTable, the same type the
				// constructor's GetValue call asks for.
				info.AddValue("ScreenPopInfoTable", ScreenPopTable,typeof(ScreenPopInfoTable));
				info.AddValue("ShowChatQuitConfirmation", ShowChatQuitConfirmation);
				info.AddValue("ShowDeleteContactsConfirmation", ShowDeleteContactsConfirmation);
				info.AddValue("ShowDialPadWarning", ShowDialPadWarning);
				info.AddValue("ShowExitConfirmation", ShowExitConfirmation);
				info.AddValue("spExtension", spExtension);
				info.AddValue("SupressDeviceSelectionWindow",
					SupressDeviceSelectionWindow );
				info.AddValue("switchIP", switchIP);
				info.AddValue("telephonySource", (int)telephonySource);
				info.AddValue("userID", userID);
				info.AddValue("Version", Version);
				info.AddValue("webAlwaysOn", webAlwaysOn);
				info.AddValue("webDefaultURL", webDefaultURL);
				info.AddValue("webShowWebWindow", webShowWebWindow);
				info.AddValue("webURL", webURL);
				info.AddValue("webUserModifiable", webUserModifiable);
				info.AddValue("wiredRedUID", wiredRedUID);
				info.AddValue("userCanConfigureUSBDevices", userCanConfigureUSBDevices);
			}

			/// <summary>
			/// Builds a new Settings through an object initializer, assigning each listed field
			/// from this instance.
			/// </summary>
			public object Clone()
			{
				return new Settings()
				{
					AccountCodeLength = this.AccountCodeLength,
					audioAlertDevice = this.audioAlertDevice,
					audioInputDevice = this.audioInputDevice,
					audioOutputDevice = this.audioOutputDevice,
					collab_isAdministrator = this.collab_isAdministrator,
					collab_password = this.collab_password,
					collab_serverip = this.collab_serverip,
					collab_serverPort = this.collab_serverPort,
					collab_userName = this.collab_userName,
					Country = this.Country,
					DefaultDevice = this.DefaultDevice,
					DefaultNameFormat = this.DefaultNameFormat,
					DiallingPrefix = this.DiallingPrefix,
					dpExtension = this.dpExtension,
					FirstRun = this.FirstRun,
					idleEnabled = this.idleEnabled,
					InternalNumberLength = this.InternalNumberLength,
					kmEnabled = this.kmEnabled,
					kmFolders = this.kmFolders,
					Language = this.Language,
					minutesToIdle = this.minutesToIdle,
					onDemandPresenceEnabled = this.onDemandPresenceEnabled,
					PhoneModel = this.PhoneModel,
					PopupChatWindow = this.PopupChatWindow,
					DisplayOnlyMainExtensionsMissedCalls = this.DisplayOnlyMainExtensionsMissedCalls,
					Pro = this.Pro,
					PromptDeviceSelectionWindow = this.PromptDeviceSelectionWindow,
					realSwitchIP = this.realSwitchIP,
					receivedFilesDirectory = this.receivedFilesDirectory,
					registrationCode = this.registrationCode,
					rm = this.rm,
					runInTeleworkerMode = this.runInTeleworkerMode,
					ScreenPopTable = this.ScreenPopTable,
					ShowChatQuitConfirmation = this.ShowChatQuitConfirmation,
					ShowDeleteContactsConfirmation = this.ShowDeleteContactsConfirmation,
					ShowDialPadWarning = this.ShowDialPadWarning,
					ShowExitConfirmation = this.ShowExitConfirmation,
					spExtension = this.spExtension,
					SupressDeviceSelectionWindow = this.SupressDeviceSelectionWindow,
					switchIP = this.switchIP,
					telephonySource = this.telephonySource,
					userID = this.userID,
					Version = this.Version,
					VoicemailNumber = this.VoicemailNumber,
					webAlwaysOn = this.webAlwaysOn,
					webDefaultURL = this.webDefaultURL,
					webShowWebWindow = this.webShowWebWindow,
					webURL = this.webURL,
					webUserModifiable = this.webUserModifiable,
					wiredRedUID = this.wiredRedUID,
					citrixMode = this.citrixMode
				};
			}
		}

		/// <summary>
		/// Every raise in this class constructs AppSettingsChangedEventArgs with no arguments.
		/// </summary>
		public delegate void AppSettingsChangedEventHandler(object sender,AppSettingsChangedEventArgs args);

		/// <summary>
		/// Created on the first read of Instance and reused by every later caller.
		/// </summary>
		private static AppSettingsService instance;

		/// <summary>
		/// Holds the current values. Initialize replaces the whole object with the stored one, and
		/// Shutdown hands it back to the store. Properties reach it under lock(this).
		/// </summary>
		private Settings settings;
		/// <summary>
		/// Set in Initialize and cleared in Shutdown. Shutdown writes through it only while started
		/// is true, which Initialize sets after obtaining it.
		/// </summary>
		private StoreService storeService;
		public event AppSettingsChangedEventHandler Changed;

		/// <summary>
		/// Private, so Instance is the only way to obtain the service; until Initialize runs, the
		/// properties report the Settings defaults.
		/// </summary>
		private AppSettingsService()
		{
			settings = new Settings();
		}

		public static AppSettingsService Instance
		{
			get
			{
				// Locking on the type object lets two threads calling at once still end up with a
				// single instance; the lock is taken on every read, not just the first.
				lock(typeof(AppSettingsService))
				{
					if (instance == null)
						instance = new AppSettingsService();
					return instance;
				}
			}
		}

		/// <summary>
		/// Setters call this while still holding lock(this), so the event is passed to
		/// Events.FireAsync before the lock is released.
		/// </summary>
		private void OnChanged(AppSettingsChangedEventArgs args)
		{
			Events.FireAsync(Changed,this,args);
		}

		#region IBootable members

		/// <summary>
		/// The started flag makes repeat calls do nothing until Shutdown clears it. The method
		/// fetches the store service from the registry and uses the object kept under this class's
		/// full name if it is a Settings. Otherwise the constructor defaults stay. It then
		/// registers the service under that same name.
		/// </summary>
		void IBootable.Initialize()
		{
			lock(this)
			{
				if (!started)
				{
					string serviceName = this.GetType().FullName;

					storeService = (StoreService)App.ServiceRegistry.Lookup("SyriFen.Framework.StoreService");
					// The store is indexed twice; a stored value of another type is dropped by the
					// as cast below and the defaults stay.
					if(storeService[serviceName] != null)
					{
						Settings settings = storeService[serviceName] as Settings;
						if (settings != null) this.settings = settings;
					}
					App.ServiceRegistry.Add(serviceName,this);
					started = true;
				}
			}
		}

		/// <summary>
		/// Does nothing unless Initialize has run; the order of steps keeps the store reference
		/// usable for the write before it is set to null.
		/// </summary>
		void IBootable.Shutdown()
		{
			lock(this)
			{
				if (started)
				{
					string serviceName = this.GetType().FullName;
					// The key is the full type name, the same one Initialize reads, so the next
					// Initialize finds this object.
					storeService[serviceName] = settings;
					App.ServiceRegistry.Remove(serviceName);
					storeService = null;
					started = false;
				}
			}
		}
		string IBootable.ID
		{
			get
			{
				return "App Settings Service";
			}
		}
		#endregion

		/// <summary>
		/// The setter stores any number without the 2 to 12 check applied on load, and raises
		/// Changed even when the value is unchanged.
		/// </summary>
		public int AccountCodeLength
		{
			get {lock(this) {	return settings.AccountCodeLength;}}
			set
			{
				lock(this)
				{
					settings.AccountCodeLength = value;
					OnChanged(new AppSettingsChangedEventArgs());
				}
			}
		}

		/// <summary>
		/// The executable's startup folder from Windows Forms; SoundRoot and Ringtones append
		/// subfolders to it.
		/// </summary>
		public string AppDirectory
		{
			get
			{
				return System.Windows.Forms.Application.StartupPath;
			}
		}

		public string AudioAlertDevice
		{
			get {lock(this)
			{
				// A null or empty stored name returns System Default from a fresh Settings; any
				// other value is returned unchanged.
				Settings definaltSettings = new Settings();
				if (StringTools.NotNull(settings.audioAlertDevice).Length == 0)
					return definaltSettings.audioAlertDevice;
				return StringTools.NotNull(settings.audioAlertDevice);
			}}  //Gets the alert device
			set
			{
				lock(this)
				{
					settings.audioAlertDevice = value;
					OnChanged(new AppSettingsChangedEventArgs());
				}
			}	//Sets the alert device
		}

		public string AudioInputDevice
		{
			get {lock(this)
			{
				// Uses the same empty-name fallback as AudioAlertDevice.
				Settings definaltSettings = new Settings();
				if (StringTools.NotNull(settings.audioInputDevice).Length == 0)
					return definaltSettings.audioInputDevice;
				return StringTools.NotNull(settings.audioInputDevice);
			}}
			set
			{
				lock(this)
				{
					settings.audioInputDevice = value;
					OnChanged(new AppSettingsChangedEventArgs());
				}
			}
		}

		public string AudioOutputDevice
		{
			get {lock(this)
			{
				// Uses the same empty-name fallback as AudioAlertDevice.
				Settings definaltSettings = new Settings();
				if (StringTools.NotNull(settings.audioOutputDevice).Length == 0)
					return definaltSettings.audioOutputDevice;
				return StringTools.NotNull(settings.audioOutputDevice);
			}}
			set
			{
				lock(this)
				{
					settings.audioOutputDevice = value;
					OnChanged(new AppSettingsChangedEventArgs());
				}
			}
		}

		public bool CollabIsAdministrator
		{
			get {lock(this) {return settings.collab_isAdministrator;}}
			set
			{
				lock(this)
				{
					settings.collab_isAdministrator = value;
					OnChanged(new AppSettingsChangedEventArgs());
				}
			}
		}

		public string CollabPassword
		{
			// Returns an empty string rather than the null these fields hold when nothing was
			// stored or set.
			get {lock(this){ return StringTools.NotNull(settings.collab_password);}}
			set
			{
				lock(this)
				{
					settings.collab_password = value;
					OnChanged(new AppSettingsChangedEventArgs());
				}
			}
		}

		public string CollabServerIP
		{
			get {lock(this) {return StringTools.NotNull(settings.collab_serverip);}}
			set
			{
				lock(this)
				{
					settings.collab_serverip = value;
					OnChanged(new AppSettingsChangedEventArgs());
				}
			}
		}

		public string CollabServerPort
		{
			get {lock(this) {return StringTools.NotNull(settings.collab_serverPort);}}
			set
			{
				lock(this)
				{
					settings.collab_serverPort = value;
					OnChanged(new AppSettingsChangedEventArgs());
				}
			}
		}

		public string CollabUserName
		{
			get {lock(this) {return StringTools.NotNull(settings.collab_userName);}}
			set
			{
				lock(this)
				{
					settings.collab_userName = value;
					OnChanged(new AppSettingsChangedEventArgs());
				}
			}
		}

		public string Country
		{
			get
			{
				lock(this)
				{
					string val = StringTools.NotNull(settings.Country);
					// A null or empty stored country yields the lower-cased string form of
					// ToneHelper.Country.NorthAmerica instead of an empty string.
					return (val.Length==0)? Convert.ToString(ToneHelper.Country.NorthAmerica).ToLower():val;
				}
			}
			set
			{
				lock(this)
				{
					settings.Country = value;
					OnChanged(new AppSettingsChangedEventArgs());
				}
			}
		}

		public DeviceType DefaultDevice
		{
			get
			{
				lock(this)
				{
					return settings.DefaultDevice;
				}
			}
			set
			{
				lock(this)
				{
					settings.DefaultDevice = value;
					OnChanged(new AppSettingsChangedEventArgs());
				}
			}
		}

		public string DefaultExtension
		{
			get
			{
				lock(this)
				{
					// DeskPhone selects dpExtension, and any other device type selects
					// spExtension. Unlike DPExtension and SPExtension, the raw field is returned
					// without StringTools.NotNull.
					return (settings.DefaultDevice == DeviceType.DeskPhone)? settings.dpExtension:settings.spExtension;
				}
			}
		}

		public NameDisplayFormat DefaultNameFormat
		{
			get
			{
				lock(this)
				{
					return settings.DefaultNameFormat;
				}
			}
			set
			{
				lock(this)
				{
					// Changed fires only when the format actually differs; setting the current
					// value again stays silent.
					if (settings.DefaultNameFormat != value)
					{
						settings.DefaultNameFormat = value;
						OnChanged(new AppSettingsChangedEventArgs());
					}
				}
			}
		}

		public string DiallingPrefix
		{
			get
			{
				lock(this)
				{
					return StringTools.NotNull(settings.DiallingPrefix);
				}
			}
			set
			{
				lock(this)
				{
					settings.DiallingPrefix = value;
					OnChanged(new AppSettingsChangedEventArgs());
				}
			}
		}

		public string DPExtension
		{
			get
			{
				lock(this)
				{
					// A null stored extension reads as an empty string.
					return StringTools.NotNull(settings.dpExtension);
				}
			}
			set
			{
				lock(this)
				{
					settings.dpExtension = value;
					OnChanged(new AppSettingsChangedEventArgs());
				}
			}
		}

		public bool FirstRun
		{
			get
			{
				lock(this)
				{
					return settings.FirstRun;
				}
			}
			set
			{
				lock(this)
				{
					settings.FirstRun = value;
					OnChanged(new AppSettingsChangedEventArgs());
				}
			}
		}

        public bool IdleEnabled
        {
            get
            {
				lock(this)
				{
					return settings.idleEnabled;
				}
            }
            set
            {
				lock(this)
				{
					settings.idleEnabled = value;
					OnChanged(new AppSettingsChangedEventArgs());
				}
            }
        }

		public int InternalNumberLength
		{
			get
			{
				lock(this)
				{
					// Never reports less than 4: a stored 3 reads as 4 and a stored 6 reads as 6.
					// The setter stores the value as given, so the floor applies only when
					// reading.
					return Math.Max(settings.InternalNumberLength, 4);
				}
			}
			set
			{
				lock(this)
				{
					settings.InternalNumberLength = value;
					OnChanged(new AppSettingsChangedEventArgs());
				}
			}
		}

		public bool KMEnabled
		{
			// KMEnabled and KMFolders read and write the fields directly, outside lock(this), and
			// their setters raise no Changed event.
			get	{ return settings.kmEnabled; }
			set { settings.kmEnabled = value; }
		}

		public string KMFolders
		{
			get	{ return settings.kmFolders; }
			set { settings.kmFolders = value; }
		}

		public string Language
		{
			get
			{
				lock(this)
				{
					string val = StringTools.NotNull(settings.Language);
					// A null or empty stored language reads as english.
					return (val.Length==0)? "english":val;
				}
			}
			set
			{
				lock(this)
				{
					settings.Language = value;
					OnChanged(new AppSettingsChangedEventArgs());
				}
			}
		}

		public int MinutesToIdle
		{
			get
			{
				lock(this)
				{
					return settings.minutesToIdle;
				}
			}
			set
			{
				lock(this)
				{
					settings.minutesToIdle = value;
					OnChanged(new AppSettingsChangedEventArgs());
				}
			}
		}

		public bool OnDemandPresenceEnabled
		{
			get
			{
				lock(this)
				{
					return settings.onDemandPresenceEnabled;
				}
			}
			set
			{
				lock(this)
				{
					// This setter raises no Changed event.
					settings.onDemandPresenceEnabled = value;
				}
			}
		}

		public PhoneModel PhoneModel
		{
			get
			{
				lock(this)
				{
					return settings.PhoneModel;
				}
			}
			set
			{
				lock(this)
				{
					settings.PhoneModel = value;
					OnChanged(new AppSettingsChangedEventArgs());
				}
			}
		}

		public bool PopupChatWindow
		{
			get
			{
				lock(this)
				{
					return settings.PopupChatWindow;
				}
			}
			set
			{
				lock(this)
				{
					settings.PopupChatWindow = value;
					OnChanged(new AppSettingsChangedEventArgs());
				}
			}
		}

		public bool DisplayOnlyMainExtensionsMissedCalls
		{
			get
			{
				lock(this)
				{
					return settings.DisplayOnlyMainExtensionsMissedCalls;
				}
			}
			set
			{
				lock(this)
				{
					settings.DisplayOnlyMainExtensionsMissedCalls = value;
					OnChanged(new AppSettingsChangedEventArgs());
				}
			}
		}

		public bool Professional
		{
			get
			{
				lock(this)
				{
					// Maps to the Pro field, which is stored under the key Pro.
					return settings.Pro;
				}
			}
			set
			{
				lock(this)
				{
					settings.Pro = value;
					OnChanged(new AppSettingsChangedEventArgs());
				}
			}
		}

		public bool PromptDeviceSelectionWindow
		{
			get
			{
				lock(this)
				{
					return settings.PromptDeviceSelectionWindow;
				}
			}
			set
			{
				lock(this)
				{
					settings.PromptDeviceSelectionWindow = value;
					OnChanged(new AppSettingsChangedEventArgs());
				}
			}
		}

		public string ReceivedFilesDirectory
		{
			get
			{
				lock(this)
				{
					return StringTools.NotNull(settings.receivedFilesDirectory);
				}
			}
			set
			{
				lock(this)
				{
					settings.receivedFilesDirectory = value;
					OnChanged(new AppSettingsChangedEventArgs());
				}
			}
		}

		public string RegistrationCode
		{
			get
			{
				lock(this)
				{
					return StringTools.NotNull(settings.registrationCode);
				}
			}
			set
			{
				lock(this)
				{
					settings.registrationCode = value;
					OnChanged(new AppSettingsChangedEventArgs());
				}
			}
		}

		public ScreenPopInfoTable ScreenPopInfoTable
		{
			get
			{
				lock(this)
				{
					// Returns and stores the result of ScreenPopInfoTable.Clone rather than the
					// held or passed table itself. The setter calls Clone on value, so a null
					// value throws NullReferenceException.
					return settings.ScreenPopTable.Clone();
				}
			}
			set
			{
				lock(this)
				{
					settings.ScreenPopTable = value.Clone();
					OnChanged(new AppSettingsChangedEventArgs());
				}
			}
		}

		public bool ShowChatQuitConfirmation
		{
			get
			{
				lock(this)
				{
					return settings.ShowChatQuitConfirmation;
				}
			}
			set
			{
				lock(this)
				{
					// This setter and the next three fire Changed only when the flag actually
					// flips.
					if (value != settings.ShowChatQuitConfirmation)
					{
						settings.ShowChatQuitConfirmation = value;
						OnChanged(new AppSettingsChangedEventArgs());
					}
				}
			}
		}

		public bool ShowDeleteContactsConfirmation
		{
			get
			{
				lock(this)
				{
					return settings.ShowDeleteContactsConfirmation;
				}
			}
			set
			{
				lock(this)
				{
					if (value != settings.ShowDeleteContactsConfirmation)
					{
						settings.ShowDeleteContactsConfirmation = value;
						OnChanged(new AppSettingsChangedEventArgs());
					}
				}
			}
		}

		public bool ShowDialPadWarning
		{
			get
			{
				lock(this)
				{
					return settings.ShowDialPadWarning;
				}
			}
			set
			{
				lock(this)
				{
					if (value != settings.ShowDialPadWarning)
					{
						settings.ShowDialPadWarning = value;
						OnChanged(new AppSettingsChangedEventArgs());
					}
				}
			}
		}

		public bool ShowExitConfirmation
		{
			get
			{
				lock(this)
				{
					return settings.ShowExitConfirmation;
				}
			}
			set
			{
				lock(this)
				{
					if (value != settings.ShowExitConfirmation)
					{
						settings.ShowExitConfirmation = value;
						OnChanged(new AppSettingsChangedEventArgs());
					}
				}
			}
		}

		public string SoundRoot
		{
			get
			{
				// Joins with a backslash: a startup path of C:\App gives C:\App\sounds\.
				return AppDirectory + @"\sounds\";
			}
		}

		public string Ringtones
		{
			get
			{
				return AppDirectory + @"\ringtones\";
			}
		}

		public string SPExtension
		{
			get
			{
				lock(this)
				{
					return StringTools.NotNull(settings.spExtension);
				}
			}
			set
			{
				lock(this)
				{
					settings.spExtension = value;
					OnChanged(new AppSettingsChangedEventArgs());
				}
			}
		}

		public bool SupressDeviceSelectionWindow
		{
			get
			{
				lock(this)
				{
					return settings.SupressDeviceSelectionWindow;
				}
			}
			set
			{
				lock(this)
				{
					settings.SupressDeviceSelectionWindow = value;
					OnChanged(new AppSettingsChangedEventArgs());
				}
			}
		}

		public string SwitchIP
		{
			get
			{
				lock(this)
				{
					return StringTools.NotNull(settings.switchIP);
				}
			}
			set
			{
				lock(this)
				{
					// Setting switchIP does not update realSwitchIP; the two match only right
					// after a load.
					settings.switchIP = value;
					OnChanged(new AppSettingsChangedEventArgs());
				}
			}
		}

		public TelephonySource TelephonySource
		{
			get
			{
				lock(this) {return settings.telephonySource;}
			}
			set
			{
				lock(this)
				{
					// This setter raises no Changed event.
					settings.telephonySource = value;
				}
			}
		}

		public string UserID
		{
			get
			{
				lock(this)
				{
					// Returns the raw field without StringTools.NotNull, so it can be null when
					// the stored userID was null.
					return settings.userID;
				}
			}
			set
			{
				lock(this)
				{
					settings.userID = value;
					OnChanged(new AppSettingsChangedEventArgs());
				}
			}
		}

		public string Version
		{
			get
			{
				lock(this)
				{
					return StringTools.NotNull(settings.Version);
				}
			}
			set
			{
				lock(this)
				{
					settings.Version = value;
					OnChanged(new AppSettingsChangedEventArgs());
				}
			}
		}

		public string VoicemailNumber
		{
			get
			{
				lock(this)
				{
					// A value set here is not written by GetObjectData, so after a reload it reads
					// empty again.
					return StringTools.NotNull(settings.VoicemailNumber);
				}
			}
			set
			{
				lock(this)
				{
					settings.VoicemailNumber = value;
					OnChanged(new AppSettingsChangedEventArgs());
				}
			}
		}

		public bool WebAlwaysOn
		{
			get
			{
				lock(this)
				{
					return settings.webAlwaysOn;
				}
			}
			set
			{
				lock(this)
				{
					settings.webAlwaysOn = value;
					OnChanged(new AppSettingsChangedEventArgs());
				}
			}
		}

		public string WebDefaultURL
		{
			get
			{
				lock(this)
				{
					return settings.webDefaultURL;
				}
			}
			set
			{
				lock(this)
				{
					settings.webDefaultURL = value;
					OnChanged(new AppSettingsChangedEventArgs());
				}
			}
		}

		public bool WebShowWebWindow
		{
			get
			{
				lock(this)
				{
					// Reports true whenever webAlwaysOn is set, whatever webShowWebWindow holds;
					// the setter changes only webShowWebWindow.
					return settings.webShowWebWindow || settings.webAlwaysOn;
				}
			}
			set
			{
				lock(this)
				{
					settings.webShowWebWindow = value;
					OnChanged(new AppSettingsChangedEventArgs());
				}
			}
		}

		public string WebURL
		{
			get
			{
				lock(this)
				{
					string url;
					// The user's webURL is used only when webUserModifiable is true and webURL is
					// non-empty. Even then, an about:blank entry in any letter case gives way to a
					// non-blank webDefaultURL. In every other case webDefaultURL is used.
					if (settings.webUserModifiable)
					{
						if (settings.webURL.Length > 0)
						{
							url = settings.webURL;
							// Reading the WebDefaultURL property takes lock(this) again on the
							// same thread, which Monitor allows.
							if (url.ToLower() == "about:blank"
								&& settings.webDefaultURL != null
								&& WebDefaultURL.Trim().Length > 0)
							{
								url = settings.webDefaultURL;
							}
						}
						else
						{
							url = settings.webDefaultURL;
						}
					}
					else
					{
						url = settings.webDefaultURL;
					}

					url = StringTools.NotNull(url);
					if (url.Length > 0 && url.IndexOf("://") < 0 && url.ToLower() != "about:blank")
					{
						url = "http://" + url;
					}
					return url;
				}
			}
			set
			{
				lock(this)
				{
					settings.webURL = value;
					OnChanged(new AppSettingsChangedEventArgs());
				}
			}
		}

		public bool WebUserModifiable
		{
			get
			{
				lock(this)
				{
					return settings.webUserModifiable;
				}
			}
			set
			{
				lock(this)
				{
					settings.webUserModifiable = value;
					OnChanged(new AppSettingsChangedEventArgs());
				}
			}
		}

		public bool UserCanConfigureUSBDevices
		{
			get
			{
				lock(this)
				{
					return settings.userCanConfigureUSBDevices;
				}
			}
			set
			{
				lock(this)
				{
					settings.userCanConfigureUSBDevices = value;
					OnChanged(new AppSettingsChangedEventArgs());
				}
			}
		}


		public string WiredRedUID
		{
			get
			{
				lock(this)
				{
					return StringTools.NotNull(settings.wiredRedUID);
				}
			}
			set
			{
				lock(this)
				{
					settings.wiredRedUID = value;
					OnChanged(new AppSettingsChangedEventArgs());
				}
			}
		}

		public bool RunInTeleworkerMode
		{
			get
			{
				lock(this)
				{
					return settings.runInTeleworkerMode;
				}
			}
			set
			{
				lock(this)
				{
					settings.runInTeleworkerMode = value;
					OnChanged(new AppSettingsChangedEventArgs());
				}
			}
		}

		public string RealSwitchIP
		{
			get
			{
				lock(this)
				{
					// Seeded from switchIP on each load and not stored itself, so a value set here
					// lasts only until the next load.
					return settings.realSwitchIP;
				}
			}
			set
			{
				lock(this)
				{
					settings.realSwitchIP = value;
					OnChanged(new AppSettingsChangedEventArgs());
				}
			}
		}

		public bool CitrixMode
		{
			get
			{
				lock(this)
				{
					return settings.citrixMode;
				}
			}
			set
			{
				lock(this)
				{
					settings.citrixMode = value;
					OnChanged(new AppSettingsChangedEventArgs());
				}
			}
		}

		public bool ConnectedToYAServer
		{
			get
			{
				lock(this)
				{
					return settings.connectedToYAServer;
				}
			}
			set
			{
				lock(this)
				{
					// The setter raises no Changed event, and GetObjectData does not write this
					// field.
					settings.connectedToYAServer = value;
				}
			}
		}
	}
}

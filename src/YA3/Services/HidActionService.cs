/*
 * Turns presses on a connected HID device's buttons into phone-call actions such as answer, hang
 * up, hold, volume, mute and DTMF digits, and raises events for dial and unhandled digits.
 * Initialize loads stored button mappings and the preferred device, opens that device through
 * HidService and fetches admin mappings from a remote server on a pool thread. Shutdown saves that
 * state back to the store. A device event goes to an Impl method and then through dispatchTable to
 * one handler, which acts on calls ordered by status events from OnNewCall subscriptions. Nearly
 * all shared state is read and changed under syncLock.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using SyriFen.Framework;
using SyriFen.Telephony;
using SyriFen.Telephony.Management;
using SyriFen.Library;
using SyriFen.YA3;
using System.Threading;
using SyriFen.HidService;
using SyriFen.ElderixSoftphone;

namespace SyriFen.YA3.Services
{
	/// <summary>
	/// A single instance is reached through Instance; it takes effect only between Initialize and
	/// Shutdown, which set and clear started.
	/// </summary>
	public class HidActionService: ICallHandler
	{
		/// <summary>
		/// Button mappings from the remote admin service, cached in the store under
		/// "HidAdminConfigurations" so a fetch failure still leaves the last known set.
		/// </summary>
		HidDeviceConfigurationsDictionary adminConfigurations;
		/// <summary>
		/// Per-device overrides set through SetDeviceConfiguration; GetDeviceButtonsMapping
		/// consults them only when bUserCanConfigure is true.
		/// </summary>
		HidDeviceConfigurationsDictionary userConfigurations;
		/// <summary>
		/// Can be rewritten by ConnectToUSBDevice when the device is found by identity or by vendor
		/// and product id instead of by this path.
		/// </summary>
		string preferredUSBDevicePath;
		IHidDeviceInformation preferredUSBDevice;
		/// <summary>
		/// Non-null only while a device is open; ConnectToUSBDevice throws if it is already set, so
		/// callers run DisconnectFromUSBDevice first.
		/// </summary>
		IHidDevice hidDevice;
		StoreService store;
		HidService.HidService hidService;
		ISound sound;
		/// <summary>
		/// Dispatch uses the indexer, so an action reported by the device with no entry here makes
		/// hidDevice_ActionRequestedImpl throw KeyNotFoundException.
		/// </summary>
		Dictionary<HidButtonAction, HidButtonActionHandler> dispatchTable;
		/// <summary>
		/// Index 0 is the digit sent to the call or event, and index 1 is the value handed to
		/// DTMFTonePlayer.PlayTone.
		/// </summary>
		Dictionary<HidButtonAction, string[]> dtmfTable;
		DTMFTonePlayer player;
		IDevice device;
		readonly object syncLock;
		/// <summary>
		/// The call at index 0 is the one whose status most recently changed to something other
		/// than Idle or Offering; hangup and hold act only on it.
		/// </summary>
		List<ICall> callFocusList;
		/// <summary>
		/// Ringing calls in the order AnswerHandlerImplemented tries them, with calls on the line's
		/// prime extension placed first.
		/// </summary>
		List<ICall> answerFocusList;
		bool started;
		/// <summary>
		/// Set only when the default device is the softphone; device, player and sound are assigned
		/// only in that case, and USB connection is attempted only then.
		/// </summary>
		bool bUseSoftphone;
		bool bEnabled;
		bool bUserCanConfigure;
		OfflineService offlineService;

		/// <summary>
		/// Private, so Instance is the only way to build the service; the tables are built here so
		/// they exist before Initialize.
		/// </summary>
		HidActionService()
		{
			this.syncLock = new object();
			this.callFocusList = new List<ICall>();
			this.answerFocusList = new List<ICall>();
			this.LoadDispatchTable();
			this.LoadDTMFTable();
			this.bUseSoftphone = false;
			this.bEnabled = true;
		}

		static HidActionService instance = null;
		public static HidActionService Instance
		{
			get
			{
				// Locking on the type object makes concurrent first calls create only one
				// instance.
				lock (typeof(HidActionService))
				{
					if (instance == null)
						instance = new HidActionService();
					return instance;
				}
			}
		}

		/// <summary>
		/// All twelve DTMF actions share DTMFHandler, which tells them apart by the action argument
		/// through dtmfTable.
		/// </summary>
		void LoadDispatchTable()
		{
			this.dispatchTable = new Dictionary<HidButtonAction, HidButtonActionHandler>();
			this.dispatchTable.Add(HidButtonAction.Undefined, this.NoOpHandler);
			this.dispatchTable.Add(HidButtonAction.Dial, this.DialHandler);
			this.dispatchTable.Add(HidButtonAction.Answer, this.AnswerHandler);
			this.dispatchTable.Add(HidButtonAction.Hangup, this.HangupHandler);
			this.dispatchTable.Add(HidButtonAction.Hold_RetrieveHeld, this.Hold_RetrieveHeldHandler);
			this.dispatchTable.Add(HidButtonAction.VolumeUp, this.VolumeUpHandler);
			this.dispatchTable.Add(HidButtonAction.VolumeDown, this.VolumeDownHandler);
			this.dispatchTable.Add(HidButtonAction.DTMF_1, this.DTMFHandler);
			this.dispatchTable.Add(HidButtonAction.DTMF_2, this.DTMFHandler);
			this.dispatchTable.Add(HidButtonAction.DTMF_3, this.DTMFHandler);
			this.dispatchTable.Add(HidButtonAction.DTMF_4, this.DTMFHandler);
			this.dispatchTable.Add(HidButtonAction.DTMF_5, this.DTMFHandler);
			this.dispatchTable.Add(HidButtonAction.DTMF_6, this.DTMFHandler);
			this.dispatchTable.Add(HidButtonAction.DTMF_7, this.DTMFHandler);
			this.dispatchTable.Add(HidButtonAction.DTMF_8, this.DTMFHandler);
			this.dispatchTable.Add(HidButtonAction.DTMF_9, this.DTMFHandler);
			this.dispatchTable.Add(HidButtonAction.DTMF_STAR, this.DTMFHandler);
			this.dispatchTable.Add(HidButtonAction.DTMF_0, this.DTMFHandler);
			this.dispatchTable.Add(HidButtonAction.DTMF_POUND, this.DTMFHandler);
			this.dispatchTable.Add(HidButtonAction.Mute_Unmute, this.Mute_UnmuteHandler);
			this.dispatchTable.Add(HidButtonAction.Answer_Hangup, this.Answer_HangupHandler);
		}

		void LoadDTMFTable()
		{
			this.dtmfTable = new Dictionary<HidButtonAction, string[]>();
			this.dtmfTable.Add(HidButtonAction.DTMF_0, new string[] {"0", "0"});
			this.dtmfTable.Add(HidButtonAction.DTMF_1, new string[] {"1", "1"});
			this.dtmfTable.Add(HidButtonAction.DTMF_2, new string[] {"2", "2"});
			this.dtmfTable.Add(HidButtonAction.DTMF_3, new string[] {"3", "3"});
			this.dtmfTable.Add(HidButtonAction.DTMF_4, new string[] {"4", "4"});
			this.dtmfTable.Add(HidButtonAction.DTMF_5, new string[] {"5", "5"});
			this.dtmfTable.Add(HidButtonAction.DTMF_6, new string[] {"6", "6"});
			this.dtmfTable.Add(HidButtonAction.DTMF_7, new string[] {"7", "7"});
			this.dtmfTable.Add(HidButtonAction.DTMF_8, new string[] {"8", "8"});
			this.dtmfTable.Add(HidButtonAction.DTMF_9, new string[] {"9", "9"});
			// Star and pound send "*" and "#" to the call but pass "10" and "11" to the tone
			// player, while digit keys pass the same string to both.
			this.dtmfTable.Add(HidButtonAction.DTMF_STAR, new string[] {"*", "10"});
			this.dtmfTable.Add(HidButtonAction.DTMF_POUND, new string[] {"#", "11"});
		}

		/// <summary>
		/// Runs for every status change of a call passed to OnNewCall and keeps both focus lists in
		/// order; it locks syncLock so dispatch never sees a half-updated list.
		/// </summary>
		void HidActionService_OnAll(object sender, StatusChangeEventArgs e)
		{
			lock (this.syncLock)
			{
				ICall call = (ICall)sender;
				switch (e.Status)
				{
					case LineStatus.Idle:
						this.callFocusList.Remove(call);
						this.answerFocusList.Remove(call);
						// Unsubscribing on Idle ends tracking for the call; a call is never
						// re-added once idle unless OnNewCall subscribes it again.
						call.StatusChanged -= new StatusChangeEventHandler(this.HidActionService_OnAll);
						break;
					case LineStatus.Offering:
						// Removing first means a call that reports Offering twice appears only
						// once.
						this.answerFocusList.Remove(call);
						if (call.Line.Extension == call.Line.PrimeExtension)
							this.answerFocusList.Insert(0, call);
						else
							this.answerFocusList.Add(call);
						break;
					// Any other status, such as Connected or ConversationHold, moves the call to
					// the front. For example, if call A connects and then call B connects, B
					// becomes index 0.
					default:
						this.answerFocusList.Remove(call);
						this.callFocusList.Remove(call);
						this.callFocusList.Insert(0, call);
						break;
				}
			}
		}

		void NoOpHandler(HidButtonAction action)
		{

		}

		void DialHandler(HidButtonAction action)
		{
			if (this.Dial != null)
				Events.FireAsync(this.Dial, this, EventArgs.Empty);
		}

		/// <summary>
		/// Tries, in order, to hang up a non-held active call, then to answer a ringing one, then
		/// to end a held call. With a held call in front and another call ringing, the press
		/// answers the ringing call instead of ending the held one.
		/// </summary>
		void Answer_HangupHandler(HidButtonAction action)
		{
			if (!this.HangupHandlerImplemented(true))
				if (!this.AnswerHandlerImplemented())
					this.HangupHandlerImplemented(false);
		}

		/// <summary>
		/// Answers the first call in list order that is still Offering and answerable; it returns
		/// false when none qualifies, so callers can fall through.
		/// </summary>
		bool AnswerHandlerImplemented()
		{
			foreach (ICall call in this.answerFocusList)
				if (call != null && call.CallData.Status == LineStatus.Offering && call.CanAnswer)
				{
					call.Answer();
					return true;
				}
			return false;
		}

		void AnswerHandler(HidButtonAction action)
		{
			this.AnswerHandlerImplemented();
		}

		/// <summary>
		/// Acts only on the front of callFocusList and returns true when it hung up a call. When
		/// skipHold is true, a held front call is left alone so Answer_HangupHandler can try
		/// answering first.
		/// </summary>
		bool HangupHandlerImplemented(bool skipHold)
		{
			if (this.callFocusList.Count == 0)
				return false;

			ICall call = this.callFocusList[0];
			if (call == null)
				return false;

			switch (call.CallData.Status)
			{
				case LineStatus.Ringback:
				case LineStatus.Dialtone:
				case LineStatus.Connected:
				case LineStatus.Conferenced:
					if (call.CanHangup)
					{
						call.Hangup();
						return true;
					}
					break;
				case LineStatus.ConversationHold:
					if (skipHold)
						return false;
					// A held call is taken off hold and hung up in one step, provided CanUnhold
					// allows it.
					if (call.CanUnhold)
					{
						call.UnholdAndHangup();
						return true;
					}
					break;
				// Busy and DND are hung up without checking CanHangup.
				case LineStatus.Busy:
				case LineStatus.DoNotDisturb:
					call.Hangup();
					return true;
			}

			return false;
		}

		void HangupHandler(HidButtonAction action)
		{
			this.HangupHandlerImplemented(false);
		}

		/// <summary>
		/// Toggles hold on the front call: a held call is unheld and any other status is held, each
		/// only if the call allows it.
		/// </summary>
		void Hold_RetrieveHeldHandler(HidButtonAction action)
		{
			if (this.callFocusList.Count == 0)
				return;

			ICall call = this.callFocusList[0];
			if (call == null)
				return;

			if (call.CallData.Status != LineStatus.ConversationHold)
			{
				if (call.CanHold)
					call.Hold();
			}
			else
			{
				if (call.CanUnhold)
					call.Unhold();
			}
		}

		void VolumeUpHandler(HidButtonAction action)
		{
			// Only changes volume while a voice path is running. Volume moves in steps of 10
			// within 0 to 100; for example 95 becomes 105 and is clamped to 100.
			if (this.sound != null && this.sound.VoicePathStarted)
			{
				int volume = this.sound.SpeakerVolume;
				volume += 10;
				if (volume > 100)
					volume = 100;
				this.sound.SpeakerVolume = volume;
			}
		}

		void VolumeDownHandler(HidButtonAction action)
		{
			if (this.sound != null && this.sound.VoicePathStarted)
			{
				int volume = this.sound.SpeakerVolume;
				volume -= 10;
				// Clamps at 0; for example 5 becomes -5 and is stored as 0.
				if (volume < 0)
					volume = 0;
				this.sound.SpeakerVolume = volume;
			}
		}

		void Mute_UnmuteHandler(HidButtonAction action)
		{
			// Flips the mute state; it does nothing when no voice path has started, so pressing
			// mute outside a call is ignored.
			if (this.sound != null && this.sound.VoicePathStarted)
				this.sound.Muted = !this.sound.Muted;
		}

		/// <summary>
		/// Sends the digit to the first active call in Ringback, Conferenced or Dialtone status and
		/// plays its tone. With no such call, the tone plays and DTMFButtonPress is raised only if
		/// something subscribes; otherwise the press does nothing.
		/// </summary>
		void DTMFHandler(HidButtonAction action)
		{
			// device is set only in softphone mode, and the cast assumes it is an IPhone.
			foreach (ICall call in ((IPhone)this.device).GetActiveCalls())
			{
				if (call != null)
				{
					if (call.CallData.Status == LineStatus.Ringback ||
						call.CallData.Status == LineStatus.Conferenced ||
						call.CallData.Status == LineStatus.Dialtone)
					{
						this.player.PlayTone(this.dtmfTable[action][1]);
						call.GenerateDigits(this.dtmfTable[action][0], 0);
						return;
					}
				}
			}

			if (this.DTMFButtonPress != null)
			{
				this.player.PlayTone(this.dtmfTable[action][1]);
				Events.FireAsync(this.DTMFButtonPress, this, new DTMFButtonPressEventArgs(this.dtmfTable[action][0]));
			}
		}

		/// <summary>
		/// Drops the press before start, while disabled or while OfflineService reports offline, in
		/// that order. Holding syncLock serializes dispatch with focus-list and mapping changes.
		/// </summary>
		void hidDevice_ActionRequestedImpl(object sender, HidButtonActionEventArgs args)
		{
			lock (this.syncLock)
			{
				if (!this.started)
					return;
				if (!this.bEnabled)
					return;
				if(offlineService.GetOffline())
					return;
				this.dispatchTable[args.action].Invoke(args.action);
			}
		}

		void hidDevice_ActionRequested(object sender, HidButtonActionEventArgs args)
		{
			// The device event is not dispatched inline; the Impl method, which takes the lock,
			// runs through Events.FireAsync. The other device and service events use the same
			// pattern.
			Events.FireAsync(new ActionEventHandler(this.hidDevice_ActionRequestedImpl), sender, args);
		}

		/// <summary>
		/// Releases the lost device and searches again for the preferred one. If it is not among
		/// the connected devices, hidDevice stays null until a ConnectedHidDevicesChanged event
		/// reconnects it.
		/// </summary>
		void hidDevice_DisconnectedImpl(object sender, EventArgs e)
		{
			lock (this.syncLock)
			{
				if (!this.started)
					return;
				this.DisconnectFromUSBDevice();
				this.ConnectToUSBDevice();
			}
		}

		void hidDevice_Disconnected(object sender, EventArgs e)
		{
			Events.FireAsync(new EventHandler(this.hidDevice_DisconnectedImpl), sender, e);
		}

		/// <summary>
		/// Always tells listeners the device list changed, but reconnects only when no device is
		/// open, softphone mode is on and the service has started.
		/// </summary>
		void hidService_ConnectedHidDevicesChangedImpl(object sender, ConnectedHidDevicesChangedEventArgs args)
		{
			lock (this.syncLock)
			{
				if (this.AvailableUSBDevicesChanged != null)
					Events.FireAsync(this.AvailableUSBDevicesChanged, this, EventArgs.Empty);

				if (this.hidDevice != null || !this.bUseSoftphone || !this.started)
					return;

				this.ConnectToUSBDevice();
			}
		}

		void hidService_ConnectedHidDevicesChanged(object sender, ConnectedHidDevicesChangedEventArgs args)
		{
			Events.FireAsync(new ConnectedHidDevicesChangedHandler(this.hidService_ConnectedHidDevicesChangedImpl), sender, args);
		}

		/// <summary>
		/// Matches the preferred device in three passes, tried in order: stored path, then the same
		/// device identity, then the same vendor and product id. For example, a headset plugged
		/// into another port fails the path pass but matches the identity pass, and the new path is
		/// kept.
		/// </summary>
		void ConnectToUSBDevice()
		{
			if (this.hidDevice != null)
				throw new ApplicationException("There is an existing connection to a USB Device");
			// With no preferred device chosen, nothing is opened, even if devices are connected.
			if (this.preferredUSBDevice == null)
				return;

			bool found = false;
			//Let's match using the usb device path
			foreach (IHidDeviceInformation deviceInfo in this.hidService.ConnectedHidDevicesTable.Keys)
				if (this.preferredUSBDevicePath.Equals(this.hidService.ConnectedHidDevicesTable[deviceInfo]))
				{
					found = true;
					break;
				}

			if (!found)
			{
				//Let's match an exact instance of the device
				foreach (IHidDeviceInformation deviceInfo in this.hidService.ConnectedHidDevicesTable.Keys)
					if (object.Equals(deviceInfo, this.preferredUSBDevice))
					{
						this.preferredUSBDevicePath = this.hidService.ConnectedHidDevicesTable[deviceInfo];
						found = true;
						break;
					}
			}

			if (!found)
			{
				//Let's find a device that matches vendor and product id
				foreach (IHidDeviceInformation deviceInfo in this.hidService.ConnectedHidDevicesTable.Keys)
					if (deviceInfo.ProductId == this.preferredUSBDevice.ProductId && deviceInfo.VendorId == this.preferredUSBDevice.VendorId)
					{
						this.preferredUSBDevicePath = this.hidService.ConnectedHidDevicesTable[deviceInfo];
						found = true;
						break;
					}
			}

			if (found)
			{
				// retrieve and configure the hid device
				this.hidDevice = this.hidService.GetDevice(this.preferredUSBDevicePath);
				// Mapping is applied before subscribing, so the first press already uses the
				// configured buttons.
				this.hidDevice.ButtonsMapping = this.GetDeviceButtonsMapping(this.hidDevice.DeviceInformation);
				this.hidDevice.ActionRequested += new ActionEventHandler(this.hidDevice_ActionRequested);
				this.hidDevice.Disconnected += new EventHandler(this.hidDevice_Disconnected);
			}
		}

		void DisconnectFromUSBDevice()
		{
			if (this.hidDevice == null)
				return;

			// Unsubscribes before releasing, so a late event from the released device does not
			// reach the handlers through this subscription.
			this.hidDevice.Disconnected -= new EventHandler(this.hidDevice_Disconnected);
			this.hidDevice.ActionRequested -= new ActionEventHandler(this.hidDevice_ActionRequested);
			this.hidService.ReleaseDevice(this.hidDevice);
			this.hidDevice = null;
		}

		/// <summary>
		/// Picks mappings by precedence: the user override when allowed, then the exact admin
		/// entry, then the first admin entry with the same vendor and product id. It returns an
		/// empty mapping for a null device or when none matches.
		/// </summary>
		HidButtonsDictionary GetDeviceButtonsMapping(IHidDeviceInformation iHidDeviceInformation)
		{
			HidButtonsDictionary buttonsMapping;
			if (iHidDeviceInformation != null)
			{
				if (this.bUserCanConfigure && this.userConfigurations.TryGetValue(iHidDeviceInformation, out buttonsMapping))
					return buttonsMapping;

				if (this.adminConfigurations.TryGetValue(iHidDeviceInformation, out buttonsMapping))
					return buttonsMapping;

				//Let's find a configuration for a device with same vendor and product id
				foreach (IHidDeviceInformation info in this.adminConfigurations.Keys)
					if (info.ProductId == iHidDeviceInformation.ProductId && info.VendorId == iHidDeviceInformation.VendorId)
						return this.adminConfigurations[info];
			}

			return new HidButtonsDictionary();
		}

		/// <summary>
		/// Same as GetDeviceButtonsMapping but ignores user overrides, giving the admin default for
		/// a device.
		/// </summary>
		HidButtonsDictionary GetDefaultDeviceButtonsMapping(IHidDeviceInformation iHidDeviceInformation)
		{
			HidButtonsDictionary buttonsMapping;
			if (iHidDeviceInformation != null)
			{
				if (this.adminConfigurations.TryGetValue(iHidDeviceInformation, out buttonsMapping))
					return buttonsMapping;

				//Let's find a configuration for a device with same vendor and product id
				foreach (IHidDeviceInformation info in this.adminConfigurations.Keys)
					if (info.ProductId == iHidDeviceInformation.ProductId && info.VendorId == iHidDeviceInformation.VendorId)
						return this.adminConfigurations[info];
			}

			return new HidButtonsDictionary();
		}

		/// <summary>
		/// Queued to the thread pool by Initialize; it falls back to "localhost" and port "2114"
		/// when settings are missing or empty.
		/// </summary>
		void RetrieveConfigurations(object state)
		{
			string remoteServerIP = "localhost";
			string remoteServerPort = "2114";

			if (MainClass.YASettings != null)
			{
				remoteServerIP = MainClass.YASettings["YAAccountInfo_ServerIP"];
				remoteServerPort = MainClass.YASettings["YAAccountInfo_ServerPort"];
				if (remoteServerIP == null || remoteServerIP.Length <= 0)
					remoteServerIP = "localhost";
				if (remoteServerPort == null || remoteServerPort.Length <= 0)
					remoteServerPort = "2114";
			}

			HidDeviceConfigurationsDictionary configurations;

			try
			{
				configurations = this.RetrieveDevicesConfigurations(remoteServerIP, remoteServerPort);
			}
			catch (Exception ex)
			{
				// On failure the admin mappings loaded from the store stay in place and no event
				// is raised.
				SyriFen.Application.Log.LogError(this.ID, "Unable to retrieve USB Devices configuration from YA server", ex);
				return;
			}

			bool bConfigsChanged = true;
			lock (this.syncLock)
			{
				// Computed before the assignment so AvailableUSBDevicesChanged is raised only when
				// the fetched set differs from the previous one under object.Equals.
				bConfigsChanged = !object.Equals(this.adminConfigurations, configurations);
				this.adminConfigurations = configurations;
				this.store["HidAdminConfigurations"] = this.adminConfigurations;
				// Re-applies the mapping to an open device so new admin settings take effect
				// without reconnecting.
				if (this.hidDevice != null)
					this.hidDevice.ButtonsMapping = this.GetDeviceButtonsMapping(this.hidDevice.DeviceInformation);
			}

			if (bConfigsChanged && this.AvailableUSBDevicesChanged != null)
				Events.FireAsync(this.AvailableUSBDevicesChanged, this, EventArgs.Empty);
		}

		/// <summary>
		/// Builds a TCP remoting proxy for the admin service and fetches all device configurations.
		/// The channel is unregistered in finally, so it is released even when the call throws.
		/// </summary>
		HidDeviceConfigurationsDictionary RetrieveDevicesConfigurations(string remoteServerIP, string remoteServerPort)
		{
			try
			{
				RemotingTcpChannel.RegisterChannel();
				IYAUSBDeviceAdminService service = Activator.GetObject(typeof(IYAUSBDeviceAdminService), "tcp://" + remoteServerIP + ":" + remoteServerPort + "/SyriFen.YA.Admin/IYAUSBDeviceAdminService") as IYAUSBDeviceAdminService;

				return service.GetAllDevicesConfigurations();
			}
			finally
			{
				RemotingTcpChannel.UnregisterChannel();
			}
		}

		#region IService Members

		/// <summary>
		/// Does nothing if already started. started is set last, so device and call events arriving
		/// during setup are ignored by the handlers that check it.
		/// </summary>
		public void Initialize()
		{
			lock (this.syncLock)
			{
				if (!this.started)
				{
					AppSettingsService appSettings = (AppSettingsService)App.ServiceRegistry.Lookup(typeof(AppSettingsService).FullName);
					this.bUserCanConfigure = appSettings.UserCanConfigureUSBDevices;

					if (appSettings.DefaultDevice == DeviceType.SoftPhone)
					{
						this.bUseSoftphone = true;
						ITelephonyService telSrv = (ITelephonyService)App.ServiceRegistry.Lookup(typeof(SyriFen.Telephony.TelephonyService).FullName);

						ISwitch tswitch = telSrv.GetSwitch(appSettings.SwitchIP);
						this.device = tswitch.GetDevice(appSettings.DefaultExtension);
						this.player = new DTMFTonePlayer();
						this.sound = SoundFactory.SoundInstance;
					}

					this.hidService = new HidService.HidService();
					// Subscribes before HidService.Initialize so no device-list change raised
					// during initialization is missed.
					this.hidService.ConnectedHidDevicesChanged += new ConnectedHidDevicesChangedHandler(this.hidService_ConnectedHidDevicesChanged);
					this.hidService.Initialize();
					this.store = (StoreService)App.ServiceRegistry.Lookup(typeof(StoreService).FullName);

					// Missing or wrongly typed store entries fall back to empty dictionaries, so
					// later lookups never see null configurations.
					this.userConfigurations = this.store["HidUserConfigurations"] as HidDeviceConfigurationsDictionary;
					if (this.userConfigurations == null)
						this.userConfigurations = new HidDeviceConfigurationsDictionary();
					this.adminConfigurations = this.store["HidAdminConfigurations"] as HidDeviceConfigurationsDictionary;
					if (this.adminConfigurations == null)
						this.adminConfigurations = new HidDeviceConfigurationsDictionary();
					this.preferredUSBDevicePath = this.store["PreferredUSBDevicePath"] as string;
					this.preferredUSBDevice = this.store["PreferredUSBDevice"] as IHidDeviceInformation;

					if (this.bUseSoftphone)
						this.ConnectToUSBDevice();

					// The remote fetch runs after stored mappings are loaded, so a connected
					// device works with cached settings until the fetch completes.
					ThreadPool.QueueUserWorkItem(this.RetrieveConfigurations);
					this.offlineService = (OfflineService)App.ServiceRegistry.Lookup(typeof(OfflineService).FullName);
					App.ServiceRegistry.Add(this.hidService.GetType().FullName, this.hidService);
					App.ServiceRegistry.Add(this.GetType().FullName, this);
					this.started = true;
				}
			}
		}

		/// <summary>
		/// Saves mappings and the preferred device before tearing down, then releases the device
		/// and HidService; it does nothing unless started.
		/// </summary>
		public void Shutdown()
		{
			lock (this.syncLock)
			{
				if (this.started)
				{
					App.ServiceRegistry.Remove(this.GetType().FullName);
					this.store["HidUserConfigurations"] = this.userConfigurations;
					this.store["HidAdminConfigurations"] = this.adminConfigurations;
					this.store["PreferredUSBDevicePath"] = this.preferredUSBDevicePath;
					this.store["PreferredUSBDevice"] = this.preferredUSBDevice;

					if (this.bUseSoftphone)
						this.player.Dispose();

					if (this.hidService != null)
					{
						App.ServiceRegistry.Remove(this.hidService.GetType().FullName);
						this.DisconnectFromUSBDevice();
						this.hidService.ConnectedHidDevicesChanged -= new ConnectedHidDevicesChangedHandler(this.hidService_ConnectedHidDevicesChanged);
						this.hidService.Shutdown();
					}

					this.started = false;
				}
			}
		}

		public string ID
		{
			get { return "HidActionService"; }
		}

		#endregion

		#region ICallHandler Members

		public event EventHandler Dial;
		public event DTMFButtonPressEventHandler DTMFButtonPress;
		public event EventHandler PrefferedUSBDeviceChanged;
		public event EventHandler AvailableUSBDevicesChanged;

		public bool UserCanConfigure
		{
			get
			{
				return this.bUserCanConfigure;
			}
		}

		public bool Enabled
		{
			get
			{
				lock (this.syncLock)
				{
					return this.bEnabled;
				}
			}
			set
			{
				lock (this.syncLock)
				{
					this.bEnabled = value;
				}
			}
		}

		public string PreferredUSBDevicePath
		{
			get
			{
				lock (this.syncLock)
				{
					return this.preferredUSBDevicePath;
				}
			}
		}

		public IHidDeviceInformation PreferredUSBDevice
		{
			get
			{
				lock (this.syncLock)
				{
					return this.preferredUSBDevice;
				}
			}
		}

		public HidDevicePathsDictionary AvailableUSBDevices
		{
			get
			{
				lock (this.syncLock)
				{
					// Always lists the preferred device, at first with an empty path, which a
					// connected match below overwrites with its real path.
					HidDevicePathsDictionary availableUSBDevices = new HidDevicePathsDictionary();
					if (this.preferredUSBDevice != null)
						availableUSBDevices[this.preferredUSBDevice] = string.Empty;

					// Without user configuration, only devices that have a non-empty admin mapping
					// and are connected, matched exactly or by vendor and product id, are offered.
					// Otherwise every connected device is listed.
					if (!this.bUserCanConfigure)
					{
						string devicePath;
						foreach (IHidDeviceInformation info in this.adminConfigurations.Keys)
							if (this.adminConfigurations[info].Count > 0)
								if (this.hidService.ConnectedHidDevicesTable.TryGetValue(info, out devicePath))
									availableUSBDevices[info] = devicePath;
								else
								{
									//Let's find a device that matches vendor and product id
									foreach (IHidDeviceInformation deviceInfo in this.hidService.ConnectedHidDevicesTable.Keys)
										if (deviceInfo.ProductId == info.ProductId && deviceInfo.VendorId == info.VendorId)
											availableUSBDevices[deviceInfo] = this.hidService.ConnectedHidDevicesTable[deviceInfo];
								}

						return availableUSBDevices;
					}

					foreach (IHidDeviceInformation info in this.hidService.ConnectedHidDevicesTable.Keys)
						availableUSBDevices[info] = this.hidService.ConnectedHidDevicesTable[info];

					return availableUSBDevices;
				}
			}
		}

		public HidButtonsDictionary GetConfiguration(IHidDeviceInformation device)
		{
			lock (this.syncLock)
			{
				return this.GetDeviceButtonsMapping(device);
			}
		}

		public HidButtonsDictionary GetDefaultConfiguration(IHidDeviceInformation device)
		{
			lock (this.syncLock)
			{
				return this.GetDefaultDeviceButtonsMapping(device);
			}
		}

		/// <summary>
		/// Stores the override and persists it at once. The open device's mapping is refreshed only
		/// when it is the same device, and the override applies only if users may configure.
		/// </summary>
		public void SetDeviceConfiguration(IHidDeviceInformation device, HidButtonsDictionary buttonsMapping)
		{
			lock (this.syncLock)
			{
				this.userConfigurations[device] = buttonsMapping;
				this.store["HidUserConfigurations"] = this.userConfigurations;
				if (this.hidDevice != null && object.Equals(this.hidDevice.DeviceInformation, device))
					this.hidDevice.ButtonsMapping = this.GetDeviceButtonsMapping(this.hidDevice.DeviceInformation);
			}
		}

		public void SetPreferredUSBDevice(IHidDeviceInformation device, string path)
		{
			lock (this.syncLock)
			{
				// Change is detected by path alone; choosing a different device with the same path
				// skips the reconnect but still stores it and raises the event.
				bool bDeviceChanged = !object.Equals(this.preferredUSBDevicePath, path);
				this.preferredUSBDevice = device;
				this.preferredUSBDevicePath = path;
				this.store["PreferredUSBDevicePath"] = this.preferredUSBDevicePath;
				this.store["PreferredUSBDevice"] = this.preferredUSBDevice;
				if (this.bUseSoftphone)
				{
					if (bDeviceChanged)
					{
						this.DisconnectFromUSBDevice();
						this.ConnectToUSBDevice();
					}
				}

				if (this.PrefferedUSBDeviceChanged != null)
					Events.FireAsync(this.PrefferedUSBDeviceChanged, this, EventArgs.Empty);
			}
		}

		#endregion

		#region IPhoneHandler Members

		/// <summary>
		/// Starts focus tracking for a new call; HidActionService_OnAll removes the subscription
		/// when the call goes Idle.
		/// </summary>
		public void OnNewCall(ICall call)
		{
			call.StatusChanged += new StatusChangeEventHandler(this.HidActionService_OnAll);
		}

		public bool DefaultPhoneOnly
		{
			// Always true for this handler.
			get { return true; }
		}

		#endregion
	}
}

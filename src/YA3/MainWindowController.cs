/*
 * Manages the main docking window as a bootable component. Initialize creates the window under a
 * lock, registers it with the docking manager registry and subscribes to sound device changes, and
 * Shutdown undoes those steps and disposes the window. Boot progress events show the window when
 * power-up completes and save the dock layout when shutdown begins. When an audio device that the
 * call settings use is removed, the sound engine falls back to its default device, the setting is
 * set to the localized default label, and one message lists every device that was replaced.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using SyriFen.BootStrapper;
using SyriFen.Framework;
using SyriFen.YA3;

namespace SyriFen.YA3 
{
	/// <summary>
	/// Prereqs ContactsService, 05/30/2006
	/// </summary>
	[MainUIThreadMember]
	[Prerequisite("SyriFen.Contacts.ContactsService")]
	[Prerequisite("SyriFen.YA3.AppSettingsService")]
	[Prerequisite("SyriFen.Framework.HelpService.HelpService")]
	[Prerequisite("SyriFen.Collaboration.CollaborationServiceProxy")]
	[Prerequisite("SyriFen.YA3.Services.DialService.DialService")]
	[Prerequisite("SyriFen.Telephony.TelephonyControllerService")]
	[Prerequisite("SyriFen.DesktopAssistant.PIM.PIMServices")]
	[Bootable(BootableType.DockingManager)]
	[Prerequisite("SyriFen.YA3.QuickConference.QCSettingsService")]
	public class MainWindowController : StandardWindowController, IBootable
	{
		MainWindow mainWindow;
		/// <summary>
		/// Localized label written into the call settings whenever a removed device is replaced by
		/// the sound engine's default device.
		/// </summary>
		private readonly string SystemDefaultDisplay = SyriFen.Library.LocalizationHelper.LoadString(SyriFen.ElderixSoftphone.Sound.defaultDeviceNameTag, SyriFen.YA3.ResourceHelper.GetResourceManager());
		public MainWindowController()
		{
			// started makes Initialize and Shutdown do their work only once per start, so a
			// repeated call does nothing.
			this.started = false;
		}

        #region IBootable Members
		public void Initialize()
		{
			// Locking on this makes Initialize and Shutdown run one at a time, so started and
			// mainWindow are never seen half updated.
			lock (this)
				if (!this.started)
				{
					// ToolStripManager.Renderer applies to the whole process, not only to this
					// window.
					ToolStripManager.Renderer = new SyriFen.Controls.MenuStripRenderer();
					this.mainWindow = new MainWindow(); // Create new instance...
					// This key must match the one removed in Shutdown.
					SyriFen.Framework.App.DockingManagerRegistry.Add("YADockingManager", this.mainWindow);
					this.started = true;
                    // Subscribed only after the window exists, because the handler shows a message
                    // and updates settings that the window's user sees.
                    SyriFen.ElderixSoftphone.SoundFactory.SoundInstance.DeviceChanged += new SyriFen.ElderixSoftphone.DeviceChangeEventHandler(this.OnSoundInstanceDeviceChanged);
                }
		}

		public void Shutdown()
		{
			lock (this)
				if (this.started)
				{
                    // Unsubscribing first stops device-change messages from arriving while the
                    // window is being torn down; removal works with a new delegate because
                    // delegates compare equal by target and method.
                    SyriFen.ElderixSoftphone.SoundFactory.SoundInstance.DeviceChanged -= new SyriFen.ElderixSoftphone.DeviceChangeEventHandler(this.OnSoundInstanceDeviceChanged);
                    SyriFen.Framework.App.DockingManagerRegistry.Remove("YADockingManager");
					// Cleared before the window is disposed, so later ShutDown progress skips
					// SaveDockablesOrder on a disposed window.
					this.started = false;
					this.mainWindow.Hide();
					this.mainWindow.Dispose();
				}
		}


		public string ID 
		{
			get { return "Main Window"; }
		}
		#endregion


		public override void HandleFastBootManagerProgress(SyriFen.BootStrapper.FastBootManager.ProgressEventArgs args)
		{
            try
            {
                // Only two boot steps matter here: the end of power-up shows the window, the
                // start of shutdown saves the dock layout. Every other phase is ignored.
                if(args.BootAction == SyriFen.BootStrapper.FastBootManager.BootActionType.Complete && args.BootPhase == SyriFen.BootStrapper.FastBootManager.BootPhaseType.Powerup)
                {
                    // The setting is a string compared with "True", which is what true.ToString()
                    // returns; a missing value, or any other text such as "true", shows the
                    // window.
                    if(MainClass.YASettings["StartInTray"] != true.ToString())
                        this.mainWindow.Show();
                }
                else if(args.BootAction == SyriFen.BootStrapper.FastBootManager.BootActionType.Initialize && args.BootPhase == SyriFen.BootStrapper.FastBootManager.BootPhaseType.ShutDown)
                { 
                    if (started)
                        this.mainWindow.SaveDockablesOrder();

                    // After the shutdown step this controller stops listening, so later boot
                    // phases never reach a window that Shutdown has disposed.
                    SyriFen.BootStrapper.FastBootManager.Instance.Progress -= new SyriFen.BootStrapper.FastBootManager.ProgressEventHandler(base.OnFastBootManagerProgress);
                }
            }
            catch (Exception ex)
            {
                // Logged and then rethrown with throw, which keeps the original stack trace for
                // the boot manager.
                SyriFen.Application.Log.LogError("MainWindowController", "mgr_Progress", ex);
                throw;
            }
        }

        private void OnSoundInstanceDeviceChanged(SyriFen.ElderixSoftphone.DeviceChangeEventArgs args)
        {
            // The Elderix SDK doesn't set the locale on our thread so it cannot translate the .Name of a ISoundDevice into
            // the user's locale, so we'll pass the English USA name and display it as is. Doh!
            System.Threading.Thread.CurrentThread.CurrentCulture = SyriFen.Framework.App.MainUIThread.CurrentCulture;
            // Both cultures are copied from the UI thread so that the LoadString calls below
            // return text in the user's language.
            System.Threading.Thread.CurrentThread.CurrentUICulture = SyriFen.Framework.App.MainUIThread.CurrentUICulture;

            SyriFen.YA3.ConfigurationWindow.HandleCallsPropertyStore pss = SyriFen.YA3.ConfigurationWindow.HandleCallsPropertyStore.Instance;
            // The leading newline puts the device list on its own line after the message text; the
            // Trim check below ignores it.
            string changedDevices = "\n";

            SyriFen.ElderixSoftphone.ISound sound = args.sender;

            foreach (SyriFen.ElderixSoftphone.DeviceChangeArg arg in args.args)
            {
                // Only removals are handled; devices that are added are ignored.
                if(arg.changeType == SyriFen.ElderixSoftphone.ChangeType.Remove)
                {
                        switch (arg.soundDeviceType)
                        {
                            case ElderixSoftphone.SoundDevice.Input:
                                // Only the device the settings currently name is replaced; for
                                // example, unplugging an input device that is not selected adds
                                // nothing to the message.
                                if(arg.name == pss.AudioInputDevice)
                                {
                                changedDevices += (SyriFen.Library.LocalizationHelper.LoadString("rs_microphone", SyriFen.YA3.ResourceHelper.GetResourceManager())) + ": " + arg.name + "\n ";
                                    // The engine is switched first, and then the setting is given
                                    // the localized default label rather than a device name.
                                    sound.SetWaveDevice(SyriFen.ElderixSoftphone.SoundDevice.Input, sound.DefaultDevice);
                                    pss.AudioInputDevice = SystemDefaultDisplay;
                                }
                                break;
                            case ElderixSoftphone.SoundDevice.Output:
                                if(arg.name == pss.AudioOutputDevice)
                                {
                                changedDevices += (SyriFen.Library.LocalizationHelper.LoadString("rs_speaker", SyriFen.YA3.ResourceHelper.GetResourceManager())) + ": " + arg.name + "\n ";
                                    sound.SetWaveDevice(SyriFen.ElderixSoftphone.SoundDevice.Output, sound.DefaultDevice);
                                    pss.AudioOutputDevice = SystemDefaultDisplay;
                                }
                                break;
                            case ElderixSoftphone.SoundDevice.Alert: 
                                if(arg.name == pss.AudioAlertDevice)
                                {
                                changedDevices += (SyriFen.Library.LocalizationHelper.LoadString("rs_alert", SyriFen.YA3.ResourceHelper.GetResourceManager())) + ": " + arg.name + "\n ";
                                    sound.SetWaveDevice(SyriFen.ElderixSoftphone.SoundDevice.Alert, sound.DefaultDevice);
                                    pss.AudioAlertDevice = SystemDefaultDisplay;
                                }
                                break;
                    default: break;
                }
            }
            }
            // After Trim the string is empty unless at least one device line was added, so no
            // message is shown when nothing was replaced.
            if (changedDevices.Trim() != string.Empty)
            SyriFen.Controls.MessageHelper.ShowModalMessage(
                "infolowercase", 
                "infolowercase", 
                "rs_audiochange%%"+changedDevices, 
                string.Empty, 
                SyriFen.YA3.ResourceHelper.GetResourceManager());
        }
    }
}

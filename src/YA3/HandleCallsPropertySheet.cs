/*
 * Builds and runs the settings panel that chooses the call device (desk phone or softphone), the
 * microphone, speaker and alert sound devices, a preferred USB HID device with its button
 * configuration, and the prompt and work-offline flags. Initialize creates the controls, looks up
 * the offline and HID services and fills every combo through PopulateComboBoxes, which runs again
 * whenever the offline state, the USB device list or the sound devices change. Selection handlers
 * update currentStatus, grey or enable the dependent combos and raise Changed, while defaultStatus
 * holds the baseline that Dirty compares the controls against. IPropertySheet.Save writes a
 * changed state to HandleCallsPropertyStore, the HID service and the offline service, then hands
 * the chosen devices to the sound layer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Resources;
using System.Runtime.Remoting.Messaging;
using System.Windows.Forms;

using SyriFen.Controls;
using SyriFen.Controls.Library;
using SyriFen.Library;
using SyriFen.Framework;
using static SyriFen.Framework.App;
using SyriFen.ElderixSoftphone;
using SyriFen.YA3.Services;
using SyriFen.YA3.ConfigurationWindow;
using SyriFen.HidService;
using SyriFen.Telephony;

namespace SyriFen.YA3
{
	/// <summary>
	/// Property sheet for choosing the phone and audio devices used to handle calls.
	/// </summary>
	public class HandleCallsPropertySheet : System.Windows.Forms.UserControl, IPropertySheet, IDialogHolderClient
	{
		#region Constants and Fields
		
		/// <summary>
		/// Key under which this sheet records its work-offline request with the offline service;
		/// reading and writing both use it.
		/// </summary>
		private const string persistName = "ChoosePhone";

		/// <summary>
		/// Backing delegate for the Changed event; FireEvent and Save invoke it only when at least
		/// one handler is attached.
		/// </summary>
		private PropertySheetChangedEventHandler ce;

		/// <summary>
		/// Localized text shown as the first entry of each audio combo; loaded in Initialize from
		/// the resource named by SystemDefaultTag.
		/// </summary>
		private string systemDefaultDisplay;
		/// <summary>
		/// Device-name key stored in the three name tables for the system default entry, so
		/// SaveChanges can map the display text back to it.
		/// </summary>
		private readonly string SystemDefault = ElderixSoftphone.Sound.defaultDeviceName;
		private readonly string SystemDefaultTag = ElderixSoftphone.Sound.defaultDeviceNameTag;

		// Optional arguments
		private bool enableMicrophoneCombo = true;
		/// <summary>
		/// These flags are cleared when the desk phone is selected; the Set*ComboEnabled helpers
		/// apply them only when the sheet is not offline.
		/// </summary>
		private bool enableSpeakerCombo = true;
		private bool enableAlertCombo = true;

		/// <summary>
		/// While true, every selection and checkbox handler returns at once, so filling the
		/// controls in code does not count as a user change.
		/// </summary>
		private bool initializing = true;

		private SyriFen.Controls.DialogInnerPanel dialogInnerPanel;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Label label4;
		private SyriFen.Controls.ComboBoxControl deviceCombo;
		private SyriFen.Controls.ComboBoxControl microphoneCombo;
		private System.Windows.Forms.Label label5;
		private SyriFen.Controls.ComboBoxControl speakerCombo;

		/// <summary>
		/// Baseline of the saved state that the warning checks in the handlers compare against;
		/// currentStatus tracks what the user has picked since.
		/// </summary>
		private HandleCallsStatus defaultStatus = new HandleCallsStatus();
		private HandleCallsStatus currentStatus = new HandleCallsStatus();
		/// <summary>
		/// Shared store that the combos are filled from and that SaveChanges writes to; cleared in
		/// Dispose.
		/// </summary>
		private HandleCallsPropertyStore propertystore = HandleCallsPropertyStore.Instance;

		private SyriFen.Controls.CheckBoxControl offlineCheckBox;
		private SyriFen.Controls.CheckBoxControl promptCheckBox;
		private SyriFen.Controls.ComboBoxControl alertCombo;
		private System.Windows.Forms.Label label6;
		/// <summary>
		/// Set from the application in PopulateComboBoxes online; they decide which deviceCombo
		/// entries exist and so what index 0 means.
		/// </summary>
		private bool hardAvailable;
		private bool softAvailable;
		private System.Windows.Forms.Label label;
		/// <summary>
		/// Returned as IPropertySheet.Name; SortName is fixed instead.
		/// </summary>
		private readonly string name;
		/// <summary>
		/// Set first in Dispose so the paint and Configure handlers do nothing once disposal has
		/// begun.
		/// </summary>
		private bool disposed = false;
		/// <summary>
		/// Supplied through IDialogHolderClient.SetDialogHolder; the warning, error and programmer
		/// windows are all handed to it.
		/// </summary>
		private DialogHolder dialogHolder = null;

		private OfflineService offlineService;

		/// <summary>
		/// Each table maps a sound device name to the text shown in its combo; the system default
		/// key is always added first, so index 0 of each combo is the default.
		/// </summary>
		private Hashtable inputDeviceNames;
		private Hashtable outputDeviceNames;
		private Hashtable alertDeviceNames;
		private ComboBoxControl usbCombo;
		private Label label7;
		private HidActionService hidActionService = null;
		private bool enableUSBCombo = true;
		private ButtonControl btnConfigure;
		#endregion

		#region Init Delegates and Events
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Controls are built here only in the designer; at run time Initialize builds them, so it
		/// must be called before any other member touches a control.
		/// </summary>
		public HandleCallsPropertySheet(string name)
		{
			initializing = true;

			if(this.DesignMode)
			{
				InitializeComponent();
			}
			
			this.name = name;
		}

		public void SaveChanges()
		{
			// Save has just re-read the controls into currentStatus, so the saved state becomes
			// what is on screen.
			defaultStatus = currentStatus;

			if(hardAvailable)
			{
				// When a desk phone exists its entry is first, because only the softphone entry
				// can be removed in that case. Example: both available and index 1 chosen gives
				// SoftPhone. With only the softphone, its entry is index 0 and the next branch
				// applies.
				propertystore.DefaultDevice = (defaultStatus.device == 0) ? DeviceType.DeskPhone : DeviceType.SoftPhone;
			}
			else if(softAvailable)
			{
				propertystore.DefaultDevice = DeviceType.SoftPhone;
			}
			propertystore.PromptDeviceSelectionWindow = defaultStatus.promptme;

			// Determine proper device names to save to persistor; offline the combos hold only the
			// system default, so the saved devices are kept
			foreach (string key in inputDeviceNames.Keys)
				if ((string)inputDeviceNames[key] == defaultStatus.microphone && !offlineService.GetOffline())
				{
					propertystore.AudioInputDevice = key;
					break;
				}
			foreach (string key in outputDeviceNames.Keys)
				if ((string)outputDeviceNames[key] == defaultStatus.speaker && !offlineService.GetOffline())
				{
					propertystore.AudioOutputDevice = key;
					break;
				}
			foreach (string key in alertDeviceNames.Keys)
				if ((string)alertDeviceNames[key] == defaultStatus.alert && !offlineService.GetOffline())
				{
					propertystore.AudioAlertDevice = key;
					break;
				}

			// Programming software can't change the selected item.  It may change the programming for that entry, and then probably has the z-order
			// in such a way that the changes aren't visible until the user tabs (or clicks again) somewhere, and that's what we want to reflect.
			if(usbCombo.SelectedItem is USBDeviceEntry && !offlineService.GetOffline())
			{
				USBDeviceEntry entry = (USBDeviceEntry)usbCombo.SelectedItem;
				if(!object.Equals(hidActionService.PreferredUSBDevice, entry.device))
				{
					hidActionService.SetPreferredUSBDevice(entry.device, entry.path);
				}
			}
			
			// Update all the configurations for all the devices.  We iterate over all the elements to make sure that operation occurs for all devices--the programming
			// software can update a configuration without the user tabbing, so the only configuration that's current is the one for the selected item.
			foreach(object entry in usbCombo.Items)
			{
				if(entry is USBDeviceEntry)
				{
					USBDeviceEntry e = entry as USBDeviceEntry;
					if(e.device != null && !object.Equals(e.configuration, hidActionService.GetConfiguration(e.device)))
					{
						hidActionService.SetDeviceConfiguration(e.device, e.configuration);
					}
				}
			}

			// The request is passed on only when the checkbox differs from the request already
			// recorded under persistName.
			if (offlineService.HaveRequestedOffline(persistName) != offlineCheckBox.Checked)
				offlineService.SetOfflineDeferred(persistName, defaultStatus.workoffline);

			// The store is saved once, after all its properties have been set above.
			propertystore.Save();
		}

		protected override void Dispose(bool disposing)
		{
			try
			{
				// Set before anything else so events arriving during disposal are ignored by the
				// handlers that check it.
				disposed = true;
				if(disposing)
				{
					if(components != null)
					{
						components.Dispose();
						components = null;
					}
					Gfx.DoDispose(dialogInnerPanel);
					dialogInnerPanel = null;

					// Each unsubscription mirrors a subscription made in Initialize, so the shared
					// services and the sound instance stop calling into a disposed control.
					AppColors.Changed -= new MethodInvoker(OnStockPaintObjectsChanged);
					if(offlineService != null)
					{
						offlineService.Change -= new OfflineService.OfflineChanged(OnOfflineServiceChange);
						offlineService = null;
					}

					if(hidActionService != null)
					{
						hidActionService.AvailableUSBDevicesChanged -= new EventHandler(OnAvailableUSBDevicesChanged);
						hidActionService = null;
					}

					// Same condition Initialize uses to decide whether to subscribe to sound
					// device changes.
					if(IsUsingSoftphone())
					{
						SyriFen.ElderixSoftphone.SoundFactory.SoundInstance.DeviceChanged -= new SyriFen.ElderixSoftphone.DeviceChangeEventHandler(OnSoundInstanceDeviceChanged);
					}
				}

				propertystore = null;
			}
			finally
			{
				// Runs even if cleanup above throws, so the base control is always disposed.
				base.Dispose(disposing);			
			}
		}
		#endregion

		#region Event Handling Functions

		private void OnPhoneDeviceSelectedChanged(object sender, EventArgs e)
		{
			// Offline the device combo is disabled and filled only with stored values, so changes
			// are not tracked.
			if(initializing || offlineService.GetOffline())
			{
				return;
			}
			
			// Microphone and PC Speakers comboboxes need to reflect deviceCombo selection, 
			// micCombo and spkrCombo settings need to be kept separate.  They always
			// indicate the current PC sound card settings.
			// if deviceCombo is Hard Phone, disable micCombo & spkrCombo
			if (hardAvailable && deviceCombo.SelectedIndex == 0)
			{
				enableMicrophoneCombo = false;
				enableSpeakerCombo = false;
				enableAlertCombo = false;
				enableUSBCombo = false;
			}
			else
			{
				enableMicrophoneCombo = true;
				enableSpeakerCombo = true;
				enableAlertCombo = true;
				enableUSBCombo = true;
			}

			SetMicrophoneComboEnabled();
			SetSpeakerComboEnabled();
			SetAlertComboEnabled();
			SetUSBDeviceComboEnabled();

			// Warns only when the new index differs from both the saved and the tracked value.
			// Example: saved 0, user picks 1 → warning and current becomes 1; committing 1 again
			// shows nothing.
			if(defaultStatus.device != deviceCombo.SelectedIndex && currentStatus.device != deviceCombo.SelectedIndex)
			{
				ShowDeviceWarningMessage();
			}
			currentStatus.device = deviceCombo.SelectedIndex;
			FireEvent();
		}

		private void OnMicDeviceSelectedChanged(object sender, EventArgs e)
		{
			if(initializing || offlineService.GetOffline())
			{
				return;
			}
			
			// The combos hold display strings, so the value tracked here is display text, not a
			// device name.
			string newMicrophone = microphoneCombo.SelectedItem as string;
			// Dirty and Save read the combo itself, so the Changed event below is raised even when
			// this field is left as it was.
			if (defaultStatus.microphone != newMicrophone && currentStatus.microphone != newMicrophone)
			{
				currentStatus.microphone = newMicrophone;
			}
			FireEvent();
		}

		private void OnSpeakerDeviceSelectedChanged(object sender, EventArgs e)
		{
			if(initializing || offlineService.GetOffline())
			{
				return;
			}
			
			string newSpeaker = speakerCombo.SelectedItem as string;
			if (defaultStatus.speaker != newSpeaker && currentStatus.speaker != newSpeaker)
			{
				currentStatus.speaker = newSpeaker;
			}
			FireEvent();
		}
		
		private void OnAlertDeviceSelectedChanged(object sender, EventArgs e)
		{
			if(initializing || offlineService.GetOffline())
			{
				return;
			}
			
			string newAlert = alertCombo.SelectedItem as string;
			if (defaultStatus.alert != newAlert && currentStatus.alert != newAlert)
			{
				currentStatus.alert = newAlert;
			}
			FireEvent();
		}

		private void OnUSBDeviceSelectionChange(object sender, EventArgs e)
		{
			if(initializing || offlineService.GetOffline())
			{
				return;
			}

			// We need to only show the configure button if something meaningful is selected:
			btnConfigure.Visible = (usbCombo.SelectedItem is USBDeviceEntry) && (usbCombo.SelectedItem as USBDeviceEntry).device != null;

			// Programming software can't change the selected item.  It may change the programming for that entry, and then probably has the z-order
			// in such a way that the changes aren't visible until the user tabs (or clicks again) somewhere, and that's what we want to reflect.
			if(btnConfigure.Visible && hidActionService.UserCanConfigure && (usbCombo.SelectedItem as USBDeviceEntry).configuration.Count == 0)
			{
				// The device doesn't have any special configurations--ask if they want to add some
				btnConfigure_Click(this, EventArgs.Empty);
			}
			FireEvent();
		}
		
		private void OnPromptCheckedChanged(object sender, EventArgs e)
		{
			if(initializing)
			{
				return;
			}
			
			// Changed is raised only on a real flip, not on every CheckedChanged.
			if(currentStatus.promptme != promptCheckBox.Checked)
			{
				currentStatus.promptme = promptCheckBox.Checked;
				FireEvent();
			}
		}

		/// <summary>
		/// Unlike the combo handlers this one still runs when the service is offline, so the
		/// request can be changed while offline.
		/// </summary>
		private void OnWorkOfflineCheckedChanged(object sender, EventArgs e)
		{
			if(initializing)
			{
				return;
			}
			
			if (defaultStatus.workoffline != offlineCheckBox.Checked && currentStatus.workoffline != offlineCheckBox.Checked)
			{
				ShowDeviceWarningMessage();
			}
			currentStatus.workoffline = offlineCheckBox.Checked;

			// The device combo stays disabled while either the checkbox or the offline service
			// says offline.
			deviceCombo.Enabled = !offlineCheckBox.Checked && !offlineService.GetOffline();
			
			SetMicrophoneComboEnabled();
			SetSpeakerComboEnabled();
			SetAlertComboEnabled();
			SetUSBDeviceComboEnabled();

			FireEvent();
		}

		[OneWay]
		private void OnStockPaintObjectsChanged()
		{
			if (disposed)
				return;

			// Every combo takes the current theme color; Initialize also calls this once so the
			// designer colors are replaced at start.
			deviceCombo.BackColor = AppColors.FlatControl.Basis.Color;
			deviceCombo.Invalidate();

			microphoneCombo.BackColor = AppColors.FlatControl.Basis.Color;
			microphoneCombo.Invalidate();

			speakerCombo.BackColor = AppColors.FlatControl.Basis.Color;
			speakerCombo.Invalidate();

			alertCombo.BackColor = AppColors.FlatControl.Basis.Color;
			alertCombo.Invalidate();

			usbCombo.BackColor = AppColors.FlatControl.Basis.Color;
			usbCombo.Invalidate();
		}

		#endregion

		#region Helper Functions

		private void ShowDeviceWarningMessage()
		{
			// The message box is handed to the dialog holder, so SetDialogHolder must have been
			// called before any warning can be shown.
			MessageBoxForm dialog = MessageHelper.ShowMessage("configurationwarning", "warninguppercase", "changes", null, ResourceHelper.GetResourceManager());
			dialogHolder.Dialog = dialog;
		}
		
		private void FireEvent()
		{
			if(ce != null)
			{
				// A fresh argument object is created for each raise; handlers get no detail about
				// what changed.
				PropertySheetChangedEventArgs eventArgs = new PropertySheetChangedEventArgs();
				ce(this, eventArgs);
			}
		}

		private void SetMicrophoneComboEnabled()
		{
			// Offline in either sense always greys the combo, whatever the enable flag says; the
			// other three helpers follow the same rule.
			if(offlineService.GetOffline() || currentStatus.workoffline)
			{
				microphoneCombo.Enabled = false;
				return;
			}
			
			// Grey the input device combobox if it is not enabled:
			microphoneCombo.Enabled = enableMicrophoneCombo;
		}

		private void SetSpeakerComboEnabled()
		{
			if(offlineService.GetOffline() || currentStatus.workoffline)
			{
				speakerCombo.Enabled = false;
				return;
			}
			
			// Grey the output device combobox if it is not enabled:
			speakerCombo.Enabled = enableSpeakerCombo;
		}

		private void SetAlertComboEnabled()
		{
			if(offlineService.GetOffline() || currentStatus.workoffline)
			{
				alertCombo.Enabled = false;
				return;
			}
			
			// Grey the alert device combobox if it is not enabled:
			alertCombo.Enabled = enableAlertCombo;
		}

		private void SetUSBDeviceComboEnabled()
		{
			if(offlineService.GetOffline() || currentStatus.workoffline)
			{
				usbCombo.Enabled = false;
				btnConfigure.Enabled = false;
				return;
			}

			// Grey the USB device combobox if it is not enabled:
			usbCombo.Enabled = enableUSBCombo;
			// The Configure button follows the USB combo's enabled state, though its visibility is
			// set elsewhere.
			btnConfigure.Enabled = enableUSBCombo;
		}

		/// <summary>
		/// With allSettings false only the device and audio fields are copied to the saved state,
		/// so the prompt and offline flags keep their saved values across a refresh. With true the
		/// whole state is copied.
		/// </summary>
		private void CopyCurrentSettingsToDefault(bool allSettings)
		{
			// The tracked state is rebuilt from the controls, so values kept by the handlers are
			// replaced by what is actually shown.
			currentStatus.device = deviceCombo.SelectedIndex;
			currentStatus.microphone = microphoneCombo.SelectedItem as string;
			currentStatus.speaker = speakerCombo.SelectedItem as string;
			currentStatus.alert = alertCombo.SelectedItem as string;
			currentStatus.promptme = promptCheckBox.Checked;
			currentStatus.workoffline = offlineCheckBox.Checked;
			if (allSettings)
			{
				defaultStatus = currentStatus;
			}
			else
			{
				defaultStatus.device = currentStatus.device;
				defaultStatus.microphone = currentStatus.microphone;
				defaultStatus.speaker = currentStatus.speaker;
				defaultStatus.alert = currentStatus.alert;
			}
		}
		
		private bool DefaultStatusChanged()
		{
			// Compares the baseline with the controls directly; any difference in the six simple
			// fields is enough.
			if (defaultStatus.promptme != promptCheckBox.Checked ||
				defaultStatus.workoffline != offlineCheckBox.Checked ||
				defaultStatus.device != deviceCombo.SelectedIndex ||
				defaultStatus.microphone != microphoneCombo.SelectedItem as string ||
				defaultStatus.speaker != speakerCombo.SelectedItem as string ||
				defaultStatus.alert != alertCombo.SelectedItem as string)
			{
				return true;
			}

			// These two USB checks match the ones SaveChanges uses to decide what to write, so
			// Dirty is true for any USB change that Save would store.
			if(usbCombo.SelectedItem is USBDeviceEntry && !offlineService.GetOffline())
			{
				USBDeviceEntry entry = (USBDeviceEntry)usbCombo.SelectedItem;
				if(!object.Equals(hidActionService.PreferredUSBDevice, entry.device))
				{
					return true;
				}
			}

			foreach(object entry in usbCombo.Items)
			{
				if(entry is USBDeviceEntry)
				{
					USBDeviceEntry e = entry as USBDeviceEntry;
					if(e.device != null && !object.Equals(e.configuration, hidActionService.GetConfiguration(e.device)))
					{
						return true;
					}
				}
			}
			
			return false;
		}

		private void OnOfflineServiceChange()
		{
			// A change of offline state rebuilds all combos, which also re-enables or greys them,
			// and then marks the sheet changed.
			PopulateComboBoxes();
			FireEvent();
		}
		#endregion

		#region Component Designer generated code
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HandleCallsPropertySheet));
            this.dialogInnerPanel = new DialogInnerPanel();
            this.usbCombo = new ComboBoxControl();
            this.label7 = new FlatLabel();
            this.alertCombo = new ComboBoxControl();
            this.label6 = new FlatLabel();
            this.promptCheckBox = new CheckBoxControl();
            this.offlineCheckBox = new CheckBoxControl();
            this.speakerCombo = new ComboBoxControl();
            this.microphoneCombo = new ComboBoxControl();
            this.label5 = new FlatLabel();
            this.label4 = new FlatLabel();
            this.deviceCombo = new ComboBoxControl();
            this.label3 = new FlatLabel();
            this.label2 = new FlatLabel();
            this.label1 = new FlatLabel();
            this.label = new FlatLabel();
            this.btnConfigure = new ButtonControl();
            this.dialogInnerPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // dialogInnerPanel
            // 
            this.dialogInnerPanel.Controls.Add(this.btnConfigure);
            this.dialogInnerPanel.Controls.Add(this.usbCombo);
            this.dialogInnerPanel.Controls.Add(this.label7);
            this.dialogInnerPanel.Controls.Add(this.alertCombo);
            this.dialogInnerPanel.Controls.Add(this.label6);
            this.dialogInnerPanel.Controls.Add(this.promptCheckBox);
            this.dialogInnerPanel.Controls.Add(this.offlineCheckBox);
            this.dialogInnerPanel.Controls.Add(this.speakerCombo);
            this.dialogInnerPanel.Controls.Add(this.microphoneCombo);
            this.dialogInnerPanel.Controls.Add(this.label5);
            this.dialogInnerPanel.Controls.Add(this.label4);
            this.dialogInnerPanel.Controls.Add(this.deviceCombo);
            this.dialogInnerPanel.Controls.Add(this.label3);
            this.dialogInnerPanel.Controls.Add(this.label2);
            this.dialogInnerPanel.Controls.Add(this.label1);
            this.dialogInnerPanel.Controls.Add(this.label);
            this.dialogInnerPanel.CurveHeight = 5;
            resources.ApplyResources(this.dialogInnerPanel, "dialogInnerPanel");
            this.dialogInnerPanel.Name = "dialogInnerPanel";
            // 
            // usbCombo
            // 
            this.usbCombo.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(248)))), ((int)(((byte)(175)))), ((int)(((byte)(135)))));
            this.usbCombo.Border = true;
            this.usbCombo.DisplayMode = SyriFen.Controls.ComboBoxControlDisplayMode.Short;
            this.usbCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.usbCombo.DropDownWidth = 188;
            this.usbCombo.ItemStyle = SyriFen.Controls.ComboBoxItemBackgroundStyle.MultiColor;
            resources.ApplyResources(this.usbCombo, "usbCombo");
            this.usbCombo.MaxTextLength = 32767;
            this.usbCombo.Name = "usbCombo";
            this.usbCombo.SelectionStart = 0;
            this.usbCombo.Style = SyriFen.Controls.ComboBoxControlStyle.Flat;
            this.usbCombo.TextAlignment = System.Drawing.StringAlignment.Center;
            this.usbCombo.SelectionChangeCommitted += new System.EventHandler(this.OnUSBDeviceSelectionChange);
            // 
            // label7
            // 
            resources.ApplyResources(this.label7, "label7");
            this.label7.Name = "label7";
            // 
            // alertCombo
            // 
            this.alertCombo.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(248)))), ((int)(((byte)(175)))), ((int)(((byte)(135)))));
            this.alertCombo.Border = true;
            this.alertCombo.DisplayMode = SyriFen.Controls.ComboBoxControlDisplayMode.Short;
            this.alertCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.alertCombo.DropDownWidth = 188;
            this.alertCombo.ItemStyle = SyriFen.Controls.ComboBoxItemBackgroundStyle.MultiColor;
            resources.ApplyResources(this.alertCombo, "alertCombo");
            this.alertCombo.MaxTextLength = 32767;
            this.alertCombo.Name = "alertCombo";
            this.alertCombo.SelectionStart = 0;
            this.alertCombo.Style = SyriFen.Controls.ComboBoxControlStyle.Flat;
            this.alertCombo.TextAlignment = System.Drawing.StringAlignment.Center;
            this.alertCombo.SelectionChangeCommitted += new System.EventHandler(this.OnAlertDeviceSelectedChanged);
            // 
            // label6
            // 
            resources.ApplyResources(this.label6, "label6");
            this.label6.Name = "label6";
            // 
            // promptCheckBox
            // 
            this.promptCheckBox.ForeColor = System.Drawing.SystemColors.ControlText;
            resources.ApplyResources(this.promptCheckBox, "promptCheckBox");
            this.promptCheckBox.Name = "promptCheckBox";
            this.promptCheckBox.CheckedChanged += new System.EventHandler(this.OnPromptCheckedChanged);
            // 
            // offlineCheckBox
            // 
            this.offlineCheckBox.ForeColor = System.Drawing.SystemColors.ControlText;
            resources.ApplyResources(this.offlineCheckBox, "offlineCheckBox");
            this.offlineCheckBox.Name = "offlineCheckBox";
            this.offlineCheckBox.CheckedChanged += new System.EventHandler(this.OnWorkOfflineCheckedChanged);
            // 
            // speakerCombo
            // 
            this.speakerCombo.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(248)))), ((int)(((byte)(175)))), ((int)(((byte)(135)))));
            this.speakerCombo.Border = true;
            this.speakerCombo.DisplayMode = SyriFen.Controls.ComboBoxControlDisplayMode.Short;
            this.speakerCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.speakerCombo.DropDownWidth = 188;
            this.speakerCombo.ItemStyle = SyriFen.Controls.ComboBoxItemBackgroundStyle.MultiColor;
            resources.ApplyResources(this.speakerCombo, "speakerCombo");
            this.speakerCombo.MaxTextLength = 32767;
            this.speakerCombo.Name = "speakerCombo";
            this.speakerCombo.SelectionStart = 0;
            this.speakerCombo.Style = SyriFen.Controls.ComboBoxControlStyle.Flat;
            this.speakerCombo.TextAlignment = System.Drawing.StringAlignment.Center;
            this.speakerCombo.SelectionChangeCommitted += new System.EventHandler(this.OnSpeakerDeviceSelectedChanged);
            // 
            // microphoneCombo
            // 
            this.microphoneCombo.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(248)))), ((int)(((byte)(175)))), ((int)(((byte)(135)))));
            this.microphoneCombo.Border = true;
            this.microphoneCombo.DisplayMode = SyriFen.Controls.ComboBoxControlDisplayMode.Short;
            this.microphoneCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.microphoneCombo.DropDownWidth = 188;
            this.microphoneCombo.ItemStyle = SyriFen.Controls.ComboBoxItemBackgroundStyle.MultiColor;
            resources.ApplyResources(this.microphoneCombo, "microphoneCombo");
            this.microphoneCombo.MaxTextLength = 32767;
            this.microphoneCombo.Name = "microphoneCombo";
            this.microphoneCombo.SelectionStart = 0;
            this.microphoneCombo.Style = SyriFen.Controls.ComboBoxControlStyle.Flat;
            this.microphoneCombo.TextAlignment = System.Drawing.StringAlignment.Center;
            this.microphoneCombo.SelectionChangeCommitted += new System.EventHandler(this.OnMicDeviceSelectedChanged);
            // 
            // label5
            // 
            resources.ApplyResources(this.label5, "label5");
            this.label5.Name = "label5";
            // 
            // label4
            // 
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            // 
            // deviceCombo
            // 
            this.deviceCombo.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(248)))), ((int)(((byte)(175)))), ((int)(((byte)(135)))));
            this.deviceCombo.Border = true;
            this.deviceCombo.DisplayMode = SyriFen.Controls.ComboBoxControlDisplayMode.Short;
            this.deviceCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.deviceCombo.DropDownWidth = 188;
            this.deviceCombo.Items.AddRange(new object[] {
            resources.GetString("deviceCombo.Items"),
            resources.GetString("deviceCombo.Items1")});
            this.deviceCombo.ItemStyle = SyriFen.Controls.ComboBoxItemBackgroundStyle.MultiColor;
            resources.ApplyResources(this.deviceCombo, "deviceCombo");
            this.deviceCombo.MaxTextLength = 32767;
            this.deviceCombo.Name = "deviceCombo";
            this.deviceCombo.SelectionStart = 0;
            this.deviceCombo.Style = SyriFen.Controls.ComboBoxControlStyle.Flat;
            this.deviceCombo.TextAlignment = System.Drawing.StringAlignment.Center;
            this.deviceCombo.SelectionChangeCommitted += new System.EventHandler(this.OnPhoneDeviceSelectedChanged);
            // 
            // label3
            // 
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            // 
            // label2
            // 
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            // 
            // label1
            // 
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            // 
            // label
            // 
            resources.ApplyResources(this.label, "label");
            this.label.Name = "label";
            // 
            // btnConfigure
            // 
            this.btnConfigure.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(232)))), ((int)(((byte)(235)))), ((int)(((byte)(240)))));
            this.btnConfigure.DialogResult = System.Windows.Forms.DialogResult.None;
            this.btnConfigure.Image = null;
            resources.ApplyResources(this.btnConfigure, "btnConfigure");
            this.btnConfigure.Look = SyriFen.Controls.ButtonLookStyle.Flat;
            this.btnConfigure.Name = "btnConfigure";
            this.btnConfigure.Click += new System.EventHandler(this.btnConfigure_Click);
            // 
            // HandleCallsPropertySheet
            // 
            this.Controls.Add(this.dialogInnerPanel);
            this.Name = "HandleCallsPropertySheet";
            resources.ApplyResources(this, "$this");
            this.dialogInnerPanel.ResumeLayout(false);
            this.ResumeLayout(false);

		}
		#endregion

		#region IPropertySheet Members

		/// <summary>
		/// Exposes the private delegate so FireEvent and Save can check for handlers before
		/// raising.
		/// </summary>
		public event PropertySheetChangedEventHandler Changed
		{
			add{ ce += value; }
			remove{ ce -= value; }
		}

		public void Initialize()
		{
			// Builds the controls that the constructor skipped outside the designer; every step
			// below needs them.
			InitializeComponent();

			label.Text = LocalizationHelper.ReplaceProductName(label.Text);
			label1.Text = LocalizationHelper.ReplaceProductName(label1.Text);

			AppColors.Changed += new MethodInvoker(OnStockPaintObjectsChanged);

			// Both checkboxes are set while initializing is still true from the constructor, so
			// their handlers return without marking a change.
			promptCheckBox.Checked = propertystore.PromptDeviceSelectionWindow;

			// The offline service must be found before PopulateComboBoxes, which asks it whether
			// the application is offline.
			offlineService = (OfflineService)App.ServiceRegistry.Lookup(typeof(OfflineService).FullName);
			offlineService.Change += new OfflineService.OfflineChanged(OnOfflineServiceChange);

			offlineCheckBox.Checked = offlineService.HaveRequestedOffline(persistName);

			hidActionService = (HidActionService)App.ServiceRegistry.Lookup(typeof(HidActionService).FullName);
			hidActionService.AvailableUSBDevicesChanged += new EventHandler(OnAvailableUSBDevicesChanged);

			// If we can't configure USB devices, make the button say view instead.
			if(!hidActionService.UserCanConfigure)
			{
				btnConfigure.Text = LocalizationHelper.LoadString("view", ResourceHelper.GetResourceManager());
			}

			// The name tables and the default display text are created before PopulateComboBoxes
			// fills them.
			inputDeviceNames = new Hashtable();
			outputDeviceNames = new Hashtable();
			alertDeviceNames = new Hashtable();
			systemDefaultDisplay = LocalizationHelper.LoadString(SystemDefaultTag, ResourceHelper.GetResourceManager());

			// Softphone sound device changes trigger a rebuild only when the softphone is the
			// configured default device at this point.
			if(IsUsingSoftphone())
			{
				SyriFen.ElderixSoftphone.SoundFactory.SoundInstance.DeviceChanged += new SyriFen.ElderixSoftphone.DeviceChangeEventHandler(OnSoundInstanceDeviceChanged);
			}

			PopulateComboBoxes();

			OnStockPaintObjectsChanged();
		}

		private void OnAvailableUSBDevicesChanged(object sender, EventArgs e)
		{
			PopulateComboBoxes();
		}
		
		/// <summary>
		/// Reads the application's default device setting each time it is called, not a value kept
		/// by this sheet.
		/// </summary>
		private static bool IsUsingSoftphone()
		{
			AppSettingsService settingsService = (AppSettingsService)App.ServiceRegistry.Lookup(typeof(AppSettingsService).FullName);
			return (settingsService.DefaultDevice == DeviceType.SoftPhone);
		}

		private void PopulateComboBoxes()
		{
			// The two device entries are read from the same resources InitializeComponent used, so
			// Remove and SelectedItem match the items by text.
			ResourceManager resources = new ResourceManager(typeof(HandleCallsPropertySheet));
			string deviceIsHardPhone = resources.GetString("deviceCombo.Items");
			string deviceIsSoftPhone = resources.GetString("deviceCombo.Items1");

			// Mutes the handlers while items and selections are replaced; cleared again at the
			// end.
			initializing = true;

			inputDeviceNames.Clear();
			// Each rebuild starts from just the system default, so index 0 of every audio combo is
			// that entry.
			inputDeviceNames[SystemDefault] = systemDefaultDisplay;
			microphoneCombo.Items.Clear();
			microphoneCombo.Items.Add(systemDefaultDisplay);

			outputDeviceNames.Clear();
			outputDeviceNames[SystemDefault] = systemDefaultDisplay;
			speakerCombo.Items.Clear();
			speakerCombo.Items.Add(systemDefaultDisplay);

			alertDeviceNames.Clear();
			alertDeviceNames[SystemDefault] = systemDefaultDisplay;
			alertCombo.Items.Clear();
			alertCombo.Items.Add(systemDefaultDisplay);

			btnConfigure.Visible = false;
			usbCombo.Items.Clear();
			// A null device with an empty path stands for no preferred USB device and is always
			// the first entry.
			usbCombo.Items.Add(new USBDeviceEntry(null, String.Empty));

			if(offlineService.GetOffline())
			{
				try
				{
					// Offline only the stored device type is shown; any exception while selecting
					// it falls back to the first entry.
					deviceCombo.SelectedItem = (((int)(propertystore.DefaultDevice)) == ((int)DeviceType.DeskPhone) ? deviceIsHardPhone : deviceIsSoftPhone);
				}
				catch
				{
					deviceCombo.SelectedIndex = 0;
				}

				deviceCombo.Enabled = false;
					
				microphoneCombo.SelectedIndex = 0;
				microphoneCombo.Enabled = false;

				speakerCombo.SelectedIndex = 0;
				speakerCombo.Enabled = false;

				alertCombo.SelectedIndex = 0;
				alertCombo.Enabled = false;

				// Don't let their existing selection change--they don't have an avaialable alternative:
				usbCombo.SelectedIndex = 0;
				usbCombo.Enabled = false;
			}
			else
			{
				deviceCombo.Enabled = !offlineCheckBox.Checked;

				softAvailable = YAApplication.IsSoftPhoneAvailable;
				hardAvailable = YAApplication.IsHardPhoneAvailable;
				// When only one phone type is available the other entry is removed, leaving one
				// item at index 0.
				if (!softAvailable && hardAvailable)
					deviceCombo.Items.Remove(deviceIsSoftPhone);

				if (!hardAvailable && softAvailable)
					deviceCombo.Items.Remove(deviceIsHardPhone);

				if (hardAvailable && softAvailable)
				{
					deviceCombo.SelectedItem = (((int)(propertystore.DefaultDevice)) == ((int)DeviceType.DeskPhone) ? deviceIsHardPhone : deviceIsSoftPhone);
				}
				else
				{
					deviceCombo.SelectedIndex = 0;
				}

				if (softAvailable)
				{
					ISound sound = SoundFactory.SoundInstance;
					string[] deviceNames = sound.GetDeviceNames(SoundDevice.Input);
					foreach (string dn in deviceNames)
					{
						// Names starting with this prefix are shown through their localized
						// resource string; other names are shown as given.
						if (dn.StartsWith("rs_"))
							inputDeviceNames[dn] = LocalizationHelper.LoadString(dn, ResourceHelper.GetResourceManager());
						else
							inputDeviceNames[dn] = dn;
						microphoneCombo.Items.Add(inputDeviceNames[dn]);
					}
					// A stored device that is empty or not present now selects the system default.
					// Example: the saved microphone was unplugged, so index 0 is chosen.
					if (propertystore.AudioInputDevice.Length == 0 || !inputDeviceNames.ContainsKey(propertystore.AudioInputDevice))
					{
						microphoneCombo.SelectedIndex = 0;
					}
					else
					{
						microphoneCombo.SelectedItem = inputDeviceNames[propertystore.AudioInputDevice];
					}

					deviceNames = sound.GetDeviceNames(SoundDevice.Output);
					foreach (string dn in deviceNames)
					{
						if (dn.StartsWith("rs_"))
							outputDeviceNames[dn] = LocalizationHelper.LoadString(dn, ResourceHelper.GetResourceManager());
						else
							outputDeviceNames[dn] = dn;
						speakerCombo.Items.Add(outputDeviceNames[dn]);
					}
					if (propertystore.AudioOutputDevice.Length == 0 || !outputDeviceNames.ContainsKey(propertystore.AudioOutputDevice))
					{
						speakerCombo.SelectedIndex = 0;
					}
					else
					{
						speakerCombo.SelectedItem = outputDeviceNames[propertystore.AudioOutputDevice];
					}

					deviceNames = sound.GetDeviceNames(SoundDevice.Alert);
					foreach (string dn in deviceNames)
					{
						if (dn.StartsWith("rs_"))
							alertDeviceNames[dn] = LocalizationHelper.LoadString(dn, ResourceHelper.GetResourceManager());
						else
							alertDeviceNames[dn] = dn;
						alertCombo.Items.Add(alertDeviceNames[dn]);
					}
					if (propertystore.AudioAlertDevice.Length == 0 || !alertDeviceNames.ContainsKey(propertystore.AudioAlertDevice))
					{
						alertCombo.SelectedIndex = 0;
					}
					else
					{
						alertCombo.SelectedItem = alertDeviceNames[propertystore.AudioAlertDevice];
					}

					// Each available HID device becomes an entry holding its path, current
					// configuration and default configuration, which the Configure window and
					// SaveChanges use.
					HidDevicePathsDictionary validDevices = hidActionService.AvailableUSBDevices;
					foreach(IHidDeviceInformation entry in validDevices.Keys)
					{
						USBDeviceEntry item = new USBDeviceEntry(entry, validDevices[entry]);
						item.configuration = hidActionService.GetConfiguration(entry);
						item.defaultConfiguration = hidActionService.GetDefaultConfiguration(entry);
						usbCombo.Items.Add(item);
					}

					if(hidActionService.PreferredUSBDevice == null)
					{
						// Maintain the initial selection and see if anything's changed:
						usbCombo.SelectedIndex = 0;
					}
					else
					{
						// Every item is checked, so the entry whose device equals the preferred
						// one ends up selected and the Configure button shows for it.
						foreach(object entry in usbCombo.Items)
						{
							if(entry is USBDeviceEntry)
							{
								USBDeviceEntry item = entry as USBDeviceEntry;
								if(object.Equals(item.device, hidActionService.PreferredUSBDevice))
								{
									usbCombo.SelectedItem = item;
									btnConfigure.Visible = (item.device != null);
								}
							}
						}
					}
				}

				// With the desk phone selected the audio and USB combos are greyed, as in
				// OnPhoneDeviceSelectedChanged.
				if (hardAvailable && (deviceCombo.SelectedItem).ToString() == deviceIsHardPhone)
				{
					enableMicrophoneCombo = false;
					enableSpeakerCombo = false;
					enableAlertCombo = false;
					enableUSBCombo = false;
				}

				SetMicrophoneComboEnabled();
				SetSpeakerComboEnabled();
				SetAlertComboEnabled();
				SetUSBDeviceComboEnabled();
			}
			
			// Rebuilt combos become the new baseline for the device and audio fields, so a refresh
			// alone does not make the sheet dirty.
			CopyCurrentSettingsToDefault(false);
			
			initializing = false;
		}

		Panel IPropertySheet.Content
		{
			get { return dialogInnerPanel; }
		}

		bool IPropertySheet.QueryClose()
		{
			return true;
		}

		bool IPropertySheet.Dirty
		{
			get
			{
				// Computed from the controls each time, not from a stored flag.
				return DefaultStatusChanged();
			}
		}

		string IPropertySheet.Name
		{
			get { return this.name; }
		}

		string IPropertySheet.SortName
		{
			get { return "Handle Calls"; }
		}

		void IPropertySheet.Reset()
		{
			// Restores the checkboxes from the stored values, then rebuilds every combo from the
			// store and services.
			promptCheckBox.Checked = propertystore.PromptDeviceSelectionWindow;
			offlineCheckBox.Checked = offlineService.HaveRequestedOffline(persistName);

			PopulateComboBoxes();
		}

		void IPropertySheet.Load()
		{
			// Takes the whole on-screen state, including the prompt and offline flags, as the
			// baseline.
			CopyCurrentSettingsToDefault(true);
		}

		bool IPropertySheet.Validate()
		{
			return true;
		}

		void IPropertySheet.Save()
		{
			try
			{
				// Nothing is written unless the controls differ from the baseline.
				if (DefaultStatusChanged())
				{
					// The baseline is refreshed before SaveChanges, which copies it into the store
					// and services.
					CopyCurrentSettingsToDefault(true);
					SaveChanges();
					if(ce != null)
					{
						PropertySheetChangedEventArgs eventArgs = new PropertySheetChangedEventArgs();
						ce(this, eventArgs);
					}
					// Playing sound is stopped before the devices are switched.
					SyriFen.ElderixSoftphone.SoundFactory.SoundInstance.StopPlaySound();
					// The combos show display strings; SaveChanges has mapped them back to the device
					// names in the store, and those are what the sound layer is given.
					// Offline the combos hold only the system default, so the devices in use are kept.
					if (!offlineService.GetOffline())
					{
						SetWaveDevice(SoundDevice.Alert, propertystore.AudioAlertDevice);
						SetWaveDevice(SoundDevice.Input, propertystore.AudioInputDevice);
						SetWaveDevice(SoundDevice.Output, propertystore.AudioOutputDevice);
					}
				}
			}
			catch (Exception e)
			{
				// Any failure while saving is logged and shown in an error dialog instead of being
				// passed to the caller.
				SyriFen.Application.Log.LogError("HandleCallsPropertySheet", "Problem saving settings", e);
				
				MessageBoxForm dialog = MessageHelper.ShowMessage("errorhandlecalls", "erroruppercase", "configwinproblemsavingsettings", e.ToString(), ResourceHelper.GetResourceManager());
				dialogHolder.Dialog = dialog;
			}
		}

		private static void SetWaveDevice(SoundDevice soundDevice, string deviceName)
		{
			// A device that keeps its current name keeps playing; only a changed device is stopped
			// before the new one is set.
			if (SoundFactory.SoundInstance.GetCurrentDevice(soundDevice) != deviceName)
				SoundFactory.SoundInstance.WaveStopPlayingSound(soundDevice);

			SoundFactory.SoundInstance.SetWaveDevice(soundDevice, deviceName);
		}
		#endregion

		#region IDialogHolderClient Members

		void IDialogHolderClient.SetDialogHolder(DialogHolder theDialogHolder)
		{
			dialogHolder = theDialogHolder;
		}
		#endregion

		private void OnSoundInstanceDeviceChanged(DeviceChangeEventArgs args)
		{
			PopulateComboBoxes();
		}

		private void OnUSBDeviceProgrammerWindowResult(DialogResult result)
		{
			// The programmer window is read back from the dialog holder, where btnConfigure_Click
			// placed it.
			USBDeviceProgrammerWindow window = dialogHolder.Dialog as USBDeviceProgrammerWindow;
			if(result == DialogResult.OK)
			{
				foreach(object entry in usbCombo.Items)
				{
					if(entry is USBDeviceEntry)
					{
						USBDeviceEntry item = entry as USBDeviceEntry;
						// On OK the returned mapping replaces the matching entry's configuration
						// and marks the sheet changed; it is not written to the HID service until
						// Save.
						if(object.Equals(window.Device, item.device))
						{
							if(!object.Equals(item.configuration, window.ButtonsMapping))
							{
								item.configuration = window.ButtonsMapping;
								FireEvent();
							}

							break;
						}
					}
				}
			}

			// Turns the HID service back on in case btnConfigure_Click disabled it while the
			// preferred device was being programmed.
			if(!hidActionService.Enabled)
			{
				hidActionService.Enabled = true;
			}

			// The window is closed asynchronously instead of from inside its own result callback.
			SyriFen.Library.Events.FireAsync(new DisposeDeviceProgrammerWindowDelegate(DisposeDeviceProgrammerWindow), window);
		}

		private delegate void DisposeDeviceProgrammerWindowDelegate(USBDeviceProgrammerWindow dlg);
		private static void DisposeDeviceProgrammerWindow(USBDeviceProgrammerWindow dlg)
		{
			// Close is marshaled onto the window's own thread when called from another thread.
			if(dlg.InvokeRequired)
			{
                dlg.Invoke(new MethodInvoker(dlg.Close));
			}
			else
			{
                dlg.Close();
			}
		}
		
		private void btnConfigure_Click(object sender, EventArgs e)
		{
			if(disposed)
			{
				return;
			}
			
			if(usbCombo.SelectedItem is USBDeviceEntry)
			{
				USBDeviceEntry device = (USBDeviceEntry)usbCombo.SelectedItem;

				// Button actions of the preferred device are suspended while it is being
				// programmed.
				if(object.Equals(hidActionService.PreferredUSBDevice, device.device))
				{
					hidActionService.Enabled = false;
				}

				// The default configuration is offered only to users who may configure, and the
				// last argument tells the window whether the HID service is now disabled.
				USBDeviceProgrammerWindow window = new USBDeviceProgrammerWindow(device.device, device.configuration, (hidActionService.UserCanConfigure ? device.defaultConfiguration : null), new ProcessUSBDeviceProgrammerWindowResult(OnUSBDeviceProgrammerWindowResult), !hidActionService.Enabled);
				dialogHolder.Dialog = window;
				window.Show();
				window.Activate();
			}
		}
	}
}

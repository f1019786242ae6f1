/*
 * Decides at start-up which phone device handles calls, or whether to work offline, and shows a
 * chooser dialog when one is needed. The static SetDefaultDevice asks the switch whether the
 * desk-phone and softphone extensions are available. It handles the teleworker, Citrix and
 * first-run cases, hides and restores the splash screen around any prompt, and opens the
 * ChoosePhone form only when a choice is called for. The form runs its own availability checks in
 * its constructor, fills the combo from a DeviceType array kept in its Tag, and on OK writes the
 * chosen device, the offline state and the prompt preference back to the settings and offline
 * services. SetOffline serves both paths, and CheckForAudioDevices is a separate static check of
 * the configured sound devices.
 */
namespace SyriFen.YA3
{
	using System;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;

	using SyriFen.Branding;
	using SyriFen.Controls;
	using SyriFen.Controls.Library;
	using SyriFen.Framework;
	using SyriFen.Library;
	using SyriFen.ElderixSoftphone;
	using SyriFen.Telephony;

	/// <summary>
	/// Combo-selectable DP and SP dialog choice at start-up
	/// </summary>
	public class ChoosePhone : System.Windows.Forms.Form
	{
		/// <summary>
		/// Appended to the branded product name to form the window title, so the leading space
		/// separates the two.
		/// </summary>
		public const string ChoosePhoneDialogName = " Handle Calls Using";
		private SyriFen.Controls.SideBarControl sideBarControl1;
		private SyriFen.Controls.TitlebarControl titlebarControl1;
		private SyriFen.Controls.GradientPanel gradientPanel1;
		private SyriFen.Controls.DialogBackgroundControl dialogBackgroundControl1;
		private SyriFen.Controls.ControlBackground controlBackground1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private SyriFen.Controls.CheckBoxControl cbDontAsk;
		private SyriFen.Controls.ComboBoxControl cbPhone;
		private SyriFen.Controls.CheckBoxControl cbWorkOffline;
		private SyriFen.Controls.ButtonControl btnCancel;
		private SyriFen.Controls.ButtonControl btnOK;

		/// <summary>
		/// Required designer variable.
		/// </summary>
		private readonly System.ComponentModel.Container components = null;
		private readonly AppSettingsService appSettings;
		private readonly OfflineService offlineService;
		private readonly SyriFen.Telephony.ITelephonyService telephonyService;
		/// <summary>
		/// Both availability flags are set once in the constructor and then drive the combo
		/// contents, the offline checkbox and the offline decision in OnOK.
		/// </summary>
		private readonly bool hardPhoneAvailable;
		private readonly bool softPhoneAvailable;

		public ChoosePhone()
		{
			//
			// Required for Windows Form Designer support
			//
			this.InitializeComponent();

			this.label1.Text = LocalizationHelper.ReplaceProductName(this.label1.Text);
			this.Text = (string)AppBrand.GetElement("Product Name", System.Globalization.CultureInfo.InvariantCulture.Name) + ChoosePhoneDialogName;

			this.Icon = App.AppIcon;
			this.appSettings = (AppSettingsService)App.ServiceRegistry.Lookup(typeof(AppSettingsService).FullName);
			this.telephonyService = (SyriFen.Telephony.ITelephonyService)App.ServiceRegistry.Lookup(typeof(SyriFen.Telephony.TelephonyService).FullName);
			this.offlineService = (OfflineService)App.ServiceRegistry.Lookup(typeof(OfflineService).FullName);

			// The checkbox shows the inverse of the prompt setting: checked means the chooser will
			// not be offered again, and OnOK writes it back the same inverted way.
			this.cbDontAsk.Checked = !this.appSettings.PromptDeviceSelectionWindow;

			// In teleworker mode the desk phone counts as unavailable without asking the switch.
			if (this.appSettings.RunInTeleworkerMode)
			{
				this.hardPhoneAvailable = false;
			}
			else
			{
				this.hardPhoneAvailable = this.telephonyService.GetSwitch(this.appSettings.SwitchIP).IsDeviceAvailable(this.appSettings.DPExtension);
			}

			// The switch is queried for the softphone extension only when the Softphone feature is
			// enabled.
			if (App.FeatureTable[(int)YAFeature.Softphone].Enabled)
			{
				this.softPhoneAvailable = this.telephonyService.GetSwitch(this.appSettings.SwitchIP).IsDeviceAvailable(this.appSettings.SPExtension);
			}
			else
			{
				this.softPhoneAvailable = false;
			}

			// lastly
			this.InitializePhoneCombo();

			// after combo initialized
			this.InitializeOfflineCheckbox();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (this.components != null)
				{
					this.components.Dispose();
				}
			}

			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the DeviceType array that maps combo indices to devices and stores it in the
		/// combo's Tag, where OnOK reads it back. The Items list and the array must stay in the
		/// same order, so any removal from Items has to match the array built beside it.
		/// </summary>
		protected void InitializePhoneCombo()
		{
			cbPhone.BackColor = AppColors.FlatArea.Basis.Color;

			DeviceType[] values;

			//both phones available
			if (this.hardPhoneAvailable && this.softPhoneAvailable)
			{
				values = new DeviceType[2] { DeviceType.DeskPhone, DeviceType.SoftPhone };
			}
			else
				//Hard phone only
			if (this.hardPhoneAvailable)
			{
				values = new DeviceType[1] { DeviceType.DeskPhone };
				// With only one device available the default is forced to it, so the selection
				// loop below lands on index 0. RemoveAt(1) drops the second item, so the single
				// remaining entry lines up with values[0].
				this.appSettings.DefaultDevice = DeviceType.DeskPhone;
				this.cbPhone.Items.RemoveAt(1);
			}
			else
				//Soft phone only
			if (this.softPhoneAvailable)
			{
				values = new DeviceType[1] { DeviceType.SoftPhone };
				this.appSettings.DefaultDevice = DeviceType.SoftPhone;
				// Removing index 0 leaves one item, matching the one-entry array that holds
				// SoftPhone.
				this.cbPhone.Items.RemoveAt(0);
			}
			else
			{
				// must be offline
				values = new DeviceType[2] { DeviceType.DeskPhone, DeviceType.SoftPhone };
				// With neither phone available both entries stay but the combo is disabled, and
				// InitializeOfflineCheckbox then forces the offline box on and locks it.
				this.cbPhone.Enabled = false;
			}

			this.cbPhone.Tag = values;
			// Index 0 is the fallback when the saved default is not in the array. For example,
			// with both phones available and DefaultDevice set to SoftPhone, the loop matches at i
			// = 1 and selects the second entry.
			this.cbPhone.SelectedIndex = 0;
			for (int i = 0; i < values.Length; i++)
			{
				if (values[i] == this.appSettings.DefaultDevice)
				{
					this.cbPhone.SelectedIndex = i;
				}
			}
		}


		/// <summary>
		/// Must run after the combo is filled, because checking cbWorkOffline fires
		/// OnWorkOfflineChanged, which disables the combo.
		/// </summary>
		private void InitializeOfflineCheckbox()
		{
			// get the offline status
			bool isAlreadyOffline = this.offlineService.GetOffline();

			// Already offline with the desk phone available gives a box that is checked but still
			// editable. With no phone at all the box is checked and disabled, so the user cannot
			// choose to go online.
			if (isAlreadyOffline || (!this.hardPhoneAvailable && !this.softPhoneAvailable))
			{
				this.cbWorkOffline.Checked = true;
			}

			if (!this.hardPhoneAvailable && !this.softPhoneAvailable)
			{
				this.cbWorkOffline.Enabled = false;
			}
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChoosePhone));
			this.sideBarControl1 = new SyriFen.Controls.SideBarControl();
			this.titlebarControl1 = new SyriFen.Controls.TitlebarControl();
			this.gradientPanel1 = new SyriFen.Controls.GradientPanel();
			this.controlBackground1 = new SyriFen.Controls.ControlBackground();
			this.btnCancel = new SyriFen.Controls.ButtonControl();
			this.btnOK = new SyriFen.Controls.ButtonControl();
			this.dialogBackgroundControl1 = new SyriFen.Controls.DialogBackgroundControl();
			this.cbWorkOffline = new SyriFen.Controls.CheckBoxControl();
			this.cbDontAsk = new SyriFen.Controls.CheckBoxControl();
			this.label2 = new SyriFen.Controls.FlatLabel();
			this.cbPhone = new SyriFen.Controls.ComboBoxControl();
			this.label1 = new SyriFen.Controls.FlatLabel();
			this.gradientPanel1.SuspendLayout();
			this.controlBackground1.SuspendLayout();
			this.dialogBackgroundControl1.SuspendLayout();
			this.SuspendLayout();
			// 
			// sideBarControl1
			// 
			this.sideBarControl1.CloseButton_ToolTip = "";
			this.sideBarControl1.CollapseButton_ToolTip = "";
			this.sideBarControl1.Collapsed = false;
			this.sideBarControl1.Dimmed = false;
			resources.ApplyResources(this.sideBarControl1, "sideBarControl1");
			this.sideBarControl1.ExpandButton_ToolTip = "";
			this.sideBarControl1.HasCloseButton = true;
			this.sideBarControl1.HasCollapseExpandButton = false;
			this.sideBarControl1.HasMinimizeButton = false;
			this.sideBarControl1.MinimizeButton_ToolTip = "";
			this.sideBarControl1.Name = "sideBarControl1";
			this.sideBarControl1.Resizable = false;
			this.sideBarControl1.TabStop = false;
			this.sideBarControl1.UserMovable = true;
			this.sideBarControl1.CloseButtonClick += new SyriFen.Controls.SideBarControl.SideBarButtonClickHandler(this.OnCloseButtonClick);
			// 
			// titlebarControl1
			// 
			this.titlebarControl1.BackColor = System.Drawing.SystemColors.Control;
			resources.ApplyResources(this.titlebarControl1, "titlebarControl1");
			this.titlebarControl1.LogoImage = ((System.Drawing.Image)(resources.GetObject("titlebarControl1.LogoImage")));
			this.titlebarControl1.Name = "titlebarControl1";
			this.titlebarControl1.TabStop = false;
			// 
			// gradientPanel1
			// 
			this.gradientPanel1.Controls.Add(this.controlBackground1);
			this.gradientPanel1.Controls.Add(this.dialogBackgroundControl1);
			this.gradientPanel1.Controls.Add(this.titlebarControl1);
			resources.ApplyResources(this.gradientPanel1, "gradientPanel1");
			this.gradientPanel1.Name = "gradientPanel1";
			gradientPanel1.PanelBorderStyle.Bottom = true;
			gradientPanel1.PanelBorderStyle.Dark = false;
			gradientPanel1.PanelBorderStyle.Left = true;
			gradientPanel1.PanelBorderStyle.Right = true;
			gradientPanel1.PanelBorderStyle.Top = false;
			// 
			// controlBackground1
			// 
			resources.ApplyResources(this.controlBackground1, "controlBackground1");
			this.controlBackground1.BackColor = System.Drawing.SystemColors.Control;
			this.controlBackground1.Controls.Add(this.btnCancel);
			this.controlBackground1.Controls.Add(this.btnOK);
			this.controlBackground1.Name = "controlBackground1";
			// 
			// btnCancel
			// 
			this.btnCancel.BackColor = System.Drawing.Color.Transparent;
			this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.btnCancel.Image = null;
			resources.ApplyResources(this.btnCancel, "btnCancel");
			this.btnCancel.Look = SyriFen.Controls.ButtonLookStyle.Flat;
			this.btnCancel.Name = "btnCancel";
			this.btnCancel.Click += new System.EventHandler(this.OnCancel);
			// 
			// btnOK
			// 
			this.btnOK.BackColor = System.Drawing.Color.Transparent;
			this.btnOK.DialogResult = System.Windows.Forms.DialogResult.None;
			this.btnOK.Image = null;
			resources.ApplyResources(this.btnOK, "btnOK");
			this.btnOK.Look = SyriFen.Controls.ButtonLookStyle.Flat;
			this.btnOK.Name = "btnOK";
			this.btnOK.Click += new System.EventHandler(this.OnOK);
			// 
			// dialogBackgroundControl1
			// 
			resources.ApplyResources(this.dialogBackgroundControl1, "dialogBackgroundControl1");
			this.dialogBackgroundControl1.Controls.Add(this.cbWorkOffline);
			this.dialogBackgroundControl1.Controls.Add(this.cbDontAsk);
			this.dialogBackgroundControl1.Controls.Add(this.label2);
			this.dialogBackgroundControl1.Controls.Add(this.cbPhone);
			this.dialogBackgroundControl1.Controls.Add(this.label1);
			this.dialogBackgroundControl1.Dark = false;
			this.dialogBackgroundControl1.Name = "dialogBackgroundControl1";
			// 
			// cbWorkOffline
			// 
			resources.ApplyResources(this.cbWorkOffline, "cbWorkOffline");
			this.cbWorkOffline.ForeColor = System.Drawing.SystemColors.ControlText;
			this.cbWorkOffline.Name = "cbWorkOffline";
			this.cbWorkOffline.CheckedChanged += new System.EventHandler(this.OnWorkOfflineChanged);
			// 
			// cbDontAsk
			// 
			resources.ApplyResources(this.cbDontAsk, "cbDontAsk");
			this.cbDontAsk.ForeColor = System.Drawing.SystemColors.ControlText;
			this.cbDontAsk.Name = "cbDontAsk";
			// 
			// label2
			// 
			resources.ApplyResources(this.label2, "label2");
			this.label2.Name = "label2";
			// 
			// cbPhone
			// 
			this.cbPhone.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(248)))), ((int)(((byte)(175)))), ((int)(((byte)(135)))));
			this.cbPhone.Border = true;
			this.cbPhone.Cursor = System.Windows.Forms.Cursors.Hand;
			this.cbPhone.DisplayMode = SyriFen.Controls.ComboBoxControlDisplayMode.Short;
			this.cbPhone.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbPhone.DropDownWidth = 208;
			this.cbPhone.Items.AddRange(new object[] {
            resources.GetString("cbPhone.Items"),
            resources.GetString("cbPhone.Items1")});
			this.cbPhone.ItemStyle = SyriFen.Controls.ComboBoxItemBackgroundStyle.MultiColor;
			resources.ApplyResources(this.cbPhone, "cbPhone");
			this.cbPhone.MaxTextLength = 32767;
			this.cbPhone.Name = "cbPhone";
			this.cbPhone.SelectionStart = 0;
			this.cbPhone.Style = SyriFen.Controls.ComboBoxControlStyle.Flat;
			this.cbPhone.TextAlignment = System.Drawing.StringAlignment.Center;
			// 
			// label1
			// 
			resources.ApplyResources(this.label1, "label1");
			this.label1.Name = "label1";
			// 
			// ChoosePhone
			// 
			resources.ApplyResources(this, "$this");
			this.ControlBox = false;
			this.Controls.Add(this.gradientPanel1);
			this.Controls.Add(this.sideBarControl1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "ChoosePhone";
			this.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.OnKeyPress);
			this.Load += new System.EventHandler(this.OnLoad);
			this.gradientPanel1.ResumeLayout(false);
			this.controlBackground1.ResumeLayout(false);
			this.dialogBackgroundControl1.ResumeLayout(false);
			this.ResumeLayout(false);

		}

		private void CloseDropDown(object sender, EventArgs e)
		{
			if ((cbPhone.DroppedDown) && (!cbPhone.ContainsFocus))
			{
				cbPhone.DroppedDown = false;
			}
		}

		private void OnCancel(object sender, System.EventArgs e)
		{
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}
		/// <summary>
		/// The OK button's DialogResult is None, so this handler decides the result, and setting
		/// DialogResult to OK closes the modal form. The offline state is applied first, and the
		/// device choice is saved only when staying online.
		/// </summary>
		private void OnOK(object sender, System.EventArgs e)
		{
			bool working_offline = this.cbWorkOffline.Checked;

			SetOffline(working_offline, this.offlineService, this.hardPhoneAvailable, this.softPhoneAvailable);

			if (!working_offline)
			{
				DeviceType[] values = this.cbPhone.Tag as DeviceType[];
				if (values != null)
				{
					// Keeps the selected index from running past the end of the Tag array.
					if (values.Length > this.cbPhone.SelectedIndex)
					{
						this.appSettings.DefaultDevice = values[this.cbPhone.SelectedIndex];
					}
				}
			}

			this.appSettings.PromptDeviceSelectionWindow = !this.cbDontAsk.Checked;

			this.DialogResult = DialogResult.OK;
		}

		/// <summary>
		/// Checks three kinds of sound device in turn. If the configured device is missing and no
		/// device of that kind exists, an error is shown and the method returns false at once, so
		/// later kinds go unchecked. If other devices exist, a warning is shown and the setting
		/// falls back to the default device.
		/// </summary>
		public static bool CheckForAudioDevices(AppSettingsService appSettings)
		{
			ISound soundControl = SoundFactory.SoundInstance;

			if (!soundControl.IsDeviceAvailable(SoundDevice.Output, appSettings.AudioInputDevice))
			{
				if (!soundControl.AreAnyDevicesAvailable(SoundDevice.Output))
				{
					MessageHelper.ShowModalMessage("errorlowercase", "erroruppercase", "unabletostartyamessage#\\n#noaudioinput", string.Empty, ResourceHelper.GetResourceManager());
					return false;
				}
				MessageHelper.ShowModalMessage("warninglowercase", "selectedaudioinputnotfound", "audionotavailable%%" + appSettings.AudioInputDevice, string.Empty, ResourceHelper.GetResourceManager());
				appSettings.AudioInputDevice = soundControl.DefaultDevice;
			}
			if (!soundControl.IsDeviceAvailable(SoundDevice.Input, appSettings.AudioOutputDevice))
			{
				if (!soundControl.AreAnyDevicesAvailable(SoundDevice.Input))
				{
					MessageHelper.ShowModalMessage("errorlowercase", "unabletostartya", "noaudiooutput", string.Empty, ResourceHelper.GetResourceManager());
					return false;
				}
				MessageHelper.ShowModalMessage("warninglowercase", "selectedaudiooutputnotfound", "audionotavailable%%" + appSettings.AudioOutputDevice, string.Empty, ResourceHelper.GetResourceManager());
				appSettings.AudioOutputDevice = soundControl.DefaultDevice;
			}
			if (!soundControl.IsDeviceAvailable(SoundDevice.Alert, appSettings.AudioAlertDevice))
			{
				if (!soundControl.AreAnyDevicesAvailable(SoundDevice.Alert))
				{
					MessageHelper.ShowModalMessage("errorlowercase", "unabletostartya", "noaudioalert", string.Empty, ResourceHelper.GetResourceManager());
					return false;
				}
				MessageHelper.ShowModalMessage("warninglowercase", "selectedaudioalertnotfound", "audionotavailable%%" + appSettings.AudioAlertDevice, string.Empty, ResourceHelper.GetResourceManager());
				appSettings.AudioAlertDevice = soundControl.DefaultDevice;
			}

			return true;
		}

		/// <summary>
		/// Returns true when start-up may carry on, either with a device chosen or offline, and
		/// false when the user declines a prompt or cancels the chooser. The splash screen is
		/// hidden and restored through Invoke, so those calls run on the splash screen's own
		/// thread.
		/// </summary>
		public static bool SetDefaultDevice(AppSettingsService appSettings, SyriFen.Telephony.ITelephonyService telephonyService, OfflineService offlineService, SyriFen.YA3.Splash splashScreen)
		{
			// don't show dialog if app settings state that we're offline and
			// we're not supposed to ask if set to work offline
			bool isCurrentlyOffline = offlineService.GetOffline();
			bool askSettingWhenWorkingOffline = appSettings.PromptDeviceSelectionWindow;

			// Skips everything when the selection window is suppressed, or when the app is already
			// offline and the user asked not to be prompted.
			if (appSettings.SupressDeviceSelectionWindow || (isCurrentlyOffline && !askSettingWhenWorkingOffline))
			{
				return true;
			}

			bool isHardphoneAvailable = telephonyService.GetSwitch(appSettings.RealSwitchIP).IsDeviceAvailable(
					appSettings.DPExtension);

			// The && chain means the switch is queried only when the feature is on and a softphone
			// extension is set.
			bool isSoftphoneAvailable = (App.FeatureTable[(int)YAFeature.Softphone].Enabled && ((appSettings.SPExtension != string.Empty) && (telephonyService.GetSwitch(appSettings.RealSwitchIP).IsDeviceAvailable(appSettings.SPExtension))));
			bool hiddenSplashScreen = false;

			// teleworker mode check
			if ((!isSoftphoneAvailable) && (appSettings.RunInTeleworkerMode))
			{
				// Teleworker mode needs the softphone. Without it, start-up stays offline if
				// already offline; otherwise the user is asked, OK switches to offline, and any
				// other answer returns false.
				if (isCurrentlyOffline)
				{
					return true;
				}

				splashScreen.Invoke(new MethodInvoker(splashScreen.HideSplash));

				MessageBoxForm dlg = MessageHelper.AskUserModal("errorlowercase", "erroruppercase", "rs_nosoftphonefortw%%" +
						appSettings.UserID, null, null, ResourceHelper.GetResourceManager());

				DialogResult result = (DialogResult)MessageBoxForm.SynchronizingObject.Invoke(new MessageBoxForm.GetDialogResultDelegate(
						MessageBoxForm.GetDialogResult), new object[] { dlg });

				if (result == DialogResult.OK)
				{
					SetOffline(true, offlineService, isHardphoneAvailable, isSoftphoneAvailable);

					splashScreen.Invoke(new MethodInvoker(splashScreen.RestoreSplash));

					return true;
				}
				else
				{
					return false;
				}

			}
				// hardphone and soft phone are not available
			else if ((!isHardphoneAvailable) && (!isSoftphoneAvailable))
			{
				if (isCurrentlyOffline)
				{
					return true;
				}

				// Starts as OK so that on a first run, where no prompt is shown, the app goes
				// offline without asking.
				DialogResult userResult = DialogResult.OK;

				if (!appSettings.FirstRun)
				{
					splashScreen.Invoke(new MethodInvoker(splashScreen.HideSplash));
					// In Citrix mode the message names only the desk-phone extension and the
					// switch.
					if (!appSettings.CitrixMode)
					{
						MessageBoxForm dlg = MessageHelper.AskUserModal("errorlowercase", "erroruppercase", "defaultdevicenotavailableneither%%" +
							appSettings.DPExtension + "%%" +
							appSettings.SPExtension + "%%" +
							appSettings.SwitchIP, null, null, ResourceHelper.GetResourceManager());

						userResult = (DialogResult)MessageBoxForm.SynchronizingObject.Invoke(new MessageBoxForm.GetDialogResultDelegate(
							MessageBoxForm.GetDialogResult), new object[] { dlg });
					}
					else
					{
						MessageBoxForm dlg = MessageHelper.AskUserModal("errorlowercase", "erroruppercase", "citrixmodedevicenotavailablehardphone%%" +
							appSettings.DPExtension + "%%" +
							appSettings.SwitchIP, null, null, ResourceHelper.GetResourceManager());

						userResult = (DialogResult)MessageBoxForm.SynchronizingObject.Invoke(new MessageBoxForm.GetDialogResultDelegate(
							MessageBoxForm.GetDialogResult), new object[] { dlg });
					}
				}

				if (userResult == DialogResult.OK)
				{
					SetOffline(true, offlineService, isHardphoneAvailable, isSoftphoneAvailable);

					splashScreen.Invoke(new MethodInvoker(splashScreen.RestoreSplash));

					return true;
				}
				else
				{
					return false;
				}
			}

			// On a first run, a default that points at an unavailable device is swapped for the
			// other one; for example, with the desk phone down, DefaultDevice DeskPhone becomes
			// SoftPhone. Both cannot be down here, because that case has already returned.
			if (appSettings.FirstRun)
			{
				if (!isHardphoneAvailable && (appSettings.DefaultDevice == DeviceType.DeskPhone))
				{
					appSettings.DefaultDevice = DeviceType.SoftPhone;
				}
				if (!isSoftphoneAvailable &&
					(appSettings.DefaultDevice == DeviceType.SoftPhone))
				{
					appSettings.DefaultDevice = DeviceType.DeskPhone;
				}
			}

			// Teleworker and Citrix modes then override any first-run choice with a fixed device.
			if (appSettings.RunInTeleworkerMode)
			{
				appSettings.DefaultDevice = DeviceType.SoftPhone;
			}
			else if (appSettings.CitrixMode)
			{
				appSettings.DefaultDevice = DeviceType.DeskPhone;
			}

			// If the chosen default is unavailable, an error is shown and the chooser opens even
			// when prompting is off. hiddenSplashScreen records that the splash must be restored
			// afterwards.
			if (!isSoftphoneAvailable && (appSettings.DefaultDevice == DeviceType.SoftPhone))
			{
				splashScreen.Invoke(new MethodInvoker(splashScreen.HideSplash));
				hiddenSplashScreen = true;
				MessageHelper.ShowModalMessage("errorlowercase", "erroruppercase", "defaultdevicenotavailablesoftphone%%" +
							appSettings.SPExtension + "%%" +
							appSettings.SwitchIP, string.Empty, ResourceHelper.GetResourceManager());

			}
			else if (!isHardphoneAvailable && (appSettings.DefaultDevice == DeviceType.DeskPhone))
			{
				splashScreen.Invoke(new MethodInvoker(splashScreen.HideSplash));
				hiddenSplashScreen = true;
				MessageHelper.ShowModalMessage("errorlowercase", "erroruppercase", "defaultdevicenotavailablehardphone%%" +
							appSettings.DPExtension + "%%" +
							appSettings.SwitchIP, string.Empty, ResourceHelper.GetResourceManager());
			}
			else if (!askSettingWhenWorkingOffline)
			{
				// The default device is available and prompting is off, so no chooser is needed.
				return true;
			}

			// The form runs its own availability checks in its constructor.
			ChoosePhone form = new ChoosePhone();

			DialogResult result2 = form.ShowDialog();

			if (hiddenSplashScreen)
			{
				splashScreen.Invoke(new System.Windows.Forms.MethodInvoker(splashScreen.RestoreSplash));
			}

			return (result2 == DialogResult.OK);
		}

		/// <summary>
		/// Calls the offline service only on a real change of state: going offline when already
		/// offline, or online when already online, does nothing. Going offline passes whether any
		/// phone is available, with the DeviceChoice reason. Coming back online passes true with
		/// the Online reason.
		/// </summary>
		private static void SetOffline(bool offline, OfflineService offlineService, bool hardPhoneAvailable, bool softPhoneAvailable)
		{
			// get the offline status
			bool isAlreadyOffline = offlineService.GetOffline();

			if (offline)
			{
				if (isAlreadyOffline)
				{
					return;
				}
			}

			if (offline)
			{
				bool devicesAvailable = (hardPhoneAvailable || softPhoneAvailable) ? true : false;

				offlineService.SetOffline("ChoosePhone", offline, devicesAvailable,
						(int)OfflineReason.DeviceChoice);
			}
			else if (isAlreadyOffline)
			{
				offlineService.SetOffline("ChoosePhone", offline, true, (int)OfflineReason.Online);
			}
		}
		/// <summary>
		/// The side bar's close button acts like Cancel.
		/// </summary>
		private void OnCloseButtonClick()
		{
			this.DialogResult = DialogResult.Cancel;
			this.Close();
		}

		/// <summary>
		/// Opens the desk/soft phone help page through the action service when it is registered,
		/// and the base handler still runs either way.
		/// </summary>
		protected override void OnHelpRequested(HelpEventArgs hevent)
		{
			ActionListService actionService = (ActionListService)App.ServiceRegistry.Lookup(typeof(ActionListService).FullName);
			if (actionService != null)
			{
				actionService.ExecuteAction("ShowHelp", this, new object[] { "Desk-Soft.html" });
			}
			base.OnHelpRequested(hevent);
		}

		/// <summary>
		/// Working offline makes the device choice irrelevant, so the combo is locked while the box
		/// is checked.
		/// </summary>
		private void OnWorkOfflineChanged(object sender, System.EventArgs e)
		{
			this.cbPhone.Enabled = !this.cbWorkOffline.Checked;
		}

		protected override void OnVisibleChanged(System.EventArgs e)
		{
			base.OnVisibleChanged(e);
			// Setting TopMost and clearing it at once brings the dialog to the front without
			// leaving it above other windows.
			if (this.Visible)
			{
				// add topmost
				this.TopMost = true;
				// then remove it
				this.TopMost = false;
			}
		}

		/// <summary>
		/// KeyPreview is on, so the form sees these keys before the focused control. Space toggles
		/// the combo list when the combo has focus. Enter runs Cancel only when the Cancel button
		/// is active and runs OK from any other control, and Escape always cancels. Handled stops
		/// the key from going further.
		/// </summary>
		private void OnKeyPress(object sender, KeyPressEventArgs e)
		{
			if (e.KeyChar == ' ')
			{
				if (this.cbPhone.ContainsFocus)
				{
					this.cbPhone.DroppedDown = !this.cbPhone.DroppedDown;
				}
			}
			else if (e.KeyChar == '\r')
			{
				if (this.ActiveControl == this.btnCancel)
				{
					this.OnCancel(sender, e);
				}
				else
				{
					this.OnOK(sender, e);
				}
				e.Handled = true;
			}
			else if (e.KeyChar == (char)Keys.Escape)
			{
				this.OnCancel(sender, e);
				e.Handled = true;
			}
		}

		/// <summary>
		/// Brings the dialog forward and puts focus on OK as it opens.
		/// </summary>
		private void OnLoad(object sender, EventArgs e)
		{
			this.Activate();
			this.btnOK.Focus();
		}
	}
}

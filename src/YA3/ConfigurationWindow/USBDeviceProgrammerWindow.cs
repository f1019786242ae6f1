/*
 * A dialog that shows, and when allowed edits, how a USB HID device's physical buttons map to call
 * actions such as answer, volume and the twelve DTMF keys. The constructor clones the given
 * mapping and records whether a default mapping exists; only then is the window configurable.
 * Service notifications decide which device path to open, and button presses from the open device
 * either program the selected action or briefly flash the matching on-screen button. One timer
 * serves both modes, and its interval is how the code tells which mode is active. OK, Cancel and
 * the close button report their result through the caller's callback, and ButtonsMapping carries
 * the edited mapping.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Windows.Forms;
using SyriFen.HidService;

namespace SyriFen.YA3.ConfigurationWindow
{
    public partial class USBDeviceProgrammerWindow : Form
    {
        #region Private Variables

        /// <summary>
        /// The timer interval at rest, and the designer's initial value, so a freshly built window
        /// is not in program mode.
        /// </summary>
        private const int TestingPeriod = 250;
        /// <summary>
        /// Setting the timer to this interval is what puts the window in program mode; ProgramMode
        /// compares against it.
        /// </summary>
        private const int ProgrammingPeriod = 500;
        private HidService.HidService hidService;
        private IHidDevice hidDevice;
        /// <summary>
        /// Path of the device currently opened; null until the first service notification and
        /// replaced whenever the device reappears at another path.
        /// </summary>
        private string devicePath;
        /// <summary>
        /// These three maps share HidButtonAction keys and hold the same twenty actions, so a
        /// lookup in one can be followed by a lookup in another.
        /// </summary>
        private Dictionary<HidButtonAction, HidActionButton> buttonDictionary;
        private Dictionary<HidButtonAction, TextBox> textBoxDictionary;
        private Dictionary<HidButtonAction, string> nameDictionary;
        /// <summary>
        /// The on-screen button chosen by a left click or right-press; it is the target for program
        /// and unprogram, and SelectedAction reads its Tag.
        /// </summary>
        private HidActionButton itemProgrammed;
        /// <summary>
        /// The button flashing green after a device press outside program mode, or null when no
        /// flash is running.
        /// </summary>
        private HidActionButton itemTested;
        private readonly ProcessUSBDeviceProgrammerWindowResult call_back;
        private bool disposed;
        private readonly bool showWarningMessage;
        private readonly string DefaultLabel;
        private readonly string UnprogrammedLabel;
        private readonly IHidDeviceInformation device;
        private HidButtonsDictionary dictionary;
        /// <summary>
        /// Null means the window only views and tests; this also disables Reset and, through
        /// Configurable, every editing path.
        /// </summary>
        private readonly HidButtonsDictionary defaultDictionary;
        private Controls.MessageBoxForm msgForm;

        #endregion
        #region Properties

        private HidButtonAction SelectedAction
        {
            // Valid only while itemProgrammed is set; every caller checks that first.
            get { return (HidButtonAction)itemProgrammed.Tag; }
        }

        private bool ProgramMode
        {
            // Stop routines reset the interval to TestingPeriod, so this turns false as soon as
            // programming ends.
            get { return (timer1.Interval == ProgrammingPeriod); }
        }

        private bool Configurable
        {
            get { return (defaultDictionary != null); }
        }

        public IHidDeviceInformation Device
        {
            get { return device; }
        }

        public HidButtonsDictionary ButtonsMapping
        {
            get { return dictionary; }
        }

        #endregion
        #region Public Methods

        /// <summary>
        /// Builds the bare layout only: no dictionaries, device or service hookup, and
        /// ButtonsMapping stays null.
        /// </summary>
        public USBDeviceProgrammerWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// dictionary must not be null because it is cloned; defaultDictionary may be null, which
        /// makes the window view-only. Edits go into the clone, so the caller's mapping is
        /// untouched until it reads ButtonsMapping.
        /// </summary>
        public USBDeviceProgrammerWindow(IHidDeviceInformation device, HidButtonsDictionary dictionary, HidButtonsDictionary defaultDictionary, ProcessUSBDeviceProgrammerWindowResult call_back, bool showWarningMessage)
        {
            InitializeComponent();

            DefaultLabel = SyriFen.Library.LocalizationHelper.LoadString("button_description", ResourceHelper.GetResourceManager());
            // Shown in the text box of any action that has no physical button, for example "<" +
            // the localized none text + ">".
            UnprogrammedLabel = "<" + SyriFen.Library.LocalizationHelper.LoadString("rs_none", ResourceHelper.GetResourceManager()) + ">";
            msgForm = null;
            this.showWarningMessage = showWarningMessage;
            // Double buffering with opaque, all-in-WM_PAINT user painting cuts flicker when the
            // window or its colors change.
            SetStyle(ControlStyles.DoubleBuffer, true);
            SetStyle(ControlStyles.UserPaint, true);
            SetStyle(ControlStyles.AllPaintingInWmPaint, true);
            SetStyle(ControlStyles.Opaque, true);
            SetStyle(ControlStyles.ResizeRedraw, true);

            // Tags are set here after InitializeComponent, so text change events raised while
            // resources were applied saw no Tag and no mapping.
            InitButtonDictionary();
            InitTextBoxDictionary();

            // DefaultLabel must already be loaded, since this copies it into the map.
            InitNameDictionary();

            this.device = device;
            this.dictionary = (HidButtonsDictionary)dictionary.Clone();
            this.defaultDictionary = null;
            if (defaultDictionary != null)
                this.defaultDictionary = (HidButtonsDictionary)defaultDictionary.Clone();
            this.hidService = (HidService.HidService)Framework.App.ServiceRegistry.Lookup(typeof(HidService.HidService).FullName);
            this.hidService.ConnectedHidDevicesChanged += OnHidServiceConnectedHidDevicesChanged;
            this.btnReset.Enabled = (this.defaultDictionary != null);
            this.itemProgrammed = null;
            this.itemTested = null;
            // View-only layout: Cancel becomes Close and the accept button, OK is hidden, and the
            // button strip narrows by the gap OK took while its right edge stays put.
            if (!Configurable)
            {
                this.labelHeader.Text = SyriFen.Library.LocalizationHelper.LoadString("viewing_usb_button_associations", ResourceHelper.GetResourceManager());
                // The window is 32 pixels shorter in this mode.
                this.Height -= 32;
                AcceptButton = this.btnCancel;
                int ofs = this.btnCancel.Left - this.btnOK.Left;
                this.btnCancel.Text = SyriFen.Library.LocalizationHelper.LoadString("close", ResourceHelper.GetResourceManager());
                this.controlBackground1.SuspendLayout();
                btnOK.Visible = false;
                this.controlBackground1.Width -= ofs;
                this.controlBackground1.Left += ofs;
                this.controlBackground1.ResumeLayout();
            }
            this.call_back = call_back;
            // Activation only dims or undims the side bar so it matches the window's focus state.
            Activated += OnUSBDeviceProgrammerWindowActivated;
            Deactivate += OnUSBDeviceProgrammerWindowDeactivate;
            SyriFen.Controls.Library.AppColors.Changed += OnStockPaintObjectsChanged;
        }

        #endregion
        #region Protected Methods

        protected override void Dispose(bool disposing)
        {
            // Set first so FireClosing and the color handler ignore calls that arrive during or
            // after disposal.
            disposed = true;
            if (disposing && (components != null))
            {
                components.Dispose();

                // Unsubscribes the device events and hands the device back to the service before
                // the service reference is dropped.
                StopDevice();
                this.hidService.ConnectedHidDevicesChanged -= OnHidServiceConnectedHidDevicesChanged;
                this.hidService = null;
                SyriFen.Controls.Library.AppColors.Changed -= OnStockPaintObjectsChanged;
            }
            base.Dispose(disposing);
        }

        #endregion
        #region Private Methods

        /// <summary>
        /// Tags each action button with its action so handlers can recover the action from the
        /// sender alone.
        /// </summary>
        private void InitButtonDictionary()
        {
            buttonDictionary = new Dictionary<HidButtonAction, HidActionButton>();
            buttonDictionary.Add(HidButtonAction.Answer, btnAnswer);
            btnAnswer.Tag = HidButtonAction.Answer;
            buttonDictionary.Add(HidButtonAction.Dial, btnDial);
            btnDial.Tag = HidButtonAction.Dial;
            buttonDictionary.Add(HidButtonAction.Hangup, btnHangUp);
            btnHangUp.Tag = HidButtonAction.Hangup;
            buttonDictionary.Add(HidButtonAction.Hold_RetrieveHeld, btnHoldUnhold);
            btnHoldUnhold.Tag = HidButtonAction.Hold_RetrieveHeld;
            buttonDictionary.Add(HidButtonAction.VolumeUp, btnVolumeUp);
            btnVolumeUp.Tag = HidButtonAction.VolumeUp;
            buttonDictionary.Add(HidButtonAction.VolumeDown, btnVolumeDown);
            btnVolumeDown.Tag = HidButtonAction.VolumeDown;
            buttonDictionary.Add(HidButtonAction.DTMF_1, btnDTMF_1);
            btnDTMF_1.Tag = HidButtonAction.DTMF_1;
            buttonDictionary.Add(HidButtonAction.DTMF_2, btnDTMF_2);
            btnDTMF_2.Tag = HidButtonAction.DTMF_2;
            buttonDictionary.Add(HidButtonAction.DTMF_3, btnDTMF_3);
            btnDTMF_3.Tag = HidButtonAction.DTMF_3;
            buttonDictionary.Add(HidButtonAction.DTMF_4, btnDTMF_4);
            btnDTMF_4.Tag = HidButtonAction.DTMF_4;
            buttonDictionary.Add(HidButtonAction.DTMF_5, btnDTMF_5);
            btnDTMF_5.Tag = HidButtonAction.DTMF_5;
            buttonDictionary.Add(HidButtonAction.DTMF_6, btnDTMF_6);
            btnDTMF_6.Tag = HidButtonAction.DTMF_6;
            buttonDictionary.Add(HidButtonAction.DTMF_7, btnDTMF_7);
            btnDTMF_7.Tag = HidButtonAction.DTMF_7;
            buttonDictionary.Add(HidButtonAction.DTMF_8, btnDTMF_8);
            btnDTMF_8.Tag = HidButtonAction.DTMF_8;
            buttonDictionary.Add(HidButtonAction.DTMF_9, btnDTMF_9);
            btnDTMF_9.Tag = HidButtonAction.DTMF_9;
            buttonDictionary.Add(HidButtonAction.DTMF_STAR, btnDTMF_STAR);
            btnDTMF_STAR.Tag = HidButtonAction.DTMF_STAR;
            buttonDictionary.Add(HidButtonAction.DTMF_0, btnDTMF_0);
            btnDTMF_0.Tag = HidButtonAction.DTMF_0;
            buttonDictionary.Add(HidButtonAction.DTMF_POUND, btnDTMF_POUND);
            btnDTMF_POUND.Tag = HidButtonAction.DTMF_POUND;
            buttonDictionary.Add(HidButtonAction.Answer_Hangup, btnAnswerHangup);
            btnAnswerHangup.Tag = HidButtonAction.Answer_Hangup;
            buttonDictionary.Add(HidButtonAction.Mute_Unmute, btnMuteUnmute);
            btnMuteUnmute.Tag = HidButtonAction.Mute_Unmute;
        }

        /// <summary>
        /// Same keys as the button map; OnActionTextChanged reads the Tag to find which mapping
        /// entry a text box edits.
        /// </summary>
        private void InitTextBoxDictionary()
        {
            textBoxDictionary = new Dictionary<HidButtonAction, TextBox>();
            textBoxDictionary.Add(HidButtonAction.Answer, txtAnswer);
            txtAnswer.Tag = HidButtonAction.Answer;
            textBoxDictionary.Add(HidButtonAction.Dial, txtDial);
            txtDial.Tag = HidButtonAction.Dial;
            textBoxDictionary.Add(HidButtonAction.Hangup, txtHangUp);
            txtHangUp.Tag = HidButtonAction.Hangup;
            textBoxDictionary.Add(HidButtonAction.Hold_RetrieveHeld, txtHoldUnhold);
            txtHoldUnhold.Tag = HidButtonAction.Hold_RetrieveHeld;
            textBoxDictionary.Add(HidButtonAction.VolumeUp, txtVolumeUp);
            txtVolumeUp.Tag = HidButtonAction.VolumeUp;
            textBoxDictionary.Add(HidButtonAction.VolumeDown, txtVolumeDown);
            txtVolumeDown.Tag = HidButtonAction.VolumeDown;
            textBoxDictionary.Add(HidButtonAction.DTMF_1, txtDTMF_1);
            txtDTMF_1.Tag = HidButtonAction.DTMF_1;
            textBoxDictionary.Add(HidButtonAction.DTMF_2, txtDTMF_2);
            txtDTMF_2.Tag = HidButtonAction.DTMF_2;
            textBoxDictionary.Add(HidButtonAction.DTMF_3, txtDTMF_3);
            txtDTMF_3.Tag = HidButtonAction.DTMF_3;
            textBoxDictionary.Add(HidButtonAction.DTMF_4, txtDTMF_4);
            txtDTMF_4.Tag = HidButtonAction.DTMF_4;
            textBoxDictionary.Add(HidButtonAction.DTMF_5, txtDTMF_5);
            txtDTMF_5.Tag = HidButtonAction.DTMF_5;
            textBoxDictionary.Add(HidButtonAction.DTMF_6, txtDTMF_6);
            txtDTMF_6.Tag = HidButtonAction.DTMF_6;
            textBoxDictionary.Add(HidButtonAction.DTMF_7, txtDTMF_7);
            txtDTMF_7.Tag = HidButtonAction.DTMF_7;
            textBoxDictionary.Add(HidButtonAction.DTMF_8, txtDTMF_8);
            txtDTMF_8.Tag = HidButtonAction.DTMF_8;
            textBoxDictionary.Add(HidButtonAction.DTMF_9, txtDTMF_9);
            txtDTMF_9.Tag = HidButtonAction.DTMF_9;
            textBoxDictionary.Add(HidButtonAction.DTMF_STAR, txtDTMF_STAR);
            txtDTMF_STAR.Tag = HidButtonAction.DTMF_STAR;
            textBoxDictionary.Add(HidButtonAction.DTMF_0, txtDTMF_0);
            txtDTMF_0.Tag = HidButtonAction.DTMF_0;
            textBoxDictionary.Add(HidButtonAction.DTMF_POUND, txtDTMF_POUND);
            txtDTMF_POUND.Tag = HidButtonAction.DTMF_POUND;
            textBoxDictionary.Add(HidButtonAction.Answer_Hangup, txtAnswerHangup);
            txtAnswerHangup.Tag = HidButtonAction.Answer_Hangup;
            textBoxDictionary.Add(HidButtonAction.Mute_Unmute, txtMuteUnmute);
            txtMuteUnmute.Tag = HidButtonAction.Mute_Unmute;
        }

        /// <summary>
        /// Default names given to a newly programmed button: the digit or symbol for DTMF keys, the
        /// localized generic label for the rest.
        /// </summary>
        private void InitNameDictionary()
        {
            nameDictionary = new Dictionary<HidButtonAction, string>();
            nameDictionary.Add(HidButtonAction.Answer, DefaultLabel);
            nameDictionary.Add(HidButtonAction.Dial, DefaultLabel);
            nameDictionary.Add(HidButtonAction.Hangup, DefaultLabel);
            nameDictionary.Add(HidButtonAction.Hold_RetrieveHeld, DefaultLabel);
            nameDictionary.Add(HidButtonAction.VolumeUp, DefaultLabel);
            nameDictionary.Add(HidButtonAction.VolumeDown, DefaultLabel);
            nameDictionary.Add(HidButtonAction.DTMF_1, "1");
            nameDictionary.Add(HidButtonAction.DTMF_2, "2");
            nameDictionary.Add(HidButtonAction.DTMF_3, "3");
            nameDictionary.Add(HidButtonAction.DTMF_4, "4");
            nameDictionary.Add(HidButtonAction.DTMF_5, "5");
            nameDictionary.Add(HidButtonAction.DTMF_6, "6");
            nameDictionary.Add(HidButtonAction.DTMF_7, "7");
            nameDictionary.Add(HidButtonAction.DTMF_8, "8");
            nameDictionary.Add(HidButtonAction.DTMF_9, "9");
            nameDictionary.Add(HidButtonAction.DTMF_STAR, "*");
            nameDictionary.Add(HidButtonAction.DTMF_0, "0");
            nameDictionary.Add(HidButtonAction.DTMF_POUND, "#");
            nameDictionary.Add(HidButtonAction.Answer_Hangup, DefaultLabel);
            nameDictionary.Add(HidButtonAction.Mute_Unmute, DefaultLabel);
        }

        /// <summary>
        /// Refreshes every text box from ButtonsMapping. Writing Text fires OnActionTextChanged,
        /// which writes a mapped name back unchanged and leaves unmapped entries alone because they
        /// are absent or Empty.
        /// </summary>
        private void LoadList()
        {
            // Actions still in this list after the first loop have no usable button and are shown
            // as unprogrammed.
            List<HidButtonAction> remainingNames = new List<HidButtonAction>(buttonDictionary.Keys);
            foreach (HidButtonAction action in ButtonsMapping.Keys)
            {
                IHidButtonControl button = ButtonsMapping[action];
                if (!object.Equals(button, HidButtonControl.Empty))
                {
                    remainingNames.Remove(action);
                    TextBox text = textBoxDictionary[action];
                    text.Text = button.Name;
                    text.BackColor = System.Drawing.Color.White;
                    // Names of mapped buttons can be edited only in a configurable window.
                    text.ReadOnly = !Configurable;
                    // After programming, the just-programmed entry gets focus with its text
                    // selected so the user can type a name at once.
                    if (buttonDictionary[action] == itemProgrammed)
                    {
                        text.SelectAll();
                        text.Focus();
                    }
                }
            }

            foreach (HidButtonAction action in remainingNames)
            {
                TextBox text = textBoxDictionary[action];
                text.Text = UnprogrammedLabel;
                text.BackColor = System.Drawing.Color.LightGray;
                text.ReadOnly = true;
            }
        }

        /// <summary>
        /// Opens the device at devicePath and listens for its presses and disconnection. If it
        /// turns out not to be connected, StopDevice releases it again, leaving hidDevice null,
        /// which blocks clicks and hides the Program menu item.
        /// </summary>
        private void StartDevice()
        {
            this.hidDevice = hidService.GetDevice(devicePath);
            // The device's own mapping is set to null while this window has it open.
            this.hidDevice.ButtonsMapping = null;
            this.hidDevice.ActionRequested += OnHidDeviceActionRequested;
            this.hidDevice.Disconnected += OnHidDeviceDisconnected;
            if (!this.hidDevice.Connected)
            {
                StopDevice();
                this.labelMessage.Text = SyriFen.Library.LocalizationHelper.LoadString("usb_device_not_working_as_expected", ResourceHelper.GetResourceManager());
            }
        }

        /// <summary>
        /// Safe to call repeatedly; it does nothing once hidDevice is null.
        /// </summary>
        private void StopDevice()
        {
            if (this.hidDevice != null)
            {
                this.hidDevice.Disconnected -= OnHidDeviceDisconnected;
                this.hidDevice.ActionRequested -= OnHidDeviceActionRequested;
                this.hidService.ReleaseDevice(this.hidDevice);
                this.hidDevice = null;
            }
        }

        private void ClearMessage()
        {
            labelMessage.Text = string.Empty;
        }

        /// <summary>
        /// The button starts red and the timer then toggles it and the prompt every 500 ms until a
        /// press or a stop call.
        /// </summary>
        private void StartProgramming()
        {
            this.labelMessage.Text = SyriFen.Library.LocalizationHelper.LoadString("press_a_button_now", ResourceHelper.GetResourceManager());
            this.itemProgrammed.DisplayMode = HidActionButtonDisplayMode.Red;
            this.timer1.Interval = ProgrammingPeriod;
            this.timer1.Enabled = true;
        }

        /// <summary>
        /// Ends only programming; outside program mode it does nothing, so callers can call it
        /// unconditionally.
        /// </summary>
        private void StopProgramming()
        {
            if (ProgramMode)
            {
                ClearMessage();
                this.itemProgrammed.DisplayMode = HidActionButtonDisplayMode.Standard;
                this.itemProgrammed = null;
                this.timer1.Enabled = false;
                this.timer1.Interval = TestingPeriod;
            }
        }

        /// <summary>
        /// Requires itemTested to be set; the next 250 ms tick ends the flash through
        /// StopQuickFlash.
        /// </summary>
        private void StartQuickFlash()
        {
            ClearMessage();
            this.timer1.Interval = TestingPeriod;
            this.timer1.Enabled = true;
            this.itemTested.DisplayMode = HidActionButtonDisplayMode.Green;
        }

        private void StopQuickFlash()
        {
            if (this.itemTested != null)
            {
                ClearMessage();
                this.itemTested.DisplayMode = HidActionButtonDisplayMode.Standard;
                this.itemTested = null;
                this.timer1.Enabled = false;
            }
        }

        /// <summary>
        /// Closes any warning box still open so it does not outlive this window.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            if (msgForm != null)
            {
                msgForm.Close();
            }
            base.OnClosing(e);
        }

        /// <summary>
        /// Reports the result to the caller; after disposal the callback is skipped.
        /// </summary>
        private void FireClosing(DialogResult res)
        {
            if (disposed) return;

            call_back.Invoke(res);
        }

        /// <summary>
        /// Configurable and view-only windows show the same warning box, differing only in the
        /// message key for configuring versus testing.
        /// </summary>
        private void ShowWarningMessage()
        {
            if (Configurable)
            {
                msgForm = SyriFen.Controls.MessageHelper.ShowMessage("configurationwarning",
                            "warninguppercase",
                            "ya_nocallcontrolresponse_whileconfiguringit",
                            null,
                            ResourceHelper.GetResourceManager()) ;
                msgForm.Disposed += msgForm_Disposed;
            }
            else
            {
                msgForm = SyriFen.Controls.MessageHelper.ShowMessage("configurationwarning",
                            "warninguppercase",
                            "ya_nocallcontrolresponse_whiletestingit",
                            null,
                            ResourceHelper.GetResourceManager()) ;
                msgForm.Disposed += msgForm_Disposed;
            }
        }

        /// <summary>
        /// Clearing the field keeps OnClosing from closing a box that is already gone.
        /// </summary>
        void msgForm_Disposed(object sender, EventArgs e)
        {
            msgForm = null;
        }
        #endregion
        #region Protected

        /// <summary>
        /// Opens the help topic through the action list service when it is registered and marks the
        /// request handled.
        /// </summary>
        protected override void OnHelpRequested(HelpEventArgs hevent)
        {
            Framework.ActionListService ALS = (Framework.ActionListService)Framework.App.ServiceRegistry.Lookup(typeof(Framework.ActionListService).FullName);
            if (ALS != null)
            {
                ALS.ExecuteAction("ShowHelp", this, new object[] { "CustomizingUSBdevices.html" });
            }

            base.OnHelpRequested(hevent);
            hevent.Handled = true;
        }

        #endregion
        #region Impementation

        private void OnUSBDeviceProgrammerWindowDeactivate(object sender, EventArgs e)
        {
            this.sideBarControl1.Dimmed = true;
        }

        private void OnUSBDeviceProgrammerWindowActivated(object sender, EventArgs e)
        {
            this.sideBarControl1.Dimmed = false;
        }

        /// <summary>
        /// Finds this window's device among those the service reports connected, matched by
        /// equality, and reopens it when its path changed. Example: on load devicePath is null and
        /// the device sits at path P, so null differs from P and StartDevice runs; a later event
        /// still reporting P changes nothing.
        /// </summary>
        private void OnHidServiceConnectedHidDevicesChangedImpl(object sender, ConnectedHidDevicesChangedEventArgs args)
        {
            bool found = false;
            string path = string.Empty;
            foreach (IHidDeviceInformation info in args.devices.Keys)
            {
                if (object.Equals(info, Device))
                {
                    found = true;
                    path = args.devices[info];
                    break;
                }
            }
            if (found)
            {
                if (!object.Equals(devicePath, path))
                {
                    // Any running flash or programming is ended before the old device is released,
                    // so no state points at a closed device.
                    StopQuickFlash();
                    StopProgramming();
                    StopDevice();
                    this.devicePath = path;
                    ClearMessage();
                    StartDevice();
                }
            }
            else
            {
                StopQuickFlash();
                StopProgramming();
                StopDevice();
                this.devicePath = string.Empty;
                this.labelMessage.Text = SyriFen.Library.LocalizationHelper.LoadString("connect_usb_device", ResourceHelper.GetResourceManager());
            }
        }

        /// <summary>
        /// BeginInvoke runs the handler on the window's UI thread, whatever thread raised the
        /// event.
        /// </summary>
        private void OnHidServiceConnectedHidDevicesChanged(object sender, ConnectedHidDevicesChangedEventArgs args)
        {
            this.BeginInvoke(new ConnectedHidDevicesChangedHandler(OnHidServiceConnectedHidDevicesChangedImpl), sender, args);
        }

        private void OnOKButtonClick(object sender, EventArgs e)
        {
            FireClosing(DialogResult.OK);
        }

        /// <summary>
        /// Reset is enabled only when defaultDictionary exists, so the clone below has a source.
        /// </summary>
        private void OnResetButtonClick(object sender, EventArgs e)
        {
            StopQuickFlash();
            StopProgramming();
            this.dictionary = (HidButtonsDictionary)this.defaultDictionary.Clone();
            LoadList();
        }

        private void OnUSBDeviceProgrammeWindowLoad(object sender, EventArgs e)
        {
            this.titlebarControl.Text = this.Device.ProductName + " - " + this.titlebarControl.Text;
            ClearMessage();
            this.timer1.Enabled = false;
            LoadList();
            // Runs the device-change logic directly with the service's current table so a device
            // already plugged in is opened at load.
            OnHidServiceConnectedHidDevicesChangedImpl(this, new ConnectedHidDevicesChangedEventArgs(hidService.ConnectedHidDevicesTable));
            // Queued so the warning appears after loading finishes.
            if (this.showWarningMessage)
                this.BeginInvoke(new MethodInvoker(ShowWarningMessage));
        }

        private void OnProgramToolStripMenuItemClick(object sender, EventArgs e)
        {
            StartProgramming();
        }

        /// <summary>
        /// itemProgrammed was set by the right-press that opened the menu; the action's entry is
        /// removed and the list redrawn.
        /// </summary>
        private void OnUnprogramToolStripMenuItemClick(object sender, EventArgs e)
        {
            if (this.itemProgrammed != null)
            {
                this.ButtonsMapping.Remove(SelectedAction);
                LoadList();
                this.itemProgrammed = null;
            }
        }

        /// <summary>
        /// itemProgrammed is set only by a right-press on a configurable window with an open
        /// device; without it the menu is cancelled. Program shows only while a device is open,
        /// Unprogram only when the action has a non-Empty button.
        /// </summary>
        private void OnContextMenuStripOpening(object sender, CancelEventArgs e)
        {
            if (this.itemProgrammed != null)
            {
                bool canBeProgrammed = (this.hidDevice != null);
                bool canBeUnprogrammed = this.ButtonsMapping.ContainsKey(SelectedAction) && (!object.Equals(this.ButtonsMapping[SelectedAction], HidButtonControl.Empty));
                this.programToolStripMenuItem.Visible = canBeProgrammed;
                this.unprogramToolStripMenuItem.Visible = canBeUnprogrammed;
                if (
                    // Rule #1: If none of the menu option can be displayed then abort the menu operation
                    !canBeProgrammed && !canBeUnprogrammed
                )
                {
                    e.Cancel = true;
                }
            }
            else
            {
                e.Cancel = true;
            }
        }

        /// <summary>
        /// In program mode each tick toggles the red state and the prompt, giving a blink; in
        /// testing mode the first tick ends the green flash, so it lasts about 250 ms.
        /// </summary>
        private void OnTimerTick(object sender, EventArgs e)
        {
            if (ProgramMode)
            {
                if (this.itemProgrammed != null)
                {
                    if (this.itemProgrammed.DisplayMode == HidActionButtonDisplayMode.Standard)
                    {
                        this.labelMessage.Text = SyriFen.Library.LocalizationHelper.LoadString("press_a_button_now", ResourceHelper.GetResourceManager());
                        this.itemProgrammed.DisplayMode = HidActionButtonDisplayMode.Red;
                    }
                    else
                    {
                        ClearMessage();
                        this.itemProgrammed.DisplayMode = HidActionButtonDisplayMode.Standard;
                    }
                }
            }
            else
            {
                StopQuickFlash();
            }
        }

        /// <summary>
        /// A left click picks the button and starts programming at once, after ending any flash or
        /// earlier programming.
        /// </summary>
        private void OnActionButtonClick(object sender, EventArgs e)
        {
            if (this.hidDevice == null)
                return;
            if (!Configurable)
                return;
            StopQuickFlash();
            StopProgramming();
            this.itemProgrammed = sender as HidActionButton;
            OnProgramToolStripMenuItemClick(this, EventArgs.Empty);
        }

        /// <summary>
        /// A right-press only picks the button; the context menu then decides which options apply.
        /// </summary>
        private void OnActionButtonMouseDown(object sender, MouseEventArgs e)
        {
            if (this.hidDevice == null)
                return;
            if (!Configurable)
                return;
            if ((e.Button & MouseButtons.Right) == MouseButtons.Right)
            {
                StopQuickFlash();
                StopProgramming();
                this.itemProgrammed = sender as HidActionButton;
            }
        }

        private void OnHidDeviceDisconnectedImpl(object sender, EventArgs e)
        {
            StopQuickFlash();
            StopProgramming();
        }

        private void OnHidDeviceDisconnected(object sender, EventArgs e)
        {
            this.BeginInvoke(new EventHandler(OnHidDeviceDisconnectedImpl), sender, e);
        }

        /// <summary>
        /// Finds which action the pressed physical button, by usage page and id, is mapped to; the
        /// out parameter is null when it maps to none.
        /// </summary>
        private void OnHidDeviceActionRequestedImpl(object sender, HidButtonActionEventArgs args)
        {
            IHidButtonControl button;
            HidButtonAction action = this.ButtonsMapping.GetActionFromCodes(args.button.HidUsagePage, args.button.HidUsageId, out button);
            Application.Log.LogInfo("USB Configuration Window", "got action " + action.ToString());
            if (ProgramMode)
            {
                if (this.itemProgrammed != null)
                {
                    // A physical button maps to one action at a time. Example: a key on VolumeUp
                    // pressed while Mute_Unmute is being programmed drops the VolumeUp entry, and
                    // Mute_Unmute gets the same button object with its name.
                    if (button != null && action != SelectedAction)
                    {
                        this.ButtonsMapping.Remove(action);
                    }
                    // An unknown button is stored as the device reported it.
                    if (button == null)
                    {
                        button = args.button;
                    }
                    this.ButtonsMapping[SelectedAction] = button;
                    // Only unnamed buttons get a default; a moved button keeps its name.
                    if (button.Name == string.Empty)
                    {
                        button.Name = nameDictionary[SelectedAction];
                    }
                    LoadList();
                }
                // Any press ends program mode, whether or not an item was selected.
                StopProgramming();
            }
            else
            {
                // Testing mode: the on-screen button for the pressed action flashes green; presses
                // with no matching action only end the previous flash.
                StopQuickFlash();
                if (buttonDictionary.ContainsKey(action))
                {
                    this.itemTested = buttonDictionary[action];
                    StartQuickFlash();
                }
            }
        }

        private void OnHidDeviceActionRequested(object sender, HidButtonActionEventArgs args)
        {
            this.BeginInvoke(new ActionEventHandler(OnHidDeviceActionRequestedImpl), sender, args);
        }

        /// <summary>
        /// Wired to both TextChanged and Click, it copies the text into the mapped button's Name so
        /// ButtonsMapping carries user labels. The null check skips events raised while
        /// InitializeComponent applies resources, before the mapping and Tags exist; absent or
        /// Empty entries are skipped, so the unprogrammed label never becomes a name.
        /// </summary>
        private void OnActionTextChanged(object sender, EventArgs e)
        {
            TextBox text = (TextBox)sender;
            if (this.ButtonsMapping != null)
            {
                HidButtonAction action = (HidButtonAction)text.Tag;
                if (this.ButtonsMapping.ContainsKey(action))
                {
                    IHidButtonControl button = this.ButtonsMapping[action];
                    if (!object.Equals(button, HidButtonControl.Empty))
                    {
                        button.Name = text.Text;
                    }
                }
            }
        }

        /// <summary>
        /// The side bar close and the Cancel button both report Cancel.
        /// </summary>
        private void OnSideBarControlCloseButtonClick()
        {
            FireClosing(DialogResult.Cancel);
        }

        private void OnCancelButtonClick(object sender, EventArgs e)
        {
            FireClosing(DialogResult.Cancel);
        }

        /// <summary>
        /// Repaints the window and all its children when application colors change, unless already
        /// disposed.
        /// </summary>
        private void OnStockPaintObjectsChanged()
        {
            if (disposed) return;
            Invalidate(true);
        }

        #endregion
    }
}

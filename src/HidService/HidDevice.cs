namespace SyriFen.HidService
{
	#region Using Directives

	using System;

	#endregion


	/// <summary>
	/// This is the main class for acquiring the HID device.
	/// This is returned to the consumer from the HIDService.
	/// </summary>
	internal class HidDevice : IHidDevice
	{
        #region Public Methods

        /// <summary>
        /// Creates an instance of this device.
        /// </summary>
		internal HidDevice()
		{
			this.connected = false;
		}
        #endregion

		#region Public Members

        /// <summary>
        /// Gets the controller from the device.
        /// </summary>
        internal IHidController Controller
        {
            get { return controller; }
        }

		#endregion

		#region

        /// <summary>
        /// Initializes itself.
        /// </summary>
        /// <param name="controller">The controller of the HID device.</param>
        internal void Initialize(IHidController controller)
        {
            // Handlers are attached before Open, because Open queues the first read and its press
            // or disconnect could otherwise be missed.
            this.controller = controller;

            //
            // The device needs to be opened to even query the device
            // for the Device Information.
            //

            this.controller.ButtonPressed += new HidButtonPressHandler(controller_ButtonPressed);
            this.controller.Disconnected += new EventHandler(controller_Disconnected);
            this.controller.Open(true);
            // This reflects the state right after opening. A later read failure clears it through
            // controller_Disconnected.
            this.connected = controller.Opened;
        }


        /// <summary>
        /// Shuts down this object.
        /// </summary>
        internal void Shutdown()
        {
            this.connected = false;
            // The controller is closed before unsubscribing. The removals build new delegates for
            // the same methods and target, so they match the ones added.
            this.controller.Close();
            this.controller.Disconnected -= new EventHandler(controller_Disconnected);
            this.controller.ButtonPressed -= new HidButtonPressHandler(controller_ButtonPressed);
        }

       
		#endregion

		#region 

        /// <summary>
        /// Handles the ButtonPressed event of the controller of the device.
        /// </summary>
		private void controller_ButtonPressed(object sender, HidButtonPressEventArgs args)
        {
            // The mapping is looked up only when someone listens.
            ActionEventHandler handler = ActionRequested;
            if (handler != null)
            {
                HidButtonActionEventArgs actionArgs;
                IHidButtonControl ctrl = null;
                HidButtonAction action = HidButtonAction.Undefined;

                // Only the mapping reference and its lookup are locked. ActionRequested is raised
                // outside the lock.
                lock (syncObject)
                {
                    if (buttonMapping != null)
                    {
                        action = buttonMapping.GetActionFromCodes(args.UsagePage, args.UsageId, out ctrl);
                    }
                }

                // An unmapped code still raises an event, with action Undefined and a nameless
                // control built from the raw codes.
                if (ctrl == null)
                {
                    ctrl = new HidButtonControl(string.Empty, args.UsagePage, args.UsageId);
                }
                actionArgs = new HidButtonActionEventArgs(action, ctrl);

                handler(this, actionArgs);
            }
		}


        /// <summary>
        /// Handles the Disconnected event of the controller of the device.
        /// </summary>
		private void controller_Disconnected(object sender, System.EventArgs e)
		{
			this.connected = false;
        }
		#endregion

		#region Public Events

        /// <summary>
        /// Event is fired when an action is requested for a button press.
        /// </summary>
		public event ActionEventHandler ActionRequested;


        /// <summary>
        /// Event is fired when the device becomes disconnected.
        /// </summary>
        public event EventHandler Disconnected
        {
            // Handlers attach straight to the controller, so they see the controller as sender.
            // This requires Initialize to have set the controller.
            add { this.controller.Disconnected += value; }
            remove { this.controller.Disconnected -= value; }
        }

		#endregion

		#region Public Properties

        /// <summary>
        /// Gets the device information.
        /// </summary>
		public IHidDeviceInformation DeviceInformation
		{
			get { return this.controller.HidDeviceInformation; }
        }


        /// <summary>
        /// Gets or sets the button to action mapping for this device.
        /// </summary>
		public HidButtonsDictionary ButtonsMapping
		{
			get
			{
                HidButtonsDictionary dict;

                lock (syncObject)
                {
                    // Only the reference is read under the lock. The dictionary it points to is
                    // not guarded.
                    dict = buttonMapping;
                }

                return dict;
			}
			set
			{
                lock (syncObject)
                {
                    buttonMapping = value;
                }
			}
        }

        /// <summary>
        /// Gets the device path for this device.
        /// </summary>
        public string DevicePath
        {
            get { return controller.HidDevicePath; }
        }
		
		/// <summary>
		/// Gets whether the device is connected or not.
		/// </summary>
		public bool Connected
		{
			get { return this.connected; }
		}
		#endregion

        #region Member Variables

        /// <summary>
        /// Controller for the device.
        /// </summary>
		private IHidController controller;

        /// <summary>
        /// Is the device connected or not.
        /// </summary>
		private bool connected;

        /// <summary>
        /// Stores the mapping of the device.
        /// </summary>
		private HidButtonsDictionary buttonMapping;

        /// <summary>
        /// Object used to synchronize.
        /// </summary>
		private object syncObject = new object();
		#endregion
	}
}

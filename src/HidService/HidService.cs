namespace SyriFen.HidService
{
	#region Using Directives

	using System;
	using System.IO;
	using System.Reflection;
	using System.Threading;
	using System.Timers;
	using System.Collections.Specialized;
	using System.Collections.Generic;

	#endregion

	/// <summary>
	/// This is the main class for the HIDService.
	/// </summary>
	public class HidService : IHidService
    {
        #region Public Methods

        /// <summary>
        /// Creates an instance of the service.
        /// </summary>
		public HidService()
		{
            this.connectedDeviceTable = new HidDevicePathsDictionary();
            this.pluginTable = new Dictionary<HidDeviceInformation, IUsbPlugin>();
            this.plugins = new List<IUsbPlugin>();
            this.lastPaths = new StringCollection();
            this.started = false;
        }
        #endregion

        #region Public Members
        #endregion


        #region Public Methods

        /// <summary>
        /// Gets the device associated with the given device path.
        /// </summary>
		public IHidDevice GetDevice(string path)
        {
            IHidController controller = null;
            // Device info comes from the last table scan. A path missing from that table gets no
            // plugin and falls back to HidController.
            if (plugins.Count > 0)
            {
                HidDeviceInformation deviceInfo = GetDeviceInfo(path);
                IUsbPlugin plugin = GetPlugin(deviceInfo);
                if (plugin != null)
                {
                    controller = plugin.GetController(path, deviceInfo);
                }
            }
            if (controller == null)
            {
                controller = new HidController(path);
            }

            HidDevice dev = new HidDevice();
            // Initialize opens the device and starts reading. An exception from Open reaches this
            // method's caller.
            dev.Initialize(controller);

            return dev;
		}


        /// <summary>
        /// Gets the device info for a given path.
        /// </summary>
        private HidDeviceInformation GetDeviceInfo(string path)
        {
            // This does a linear search by value over the current table and returns the first key
            // whose path matches.
            lock (syncLock)
            {
                foreach (HidDeviceInformation deviceInfo in ConnectedHidDevicesTable.Keys)
                {
                    if (ConnectedHidDevicesTable[deviceInfo] == path)
                    {
                        return deviceInfo;
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Releases a given device.
        /// </summary>
		public void ReleaseDevice(IHidDevice dev)
        {
            // Only devices created by GetDevice are shut down. Any other IHidDevice is ignored.
            if (dev != null && dev is HidDevice)
            {
                ((HidDevice)dev).Shutdown();
            }
		}   

        /// <summary>
        /// Initializes the service.
        /// </summary>
        public void Initialize()
        {
            // Plugins load before the first scan, and the table is filled synchronously, so it is
            // populated when Initialize returns.
            RegisterUsbPlugins();
            UpdateConnectedDeviceTable(HidSupport.GetConnectedHidDevicePaths());

            // The service polls for added or removed devices every 2000 ms.
            timer = new System.Timers.Timer(2000);
            // The timer object itself is the lock shared with timer_Elapsed and Shutdown, guarding
            // started and the stop and start calls.
            lock ( timer )
            {
                this.started = true;
                timer.AutoReset = true;
                timer.Elapsed += new ElapsedEventHandler(timer_Elapsed);
                timer.Start();
            }
        }


        /// <summary>
        /// Shutdown the service.
        /// </summary>
        public void Shutdown()
        {
            // This requires Initialize to have run, because timer is null before that.
            lock ( timer )
            {
                // started is cleared under the lock, so a callback waiting on it returns early and
                // its finally block does not restart the timer.
                this.started = false;
                timer.Stop();
                timer.Elapsed -= new ElapsedEventHandler(timer_Elapsed);
                timer.Close();
                timer.Dispose();            
            }
            // Plugins are shut down only after the timer has stopped.
            DeRegisterUsbPlugins();
        }
        #endregion
        #region Updating the connected HID device table

        /// <summary>
        /// Updates the connected HID device paths given a set a paths passed in.
        /// </summary>
        /// <param name="devicePaths">The paths.</param>
        private void UpdateConnectedDeviceTable(StringCollection devicePaths)
        {
            HidDevicePathsDictionary devices = new HidDevicePathsDictionary();
            
            foreach (string devicePath in devicePaths)
            {
                // Each path is opened without a read stream, only to read its attributes and
                // names, then closed again.
                using (HidController controller = new HidController(devicePath))
                {
                    try
                    {
                        controller.Open(false);
                    }
                    catch
                    {
                        // can't open the device so ignore it...
                        // not our problem...
                        continue;
                    }

                    // When two paths give equal HidDeviceInformation keys, the first path is kept
                    // and the later ones are dropped.
                    if (controller.Opened && !devices.ContainsKey(controller.HidDeviceInformation))
                    {
                        devices[controller.HidDeviceInformation] = devicePath;
                    }

                    try
                    {
                        controller.Close();
                    }
                    catch
                    {
                        // not generally a big deal...
                    }
                }
            }

            // lastPaths and the table are swapped together, so readers never see one updated
            // without the other.
            lock (syncLock)
            {
                this.lastPaths = devicePaths;
                this.connectedDeviceTable = devices;
            }
        }

        /// <summary>
        /// Used to check to see if any connected devices have changed
        /// and to update the connect device paths table if so.
        /// </summary>
        private void CheckAndUpdateConnectedDeviceTable()
        {
            // Get the current paths.
            StringCollection devicePaths = HidSupport.GetConnectedHidDevicePaths();

            // Setup the assumption that they are the same.
            bool changed = false;
            
            // If the count is not the same they are definitely different...
            if (devicePaths.Count != lastPaths.Count)
            {
                // With equal counts, the sets still differ if any old path is gone. For example,
                // [A,B] becoming [A,C] is detected because B is missing.
                changed = true;
            }
            else
            {
                // They are the same count, so check to see that they are all the same
                // if they are not then changed is true.
                foreach (string lastPath in lastPaths)
                {
                    if (!devicePaths.Contains(lastPath))
                    {
                        changed = true;
                        break;
                    }
                }
            }
            
            // If they change we want to set the new path collection
            // to be the last path collection, and we want to raise the
            // ConnectedHidDevicesChanged event.
            if (changed)
            {
                // The table is rebuilt before the event, so handlers reading
                // ConnectedHidDevicesTable see the new devices. The event runs on the timer
                // thread.
                UpdateConnectedDeviceTable(devicePaths);
                SignalConnectedHidDevicesChanged();
            }
        }

        /// <summary>
        /// Raises the ConnectedHidDevicesChanged event.
        /// </summary>
        private void SignalConnectedHidDevicesChanged()
        {
            if (ConnectedHidDevicesChanged != null)
            {
                ConnectedHidDevicesChanged(this, new ConnectedHidDevicesChangedEventArgs(connectedDeviceTable));
            }
        }


        #endregion



        #region Update timer elapsed


        /// <summary>
        /// Checks for changed devices every time the timer elapses.
        /// </summary>
        private void timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Any exception from a scan is swallowed so the finally block can still restart
            // polling.
            try
            {
                lock (timer)
                {
                    // If we are shutting down, get out of the Timer CallBack NOW
                    if (started == false)
                    {
                        // Stopping prevents AutoReset from firing again while a slow scan opens
                        // every device.
                        return;
                    }

                    // Timer must be stopped while the device table is checked.
                    timer.Stop();
                }

                // Actions that require timer to be stopped
                // prior to execution go here
                CheckAndUpdateConnectedDeviceTable();
            }
            catch
            {
            }
            finally
            {
                // The timer restarts only if Shutdown has not run in the meantime.
                lock (timer)
                {
                    // Timer must be restarted after the stop call above
                    // so that timer will continue to operate.
                    if (started == true)
                    {
                        timer.Start();
                    }
                }
            }
        }

        #endregion

        #region Plugin management

        private static string GetAppPath()
        {
            string path = Assembly.GetExecutingAssembly().Location;
            // This is the folder of the executing assembly, found by cutting at the last
            // directory separator.
            return path.Substring(0, path.LastIndexOf(Path.DirectorySeparatorChar));
        }

        private void RegisterUsbPlugin(Assembly assembly)
        {
            Type[] exportedTypes = assembly.GetExportedTypes();
            foreach (Type exportedType in exportedTypes)
            {
                // The match is on the interface's full name as a string.
                if (exportedType.GetInterface("SyriFen.HidService.IUsbPlugin") != null)
                {
                    // Each plugin needs a public parameterless constructor and is initialized
                    // before being listed. If this throws, the remaining types in the assembly are
                    // skipped.
                    IUsbPlugin plugin = (IUsbPlugin)assembly.CreateInstance(exportedType.FullName);
                    plugin.Initialize();
                    plugins.Add(plugin);
                    foreach (HidDeviceInformation info in plugin.SupportedDevices)
                    {
                        // For a device that two plugins support, the later registered plugin
                        // replaces the earlier one, and a warning is logged.
                        if (pluginTable.ContainsKey(info))
                        {
                            SyriFen.Application.Log.LogWarning("HidService", "There is a plug in conflict between " + plugin.Name + " and " + pluginTable[info].Name + ". Both plugins support " + info.ProductName + " from " + info.VendorName);
                        }
                        pluginTable[info] = plugin;
                    }
                }
            }
        }

        private void RegisterUsbPlugins()
        {
            string appPath = GetAppPath();
            FileInfo[] infos = null;
            try
            {
                DirectoryInfo directory = new DirectoryInfo(appPath);
                // Only files named usbplugin.*.dll in the application folder are considered.
                infos = directory.GetFiles("usbplugin.*.dll");
            }
            catch (Exception ex)
            {
                SyriFen.Application.Log.LogError("HidService", "Cannot get Usb plugins in directory " + appPath, ex);
                return;
            }

            foreach (FileInfo info in infos)
            {
                try
                {
                    Assembly assembly = Assembly.LoadFrom(info.FullName);
                    RegisterUsbPlugin(assembly);
                }
                catch
                {
                    // A failing file is logged without its exception, and the remaining files are
                    // still loaded.
                    SyriFen.Application.Log.LogWarning("HidService", "Failed to register Usb plugin from file " + info.FullName);
                }
            }
        }

        private void DeRegisterUsbPlugins()
        {
            foreach (IUsbPlugin plugin in plugins)
            {
                plugin.Shutdown();
            }
            // Both lists are emptied so a later Initialize registers every plugin from scratch.
            plugins.Clear();
            pluginTable.Clear();
        }

        private IUsbPlugin GetPlugin(HidDeviceInformation info)
        {
            if (info == null)
            {
                return null;
            }

            foreach (HidDeviceInformation supportedInfo in pluginTable.Keys)
            {
                // This compares with Equals over the keys rather than a dictionary lookup. A null
                // info has already returned null.
                if (object.Equals(supportedInfo, info))
                {
                    return pluginTable[supportedInfo];
                }
            }

            return null;
        }

        #endregion

		#region Public Events

        /// <summary>
        /// Fired when the set of connected devices changes.
        /// </summary>
		public event ConnectedHidDevicesChangedHandler ConnectedHidDevicesChanged;

		#endregion

		#region Public Properties
        /// <summary>
        /// Gets the dictionary of connected devices.
        /// </summary>
        public HidDevicePathsDictionary ConnectedHidDevicesTable
        {
            get 
            { 
                HidDevicePathsDictionary dict;

                // Only the reference is read under the lock. UpdateConnectedDeviceTable replaces
                // it rather than editing it.
                lock (syncLock)
                {
                    dict = connectedDeviceTable;
                }

                return dict;
            }
        }
		#endregion
		
        #region Member Variables

        /// <summary>
        /// Use to synchrinoze access to members.
        /// </summary>
        private object syncLock = new object();

        /// <summary>
        /// Holds connected hid paths.
        /// </summary>
		private HidDevicePathsDictionary connectedDeviceTable;

        /// <summary>
        /// Holds the loaded plugins with the device information of the devices they support.
        /// </summary>
        private Dictionary<HidDeviceInformation, IUsbPlugin> pluginTable;

        /// <summary>
        /// Holds the ready plugins.
        /// </summary>
        private List<IUsbPlugin> plugins;

        /// <summary>
        /// Last HidPaths received.
        /// </summary>
		private StringCollection lastPaths;

        /// <summary>
        /// Is the service running.
        /// </summary>
		private bool started;

        /// <summary>
        /// Timer for hotplug detection timeouts.
        /// </summary>
		private System.Timers.Timer	timer;

        #endregion
    }
}

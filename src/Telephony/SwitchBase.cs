/*
 * Tracks the phones configured on one telephony switch and keeps a map from switch monitor handles
 * to the lines that own them. ConfigureDevices creates a Device per extension, asks Mitai for its
 * lines and their monitors, then replays any initial call events onto those lines. Every Mitai
 * query goes through a wrapper that retries once after a 500 ms pause on a congestion or
 * server-timeout code, and throws DisconnectException on -1. Connection loss, logout, reconnection
 * and softphone regain pass work to a single InterruptableMethodInvoker: restarting monitors,
 * stopping calls and re-registering the softphone. Availability listeners are notified through
 * SwitchAvailabilityChanged.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using SyriFen.Application;
using SyriFen.Framework;
using App = SyriFen.Framework.App;
using SyriFen.Library;
using SyriFen.ElderixSoftphone;
using SyriFen.Research.MiTaiClassLib;

namespace SyriFen.Telephony
{
    /// <summary>
    /// A Base class for an implementation of ISwitch.
    /// </summary>
    public abstract class SwitchBase : MitaiOperationInvoker, ISwitch
    {
        /// <summary>
        /// Starts unsignaled; it is not set or waited on in this class, so any use belongs to
        /// derived classes.
        /// </summary>
        protected ManualResetEvent m_configurationComplete = new ManualResetEvent(false);
        /// <summary>
        /// Holds the TelephonyDeviceParameters in the order ConfigureDevices received them; the
        /// DeviceParameters property copies it out or replaces it, and Model480 lines take their
        /// parameters from the first entry.
        /// </summary>
        private readonly ArrayList m_deviceParametersList =
            ArrayList.Synchronized(new ArrayList());

        /// <summary>
        /// Configured devices keyed by extension string; ConfigureDevices uses the key to skip an
        /// extension it already has.
        /// </summary>
        private readonly Hashtable devices = Hashtable.Synchronized(new Hashtable());
        /// <summary>
        /// Caches IsDeviceAvailable results by extension; RemoveDevice drops an entry so the answer
        /// is computed again if the device is configured later.
        /// </summary>
        private readonly Hashtable m_devicesAvailable = Hashtable.Synchronized(new Hashtable());

        /// <summary>
        /// Maps a monitor handle, either a line monitor or an ACD group monitor, to the line that
        /// should receive its events; every access is wrapped in lock(monitors).
        /// </summary>
        private readonly Dictionary<int, MitaiLine> monitors;
        /// <summary>
        /// Null until Configure runs; most logging and the IP properties dereference it, so
        /// Configure must come before device configuration.
        /// </summary>
        private SwitchConfigParams theSwitchParams;
        
        protected SwitchBase()
        {
            // The 6 is only an initial capacity; the dictionary grows as more monitors are
            // registered.
            monitors = new Dictionary<int, MitaiLine>(6);
        }

        /// <summary>
        /// Stops monitoring on each non-softphone device in the list and removes each of its lines'
        /// monitor handles from the map, so late events on those handles no longer resolve to a
        /// line.
        /// </summary>
        private void StopMonitorsOnDevices(IList<Device> theDevices)
        {
            // A null list is a no-op; an empty list simply runs no loop.
            if (theDevices == null) return;

            for (int i = 0; i < theDevices.Count; i++)
            {
                // Stop the monitors on the device
                if ( theDevices[i].ModelNumber != PhoneModel.SoftPhone )
                {
                    // The hook runs before the map entries are removed; the base version stops ACD
                    // group monitoring when the device has an agent.
                    StoppingLineMonitorsForDevice( theDevices[i] );
                    
                    IMitaiLine[] lines = theDevices[i].GetLines();
                    if (lines != null)
                    {
                        for (int j = 0; j < lines.Length; j++)
                        {
                            lock (monitors)
                            {
                                // Removing a handle that is not in the map does nothing, so lines
                                // that never got a monitor (-1) are harmless here.
                                monitors.Remove(lines[j].Monitor);
                            }
                        }
                    }
                }
            }
        }
        
        protected virtual void StartRoutingACDGroupEventsToLine( object sender, AcdEventRoutingRequestedEventArgs e )
        {
            lock(monitors)
            {
                // Indexer assignment overwrites any earlier line for the same ACD monitor, so a
                // repeated request does not throw.
                monitors[e.AcdMonitor] = (MitaiLine)e.Line;
            }
        }

        /// <summary>
        /// Reverse of StartRoutingACDGroupEventsToLine; once the entry is gone, events on that ACD
        /// monitor no longer resolve to a line.
        /// </summary>
        protected virtual void StopRoutingACDGroupEventsToLine( object sender, AcdEventRoutingRequestedEventArgs e )
        {
            lock(monitors)
            {
                monitors.Remove(e.AcdMonitor);
            }
        }

        /// <summary>
        /// Looks up the line for an event's monitor handle under the same lock the writers use;
        /// returns false with line null when the handle is unknown.
        /// </summary>
        protected bool GetLineFromMonitor(int monitor, out MitaiLine line)
        {
            bool retVal = false;

            line = null;
            lock (monitors)
            {
                retVal = monitors.TryGetValue(monitor, out line);
            }

            return retVal;
        }
        
        /// <summary>
        /// Updates all devices for a particular configured Switch
        /// by adding new phones that do not have any existing configuration.
        /// Ringing events will be fired for all existing calls ringing on the device,
        /// so that monitors can register.
        /// </summary>
        public void ConfigureDevices(TelephonyDeviceParameters[] pbs)
        {
            // Each entry is configured on its own; failures inside one entry are caught and logged
            // there and do not stop later entries.
            foreach (TelephonyDeviceParameters pb in pbs)
            {
                ConfigureDevices(pb);
            }
        }
        
        /// <summary>
        /// Configures a single phone: validates the extension, skips one already present, builds
        /// the Device, and, unless it is a softphone or the switch is unavailable, loads its lines
        /// and monitors from Mitai before registering it and replaying its initial events.
        /// </summary>
        public void ConfigureDevices(TelephonyDeviceParameters pb)
        {
            // Null or empty extensions are logged and ignored, since the extension is the key for
            // the devices table.
            if (pb.Extension == null || pb.Extension.Length == 0)
            {
                Log.LogError("SwitchBase:" + theSwitchParams.SwitchIP, "Number \"" + pb.Extension + "\" is not a valid extension.  The device will not be configured.");
                return;
            }

            try
            {
                // A duplicate extension returns early, leaving the existing device, its parameters
                // entry and its lines untouched.
                if (devices.ContainsKey(pb.Extension))
                {
                    Log.LogInfo("SwitchBase:" + theSwitchParams.SwitchIP, "SoundDevice " + pb.Extension + " is already configured.  No configuration necessary.");
                    return;
                }

                // The parameters are recorded before the line query, so they remain in the list
                // even if the query below fails and the device is never added.
                m_deviceParametersList.Add(pb);

                // If there is a phone that the softphone deems as the default, it should be set.
                bool isDefault = (pb.DefaultDevice == DeviceType.Default);
                // Only a device whose DefaultDevice equals DeviceType.Default is created as the
                // default.
                Device phoneDevice = new Device(this.Mitai, pb.Extension, this.theSwitchParams.SwitchIP, isDefault, pb.PhoneModel);

                // Softphone devices, and any device configured while the switch is unavailable,
                // are registered without lines or monitors.
                if ( pb.PhoneModel == PhoneModel.SoftPhone || !this.IsAvailable )
                {
                    AddDevice( phoneDevice );
                    return;
                }
                
                // First get any monitor information because any calls
                // made for the device will be blocked until we get
                // this information.
                StartingLineMonitorsForDevice(pb.Extension);
                
                ArrayList initEvents = null;
                ArrayList createdLines = null;
                // Returns both the line descriptions and the initial events; a failure, even after
                // the congestion retry, leaves the device unregistered.
                if (!InvokeMitaiOperationWithCongestionControl<string, ArrayList, ArrayList>(Mitai.GetLineInfoForDevice, pb.Extension, ref createdLines, ref initEvents))
                {
                    // Undoes whatever StartingLineMonitorsForDevice began for this extension.
                    StoppingLineMonitorsForDevice(phoneDevice);
                    return;
                }

                // The ArrayList is converted with a typed ToArray, so any element that is not a
                // LineCreateParams throws and is caught by the handler below.
                List<LineCreateParams> lineParams = new List<LineCreateParams>(
                    (LineCreateParams[]) createdLines.ToArray(typeof(LineCreateParams)));
                // Lines must exist before FireInitialEvents, which pairs events with lines by
                // index.
                addLinesToDevice(phoneDevice, lineParams);

                AddDevice(phoneDevice);

                // Replays calls already active on the device so listeners see them as new events.
                FireInitialEvents(phoneDevice, initEvents);
            }
            catch (Exception ex)
            {
                // Any exception from building or registering the device ends here;
                // ConfigureDevices never throws past this point.
                Log.LogError("SwitchBase:" + theSwitchParams.SwitchIP, "An error occurred during device configuration" , ex);
            }
        }

        /// <summary>
        /// Swaps a device's lines for new ones built from the PBX's description; used when the
        /// restart finds the PBX's lines differ from the client's.
        /// </summary>
        private void replaceLinesOfDevice(IDevice dev, IEnumerable<LineCreateParams> lineCreateParams)
        {
            if (dev.ModelNumber == PhoneModel.SoftPhone) return;

            if (dev.GetMitaiLines().Count > 0)
            {
                IMitaiLine acdLine = dev.GetLine(0);
                acdLine.AcdAgent.StartRoutingRequested -= StartRoutingACDGroupEventsToLine;
                acdLine.AcdAgent.StopRoutingRequested -= StopRoutingACDGroupEventsToLine;
            }
            
            List<MitaiLine> lines = new List<MitaiLine>();
            GetLines(dev, lineCreateParams, ref lines);
            ((Device)dev).ChangeLines(lines);
            
            // Lines with Monitor -1 are kept on the device but left out of the map.
            foreach (MitaiLine line in lines)
            {
                if (line.Monitor != -1)
                {
                    lock (monitors)
                    {
                        monitors[line.Monitor] = line;
                    }
                }
            }
        }

        /// <summary>
        /// Builds one line per LineCreateParams, numbering them 0, 1, 2 in the order given; the
        /// device model picks the line type.
        /// </summary>
        private void GetLines(IDevice dev, IEnumerable<LineCreateParams> lineCreateParams, ref List<MitaiLine> lines)
        {
            int i = 0;
            MitaiLine line;
            foreach (LineCreateParams lineParam in lineCreateParams)
            {
                switch (dev.ModelNumber)
                {
                    case PhoneModel.IP830:
                    case PhoneModel.IP840:
                    case PhoneModel.IP850:
                    case PhoneModel.IP860:
                    case PhoneModel.Model410:
                    case PhoneModel.Model420:
                        // IP8xx and 4xx models get a plain MitaiLine; this branch builds exactly
                        // what the default case does.
                        line = new MitaiLine(i++, this.Mitai, lineParam, dev.Extension, dev);
                        break;
                    case PhoneModel.Model480:
                        // Model480 lines are softphone-backed and need the first configured device
                        // parameters, the current softphone and the sound instance, so
                        // DeviceParameters must not be empty here.
                        line = new SoftPhoneMitaiLine( i++, Mitai, lineParam, dev.Extension, dev, DeviceParameters[0], softPhone, SoundFactory.SoundInstance );
                        break;
                    default:
                        line = new MitaiLine(i++, this.Mitai, lineParam, dev.Extension, dev);
                        break;
                }

                // Only the line whose LineNumber is 0 handles the device's ACD routing requests,
                // so the agent's group events reach one line.
                if (line.LineNumber == 0)
                {
                    // Add ACD events to first line so they will be routed to the device
                    line.AcdAgent.StartRoutingRequested += StartRoutingACDGroupEventsToLine;
                    line.AcdAgent.StopRoutingRequested += StopRoutingACDGroupEventsToLine;
                }

                lines.Add(line);
            }
        }

        /// <summary>
        /// Adds freshly built lines to a new device and maps every line that has a monitor;
        /// softphone devices are skipped since they get no Mitai lines.
        /// </summary>
        private void addLinesToDevice(IDevice dev, IEnumerable<LineCreateParams> lineCreateParams)
        {
            if (dev.ModelNumber == PhoneModel.SoftPhone) return;
            
            List<MitaiLine> lines = new List<MitaiLine>();
            GetLines(dev, lineCreateParams, ref lines);

            ((Device)dev).AddLines(lines);
            foreach (MitaiLine line in lines)
            {
                if (line.Monitor != -1)
                {
                    lock (monitors)
                    {
                        monitors[line.Monitor] = line;
                    }
                }
            }
        }

        /// <summary>
        /// Hashtable.Add throws on a duplicate extension; ConfigureDevices checks the key before
        /// reaching here.
        /// </summary>
        private void AddDevice(IPhone device)
        {
            Devices.Add(device.Extension, device);
        }

        /// <summary>
        /// Also drops the cached availability, so a device configured again later is queried
        /// afresh.
        /// </summary>
        private void RemoveDevice(IPhone device)
        {
            Devices.Remove(device.Extension);
            // Removing a key that is absent is a no-op for Hashtable.
            m_devicesAvailable.Remove(device.Extension);
        }

        /// <summary>
        /// Overload for operations with one ref output; same single-retry policy as the others.
        /// </summary>
        private bool InvokeMitaiOperationWithCongestionControl<T, U>(TwoArgRefAction<T, U> action, T t, ref U u)
        {
            int retVal = action(t, ref u);

            // For example, a first call returning 1217 waits 500 ms and calls again; if the second
            // call returns 0 the result is true. Any other code is not retried.
            if (retVal == SXERR_CONGESTION || retVal == SXERR_HCI_SERVER_TIMEOUT_ERROR)
            {
                WaitForCongestion();
                retVal = action(t, ref u);
            }

            // Only the last attempt's code is checked, so a second congestion result counts as a
            // failure.
            return HandleError(action, t, retVal);
        }

        /// <summary>
        /// Overload for operations with no ref outputs, passing only the input argument.
        /// </summary>
        private bool InvokeMitaiOperationWithCongestionControl<T>(Action<T> action, T t)
        {
            int retVal = action(t);

            if (retVal == SXERR_CONGESTION || retVal == SXERR_HCI_SERVER_TIMEOUT_ERROR)
            {
                WaitForCongestion();
                retVal = action(t);
            }

            return HandleError(action, t, retVal);
        }

        /// <summary>
        /// Overload used by the line queries: one input and two ref outputs, such as the created
        /// lines and initial events.
        /// </summary>
        private bool InvokeMitaiOperationWithCongestionControl<T, U, V>(ThreeArgAction<T, U, V> action, T t, ref U u, ref V v)
        {
            int retVal = action(t, ref u, ref v);

            if (retVal == SXERR_CONGESTION || retVal == SXERR_HCI_SERVER_TIMEOUT_ERROR)
            {
                WaitForCongestion();
                retVal = action(t, ref u, ref v);
            }

            return HandleError(action, t, retVal);
        }
        
        /// <summary>
        /// Turns a Mitai return code into a bool: 0 is success, any other code is logged with
        /// Mitai's error text and the operation name, and -1 also throws.
        /// </summary>
        private bool HandleError<T>(Delegate action, T t, int ret)
        {
            if (ret != 0)
            {
                Log.LogError("MiTAITelephonyService:" + theSwitchParams.SwitchIP + ":" + action.Method.Name + "(" + t + ")",
                    Mitai.ErrorText(ret) + ": Failed to get line information for " + t);

                // Going to emit a disconnect exception here if the return value was
                // appropriate
                if (ret == -1)
                {
                    // Callers like InterruptableRestartMonitors catch this to stop their work;
                    // ConfigureDevices catches it through its general handler.
                    throw new DisconnectException();
                }
            }

            // Reached only when ret is not -1.
            return (ret == 0);
        }

        /// <summary>
        /// Milliseconds WaitForCongestion pauses before the retry.
        /// </summary>
        private const int congestionInterval = 500;
        private const int SXERR_CONGESTION = 1217;
        private const int SXERR_HCI_SERVER_TIMEOUT_ERROR = 1430;

        /// <summary>
        /// Blocks the calling thread for the congestion interval before the single retry.
        /// </summary>
        private static void WaitForCongestion()
        {
            // The event is local and nothing else can signal it, so WaitOne always runs until its
            // 500 ms timeout; it works as a plain sleep.
            AutoResetEvent congestionEvent = new AutoResetEvent(false);
            congestionEvent.Reset();
            congestionEvent.WaitOne(congestionInterval, false); // Wait half a second
            congestionEvent.Close();
        }

        /// <summary>
        /// Hook called before a device's monitors are dropped or when its line query fails;
        /// overrides that keep the ACD stop should call the base.
        /// </summary>
        protected virtual void StoppingLineMonitorsForDevice( IDevice device )
        {
            if ( device.AcdAgent != null )
                device.AcdAgent.StopMonitoringACDGroup();
        }

        /// <summary>
        /// Hook called before a device's lines are queried, both during configuration and during a
        /// monitor restart; the base version does nothing.
        /// </summary>
        protected virtual void StartingLineMonitorsForDevice( string extension )
        {}

        public ISoftPhone SoftPhone
        {
            get
            {
                return softPhone;
            }

            set
            {
                softPhone = value;
            }
        }


        /// <summary>
        /// Runs every restart, stop and re-register step the connection handlers request, handing
        /// each method the invoker so it can check Interrupted.
        /// </summary>
        private readonly InterruptableMethodInvoker restartMonitorsInvoker = new InterruptableMethodInvoker();
        private SwitchAvailabilityChangedHandler switchAvailabilityChanged = null;
        private ISoftPhone softPhone = null;

        /// <summary>
        /// Overridable function to indicate that switch is available.
        /// </summary>
        protected virtual bool IsConnected()
        {
            // Gates the availability-true notification in HandleReEstablishedPbxConnection; the
            // base always allows it.
            return true;
        }

        /// <summary>
        /// Exposes the live synchronized table, not a copy; GetDevices returns a snapshot array
        /// instead.
        /// </summary>
        public Hashtable Devices
        {
            get
            {
                return devices;
            }
        }

        /// <summary>
        /// Dispatch is left to Events.FireAsync with this switch as sender; the handler field is
        /// read once before the call.
        /// </summary>
        protected void OnSwitchAvailabilityChangedAsych( SwitchAvailabilityChangedEventArgs e )
        {
            if ( switchAvailabilityChanged != null )
            {
                SyriFen.Library.Events.FireAsync( switchAvailabilityChanged, new object[] { this, e } );
            }
        }

        /// <summary>
        /// Calls the handlers directly on the current thread, unlike
        /// OnSwitchAvailabilityChangedAsych.
        /// </summary>
        protected void OnAvailabilityChanged(SwitchAvailabilityChangedEventArgs e)
        {
            if (switchAvailabilityChanged != null)
            {
                switchAvailabilityChanged(this, e);
            }
        }

        /// <summary>
        /// Returns the parameters set by Configure, or null before that; unlike IP it reads the
        /// field without taking the lock.
        /// </summary>
        public SwitchConfigParams SwitchConfigParams
        {
            get
            {
                return theSwitchParams;
            }
        }
	    
        
        /// <summary>
        /// Called when the soft phone is logged out by another session.
        /// </summary>
        protected virtual void HandleLoggedOut()
        {
            Log.LogInfo("SwitchBase:" + SwitchConfigParams.SwitchIP, "The softphone is in use on another station.");
            // Runs the empty stop method through the invoker before notifying listeners and
            // stopping calls.
            this.restartMonitorsInvoker.Execute(new InterruptableMethod(InterruptableStopRestart));
            // Sends default event arguments, with isAvailable left unset; only the resolved IP is
            // filled in.
            this.SignalSwitchAvailabilityChanged(new SwitchAvailabilityChangedEventArgs());
            // Disconnects every line and stops the softphone after listeners have been notified.
            this.StopCallsAndSoftphone();
        }

        protected virtual void SignalSwitchAvailabilityChanged(SwitchAvailabilityChangedEventArgs args)
        {
            // Every availability notification carries the resolved switch address, overwriting
            // whatever the caller put there.
            args.switchIP = ResolvedIP;
            this.OnSwitchAvailabilityChangedAsych(args);
        }

        /// <summary>
        /// Called when the connection to the pbx is lost.
        /// </summary>
        protected virtual void HandleLostPbxConnection()
        {
            Log.LogInfo("SwitchBase:" + SwitchConfigParams.SwitchIP, "The connection to pbx + " + this.SwitchConfigParams.SwitchIP + " has been lost.");
            // Same sequence as HandleLoggedOut, except listeners are told the switch is
            // unavailable.
            this.restartMonitorsInvoker.Execute(new InterruptableMethod(InterruptableStopRestart));
            SwitchAvailabilityChangedEventArgs e = new SwitchAvailabilityChangedEventArgs();
            e.isAvailable = false;
            this.SignalSwitchAvailabilityChanged(e);
            // Calls are dropped last, through the same invoker as the preceding step.
            this.StopCallsAndSoftphone();
        }

        protected virtual void HandleReEstablishedPbxConnection()
        {
            // Re-registers the softphone before restarting monitors, and only then tells listeners
            // the switch is back.
            Log.LogInfo("RemoteSwitch:" + SwitchConfigParams.SwitchIP, "The connection to pbx + " + this.SwitchConfigParams.SwitchIP + " has been reestablished.");
            // We reset everything when we come back, if the switch is still available

            // Make sure we've got a clean softphone before shooting off events
            this.RestartSoftphone();

            // Make sure we've got clean monitors before shooting off events
            this.RestartMonitors();

            // If a derived IsConnected reports false, the restarts still run but listeners are not
            // told the switch is available.
            if ( this.IsConnected() )
            {
                SwitchAvailabilityChangedEventArgs e = new SwitchAvailabilityChangedEventArgs();
                e.isAvailable = true;
                this.SignalSwitchAvailabilityChanged(e);
            }
        }

        /// <summary>
        /// Has an empty body; passing it to the invoker runs nothing of its own, so any effect
        /// comes from Execute itself.
        /// </summary>
        private static void InterruptableStopRestart(InterruptableMethodInvoker methodInvoker)
        {
        }
        
        /// <summary>
        /// Handler for the user accepting the restart message: runs the "Exit" action with the
        /// argument true.
        /// </summary>
        private void OnRestartAccepted(object sender, EventArgs e)
        {
            ActionListService actionListService = (ActionListService) App.ServiceRegistry.Lookup( typeof( ActionListService ).FullName );
            actionListService.ExecuteAction( "Exit", this, new object[] { true });
        }

        /// <summary>
        /// Logs the line mismatch and, only if an ActionListService is registered, shows a message
        /// whose accept handler leads to OnRestartAccepted; without the service nothing is shown.
        /// </summary>
        private void RestartYA() 
        {
            Log.LogError("SwitchBase:" + theSwitchParams.SwitchIP, "Irreconcilable discrepancy between the YA client's set of lines and the PBX's set of lines. Restart YA.");

            // Without this check, Lookup could be called for a service that is not registered.
            if (App.ServiceRegistry.IsRegistered(typeof(ActionListService).FullName) == true) 
            {
                ActionListService actionListService = (ActionListService)App.ServiceRegistry.Lookup( typeof( ActionListService ).FullName );
                actionListService.ExecuteAction( "ShowMessage", this, 
                    new object[] 
                    { 
                        "errorlowercase", 
                        "erroruppercase",
                        "irreconciliablediscrepancy",      
                        String.Empty, 
                        new EventHandler(OnRestartAccepted),
                    } );
            }
        }
        
        /// <summary>
        /// Rebuilds every configured device's monitors after a reconnect: clears the map, repoints
        /// devices and lines at the current Mitai, then queries each extension's lines and either
        /// keeps the existing lines with new handles or replaces them.
        /// </summary>
        private void InterruptableRestartMonitors(InterruptableMethodInvoker methodInvoker)
        {
            Log.LogInfo("SwitchBase:" + theSwitchParams.SwitchIP, "Restarting monitors...");

            // Since monitors handles are released when reconnecting, the monitors
            // requested from before a disconnect are useless.
            lock (monitors)
            {
                // Clearing first means any handle not returned by the new queries no longer routes
                // events.
                monitors.Clear();
            }

            // Devices and their lines are given the switch's current Mitai before any query below
            // runs.
            foreach ( Device device in Devices.Values )
            {
                device.Mitai = this.Mitai;
                
                foreach ( MitaiLine line in device.GetLines() )
                {
                    line.Mitai = this.Mitai;
                }
            }

            // Walks the live devices table; Interrupted is checked before each extension, so a
            // cancel takes effect between devices.
            foreach (string extension in Devices.Keys)
            {
                // If we are trying to exit, we may be cancelled here.

                if (methodInvoker.Interrupted)
                    break;

                // Same hook ConfigureDevices calls before querying lines.
                StartingLineMonitorsForDevice( extension );
                
                // Try to get new line monitors for each device
                ArrayList initEvents = null;
                ArrayList createdLines = null;
                List<LineCreateParams> lineParams = new List<LineCreateParams>();
                Device phoneDev = Devices[extension] as Device;

                try
                {
                    // Same query as ConfigureDevices, with the same single congestion retry; a -1
                    // result throws DisconnectException, caught below.
                    if (!InvokeMitaiOperationWithCongestionControl<string, ArrayList, ArrayList>(Mitai.GetLineInfoForDevice, extension, ref createdLines, ref initEvents))
                    {
                        StoppingLineMonitorsForDevice(phoneDev);
                        // A failed query (after the single congestion retry) skips only this
                        // extension; the devices after it still get their monitors.
                        continue;
                    }

                    // Fills the list only on success; a non-LineCreateParams element throws and is
                    // handled as an unexpected error.
                    lineParams.AddRange((LineCreateParams[]) createdLines.ToArray(typeof(LineCreateParams)));
                }
                catch ( DisconnectException )
                {
                    // A disconnect during any device's query ends the whole restart, leaving later
                    // devices unqueried and the "Monitors restarted." line unlogged.
                    Log.LogInfo("SwitchBase:" + theSwitchParams.SwitchIP, "Restarting monitors has been aborted.");
                    return;
                }
                catch ( Exception ex )
                {
                    // Any other failure is logged and the loop goes on with the next device, which
                    // keeps its lines.
                    Log.LogError("SwitchBase:" + theSwitchParams.SwitchIP, "An unexpected error occurred while restarting monitors for " + extension, ex );
                    continue;
                }

                // We have found new lines for this device.  We now want to set it up.
                try
                {
                    int numberOfLines = phoneDev.MitaiLines.Count;
                    bool mustReplaceLines = false;
                    // A count mismatch skips the per-line comparison.
                    if (lineParams.Count != numberOfLines) mustReplaceLines = true;
                    else
                    {
                        for (int i = 0; i < lineParams.Count; ++i)
                        {
                            LineCreateParams linePar = lineParams[i];
                            IMitaiLine mLine = phoneDev.MitaiLines[i];
                            // The first differing directory number decides; later lines are not
                            // compared.
                            if (linePar.LINE_DN != mLine.Extension)
                            {
                                mustReplaceLines = true;
                                break;
                            }
                        }
                    }

                    // Existing line objects, with their state and listeners, are kept and only
                    // their handles refreshed.
                    if (!mustReplaceLines)
                    {
                        for (int i = 0; i < lineParams.Count; ++i)
                        {
                            IMitaiLine mLine = phoneDev.MitaiLines[i];
                            // Each line takes the new handle, -1 included; only handles other than
                            // -1 are put in the map.
                            mLine.Monitor = lineParams[i].LINE_MONITOR;
                            if (mLine.Monitor != -1)
                            {
                                lock (monitors)
                                {
                                    monitors[mLine.Monitor] = (MitaiLine) mLine;
                                }
                            }
                        }
                    }
                    else replaceLinesOfDevice(phoneDev, lineParams);

                    // Runs after either path, so replayed events find the lines the device has
                    // now.
                    FireInitialEvents(phoneDev, initEvents);
                }
                catch ( Exception e )
                {
                    Log.LogError("SwitchBase:" + theSwitchParams.SwitchIP, "An unexpected error occurred while configuring lines for " + extension, e );
                }
            }
            
            Log.LogInfo("SwitchBase:" + theSwitchParams.SwitchIP, "Monitors restarted.");
        }

        /// <summary>
        /// Pairs the event at position i with the device's line at position i, stamps the event
        /// with that line's monitor handle, then lets the line handle it; null entries are skipped.
        /// </summary>
        private void FireInitialEvents( Device phoneDev, ArrayList initEvents )
        {
            if ( initEvents != null )
            {
                List<MitaiLine> lines = phoneDev.MitaiLines;
                
                // A null event list, such as when the query returned none, fires nothing.
                for( int i = 0; i < initEvents.Count; ++i )
                {
                    if ( initEvents[i] != null )
                    {
                        // Just in case
                        MiTaiEvent2 thisWillBeFired = (MiTaiEvent2)initEvents[i];
                        // The handle is cast to uint, so a line whose Monitor is -1 stamps the
                        // event with uint.MaxValue.
                        thisWillBeFired.MonitorHandle = (uint) lines[i].Monitor;
                        lines[i].HandleEvent((MiTaiEvent2)initEvents[i]);
                    }
                }
            }
        }
        
        /// <summary>
        /// Calls to this method are left out unless DEBUG is defined, so it logs nothing in other
        /// builds.
        /// </summary>
        [System.Diagnostics.Conditional("DEBUG")]
        private void DumpDeviceInfo( Phone<MitaiLine> device )
        {
            IMitaiLine[] lines = device.GetLines();
            System.Text.StringBuilder builder = new System.Text.StringBuilder("Started monitors for device " + device.Extension + " with " + lines.Length + " lines:" );
            for (int i = 0; i < lines.Length; i++)
            {
                builder.Append("Line(" + i + "):Ext(" + lines[i].Extension + "):Mon(" + lines[i].Monitor +"), ");
            }

            Log.LogInfo("SwitchBase:" + theSwitchParams.SwitchIP, builder.ToString());
        }
        
        /// <summary>
        /// This triggers a restart of the monitors on the switch.  This is useful if
        /// the switch is detecting that the monitors are not present.
        /// </summary>
        protected void RestartMonitors()
        {
            // The restart runs through the shared invoker, which passes itself in so the loop can
            // observe Interrupted.
            this.restartMonitorsInvoker.Execute( new InterruptableMethod(this.InterruptableRestartMonitors) );
        }

        /// <summary>
        /// Disconnects the call on every line of every configured device, then stops the softphone;
        /// it never checks Interrupted.
        /// </summary>
        private void UninterruptableStopCallsAndSoftphone(InterruptableMethodInvoker methodInvoker)
        {
            try
            {
                // Iterates the recorded parameters, not the devices table; parameters whose device
                // is missing are skipped by the null check.
                foreach ( TelephonyDeviceParameters phoneParams in this.DeviceParameters )
                {
                    Device phoneDev = Devices[phoneParams.Extension] as Device;
                    if (phoneDev != null)
                    {
                        MitaiLine[] lines = phoneDev.GetLines();
                        foreach( MitaiLine line in lines )
                        {
                            line.DisconnectCall();
                        }
                    }
                }
            }
            catch ( Exception ex )
            {
                Log.LogError("SwitchBase:" + theSwitchParams.SwitchIP, "Failed to stop calls.", ex );
            }

            // Stop runs even if disconnecting calls failed, and any exception it throws is
            // discarded.
            if ( this.softPhone != null )
            {
                try
                {
                    // An exception in any DisconnectCall is caught by the outer handler, so the
                    // remaining lines on all devices are left connected.
                    this.softPhone.Stop();
                }
                catch
                {}
            }
        }
        
        /// <summary>
        /// Wraps UninterruptableStopCallsAndSoftphone so it runs through the same invoker as the
        /// restarts.
        /// </summary>
        protected void StopCallsAndSoftphone()
        {
            this.restartMonitorsInvoker.Execute( new InterruptableMethod(this.UninterruptableStopCallsAndSoftphone) );
        }

        /// <summary>
        /// Does nothing without a softphone; when ReRegister reports false, it throws to whoever is
        /// running the invoker.
        /// </summary>
        private void UninterruptableRestartSoftphone(InterruptableMethodInvoker methodInvoker)
        {
            if ( this.softPhone != null && !this.softPhone.ReRegister() )
                throw new ApplicationException("Softphone failed to restart.");
        }

        /// <summary>
        /// Virtual so derived switches can change how the softphone is restarted.
        /// </summary>
        protected virtual void RestartSoftphone()
        {
            this.restartMonitorsInvoker.Execute( new InterruptableMethod(this.UninterruptableRestartSoftphone) );
        }

        /// <summary>
        /// Base switches have nothing to refresh; derived classes override.
        /// </summary>
        public virtual void Refresh()
        {}
        
        /// <summary>
        /// Base returns a new default settings object on every call, and SetCacheRefreshSettings
        /// ignores what it is given.
        /// </summary>
        public virtual ISwitchCacheRefreshSettings GetCacheRefreshSettings()
        {
            return new SwitchCacheRefreshSettings();
        }

        /// <summary>
        /// Default implementation discards the settings, since the base switch keeps no cache.
        /// </summary>
        public virtual void SetCacheRefreshSettings( ISwitchCacheRefreshSettings settings )
        {
        }

        /// <summary>
        /// Collects every configured extension and unconfigures them all under the instance lock;
        /// Monitor locks are reentrant, so the nested lock(this) calls do not deadlock.
        /// </summary>
        public virtual void Shutdown()
        {
            lock(this)
            {
                // Takes a snapshot array, so the removals below do not change what is iterated.
                IDevice[] phones = this.GetDevices();

                string[] extensions = new string[phones.Length];

                for ( int i = 0; i < phones.Length; i++ )
                {
                    extensions[i] = phones[i].Extension;
                }

                // Stops monitors on non-softphone devices, then removes every device and its
                // cached availability.
                this.UnConfigureDevices( extensions );
            }
        }

        /// <summary>
        /// Reads the configured address under the same lock Configure writes it under.
        /// </summary>
        public string IP 
        {
            get 
            {
                string retVal;
                lock (this)
                {
                    retVal = this.theSwitchParams.SwitchIP;
                }
                return retVal;
            }
        }

        /// <summary>
        /// Set from outside this class; SignalSwitchAvailabilityChanged copies it into every
        /// availability event.
        /// </summary>
        public string ResolvedIP 
        {  
            get 
            {
                string retVal;
                lock (this)
                {
                    retVal = this.theSwitchParams.ResolvedSwitchIP;
                }
                return retVal;
            }

            set 
            {
                lock (this)
                {
                    this.theSwitchParams.ResolvedSwitchIP = value;
                }
            }
        }


        /// <summary>
        /// True only for extensions already in the devices table; placeholder devices returned by
        /// GetDevice are not counted.
        /// </summary>
        public bool IsDeviceConfigured(string extension)
        {
            bool retVal;
            lock (this)
            {
                retVal = this.Devices.ContainsKey(extension);
            }
            return retVal; 
        }

        /// <summary>
        /// The accessors are synchronized on the instance, the same lock lock(this) uses, so
        /// subscribing cannot interleave with other locked members.
        /// </summary>
        public event SwitchAvailabilityChangedHandler SwitchAvailabilityChanged
        {
            // For an instance method this makes the accessor hold the instance's lock while it
            // runs.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                switchAvailabilityChanged += value;
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                switchAvailabilityChanged -= value;
            }
        }

        /// <summary>
        /// Never returns null: an empty or unknown extension yields a new softphone-model Device
        /// with an empty switch address, which is not added to the table.
        /// </summary>
        public IDevice GetDevice(string extension)
        {
            IDevice retVal;
            lock (this)
            {
                IDevice dev = this.GetDevice<IDevice>(extension);
                // The placeholder is built fresh on every call, so two lookups of an unknown
                // extension return different objects.
                if ( dev == null ) 
                    retVal = new Device(Mitai, extension, "", false, PhoneModel.SoftPhone);
                else
                    retVal = dev;
            }
            return retVal;
        }

        /// <summary>
        /// Returns null for an empty or unknown extension, or when the stored device is not an
        /// agent.
        /// </summary>
        public IActiveCallDistributionAgent GetAgent(string extension)
        {
            return GetDevice<IActiveCallDistributionAgent>(extension);
        }
        
        /// <summary>
        /// Looks up a device without locking; an unknown extension is logged as a warning and
        /// yields null, while an empty one yields null silently.
        /// </summary>
        private T GetDevice<T>(string extension) where T: class
        {
            if (string.IsNullOrEmpty(extension))
            {
                return null;
            }

            // Checked before indexing so the cast below only ever sees a stored device.
            if (!this.devices.ContainsKey(extension))
            {
                Log.LogWarning("SwitchBase:" + theSwitchParams.SwitchIP, extension + " is not a known extension to this client.");
                return null;
            }

            // A C# cast, so a stored device that is not a T throws InvalidCastException.
            return (T)this.devices[extension];
        }

        /// <summary>
        /// Returns a new array each time, so callers can iterate it while ConfigureDevices appends
        /// to the list.
        /// </summary>
        public TelephonyDeviceParameters[] DeviceParameters
        {
            get
            {
                TelephonyDeviceParameters[] retVal;
                lock (this)
                {
                    // Typed ToArray throws if any stored element is not a
                    // TelephonyDeviceParameters.
                    retVal = (TelephonyDeviceParameters[])
                        this.m_deviceParametersList.ToArray(typeof(TelephonyDeviceParameters));
                }
                return retVal;
            }

            // Replaces the whole list; Model480 lines created afterwards use the new first entry.
            set
            {
                lock (this)
                {
                    this.m_deviceParametersList.Clear();
                    this.m_deviceParametersList.AddRange(value);
                }
            }
        }

        /// <summary>
        /// Determines whether the specified device is in use or not.
        /// </summary>
        /// <param name="deviceExtension">The device extension.</param>
        public bool IsDeviceAvailable(string deviceExtension)
        {

            // The whole check and its cache write happen under the instance lock, so two threads
            // cannot both query and add the same extension.
            lock (this)
            {
                // Demo switches report every device as unavailable without querying.
                if (this.SwitchConfigParams.IsDemo) // Have to lock here, too
                {
                    return false;
                }
                
                if (!IsAvailable)
                {
                    return false;
                }

                // Cached answers are returned before any Mitai call; only results from the
                // member-count check are cached.
                if (m_devicesAvailable.ContainsKey(deviceExtension))
                {
                    return (bool)m_devicesAvailable[deviceExtension];
                }

                // An empty extension is rejected after the cache lookup and is never cached.
                if (deviceExtension.Length == 0)
                {
                    return false;
                }

                // This value can only be trusted if the device we are monitoring uses the
                // same device we are querying on.
                LineInformation info = new LineInformation();
                
                // Any error other than -1 is logged and the check continues with whatever info now
                // holds.
                int retVal = Mitai.GetLineInformation(deviceExtension, ref info);

                // A -1 returns false here instead of throwing as HandleError would.
                if (retVal != 0)
                {
                    Log.LogError("IsDeviceAvailable", "GetLineInformation returned error : " + retVal );
                    if (retVal == -1)
                    {
                        return false;
                    }
                }

                // Only keyline, multicall group and voice set line types pass; others return false
                // without caching, so they are queried again next time.
                bool isUP = info.LINE_TYPE == Research.MiTaiClassLib.MiTai.DeviceTypeKeyline 
                    || info.LINE_TYPE == Research.MiTaiClassLib.MiTai.DeviceTypeMulticallGroup
                    || info.LINE_TYPE == Research.MiTaiClassLib.MiTai.DeviceTypeVoiceSet;
                
                if (!isUP)
                {
                    Log.LogError("IsDeviceAvailable", "GetLineInformation returned line type : " + info.LINE_TYPE);
                    return false;
                }

                // A passing line type counts as available only with at least one member; for
                // example, NUM_MEMBERS 0 caches false.
                isUP = info.NUM_MEMBERS > 0;

                // Add cannot collide, because the cache was checked earlier under the same lock.
                m_devicesAvailable.Add( deviceExtension, isUP );
                return isUP;
            } // End: lock(this)
        }

        /// <summary>
        /// Stores the switch parameters that the IP, ResolvedIP and logging members read; derived
        /// classes override to do more.
        /// </summary>
        public virtual void Configure(SwitchConfigParams switchParams)
        {
            lock (this)
            {
                theSwitchParams = switchParams;
            }
        }

        /// <summary>
        /// Resolves each extension to a device, stops monitors for all of them in one pass, then
        /// removes each from the devices table and the availability cache.
        /// </summary>
        public void UnConfigureDevices(string[] extensions)
        {
            lock(this)
            {
                List<Device> selectedDevices = new List<Device>();
                
                for ( int i = 0; i < extensions.Length; ++i )
                {
                    // GetDevice never returns null, so an unknown extension adds a softphone-model
                    // placeholder that StopMonitorsOnDevices skips and RemoveDevice removes with
                    // no effect.
                    Device device = (Device)GetDevice(extensions[i]);
                    if ( device != null )
                        selectedDevices.Add( device );
                }

                // Monitors are stopped before any device leaves the table.
                StopMonitorsOnDevices( selectedDevices );                
                
                foreach ( Device device in selectedDevices )
                {
                    Log.LogInfo("SwitchBase:" + theSwitchParams.SwitchIP, "Shutting down device " + device.Extension );
                    RemoveDevice( device );
                }
            }
        }

        /// <summary>
        /// Copies the table's values under the instance lock; the array does not change as devices
        /// are added or removed afterwards.
        /// </summary>
        public IDevice[] GetDevices()
        {
            lock (this)
            {
                // Values of a synchronized Hashtable come in no defined order.
                ArrayList devs = new ArrayList(this.Devices.Values);
                
                return (IDevice[])devs.ToArray(typeof(IDevice));
            }
        }
	    

        /// <summary>
        /// Base switches do nothing; derived classes override.
        /// </summary>
        public virtual void ReserveSoftphoneForUserOnComputer(
            string softExt, string userName, string computerName)
        {}
        

        /// <summary>
        /// Same order as reconnection: softphone first, then monitors, then listeners are notified.
        /// </summary>
        public virtual void RegainSoftphone()
        {
            this.RestartSoftphone();
            this.RestartMonitors();
            // Unlike HandleReEstablishedPbxConnection, this does not consult IsConnected and sends
            // default arguments with isAvailable left unset.
            this.SignalSwitchAvailabilityChanged(new SwitchAvailabilityChangedEventArgs());
        }

        /// <summary>
        /// Read by ConfigureDevices, to skip line queries, and by IsDeviceAvailable.
        /// </summary>
        public bool IsAvailable
        {
            get
            {
                return this.isAvailable;
            }
        }

        /// <summary>
        /// Starts true; derived classes update it, because the base class never changes it.
        /// </summary>
        protected bool isAvailable = true;
    }
}

/*
 * Connects a switch to a remote telephony server through a MiTaiProxyClient and turns that
 * client's callbacks into line, availability and login changes. Configure builds the proxy client,
 * subscribes to PBX connect and disconnect events, and starts a background listener thread. The
 * client's event and logout handlers only queue what they receive; the listener thread dequeues
 * it, sends connection changes and logouts through Events.FireAsync, and gives line events to the
 * MitaiLine found by monitor handle. An event whose line is not known yet waits on a one-second
 * EventTimer, which puts it back on the queue once the line appears or drops it after about 20
 * seconds of retries. The isAvailable and isLoggedOut flags decide which events reach lines and
 * are copied onto every availability notification.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Threading;
using System.Timers;
using SyriFen.Application;
using SyriFen.DistributedEventService;
using SyriFen.Library;
using SyriFen.ElderixSoftphone;
using SyriFen.Research.MiTaiClassLib;
using SyriFen.Telephony.MiTai;
using Timer = System.Timers.Timer;
using SharedQueue = SyriFen.Library.SharedQueue;

namespace SyriFen.Telephony
{
    //This class controls the flow of information from a MiTai device to the telephony service
    public class RemoteSwitch : SwitchBase
    {
        #region EventTimer

        /// <summary>
        /// Timer that carries one undelivered event. The base constructor sets a 1000 ms interval,
        /// and EventReEnqueueTimerElapsed stops it on each tick and restarts it only while the
        /// event is still waiting for its line.
        /// </summary>
        private class EventTimer : Timer
        {
            private readonly MiTaiEvent2 theEvent2;

            public MiTaiEvent2 Event
            {
                get { return theEvent2; }
            }


            public EventTimer(MiTaiEvent2 theEvent2, ElapsedEventHandler elapsedCallback)
                : base(1000.0D)
            {
                this.theEvent2 = theEvent2;

                Elapsed += elapsedCallback;
            }
        }

        #endregion EventTimer

        /// <summary>
        /// Parameterless delegate, so handlers with no arguments such as HandleLostPbxConnection
        /// can be passed to Events.FireAsync.
        /// </summary>
        private delegate void MethodInvoker();

        /// <summary>
        /// Hand-off point between the proxy client's callbacks, the retry timers and the listener
        /// thread; it carries MiTaiProxyEventArgs, logout DistributedEventArgs and the stop
        /// sentinel string.
        /// </summary>
        private readonly SharedQueue miTaiEventQueue = new SharedQueue();
        private readonly BooleanSwitch verboseLogging = new BooleanSwitch("VerboseTelephonySwitch","A switch to enable verbose logging of all telephony related execution.");
        /// <summary>
        /// Sentinel compared by string value in ListenForMiTaiEvents; dequeuing it ends the
        /// listener loop.
        /// </summary>
        private static readonly string stopListeningEventName = typeof(RemoteSwitch).FullName + ".Stop";
        /// <summary>
        /// Guards only listenForEvents, which the listener thread reads and StartMiTaiEventThread
        /// writes.
        /// </summary>
        private readonly object syncObject = new object();
        private bool listenForEvents;
        private string loginName = string.Empty;
        private string computerName = string.Empty;
        private MiTaiProxyClient proxyClient;
        private Thread miTaiEventThread;
        /// <summary>
        /// Maps an orphan event to the time of its first failed retry, for the 20-second discard
        /// limit; keys are the event objects, so lookups follow MiTaiEvent2 equality.
        /// </summary>
        private readonly Hashtable reQueuedEvents = Hashtable.Synchronized(new Hashtable());
        /// <summary>
        /// Maps each orphan event to its pending EventTimer; an event already present here is not
        /// given a second timer.
        /// </summary>
        private readonly Hashtable timerEvents = Hashtable.Synchronized(new Hashtable());
        /// <summary>
        /// Set by HandleLoggedOut and cleared after a successful Login; while true the listener
        /// drops line events and reconnects skip the softphone and monitor restarts.
        /// </summary>
        private bool isLoggedOut;
        private SyriFen.YA3.DiagnosticsUpdateService diagnosticsService;

        /// <summary>
        /// Returns null until a proxy client exists, so callers must cope with a missing MiTai
        /// interface.
        /// </summary>
        protected internal override IMiTAIdotNETLite Mitai
        {
            get
            {
                return proxyClient == null ? null : proxyClient.MiTai;
            }
        }

        /// <summary>
        /// Subscribes to the extension's status-changed event before the base starts monitoring; a
        /// failed subscribe is only logged, and the base call still runs.
        /// </summary>
        protected override void StartingLineMonitorsForDevice(string extension)
        {
            try
            {
                proxyClient.DistributedEventServiceClient.Subscribe(Globals.Events.GetStatusChangedEventNameLite(SwitchConfigParams.ResolvedSwitchIP, extension));
            }
            catch (Exception e)
            {
                Log.LogError("RemoteSwitch:" + SwitchConfigParams.SwitchIP, "The following error occurred while subscribing for line events for extension " + extension + ":" + e.Message);
            }

            base.StartingLineMonitorsForDevice(extension);
        }

        /// <summary>
        /// Drops the extension's event subscription before the base tears down its monitors.
        /// </summary>
        protected override void StoppingLineMonitorsForDevice(IDevice device)
        {
            UnSubscribeForEvents((Device)device);

            base.StoppingLineMonitorsForDevice(device);
        }

        /// <summary>
        /// Subscribes to the ACD group's status events before the base starts routing them to the
        /// line; failures are only logged.
        /// </summary>
        protected override void StartRoutingACDGroupEventsToLine(object sender, AcdEventRoutingRequestedEventArgs e)
        {
            try
            {
                proxyClient.DistributedEventServiceClient.Subscribe(Globals.Events.GetStatusChangedEventName2(SwitchConfigParams.ResolvedSwitchIP, e.AcdGroupDN));
            }
            catch (Exception ex)
            {
                Log.LogError("RemoteSwitch:" + SwitchConfigParams.SwitchIP, "The following error occurred while subscribing for acd group " + e.AcdGroupDN + ":" + ex.Message);
            }

            base.StartRoutingACDGroupEventsToLine(sender, e);
        }

        /// <summary>
        /// Reverses the start order: the base stops routing before the group's subscription is
        /// dropped.
        /// </summary>
        protected override void StopRoutingACDGroupEventsToLine(object sender, AcdEventRoutingRequestedEventArgs e)
        {
            base.StopRoutingACDGroupEventsToLine(sender, e);

            try
            {
                proxyClient.DistributedEventServiceClient.Unsubscribe(Globals.Events.GetStatusChangedEventName2(SwitchConfigParams.ResolvedSwitchIP, e.AcdGroupDN));
            }
            catch (Exception ex)
            {
                Log.LogError("RemoteSwitch:" + SwitchConfigParams.SwitchIP, "The following error occurred while subscribing for acd group " + e.AcdGroupDN + ":" + ex.Message);
            }
        }

        /// <summary>
        /// The condition reads as (proxyClient == null) == false, so the three cache methods act
        /// only when a proxy client exists; without one GetCacheRefreshSettings returns new default
        /// settings and the other two do nothing.
        /// </summary>
        public override void Refresh()
        {
            if (proxyClient == null == false)
            {
                proxyClient.RefreshPbxMonitor(ResolvedIP);
            }
        }

        public override ISwitchCacheRefreshSettings GetCacheRefreshSettings()
        {
            if (proxyClient == null == false)
            {
                return proxyClient.GetPbxCacheRefreshSettings(ResolvedIP);
            }

            return new SwitchCacheRefreshSettings();
        }

        public override void SetCacheRefreshSettings(ISwitchCacheRefreshSettings settings)
        {
            if (proxyClient == null == false)
            {
                proxyClient.SetPbxCacheRefreshSettings(ResolvedIP, settings);
            }
        }

        public override void Shutdown()
        {
            // The proxy client and its subscriptions are released before the base shuts down.
            ShutdownProxyClient();

            base.Shutdown();
        }

        /// <summary>
        /// Demo configurations get no proxy client and no listener thread. A proxy failure is
        /// already logged inside ConfigureProxyClient and is swallowed here, so the listener thread
        /// still starts.
        /// </summary>
        public override void Configure(SwitchConfigParams switchParams)
        {
            base.Configure(switchParams);

            diagnosticsService = YA3.DiagnosticsUpdateService.Instance;

            if (switchParams.IsDemo == false)
            {
                try
                {
                    ConfigureProxyClient(switchParams);
                }
                catch{}

                miTaiEventThread = new Thread(ListenForMiTaiEvents);
                // A background thread does not keep the process running at exit.
                miTaiEventThread.IsBackground = true;
                StartMiTaiEventThread();
            }
        }

        /// <summary>
        /// Logs out the softphone user and drops the PBX subscriptions. The finally block then
        /// unhooks every handler and disposes the client even if a logout or unsubscribe throws;
        /// errors are logged and never rethrown.
        /// </summary>
        private void ShutdownProxyClient()
        {
            try
            {
                if (proxyClient != null)
                {
                    try
                    {
                        // Only a reserved softphone has a login to undo; loginName and
                        // computerName come from ReserveSoftphoneForUserOnComputer.
                        if (SoftPhone != null)
                        {
                            proxyClient.DistributedEventServiceClient.Unsubscribe(Globals.Events.GetLogoutEventName(loginName));
                            proxyClient.Logout(loginName, computerName, ResolvedIP, SoftPhone.Extension);
                        }

                        proxyClient.DistributedEventServiceClient.Unsubscribe(Globals.Events.GetPbxConnectedEventName(SwitchConfigParams.ResolvedSwitchIP));
                        proxyClient.DistributedEventServiceClient.Unsubscribe(Globals.Events.GetPbxDisconnectedEventName(SwitchConfigParams.ResolvedSwitchIP));
                    }
                    finally
                    {
                        proxyClient.LostTelephonyConnection -= proxyClient_LostTelephonyConnection;
                        proxyClient.ReEstablisedTelephonyConnection -= proxyClient_ReEstablisedTelephonyConnection;
                        proxyClient.MiTaiProxyEventRecieved -= proxyClient_MiTaiProxyEventRecieved;
                        proxyClient.MiTaiLogoutReceived -= proxyClient_MiTaiLogoutReceived;
                        proxyClient.Dispose();
                    }
                }
            }
            catch (Exception e)
            {
                Log.LogError("RemoteSwitch:" + SwitchConfigParams.SwitchIP, "The following error occurred while shutting the RemoteTelephonySwitch " + SwitchConfigParams.SwitchIP + ":" + e.Message);
            }
        }

        /// <summary>
        /// Runs on a timer thread. Holding timerEvents.SyncRoot keeps the whole check-and-update of
        /// both tables together as one step against other holders of that lock.
        /// </summary>
        private void EventReEnqueueTimerElapsed(object sender, EventArgs e)
        {
            // Take lock before dealing with shared data.
            lock (timerEvents.SyncRoot)
            {
                EventTimer eventTimer = (EventTimer)sender;

                // Stopped first so no further tick of this timer can start while this one decides.
                eventTimer.Stop();
                MiTaiEvent2 theEvent2 = eventTimer.Event;

                // Counter names join the switch IP and the event name, with dots replaced by
                // underscores, and end in .timer, .callback, .retry or .discarded.
                diagnosticsService.UpdateCounterIncrement("RemoteSwitch." + SwitchConfigParams.SwitchIP.Replace(".","_") + ".OrphanEvents." + theEvent2.EventName.Replace(".","_") + ".callback");

                bool remove = false;
                bool enqueue = false;
                MitaiLine line;

                // Once the line is known, the event is queued again so the listener thread handles
                // it in order, and the timer is retired.
                if (GetLineFromMonitor((int)theEvent2.MonitorHandle, out line))
                {
                    enqueue = true;
                    remove = true;
                }
                else
                {
                    diagnosticsService.UpdateCounterIncrement("RemoteSwitch." + SwitchConfigParams.SwitchIP.Replace(".", "_") + ".OrphanEvents." + theEvent2.EventName.Replace(".","_") + ".retry");

                    // The first failure records the time and later failures compare against it.
                    // Example: a first retry about 1 s after arrival leads to a discard on the
                    // first tick at or after about 21 s, roughly twenty ticks later.
                    if (reQueuedEvents.ContainsKey(theEvent2) == false)
                    {
                        reQueuedEvents.Add(theEvent2, DateTime.Now);
                    }
                    else
                    {
                        DateTime queuedDate = (DateTime)reQueuedEvents[theEvent2];
                        DateTime now = DateTime.Now;

                        //If this event was first re-queued 20 or more seconds ago, discard it.
                        if (queuedDate.AddSeconds(20) <= now)
                        {
                            diagnosticsService.UpdateCounterIncrement("RemoteSwitch." + SwitchConfigParams.SwitchIP.Replace(".", "_") + ".OrphanEvents." + theEvent2.EventName.Replace(".","_") + ".discarded");

                            remove = true;
                        }
                    }
                }

                if (enqueue)
                {
                    // The event goes back through HandleMiTaiEvent, which looks the line up again;
                    // the isAvailable and isLoggedOut checks apply there once more.
                    miTaiEventQueue.Enqueue(new MiTaiProxyEventArgs(MiTaiProxyEventArgs.EventCause.General, theEvent2));
                }

                // Removing the event from both tables lets a later equal event get a new timer;
                // unhooking and disposing releases this timer.
                if (remove)
                {
                    timerEvents.Remove(theEvent2);
                    reQueuedEvents.Remove(theEvent2);
                    eventTimer.Elapsed -= EventReEnqueueTimerElapsed;
                    eventTimer.Dispose();

                    // Balances the increment made when the timer was created, so the .timer
                    // counter follows the number of live orphan timers.
                    diagnosticsService.UpdateCounterDecrement("RemoteSwitch." + SwitchConfigParams.SwitchIP.Replace(".", "_") + ".OrphanEvents." + theEvent2.EventName.Replace(".","_") + ".timer");
                }
                else
                {
                    // Waits another 1000 ms before the next retry.
                    eventTimer.Start();
                }
            }
        }


        /// <summary>
        /// Lock-protected flag, read on each pass of the listener loop.
        /// </summary>
        private bool ListenForEvents
        {
            get
            {
                // Take lock before dealing with shared data.
                lock (syncObject)
                {
                    return listenForEvents;
                }
            }
            set
            {
                // Take lock before dealing with shared data.
                lock (syncObject)
                {
                    listenForEvents = value;
                }
            }
        }

        /// <summary>
        /// Listener thread body. Each dequeued item is the stop sentinel, a logout notice or a
        /// proxy event; an exception from one item is logged and the loop moves on to the next.
        /// </summary>
        private void ListenForMiTaiEvents()
        {
            // Read from the queue
            while (ListenForEvents)
            {
                try
                {
                    // Dequeue
                    object eventObject = miTaiEventQueue.Dequeue();
                    if ((eventObject is string) && ((string)eventObject == stopListeningEventName))
                    {
                        break;
                    }
                    else if (eventObject is DistributedEventArgs)
                    {
                        DistributedEventArgs logoutEvent = eventObject as DistributedEventArgs;

                        // Other distributed event types in the queue are ignored.
                        if (logoutEvent.Event is MiTaiLogoutEvent)
                        {
                            // Logout handling runs asynchronously, so the loop keeps draining the
                            // queue.
                            Events.FireAsync(new MiTaiLogoutEventHandler(HandleLoggedOutEvent), new object[] { logoutEvent.Event });
                        }
                    }
                    else
                    {
                        //cast as MiTaiProxyEventArgs
                        MiTaiProxyEventArgs e = eventObject as MiTaiProxyEventArgs;

                        if (e != null)
                        {
                            switch (e.Cause)
                            {
                                // Connection changes run asynchronously and do not depend on
                                // availability, so a re-established connection is handled even
                                // while isAvailable is false.
                                case MiTaiProxyEventArgs.EventCause.LostPBXConnection:
                                    Events.FireAsync(new MethodInvoker(HandleLostPbxConnection));
                                    break;
                                case MiTaiProxyEventArgs.EventCause.ReEstablishedPBXConnection:
                                    Events.FireAsync(new MethodInvoker(HandleReEstablishedPbxConnection));
                                    break;
                                default:
                                    {
                                        // General events are dropped, not delayed, while the PBX
                                        // is unavailable or the user is logged out.
                                        if (isAvailable && (isLoggedOut == false))
                                        {
                                            MiTaiEvent2 mte2 = e.InnerMiTaiEvent;

                                            if (mte2 != null)
                                            {
                                                HandleMiTaiEvent(mte2);
                                            }
                                        }
                                        break;
                                    }
                            }
                        }
                    }
                }
                catch(Exception exc)
                {
                    Log.LogException("RemoteSwitch:" + SwitchConfigParams.SwitchIP, exc);
                }
            }
        }

        private void LogVerbose(string msg)
        {
            if(verboseLogging.Enabled)
            {
                Log.LogInfo("RemoteSwitch:" + SwitchConfigParams.SwitchIP, msg);
            }
        }

        /// <summary>
        /// Delivers an event to the line registered for its monitor handle. An event with no
        /// matching line gets one retry timer; if an equal event already has one, the newcomer is
        /// dropped.
        /// </summary>
        private void HandleMiTaiEvent(MiTaiEvent2 mte2)
        {
            MitaiLine line;

            if (GetLineFromMonitor((int)mte2.MonitorHandle, out line))
            {
                // Enabled is checked here so MitaiLoggingUtil.EventToString runs only when verbose
                // logging is on.
                if (verboseLogging.Enabled)
                {
                    LogVerbose(MitaiLoggingUtil.EventToString(mte2, line.Extension));
                }

                line.HandleEvent(mte2);
            }
            else
            {
                //We couldn't find the line, so, if we can't find it in the timer hash then it is eithe rin limbo or is an
                //object whose EnableMonitor call has not returned yet. So lets create a timer and have it re-call us.
                if (timerEvents.ContainsKey(mte2) == false)
                {
                    if (verboseLogging.Enabled)
                    {
                        LogVerbose(MitaiLoggingUtil.EventToString(mte2, "UNKNOWN"));
                    }

                    diagnosticsService.UpdateCounterIncrement("RemoteSwitch." + SwitchConfigParams.SwitchIP.Replace(".", "_") + ".OrphanEvents." + mte2.EventName.Replace(".", "_") + ".timer");

                    EventTimer et = new EventTimer(mte2, EventReEnqueueTimerElapsed);
                    timerEvents.Add(mte2, et);

                    et.Start();
                }
            }
        }

        private void StartMiTaiEventThread()
        {
            // Must be set before Start; otherwise the thread's while condition is false on its
            // first check and the loop ends at once.
            ListenForEvents = true;
            miTaiEventThread.Start();
        }

        private void proxyClient_MiTaiLogoutReceived(object sender, DistributedEventArgs e)
        {
            miTaiEventQueue.Enqueue(e);
        }

        private void proxyClient_MiTaiProxyEventRecieved(object sender, MiTaiProxyEventArgs e)
        {
            miTaiEventQueue.Enqueue(e);
        }

        private void proxyClient_LostTelephonyConnection(object sender, EventArgs e)
        {
            HandleLostTelphonyConnection();
        }

        private void proxyClient_ReEstablisedTelephonyConnection(object sender, EventArgs e)
        {
            HandleReEstablishedTelephonyConnection();
        }

        private void UnSubscribeForEvents(Device device)
        {
            try
            {
                proxyClient.DistributedEventServiceClient.Unsubscribe(Globals.Events.GetStatusChangedEventNameLite(SwitchConfigParams.ResolvedSwitchIP, device.Extension));
            }
            catch (Exception e)
            {
                Log.LogError("RemoteSwitch:" + SwitchConfigParams.SwitchIP, "The following error occurred while unsubscribing for line events for device " + device.Extension + ":" + e.Message);
            }
        }



        /// <summary>
        /// Connected only with a proxy client whose Connected reports true.
        /// </summary>
        protected override bool IsConnected()
        {
            return proxyClient == null == false && proxyClient.Connected;
        }

        protected override void HandleLostPbxConnection()
        {
            // Clearing isAvailable first stops the listener from delivering line events.
            isAvailable = false;
            base.HandleLostPbxConnection();
        }

        protected override void HandleLoggedOut()
        {
            isLoggedOut = true;

            base.HandleLoggedOut();
        }

        protected override void HandleReEstablishedPbxConnection()
        {
            isAvailable = true;

            // While logged out, the base reconnect handling is skipped and only the availability
            // change is signalled.
            if (isLoggedOut == false)
            {
                base.HandleReEstablishedPbxConnection();
            }
            else
            {
                SignalSwitchAvailabilityChanged(new SwitchAvailabilityChangedEventArgs());
            }
        }

        /// <summary>
        /// Every caller passes new, empty args; this override fills in the current flags before the
        /// base raises them.
        /// </summary>
        protected override void SignalSwitchAvailabilityChanged(SwitchAvailabilityChangedEventArgs args)
        {
            args.isAvailable = isAvailable;
            args.isLoggedOut = isLoggedOut;

            base.SignalSwitchAvailabilityChanged(args);
        }

        private void ConfigureProxyClient(SwitchConfigParams switchParams)
        {
            // lock(this) serializes rebuilds from Configure and from a re-established connection.
            // The old client is shut down first so its handlers stop feeding the queue,
            // isAvailable takes the result of OpenPbxMonitor2, and errors are logged and rethrown.
            lock (this)
            {
                try
                {
                    ShutdownProxyClient();

                    proxyClient = new MiTaiProxyClient(switchParams.ResolvedSwitchIP, switchParams.TelephonyServerIP, switchParams.TelephonyServerPort, this);

                    proxyClient.LostTelephonyConnection += proxyClient_LostTelephonyConnection;
                    proxyClient.ReEstablisedTelephonyConnection += proxyClient_ReEstablisedTelephonyConnection;
                    proxyClient.MiTaiProxyEventRecieved += proxyClient_MiTaiProxyEventRecieved;
                    proxyClient.MiTaiLogoutReceived += proxyClient_MiTaiLogoutReceived;

                    //connect the telephony server
                    isAvailable = proxyClient.OpenPbxMonitor2(switchParams.ResolvedSwitchIP);

                    proxyClient.DistributedEventServiceClient.Subscribe(Globals.Events.GetPbxConnectedEventName(switchParams.ResolvedSwitchIP));
                    proxyClient.DistributedEventServiceClient.Subscribe(Globals.Events.GetPbxDisconnectedEventName(switchParams.ResolvedSwitchIP));
                }
                catch (Exception e)
                {
                    Log.LogError("RemoteSwitch:" + SwitchConfigParams.SwitchIP, "The following error occurred while configuring the RemoteTelephonySwitch " + switchParams.SwitchIP + ":" + e.Message);

                    throw;
                }
            }
        }

        /// <summary>
        /// Builds a new proxy client; if that throws, the exception leaves this method and nothing
        /// below runs.
        /// </summary>
        private void HandleReEstablishedTelephonyConnection()
        {
            //Configure Proxy Client
            ConfigureProxyClient(SwitchConfigParams);

            // Marks the switch available whatever OpenPbxMonitor2 returned inside
            // ConfigureProxyClient.
            isAvailable = true;

            if (isLoggedOut == false)
            {
                // RestartSoftphone logs in again through ReserveSoftphoneForUserOnComputer before
                // the monitors restart.
                RestartSoftphone();
                RestartMonitors();
            }

            if (IsConnected())
            {
                SignalSwitchAvailabilityChanged(new SwitchAvailabilityChangedEventArgs());
            }
        }

        private void HandleLostTelphonyConnection()
        {
            isAvailable = false;

            //Update clients
            SignalSwitchAvailabilityChanged(new SwitchAvailabilityChangedEventArgs());

            StopCallsAndSoftphone();
        }

        private void HandleLoggedOutEvent(MiTaiLogoutEvent e)
        {
            // A logout notice that names this switch's own login and computer is ignored. A
            // mismatch in either name (ordinal, case-sensitive comparison) drops the logout
            // subscription and moves the switch to the logged-out state.
            if (string.Equals(e.ClientComputerName, computerName) == false ||
                string.Equals(e.ClientLoginName, loginName) == false)
            {
                try
                {
                    proxyClient.DistributedEventServiceClient.Unsubscribe(Globals.Events.GetLogoutEventName(loginName));
                }
                catch (Exception exception)
                {
                    Log.LogError("RemoteSwitch:" + SwitchConfigParams.SwitchIP, "The following error occurred while unsubscribing for logout event " + loginName + ":" + exception.Message);
                }

                HandleLoggedOut();
            }
        }

        /// <summary>
        /// Stores the names, subscribes to the login's logout event and logs in through the proxy;
        /// isLoggedOut is cleared only if all of that succeeds. On failure the error is logged, and
        /// the base reservation still runs.
        /// </summary>
        public override void ReserveSoftphoneForUserOnComputer(string softExt, string userName, string computerName)
        {
            try
            {
                if (loginName != userName)
                {
                    loginName = userName;
                }

                if (this.computerName != computerName)
                {
                    this.computerName = computerName;
                }

                proxyClient.DistributedEventServiceClient.Subscribe(Globals.Events.GetLogoutEventName(loginName));
                proxyClient.Login(loginName, this.computerName, ResolvedIP, softExt);

                isLoggedOut = false;
            }
            catch (Exception e)
            {
                Log.LogError("RemoteSwitch:" + SwitchConfigParams.SwitchIP, "The following error occurred while reserving softphone with extension " + softExt + ":" + e.Message);
            }

            base.ReserveSoftphoneForUserOnComputer(softExt, userName, computerName);
        }

        public override void RegainSoftphone()
        {
            // Regains the softphone only when the PBX is reachable and this switch is logged out;
            // otherwise does nothing.
            if (isAvailable && isLoggedOut)
            {
                base.RegainSoftphone();
            }
        }

        protected override void RestartSoftphone()
        {
            // Reserves again with the stored login and computer names, so the proxy login is
            // renewed before the base restart; without a softphone nothing happens.
            if (SoftPhone != null)
            {
                ReserveSoftphoneForUserOnComputer(SoftPhone.Extension, loginName, computerName);

                base.RestartSoftphone();
            }
        }
    }
}

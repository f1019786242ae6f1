/*
 * Watches the telephony switch and the in-service state of the phone lines, and moves the
 * application between online and offline modes through the offline service, with a warning or info
 * message box. Initialize looks up the prerequisite services. If the switch is available, it
 * subscribes to switch availability and line events and creates a one-shot three-second timer;
 * otherwise it unconfigures the switch's devices and goes offline. A line going out of service
 * starts the timer, and the offline switch happens only if no in-service event disarms it first.
 * Line and timer handlers share state under lock(this), and every mode change runs on
 * App.MainUIThread.
 */
using System;
using System.Reflection;
using System.Windows.Forms;

using SyriFen.Controls;
using SyriFen.Framework;
using SyriFen.BootStrapper;
using SyriFen.Telephony;

namespace SyriFen.YA3
{
    /// <summary>
    /// Booted as a service after the three named prerequisites, which Initialize fetches from the
    /// service registry.
    /// </summary>
    [Bootable(BootableType.Service)]
    [Prerequisite("SyriFen.YA3.AppSettingsService")]
    [Prerequisite("SyriFen.Framework.OfflineService")]
    [Prerequisite("SyriFen.Telephony.TelephonyControllerService")]
    public class TelephonyAvailabilityMonitor : StandardService, IBootable
    {
        /// <summary>
        /// Created lazily by the Instance getter; the private constructor leaves that getter as the
        /// only way to obtain one.
        /// </summary>
        private static TelephonyAvailabilityMonitor instance = null;

        /// <summary>
        /// The box this monitor last showed; it is closed and replaced under a lock on
        /// typeof(MessageBoxForm), so the monitor has at most one on screen.
        /// </summary>
        private MessageBoxForm messageBox;

        private OfflineService offlineService;
        private AppSettingsService appSettingsService;

        private ITelephonyService telephonyService;

        /// <summary>
        /// Set when the timer fires, or when Initialize finds a line not in service; a later
        /// in-service line event switches back online only while this is true.
        /// </summary>
        private bool isOutOfService = false;
        private System.Timers.Timer outOfServiceTimer;
        /// <summary>
        /// Kept apart from the timer's Enabled state so that an Elapsed callback already running on
        /// a pool thread sees the cancel under lock(this) and does nothing.
        /// </summary>
        private bool outOfServiceTimerArmed = false;



        private TelephonyAvailabilityMonitor()
        {

        }

        /// <summary>
        /// Called only from OnLineServiceChanged while it holds lock(this); the armed flag is set
        /// before the timer can fire.
        /// </summary>
        private void StartOutOfServerTimer()
        {
            outOfServiceTimerArmed = true;
            outOfServiceTimer.Enabled = true;
            outOfServiceTimer.Start();
        }

        private void KillOutOfServiceTimer()
        {
            outOfServiceTimerArmed = false;
            outOfServiceTimer.Stop();
            outOfServiceTimer.Enabled = false;
        }

        /// <summary>
        /// Runs on a pool thread. The finally restarts the timer while it stays armed, so a line
        /// that stays down re-queues OnLineOutOfService every three seconds; SwitchToOfflineMode
        /// then shows no new box, because the state is unchanged.
        /// </summary>
        private void outOfServiceTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            try
            {
                outOfServiceTimer.Stop();

                lock (this)
                {
                    if (!outOfServiceTimerArmed)
                    {
                        return;
                    }

                    isOutOfService = true;

                    App.MainUIThread.Execute(new MethodInvoker(OnLineOutOfService));
                }
            }
            finally
            {
                lock (this)
                {
                    if (outOfServiceTimerArmed)
                    {
                        outOfServiceTimer.Start();
                    }
                }
            }
        }

        /// <summary>
        /// Debounces line outages. For example, a line drops at 0 s and the timer starts; if it
        /// returns at 1 s the timer is killed and nothing changes; if it stays down, offline mode
        /// follows at 3 s. AppState 4 ignores all line events.
        /// </summary>
        private void OnLineServiceChanged(object sender, EventArgs e)
        {
            lock (this)
            {
                if (offlineService.AppState == 4)
                {
                    return;
                }

                IMitaiLine mitaiLine = (IMitaiLine)sender;

                if (mitaiLine.State != MitaiLineState.OutOfService)
                {
                    if (isOutOfService)
                    {
                        isOutOfService = false;
                        App.MainUIThread.Execute(new MethodInvoker(OnLineInService));
                    }

                    KillOutOfServiceTimer();

                    return;
                }

                // A further out-of-service event during a pending countdown does not restart the
                // three seconds.
                if (outOfServiceTimer.Enabled)
                {
                    return;
                }

                isOutOfService = false;

                StartOutOfServerTimer();
            }
        }

        private void OnLineInService()
        {
            SwitchToOnlineMode("switchingtoinservicemode");
        }

        private void OnLineOutOfService()
        {
            SwitchToOfflineMode("switchingtooutofservicemode", 2);
        }

        /// <summary>
        /// Four cases on the logged-out and available flags. Not logged out and available
        /// reconnects and re-registers line events. Not logged out and unavailable is a lost
        /// connection and drops line events. Logged out and available uses state 3, keeping line
        /// events when AppState is 5. Logged out and unavailable is a lost connection with line
        /// events left alone. No lock(this) is taken here.
        /// </summary>
        private void OnSwitchAvailabilityChanged(object sender, SwitchAvailabilityChangedEventArgs e)
        {
            if (offlineService.AppState == 4)
            {
                return;
            }

            if (!e.isLoggedOut)
            {
                if (e.isAvailable)
                {
                    App.MainUIThread.Execute(new MethodInvoker(OnTelephonyServiceReconnect));

                    RegisterLineEvents();

                    return;
                }

                App.MainUIThread.Execute(new MethodInvoker(OnTelephonyServiceConnectionLost));

                UnregisterLineEvents();

                return;
            }

            if (e.isAvailable)
            {
                if (offlineService.AppState == 5)
                {
                    App.MainUIThread.Execute(new MethodInvoker(OnTelephonyServiceReconnectAndLoggedOut));

                    return;
                }

                App.MainUIThread.Execute(new MethodInvoker(OnTelephonyServiceLoggedOut));

                UnregisterLineEvents();

                return;
            }

            App.MainUIThread.Execute(new MethodInvoker(OnTelephonyServiceConnectionLost));
        }

        private void OnTelephonyServiceReconnectAndLoggedOut()
        {
            SwitchToOfflineMode("switchingbacktologgedout", 3);
        }

        private void OnTelephonyServiceLoggedOut()
        {
            SwitchToOfflineMode("switchingtologgedout", 3);
        }

        /// <summary>
        /// State 0 moves to 1 and any other state moves to 5; for example, a connection lost while
        /// in state 3 leads to state 5.
        /// </summary>
        private void OnTelephonyServiceConnectionLost()
        {
            int currentState = offlineService.AppState;

            int nextState = 0;

            if (currentState == 0)
            {
                nextState = 1;
            }
            else
            {
                nextState = 5;
            }

            SwitchToOfflineMode("switchingtoofflinemode", nextState);
        }

        private void OnTelephonyServiceReconnect()
        {
            SwitchToOnlineMode("switchingtoonlinemode");
        }

        /// <summary>
        /// Reads the offline flag and state before SetOffline so it can tell whether anything
        /// changed. The offline request is always applied, but no box is shown when the state was
        /// already offline and unchanged, or when DefaultDevice is 0 for any target other than 3.
        /// </summary>
        private void SwitchToOfflineMode(string resxMessageName, int nextAppState)
        {
            bool wasOffline = offlineService.GetOffline();
            int currentAppState = offlineService.AppState;

            offlineService.SetOffline("TelephonyAvailability", true, false, nextAppState);

            lock (typeof(MessageBoxForm))
            {
                if (wasOffline && currentAppState == nextAppState)
                {
                    return;
                }

                if (appSettingsService.DefaultDevice == 0 && nextAppState != 3)
                {
                    return;
                }

                // Closing and disposing the previous box before showing the next keeps a single
                // message from this monitor on screen.
                if (messageBox != null)
                {
                    messageBox.Close();
                    messageBox.Dispose();
                    messageBox = null;
                }

                messageBox = MessageHelper.ShowMessage("warninglowercase", "warninguppercase", resxMessageName, null, ResourceHelper.GetResourceManager());
            }
        }

        /// <summary>
        /// Clears only the "TelephonyAvailability" offline request. GetOffline is read afterwards,
        /// so if the application still reports offline, no box is touched. Coming from state 3, an
        /// old box is closed but no info message is shown.
        /// </summary>
        private void SwitchToOnlineMode(string resxMessageName)
        {
            int currentAppState = offlineService.AppState;

            offlineService.SetOffline("TelephonyAvailability", false, false, 0);

            lock (typeof(MessageBoxForm))
            {
                bool isOffline = offlineService.GetOffline();

                if (isOffline || appSettingsService.DefaultDevice == 0)
                {
                    return;
                }

                if (messageBox != null)
                {
                    messageBox.Close();
                    messageBox.Dispose();
                    messageBox = null;
                }

                if (currentAppState != 3)
                {
                    messageBox = MessageHelper.ShowMessage("infolowercase", "infolowercase", resxMessageName, null, ResourceHelper.GetResourceManager(), 300000);
                }
            }
        }

        public static TelephonyAvailabilityMonitor Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new TelephonyAvailabilityMonitor();
                }

                return instance;
            }
        }

        #region IBootable Members

        string IBootable.ID
        {
            get { return "TelephonyAvailabilityMonitor"; }
        }

        /// <summary>
        /// Returns at once if already started. In the unavailable branch no events are wired and no
        /// timer is created, which is why Shutdown checks the timer for null.
        /// </summary>
        void IBootable.Initialize()
        {
            if (started)
            {
                return;
            }

            offlineService = (OfflineService)App.ServiceRegistry.Lookup(typeof(OfflineService).FullName);
            telephonyService = (ITelephonyService)App.ServiceRegistry.Lookup(typeof(TelephonyService).FullName);
            appSettingsService = (AppSettingsService)App.ServiceRegistry.Lookup(typeof(AppSettingsService).FullName);

            ISwitch nhSwitch = telephonyService.GetSwitch(appSettingsService.SwitchIP);

            if (!nhSwitch.IsAvailable)
            {
                IDevice[] devs = nhSwitch.GetDevices();

                System.Collections.ArrayList list = new System.Collections.ArrayList();

                // Each device is cast to IPhone so its extension can be collected for
                // UnConfigureDevices.
                foreach (IDevice dev in devs)
                {
                    list.Add(((IPhone)dev).Extension);
                }

                nhSwitch.UnConfigureDevices((string[])list.ToArray(typeof(string)));

                offlineService.SetOffline("TelephonyAvailability", true, false);
            }
            else
            {
                nhSwitch.SwitchAvailabilityChanged += new SwitchAvailabilityChangedHandler(OnSwitchAvailabilityChanged);

                RegisterLineEvents();

                IMitaiLine[] mitaiLines = ((Phone<MitaiLine>)(Device)nhSwitch.GetDevice(appSettingsService.DefaultExtension)).GetLines();

                // Scans the lines of the default extension's device; any line not in service
                // presets isOutOfService, so its return to service triggers the online switch.
                foreach (IMitaiLine mitaiLine in mitaiLines)
                {
                    if (!mitaiLine.IsInService)
                    {
                        isOutOfService = true;
                        break;
                    }
                }

                // AutoReset is false, so each expiry fires once; repeats come only from the
                // restart in the Elapsed handler's finally.
                outOfServiceTimer = new System.Timers.Timer(3000);
                outOfServiceTimer.AutoReset = false;
                outOfServiceTimer.Elapsed += new System.Timers.ElapsedEventHandler(outOfServiceTimer_Elapsed);

                ((Phone<MitaiLine>)YAApplication.Phone).LinesChanged += new EventHandler<LinesChangedEventArgs<MitaiLine>>(OnPhoneLinesChanged);
            }

            started = true;
        }

        /// <summary>
        /// Detaches from the replaced lines so they stop reporting, then attaches to the phone's
        /// current lines.
        /// </summary>
        void OnPhoneLinesChanged(object sender, LinesChangedEventArgs<MitaiLine> e)
        {
            foreach (IMitaiLine line in e.OldLines)
            {
                line.InServiceChanged -= new EventHandler(OnLineServiceChanged);
            }

            RegisterLineEvents();
        }

        /// <summary>
        /// Reverses Initialize; removing the newly built delegates works because delegates compare
        /// by target and method.
        /// </summary>
        void IBootable.Shutdown()
        {
            if (!started)
            {
                return;
            }

            ((Phone<MitaiLine>)YAApplication.Phone).LinesChanged -= new EventHandler<LinesChangedEventArgs<MitaiLine>>(OnPhoneLinesChanged);

            ISwitch nhSwitch = telephonyService.GetSwitch(appSettingsService.SwitchIP);

            nhSwitch.SwitchAvailabilityChanged -= new SwitchAvailabilityChangedHandler(OnSwitchAvailabilityChanged);

            // Disarming before detaching Elapsed means a callback already in progress sees the
            // flag cleared and does not restart the timer.
            if (outOfServiceTimer != null)
            {
                KillOutOfServiceTimer();

                outOfServiceTimer.Elapsed -= new System.Timers.ElapsedEventHandler(outOfServiceTimer_Elapsed);
                outOfServiceTimer.Dispose();
            }

            UnregisterLineEvents();

            started = false;
        }

        /// <summary>
        /// Attaches to whatever lines YAApplication.Phone holds now; it is also called after
        /// reconnects and line replacement.
        /// </summary>
        private void RegisterLineEvents()
        {
            foreach (IMitaiLine line in ((Phone<MitaiLine>)YAApplication.Phone).GetLines())
            {
                line.InServiceChanged += new EventHandler(OnLineServiceChanged);
            }
        }

        private void UnregisterLineEvents()
        {
            foreach (IMitaiLine line in ((Phone<MitaiLine>)YAApplication.Phone).GetLines())
            {
                line.InServiceChanged -= new EventHandler(OnLineServiceChanged);
            }
        }
        #endregion
    }
}

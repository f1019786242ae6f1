/*
 * Turns telephony call events into on-screen communication windows and dial tones. Each new call
 * gets status and outpulse handlers; status changes are moved to the main UI thread, where
 * ProcessCall uses the status and the screen-pop settings to run the registered
 * "ShowCommunicationWindow" or "ActivateCommunicationWindow" action, and unhooks the call on a
 * plain or busy disconnect. Windows are kept in a dictionary keyed by call and are reused from a
 * pool that refills when a window's session ends. Dialed digits are queued for a background thread
 * that plays one tone file per digit; an empty string on that queue stops it. Going offline
 * detaches the windows of active calls, and coming back online hides detached windows that are
 * still open.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using System.Windows.Forms;
using SyriFen.Application;
using SyriFen.Controls;
using SyriFen.Framework;
using SyriFen.Library;
using SyriFen.ElderixSoftphone;
using SyriFen.Telephony;
using SyriFen.Telephony.Management;
using App = SyriFen.Framework.App;


namespace SyriFen.YA3.CommunicationWindow
{
	/// <summary>
	/// Handles the registering of actions and the creation and interaction with existing CommunicationWindow objects.
	/// </summary>
	public class CommunicationWindowController : ICallHandler
	{

        /// <summary>
        /// Initialize runs here, so the action, settings and offline services must already be
        /// registered; offlineService is dereferenced at once, so a failed lookup throws during
        /// construction.
        /// </summary>
        public CommunicationWindowController()
		{
			Initialize();
		}

		/// <summary>
		/// These subscriptions stay in place until ProcessCall sees a Disconnected status whose
		/// detail is NONE or BUSY.
		/// </summary>
		public void OnNewCall(ICall call)
		{
            call.StatusChanged += OnLineStatusChanged;
            call.OutpulsingDigits += OnLineOutpulseDigits;
		}

		public bool DefaultPhoneOnly
		{
			get { return true; }
		}

        /// <summary>
        /// Initialize the CommunicationWindowController. Registers actions for the ActionList service.
        /// This function is called by the constructor.
        /// </summary>
		public void Initialize()
		{
            // Services are looked up by full type name and cast directly.
            actionListSvc = (ActionListService)App.ServiceRegistry.Lookup(typeof(ActionListService).FullName);
            appSettings = (AppSettingsService)App.ServiceRegistry.Lookup(typeof(AppSettingsService).FullName);
            offlineService = (OfflineService)App.ServiceRegistry.Lookup(typeof(OfflineService).FullName);
            offlineService.Change += OnOfflineServiceChanged;
		    // Read once, so a later change of default device does not change screen-pop decisions,
		    // although the tone thread re-reads DefaultDevice for every tone.
		    usingSoftphone = appSettings.DefaultDevice == DeviceType.SoftPhone;
		    activeDevice = YAApplication.Phone;
            windows = new Dictionary<ICall, CommunicationWindow>();

			// Register Actions
            actionListSvc.RegisterAction("ShowCommunicationWindow", ShowCommunicationWindowActionHandler, App.MainUIThread.SynchronizingObject);
			actionListSvc.RegisterAction("ActivateCommunicationWindow", ActivateCommunicationWindowActionHandler, App.MainUIThread.SynchronizingObject);

		    // The icon table has to exist before any window is shown, because
		    // ShowCommunicationWindowActionHandler gives the same table to every window.
		    LoadStatusIcons();

		    // The queue is created before the thread starts because the thread dequeues as soon as
		    // it runs; IsBackground keeps it from holding the process open.
		    toneDigitQueue = new SharedQueue();
            playSoundThread = new Thread(playSoundThreadFn){IsBackground = true};
		    playSoundThread.Start();
		}

		/// <summary>
		/// Shuts down the CommunicationWindowController closing all CommunicationWindows and un-registering its actions for the ActionList Service.
		/// </summary>
		public void Shutdown()
		{
            // Unregister Actions
			actionListSvc.UnregisterAction("ShowCommunicationWindow");
			actionListSvc.UnregisterAction("ActivateCommunicationWindow");
                        
            // The values are copied first because Close raises Closing, and CommWindowClosing then
            // removes entries from windows while the loop runs.
            CommunicationWindow[] tempList = new CommunicationWindow[windows.Count];
            windows.Values.CopyTo(tempList, 0);
            for (int i = 0; i < tempList.Length; i++)
                tempList[i].Close();

		    // Detached windows are only hidden here and not closed.
		    foreach (CommunicationWindow commWindow in activeDetachedWindows)
		    {
		        if (commWindow != null)
		            commWindow.Hide();
		    }
            
            offlineService.Change -= OnOfflineServiceChanged;
            
            //stop ringing sound
            toneDigitQueue.Clear();
            // Pending digits are dropped and the empty string makes the playback loop return when
            // it dequeues it; Join waits at most one second for that.
            toneDigitQueue.Enqueue(string.Empty);
            playSoundThread.Join(1000);

            // If the thread is still running, for example while a tone plays, it is aborted; its
            // handler calls ResetAbort and breaks out, and the final Join waits for it to end.
            if (playSoundThread != null && playSoundThread.IsAlive)
            {
                playSoundThread.Abort();
                playSoundThread.Join();
            }
		}

		#region Internal Functions

        /// <summary>
        /// Loads the images that correspond to each phone status.
        /// </summary>
        private void LoadStatusIcons()
        {
            // Keyed by LineStatus; statuses that are not added, such as Dialtone, have no entry,
            // and a Hashtable lookup for them returns null.
            statusIcons = new Hashtable();
            System.Reflection.Assembly asm = System.Reflection.Assembly.GetExecutingAssembly();
            // Each image is a manifest resource of this assembly, and most images are shared by
            // two statuses.
            var ringingIcon = Gfx.LoadImage(asm, "SyriFen.YA3.Resources.icon_ringing.gif");
            statusIcons.Add(LineStatus.Offering, ringingIcon);
            statusIcons.Add(LineStatus.Ringback, ringingIcon);

            var onHoldIcon = Gfx.LoadImage(asm, "SyriFen.YA3.Resources.icon_onhold.gif");
            statusIcons.Add(LineStatus.ConversationHold, onHoldIcon);
            statusIcons.Add(LineStatus.HoldLine, onHoldIcon);

            var talkingIcon = Gfx.LoadImage(asm, "SyriFen.YA3.Resources.icon_talking.gif");
            statusIcons.Add(LineStatus.Connected, talkingIcon);
            statusIcons.Add(LineStatus.Conferenced, talkingIcon);

            var offhook = Gfx.LoadImage(asm, "SyriFen.YA3.Resources.icon_offhook.gif");
            statusIcons.Add(LineStatus.Disconnected, offhook);
        }

	    /// <summary>
	    /// Event handler that is invoked when a call's status is changed. Performs dispatching and exception handling.
	    /// </summary>
	    /// <param name="sender">Call instance that had it's status change</param>
	    /// <param name="args">StatusChangeEventArgs object containing additional call information</param>
	    private void OnLineStatusChanged(object sender, StatusChangeEventArgs args)
		{
			// Exceptions are logged here instead of going back to the telephony code that raised
			// the event.
			try
			{
				var call = sender as ICall;
				if (call == null)
					return;
			    // The call and args are passed to ProcessCall on the main UI thread using the
			    // ProcessCallDelegate signature.
			    App.MainUIThread.Execute(new ProcessCallDelegate(ProcessCall), call, args);
			}
			catch (Exception e)
			{
				Log.LogError("CommunicationWindowController", "Error processing call status change", e);
			}
		}

		/// <summary>
		/// This delegate signature is used to process a call status change on the main UI thread.
		/// </summary>
		/// <param name="call">Instance of the call</param>
		/// <param name="args">StatusChangeEventArgs containing additional call information</param>
		private delegate void ProcessCallDelegate(ICall call, StatusChangeEventArgs args);

        /// <summary>
        /// Processes a call status change.
        /// It is assumed that this function is invoked from the main UI thread.
        /// </summary>
        /// <param name="call">Instance of the call</param>
        /// <param name="args">StatusChangeEventArgs containing additional call information for the call.</param>
	    private void ProcessCall(ICall call, StatusChangeEventArgs args)
		{
			try
			{
				// if this call has no call window yet, create one (if the configuration allows)
                lock (this)
                {			                        
			        // Both tests must pass: the status must be one that shows a window, and the
			        // call origin and settings must allow it. The offline return cannot skip the
			        // disconnect cleanup below, because a Disconnected status only gets this far
			        // when its detail is neither NONE nor BUSY.
			        if (ShouldShowCommWindowFromStatus(args) && ShouldShowCommWindowFromOtherStuff(call, args))
			        {
			            if(offlineService.GetOffline())
			                return;

			            CommunicationWindow commWin;
			            // A call that already has a window is only brought forward; otherwise the
			            // new status goes along as the second action argument.
			            if (windows.TryGetValue(call, out commWin))
			            {
			                actionListSvc.ExecuteAction("ActivateCommunicationWindow", this, call);
			            }
			            else
			            {   
			                actionListSvc.ExecuteAction("ShowCommunicationWindow", this, call, args.Status);
			            }
			        }

			        // Disconnect typically corresponds to line going back on hook.
			        if (args.Status == LineStatus.Disconnected)
			        {
			            // Only NONE and BUSY end tracking; with any other detail the handlers and
			            // window stay, and ShouldShowCommWindowFromStatus shows a window for it.
			            if (args.StatusDetail == LineStatusDetail.NONE || args.StatusDetail == LineStatusDetail.BUSY)
			            {
			                call.StatusChanged -= OnLineStatusChanged;
			                call.OutpulsingDigits -= OnLineOutpulseDigits;

			                CommunicationWindow commWin;
			                if (windows.TryGetValue(call, out commWin))
			                {
			                    // The window is not closed here. It is unhooked from
			                    // CommWindowClosing and removed from windows, and its position is
			                    // saved if it was the last one.
			                    DeAssociateCommWindowFromCall(call, commWin);
			                }
			            }
			        }
                }
			}
			catch (Exception e)
			{
				Log.LogError("CommunicationWindowController", "Error processing call status=" + args.Status, e);
			}
		}

	    /// <summary>
	    /// Park calls use the outgoing-call setting, and Offered or Internal calls use the
	    /// incoming-call setting for the call's extension. A softphone default makes the result
	    /// true for those origins, and any other origin gives false.
	    /// </summary>
	    private bool ShouldShowCommWindowFromOtherStuff(ICall call, StatusChangeEventArgs args)
	    {        
            if (args.CallData.Origin == Origin.Park)
                return (appSettings.ScreenPopInfoTable[call.Extension].ComWindowOnOutgoingCall ||  usingSoftphone);
            // SyriFen.Telephony marks a call received from another extension Internal, a recalled one Offered.
            if (args.CallData.Origin == Origin.Offered || args.CallData.Origin == Origin.Internal)
                return (appSettings.ScreenPopInfoTable[call.Extension].ComWindowOnIncomingCall || usingSoftphone); 
	        return false;
        }

	    /// <summary>
	    /// &amp;&amp; binds tighter than ||, so the disconnect test is one group: Disconnected with
	    /// BUSY gives false, and Disconnected with any other detail except NONE gives true.
	    /// Ringback and HoldLine never show a window.
	    /// </summary>
	    private static bool ShouldShowCommWindowFromStatus(StatusChangeEventArgs args)
	    {
	        return args.Status == LineStatus.Connected || args.Status == LineStatus.Offering ||
                   args.Status == LineStatus.ConversationHold || args.Status == LineStatus.Dialtone ||
                   args.Status == LineStatus.Conferenced ||
                   args.Status == LineStatus.Disconnected &&
                   args.StatusDetail != LineStatusDetail.NONE && args.StatusDetail != LineStatusDetail.BUSY;
	    }

		/// <summary>
		/// The sound root is read once when the thread starts. Each tone name t plays soundFileRoot
		/// + "tone" + t + ".wav", so a queued "10" for '*' plays tone10.wav; the 200 ms sleep
		/// spaces consecutive digits.
		/// </summary>
		private void playSoundThreadFn()
		{
            var soundFileRoot = appSettings.SoundRoot;
			var iSound = SoundFactory.SoundInstance;
            //get instance of app settings to (for some reason) insure proper instance for the thread
            if (appSettings == null)
                appSettings = (AppSettingsService) App.ServiceRegistry.Lookup(typeof (AppSettingsService).FullName);
		    
		    try
            {
                while (true)
                {
				    try
				    {
				        // A null or empty item ends the thread, which is why Shutdown enqueues
				        // string.Empty.
				        var strTone = toneDigitQueue.Dequeue() as string;
				        if (strTone != null && strTone.Length > 0)
				        {
                            try
                            {
                                // The softphone sends the tone to the Phone sound device through
                                // WavePlaySound; other devices use PlaySound.
                                if (appSettings.DefaultDevice == DeviceType.SoftPhone)
                                    iSound.WavePlaySound(SoundDevice.Phone, soundFileRoot + "tone" + strTone + ".wav", false);
                                else
                                    iSound.PlaySound(soundFileRoot + "tone" + strTone + ".wav", false);
                                Thread.Sleep(200);
                            }
				            catch(Exception ex)
				            {
                                // A tone that fails is logged, and the loop goes on to the next
                                // digit.
                                Log.LogError("CommunicationWindowController", ex.Message, ex);
				            }
				        }
				        else
				        {
				            //no digits provided... quit
				            return;
				        }
				    }
				    catch (ThreadAbortException)
				    {
				        Log.LogMsg("CommunicationWindowController", "Play tone thread is being aborted");
				        // ResetAbort stops the abort from being raised again, so break can leave
				        // the loop and the finally block can log the end.
				        Thread.ResetAbort();
				        break;
				    }
				    catch (Exception ex)
				    {
				        // Any other failure outside tone playback ends the thread.
				        Log.LogError("CommunicationWindowController", ex.Message, ex);
				        break;
				    }
                }
		    }
		    finally
		    {
                Log.LogMsg("CommunicationWindowController", "Play tone thread is being terminated");
		    }
		}

        /// <summary>
        /// Runs under the controller lock. '*' maps to "10", '#' to "11" and every other character
        /// to itself, so "12#" queues "1", "2", "11". Aborted clears the shared queue, which also
        /// drops tones still waiting from other calls.
        /// </summary>
        private void OnLineOutpulseDigits(object sender, OutpulseDigitsEventArgs args)
        {
            lock(this)
            {
                // Null or empty digits while outpulsing do nothing, and states other than
                // Outpulsing and Aborted neither queue nor clear.
                if(args.CurrentState == OutpulseState.Outpulsing && args.Digits != null && args.Digits.Length > 0)
                {
                    // play the sound for each digit in the string.
                    for (var digitsIndex = 0; digitsIndex < args.Digits.Length; digitsIndex++) 
                    {
                        string toneToPlay;
                        if (args.Digits[digitsIndex] == '*')
                            toneToPlay = "10";
                        else if (args.Digits[digitsIndex] == '#')
                            toneToPlay = "11";
                        else
                            toneToPlay = args.Digits[digitsIndex].ToString();

                        toneDigitQueue.Enqueue(toneToPlay);
                    }
                }
                else if (args.CurrentState == OutpulseState.Aborted)
			    {
			        toneDigitQueue.Clear();
			    }
            }
        }
		#endregion

		#region Instance Data

	    /// <summary>
	    /// CommunicationWindow Object Pool
	    /// </summary>
	    private Queue<CommunicationWindow> commWindowPool = new Queue<CommunicationWindow>();

        /// <summary>
        /// Alias to allow access to ActionListService object.
        /// </summary>
        private ActionListService actionListSvc;

        /// <summary>
        /// Alias to allow access to AppSettingsService object.
        /// </summary>
        private AppSettingsService appSettings;

        /// <summary>
        /// Alias to allow access to OfflineService object.
        /// </summary>
        private OfflineService offlineService;

	    /// <summary>
	    /// Started in Initialize and stopped in Shutdown.
	    /// </summary>
	    private Thread playSoundThread;
	    /// <summary>
	    /// Holds tone names as strings; string.Empty is the stop signal.
	    /// </summary>
	    private SharedQueue toneDigitQueue;

        /// <summary>
        /// A hashtable that maps each call status to the icon representing it
        /// </summary>
	    private Hashtable statusIcons;

	    /// <summary>
	    /// A dictionary of CommunicationWindow's. Each CommunicationWindow corresponds to a unique ICall.
	    /// </summary>
	    private Dictionary<ICall, CommunicationWindow> windows;

		/// <summary>
		/// True when the default device is the softphone
		/// </summary>
		private bool usingSoftphone;

        /// <summary>
        /// A reference to the active device used to make and receive calls.
        /// </summary>
        private Device activeDevice;

		#endregion

        /// <summary>
        /// Creates a new CommunicationWindow or returns an existing window ready for attach and show.
        /// </summary>
        private CommunicationWindow GetWindow()
        {
            // Pooled windows are reused first in, first out. Every window handed out subscribes to
            // SessionEnded, so it goes back to the pool when its session ends.
            lock (this)
            {
                CommunicationWindow cw = null;

                if (commWindowPool.Count == 0)
                {
                    cw = new CommunicationWindow();
                }
                else
                {
                    cw = commWindowPool.Dequeue();
                }

                cw.SessionEnded += OnWindowSessionEnded;

                return cw;
            }
        }

        private void OnWindowSessionEnded(object sender, EventArgs e)
        {
            lock (this)
            {
                // Unsubscribing before the window is pooled keeps GetWindow's next subscription
                // from doubling the handler.
                CommunicationWindow window = (CommunicationWindow) sender;
                window.SessionEnded -= OnWindowSessionEnded;
                commWindowPool.Enqueue(window);
            }
        }

        #region Action Handlers

        /// <summary>
        /// Holds windows taken out of windows while offline because an annotation was open; each
        /// entry is removed when its window closes.
        /// </summary>
        private readonly List<CommunicationWindow> activeDetachedWindows = new List<CommunicationWindow>();

        #region Show Communication Window Action Handler

        /// <summary>
        /// args[0] is the call and the optional args[1] is the LineStatus from ProcessCall. Without
        /// args[1] the status comes from CallData, or is Disconnected if CallData is null.
        /// </summary>
        private void ShowCommunicationWindowActionHandler(Object initiator, params Object[] args)
        {
            // invoked by actionList service
            lock (this)
            {
                ICall call = (ICall) args[0];
                LineStatus status = LineStatus.Disconnected;

                if (args.Length == 2)
                    status = (LineStatus)args[1];
                else if (call.CallData != null)
                    status = call.CallData.Status;


                if (call != null)
                {
                    CommunicationWindow window;
                    if (!windows.TryGetValue(call, out window))
                    {
                        window = GetWindow();
                        window.StatusIcons = statusIcons;
                        window.AttachToLine(call, activeDevice, status);

                        window.Closing += CommWindowClosing;

                        // New windows cascade 20 pixels from the most recent call's window, so a
                        // latest window at (100, 50) places the new one at (120, 70). The first
                        // window uses the saved location and width.
                        if (windows.Count > 0)
                        {      
                            var latestWindow = GetLatestCallWindow();
                            window.StartPosition = FormStartPosition.Manual;
                            window.Location = new System.Drawing.Point(20 + latestWindow.Location.X, 20 + latestWindow.Location.Y);
                        }
                        else
                        {
                            window.Location = Properties.Settings.Default.CommWindowLastLocation;
					        window.Width = Properties.Settings.Default.CommWindowWidth;
                        }
                        // The window is added after placement, so GetLatestCallWindow never picks
                        // the window being placed.
                        windows.Add(call, window);
                    }

					// The window is made TopMost briefly so Show and Activate bring it in front,
					// then the earlier setting is restored.
					bool topMost = ((Form)window).TopMost;
					((Form)window).TopMost = true;
                    window.Show();

                    if (window.WindowState == FormWindowState.Minimized)
                        ((Form)window).WindowState = FormWindowState.Normal;
                    ((Form)window).Activate();
					((Form)window).TopMost = topMost;

                    Gfx.ForceLocationOnScreen(window, window.Width, window.Height);
                }
            }
        }
                
        /// <summary>
        /// Location and width are saved only when this is the last window in the dictionary, so the
        /// next first window reopens there. While the app shuts down the count is already 0.
        /// </summary>
        private void DeAssociateCommWindowFromCall(ICall call, CommunicationWindow window)
        {
            lock (this)
            {
                window.Closing -= CommWindowClosing;

                if (windows.Count == 1)
				{
                    // note: in app shutdown, windows.Count == 0
					Properties.Settings.Default.CommWindowLastLocation = 
						((Form)window).Location;
					Properties.Settings.Default.CommWindowWidth =
						window.Width;
					Properties.Settings.Default.Save();
				}
                windows.Remove(call);
            }
        }

        /// <summary>
        /// Closing a window that is linked to a call unlinks it; a window whose Call is null is
        /// left alone.
        /// </summary>
        private void CommWindowClosing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            var commWindow = (CommunicationWindow) sender;
            var call = commWindow.Call;
            if (call != null)
            {
                DeAssociateCommWindowFromCall(call, commWindow);
            }
        }

        /// <summary>
        /// Math.Max(longestTime, newTime) == newTime holds when newTime &gt;= longestTime, so ties
        /// go to the later key; with ticks 5, 9, 9 the second 9 wins. Ticks are never negative, so
        /// the first key always sets longest, and callers use this only when windows is not empty.
        /// </summary>
        private CommunicationWindow GetLatestCallWindow()
        {
            long longestTime = 0;
            ICall longest = null;
            
            foreach (ICall theCall in windows.Keys)
            {
                var newTime = theCall.CallData.TimeOfCall.Ticks;
                if (Math.Max(longestTime, newTime) == newTime)
                {
                    longestTime = newTime;
                    longest = theCall;
                }
            }

            return windows[longest];
        }

        #endregion

        #region Activate Communication Window Action Handler

        /// <summary>
        /// Does nothing unless the call already has a window. The TopMost toggle brings the window
        /// in front without changing its setting.
        /// </summary>
        private void ActivateCommunicationWindowActionHandler(Object initiator, params Object[] args)
        {
            // invoked by action list service
            lock (this)
            {
                var call = (ICall)args[0];
                CommunicationWindow window;

                if (call != null && windows.TryGetValue(call, out window) )
                {
					bool topMost = ((Form)window).TopMost;
					((Form)window).TopMost = true;
                    if (window.WindowState == FormWindowState.Minimized)
                    {
                        ((Form)window).WindowState = FormWindowState.Normal;
                    }
                    ((Form)window).Activate();
					((Form)window).TopMost = topMost;
                }
            }
        }
        #endregion

        private delegate void DetachCommunicationWindowDelegate(ICall call, bool forceDetach);
        /// <summary>
        /// Runs on the main UI thread from OnOfflineServiceChanged. Without an open annotation, or
        /// with forceDetach, the window is closed. Otherwise it stays open in activeDetachedWindows
        /// until it closes. Either way the call leaves windows, so a later Show action for it
        /// creates a new window.
        /// </summary>
        private void DetachCommunicationWindow(ICall call, bool forceDetach)
		{
			lock (this)
			{
                CommunicationWindow commWindow;
                if (windows.TryGetValue(call, out commWindow))
                {
                    if (!commWindow.HasAnnotationOpen || forceDetach)
                    {
                        commWindow.Close();
                    }
                    else
                    {
                        commWindow.Closing += commWindow_Closing;
                        // This list has its own lock because commWindow_Closing and
                        // OnOfflineServiceChanged use it without holding the controller lock.
                        lock (activeDetachedWindows)
                        {
                            activeDetachedWindows.Add(commWindow);
                        }
                    }
                    windows.Remove(call);
                }
			}
		}

        void commWindow_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            lock (activeDetachedWindows)
            {
                activeDetachedWindows.Remove((CommunicationWindow)sender);
            }
        }

        #endregion

        /// <summary>
        /// Online: the detached list is copied under its lock, and each window with a handle is
        /// hidden through BeginInvoke on its own thread. Offline: each active call's window is
        /// detached on the main UI thread without force.
        /// </summary>
        void OnOfflineServiceChanged()
        {
            bool offline = offlineService.GetOffline();
            if (!offline)
            {
                //hide all detached windows
                ArrayList tempList;
                lock (activeDetachedWindows)
                {
                    tempList = new ArrayList(activeDetachedWindows);
                }
                foreach (CommunicationWindow commWindow in tempList)
                {
                    if (commWindow != null && commWindow.IsHandleCreated)
                    {
                        commWindow.BeginInvoke(new MethodInvoker(commWindow.Hide));
                    }
                }
            }
            else
            {
                //detach active calls
				var activeCall = ((Phone<MitaiLine>)activeDevice).GetActiveCalls();
				// The active calls come from activeDevice, which the cast above requires to be a
				// Phone<MitaiLine>.
				foreach (ICall call in activeCall)
				{
					App.MainUIThread.Execute(new DetachCommunicationWindowDelegate(DetachCommunicationWindow), call, false);
				}
            }

        }

		/// <summary>
		/// Only with a desk-phone default and an existing softphone can this return true, when any
		/// party number in callData equals the extension of any active softphone call.
		/// </summary>
		public static bool InSoftHardConference(ICallData callData)
		{
			if (AppSettingsService.Instance.DefaultDevice == DeviceType.DeskPhone)
			{
				var device = YAApplication.SoftPhone;
				if (device != null)
				{
					ICall[] activeCalls = ((IPhone)device).GetActiveCalls();
					foreach (ICall call in activeCalls)
					{
						foreach (Party mediaParty in callData.Parties)
						{
							if (mediaParty.Number == call.Extension)
							{
								return true;
							}
						}
					}
				}
			}
			return false;
		}
	}
}

/*
 * Shows sliding notification popups near the bottom of the primary screen for incoming phone
 * calls, incoming chat sessions and collaboration invites. Telephony popups are driven by call
 * status events: OnNewCall subscribes each call, OnLineStatusChanged decides whether to pop the
 * single reusable telephony window, queues other ringing calls in pendingIncomingCalls, and closes
 * or advances the queue when the shown call ends. Chat and collaboration popups live in pools
 * whose entries are reused once their window is hidden, and a 100 ms timer hides chat popups after
 * seven seconds and disposes pooled ones beyond three. Every window is created on the main UI
 * thread through PopupWindowHolder, placed in a free horizontal slot by
 * DetermineNewPopupHorizontalOffset, and slid upward by PopupMover. Initialize runs from the
 * constructor and Shutdown removes the subscriptions and actions it made.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Timers;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Threading;
using SyriFen.Library;
using SyriFen.Text;
using SyriFen.Framework;
using SyriFen.Application;
using SyriFen.Presence;
using SyriFen.Presence.WiredRedService;
using SyriFen.Telephony;
using App = SyriFen.Framework.App;

namespace SyriFen.YA3.PopupWindow
{
	/// <summary>
	/// Acts as a call handler: the telephony layer passes each new call to OnNewCall and reads
	/// DefaultPhoneOnly.
	/// </summary>
	public class PopupWindowController : SyriFen.Telephony.Management.ICallHandler
	{
		/// <summary>
		/// Win32 action code that makes SystemParametersInfo return the desktop work area, which is
		/// the screen minus the taskbar.
		/// </summary>
		const int SPI_GETWORKAREA = 0x0030; 
		[DllImport("user32.dll", EntryPoint = "SystemParametersInfo")]
		private static extern bool SystemParametersInfo(int uiAction, int uiParam,ref WIN32RECT rect,int fWinIni); 
		/// <summary>
		/// Mirrors the Win32 RECT structure, so the field order left, top, right, bottom must stay
		/// as declared for the by-ref marshaling to fill the right fields.
		/// </summary>
		private struct WIN32RECT
		{
			public int left, top, right, bottom;
		}

		#region private class PopupWindowHolder
		/// <summary>
		/// Wraps the popup type so that creation can be passed as a parameterless MethodInvoker to
		/// App.MainUIThread.Execute; callers read the window field after Execute returns.
		/// </summary>
		class PopupWindowHolder
		{
			public enum PopupWindowType { telephony, chat, collab };
			readonly PopupWindowType popupType;

			public PopupWindow window;

			public PopupWindowHolder(PopupWindowType type)
			{
				this.popupType = type;
			}

			public void CreatePopup()
			{
				switch (this.popupType)
				{
					case PopupWindowType.telephony:
							window = new TelephonyPopupWindow();
							break;
					case PopupWindowType.chat:
							window = new ChatPopupWindow();
							break;
					case PopupWindowType.collab:
							window = new CollabPopupWindow();
							break;
				}
				// Manual positioning plus a Left of minus the width minus 10 keeps the window off
				// screen when it is shown here; PopupMover later sets the real location.
				window.StartPosition = FormStartPosition.Manual;
				window.Left = -window.Width - 10;

				//# Bring window to top even with another application having the focus
				Win32Utility.BringToFrontWithoutFocus(window.Handle);

				// Fix 051
				window.Show(); // Need to show here - this fixes issue where popup is not shown until you hit the desktop. 
			}
		} 
		#endregion private class PopupWindowHolder

		#region class PopupMover
		/// <summary>
		/// Slides a popup up from a start point to an end point in 12-pixel steps. The pass-in end
		/// point is the popup's bottom edge and is converted to a top edge on the first step. There
		/// are two drivers: a blocking loop for a worker thread and a timer-driven path started
		/// with Start.
		/// </summary>
		class PopupMover
		{
			const int PixelsPerStep = 12;
			const int MillisecondsPerStep = 2;

			readonly PopupWindow window;
			readonly Point startPosition;
			/// <summary>
			/// Not readonly because its Y is reduced by the window height before moving. Example:
			/// screen height 1080, taskbar 40, window height 120 gives an end top of 1040 - 120 =
			/// 920. Starting at 1080, the window moves 13 steps to 924 (no longer above 932), then
			/// snaps to 920.
			/// </summary>
			Point endPosition;

			/// <summary>
			/// Static, so it is shared by every mover. It maps a window's AnimationTimer to the
			/// mover currently attached to it, so that a new mover can detach the previous mover's
			/// Tick handler and two animations never drive the same window.
			/// </summary>
			static Hashtable timerTable;
			/// <summary>
			/// Makes the first timer tick do the one-time setup: adjust the end point, reset
			/// Answered, place and show the window.
			/// </summary>
			bool bInit = true;

			public PopupMover(PopupWindow window, Point startPosition, Point endPosition)
			{
				this.window = window;
				this.startPosition = startPosition;
				this.endPosition = endPosition;
			}

			void DoWindowStartPosition() { window.Location = startPosition; }
			void DoWindowShow() {window.Show();}
			void DoWindowMovementStep()
			{
				window.Top -= PixelsPerStep;
				window.Refresh();
			}
			void DoWindowFinalPosition() { window.Top = endPosition.Y; }
			/// <summary>
			/// Worker-thread version: each UI change is marshaled with Invoke, and the thread
			/// sleeps 2 ms between steps. The finally block clears the controller's shared
			/// animation flag even if a step throws.
			/// </summary>
			public void PopupMoverThreadEntry()
			{
				try
				{
					// Converts the bottom edge to the window's top coordinate; see the example on
					// endPosition.
					endPosition.Y -= window.Height;

					if (window is TelephonyPopupWindow)
					{
						((TelephonyPopupWindow)window).Answered = false;
					}

					// Invoke needs a window handle; without one the window is not moved, but the
					// flag is still cleared in finally.
					if (window.IsHandleCreated)
					{
						window.Invoke(new MethodInvoker(DoWindowStartPosition));
						window.Invoke(new MethodInvoker(DoWindowShow));
						// Steps while more than one step away from the target, so the final step
						// never overshoots and DoWindowFinalPosition snaps the last 0 to 12
						// pixels.
						while (window.Top > endPosition.Y + PixelsPerStep)
						{
							window.Invoke(new MethodInvoker(DoWindowMovementStep));
							Thread.Sleep(MillisecondsPerStep);
						}
						window.Invoke(new MethodInvoker(DoWindowFinalPosition));
					}
				}
				finally
				{
					// mover_thread_running is the outer controller's static field;
					// OnLineStatusChanged reads it to decide whether to bind a new call to the
					// popup.
					mover_thread_running = false;             
				}
			}

			
	          /// <summary>
	          /// Runs on the window's thread (see Start), so subscribing and starting the timer and
	          /// every Tick-driven move happen there. Any mover already registered for this timer
	          /// is stopped and unhooked first.
	          /// </summary>
	          void StartImpl()
	          {
	              if (timerTable == null)
	              {
	                  timerTable = new Hashtable();
	              }

	              PopupMover other = (PopupMover)timerTable[window.AnimationTimer];

	              if (other != null)
	              {
	                  window.AnimationTimer.Stop();	
	                  window.AnimationTimer.Tick -= other.AnimationTimer_Tick;
	              }

	              window.AnimationTimer.Tick += this.AnimationTimer_Tick;
	              window.AnimationTimer.Start();
					
	              // Registers this mover so that a later mover for the same window can find it and
	              // detach it.
	              timerTable[window.AnimationTimer] = this;
	          }

	          /// <summary>
	          /// Does nothing when the window has no handle yet, because Invoke needs one.
	          /// </summary>
	          public void Start()
	          {
	              if (window.IsHandleCreated)
	              {
	                  window.Invoke(new MethodInvoker(StartImpl));
	              }
	          }

	          /// <summary>
	          /// Each tick moves one step. The final tick snaps into place, stops and unhooks the
	          /// timer, removes the table entry and clears the shared animation flag.
	          /// </summary>
	          void AnimationTimer_Tick(object sender, EventArgs e)
	          {
	              // First-tick setup is kept here instead of in the constructor, so it runs on the
	              // UI thread together with the first step.
	              if (bInit)
	              {
	                  bInit = false;

	                  endPosition.Y -= window.Height;

	                  if (window is TelephonyPopupWindow)
	                  {
	                      ((TelephonyPopupWindow)window).Answered = false;
	                  }

	                  DoWindowStartPosition();
	                  DoWindowShow();
	              }

	              if (window.Top > endPosition.Y + PixelsPerStep)
	              {
	                  DoWindowMovementStep();
	              }
	              else
	              {
	                  DoWindowFinalPosition();
	                  window.AnimationTimer.Stop();
	                  window.AnimationTimer.Tick -= this.AnimationTimer_Tick;
	                  timerTable.Remove(window.AnimationTimer);

	                  mover_thread_running = false;
	              }
	          }
		}
		#endregion class PopupMover

		#region class ChatPopup
		/// <summary>
		/// Pool entry for a chat popup: the window, the chat session it shows, and a countdown that
		/// the life timer decrements.
		/// </summary>
		class ChatPopup : IDisposable
		{
			ChatPopupWindow window;

			IChatSession session;
			/// <summary>
			/// Remaining display time. It is set to chatPopupLifeSpan when popped and reduced by
			/// 100 ms per life-timer tick. The popup is eligible to hide at zero or below.
			/// </summary>
			public TimeSpan TimeToLive;
			public ChatPopupWindow Window 
			{ 
				get{ return window; }
				set{ window = value; }
			}
			public IChatSession Session
			{
				get{ return session; }
				// Forwards the session to the window, so Window must already be set. Setting null,
				// as the session-ended handler does, also clears the window's session.
				set{ session = value; window.Session = session; }
			}
			/// <summary>
			/// Pool entries are reused based on this value. A hidden window counts as free even
			/// while its Session is still set.
			/// </summary>
			public bool InUse { get { return (window != null) && (window.Visible); } }
			/// <summary>
			/// Asks the window to run Exit on its own thread when it has a handle, then disposes
			/// it. After this, Window is null and the entry must not be used.
			/// </summary>
			public void Dispose()
			{				
				if (window.IsHandleCreated)
				{
					window.Invoke(new MethodInvoker(window.Exit));
				}

				window.Dispose();
				window = null;
			}
		} 
		#endregion class ChatPopup

		#region class CollabPopup
		/// <summary>
		/// Pool entry for a collaboration invite popup. SessionURL is what duplicate invites are
		/// matched against.
		/// </summary>
		class CollabPopup : IDisposable
		{
			CollabPopupWindow window;
			string sessionurl;
			SyriFen.Presence.WiredRedService.IWiredRedContact contact;
			SyriFen.Presence.CollaborationType collaborationType;

			public CollabPopupWindow Window
			{
				get { return window; }
				set { window = value; }
			}
			public string SessionURL
			{
				get { return sessionurl; }
				// Forwards to the window, so Window must be set first. The URL stays after the
				// popup is hidden.
				set { sessionurl = value; window.SessionURL = sessionurl; }
			}
			public SyriFen.Presence.CollaborationType CollaborationType
			{
				set { collaborationType = value; window.CollaborationType = collaborationType; }
			}

			public SyriFen.Presence.WiredRedService.IWiredRedContact Contact
			{
				// Unlike the other setters, this one tolerates a missing window.
				set { contact = value; if (window != null) window.Contact = contact; }
			}

			public bool InUse { get { return (window != null) && (window.Visible); } }
			public void Dispose()
			{
				if (window.IsHandleCreated)
				{
					window.Invoke(new MethodInvoker(window.Exit));
				}

				window.Dispose();
				window = null;
			}
		} 
		#endregion class CollabPopup

		#region Fields
		/// <summary>
		/// A single telephony popup is created on the first call that pops, then reused for every
		/// later call.
		/// </summary>
		TelephonyPopupWindow telephonyPopupWindow = null;

		Telephony.Device activeDevice = null;
		
		/// <summary>
		/// Call ID most recently prepared for display. An Idle event for the hidden popup is only
		/// acted on when it carries this ID.
		/// </summary>
		string callID;

		ArrayList chatPopupPool;
		System.Timers.Timer chatPopupLifeTimer;
		/// <summary>
		/// Number of chat pool entries kept alive after expiry. Only entries beyond this count are
		/// disposed by the life timer.
		/// </summary>
		readonly int maxPermanentChatPopups = 3;
		readonly TimeSpan chatPopupLifeSpan = new TimeSpan(0, 0, 7);
		/// <summary>
		/// Life-timer interval of 100 ms. A 7-second lifespan is therefore 70 ticks.
		/// </summary>
		TimeSpan chatPopupLifeTimerTimespan = new TimeSpan(0,0,0,0,100);

		ArrayList collabPopupPool;
		OfflineService offlineService;

		AppSettingsService appSettingsService;

		SyriFen.Presence.WiredRedService.IWiredRedService wiredRedService;
		SyriFen.Presence.ICollabInviter collabInviterService;

		ActionListService actionListService;

		/// <summary>
		/// Suffix for worker thread names, shared by the hide and retry threads.
		/// </summary>
		static int threadCreatedCount = 1;
		/// <summary>
		/// True while a slide-in is in progress. PopupMover clears it when the animation finishes,
		/// and while it is true OnLineStatusChanged leaves the popup's CallId, Call and LineId
		/// unchanged.
		/// </summary>
		static bool mover_thread_running = false;
		#endregion Fields

		#region Private Methods
		/// <summary>
		/// True from the telephony popup's creation until its first close. That first close hides
		/// the popup through the delayed HideThreadEntry instead of moving straight to the next
		/// queued call.
		/// </summary>
		bool firstCall;
		string firstCallID;
		/// <summary>
		/// Ringing calls that arrived while the popup was showing another call. New entries are
		/// inserted at the front, so the most recent call is shown next. Access is guarded by
		/// locking the list itself.
		/// </summary>
		readonly List<ICall> pendingIncomingCalls;

		public PopupWindowController()
		{
			this.pendingIncomingCalls = new List<ICall>();

			Initialize();
		}

		/// <summary>
		/// Looks up the settings, offline, action list and presence services from
		/// App.ServiceRegistry. It throws ApplicationException when the settings or presence
		/// service is missing. Collaboration invites are wired only when the CitrixMode setting is
		/// false, and the chat life timer starts running immediately.
		/// </summary>
		void Initialize()
		{
			this.appSettingsService = (AppSettingsService)App.ServiceRegistry.Lookup(typeof(AppSettingsService).FullName);
				
			if (appSettingsService == null)
			{
				throw new ApplicationException("Lookup of app settings service failed");
			}

			offlineService = (OfflineService)App.ServiceRegistry.Lookup(typeof(OfflineService).FullName);
		
			offlineService.Change += new OfflineService.OfflineChanged(this.OnOfflineServiceChanged);		

			activeDevice = YAApplication.Phone;

			actionListService = (ActionListService)App.ServiceRegistry.Lookup(typeof(ActionListService).FullName);

			WiredRedClientService presenceService = (WiredRedClientService)App.ServiceRegistry.Lookup(typeof(WiredRedClientService).FullName);

			if (presenceService == null)
			{
				throw new ApplicationException("Lookup of presence service failed");
			}
			wiredRedService = presenceService.WiredRedService;
			wiredRedService.ChatSessionStarted += new ChatSessionHandler(OnNewChatSession);
			wiredRedService.ChatSessionEnded += new ChatSessionHandler(OnWiredRedServiceChatSessionEnded);

			// The capacity is only an initial size; neither pool is limited to it.
			collabPopupPool = new ArrayList(maxPermanentChatPopups);

			if (!appSettingsService.CitrixMode)
			{
				// The presence service object itself must also implement ICollabInviter, otherwise
				// initialization fails.
				this.collabInviterService = this.wiredRedService as SyriFen.Presence.ICollabInviter;
			
				if (collabInviterService == null)
				{
					throw new ApplicationException("Lookup of Collabration Inviter service failed");
				}

				this.collabInviterService.CollabInvite += new SyriFen.Presence.CollabInviteEventHandler(this.OnCollabInvite);

				actionListService.RegisterAction("HideCollabPopup", new ActionListService.ActionHandler(HideCollabPopupHandler));
			}
			chatPopupPool = new ArrayList(maxPermanentChatPopups);
			// Milliseconds is the millisecond component of the TimeSpan (0 to 999), not its total
			// length; for the 100 ms value here, the two are the same.
			chatPopupLifeTimer = new System.Timers.Timer(chatPopupLifeTimerTimespan.Milliseconds);
			chatPopupLifeTimer.Elapsed += new ElapsedEventHandler(OnChatPopupLifeTimerElapsed);
			chatPopupLifeTimer.Start();

			this.actionListService.RegisterAction("HideChatPopup", new ActionListService.ActionHandler(HideChatPopupHandler));
		}

		/// <summary>
		/// Always drops the call from the pending queue. It hides the popup only when the popup is
		/// bound to this exact call object. The very first close goes through a background thread
		/// that waits before hiding; later closes show the next queued call at once.
		/// </summary>
		void CloseTelephonyPopup(ICall call)
		{
		    lock(this.pendingIncomingCalls)
		    {
		        this.pendingIncomingCalls.Remove(call);
		    }
                
		    if ((this.telephonyPopupWindow != null) && (this.telephonyPopupWindow.IsHandleCreated) && (ReferenceEquals(this.telephonyPopupWindow.Call, call)))
		    {
		        // Invoke marshals to the popup's thread, because status events arrive on other
		        // threads.
		        telephonyPopupWindow.Invoke(new MethodInvoker(this.telephonyPopupWindow.Unsubscribe));
                telephonyPopupWindow.Invoke(new MethodInvoker(this.telephonyPopupWindow.Hide));

                if (this.firstCall)
                {
                    this.firstCall = false;
                    Thread thread = new Thread(new ThreadStart(HideThreadEntry));
                    thread.Name = "PopupHideThread" + threadCreatedCount++;
                    // A background thread does not keep the process alive at exit.
                    thread.IsBackground = true;
                    thread.Start();
                }
                else
                {
                    this.ShowNextPendingIncomingCall();
                }
		    }
		}

		/// <summary>
		/// Takes the front of the queue and, if that call is still Offering, fires a fresh status
		/// event for it into OnLineStatusChanged as if it had just started ringing. Calls that are
		/// no longer ringing are skipped by recursing, and the recursion ends because each pass
		/// removes one entry.
		/// </summary>
		void ShowNextPendingIncomingCall()
		{
			ICall call = null;
            
            lock(pendingIncomingCalls)
            {
                if(pendingIncomingCalls.Count > 0)
                {
                    call = pendingIncomingCalls[0];
                    pendingIncomingCalls.Remove(call);
                }
            }

            if (call != null)
        	{
                if((call.CallData != null) && (call.CallData.Status == LineStatus.Offering))
                {
        			Events.FireAsync(new Telephony.StatusChangeEventHandler(OnLineStatusChanged),
                        call, new Telephony.StatusChangeEventArgs(call.Line.LineNumber, 
                        call.CallData.Status, call.CallData, false));
                }
                else
                {
                    this.ShowNextPendingIncomingCall();
                }
        	}
		}

		/// <summary>
		/// Undoes Initialize in matching order. Removing with a new delegate works because delegate
		/// equality compares target and method. Collaboration cleanup runs only under the same
		/// CitrixMode condition that registered it.
		/// </summary>
		public void Shutdown()
		{
			wiredRedService.ChatSessionStarted -= new ChatSessionHandler(OnNewChatSession);
			wiredRedService.ChatSessionEnded -= new ChatSessionHandler(OnWiredRedServiceChatSessionEnded);

			if (!appSettingsService.CitrixMode)
			{
				this.collabInviterService.CollabInvite -= new SyriFen.Presence.CollabInviteEventHandler(this.OnCollabInvite);

				actionListService.UnregisterAction("HideCollabPopup");

				this.DisposeCollabPopupWindows();
			}

			actionListService.UnregisterAction("HideChatPopup");

			DisposePopupWindow();
			chatPopupLifeTimer.Stop();
			chatPopupLifeTimer.Elapsed -= new ElapsedEventHandler(OnChatPopupLifeTimerElapsed);
			this.offlineService.Change -= new OfflineService.OfflineChanged(this.OnOfflineServiceChanged);

			DisposeChatPopupWindows();
		}

		/// <summary>
		/// Every call is subscribed here. The handler unsubscribes itself when the call reaches
		/// Disconnected.
		/// </summary>
		public void OnNewCall(ICall call)
		{
			call.StatusChanged += new SyriFen.Telephony.StatusChangeEventHandler(OnLineStatusChanged);
		}

		/// <summary>
		/// Always true.
		/// </summary>
		public bool DefaultPhoneOnly{ get { return true; } }

		// Must kill popup if MainWindowForm gets closed.
		void DisposePopupWindow()
		{
			// Close disposes the form; the field is cleared so later checks see no window.
			if (telephonyPopupWindow != null)
			{
				telephonyPopupWindow.Close();
				telephonyPopupWindow = null;
			}
		}

		/// <summary>
		/// Closes each window directly rather than through ChatPopup.Dispose, so Exit is not
		/// invoked, then empties the pool.
		/// </summary>
		void DisposeChatPopupWindows()
		{
			foreach (ChatPopup chatPopup in chatPopupPool)
			{
				if (chatPopup.Window != null)
				{
					chatPopup.Window.Close();
					chatPopup.Window = null;
				}
			}
			chatPopupPool.Clear();
		}

		private void DisposeCollabPopupWindows()
		{
			foreach (CollabPopup collabPopup in collabPopupPool)
			{
				if (collabPopup.Window != null)
				{
					collabPopup.Window.Close();
					collabPopup.Window = null;
				}
			}
			collabPopupPool.Clear();
		}

		/// <summary>
		/// Handler for the "HideChatPopup" action. args[0] is cast to IChatSession and compared by
		/// reference with each popup's session. BeginInvoke queues the Hide without waiting for it.
		/// </summary>
		private void HideChatPopupHandler(object initiator, params object[] args)
		{
			IChatSession session = args[0] as IChatSession;

			lock (chatPopupPool)
			{
				foreach (ChatPopup chatPopup in chatPopupPool)
				{
					if (chatPopup.Session == session && chatPopup.Window != null)
						chatPopup.Window.BeginInvoke(new MethodInvoker(chatPopup.Window.Hide));
				}
			}
		}

		/// <summary>
		/// Handler for the "HideCollabPopup" action. It returns when no session argument is given
		/// and compares URLs by string value.
		/// </summary>
		private void HideCollabPopupHandler(object initiator, params object[] args)
		{
			if (args == null || args[0] == null)
				return;

			string session = args[0].ToString();

			lock (this.collabPopupPool)
			{
				foreach (CollabPopup collabPopup in this.collabPopupPool)
				{
					if (collabPopup.SessionURL == session && collabPopup.Window != null)
						collabPopup.Window.BeginInvoke(new MethodInvoker(collabPopup.Window.Hide));
				}
			}
		}

        /// <summary>
        /// Splits the work area into slots one popup-width wide, with slot 0 at the right edge.
        /// Each visible popup is mapped to a slot from its Left, and the first free slot's X is
        /// returned. Example: work area X 0, width 1920, popup width 300 gives a right boundary of
        /// 1618 and 6 slots. Popups at 1618 and 1318 take slots 0 and 1, so the new popup gets 1618
        /// - 600 = 1018.
        /// </summary>
        private int DetermineNewPopupHorizontalOffset(Control newPopup)
        {
            Rectangle workingRectangle = PopupWindowController.GetWorkArea();
            int myRightMostBoundary = workingRectangle.X + workingRectangle.Width - 2 - newPopup.Width;
            int popupWidth = newPopup.Width;
            // Counts how many popup widths fit between screen X 0 and the right edge. Example:
            // 1918 / 300 = 6.
            int maxOpenSpots = (workingRectangle.X + workingRectangle.Width - 2) / newPopup.Width;
            int popupSpot;
            int newPosition = 0;
            bool[] popupSpotTaken = new bool[maxOpenSpots];

            // Set all spots to be open
            for (int spotIndex = 0; spotIndex < maxOpenSpots; spotIndex++)
            {
                popupSpotTaken[spotIndex] = false;
            }

            if ((this.telephonyPopupWindow != null) && this.telephonyPopupWindow.Visible && (!ReferenceEquals(newPopup, this.telephonyPopupWindow)))
            {
                // Slot numbers are computed with the new popup's width, so all popup types are
                // assumed to share one width. The popup being placed is skipped, so that a reused
                // window does not block its own slot.
                popupSpot = (myRightMostBoundary - this.telephonyPopupWindow.Left) / popupWidth;
                popupSpotTaken[popupSpot] = true;
            }

            foreach (ChatPopup chatPopup in this.chatPopupPool)
            {
                if ((chatPopup.InUse) && (!ReferenceEquals(newPopup, chatPopup.Window)))
                {
                    popupSpot = (myRightMostBoundary - chatPopup.Window.Left) / popupWidth;
                    popupSpotTaken[popupSpot] = true;
                }
            }

            foreach (CollabPopup collabPopup in this.collabPopupPool)
            {
                if ((collabPopup.InUse) && (!ReferenceEquals(newPopup, collabPopup.Window)))
                {
                    popupSpot = (myRightMostBoundary - collabPopup.Window.Left) / popupWidth;
                    popupSpotTaken[popupSpot] = true;
                }
            }

            // If every slot is taken, newPosition stays 0 and the popup goes over the rightmost
            // one.
            for (popupSpot = 0; popupSpot < maxOpenSpots; popupSpot++)
            {
                if (!popupSpotTaken[popupSpot])
                {
                    newPosition = popupSpot;
                    break;
                }
            }

            return (myRightMostBoundary - (newPosition * newPopup.Width));
        }

		/// <summary>
		/// lock(this) is re-entrant for the same thread, so calling this from inside
		/// OnLineStatusChanged's lock does not block.
		/// </summary>
		bool isTelephonyPopupWindowNullOrNotVisible()
		{
			lock(this)
			{
				if (this.telephonyPopupWindow == null)
				{
					return true;
				}
				if (!this.telephonyPopupWindow.Visible)
				{
					return true;
				}
				return false;
			}
		}

		/// <summary>
		/// Started when the displayed call goes Idle while the popup is not yet visible. It polls
		/// up to 50 times at 25 ms, about 1.25 s, for the popup to become visible, then
		/// unsubscribes and hides it. If the popup never becomes visible, nothing is done.
		/// </summary>
		void RetryThreadEntry()
		{
			int count = 50;
			for (; count > 0 && isTelephonyPopupWindowNullOrNotVisible(); count--)
			{
				Thread.Sleep(25);
			}
			if (count != 0 || !isTelephonyPopupWindowNullOrNotVisible())
			{
				lock(this)
				{
					if ((this.telephonyPopupWindow != null) && this.telephonyPopupWindow.IsHandleCreated)
					{
						telephonyPopupWindow.Invoke(new MethodInvoker(this.telephonyPopupWindow.Unsubscribe));
						telephonyPopupWindow.Invoke(new MethodInvoker(this.telephonyPopupWindow.Hide));
					}
				}
			}
		}

		/// <summary>
		/// Waits 250 ms, then hides the popup only if it still shows the first call's ID, and
		/// advances the queue. If a different call has taken the popup in the meantime, it is left
		/// alone.
		/// </summary>
		void HideThreadEntry()
		{
			Thread.Sleep(250);

			lock(this)
			{
			    // V3.0.0 FIX: 051
                if(this.telephonyPopupWindow.CallId == this.firstCallID)
                {
			        Log.LogInfo("PopupWindowController", "Hiding popup window in retry thread.");

                    this.telephonyPopupWindow.Invoke(new MethodInvoker(this.telephonyPopupWindow.Hide));
			        this.ShowNextPendingIncomingCall();
                }
			}
		}

		/// <summary>
		/// Main telephony state handler, serialized by lock(this). When the popup is hidden: an
		/// Offering event may pop it, and an Idle event for the prepared call starts the retry
		/// thread. When it is showing: an ending status closes it, an event on the same line
		/// updates the party, and another ringing call is queued. Exceptions are logged and not
		/// rethrown.
		/// </summary>
		private void OnLineStatusChanged(object sender, SyriFen.Telephony.StatusChangeEventArgs e)
		{
			lock(this)
			{
				try
				{
					SyriFen.Telephony.ICallData callData = e.CallData;
					
					//# The new incoming call. Create/Find the popup window and display it.
					if (this.isTelephonyPopupWindowNullOrNotVisible())
					{
						//# The line is alerting, so let's display the popup window.
                        // Fix 38: Fix for retrieve not popping even if autoanswer does not

                        if(e.Status == Telephony.LineStatus.Offering)
                        {           
                            // IF there are TWO calls as on a 6421..
                            // If the AA call has a busy (non dnd) line active, 
                            // or the call that is ringing is not on YOUR phone. 
                            // Just ignore it..
                            // Previously YA3 would ignore it if the line status was held
                            Telephony.ICall[] calls = ((Phone<MitaiLine>)this.activeDevice).GetActiveCalls();

                            // True when any active call on the phone has a status other than
                            // Disconnected and Offering. Only while this is false do the
                            // auto-answer branches below suppress the popup.
                            bool BlockForAAIfYouAreBusy = false;
                            foreach (SyriFen.Telephony.ICall c in calls)
                            {
                                if (c.CallData == null)
                                    continue;
                                if (c.CallData.Status != LineStatus.Disconnected && c.CallData.Status != LineStatus.Offering)
                                {
                                    // Only your phone is Busy..
                                    BlockForAAIfYouAreBusy = true;
                                    break;
                                }
                            }

                            // V3.1.0 FIX: 011: If we have chosen to disallow AA for people  
                            // who are already on the phone BUT won't allow the AA to popup when any line is ringin from the phone directly..
                            if (
                                    this.activeDevice.AutoAnswer
                                                &&
                                    e.StatusDetail != LineStatusDetail.CALL_CONSULTED
                                                &&
                                    ((ICall)sender).Extension == ((Phone<MitaiLine>)this.activeDevice).Extension)
                            {
                                // On the phone's own extension with auto-answer on (and not a
                                // consulted callback), an idle phone gets no popup. A busy phone
                                // falls through and pops.
                                if (!BlockForAAIfYouAreBusy)
                                {
                                    return;
                                }
                            } 
                            else
                            {
                                // With auto-answer on, an inactive second device, and the phone
                                // model compared here, calls ringing on that device's extension
                                // are answered directly when the phone is not busy, and no popup
                                // is shown.
                                if (
                                        this.activeDevice.AutoAnswer
                                                    &&
                                        this.activeDevice.InactiveDev != null                           
                                                    &&
                                         this.activeDevice.ModelNumber == PhoneModel.Aastra6421
                                                    &&
                                         ((ICall)sender).Extension == ((IPhone)this.activeDevice.InactiveDev).Extension)
                                {
                                    if (!BlockForAAIfYouAreBusy)
                                    {
                                        if (((ICall)sender).CanAnswer)
                                        {
                                            ((ICall)sender).Answer();
                                        }

                                        return;
                                    }
                                }

                                // Do-not-disturb suppresses the popup except for consulted
                                // callbacks. It is checked only when the first auto-answer
                                // condition did not hold.
                                if (this.activeDevice.DND && e.StatusDetail != LineStatusDetail.CALL_CONSULTED)
                                {
                                    return;
                                }
                            }

                            if (this.appSettingsService == null)
                            {
                                this.appSettingsService = (AppSettingsService)App.ServiceRegistry.Lookup(typeof(AppSettingsService).FullName);
                            }

                            ICall callSender = sender as ICall;

                            if (callSender != null)
                            {
                                // Popups can be disabled per extension through the settings table
                                // indexed by the calling extension.
                                if (!this.appSettingsService.ScreenPopInfoTable[callSender.Extension].IncomingCallPopup)
                                {
                                    Log.LogInfo("PopupWindowController", "Incoming popups disabled, returning.");

                                    return;
                                }
                            }

                            // The window is built on the main UI thread. firstCall and firstCallID
                            // record the call that caused the creation, for HideThreadEntry.
                            if (this.telephonyPopupWindow == null)
                            {
                                PopupWindowController.PopupWindowHolder holder = new PopupWindowHolder(PopupWindowHolder.PopupWindowType.telephony);
                                App.MainUIThread.Execute(new MethodInvoker(holder.CreatePopup));
                                this.telephonyPopupWindow = holder.window as TelephonyPopupWindow;
                                this.firstCall = true;
                                this.firstCallID = callData.CallID;
                            }
				
                            // The window is reused, so the callback flag and ACD group are reset
                            // for every call before being set again below.
                            this.callID = callData.CallID;
                            this.telephonyPopupWindow.IsCallback = false;
                            this.telephonyPopupWindow.ACDGroupName = String.Empty;
                            //# Dialed Outgoing Callback is shown as a telephony popup window.
                            if (e.StatusDetail == LineStatusDetail.CALL_CONSULTED)
                            {
                                this.telephonyPopupWindow.IsCallback = true;
                            }

                            if ((e.StatusDetail == LineStatusDetail.AGENT_FORCED_AVAILABLE) &&
                                (e.Status == LineStatus.Offering))
                            {
                                this.telephonyPopupWindow.ACDGroupName = StringTools.NotNull(e.CallData.AgentGroup);
                            }

                            // Binds the popup to this call only when no slide-in is running.
                            // During an animation, the previous binding is kept while buttons and
                            // party details still update.
                            if (!PopupWindowController.mover_thread_running)
                            {
                                PopupWindowController.mover_thread_running = true;

                                this.telephonyPopupWindow.CallId = this.callID;
                                this.telephonyPopupWindow.Call = (ICall)sender;
                                this.telephonyPopupWindow.LineId = e.Line;
                            }

                            this.telephonyPopupWindow.SetupButtons();

                            if (callData.Parties.Length > 0)
                            {
                                this.telephonyPopupWindow.UpdateParty(callData.Parties[0]);
                            }

                            // Starts just below the primary screen's bottom and ends with its
                            // bottom edge at the top of the taskbar.
                            int newOffset = this.DetermineNewPopupHorizontalOffset(this.telephonyPopupWindow);

                            PopupWindowController.PopupMover mover = new PopupWindowController.PopupMover(
                                this.telephonyPopupWindow, new Point(newOffset, Screen.PrimaryScreen.Bounds.Height),
                                new Point(newOffset, Screen.PrimaryScreen.Bounds.Height - PopupWindowController.GetTaskbarHeight()));
						
                            mover.Start();
                        }
                        else if (e.Status == Telephony.LineStatus.Idle && callData.CallID == this.callID && ReferenceEquals(this.telephonyPopupWindow.Call, sender))
                        {
                            // The call ended before the popup became visible; the retry thread
                            // hides the popup once it appears.
                            Thread thread = new Thread(new ThreadStart(RetryThreadEntry));
                            thread.Name = "PopupRetryThread" + threadCreatedCount++;
                            thread.IsBackground = true;
                            thread.Start();
                        }
					}
						// Must be in active call - Not ending and call matches active
					else if (e.Status == Telephony.LineStatus.Disconnected ||
						e.Status == Telephony.LineStatus.Idle ||
						e.Status == Telephony.LineStatus.Failed)
					{
						// Disconnected, Idle and Failed all close the popup. CloseTelephonyPopup
						// acts only if the sender is the displayed call, and otherwise just drops
						// it from the queue.
						CloseTelephonyPopup((ICall)sender);
					}
						// Still in active call, but possibly a new party number update
					else if (e.Line == this.telephonyPopupWindow.LineId)
					{
						// Same line as the shown call: only the party details are refreshed.
						if (callData.Parties.Length > 0)
						{
							this.telephonyPopupWindow.UpdateParty(callData.Parties[0]);
						}
					}
					else if (e.Status == Telephony.LineStatus.Offering)
					{
						// A different call is ringing while the popup is busy. It is queued at the
						// front unless already present.
						if (!Object.Equals(e.CallData.CallID, this.telephonyPopupWindow.CallId))
						{
							// Add it to the queue if it's something we can answer
							lock(this.pendingIncomingCalls)
							{
								if (!this.pendingIncomingCalls.Contains(sender as ICall))
									this.pendingIncomingCalls.Insert(0, sender as ICall);
							}
						}
					}

					// Pairs with the subscription in OnNewCall, so no further events are received
					// for this call.
					if (e.Status == Telephony.LineStatus.Disconnected)
					{
						((ICall)sender).StatusChanged -= new SyriFen.Telephony.StatusChangeEventHandler(OnLineStatusChanged);
					}
				}
				catch(Exception ex)
				{
					Log.LogError("PopupWindowController", "Problem in call status changed handler", ex);
				}
			}
		}

		/// <summary>
		/// Pops a chat popup when the setting allows it, no popup already holds this session ID,
		/// and the session was started by someone else. A hidden pool entry is reused before a new
		/// window is created. Because this holds lock(this), the life timer cannot tick between the
		/// start of the slide and TimeToLive being set.
		/// </summary>
		private void OnNewChatSession(object sender, IChatSession session)
		{
			lock (this)
			{
				if (this.appSettingsService == null)
				{
					this.appSettingsService = (AppSettingsService)App.ServiceRegistry.Lookup(typeof(AppSettingsService).FullName);
				}

				if (!this.appSettingsService.PopupChatWindow)
				{
					return;
				}

				// Don't pop same window twice
				foreach (ChatPopup existingChatWindow in chatPopupPool)
				{
					if ((existingChatWindow.Session != null) && (existingChatWindow.Session.SessionID == session.SessionID))
					{
						return;
					}
				}

				// Only pop when someone else opens a chat.
				if (session.InitiatedByMe)
					return;

				ChatPopup chatPopup = null;
				foreach (ChatPopup existingChatWindow in chatPopupPool)
				{
					if (!existingChatWindow.InUse)
					{
						chatPopup = existingChatWindow;

						break;
					}
				}

				if (chatPopup == null)
				{
					chatPopup = new ChatPopup();

					PopupWindowController.PopupWindowHolder holder = new PopupWindowHolder(PopupWindowHolder.PopupWindowType.chat);
					App.MainUIThread.Execute(new MethodInvoker(holder.CreatePopup));
					chatPopup.Window = holder.window as ChatPopupWindow;
					chatPopupPool.Add(chatPopup);
				}

				chatPopup.Session = session;

                int newOffset = this.DetermineNewPopupHorizontalOffset(chatPopup.Window);
				PopupWindowController.PopupMover mover = new PopupWindowController.PopupMover(chatPopup.Window,
                    new Point(newOffset, Screen.PrimaryScreen.Bounds.Height),
					new Point(newOffset, Screen.PrimaryScreen.Bounds.Height - PopupWindowController.GetTaskbarHeight()));
				mover.Start();

				// Re-enables the timer in case the last tick had disabled it because no popup
				// needed it.
				chatPopupLifeTimer.Enabled = true;
				chatPopup.TimeToLive = chatPopupLifeSpan;
			}
		}

		/// <summary>
		/// Clears the session from matching entries without hiding their windows; visibility alone
		/// decides whether an entry is reused.
		/// </summary>
		private void OnWiredRedServiceChatSessionEnded(object sender, IChatSession sess)
		{
			// mark all popups using the witten session as being available 
			foreach (ChatPopup chatPopup in chatPopupPool)
			{
				if ((chatPopup.Session != null) && (chatPopup.Session.SessionID == sess.SessionID))
				{
					chatPopup.Session = null;
				}
			}
		}

		private void OnCollabInvite(object sender, SyriFen.Presence.CollabInviteEventArgs args)
		{
			// This is running on some foreign thread
			// We need to figure out where the popup needs to go and then invoke back to this thread
			// to actually create the window. 
			App.MainUIThread.Execute(new SyriFen.Presence.CollabInviteEventHandler(this.HandleCollabInvite), sender, args);
		}

		/// <summary>
		/// Runs on the main UI thread. A URL that already has an entry in the pool never pops
		/// again, even after its popup has been hidden, because the URL is kept. The collaboration
		/// pool only shrinks at Shutdown.
		/// </summary>
		private void HandleCollabInvite(object sender, SyriFen.Presence.CollabInviteEventArgs args)
		{
			lock (this)
			{
				foreach (CollabPopup collabPopup in this.collabPopupPool)
				{
					if (collabPopup.SessionURL != null && collabPopup.SessionURL == args.CollabSessionUrl)
					{
						//# just return, we've already popped an window for this session.
						return;
					}
				}
				CollabPopup availableCollabPopup = null;
				foreach (CollabPopup collabPopup in this.collabPopupPool)
				{
					if (!collabPopup.InUse)
					{
						availableCollabPopup = collabPopup;

						break;
					}
				}
				if (availableCollabPopup == null)
				{
					availableCollabPopup = new CollabPopup();

					PopupWindowController.PopupWindowHolder holder = new PopupWindowHolder(PopupWindowHolder.PopupWindowType.collab);
					App.MainUIThread.Execute(new MethodInvoker(holder.CreatePopup));
					availableCollabPopup.Window = holder.window as CollabPopupWindow;
					this.collabPopupPool.Add(availableCollabPopup);
				}
				// Window is already set at this point, so the forwarding setters can pass the
				// values through.
				availableCollabPopup.SessionURL = args.CollabSessionUrl;
				availableCollabPopup.Contact = args.Contact;
				availableCollabPopup.CollaborationType = args.CollaborationType;
                int newOffset = this.DetermineNewPopupHorizontalOffset(availableCollabPopup.Window);
				PopupWindowController.PopupMover mover = new PopupWindowController.PopupMover(availableCollabPopup.Window,
                    new Point(newOffset, Screen.PrimaryScreen.Bounds.Height),
					new Point(newOffset, Screen.PrimaryScreen.Bounds.Height - PopupWindowController.GetTaskbarHeight()));
				mover.Start();
			}
		}

		/// <summary>
		/// Runs every 100 ms on a timer thread under lock(this). Expired popups that are not
		/// hovered are hidden, and pool entries beyond three are disposed. Example: five expired
		/// entries give 5 &gt; 3 and 4 &gt; 3 for the first two (disposed), then 3 is not greater
		/// than 3, so three remain. The timer turns itself off when no popup is visible or still
		/// counting.
		/// </summary>
		private void OnChatPopupLifeTimerElapsed(object sender, ElapsedEventArgs e)
		{
			lock (this)
			{
				ArrayList deadPopups = new ArrayList();

				foreach (ChatPopup chatPopup in chatPopupPool)
				{
					// Decrements only while positive, so an expired popup stays at or below zero
					// until the next pop resets it.
					if (chatPopup.TimeToLive.Ticks > 0)
					{
						chatPopup.TimeToLive = chatPopup.TimeToLive.Subtract(chatPopupLifeTimerTimespan);
					}

					// When the lifetime is started
					if ((chatPopup.TimeToLive.Ticks <= 0) && (!chatPopup.Window.UserIsHovering))
					{
						// A popup under the mouse is not hidden. Its TimeToLive is already
						// expired, so it hides on the first tick after the hover ends.
						if (chatPopup.Window.Visible)
						{
							// Invoke chatPopup.Window.Hide()
							chatPopup.Window.Invoke(new MethodInvoker(chatPopup.Window.Hide));
						}

						// popup up to maxPermanentChatPopups should stay alive for the duration of the application
						//  which means don't mark them for destruction
						// otherwise, mark them for destruction - totally destructing the popup window, freeing resources
						if (chatPopupPool.Count - deadPopups.Count > maxPermanentChatPopups)
						{
							deadPopups.Add(chatPopup);
						}
					}
				}

				foreach (ChatPopup popup in deadPopups)
				{
					chatPopupPool.Remove(popup);
					popup.Dispose();
				}

				bool stop = false;

				foreach (ChatPopup popup in chatPopupPool)
				{
					if (popup.InUse)
					{
						stop = true;
					}
					else if (popup.TimeToLive.Ticks > 0)
					{
						stop = true;
					}
				}

				// At this point, we should have X chat popup's
				// where X <= maxPermanentChatPopups

				// i.e. no clogging the memory with tons of window objects that were only opened up once.
				if (!stop)
				{
					//# I need this disable or else there is a chance that this timer will start the life time for the next popup which was just started.
					chatPopupLifeTimer.Enabled = false;
				}

				// Shrinks the list's capacity after disposals.
				chatPopupPool.TrimToSize();
				deadPopups.Clear();
			}
		}

		/// <summary>
		/// Acts only on the switch to offline: it unbinds and hides the telephony popup and hides
		/// every chat popup. Collaboration popups are left as they are.
		/// </summary>
		private void OnOfflineServiceChanged()
		{
			bool isOffline = offlineService.GetOffline();

			if (!isOffline)
				return;

			if (telephonyPopupWindow != null)
			{
				telephonyPopupWindow.Invoke(new MethodInvoker(telephonyPopupWindow.Unsubscribe));
				telephonyPopupWindow.Invoke(new MethodInvoker(telephonyPopupWindow.Hide));
			}

			if (chatPopupPool != null)
			{
				foreach (ChatPopup chatPopup in chatPopupPool)
				{
					chatPopup.Window.Invoke(new MethodInvoker(chatPopup.Window.Hide));
				}
			}
		}

		/// <summary>
		/// Returns the size of screen available to applications when the taskbar is closed
		/// </summary>
		/// <returns>A rectangle whose lower left corner is the lower left corner of the screen, and whose upper right corner is above the taskbar</returns>
		static System.Drawing.Rectangle GetWorkArea( )
		{
			// A ref argument must be definitely assigned in C#, hence the zeroing before the call.
			WIN32RECT r;
			r.bottom = 0;
			r.left = 0;
			r.right = 0;
			r.top = 0;
			// Fills r with the primary monitor's work area in screen coordinates.
			bool success = SystemParametersInfo(PopupWindowController.SPI_GETWORKAREA,0, ref r, 0);
			if (success)
			{
				// Converts edges to size. Example: right 1920 and bottom 1040 give a width of 1920
				// and a height of 1040.
				return new Rectangle(r.left, r.top, r.right - r.left, r.bottom - r.top);
			}
			else
			{
				throw new ApplicationException("Failed to get height of taskbar!");
			}
		}

		/// <summary>
		/// Get the height of the taskbar
		/// </summary>
		/// <returns>The height in pixels of the taskbar</returns>
		static int GetTaskbarHeight()
		{
			// Measures only the gap below the work area. Example: screen bottom 1080, work area Y
			// 0 and height 1040 give 40. A taskbar at the top (work area Y 40, height 1040) gives
			// 0.
			Rectangle clientArea = GetWorkArea();

			return Screen.PrimaryScreen.Bounds.Bottom - clientArea.Y - clientArea.Height;
		}
		#endregion Private Methods
	}
}

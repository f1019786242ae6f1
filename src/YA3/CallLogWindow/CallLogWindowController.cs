/*
 * Exposes the call log window to the rest of the application through a "ShowCallLogWindow" action
 * registered with ActionListService, under one shared controller instance. The action is
 * registered when ActionListService finishes powering up (HandleFastBootManagerProgress) and again
 * in Initialize. A request that arrives before the controller has started triggers a lazy power-up
 * of this bootable. Each request is checked on the calling thread, then handed to the main UI
 * thread, where DoShow creates or reuses the window, applies an optional call-type filter and
 * brings it forward. The started flag, read and written under a lock on the instance, makes a
 * repeated Powerup or Initialize throw, and Shutdown clears it.
 */
using System;
using SyriFen.Framework;
using SyriFen.YA3.Calllog;
using SyriFen.BootStrapper;

namespace SyriFen.YA3.CallLogWindow
{
    [BootableAttribute(BootableType.DockingManager, true)]
    [Prerequisite (typeof(ActionListService))]
    [MainUIThreadMember]
    public class CallLogWindowController : StandardWindowController, IBootable
    {
        /// <summary>
        /// Created on first read of Instance; the constructor is private, so code outside the class
        /// can only reach the controller through that property.
        /// </summary>
        private static CallLogWindowController instance;
        /// <summary>
        /// Set by Initialize or HandleFastBootManagerProgress; Shutdown uses it to remove the
        /// action registration.
        /// </summary>
        private ActionListService actionlistservice;
        
        //CallLog Window
        CallLogWindow calllogwindow;

        private CallLogWindowController()
        {
            started = false;
        }

        public static CallLogWindowController Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new CallLogWindowController();
                }
                return instance;
            }
        }

        string IBootable.ID
        {
            get 
            {
                return "Call Log Window Controller";
            }
        }

        /// <summary>
        /// A second call while started is true throws instead of returning false, so the method
        /// returns true whenever it returns.
        /// </summary>
        override public bool Powerup(FastBootManager mgr)
        {
            lock (this)
            {
                if (started == false)
                {
                    started = true;

                }
                else
                {
                    throw new System.ApplicationException("CallLogWindowController object already initialized");
                }
            }
            return started;
        }

        // Running in the MainUIThread
        public void Initialize()
        {
            lock (this)
            {
                if (started == false)
                {
                    actionlistservice = (ActionListService)SyriFen.Framework.App.ServiceRegistry.Lookup(typeof(ActionListService).FullName);
                    // Clearing any handler under this name first means the next line does not
                    // register on top of the one HandleFastBootManagerProgress may already have
                    // added.
                    actionlistservice.UnregisterAction("ShowCallLogWindow");
                    actionlistservice.RegisterAction("ShowCallLogWindow", new ActionListService.ActionHandler(this.ShowCallLogWindowActionHandler));
                    started = true;
                }
                else
                {
                    throw new System.ApplicationException("CallLogWindowController object already initialized");
                }
            }
        }

        public void Shutdown()
        {
            lock (this)
            {
                if (started == false)
                {
                    //not started, can't shutdown
                    return;
                }

                //hide the callog window if it us showing
                if (calllogwindow != null && calllogwindow.Visible == true)
                {
                    calllogwindow.Hide();
                }

                // Once unregistered, the action no longer reaches this controller until Initialize
                // or HandleFastBootManagerProgress registers it again.
                actionlistservice.UnregisterAction("ShowCallLogWindow");

                started = false;
            }
        }

        private void ShowCallLogWindowActionHandler(Object initiator, params Object[] args)
        {
            // Accepts zero or one argument. No arguments shows the window with its filter
            // unchanged, and one ShowCallLogWindowEventArgs passes its CallType on. One argument
            // of any other non-null type, or any two arguments, throws ArgumentException.
            if (args.Length < 2)
            {
                if (started == false)
                {
                    //we are not fully loaded yet - load what we need now
                    FastBootManager.Instance.PowerupLazyBootable(this.GetType());
                }

                object arg = null;
                if (args.Length == 1)
                {
                    arg = args[0];
                    
                    // A null single argument passes this check and is treated the same as no
                    // argument.
                    if (args[0] != null && !(arg is ShowCallLogWindowEventArgs))
                    {
                        throw new System.ArgumentException("ShowCallLogWindowAction: wrong argument type.");
                    }
                }
                // Validation and the lazy power-up run on the caller's thread; only the window
                // work is marshalled to the main UI thread.
                App.MainUIThread.Execute(new MyDelegate(this.DoShow), arg);
            }
            else
            {
                throw new System.ArgumentException("ShowCallLogWindowAction: wrong number of arguments.");
            }
        }

        private delegate void MyDelegate(ShowCallLogWindowEventArgs arg);
        
        private void DoShow(ShowCallLogWindowEventArgs arg)
        {
            CallType  calltype;
            lock (this)
            {
                // CallType.Unspecified (all types) never resets the filter. A window filtered earlier to one call type
                // stays filtered when it is shown again with no argument.
                calltype = CallType.Unspecified;
                if (arg != null)
                {
                    calltype = arg.CallType;
                }

                if (calllogwindow == null)
                {
                    calllogwindow = CallLogWindow.Instance;
                    // The filter is set before the first Show, so the window appears already
                    // filtered.
                    if (calltype != CallType.Unspecified)
                    {
                        calllogwindow.FilterBy = calltype;
                    }
                    calllogwindow.Show();
                }
                else
                {
                    // An existing window may have been hidden by Shutdown, so it is shown again
                    // before filtering and activation.
                    if (calllogwindow.Visible == false)
                    {
                        calllogwindow.Show();

                    }
                    if (calltype != CallType.Unspecified)
                    {
                        calllogwindow.FilterBy = calltype;
                    }
                    // A minimized window is restored to Normal before Activate brings it to the
                    // front.
                    if (calllogwindow.WindowState == System.Windows.Forms.FormWindowState.Minimized)
                    {
                        calllogwindow.WindowState = System.Windows.Forms.FormWindowState.Normal;
                    }

                    calllogwindow.Activate();
                }
            }
        }

        /// <summary>
        /// Registers the action as soon as ActionListService powers up, before this
        /// controller starts, so a request can trigger the lazy start.
        /// </summary>
        public override void HandleFastBootManagerProgress(FastBootManager.ProgressEventArgs args)
        {
            if (args.BootAction == FastBootManager.BootActionType.Complete &&
                args.BootPhase == FastBootManager.BootPhaseType.ServicePowerup &&
                args.BootableID == typeof(ActionListService).FullName)
            {
                actionlistservice = (ActionListService)SyriFen.Framework.App.ServiceRegistry.Lookup(typeof(ActionListService).FullName);
                actionlistservice.RegisterAction("ShowCallLogWindow", new ActionListService.ActionHandler(this.ShowCallLogWindowActionHandler));
            }
        }
    }
}

/*
 * Exposes the chat log window through a "ShowChatLogWindow" action registered with
 * ActionListService, using one lazily created controller. The action is registered once
 * ActionListService finishes powering up and again in Initialize. A request that arrives before
 * the controller has started powers this bootable up lazily, and the window work then runs on the
 * main UI thread in DoShow. DoShow builds a new ChatLogWindow when none is held and otherwise
 * restores and activates the existing one. CloseWindow drops the reference so the next request
 * builds a fresh window, and Shutdown closes any window and removes the registration.
 */
using System;
using SyriFen.Framework;
using SyriFen.BootStrapper;
using SyriFen.YA3.Calllog;

namespace SyriFen.YA3.ChatLogWindow
{
    [BootableAttribute(BootableType.DockingManager, true)]
    [Prerequisite(typeof(ActionListService))]
    [MainUIThreadMember]
    public class ChatLogWindowController : StandardWindowController, IBootable
    {
        /// <summary>
        /// Created on first read of Instance, which is the only way to obtain the controller since
        /// the constructor is private.
        /// </summary>
        private static ChatLogWindowController instance;
        private ActionListService actionListService;

        // Chat Log Window
        ChatLogWindow chatLogWindow;
        
        private ChatLogWindowController()
        {
            started = false;
        }

        public static ChatLogWindowController Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new ChatLogWindowController();
                }
                return instance;
            }
        }

        public string ID
        {
            get
            {
                return "Chat Log Window Controller";
            }
        }

        /// <summary>
        /// Throws on a repeated call while started, so it returns true whenever it returns.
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
                    throw new System.ApplicationException("ChatLogWindowController object already initialized");
                }
            }
            return started;
        }

        public void Initialize()
        {
            // Running in the MainUIThread
            lock (this)
            {
                if (started == false)
                {
                    // Get references to other services
                    actionListService = (ActionListService)SyriFen.Framework.App.ServiceRegistry.Lookup(typeof(ActionListService).FullName);

                    // Register Actions
                    actionListService.RegisterAction("ShowChatLogWindow", new ActionListService.ActionHandler(ShowChatLogWindowActionHandler));

                    started = true;
                }
                else
                {
                    throw new System.ApplicationException("ChatLogWindowController object already initialized");
                }
            }
        }

        public void Shutdown()
        {
            lock (this)
            {
                if (started)
                {
                    // The window is closed but the field is not cleared here; it becomes null only
                    // through CloseWindow.
                    if (chatLogWindow != null)
                        chatLogWindow.Close();

                    // Unregister Actions
                    actionListService.UnregisterAction("ShowChatLogWindow");

                    started = false;
                }
            }
        }

        private void ShowChatLogWindowActionHandler(Object initiator, params Object[] args)
        {
            // Only an empty argument list is accepted; passing any argument throws
            // ArgumentException.
            if (args.Length == 0)
            {
                if (started == false)
                {
                    // We are not fully loaded yet - load what we need now
                    FastBootManager.Instance.PowerupLazyBootable(this.GetType());
                }
               
                // The lazy power-up runs on the calling thread before the window work is queued to
                // the main UI thread.
                App.MainUIThread.Execute(new MyDelegate(this.DoShow));
            }
            else
            {
                throw new ArgumentException("ShowChatLogWindowAction: wrong number of arguments.");
            }
        }

        private delegate void MyDelegate();
        private void DoShow()
        {
            lock (this)
            {
                if (chatLogWindow == null)
                {
                    // We don't have a Chat Log Window window
                    chatLogWindow = new ChatLogWindow(this);
                    // DisplayLog is called only on this first creation; activating an existing
                    // window does not call it again.
                    chatLogWindow.Visible = true;
                    chatLogWindow.DisplayLog();
                }
                else
                {
                    // If this window is minimized then we need to restore it
                    if (chatLogWindow.WindowState == System.Windows.Forms.FormWindowState.Minimized)
                    {
                        chatLogWindow.WindowState = System.Windows.Forms.FormWindowState.Normal;
                    }

                    chatLogWindow.Activate();
                }
            }

            return;
        }

        /// <summary>
        /// Clearing the reference makes the next DoShow construct a new window instead of
        /// activating this one.
        /// </summary>
        public void CloseWindow()
        {
            chatLogWindow = null;
        }

        /// <summary>
        /// Registers the action as soon as ActionListService powers up, before this
        /// controller starts, so a request can trigger the lazy start.
        /// </summary>
        public override void HandleFastBootManagerProgress(FastBootManager.ProgressEventArgs args)
        {
            // Only the completion of ActionListService's service power-up phase matches; every
            // other progress event is ignored.
            if (args.BootAction == FastBootManager.BootActionType.Complete &&
                args.BootPhase == FastBootManager.BootPhaseType.ServicePowerup &&
                args.BootableID == typeof(ActionListService).FullName)
            {
                // Get references to other services
                actionListService = (ActionListService)SyriFen.Framework.App.ServiceRegistry.Lookup(typeof(ActionListService).FullName);

                // Register Actions
                actionListService.RegisterAction("ShowChatLogWindow", new ActionListService.ActionHandler(ShowChatLogWindowActionHandler));
            }
        }
    }
}

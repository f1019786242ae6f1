using System;
using System.Collections;
using System.Windows.Forms;
using System.Resources;
using SyriFen.BootStrapper;
using SyriFen.Contacts;
using SyriFen.Framework;
using SyriFen.Library;
using SyriFen.MSN;
using SyriFen.Controls;
using SyriFen.Presence.WiredRedService;

namespace SyriFen.YA3.ChatWindow
{
	/// <summary>
	/// This type supports the display of tabbed chat windows.
	/// Chat windows are unique per-session.  If there is already a Session for a given session
	/// then the controller will bring the window for that session instance to the front.
	/// </summary>
	[Bootable(BootableType.DockingManager, true),
	MainUIThreadMember,
	Prerequisite("SyriFen.MSN.MSNMessengerService"),
	Prerequisite("SyriFen.Framework.ActionListService"),
	Prerequisite("SyriFen.Contacts.ContactsService"),
	Prerequisite("SyriFen.Presence.WiredRedService.WiredRedClientService")]
	public class ChatWindowController : StandardWindowController, IBootable
	{
		// Maps a chat session to a chat form, if one has been displayed for that session.
		private readonly Hashtable sessionToWindow = new Hashtable();

		// A reference to the service for interacting with the action list.
		private ActionListService actionListService;

		// A reference to the Contacts Service.
		private ContactsService contactsService;

		#region IBootable Members

		/// <summary>
		/// Powers up the controller by looking up the contacts service.
		/// </summary>
		/// <returns></returns>
		public override bool Powerup(FastBootManager mgr)
		{
			// Powerup and Initialize share the started flag, so whichever runs first wins and the
			// other throws; a second boot of either kind is treated as an error rather than
			// ignored.
			if (!this.started)
			{
				contactsService = App.ServiceRegistry.Lookup(typeof(ContactsService).FullName) as ContactsService;
				if (contactsService == null) throw new ApplicationException("Could not find ContactsService.");
				ChatSession.ReceivedFilesDir = ((AppSettingsService)App.ServiceRegistry.Lookup(typeof(AppSettingsService).FullName)).ReceivedFilesDirectory;
				// The boot manager calls Powerup only, so the actions are registered here too.
				actionListService = App.ServiceRegistry.Lookup(typeof(ActionListService).FullName) as ActionListService;
				actionListService.RegisterAction("ShowChatWindow",new ActionListService.ActionHandler(ShowChatWindowActionHandler));
				actionListService.RegisterAction("FlashChatWindow",new ActionListService.ActionHandler(FlashChatWindowActionHandler));
				// Each session started, by the user or another, gets its window before its first
				// message is handled.
				((WiredRedClientService)App.ServiceRegistry.Lookup(typeof(WiredRedClientService).FullName)).WiredRedService.ChatSessionStarted += new ChatSessionHandler(OnChatSessionStarted);
				started = true;
			}
			else
			{
				// Throwing here surfaces a double boot instead of silently re-looking up services
				// that are already held.
				throw new ApplicationException("ChatWindowController object already initialized");
			}
			return started;
		}

		/// <summary>
		/// Ends the chat session of the given window and forgets the window.
		/// </summary>
		public void EndSession(ChatWindow window)
		{
			// Ending the session and removing the window are done under the same lock as the
			// lookup in ShowChatWindowActionHandler, so a show request cannot find a window whose
			// session is half ended.
			lock (this)
			{		
				window.EndSession();
				// The key must be the same session object that was used to store the window,
				// otherwise the entry stays and a later show request reuses a dead window.
				sessionToWindow.Remove(window.Session);	
			}
		}

		/// <summary>
		/// Returns the first contact whose messenger login matches, or null when there is none;
		/// with several matches only the first is used.
		/// </summary>
		public IContact FindIContact(IWiredRedContact wrc)
		{
			IContact[] contacts = this.contactsService.GetContactsByMessengerLoginName(wrc.LoginName);
			if (contacts != null && contacts.Length >= 1)
				return contacts[0];
			else
				return null;
		}

		#endregion

		#region IBootable Members

		/// <summary>
		/// Our bootable identifier.
		/// </summary>
		string IBootable.ID
		{
			get { return ("Chat Window Controller"); }
		}

		/// <summary>
		/// Initializes the service
		/// </summary>
		public void Initialize()
		{
			if (!started)
			{
				contactsService = App.ServiceRegistry.Lookup(typeof(ContactsService).FullName) as ContactsService;
				if (contactsService == null) throw new ApplicationException("Could not find ContactsService.");
				ChatSession.ReceivedFilesDir = ((AppSettingsService)App.ServiceRegistry.Lookup(typeof(AppSettingsService).FullName)).ReceivedFilesDirectory;

				//Get the action list and register the actions
				actionListService = App.ServiceRegistry.Lookup(typeof(ActionListService).FullName) as ActionListService;
				actionListService.RegisterAction("ShowChatWindow",new ActionListService.ActionHandler(ShowChatWindowActionHandler));
				actionListService.RegisterAction("FlashChatWindow",new ActionListService.ActionHandler(FlashChatWindowActionHandler));
				started = true;
			}
			else
			{
				throw new ApplicationException("ChatWindowController object already initialized");
			}
		}

		/// <summary>
		/// Shuts down the service, cleaning up any state, memory, or other resources needed by it.
		/// </summary>
		public void Shutdown()
		{
			// EndSession also locks this; the lock is re-entrant on the same thread, so calling it
			// from inside this block does not deadlock.
			lock (this)
			{	
				//Unregister the action
				actionListService.UnregisterAction("ShowChatWindow");
				actionListService.UnregisterAction("FlashChatWindow");
				((WiredRedClientService)App.ServiceRegistry.Lookup(typeof(WiredRedClientService).FullName)).WiredRedService.ChatSessionStarted -= new ChatSessionHandler(OnChatSessionStarted);

				//End any chat sessions and close all chat windows
				//Create a copy of the values stored in the hashsheet so that we can modify the hasetable within the loop
				ArrayList copy = new ArrayList(this.sessionToWindow.Values);
				foreach(ChatWindow window in copy)
				{
					this.EndSession(window);
				}

				// Clearing started lets a later action request power the controller up again
				// through the lazy boot path.
				this.started = false;
			}
		}

		#endregion

		/// <summary>
		/// Shows a MessageBox telling the user that the file(s) have been sent to the other user.
		/// </summary>
		/// <param name="filenames">An array of containing the names of the files that have been sent.</param>
		private static void ShowFilesSentMessageBox(string[] filenames)
		{
			ResourceManager resmgr = ResourceHelper.GetResourceManager();
			string textKey;
			// Several names are joined with newlines and no trailing newline, e.g. a, b, c becomes
			// "a\nb\nc"; the text after %% is handed with the resource key to MessageHelper.
			if (filenames.Length > 1)
			{
				string filenamelist = "";
				for (int i = 0; i < filenames.Length-1; i++)
				{
					filenamelist += filenames[i] + "\n";
				}
				filenamelist += filenames[filenames.Length-1];
				textKey = "sentchatfilesmessage%%" + filenamelist;
			}
			else
			{
				// Callers only reach here when Filenames has at least one entry, so index 0
				// exists.
				textKey = "sentchatfilemessage%%" + filenames[0];
			}
			MessageHelper.ShowMessage("sentchatfiles", null, textKey, null, resmgr);
		}

		private void FlashChatWindowActionHandler(object initiator, params object[] args)
		{
			//if the ChatWindowController is lazy-booted, go ahead and fire it up now
			if (!this.started) FastBootManager.Instance.PowerupLazyBootable(this.GetType());

			IChatSession session = args[0] as IChatSession;
			if (session == null)
				return;

			// Flashing never creates a window; a session that has not been shown yet is ignored.
			ChatWindow window = sessionToWindow[session] as ChatWindow;

			if (window == null) 
				return;

			Win32Utility.FlashWInfo flashinfo = new Win32Utility.FlashWInfo();
			// cbSize is the byte size of the FLASHWINFO structure passed to FlashWindowEx, so the
			// structure layout and this value must agree.
			flashinfo.cbSize = 20;
			// Reading Handle forces creation of the native window if it does not exist yet.
			flashinfo.hWnd = window.Handle.ToInt32();
			flashinfo.dwFlags = 2;
			flashinfo.uCount = 30;
			flashinfo.dwTimeout = 0;
			Win32Utility.FlashWindowEx(ref flashinfo);

			// Records the flashing state on the window so it can react to it.
			window.Flashing = true;
		}

		private void OnChatSessionStarted(object sender, IChatSession session)
		{
			App.MainUIThread.Execute(new ActionListService.ActionHandler(ShowChatWindowActionHandler), this, new object[] {session});
		}

		private void ShowChatWindowActionHandler(object initiator, params object[] args)
		{
			//if the ChatWindowController is lazy-booted, go ahead and fire it up now
			if (!this.started) FastBootManager.Instance.PowerupLazyBootable(this.GetType());

			IChatSession session = args[0] as IChatSession;
			if(session == null)
				return;

			ChatWindow window;
			bool noactivate = false;
			// Read once before the lock; the same value decides whether files trigger a message
			// box and whether the window is shown at all.
			bool fileTransferOnly = session.FileTransferOnly;

			lock (this)
			{
				//If a window has already been displayed for the given session then we will show it
				//instead of creating another one.
				if(sessionToWindow[session] != null)
				{
					window = sessionToWindow[session] as ChatWindow;
					if (window != null && window.WindowState == FormWindowState.Minimized)
						window.WindowState = FormWindowState.Normal;
				}
				//Otherwise we will create a new form for the session and save it in the hashtable
				else
				{
					window = new ChatWindow(this, session);
					sessionToWindow[session] = window;
					// Incoming chats open minimized and are not activated, so an unsolicited chat
					// does not take focus from the user.
					if (!session.InitiatedByMe && !fileTransferOnly)
					{
						window.WindowState = FormWindowState.Minimized;
						noactivate = true;
					}
                    
					//relocate the brand new window if it is on top of an existing chat window
					if (sessionToWindow.Count > 1)
					{
						//calculate the magic values for use in the test
						int badXCondition = Int32.MaxValue;
						int badYCondition = Int32.MaxValue;
						foreach (ChatWindow cw in sessionToWindow.Values)
						{
							// The loop also compares the new window with itself, giving a distance
							// of 0; as written both minimums are therefore always 0 and the
							// staggering block below always runs.
							if (Math.Abs(window.Left - cw.Left) < badXCondition) 
								badXCondition = Math.Abs(window.Left - cw.Left);
							if (Math.Abs(window.Top - cw.Top) < badYCondition) 
								badYCondition = Math.Abs(window.Top - cw.Top);
						}
						//check if the current window is in a bad position
						if ((badXCondition < 10) && (badYCondition < 10))
						{
							//find the desired point by enclosing the existing chat windows in a box
							int bottom = 0;
							int right = 0;
							int top = Int32.MaxValue;
							int left = Int32.MaxValue;
							foreach (ChatWindow cw in sessionToWindow.Values)
							{
								if (cw.Left < left) 
									left = cw.Left;
								if (cw.Top < top) 
									top = cw.Top;
								// right and bottom track the largest Left and Top, not the far
								// edges of the windows, so the box spans the windows' top left
								// corners.
								if (cw.Left > right) 
									right = cw.Left;
								if (cw.Top > bottom) 
									bottom = cw.Top;
							}
							//move the top corner 10 pixels up and left and relocate the window there
							int desiredTop = top - 10;
							// Example: with the leftmost window at (100, 80) the new window goes
							// to (90, 70); if either coordinate would fall below 20 the other
							// branch is used.
							int desiredLeft = left-10;
							//if the desired location is both close to the box and legal then move the window there
							if ((desiredLeft >= 20) && (desiredTop >= 20))
							{
								window.Top = desiredTop;
								window.Left = desiredLeft;
							}
							//otherwise move it inside and down the box and repair the location if it hangs offscreen
							else
							{
								// Places the window 10 pixels past the furthest top left corner;
								// the helper then pulls it back with a 10 pixel margin if it runs
								// off the screen.
								window.Top = bottom + 10;
								window.Left = right + 10;
								Gfx.ForceLocationOnScreen(window,10);
							}
						}
					}
				}

				// Send any files?
				if (session.Filenames != null && session.Filenames.Length > 0)
				{
					// Files are sent on every show request that carries filenames, including
					// requests for a session whose window already exists.
					session.SendFiles(session.Filenames);
					if (fileTransferOnly)
					{
						// A file transfer only session never shows a chat window, so this message
						// box is the only feedback the user gets.
						ShowFilesSentMessageBox(session.Filenames);
					}
				}
			} // lock()

			// Show and Activate run outside the lock so that events pumped by DoEvents cannot
			// re-enter a locked section.
			if (window != null)
			{
				if (!fileTransferOnly)
				{
					window.Show();
					// Pumps pending messages so the window is painted before it is activated.
					System.Windows.Forms.Application.DoEvents();
				}

				//activate the form if it isn't a file transfer and we aren't receiving one.
				if(!fileTransferOnly && !noactivate) window.Activate();
			}
		}

		public override void HandleFastBootManagerProgress(FastBootManager.ProgressEventArgs args)
		{	
			// When the action list service is lazy booted after this controller, its actions are
			// registered here once the service finishes booting.
			if((args.BootAction == FastBootManager.BootActionType.Complete) && (args.BootPhase == FastBootManager.BootPhaseType.ServicePowerup) && (args.BootableID == typeof(ActionListService).FullName))
			{
				//Get the action list and register the actions
				actionListService = App.ServiceRegistry.Lookup(typeof(ActionListService).FullName) as ActionListService;
				actionListService.RegisterAction("ShowChatWindow",new ActionListService.ActionHandler(ShowChatWindowActionHandler));
				actionListService.RegisterAction("FlashChatWindow",new ActionListService.ActionHandler(FlashChatWindowActionHandler));
			}
		}
	}
}

/*
 * Registers six named action handlers with the action list service when booted, each tied to the
 * main UI thread's synchronizing object, and removes them on shutdown. The handlers open chats,
 * contact details, links, shell targets, mail compose windows and file transfers, reading their
 * inputs from fixed positions in the untyped args array. Failures are logged or turned into
 * ShowMessage actions, whose message keys carry extra values after a %% separator. Initialize must
 * run before any handler fires, because it fills in the action list service that every handler and
 * UnregisterActions use.
 */
using System;
using System.Diagnostics;
using System.Security.Principal;
using System.Windows.Forms;
using SyriFen.BootStrapper;
using SyriFen.Application;
using SyriFen.Contacts;
using SyriFen.Framework;
using App = SyriFen.Framework.App;
using SyriFen.PIMSearch;
using SyriFen.Presence;
using SyriFen.Presence.WiredRedService;
using SyriFen.YA3.ContactResolver;
using SyriFen.Library;

namespace SyriFen.YA3.Services {
	/// <summary>
	/// YAActionsRepositoryService
	/// </summary>
	[PrerequisiteAttribute("SyriFen.MSN.MSNMessengerService")]
	[PrerequisiteAttribute("SyriFen.Presence.WiredRedService.WiredRedClientService")]
	[Bootable(BootableType.Service)]
	[PrerequisiteAttribute("SyriFen.Contacts.ContactsService")]
	[PrerequisiteAttribute("SyriFen.YA3.ContactResolver.ContactResolverService")]
	[PrerequisiteAttribute("SyriFen.Framework.ActionListService")]
	public class YAActionsRepositoryService : StandardService, IBootable {
		#region --- singleton implementation

		private static YAActionsRepositoryService instance = null;
		public static YAActionsRepositoryService Instance {
			get {
				// Locking on the type object makes two threads that both find instance null create
				// only one instance.
				lock (typeof(YAActionsRepositoryService)) {	
					if (instance == null)
						instance = new YAActionsRepositoryService();
					return instance;
				}
			}
		}		
		#endregion
		private ActionListService actionListService = null;

		void IBootable.Initialize() {
			lock(this) {
				// The started flag, checked under lock(this), turns a repeated Initialize into a
				// no-op. The service adds itself to the registry only after its actions are
				// registered.
				if (started == false) {
					actionListService = (ActionListService) App.ServiceRegistry.Lookup(typeof(ActionListService).FullName);

					RegisterActions();
					
					App.ServiceRegistry.Add(GetType().FullName, this);

					started = true;
				}
			}
		}
		
		void IBootable.Shutdown() {
			lock(this) {
				// Undoes Initialize in reverse order: the registry entry goes first, then the
				// actions. A Shutdown without a prior Initialize does nothing.
				if (started == true) {	
					App.ServiceRegistry.Remove(GetType().FullName);

					UnregisterActions();

					started = false;
				}
			}
		}
		
		string IBootable.ID { get { return "YAActions Repository Service"; } }

		#region --- Action Handler Registration ---

		private void RegisterActions() {
			// Each name registered here must also appear in UnregisterActions and match the name
			// callers pass to ExecuteAction.
			actionListService.RegisterAction("ChatMessengerContact",    new ActionListService.ActionHandler(this.ChatMessengerContactActionHandler),  App.MainUIThread.SynchronizingObject);
			actionListService.RegisterAction("ShowContactDetails",      new ActionListService.ActionHandler(this.ShowContactDetailsActionHandler),    App.MainUIThread.SynchronizingObject);
			actionListService.RegisterAction("ShowLinkInBrowser",       new ActionListService.ActionHandler(this.ShowLinkInBrowserHandler),           App.MainUIThread.SynchronizingObject);
			actionListService.RegisterAction("LaunchShellProcess",      new ActionListService.ActionHandler(this.LaunchShellProcessHandler),          App.MainUIThread.SynchronizingObject);
			actionListService.RegisterAction("LaunchEmail",             new ActionListService.ActionHandler(this.LaunchEmailHandler),                 App.MainUIThread.SynchronizingObject);
			actionListService.RegisterAction("DoFileTransfer",          new ActionListService.ActionHandler(this.DoFileTransferHandler),              App.MainUIThread.SynchronizingObject);
		}

		private void UnregisterActions() {
			actionListService.UnregisterAction("ChatMessengerContact");
			actionListService.UnregisterAction("ShowContactDetails");
			actionListService.UnregisterAction("ShowLinkInBrowser");
			actionListService.UnregisterAction("LaunchShellProcess");
			actionListService.UnregisterAction("LaunchEmail");
			actionListService.UnregisterAction("DoFileTransfer");
		}
		#endregion

		#region --- Action Handlers ---

		private void ChatMessengerContactActionHandler (Object initiator, params Object[] args) {
			// args[0] must be an IPresenceContact. Anything else, or a null, makes the handler
			// return without acting.
			IPresenceContact contact = args[0] as IPresenceContact;

			if (contact == null)
				return;

			// The chat always goes through the MSN messenger service, whatever the contact's
			// provider.
			IPresenceService presenceService = (IPresenceService) App.ServiceRegistry.Lookup(typeof(SyriFen.MSN.MSNMessengerService).FullName);
			try {
				presenceService.Chat(contact);
			} catch (SyriFen.MSN.MSNChatToSelfException) {
                Log.LogWarning("YAActionsRepositoryService", "Chat to self");

				// Only MSN contacts get the msn message keys; every other provider falls through
				// to the lcs keys.
				if (contact.PresenceProvider == PresenceProvider.MSN)
					actionListService.ExecuteAction("ShowMessage", this, "warninglowercase", "msnchaterror", "selfchat%%" + contact.LoginName);
				else
					actionListService.ExecuteAction("ShowMessage", this, "warninglowercase", "lcschaterror", "selfchat%%" + contact.LoginName);
			} catch (Exception ex) {
				Log.LogError("YAActionsRepositoryService", "Problem starting chat", ex);

				if (contact.PresenceProvider == PresenceProvider.MSN)
					actionListService.ExecuteAction("ShowMessage", this, "errorlowercase", "msnchaterror", "msnstartchatwith%%" + contact.LoginName, ex.ToString());
				else
					actionListService.ExecuteAction("ShowMessage", this, "errorlowercase", "lcschaterror", "lcsstartchatwith%%" + contact.LoginName, ex.ToString());
			}
		}

		private void ShowLinkInBrowserHandler(Object initiator, params Object[] args) {
			String uri = args[0] as String;

			try {
				Cursor previousCursor = Cursor.Current;
				Cursor.Current = Cursors.WaitCursor;

				// Process.Start can return null when no new process is started, so the wait is
				// skipped then. Otherwise the wait lasts at most 1000 ms.
				Process resultingProcess = Process.Start(uri);

				if (resultingProcess != null)
					resultingProcess.WaitForInputIdle(1000);

				Cursor.Current = previousCursor;
			} catch (System.ComponentModel.Win32Exception ex) {
				string reason = "unabletostartbrowser";
				// Unlisted codes keep the default reason, and so does 0x04. For example, code 5
				// yields the message payload "accessdenied%%" followed by the uri.
				switch (ex.NativeErrorCode) {
					case 0x02:	// FileNotFound
						reason = "filenotfound";
						break;
					case 0x03:	// PathNotFound
						reason = "pathnotfound";
						break;
					case 0x05:	// AccessDenied
						reason = "accessdenied";
						break;
					case 0x35:	// BadNetPath
						reason = "badnetpath";
						break;
					case 0x04:
						break;
				}

				Log.LogError("YAActionsRepositoryService", reason + " - " + uri, ex);
				actionListService.ExecuteAction("ShowMessage", this, "errorlowercase", "erroruppercase", reason + "%%" + uri, ex.ToString());
			} catch (Exception ex) {
				// Every non-Win32 failure is reported as filenotfound, whatever its cause.
				Log.LogError("YAActionsRepositoryService", "couldn't find or open file - " + uri, ex);
				actionListService.ExecuteAction("ShowMessage", this, "errorlowercase", "erroruppercase", "filenotfound%%" + uri, ex.ToString());
			}
		}		

		private void LaunchEmailHandler(Object initiator, params Object[] args) {
			// The direct cast sits outside the try, so a non-string args[0] throws out of the
			// handler.
			string mailto = (string)args[0];

			// default mail client not specifing all args does not work w/ eudora
			// and still works in outlook
			string sep = "; ";
			using (Microsoft.Win32.RegistryKey mailClient = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Clients\Mail")) {
				if(mailClient != null && object.Equals(mailClient.GetValue(String.Empty), "Eudora")) {
					sep = ", ";
				}
			}

			// Every arg after the first is appended to the address with the separator. For
			// example, "a@x" and "b@y" give "a@x; b@y", or "a@x, b@y" when Eudora is the client.
			for(int i = 1; i < args.Length; i++)
				mailto += sep + (string)args[i];

			try {
				Cursor previousCursor = Cursor.Current;
				Cursor.Current = Cursors.WaitCursor;

				int parmsBegin = mailto.IndexOf('?') + 1;
				string firstHalf = mailto.Substring(0, parmsBegin);
				string secondHalf = mailto.Substring(parmsBegin, mailto.Length - firstHalf.Length);
				secondHalf = secondHalf.Replace("?", "%3F");
				mailto = firstHalf + secondHalf;

				// Mono opens no mailto: link by itself: on Unix the desktop's opener hands it to the
				// mail client.
				Process resultingProcess = System.Environment.OSVersion.Platform == PlatformID.Unix ?
					Process.Start("xdg-open", "\"mailto:" + mailto + "\"") : Process.Start("mailto:" + mailto);

				if(resultingProcess != null)
					resultingProcess.WaitForInputIdle(1000);

				Cursor.Current = previousCursor;
			} catch (System.ComponentModel.Win32Exception ex) {
				Log.LogError("YAActionsRepositoryService", "Seems to be no default mail client", ex);
				actionListService.ExecuteAction("ShowMessage", this, "errorlowercase", "erroruppercase", "unabletoopenmailclient", ex.ToString());
			} catch (Exception ex) {
				Log.LogError("YAActionsRepositoryService", "Unable to find or open mail client", ex);
				actionListService.ExecuteAction("ShowMessage", this, "errorlowercase", "erroruppercase", "unabletostartmailclient", ex.ToString());
			}
		}
		
		private void LaunchShellProcessHandler(Object initiator, params Object[] args) {
			String path = args[0] as String;

			try {
				Cursor previousCursor = Cursor.Current;
				Cursor.Current = Cursors.WaitCursor;

				// UseShellExecute opens documents and URLs with their associated program.
				// ErrorDialog asks the shell to show its own dialog when the start fails.
				Process resultingProcess = Process.Start(new ProcessStartInfo(path) { UseShellExecute = true, ErrorDialog = true } );
				if (resultingProcess != null)
					resultingProcess.WaitForInputIdle(1000);

				Cursor.Current = previousCursor;
			} catch (Exception ex) {
				// A Win32Exception is neither logged nor reported here, since ErrorDialog has
				// already requested the shell's dialog.
				if (!(ex is System.ComponentModel.Win32Exception)) {
					Log.LogError("YAActionsRepositoryService", "Could not find or open given file", ex);
					actionListService.ExecuteAction("ShowMessage", this, "errorlowercase", "erroruppercase", "unabletostartshellproc%%" + path, ex.ToString());
				}
			}
		}

		private void ShowContactDetailsActionHandler (Object initiator, params Object[] args) {
			Result contactResult = args[0] as Result;

			if (contactResult == null)
				return;

			PIMIndexService pimService = (PIMIndexService) App.ServiceRegistry.Lookup(typeof(PIMIndexService).FullName);

			// Negative IDs mark contacts from the PIM index, which need an active index to show.
			// An entry with a non-negative ID is handed to EditContact instead. A negative ID with
			// no active index does nothing.
			if (contactResult.MultipleMatches) {
				contactResult.ShowContactChooserDialog();
			} else if (contactResult.SelectedContact != null && contactResult.SelectedContact.ID < 0 && 
				pimService.PIMIndex.ActivePIMIndex != null && pimService.PIMIndex.ActivePIMIndex.Length > 0) {

				try {
					// If the index is not a DtsSearchEngine, the cast throws and the catch below
					// logs the failure.
					SyriFen.Search.Engine.IDataSourceFactory dfactory = ((SyriFen.Search.Engine.DtsSearchEngine) pimService.PIMIndex).GetDataSourceFactory(pimService.PIMIndex.ActivePIMIndex);
					SyriFen.Search.Engine.IDataSourceParameters pmeters = pimService.PIMIndex.GetPIMIndex(pimService.PIMIndex.ActivePIMIndex).DataSourceParameters;
					SyriFen.Search.PIMSearch.PIMDataSource pimDS = dfactory.CreateDataSource(pmeters) as SyriFen.Search.PIMSearch.PIMDataSource;
					SyriFen.Search.PIMSearch.PIMContact pimContact = contactResult.SelectedContact as SyriFen.Search.PIMSearch.PIMContact;

					if (pimDS != null && pimContact != null)
						pimDS.ShowContact(pimContact.PimID);
				} catch (Exception ex) {
					Log.LogError("YAActionsRepositoryService", "ShowContactDetailsActionHandler", ex);
				}
			} else if (contactResult.SelectedContact != null && contactResult.SelectedContact.ID >= 0) {
				actionListService.ExecuteAction("EditContact", this, contactResult.SelectedContact);
			}
		}

		private void DoFileTransferHandler (Object initiator, params Object[] args) {
			IChatSession session = args[0] as IChatSession;
			// The args are positional: chat session, invitees, then file paths. Any entry of the
			// wrong type becomes null.
			IWiredRedContact[] invitees = args[1] as IWiredRedContact[];
			string[] filesToSend = args[2] as string[];

			if (filesToSend == null || filesToSend.Length == 0)
				return;

			// Max Files -- set to 10
			// Max total size has been limited to 10 Megabytes

			WiredRedClientService wiredRedService = (WiredRedClientService) App.ServiceRegistry.Lookup(typeof(WiredRedClientService).FullName);
			if (wiredRedService == null) {
				// This exception is not caught here, so it propagates to whoever ran the action.
				throw new ApplicationException("Lookup of presence service failed");
			}

			SyriFen.Presence.WiredRedService.WiredRedService service = wiredRedService.WiredRedService;

			bool resultSet = true;	
			long totalSize = 0;
			// The loop stops at the first failing file, so the user sees only one message. Folders
			// are checked before readability, and readability before the running size.
			foreach (string str in filesToSend) {

				if (System.IO.Directory.Exists(str)) {
					resultSet = false;
					actionListService.ExecuteAction("ShowMessage", this, "errorlowercase", "erroruppercase", "cannotsendfolder");
					break;
				} 

				if (!IOTools.FileExistsAndIsReadable(str)) {
					resultSet = false;
					// Backslashes in the path are doubled in the payload, so "C:\a.txt" is sent as
					// "C:\\a.txt".
					actionListService.ExecuteAction("ShowMessage", this, "errorlowercase", "erroruppercase", "erroraccessingfile%%" + str.Replace("\\", "\\\\"));
					break;
				}

				totalSize += IOTools.FileSize(str);
				// 10485760 is 10 × 1024 × 1024 bytes, checked against the running total. For
				// example, with three 4 MB files the total goes 4, 8, then 12 MB, so the third
				// file stops the transfer.
				if (totalSize > 10485760) {
					resultSet = false;
					int description = 10;
					actionListService.ExecuteAction("ShowMessage", this, "errorlowercase", "erroruppercase", "errorfilestoolarge%%" + description);
					break;
				}
			}

			if (!resultSet)
				return;

			// The count is checked only after every file has passed the loop, so eleven small
			// readable files are still rejected here.
			if (filesToSend.Length > 10) {
				actionListService.ExecuteAction("ShowMessage", this, "errorlowercase", "erroruppercase", "errortoomanyfilessent%%" + 10);
				return;
			}

			// Without a session, a new transfer session is created for the invitees, and the
			// handler returns silently when there are none. With a session, the files are sent
			// within it.
			if (session == null) {
				if (invitees == null)
					return;
				service.CreateFileTransferSession(invitees, filesToSend);
			} else {
				session.SendFiles(filesToSend);
			}
		}
		#endregion
	}
}

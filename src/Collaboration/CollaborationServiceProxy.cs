/*
 * Bridges the client to the collaboration server so users can start web or video collaborations.
 * It boots as a service after the app-settings, WiredRed client and action-list services, then
 * registers a StartCollaboration action. That action hands its arguments to a pool thread. The
 * pool thread asks the YA server over .NET remoting to create the collaboration, invites online
 * WiredRed contacts with the per-participant links, and can mail the link and open the host link
 * in a browser. An interlocked flag allows only one start at a time, and Initialize must run
 * before the public methods because they use the services and settings it stores.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Resources;
using System.Threading;
using System.Windows.Forms;

using Contacts = SyriFen.Contacts;
using Search = SyriFen.Search;
using SyriFen.BootStrapper;
using SyriFen.Controls;
using SyriFen.Framework;
using SyriFen.Library;
using SyriFen.Presence;
using SyriFen.Presence.WiredRedService;
using SyriFen.YA3;

namespace SyriFen.Collaboration
{
	[BootableAttribute(BootableType.Service)]
	[PrerequisiteAttribute("SyriFen.YA3.AppSettingsService")]
	[PrerequisiteAttribute("SyriFen.Presence.WiredRedService.WiredRedClientService")]
	[PrerequisiteAttribute("SyriFen.Framework.ActionListService")]
	public partial class CollaborationServiceProxy : StandardService, IBootable
	{
		// Language Map Hash Table
		private readonly Hashtable languageMap;

		/// <summary>
		/// Holds the languageMap value for the current UI language as a string, or empty when that
		/// code is not mapped; OpenURL appends it as a language parameter only when it is not
		/// empty.
		/// </summary>
		private string		languageIdx;
		/// <summary>
		/// Set only in teleworker mode during Initialize; OpenURL writes these in place of the host
		/// and port of every URL it opens.
		/// </summary>
		private string		replaceIP;
		private string		replacePort;
		/// <summary>
		/// Is 0 when idle and 1 while a start is queued or running; it is read and changed only
		/// through Interlocked, so the UI thread and the pool thread see the same value.
		/// </summary>
		private int			startingCollaboration	= 0;
		private Form		msgBox					= null;

		private IWiredRedService	wiredRedService			= null;
		private ICollabInviter		collabInviterService	= null;
		private AppSettingsService	appSettingsSvc			= null;
		private ActionListService	actionListService		= null;

		/// <summary>
		/// Reads the YA server address from the YA settings, falling back to localhost when the
		/// settings or the entry are missing or empty.
		/// </summary>
		private static string YAServerIP
		{
			get
			{
				string _result = null;

				if ( MainClass.YASettings != null )
				{
					_result = MainClass.YASettings["YAAccountInfo_ServerIP"];
				}

				if ( _result == null || _result.Length <= 0 )
				{
					_result = "localhost";
				}

				return _result;
			}
		}

		/// <summary>
		/// Uses the same fallback rule as YAServerIP, with 2114 as the port when no value is set.
		/// </summary>
		private static string YAServerPort
		{
			get
			{
				string _result = null;

				if ( MainClass.YASettings != null )
				{
					_result = MainClass.YASettings["YAAccountInfo_ServerPort"];
				}

				if ( _result == null || _result.Length <= 0 )
				{
					_result = "2114";
				}

				return _result;
			}
		}

		/// <summary>
		/// Private so that Instance is the only way to create the proxy; fills the culture-to-index
		/// table used to pick languageIdx, where en-US and en-GB share one value.
		/// </summary>
		private CollaborationServiceProxy()
		{
			languageMap = new Hashtable();
			languageMap["en-US"] = 1;
			languageMap["en-GB"] = 1;
			languageMap["nl-NL"] = 2;
			languageMap["fr-CA"] = 3;
			languageMap["fr-FR"] = 4;
			languageMap["de-DE"] = 5;
			languageMap["it-IT"] = 6;
			languageMap["pt-BR"] = 7; // Brazilian Portuguese is used for both Portuguese language codes
			languageMap["pt-PT"] = 7;
			languageMap["es-ES"] = 8;
			languageMap["es-MX"] = 9;
		}

		#region Private Struct

		private struct StartCollaborationSettings
		{
			public Contacts.IContact[]	contacts;
			public CollaborationSettings	collabSettings;
			public bool						join;
			public string[]					inviteEmailRecipients;
		}

		#endregion

		private static CollaborationServiceProxy instance;

		/// <summary>
		/// Creates the single instance lazily; the lock on the type stops two threads from each
		/// building one.
		/// </summary>
		public static CollaborationServiceProxy Instance
		{
			get
			{
				lock(typeof(CollaborationServiceProxy)) 
				{
					if(instance==null)
					{
						instance=new CollaborationServiceProxy();
					}
					return instance;
				}
			}
		}

		/// <summary>
		/// Runs only while started is false. Each required service is looked up in turn, and a
		/// missing one throws ApplicationException before the proxy adds itself to the registry or
		/// sets started. The action is registered with the main UI thread's synchronizing object.
		/// </summary>
		void IBootable.Initialize() 
		{ 
			lock(this)
			{
				if (started == false)
				{
					appSettingsSvc = (AppSettingsService)App.ServiceRegistry.Lookup(typeof(AppSettingsService).FullName);
					if (appSettingsSvc == null)
					{
						throw new ApplicationException("Cannot find " + typeof(AppSettingsService).FullName + "service");
					}

					WiredRedClientService wClientService =
						(WiredRedClientService)App.ServiceRegistry.Lookup(typeof(WiredRedClientService).FullName);
					if ( wClientService == null )
					{
						throw new ApplicationException("Cannot find " + typeof(WiredRedClientService).FullName + "service");
					}

					wiredRedService = wClientService.WiredRedService;

					// The WiredRed service must also implement ICollabInviter, because Invite
					// sends every invitation through it.
					collabInviterService = wiredRedService as ICollabInviter;
					if ( collabInviterService == null )
					{
						throw new ApplicationException("Cannot get reference to the ICollabInviter service");
					}

					actionListService = (ActionListService)App.ServiceRegistry.Lookup(typeof(ActionListService).FullName);
					if ( actionListService == null )
					{
						throw new ApplicationException("Cannot find " + typeof(ActionListService).FullName + "service");
					}
					actionListService.RegisterAction("StartCollaboration", new ActionListService.ActionHandler(StartCollaborationActionHandler), App.MainUIThread.SynchronizingObject);

					LanguageService languageSvc =
						(LanguageService)App.ServiceRegistry.Lookup(typeof(LanguageService).FullName);
					if (languageSvc == null)
					{
						throw new ApplicationException("Cannot find " + typeof(LanguageService).FullName + " service");
					}

					languageIdx = string.Empty;
					// Example: a current code of fr-FR gives languageIdx "4", while a code absent
					// from the map leaves it empty.
					if (languageMap[languageSvc.CurrentLanguageCode] != null)
					{
						languageIdx = languageMap[languageSvc.CurrentLanguageCode].ToString();
					}

					if (appSettingsSvc.RunInTeleworkerMode == true)
					{
						replaceIP = "127.0.0.1";
						replacePort = "37000";
					}

					App.ServiceRegistry.Add(this.GetType().FullName, this);
			
					started = true;
				}
			}
		}

		/// <summary>
		/// Undoes Initialize only when started: it closes any open message form, drops the
		/// StartCollaboration action and removes the proxy from the registry.
		/// </summary>
		void IBootable.Shutdown()
		{ 
			lock(this)
			{
				if (started == true)
				{
					if ( msgBox != null )
					{
						msgBox.Hide();
						msgBox.Close();
						msgBox = null;
					}
					actionListService.UnregisterAction("StartCollaboration");
					App.ServiceRegistry.Remove(this.GetType().FullName);

					started = false; 
				}
			}
		}

		string IBootable.ID { get { return "CollaborationServiceProxy Service"; } }

		#region Public

		/// <summary>
		/// Registers the TCP remoting channel, gets a proxy to the YA server's CollaborationService
		/// and unregisters the channel in finally, even when the call throws. The request carries
		/// the collaboration server address and port from the app settings. Returns the link that
		/// DoStartCollaboration mails; the out values give the host link and the links that Invite
		/// matches to contacts by index.
		/// </summary>
		public string CreateCollaboration
		(
			CollaborationSettings collabSettings, 
			Contacts.IContact[] contacts,
			out string collabURLForHost,
			out string[] collabURLsForParticipants
		)
		{
			try
			{
				RemotingTcpChannel.RegisterChannel();
				ICollaborationService svr =
					System.Activator.GetObject(
						typeof(SyriFen.Collaboration.ICollaborationService),
						"tcp://" + YAServerIP + ":" + YAServerPort + "/YAServer/CollaborationService"
					) as ICollaborationService;

				if (svr == null) 
				{
					throw new ApplicationException("Could not connect to YA Server.");
				}

				return svr.CreateCollaborationWithNewContact(
					new IPPortPair(appSettingsSvc.CollabServerIP, appSettingsSvc.CollabServerPort),
					collabSettings, contacts, out collabURLForHost, out collabURLsForParticipants);
			}
			finally
			{
				RemotingTcpChannel.UnregisterChannel();
			}
		}

		/// <summary>
		/// Uses the same channel and proxy pattern as CreateCollaboration to remove the
		/// collaboration named by collabDN.
		/// </summary>
		public void DeleteCollaboration(string collabDN)
		{
			try
			{
				RemotingTcpChannel.RegisterChannel();
				ICollaborationService svr =
					System.Activator.GetObject
					(
						typeof(SyriFen.Collaboration.ICollaborationService),
						"tcp://" + YAServerIP + ":" + YAServerPort + "/YAServer/CollaborationService"
					) as ICollaborationService;

				if (svr == null) 
				{
					throw new ApplicationException("Could not connect to YA Server.");
				}

				svr.DeleteCollaboration(
					new IPPortPair(appSettingsSvc.CollabServerIP, appSettingsSvc.CollabServerPort),
					collabDN);
			}
			finally
			{
				RemotingTcpChannel.UnregisterChannel();
			}
		}

		/// <summary>
		/// Uses the same channel pattern and returns the server's collaborations link for userDN.
		/// </summary>
		public string GetCollaborationsURL(string userDN)
		{
			try
			{
				RemotingTcpChannel.RegisterChannel();
				ICollaborationService svr = System.Activator.GetObject
				(
					typeof(SyriFen.Collaboration.ICollaborationService),
					"tcp://" + YAServerIP + ":" + YAServerPort + "/YAServer/CollaborationService"
				) as ICollaborationService;

				if (svr == null) 
				{
					throw new ApplicationException("Could not connect to YA Server.");
				}

				return svr.GetCollaborationsURL(
					new IPPortPair(appSettingsSvc.CollabServerIP, appSettingsSvc.CollabServerPort),
					userDN);
			}
			finally
			{
				RemotingTcpChannel.UnregisterChannel();
			}
		}

		/// <summary>
		/// Uses the same channel pattern and returns the settings of the collaborations the server
		/// lists for userDN.
		/// </summary>
		public CollaborationSettings[] GetCollaborations(string userDN)
		{
			try
			{
				RemotingTcpChannel.RegisterChannel();
				ICollaborationService svr =
					System.Activator.GetObject
					(
						typeof(SyriFen.Collaboration.ICollaborationService),
						"tcp://" + YAServerIP + ":" + YAServerPort + "/YAServer/CollaborationService"
					) as ICollaborationService;

				if (svr == null) 
				{
					throw new ApplicationException("Could not connect to YA Server.");
				}

				return svr.GetCollaborations(
					new IPPortPair(appSettingsSvc.CollabServerIP, appSettingsSvc.CollabServerPort),
					userDN);
			}
			finally
			{
				RemotingTcpChannel.UnregisterChannel();
			}
		}
		#endregion

		#region Internal

		/// <summary>
		/// Invites each contact that maps to an online WiredRed contact and has a collaboration
		/// contact; any other contact is skipped silently. collabURLsForParticipants is indexed in
		/// step with contacts, so it needs at least as many entries. A null contacts array does
		/// nothing.
		/// </summary>
		public void Invite(Contacts.IContact[] contacts, string[] collabURLsForParticipants)
		{
			if(null==contacts)
				return;

			CollaborationType collabType;
			// Feature 9 (collaboration) invites to a web collaboration; otherwise the invitation is
			// to a video conference.
			if(App.FeatureTable[9].Enabled)
				collabType=CollaborationType.Web;
			else if(App.FeatureTable[8].Enabled)
				collabType=CollaborationType.Video;
			else
				collabType=CollaborationType.Video;

			for ( int i = 0; i < contacts.Length; ++i )
			{
				IWiredRedContact wrContact = GetWiredRedContact(contacts[i]);
				if ( wrContact != null && wrContact.IsOnline )
				{
					Contacts.IPresenceContact collabContact = CollaborationTools.GetCollaborationContact(contacts[i]);

					if( collabContact != null )
					{
						// invite user to join
						collabInviterService.Invite(wrContact,
							collabType,
							collabURLsForParticipants[i]);
					}
				}
			}
		}

		/// <summary>
		/// Starts xdg-open on Unix or iexplore.exe elsewhere with the quoted URL. Any failure,
		/// including a malformed URL in teleworker mode, is rethrown as ApplicationException
		/// carrying the final URL.
		/// </summary>
		public void OpenURL(string url)
		{
			Process browserProcess = new Process();
			// Mono has no Internet Explorer: on Unix the desktop's opener shows the page, as Help's pages.
			browserProcess.StartInfo.FileName = System.Environment.OSVersion.Platform == PlatformID.Unix ? "xdg-open" : "iexplore.exe";

			string newURL = url;
			try
			{
				if ( appSettingsSvc.RunInTeleworkerMode == true )
				{
					string[] parsedURL = newURL.Split('/');
					if (parsedURL.Length < 3) throw new ApplicationException("The URL is in a wrong format.");
					parsedURL[2] = replaceIP + ":" + replacePort;
					newURL = string.Join("/", parsedURL);
				}

				if ( languageIdx.Length > 0 )
				{
					browserProcess.StartInfo.Arguments = QuoteArgument(newURL + "&language=" + languageIdx);
				}
				else
				{
					browserProcess.StartInfo.Arguments = QuoteArgument(newURL);
				}
				browserProcess.StartInfo.CreateNoWindow = true;
				browserProcess.StartInfo.UseShellExecute = true;
				browserProcess.Start();
			}
			catch(Exception ex)
			{
				throw new ApplicationException("Failed to open URL: " + newURL, ex);
			}
		}
		#endregion

		#region Private
		/// <summary>
		/// Wraps the argument in double quotes and turns any embedded quote into %22, so the URL
		/// stays one argument: a"b becomes "a%22b". Null is returned unchanged.
		/// </summary>
		private static string QuoteArgument(string argument)
		{
			if ( argument == null )
			{
				return null;
			}
			return "\"" + argument.Replace("\"", "%22") + "\"";
		}

		/// <summary>
		/// Returns null when the contact is null, has no messengers or has no default WiredRed
		/// messenger, or when the login-name lookup yields something other than an
		/// IWiredRedContact.
		/// </summary>
		private  IWiredRedContact GetWiredRedContact( Contacts.IContact contact )
		{
			if ( contact != null && contact.Messengers != null && contact.Messengers.Length > 0 )
			{
				Contacts.IPresenceContact messengerContact =
					contact.GetDefaultMessenger(Contacts.PresenceProvider.WiredRed);
				if ( messengerContact != null )
				{
					return wiredRedService.GetContactByLoginName(messengerContact.LoginName) as IWiredRedContact;
				}
			}
			return null;
		}

		/// <summary>
		/// Expects args in this order: collaboration settings, contact array, join flag and e-mail
		/// recipient array. A start already in progress only shows a message. Otherwise the flag is
		/// claimed and the work is queued, and the flag stays set until DoStartCollaboration clears
		/// it.
		/// </summary>
		private void StartCollaborationActionHandler(object initiator, params object[] args)
		{
			if ( Interlocked.CompareExchange(ref this.startingCollaboration, 0, 0) == 1 )
			{
				MessageHelper.ShowMessage("infolowercase", "unabletostartconference",
						"conferencestartingup", null, YA3.ResourceHelper.GetResourceManager());
				return;
			}

			// If another thread claimed the flag between the two checks, this call does nothing.
			if( Interlocked.CompareExchange(ref startingCollaboration, 1, 0) == 0)
			{
				try
				{
					StartCollaborationSettings settings = new StartCollaborationSettings();
					settings.collabSettings		= args[0] as CollaborationSettings;
					settings.contacts			= args[1] as Contacts.IContact[];
					// The unboxing cast throws if args[2] is null or not a bool, and too few args
					// throw as well; in both cases the catch frees the flag before rethrowing.
					settings.join				= (bool)args[2];
					settings.inviteEmailRecipients	= (string[])args[3];

					WaitCallback wc = new WaitCallback(DoStartCollaboration);
					ThreadPool.QueueUserWorkItem(wc, settings);
				}
				catch(Exception)
				{
					// An error occured. Set "startingCollaboration" variable back to its initial value (0).
					Interlocked.CompareExchange(ref startingCollaboration, 0, 1);
					throw;
				}
			}
		}

		/// <summary>
		/// Runs on a pool thread: creates the collaboration on the YA server, invites the chosen
		/// contacts, mails the link the server returns to the e-mail recipients and opens the host
		/// link when the user joins. A failure is logged and shown; either way the start flag is
		/// cleared at the end so the next request can run.
		/// </summary>
		private void DoStartCollaboration(object state)
		{
			StartCollaborationSettings settings = (StartCollaborationSettings)state;
			try
			{
				string collabURLForHost;
				string[] collabURLsForParticipants;
				// collabURL is the link mailed to recipients, while collabURLForHost is opened
				// only when the user joins.
				string collabURL = CreateCollaboration(settings.collabSettings, settings.contacts,
					out collabURLForHost, out collabURLsForParticipants);

				Invite(settings.contacts, collabURLsForParticipants);

				if ( settings.inviteEmailRecipients != null && settings.inviteEmailRecipients.Length > 0 )
				{
					// LaunchEmail joins its arguments as recipients, so the parameters go after
					// the last one.
					object[] recipients = new object[settings.inviteEmailRecipients.Length];
					settings.inviteEmailRecipients.CopyTo(recipients, 0);
					// Example: with two recipients and the topic Demo, the second recipient gets
					// ?subject=Demo&body= followed by the escaped link appended.
					recipients[recipients.Length - 1] = recipients[recipients.Length - 1]
						+ "?subject=" + Uri.EscapeDataString(settings.collabSettings.Topic)
						+ "&body=" + Uri.EscapeDataString(collabURL);
					actionListService.ExecuteAction("LaunchEmail", this, recipients);
				}

				if ( settings.join )
				{
					OpenURL(collabURLForHost);
				}
			}
			catch(Exception ex)
			{
				SyriFen.Application.Log.LogError("CollaborationServiceProxy", "Unable to start the collaboration", ex);
				// The full exception text is passed to the message as its detail.
				actionListService.ExecuteAction("ShowMessage", this, "errorlowercase", "erroruppercase",
					"unabletostartconference", ex.ToString());
			}
			finally
			{
				// Resets the flag unconditionally, whether the start succeeded or failed.
				Interlocked.Exchange(ref startingCollaboration, 0);
			}
		}
		#endregion
	}
}

using System;
using System.Collections;
using System.Drawing;
using System.Reflection;
using System.Resources;
using System.Runtime.InteropServices.ComTypes;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Forms;
using SyriFen.Application;
using SyriFen.Contacts;
using static SyriFen.Framework.App;
using SyriFen.Library;
using SyriFen.Presence;
using SyriFen.Text;

namespace SyriFen.Presence.WiredRedService
{
	public class WiredRedService : IWiredRedService, IPresenceService, ICollabInviter
	{		
		/// <summary>
		/// Holds contacts keyed by UID string. Entries are added only by m_eventSinks_OnStatusEvent
		/// and removed only by ResetService's Clear. Readers that copy or enumerate it lock on the
		/// map itself.
		/// </summary>
		private Hashtable     m_mapUIDtoContact = new Hashtable(5);
		private ContactPropertyHelper m_cph;
		private bool isStarted = false;
		/// <summary>
		/// Created on first read of Instance and never replaced, so every caller shares one
		/// service.
		/// </summary>
		private static WiredRedService singletonInstance = null;
		/// <summary>
		/// Created in Initialize and recreated in ResetService. Most members use it without a null
		/// check, so they require Initialize to have run.
		/// </summary>
		private ESDK.IESDKX             m_wr;
		/// <summary>
		/// Cached value returned by the AutoStatus getter. It changes only in the AutoStatus
		/// setter, not when Login sets the control's mode directly.
		/// </summary>
		private bool                    m_autoStatus;
		/// <summary>
		/// Null until Login or SetContactStatus creates it. m_eventSinks_OnStatusEvent then
		/// replaces it with the map's object for the local UID, and ResetService sets it back to
		/// null.
		/// </summary>
		private IWiredRedContact		m_localContact = null;
		private WREventSinks  			m_eventSinks = null;
		/// <summary>
		/// The connection point and the cookie returned by Advise. The cookie is needed to Unadvise
		/// in Shutdown and ResetService.
		/// </summary>
		private IConnectionPoint 		m_cp;
		private int						m_cpCookie;
		/// <summary>
		/// Indexed by casting TelephonyStatus to int, so image order must follow that enum.
		/// </summary>
		private ImageList				telephonyStatusImages = null;
		private Image					chatStatusImageBase = null;
		private Image					computerStatusImageBase = null;
		/// <summary>
		/// Indexed by casting PresenceStatus to int in GetStatusImageOverlay, as is
		/// chatOverlayImages.
		/// </summary>
		private ImageList				computerStatusOverlayImages = null;
		private System.Collections.Generic.List<Image> chatOverlayImages = null;
		private ResourceManager			resourceManager = null;
		private bool					m_chatFeatureEnabled = false;
		/// <summary>
		/// Chat sessions keyed by SessionID. m_eventSinks_OnMessage also looks up incoming messages
		/// here by the string stored under message key 10200.
		/// </summary>
		private Hashtable				m_mapChatSessionIDtoChatSession = new Hashtable();
		/// <summary>
		/// Signalled at the end of disconnect handling in m_eventSinks_OnClientDisconnectedEvent.
		/// </summary>
		private AutoResetEvent			m_waitDisconnect = new AutoResetEvent(false);
		/// <summary>
		/// Maps a UID to a Queue of TelephonyEvent objects that wait while an earlier update for
		/// that UID is still in flight. Guarded by lockobj.
		/// </summary>
		private Hashtable				m_telephonyEventsToSend;
		/// <summary>
		/// Maps a UID to the TelephonyEvent last sent. A null entry means nothing is in flight and
		/// the next update can go out at once. Guarded by lockobj.
		/// </summary>
		private Hashtable				m_currentTelephonyEventSent;
		private readonly object lockobj = new object();

		/// <summary>
		/// One telephony status update for a user, kept so it can be sent later when it has to wait
		/// its turn in the per-UID queue.
		/// </summary>
		public class TelephonyEvent
		{
			public string UID;
			public TelephonyStatus Status;
			public string DisplayName;
		}
		
		/// <summary>
		/// Private so that Instance is the only way to get the service. The control is not created
		/// here but in Initialize.
		/// </summary>
		private WiredRedService()
		{
            resourceManager = new System.Resources.ResourceManager("SyriFen.Presence.WiredRedService.Messages", System.Reflection.Assembly.GetExecutingAssembly());
			this.m_telephonyEventsToSend = new Hashtable();
			this.m_currentTelephonyEventSent = new Hashtable();
		}
		
		public static WiredRedService Instance
		{
			get
			{
				// Locking the type makes concurrent first reads create a single instance.
				lock(typeof(WiredRedService))
				{		
					if (singletonInstance == null)
					{
						singletonInstance = new WiredRedService();
					}

					return singletonInstance;
				}
			}
		}

		/// <summary>
		/// Runs its body only once until Shutdown clears isStarted, so repeated calls are no-ops.
		/// The control must exist before setupConnectionPoints casts it and before
		/// ContactPropertyHelper receives it, which fixes the order of the first three steps.
		/// </summary>
		public void Initialize()
		{
		    lock(this)
		    {
    			// Instance is the same object as this, so these isStarted checks read this
    			// object's flag.
    			if (false == Instance.isStarted)
    			{	        					
    				Instance.isStarted = true;	
                    
    				this.m_wr = new ESDK.ESDKXClass();
    
    				this.setupConnectionPoints();
           
    				this.m_cph =new ContactPropertyHelper(m_wr);

					// Four 16x16 images. GetTelephonyStatusImage indexes this list by the status's
					// integer value, so positions must line up with TelephonyStatus.
					this.telephonyStatusImages = new ImageList();
					this.telephonyStatusImages.ImageSize = new Size(16,16);
					this.telephonyStatusImages.Images.Add(
						Images.getImage(
						   GetType().Assembly, 
						   "SyriFen.Presence.WiredRedService.Resources.icon_idle.gif"));
					this.telephonyStatusImages.Images.Add(
						Images.getImage(
							GetType().Assembly, 
							"SyriFen.Presence.WiredRedService.Resources.icon_offhook_red.gif"));
					this.telephonyStatusImages.Images.Add(
						Images.getImage(
							GetType().Assembly, 
							"SyriFen.Presence.WiredRedService.Resources.icon_phonednd.gif"));
					this.telephonyStatusImages.Images.Add(
						Images.getImage(
							GetType().Assembly, 
							"SyriFen.Presence.WiredRedService.Resources.icon_phonenotavail.gif"));

					this.chatStatusImageBase = 
						Images.getImage(
						   GetType().Assembly, 
						   "SyriFen.Presence.WiredRedService.Resources.icon_chat_base.gif");
					this.computerStatusImageBase = 
						Images.getImage(
						   GetType().Assembly, 
						   "SyriFen.Presence.WiredRedService.Resources.icon_computer.gif");

					// Seven overlays, one per PresenceStatus value in enum order. The away overlay
					// is used at two positions and the empty icon at four, so those states draw no
					// overlay.
					this.computerStatusOverlayImages = new ImageList();
					this.computerStatusOverlayImages.ImageSize = new Size(16,16);
					this.computerStatusOverlayImages.Images.Add(
						Images.getImage(
							GetType().Assembly, 
							"SyriFen.Presence.WiredRedService.Resources.overlay_away.gif"));
					this.computerStatusOverlayImages.Images.Add(
						Images.getImage(
							GetType().Assembly, 
							"SyriFen.Presence.WiredRedService.Resources.overlay_busy.gif"));
					this.computerStatusOverlayImages.Images.Add(
						Images.getImage(
							GetType().Assembly, 
							"SyriFen.Presence.WiredRedService.Resources.overlay_away.gif"));
					this.computerStatusOverlayImages.Images.Add(
						Images.getImage(
							GetType().Assembly, 
							"SyriFen.Presence.WiredRedService.Resources.icon_empty.gif"));
					this.computerStatusOverlayImages.Images.Add(
						Images.getImage(
							GetType().Assembly, 
							"SyriFen.Presence.WiredRedService.Resources.icon_empty.gif"));
					this.computerStatusOverlayImages.Images.Add(
						Images.getImage(
							GetType().Assembly, 
							"SyriFen.Presence.WiredRedService.Resources.icon_empty.gif"));
					this.computerStatusOverlayImages.Images.Add(
						Images.getImage(
							GetType().Assembly, 
							"SyriFen.Presence.WiredRedService.Resources.icon_empty.gif"));

					// The chat counterpart of computerStatusOverlayImages. It has the same seven
					// positions, indexed the same way, and one position uses the online chat
					// overlay.
					this.chatOverlayImages = new System.Collections.Generic.List<Image>();
					this.chatOverlayImages.Add(
						Images.getImage(
							GetType().Assembly, 
							"SyriFen.Presence.WiredRedService.Resources.icon_chat_away.png"));
					this.chatOverlayImages.Add(
						Images.getImage(
							GetType().Assembly, 
							"SyriFen.Presence.WiredRedService.Resources.icon_chat_busy.png"));
					this.chatOverlayImages.Add(
						Images.getImage(
							GetType().Assembly, 
							"SyriFen.Presence.WiredRedService.Resources.icon_chat_away.png"));
					this.chatOverlayImages.Add(
						Images.getImage(
							GetType().Assembly, 
							"SyriFen.Presence.WiredRedService.Resources.icon_empty.gif"));
					this.chatOverlayImages.Add(
						Images.getImage(
							GetType().Assembly, 
							"SyriFen.Presence.WiredRedService.Resources.icon_empty.gif"));
					this.chatOverlayImages.Add(
						Images.getImage(
							GetType().Assembly, 
							"SyriFen.Presence.WiredRedService.Resources.icon_chat_online.png"));
					this.chatOverlayImages.Add(
						Images.getImage(
							GetType().Assembly, 
							"SyriFen.Presence.WiredRedService.Resources.icon_empty.gif"));
    			}        
		    }
		}
		
		/// <summary>
		/// Ends the session only when started. It disconnects if the control is still connected,
		/// then detaches the event sink. Disconnect takes lock(this) again, which works because
		/// Monitor locks are reentrant on the same thread.
		/// </summary>
		public void Shutdown()
		{
		    lock(this)
		    {	    			
    			if (Instance.isStarted)
    			{               
    				Instance.isStarted = false;	
                    
    				if (true == m_wr.Connected)
    				{
    					Disconnect();
    				}

					this.m_cp.Unadvise(this.m_cpCookie);
    			}   	         				
		    }
		}

		/// <summary>
		/// Null until Initialize creates it.
		/// </summary>
		public ContactPropertyHelper ContactPropertyHelper
		{
			get {return m_cph;}
		}

		internal ESDK.IESDKX WiredRedActiveX
		{
			get {return m_wr;}
		}

		internal WREventSinks EventSinks
		{
			get {return m_eventSinks;}
		}

		public event SyriFen.Presence.StatusChangeHandler			ContactStatusChanged;
		public event SyriFen.Presence.StatusChangeHandler			MyStatusChanged;

        private event ConnectCompleteHandler connectComplete;
        private int connectCompleteConsumers = 0;
        /// <summary>
        /// Handlers whose target is a WiredRedServerService are added only while
        /// connectCompleteConsumers is zero, so any number of them yield one subscription. For
        /// example, two such subscribers mean the first is added and the second is ignored, and
        /// each event reaches one of them. Other handlers are added normally.
        /// </summary>
        public event ConnectCompleteHandler ConnectComplete
        {
            add
            {
                if(value.Target.GetType() == typeof(WiredRedServerService)) {
                    if(connectCompleteConsumers == 0) {
                        this.connectComplete += new ConnectCompleteHandler(value);
                        this.connectCompleteConsumers++;
                    }
                } else {
                    this.connectComplete += new ConnectCompleteHandler(value);
                }
            }
            remove
            {
                // The delegate is removed even if it was never added. The counter drops for any
                // WiredRedServerService handler while it is above zero, which lets the next
                // subscriber of that type be added.
                this.connectComplete -= new ConnectCompleteHandler(value);
                if(value.Target.GetType() == typeof(WiredRedServerService) && this.connectCompleteConsumers > 0) {
                    this.connectCompleteConsumers--;
                }
            }
        }

		public event ConnectProgressHandler							ConnectProgress;
		public event PasswordChangeHandler							PasswordChanged;

        private event CommsErrorHandler commsError;
        private int commsErrorConsumers = 0;
        /// <summary>
        /// Same single-subscription rule as ConnectComplete. The Target null check sends handlers
        /// of static methods down the normal path.
        /// </summary>
        public event CommsErrorHandler CommsError
		{
			add
			{
                if(value.Target != null && value.Target.GetType() == typeof(WiredRedServerService)) {
                    if(commsErrorConsumers == 0) {
					    commsError += new CommsErrorHandler(value);
                        commsErrorConsumers++;
                    }
                } else {
                    commsError += new CommsErrorHandler(value);
                }
			}
			remove 
			{
				commsError -= new CommsErrorHandler(value);
                if(value.Target != null && value.Target.GetType() == typeof(WiredRedServerService) && commsErrorConsumers > 0)
                    commsErrorConsumers--;
			}
		}

        private event DisconnectedHandler disconnected;
        private int disconnectedConsumers = 0;
        /// <summary>
        /// Same single-subscription rule for the disconnect notification, which
        /// m_eventSinks_OnClientDisconnectedEvent raises.
        /// </summary>
        public event DisconnectedHandler Disconnected
		{
			add
			{
				if(value.Target != null && value.Target.GetType() == typeof(WiredRedServerService)) {
                    if(disconnectedConsumers == 0) {
					    disconnected += new DisconnectedHandler(value);
                        disconnectedConsumers++;
                    }
                } else {
                    disconnected += new DisconnectedHandler(value);
                }
			}
			remove 
			{
				disconnected -= new DisconnectedHandler(value);
                if(value.Target != null && value.Target.GetType() == typeof(WiredRedServerService) && disconnectedConsumers > 0)
                    disconnectedConsumers--;
			}
		}

		public event AccountRegisteredHandler						AccountRegistered;
        
        /// <summary>
        /// The setter sends mode 2 for true and mode 1 for false to the control under lock(this).
        /// The getter returns the cached flag without querying the control.
        /// </summary>
        public bool AutoStatus
        {
            get
            {
                return m_autoStatus;
            }

            set
            {
			    lock(this)
			    {
				    if (true == value)
				    {
					    m_wr.SetStatusMode(2);
				    }
				    else
				    {
					    m_wr.SetStatusMode(1);
				    }

				    m_autoStatus = value;
			    }
            }    
        }

		/// <summary>
		/// Read live from the control each time rather than cached.
		/// </summary>
		public bool Connected
		{
			get
			{
				return m_wr.Connected;
			}
		}

		/// <summary>
		/// A no-op when not connected. The clearing of contacts and chat sessions happens in
		/// m_eventSinks_OnClientDisconnectedEvent, not here.
		/// </summary>
		public void Disconnect()
		{
			lock(this)
			{
				if (false == m_wr.Connected)
				{
					return;
				}

				m_wr.Disconnect();
			}
		}

		public void RequestStatusFor(IWiredRedContact c)
		{
			// Status queries are sent only after sign-in has completed. nostatus is the placeholder
			// status Login assigns and LocalStatus reports before any local contact exists, and
			// SetContactStatus moves the local contact to Online.
			if (null != m_localContact && PresenceStatus.offline != m_localContact.PresenceStatus &&
				PresenceStatus.nostatus != m_localContact.PresenceStatus)
			{
                // Queries by display name, whereas SubscribeForStatus asks by UID.
                m_wr.GetStatusRequestQuery(c.DisplayName);
			}
		}

		public ImageList TelephonyStatusImages
		{
			get {return telephonyStatusImages;}
		}

		/// <summary>
		/// Only OnHook, OffHook and Dnd produce an image. Offline, Unknown and NotAvailable return
		/// null, so callers must accept a missing icon.
		/// </summary>
		public Image GetTelephonyStatusImage(IWiredRedContact c)
		{
			if(c.TelephonyStatus == SyriFen.Presence.WiredRedService.TelephonyStatus.OnHook
				|| c.TelephonyStatus == SyriFen.Presence.WiredRedService.TelephonyStatus.OffHook
				|| c.TelephonyStatus == SyriFen.Presence.WiredRedService.TelephonyStatus.Dnd)
			{
				return (Image)telephonyStatusImages.Images[(int)c.TelephonyStatus];
			}
			else
				return null;
		}

		/// <summary>
		/// Localized text exists only for the three active phone states. Every other state, and a
		/// missing resource manager, yields an empty string.
		/// </summary>
		public string GetTelephonyStatusString(IWiredRedContact c)
		{
			if (resourceManager == null)
				return "";
			switch(c.TelephonyStatus)
			{					
				case SyriFen.Presence.WiredRedService.TelephonyStatus.OnHook:
					return LocalizationHelper.LoadString("onhook", resourceManager);
				case SyriFen.Presence.WiredRedService.TelephonyStatus.OffHook:
					return LocalizationHelper.LoadString("offhook", resourceManager);
				case SyriFen.Presence.WiredRedService.TelephonyStatus.Dnd:
					return LocalizationHelper.LoadString("dnd", resourceManager);
				case SyriFen.Presence.WiredRedService.TelephonyStatus.Offline:
					return "";
				case SyriFen.Presence.WiredRedService.TelephonyStatus.Unknown:
					return "";
				case TelephonyStatus.NotAvailable:
					return "";
				default:
					return "";
			}
		}

		/// <summary>
		/// The Hashtable indexer returns null for an unknown UID, so callers get null rather than
		/// an exception.
		/// </summary>
		public IWiredRedContact GetContactByUID(string uid)
		{
			return (IWiredRedContact) m_mapUIDtoContact[uid];
		}

		/// <summary>
		/// Uses the same UID-keyed map. m_eventSinks_OnStatusEvent sets LoginName equal to the UID,
		/// so this matches when the login name is that UID.
		/// </summary>
		public IPresenceContact GetContactByLoginName(string name)
		{
			return (IPresenceContact) m_mapUIDtoContact[name];
		}

		/// <summary>
		/// Returns false without calling the control when disconnected. Otherwise it returns the
		/// control's result.
		/// </summary>
		public bool SubscribeForStatus(IWiredRedContact c)
		{
			if (false == m_wr.Connected)
			{
				return false;
			}

			return m_wr.GetStatusRequest(c.UID);
		}

		public bool RequestStatusForAll()
		{
			if (false == m_wr.Connected)
			{
				return false;
			}

			return m_wr.GetStatusRequestAll();
		}

		/// <summary>
		/// Passed straight to the control with no connection check.
		/// </summary>
		public void SetStatusBlockRouting(bool val)
		{
			m_wr.SetStatusBlockRouting(val);
		}

		/// <summary>
		/// Runs under lock(this). Resolves the server name to its first address, builds a fresh
		/// local contact, configures the control and calls Connect. The return value reflects only
		/// the Connect call. Completion is reported later through m_eventSinks_OnClientLogonEvent
		/// or m_eventSinks_OnClientConnectedEvent.
		/// </summary>
		public bool Login(string uid, string serverIP, int port, string displayName)
		{
			lock(this)
			{
				// resolve the "real" IP address
				// to get around WiredRed's exception
				// when it gets an unauthorized IP address
				string[] ipStrings = null;
				// A resolution exception is swallowed here and handled by the emptiness check
				// below.
				try {
					ipStrings = SyriFen.Networking.Dns.GetIPAddressesByName(serverIP);
				}
				catch {
				}
				// Rejects a null result, an empty array or an empty first entry, and logs and
				// returns false before the control is touched.
				if(ipStrings == null || ipStrings.Length < 1 || ipStrings[0] == null || ipStrings[0].Length < 1) {
					SyriFen.Application.Log.LogError("WiredRedService", "Login - Could not resolve server IP");
					return false;
				}
				string ip = ipStrings[0];

				// The local contact starts as nostatus and becomes Online only when SetContactStatus
				// runs.
				m_localContact = new WiredRedContact(uid);
				((IPresenceContact)m_localContact).PresenceStatus = PresenceStatus.nostatus;
				((IPresenceContact)m_localContact).DisplayName = displayName;

				// Register and Logon are turned off and the endpoint and identity set before
				// Connect, which uses them.
				m_wr.Register = false;               
				m_wr.Logon    = false;
				m_wr.IP       = ip;
				m_wr.Port     = port;
				m_wr.UID      = uid;
				m_wr.Identity = displayName;
				// Mode 1 is the value AutoStatus sends for false, but m_autoStatus is not updated
				// here.
				m_wr.SetStatusMode(1);
               
				return m_wr.Connect();
			}
		}

		public string CreateUID()
		{
			return m_wr.CreateID();
		}

		public void DeleteUID(string uid)
		{
			m_wr.DeleteUID(uid);
		}


		/// <summary>
		/// The text is converted with StringTools.ToUtf7AsciiByteString and staged under key 10100
		/// before publishing. When disconnected, the string stays staged on the control and the
		/// method returns false.
		/// </summary>
		public bool SetStatusMessage( string s )
        {
            m_wr.SetStatusString(10100, StringTools.ToUtf7AsciiByteString(s));
            return this.SetStatus();
        }
        
        /// <summary>
        /// MapStateToStatus gives the integer for key 101 and the text for key 100.
        /// m_eventSinks_OnStatusEvent reads key 101 back and maps it with
        /// MapStateToStatus.GetStatus.
        /// </summary>
        public bool SetStatus(PresenceStatus newStatus)
        {            
			int    statusValue = MapStateToStatus.GetStatus(newStatus);
			string statusText = MapStateToStatus.GetStatusString(newStatus);

			m_wr.SetStatusInteger(101, statusValue);
			m_wr.SetStatusString(100, statusText);
            return SetStatus();            
		}

        /// <summary>
        /// Publishes whatever the SetStatus* calls staged on the control, and returns false without
        /// publishing when disconnected.
        /// </summary>
        private bool SetStatus()
		{
			if (false == Connected)
			{
				return false;
			}
			
			return m_wr.SetStatus();
		}
		       
		/// <summary>
		/// Under lock(this) it drops all contacts and the local contact, then swaps in a new
		/// control with a new sink. isStarted and the image lists are left as they are.
		/// </summary>
		public void ResetService()
		{
			lock(this)
			{

				m_mapUIDtoContact.Clear();
				m_localContact = null;
				// Unadvise runs before the old control disconnects, so its events, including
				// disconnect, are no longer delivered here. Chat sessions therefore survive and
				// are repointed below instead of closed.
				m_cp.Unadvise(m_cpCookie);

				m_wr.Disconnect();
				m_wr = null;

				m_wr = new ESDK.ESDKXClass();

				this.setupConnectionPoints();

				foreach(ChatSession cs in this.m_mapChatSessionIDtoChatSession.Values)
				{
					// Each kept session's WiredRed property is set again to this service after the
					// control is replaced.
					cs.WiredRed = this;
				}
			}
		}		

		/// <summary>
		/// Keeps at most one telephony update per UID in flight. If nothing is in flight it sends
		/// at once and returns the send result. Otherwise it queues the event and returns true,
		/// which then means queued, not delivered. For example, three quick updates for one UID
		/// send the first and queue two, and each status event for that UID sends the next.
		/// </summary>
		public bool SetTelephonyStatusForUser(string uid, TelephonyStatus status, string displayName)
		{
			TelephonyEvent telephonyEvent = new TelephonyEvent();
			telephonyEvent.UID = uid;
			telephonyEvent.Status = status;
			telephonyEvent.DisplayName = displayName;

			lock(this.lockobj)
			{
                if(this.m_currentTelephonyEventSent[uid] == null)
                {
                    return this.SetTelephonyStatusForUserAsync(telephonyEvent);
                }
                else
                {
                    if(this.m_telephonyEventsToSend[uid] == null)
                        this.m_telephonyEventsToSend[uid] = new Queue();
                    (this.m_telephonyEventsToSend[uid] as Queue).Enqueue(telephonyEvent);
                    return true;
                }
			}
		}

		/// <summary>
		/// Marks the event as in flight before writing key 10045 and sending. If the send fails the
		/// mark is cleared, so the next update for that UID goes out directly. Being public, a
		/// direct call skips the queue check in SetTelephonyStatusForUser.
		/// </summary>
		public bool SetTelephonyStatusForUserAsync(TelephonyEvent telephonyEvent)
		{
			bool retVal;
			lock(this.lockobj)
			{
				this.m_currentTelephonyEventSent[telephonyEvent.UID] = telephonyEvent;
				this.m_wr.SetStatusIntegerUID(telephonyEvent.UID, 10045, (int)telephonyEvent.Status);
				retVal = this.m_wr.SetStatusUID(telephonyEvent.UID, telephonyEvent.DisplayName);
				if(!retVal)
					this.m_currentTelephonyEventSent[telephonyEvent.UID] = null;
			}
			return retVal;
		}

		/// <summary>
		/// The setter republishes the local status through SetContactStatus, which writes the new
		/// flag under key 10105. It then raises ContactStatusChanged for every other contact,
		/// because GetStatusImage and GetStatusImageOverlay depend on this flag. Setting it
		/// therefore needs an initialized control.
		/// </summary>
		public bool ChatFeatureEnabled
		{
			get {return this.m_chatFeatureEnabled;}
			set 
			{
				this.m_chatFeatureEnabled = value;
				this.SetContactStatus();
				this.ChatFeatureChanged();
			}
		}

		/// <summary>
		/// Copies the contacts under the map lock and raises events after releasing it. It reads
		/// m_localContact.LoginName, so a local contact must already exist.
		/// </summary>
		private void ChatFeatureChanged()
		{
			IWiredRedContact[] contacts;
			lock(m_mapUIDtoContact)
			{
				contacts = new IWiredRedContact[this.m_mapUIDtoContact.Values.Count];
				this.m_mapUIDtoContact.Values.CopyTo(contacts,0);
			}

			foreach(IWiredRedContact contact in contacts)
			{
				if(contact.LoginName != this.m_localContact.LoginName)
				{
					StatusChangeEventArgs eventArgs = new StatusChangeEventArgs();
					eventArgs.contact = contact;
					Events.FireAsync(this.ContactStatusChanged, this, eventArgs);
				}
			}
		}
		public event SyriFen.Presence.StatusChangeHandler		ContactAdded;
		public event SyriFen.Presence.StatusChangeHandler		ContactRemoved;


		/// <summary>
		/// String.CompareTo compares with the current culture, so matching follows culture rules
		/// rather than raw characters. It returns an empty array when nothing matches.
		/// </summary>
		public IPresenceContact[] GetContactsByDisplayName(string name)
		{
			lock (m_mapUIDtoContact)
            {
				ArrayList contacts = new ArrayList();
                foreach (IWiredRedContact c in m_mapUIDtoContact.Values)
				{
					if (0 == c.DisplayName.CompareTo(name))
					{
						contacts.Add(c);
					}
				}
				return (IPresenceContact[])contacts.ToArray(typeof(IPresenceContact));
            }
		}

		/// <summary>
		/// Returns a snapshot array, so later map changes do not affect the caller.
		/// </summary>
		public IPresenceContact[] GetContacts()
		{
			lock(m_mapUIDtoContact)
			{
				IPresenceContact[] contacts = new IPresenceContact[m_mapUIDtoContact.Count];

				m_mapUIDtoContact.Values.CopyTo(contacts,0);

				return contacts;
			}
		}

		/// <summary>
		/// Builds a new one-image list on every read, holding only the computer base icon.
		/// </summary>
		public ImageList StatusImages
		{
			get 
			{
				ImageList images = new ImageList();
				images.Images.Add(this.computerStatusImageBase);
				return images;
			}
		}

		/// <summary>
		/// The chat base icon is used only when chat is enabled locally and the contact itself
		/// reports chat enabled. Otherwise the computer icon is used.
		/// </summary>
		public Image GetStatusImage(IPresenceContact contact)
		{
			if(contact == null)
				return null;
			IWiredRedContact wiredRedContact = contact as IWiredRedContact;
			if(this.m_chatFeatureEnabled && wiredRedContact != null && wiredRedContact.ChatEnabled)
                return this.chatStatusImageBase;
			return this.computerStatusImageBase;
		}

		/// <summary>
		/// Picks the overlay list with the same rule as GetStatusImage and indexes it by the
		/// PresenceStatus integer. Both lists hold seven entries, so only values 0 to 6 are valid
		/// indexes.
		/// </summary>
		public Image GetStatusImageOverlay(IPresenceContact contact)
		{
			if(contact == null)
				return null;
			IWiredRedContact wiredRedContact = contact as IWiredRedContact;
			if(this.m_chatFeatureEnabled && wiredRedContact != null && wiredRedContact.ChatEnabled)
                return this.chatOverlayImages[(int)contact.PresenceStatus];
			return this.computerStatusOverlayImages.Images[(int)contact.PresenceStatus];
		}

		public string GetStatusString(IPresenceContact contact)
		{
			if (resourceManager == null)
				return "";
			switch (contact.PresenceStatus)
			{
				case PresenceStatus.offline:
					return LocalizationHelper.LoadString("offline", resourceManager);
				case PresenceStatus.away:
					return LocalizationHelper.LoadString("away", resourceManager);
				case PresenceStatus.busy:
					return LocalizationHelper.LoadString("busy", resourceManager);
				// idle shares the away text and appearoffline shares the offline text, while
				// nostatus has no text.
				case PresenceStatus.idle:
					return LocalizationHelper.LoadString("away", resourceManager);
				case PresenceStatus.nostatus:
					return "";
				case PresenceStatus.appearoffline:
					return LocalizationHelper.LoadString("offline", resourceManager);
				case PresenceStatus.online:
					return LocalizationHelper.LoadString("online", resourceManager);
				default:
					return "";
			}
		}

		/// <summary>
		/// Returns nostatus before any local contact exists. Otherwise it returns that contact's
		/// current status.
		/// </summary>
		public PresenceStatus LocalStatus
		{
			get
			{
				if (null == m_localContact) 
				{
					return PresenceStatus.nostatus;
				} 
				else 
				{
					return m_localContact.PresenceStatus;
				}
			}
		}

		public IPresenceContact GetLocalContact()
		{
			return m_localContact;
		}

		/// <summary>
		/// Always throws, and points callers to CreateChatSession.
		/// </summary>
		public void Chat( IPresenceContact contact )
		{
			throw new InvalidOperationException("Not supported. Use CreateChatSession() instead.");
		}
		public event ChatSessionHandler ChatSessionStarted;
		public event ChatSessionHandler ChatSessionEnded;

		/// <summary>
		/// Fills the local display name only when it is empty, using the first address-book contact
		/// whose messenger login equals the local UID. Names are joined with single spaces, so a
		/// missing middle name gives "First  Last" with two spaces.
		/// </summary>
		private void SetLocalContactName()
		{
			if(this.m_localContact != null && this.m_localContact.DisplayName.Length == 0)
			{
				ContactsService contactsService = (ContactsService)ServiceRegistry.Lookup(typeof(ContactsService).FullName);
				if (contactsService!= null && m_localContact.UID != null && m_localContact.UID.Length > 0)
				{
					IContact[] wrContacts = contactsService.GetContactsByMessengerLoginName(this.m_localContact.UID);
					if(wrContacts != null && wrContacts.Length > 0)
						this.m_localContact.DisplayName = wrContacts[0].FirstName + " " + wrContacts[0].MiddleName + " " + wrContacts[0].LastName;
				}
			}
		}
		/// <summary>
		/// Returns false when chat is off or no contacts are given. A non-file-transfer-only
		/// session with exactly the same participants is reused when listeners exist: its Filenames
		/// are replaced, ChatSessionStarted fires synchronously while the map is locked, and false
		/// is returned. Otherwise a new session is stored, announced asynchronously and true
		/// returned. False is also returned when nobody listens, although the session is still
		/// stored.
		/// </summary>
		public bool CreateFileTransferSession(IWiredRedContact[] contacts, string[] filenames)
		{
			if(!this.ChatFeatureEnabled)
				return false;
            
			if (contacts.Length == 0)
				return false;

			this.SetLocalContactName();

			IChatSession chatSession;
			lock(this.m_mapChatSessionIDtoChatSession)
			{
                foreach(IChatSession cs in this.m_mapChatSessionIDtoChatSession.Values)
                {
                    if(!cs.FileTransferOnly)
                    {
                        bool matchParticipants = true;
                        // Participants match when the counts are equal and every session
                        // participant is found in contacts by ArrayList.Contains, which uses
                        // Equals.
                        if(contacts.Length != cs.Participants.Length)
                        {
                            matchParticipants = false;
                        }
                        if(matchParticipants)
                        {
                            ArrayList recipients = new ArrayList(contacts.Length);
                            recipients.AddRange(contacts);
                            foreach(IPresenceContact contact in cs.Participants)
                            {
                                if(!recipients.Contains(contact))
                                {
                                    matchParticipants = false;
                                    break;
                                }
                            }
                        }

                        // With no ChatSessionStarted listeners a match is not reused, and the loop
                        // goes on to create a new session.
                        if(matchParticipants && this.ChatSessionStarted != null)
                        {
                            cs.Filenames = filenames;
                            Events.Fire(this.ChatSessionStarted, this, cs);
                            return false;
                        }
                    }
				}
    	
				chatSession = new ChatSession(this, this.m_localContact, contacts, filenames);
				this.m_mapChatSessionIDtoChatSession[chatSession.SessionID] = chatSession;
			}

			if(this.ChatSessionStarted != null)
			{
				Events.FireAsync(this.ChatSessionStarted, this, chatSession);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Follows the same reuse rules as CreateFileTransferSession, except that
		/// file-transfer-only sessions are also candidates and a reused session is flagged
		/// ConnectToExistingChat instead of receiving filenames.
		/// </summary>
		public bool CreateChatSession(IWiredRedContact[] contacts)
		{
			if(!this.ChatFeatureEnabled)
				return false;

			if (contacts.Length == 0)
				return false;

			this.SetLocalContactName();

			IChatSession chatSession;
			lock(this.m_mapChatSessionIDtoChatSession)
			{
				foreach(IChatSession cs in this.m_mapChatSessionIDtoChatSession.Values)
				{
					bool matchParticipants = true;
					if(contacts.Length != cs.Participants.Length)
					{
						matchParticipants = false;
					}
					if(matchParticipants)
					{
						ArrayList recipients = new ArrayList(contacts.Length);
						recipients.AddRange(contacts);
						foreach(IPresenceContact contact in cs.Participants)
						{
							if(!recipients.Contains(contact))
							{
								matchParticipants = false;
								break;
							}
						}
					}

					if(matchParticipants && this.ChatSessionStarted != null)
					{
						cs.ConnectToExistingChat = true;
						Events.Fire(this.ChatSessionStarted, this, cs);
						return false;
					}
				}

				chatSession = new ChatSession(this, this.m_localContact, contacts);
				this.m_mapChatSessionIDtoChatSession[chatSession.SessionID] = chatSession;
			}

			if(this.ChatSessionStarted != null)
			{
				Events.FireAsync(this.ChatSessionStarted, this, chatSession);
				return true;
			}
			return false;
		}

		/// <summary>
		/// Removes the session by its SessionID and raises ChatSessionEnded asynchronously. The
		/// raise is issued while the map is locked.
		/// </summary>
		public void EndChatSession(IChatSession chatSession)
		{
			lock(this.m_mapChatSessionIDtoChatSession)
			{
				this.m_mapChatSessionIDtoChatSession.Remove(chatSession.SessionID);
				Events.FireAsync(this.ChatSessionEnded, this, chatSession);
			}
		}

		/// <summary>
		/// Kept for the interface. It logs an error and always returns an empty array.
		/// </summary>
		public SyriFen.Contacts.IPresenceContact[] GetContactsByPhoneNumber(string number)
		{
			SyriFen.Application.Log.LogError("WiredRedService", "GetContactsByPhoneNumber is deprecated");
			return new IPresenceContact[0];
		}





		/// <summary>
		/// Only logs the received identifier.
		/// </summary>
		internal void m_eventSinks_OnCommandEvent(string RID)
		{
            SyriFen.Application.Log.LogInfo("WiredRedService", "Received a command with RID: " + RID);
		}

		internal void m_eventSinks_OnClientUIDEvent(string UID)
		{
		}

		/// <summary>
		/// Account, Password and Abort are by-ref but left unchanged. The handler reports sign-in
		/// to connectComplete with false and the account name.
		/// </summary>
		internal void m_eventSinks_OnClientLogonEvent (ref string Account, ref string Password, ref bool Abort) 
		{
			// It seemed like the message auto clear flag needed to be specifically turned off for older versions of WiredRed
			// because they would show the the "message sent" balloon for each contact.
			// May be not necessary for newer versions of Wired Red, but it's here for safety.
			m_wr.MessageAutoClear = false;	
            
			if (null != connectComplete)
			{
				Events.FireAsync(connectComplete, this, false, Account);
			}
		}

		/// <summary>
		/// Marks every known contact offline and raises a change for each. It then strips every
		/// non-local participant from each chat session, empties the session map, closes the
		/// sessions, signals m_waitDisconnect and raises disconnected. Any exception is logged, and
		/// the remaining steps are skipped.
		/// </summary>
		internal void m_eventSinks_OnClientDisconnectedEvent()
		{					
            try
            {
                SyriFen.Application.Log.LogInfo("WiredRedService", "OnClientDisconnected");
    
                foreach (IWiredRedContact c in this.m_mapUIDtoContact.Values)
                {
                    c.TelephonyStatus = TelephonyStatus.Offline;
                    c.PresenceStatus = PresenceStatus.offline;

                    StatusChangeEventArgs e = new StatusChangeEventArgs();
                    e.contact = c;

                    Events.FireAsync(this.ContactStatusChanged, this, e);
                }
                
                ArrayList chatSessions = new ArrayList(this.m_mapChatSessionIDtoChatSession.Count);

                foreach(IChatSession cs in this.m_mapChatSessionIDtoChatSession.Values)
                {
                    ArrayList removeMe = new ArrayList(2);
                    foreach(IWiredRedContact contact in cs.Participants)
                    {
                        // Requires m_localContact to be set, since its LoginName is compared.
                        if(contact.LoginName != this.m_localContact.LoginName)
                            removeMe.Add(contact);
                    }
                    foreach(IWiredRedContact contact in removeMe)
                    {
                        cs.RemoveParticipant(contact, true);
                    }
                    removeMe.Clear();
                    chatSessions.Add(cs);
                }
                // Sessions are closed only after the enumeration has finished and the map is
                // empty.
                this.m_mapChatSessionIDtoChatSession.Clear();
                foreach(IChatSession cs in chatSessions)
                {
                    cs.Close(true);
                }
                chatSessions.Clear();

                this.m_waitDisconnect.Set();

                if (null != disconnected)
                {
                    Events.FireAsync(disconnected,this);
                }
            }
            catch(Exception ex)
            {
                SyriFen.Application.Log.LogException("WiredRedService", ex);
            }
		}

		/// <summary>
		/// Reports success to connectComplete with an empty account name.
		/// </summary>
		internal void m_eventSinks_OnClientConnectedEvent()
		{
			Events.FireAsync(connectComplete, this, true, "");
		}

		/// <summary>
		/// Ensures a local contact exists when the control has a UID, marks it online and copies
		/// the chat flag. It then publishes the status integer 1 with the localized connected text,
		/// and the chat flag under key 10105 in a second publish. Both publishes return false and
		/// do nothing when disconnected, and their results are ignored.
		/// </summary>
		public void SetContactStatus()
		{
			// It seemed like the message auto clear flag needed to be specifically turned off for older versions of WiredRed
			// because they would show the the "message sent" balloon for each contact.
			// May be not necessary for newer versions of Wired Red, but it's here for safety.
			m_wr.MessageAutoClear = false;

			if(null == m_localContact && m_wr.UID != null && m_wr.UID.Length > 0)
			{
				m_localContact = new WiredRedContact(m_wr.UID);
				((IPresenceContact)m_localContact).DisplayName = m_wr.Identity; 				
			}
			if(null != m_localContact)
            {
				((IPresenceContact)m_localContact).PresenceStatus = PresenceStatus.online;
				m_localContact.ChatEnabled = this.m_chatFeatureEnabled;
			}
		
			m_wr.SetStatusInteger(101, 1);                            
			m_wr.SetStatusString (100, LocalizationHelper.LoadString("rs_connected", ResourceHelper.GetResourceManager()));            
			SetStatus();   

			m_wr.SetStatusBoolean(10105, this.m_chatFeatureEnabled);
			SetStatus();   
		}

		/// <summary>
		/// Main inbound status path. It finds or creates the contact for the UID, refreshes it from
		/// keys 101, 10045 and 10105, stores new contacts, raises events and drains that UID's
		/// telephony queue. A new contact raises ContactAdded but not ContactStatusChanged.
		/// </summary>
		internal void m_eventSinks_OnStatusEvent(string UID)
		{
			if (null == UID)
			{
				return;
			}

			IWiredRedContact contact;

			bool newContact = false;
			if (m_mapUIDtoContact.ContainsKey(UID))
			{
				contact = (IWiredRedContact) m_mapUIDtoContact[UID];
			}
			else
			{
				newContact = true;
				contact = new WiredRedContact(UID);				
			}

			int intStatus = m_wr.GetStatusInteger(UID, 101);
			int telephonyStatus = m_wr.GetStatusInteger(UID, 10045);

			contact.ChatEnabled = m_wr.GetStatusBoolean(UID, 10105);

			// The comparison is by reference. Login creates object A; the first event for the
			// local UID creates B, which keeps the remote chat flag, is stored, and becomes
			// m_localContact. From the next event on, B matches here and gets the local flag.
			if (contact == m_localContact)
			{
				// Always set the local contacts ChatEnabled property to the local flag.
				// This allows us to always receive events for changes in this contact
				contact.ChatEnabled = this.m_chatFeatureEnabled;
			}

			contact.StatusMessage    = m_cph.GetAdvisoryMessage(contact);
			contact.PresenceStatus   = MapStateToStatus.GetStatus(intStatus);
			// Label and LoginName are set to the UID, which keeps GetContactByLoginName consistent
			// with the map keys.
			contact.Label = UID;
			contact.LoginName = UID;
			contact.TelephonyStatus = MapStateToStatus.GetTelephonyStatus(telephonyStatus);
            

			if (newContact)
			{
				// Under Mono the control's events come on its reader thread, not the UI thread, so
				// the map is filled under the lock its readers take.
				lock(m_mapUIDtoContact)
					m_mapUIDtoContact[UID] = contact;

				StatusChangeEventArgs statusEvent = new StatusChangeEventArgs();
				statusEvent.contact = contact;

				try
				{
					Events.FireAsync(ContactAdded,this,statusEvent);
				}
				catch (Exception ex)
				{
					SyriFen.Application.Log.LogError("WiredRedService", "Error in ContactAdded delegate", ex);
				}
			}

			StatusChangeEventArgs statusEvent2 = new StatusChangeEventArgs();
			statusEvent2.contact = contact;

			// Requires m_localContact to be set, as it is after Login or SetContactStatus. A match
			// swaps in the map's object.
			if (UID == m_localContact.UID)
			{
				m_localContact = contact;

				try
				{
					Events.FireAsync(MyStatusChanged, this, statusEvent2);
				}
				catch(Exception ex)
				{
					SyriFen.Application.Log.LogError("WiredRedService", "Error throwing status change notification", ex);
				}
			}
			else
			{
				try
				{
					if(!newContact)
					{
						Events.FireAsync(ContactStatusChanged,this,statusEvent2);
					}
					// A contact that goes offline is removed from every chat session.
					if(contact.PresenceStatus == PresenceStatus.offline && m_mapChatSessionIDtoChatSession.Count > 0)
					{
						foreach(ChatSession cs in this.m_mapChatSessionIDtoChatSession.Values)
						{
							cs.RemoveParticipant(contact, true);
						}
					}
				}
				catch (Exception ex)
				{
					SyriFen.Application.Log.LogException("WiredRedService", ex);
				}

				// Any status event for a non-local UID moves its telephony queue on: the next
				// queued event is sent, or, when the queue is empty, the in-flight mark is cleared
				// so later updates go out directly.
				lock (this.lockobj)
				{
					if(this.m_telephonyEventsToSend[UID] != null
						&& (this.m_telephonyEventsToSend[UID] as Queue).Count > 0)
					{
						TelephonyEvent telephonyEvent = 
							(this.m_telephonyEventsToSend[UID] as Queue).Dequeue() as TelephonyEvent;
						if(telephonyEvent != null)
						    this.SetTelephonyStatusForUserAsync(telephonyEvent);
					}
					else
					{
						this.m_currentTelephonyEventSent[UID] = null;
					}
				}
			}
		}

		internal void m_eventSinks_OnClientConnectProgressEvent(string Msg)
		{
			Events.FireAsync(ConnectProgress,this,Msg);
		}

		internal void m_eventSinks_OnClientChangePasswordEvent(string Password)
		{			
			Events.FireAsync(PasswordChanged,this,Password);
		}

		/// <summary>
		/// Raises the private commsError field, so the single-subscription rule in CommsError
		/// applies.
		/// </summary>
		internal void m_eventSinks_OnClientErrorEvent(string Msg)
		{
			Events.FireAsync(commsError,this,Msg);
		}
		
		/// <summary>
		/// Logs the outcome and passes both the success flag and the account name to
		/// AccountRegistered.
		/// </summary>
		internal void m_eventSinks_OnClientRegisterEvent(string account, bool success)
		{
			if (success)
			{
				SyriFen.Application.Log.LogInfo("WiredRedService", "Account created successfully: " + account);
			}
			else
			{
				SyriFen.Application.Log.LogInfo("WiredRedService", "Account creation failed: " + account);
			}

			Events.FireAsync(AccountRegistered,this,success, account);
		}
		
		/// <summary>
		/// Collaboration invites are recognised first by key 10300 and handled whether or not chat
		/// is enabled. Chat messages are then handled only when chat is enabled. A known session ID
		/// goes to that session; otherwise a new session is matched against existing ones or
		/// stored.
		/// </summary>
		internal void m_eventSinks_OnMessage(string MID, ref int Delivered)
		{
			int msgType = m_wr.GetMessageInteger(MID, 10300);
			if (msgType == (int)CollabMessageType.Invite)
			{
				string commandArgs  = m_wr.GetMessageString(MID, 10301);
				// The sender name under key 103 is read but not used. The sender is resolved by
				// UID instead.
				m_wr.GetMessageString(MID, 103);
				string senderUID    = m_wr.GetMessageString(MID, 109);
				int collabType = m_wr.GetMessageInteger(MID, 10302);

				ContactsService contactsService = (ContactsService)ServiceRegistry.Lookup(typeof(ContactsService).FullName);
				IWiredRedContact senderContact = this.GetContactByUID(senderUID);

				// An unknown sender is built from the first address-book contact's WiredRed
				// messenger entry, with nostatus. The sender can remain null when nothing matches
				// or ContactsService is unavailable.
				if(senderContact == null && contactsService != null) 
				{
					IContact[] wrContacts = contactsService.GetContactsByMessengerLoginName(senderUID);
					if(wrContacts != null && wrContacts.Length > 0)
					{
						foreach(IPresenceContact pc in wrContacts[0].Messengers)
						{
							if(pc.PresenceProvider == PresenceProvider.WiredRed)
							{
								senderContact = new WiredRedContact(senderUID, string.Empty, pc.LoginName, pc.PresenceProvider, PresenceStatus.nostatus, pc.DisplayName);
								break;
							}
						}
					}
				}

				Events.FireAsync(collabInvite, this, new CollabInviteEventArgs(commandArgs, (CollaborationType)collabType, senderContact));

				// Invites return before Delivered is set.
				return;
			}

			if(!this.ChatFeatureEnabled)
				return;

			// Set only for messages that reach chat handling.
			Delivered = 2;

			//get the sourceID of the chat session that this is associated with
			string sourceID = m_wr.GetMessageString(MID, 10200);

			//if this is in our map then it is someone's reply to our chat session
			ChatSession cs = this.m_mapChatSessionIDtoChatSession[sourceID] as ChatSession;
			if(cs != null)
			{
				cs.HandleMessage(MID);
			}
			else
			{
				//try to find chat session based on sender and recipients
				bool fileTransfer = false;
				int chatMessageType = m_wr.GetMessageInteger(MID, 10201);
				// AddParticipant messages are dropped. FileSession opens a
				// file-transfer-only session, and RemoveParticipant means no window is raised.
				if(chatMessageType == (int)ChatMessageType.AddParticipant)
				{
					return;
				}
				if(chatMessageType == (int)ChatMessageType.FileSession)
				{
					fileTransfer = true;
				}
				bool startNewChatSessionWindow = (chatMessageType == (int)ChatMessageType.RemoveParticipant);

				// Built before matching so that its participants can be compared. It is discarded
				// if an existing session matches.
				cs = new ChatSession(this, this.m_localContact, MID, fileTransfer);

				lock(this.m_mapChatSessionIDtoChatSession)
				{
					foreach(ChatSession sess in this.m_mapChatSessionIDtoChatSession.Values)
					{
						if(sess.FileTransferOnly)
							continue;

						bool matchParticipants = true;
						if(cs.Participants.Length != sess.Participants.Length)
						{
							matchParticipants = false;
						}

						if(matchParticipants)
						{
							ArrayList recipients = new ArrayList(cs.Participants.Length);
							recipients.AddRange(cs.Participants);
							foreach(IPresenceContact contact in sess.Participants)
							{
								bool contactFound = false;
								if(recipients.Contains(contact))
								{
									contactFound = true;
								}
								
								// Falls back to matching by DisplayName when Equals finds no
								// participant.
								if(!contactFound)
								{
									for(int i = 0; i < cs.Participants.Length; i++)
									{
										if(cs.Participants[i].DisplayName == contact.DisplayName)
										{
											contactFound = true;
											break;
										}
									}
								}

								if(!contactFound)
								{
									matchParticipants = false;
									break;
								}
							}
						}

						if(matchParticipants )
						{
							if(this.ChatSessionStarted != null && startNewChatSessionWindow == false)
							{	// Notify (bring to front) an existing chat session
								Events.Fire(this.ChatSessionStarted, this, sess);
							}

							//chat session already exists
							sess.HandleMessage(MID);
							// The message goes to the existing session, and the newly built one is
							// never stored.
							return;
						}
					}
					// Stored under the lock so that a later message with the same participants
					// matches this session.
					this.m_mapChatSessionIDtoChatSession[cs.SessionID] = cs;
				}
    			
				if(this.ChatSessionStarted != null && startNewChatSessionWindow == false)
				{
					Events.Fire(this.ChatSessionStarted, this, cs);
				}
			
				//chat session does not exist, create it
				cs.HandleMessage(MID);
			}
		}
		
		/// <summary>
		/// Finds the control's connection point for IESDKXEvents through the COM
		/// IConnectionPointContainer interface. It advises a new WREventSinks bound to this service
		/// and keeps the cookie for Unadvise. It runs in Initialize and again in ResetService after
		/// the control is replaced.
		/// </summary>
		private void setupConnectionPoints()
		{
			IConnectionPointContainer container = (IConnectionPointContainer)m_wr;
			Guid guid = typeof(ESDK.IESDKXEvents).GUID;
			this.m_cp = null;
			container.FindConnectionPoint(ref guid, out m_cp);

			m_eventSinks = new WREventSinks(this);
			this.m_cp.Advise(m_eventSinks, out m_cpCookie);
		}

		private event SyriFen.Presence.CollabInviteEventHandler collabInvite;
		/// <summary>
		/// Plain forwarding to the private field raised by m_eventSinks_OnMessage.
		/// </summary>
		public event SyriFen.Presence.CollabInviteEventHandler CollabInvite
		{
			add {collabInvite += value;}
			remove {collabInvite -= value;}
		}

		/// <summary>
		/// Writes the same keys that m_eventSinks_OnMessage reads for an invite: 10300, 10301,
		/// 10302, 103 and 109. It adds a key-106 timestamp as an OLE Automation date, sets the
		/// recipient by display name and UID, sends, and clears the message whether or not the send
		/// succeeded. It requires m_localContact to be set.
		/// </summary>
		public bool Invite(IWiredRedContact contact, CollaborationType collabType, string sessionUrl)
		{
			string mid = m_wr.CreateMessage();

			m_wr.SetMessageInteger(mid, 10300, (int)CollabMessageType.Invite);
			m_wr.SetMessageString (mid, 10301, sessionUrl);
			m_wr.SetMessageInteger(mid, 10302, (int)collabType);
			m_wr.SetMessageString (mid, 103, ((IPresenceContact)this.m_localContact).DisplayName);
			m_wr.SetMessageString (mid, 109, m_localContact.UID);
			m_wr.SetMessageDateTime(mid, 106, DateTime.Now.ToOADate());
			m_wr.SetMessageBodyAsRTF(mid, "-"); //body must be something
			m_wr.SetMessageRecipient(mid, ((IPresenceContact)contact).DisplayName, contact.UID);
			
			bool ret = m_wr.SetMessage(mid);

			m_wr.ClearMessage(mid);

			return ret;
		}
	}
}

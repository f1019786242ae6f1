using System;
using System.Collections;
using System.Windows.Forms;

using SyriFen.Library;
using SyriFen.Application;
using SyriFen.Contacts;
using SyriFen.Framework;
using App = SyriFen.Framework.App;

using SyriFen.Presence;
using Contacts = SyriFen.Contacts;
using WRS = SyriFen.Presence.WiredRedService;
using WRCS = SyriFen.Presence.WiredRedService.WiredRedClientService;
using SyriFen.BootStrapper;
using SyriFen.YA3.Services.CorporateContactsSynchronizer;

namespace SyriFen.YA3.Services
{
#region class DelegateTable
	/// <summary>
	/// A table of events associated with event keys.
	/// </summary>
	class DelegateTable : IDisposable
	{
		/// <summary>
		/// Hashtable to store the key-delegate pairs
		/// </summary>
		protected Hashtable m_events = Hashtable.Synchronized(new Hashtable());
		protected object any_key = new object();
		/// <summary>
		/// Returns the delegates for a key, and ones with null key, they are associated with any key
		/// .
		/// </summary>
		/// <param name="eventKey">A key to locate.</param>
		/// <returns>The handler associated.</returns>
		public virtual Delegate this[object eventKey]
		{
			get
			{
				// Combining the key's handlers with the any-key handlers means a handler added
				// under a null key fires for every key. Delegate.Combine returns null when both
				// are null, so a lookup with no handlers yields null rather than an empty
				// delegate.
				return Delegate.Combine((Delegate)m_events[eventKey],(Delegate)m_events[any_key]);
			}
		}
		/// <summary>
		/// Adds a delegate to the list, under the given key if it is not null, if the key is null, it is added to the "any_key"s"
		/// </summary>
		/// <param name="eventKey">An object representing the key for the 
		/// associated delegate that is being added to the key/delegate list.
		/// If the key is null, it is associated with any key.</param>
		/// <param name="handler">A reference to the delegate to add to the list.</param>
		public virtual void AddHandler(object eventKey, Delegate handler)
		{
			// A null key cannot be used as a Hashtable key, so it is mapped to the private any_key
			// object. Adding the same handler twice makes it fire twice.
			if(eventKey != null)
				m_events[eventKey] = Delegate.Combine((Delegate)m_events[eventKey],handler);
			else
				m_events[any_key] = Delegate.Combine((Delegate)m_events[any_key],handler);
		}
		/// <summary>
		/// Removes a delegate from the list if the key is not null, if the key is null, it is removed from the "any_key"s"
		/// </summary>
		/// <param name="eventKey">An object representing the key for the 
		/// associated delegate that is being removed from the 
		/// key/delegate list. If the key is null, it is associated with any key.</param>
		/// <param name="handler">A reference to the delegate to remove.</param>
		public virtual void RemoveHandler(object eventKey, Delegate handler)
		{
			// Delegate.Remove returns null once the last handler goes, which leaves a null value
			// under the key instead of removing the key.
			if(eventKey != null)
				m_events[eventKey] = Delegate.Remove((Delegate)m_events[eventKey],handler);
			else
				m_events[any_key] = Delegate.Remove((Delegate)m_events[any_key],handler);
		}
		
		/// <summary>
		/// Disposes of all the handlers in the table.
		/// </summary>
		public void Dispose()
		{
			// After this, the indexer and AddHandler/RemoveHandler throw NullReferenceException,
			// so no table may be used once it has been disposed.
			m_events = null;
		}
	}
#endregion class DelegateTable
	/// <summary>
	/// Core presence service: in AlwaysOn mode all status changes are reported, in OnDemand mode only those of subscribed contacts.
	/// </summary>
	[Prerequisite("SyriFen.YA3.DiagnosticsUpdateService")]
	[Prerequisite("SyriFen.YA3.AppSettingsService")]
	[Prerequisite("SyriFen.YA3.Services.CorporateContactsSynchronizer.CorporateContactsSynchService")]
	[Prerequisite("SyriFen.Contacts.ContactsService")]
	[Prerequisite("SyriFen.Framework.StoreService")]
	[Prerequisite("SyriFen.Presence.WiredRedService.WiredRedClientService")]
	[Prerequisite("SyriFen.YA3.SslTunnelService")]
	[Prerequisite("SyriFen.Framework.StoreService")]
	[Bootable(BootableType.Service)]
	public class PresenceService : StandardService, IBootable
	{
		#region private variables

		/// <summary>
		/// Login names queued by UnsubscribeToPresenceAtShutdown. They stay in subscriptions, and
		/// events keep flowing for them until SaveSubscriptions drops them. A later subscribe for
		/// the same name takes it out of this table again.
		/// </summary>
		private readonly Hashtable deferredUnsubscriptions = new Hashtable();
		/// <summary>
		/// Keyed by messenger login name, with the IContact as value. This whole table is written
		/// to the store on shutdown and read back in LoadSubscriptions.
		/// </summary>
		private Hashtable subscriptions = new Hashtable();
		private PresenceMode mode = PresenceMode.AlwaysOn;

		private SyriFen.Framework.StoreService storeService;
		private AppSettingsService appSettings;

		private readonly WRCS wrcs; //WiredRed Client Service
		private readonly WRS.WiredRedService wrs; //WiredRed Service

		private Contacts.ContactsService contactsService;
		private CorporateContactsSynchService contactSynchronizer;

		private DiagnosticsUpdateService diagnosticService;
		#endregion private variables        

		#region singleton

		private PresenceService()
		{
			//the wrs is a reference to the current service being used
			wrcs = WRCS.Instance;
			wrs  = wrcs.WiredRedService;
		}

		/// <summary>
		/// Retrieves the singleton instance of the Presence Service.
		/// </summary>
		public static PresenceService Instance
		{
			get
			{
				// Locking on the type object serializes instance creation. Shutdown sets instance
				// to null, so a later access builds a fresh, unbooted service.
				lock(typeof(PresenceService))
				{
					if(instance == null)
					{
						instance = new PresenceService();
					}
					return instance;
				}
			}
		}
		static PresenceService instance;
		#endregion singleton

		#region public properties

		/// <summary>
		/// Returns PresenceMode.OnDemand or PresenceMode.AlwaysOn, representing how the 
		/// current instance is retrieving presence status.  When PresenceMode.OnDemand is
		/// being used, only the status events for contacts that have been subscribed to will
		/// be seen.
		/// </summary>
		public PresenceMode Mode
		{
			get
			{
				lock(this)
				{
					return this.mode;
				}
			}
		}
		#endregion //public properties

		#region private methods
		private void SubscribeCurrentUserToPresence()
		{
			lock(this)
			{
				string loginname = appSettings.WiredRedUID;
				IContact[] contacts = contactsService.GetContactsByMessengerLoginName(loginname);
				// A login name can match several contacts. Only the first one is used, and an
				// empty result is treated the same as none.
				IContact contact = contacts == null || contacts.Length == 0 ? null : contacts[0];

				if(mode == PresenceMode.OnDemand)
				{
					if(contact != null)
					{
						string messengerUID = contact.GetDefaultMessenger(PresenceProvider.WiredRed).LoginName;
						if(messengerUID != null)
						{
							if(!subscriptions.ContainsKey(messengerUID))
							{
								subscriptions[messengerUID] = contact;
								SyriFen.Presence.WiredRedService.IWiredRedContact wrcontact =
									new SyriFen.Presence.WiredRedService.WiredRedContact(messengerUID);
								deferredUnsubscriptions.Remove(messengerUID);
								wrs.SubscribeForStatus(wrcontact);
							}
							// The handler is detached once the current user's login name is known,
							// so later synchronizations do not subscribe again. If no contact or
							// no login name is found, it stays attached and the next
							// synchronization tries again.
							contactSynchronizer.SynchronizingFinished -= new EventHandler(this.OnContactSynchronizerSynchronizingFinished);
						}
					}
					else
					{
						Log.LogError("YAPresenceService", "Could not find current contact.");
					}
				}
				else
				{
					// In AlwaysOn mode every status already arrives, so there is nothing to
					// subscribe.
					return;
				}
			}
		}
		#endregion private methods

		#region public methods
		/// <summary>
		/// Subscribes to the status changes for the specified contacts.  
		/// </summary>
		/// <param name="contacts">The contacts to subscribe the status changes to.</param>
		public void SubscribeToPresence(IContact[] contacts)
		{
			lock(this)
			{
				// In AlwaysOn mode every status change is already delivered, so subscribing would
				// change nothing.
				if(this.mode == PresenceMode.AlwaysOn)
				{
					return;
				}

				foreach(IContact contact in contacts)
				{
					// Subscribing just to WRED for now...
					if(contact.ContactType == ContactType.Corporate)
					{
						string messengerUID = GetWiredRedUID(contact);
						// GetWiredRedUID returns string.Empty when there is no WiredRed messenger,
						// never null. A contact without one is therefore stored and subscribed
						// under the empty key.
						if(messengerUID != null)
						{
							subscriptions[messengerUID] = contact;
							SyriFen.Presence.WiredRedService.IWiredRedContact wrcontact =
								new SyriFen.Presence.WiredRedService.WiredRedContact(messengerUID);
							// Subscribing again cancels any pending shutdown unsubscription, so
							// the contact is kept when SaveSubscriptions runs.
							deferredUnsubscriptions.Remove(messengerUID);
							wrs.SubscribeForStatus(wrcontact);
						}
					}
				}
			}
		}

		/// <summary>
		/// Unsubscribes from the status changes for the specified contacts.  
		/// </summary>
		/// <param name="contacts">The contacts to unsubscribe the status changes from.</param>
		public void UnsubscribeToPresence(IContact[] contacts)
		{
			lock(this)
			{
				if(this.mode == PresenceMode.AlwaysOn)
				{
					return;
				}

				foreach(IContact contact in contacts)
				{
					string messengerUID = GetWiredRedUID(contact);
					if(messengerUID != null)
					{
						subscriptions.Remove(messengerUID);
						// An event is fired with a bare contact that carries only the login name.
						// Listeners registered for that name get one last notification so they can
						// react to the contact leaving.
						StatusChangeEventArgs args = new StatusChangeEventArgs();
						args.contact = new WRS.WiredRedContact(messengerUID);
						Events.FireAsync(ContactStatusChangedDelegateTable[args.contact.LoginName],
							new object[]{this, args});
					}
				}
			}
		}

		/// <summary>
		/// This function is like UnsubscribeToPresence, but is meant to only used during application
		/// shutdown.  It kills the subscription later on, which means that the ContactStatusChanged
		/// event will still fire, and so, clients will have a chance to cleanup UI-specific things
		/// before they're actually killed off.
		/// </summary>
		/// <param name="contacts">The contacts to have status unsubscribed from.</param>
		public void UnsubscribeToPresenceAtShutdown(IContact[] contacts)
		{
			lock(this)
			{
				if(this.mode == PresenceMode.AlwaysOn)
				{
					return;
				}

				foreach(IContact contact in contacts)
				{
					string messengerUID = GetWiredRedUID(contact);
					if(messengerUID != null)
					{
						// The contact stays in subscriptions, so ContactStatusChanged keeps firing
						// for it until shutdown. SaveSubscriptions then leaves it out of what is
						// stored.
						deferredUnsubscriptions[messengerUID] = contact;
					}
				}
			}
		}

		/// <summary>
		/// Returns true if the contacts are subscribed to presence, false otherwise.
		/// </summary>
		/// <remarks>
		/// Always returns true if the presence mode is AlwaysOn.
		/// </remarks>
		/// <param name="contacts">The contacts to examine for presence subscription.</param>
		public bool AreSubscribed(IContact[] contacts)
		{
			lock(this)
			{
				bool retVal;
				if(this.mode == PresenceMode.AlwaysOn)
				{
					retVal = true;
				}
				else
				{
					retVal = true;
					foreach(IContact contact in contacts)
					{
						string messengerUID = GetWiredRedUID(contact);
						// Only checking WRED for now...
						if(messengerUID != string.Empty && !subscriptions.ContainsKey(messengerUID))
						{
							retVal = false;
							break;
						}
					}
				}

				return retVal;
			}
		}
  
		/// <summary>
		/// This function requests the status for all the contacts the server
		/// has subscribed to.
		/// </summary>
		public void RequestStatusForSubscriptions()
		{
			lock(this)
			{
				// No requests are sent while disconnected. OnConnectCompleted calls this again
				// once a connection exists.
				if(wrs.Connected)
				{
					if(this.Mode == PresenceMode.AlwaysOn)
					{
						wrs.RequestStatusForAll();
					}
					else
					{
						// subscriptions must not change during this loop. The lock keeps other
						// methods of this class from changing it meanwhile.
						foreach(string messengerUID in subscriptions.Keys)
						{
							SyriFen.Presence.WiredRedService.IWiredRedContact wrcontact =
								new SyriFen.Presence.WiredRedService.WiredRedContact(messengerUID);
							wrs.RequestStatusFor(wrcontact);
						}
					}
				}
			}
		}
		/// <summary>
		/// This event fires when a status change occurs.  In AlwaysOn mode, any
		/// status change event will become visible.  In OnDemand mode, the status
		/// change event will only be visible if the contact has previously been
		/// subscribed to using SubscribeToPresence.
		/// </summary>
		public event StatusChangeHandler ContactStatusChanged
		{
			add
			{
				diagnosticService.UpdateCounterIncrement("PresenceService.ContactStatusChanged.counter");
				// Subscribers that implement IPresenceEventSubscriber get only events for their
				// own contact's login name. Any other handler is stored under the any-key and
				// receives events for every contact.
				if (value.Target is IPresenceEventSubscriber)
				{
					string loginName = ((IPresenceEventSubscriber)value.Target).PresenceContactLoginName;
					// The subscriber's login name is not known yet. The handler waits in the
					// pending list until UpdateTList moves it into the table on the next matching
					// event.
					if(loginName == null)
					{
						TContactStatusChangedDelegateList.Add(value);
						return;
					}
					// Dots in the login name are replaced with underscores before the name becomes
					// part of the counter name.
					diagnosticService.UpdateCounterIncrement("PresenceService.ContactStatusChanged." + loginName.Replace(".", "_") + "." + Events.GetSubscriberName(value) + ".counter");
					ContactStatusChangedDelegateTable.AddHandler(loginName,value);
				}
				else
				{
					diagnosticService.UpdateCounterIncrement("PresenceService.ContactStatusChanged.Any." + Events.GetSubscriberName(value) + ".counter");
					ContactStatusChangedDelegateTable.AddHandler(null,value);
				}
			}
			remove
			{
				diagnosticService.UpdateCounterDecrement("PresenceService.ContactStatusChanged.counter");
				if (value.Target is IPresenceEventSubscriber)
				{
					string loginName = ((IPresenceEventSubscriber)value.Target).PresenceContactLoginName;
					if(loginName == null)
					{
						// Removing must find the same login name as adding did. If
						// PresenceContactLoginName changed in between, the handler stays where it
						// was registered.
						TContactStatusChangedDelegateList.Remove(value);
						return;
					}
					diagnosticService.UpdateCounterDecrement("PresenceService.ContactStatusChanged." + loginName.Replace(".", "_") + "." + Events.GetSubscriberName(value) + ".counter");
					ContactStatusChangedDelegateTable.RemoveHandler(loginName,value);
				}
				else
				{
					diagnosticService.UpdateCounterDecrement("PresenceService.ContactStatusChanged.Any." + Events.GetSubscriberName(value) + ".counter");
					ContactStatusChangedDelegateTable.RemoveHandler(null,value);
				}
			}
		}
      
      
		/// <summary>
		/// This event fires when a new contacts comes online.  In AlwaysOn mode, any
		/// contacts becoming available will trigger this event.  In OnDemand mode, only
		/// contacts for which status has been requested through SubscribeToPresence
		/// will trigger this event.
		/// </summary>
		public event StatusChangeHandler ContactAdded
		{
			add
			{
				diagnosticService.UpdateCounterIncrement("PresenceService.ContactAdded.counter");
				if (value.Target is IPresenceEventSubscriber)
				{
					string loginName = ((IPresenceEventSubscriber)value.Target).PresenceContactLoginName;
					if(loginName == null)
					{
						TContactAddedDelegateList.Add(value);
						return;
					}
					diagnosticService.UpdateCounterIncrement("PresenceService.ContactAdded." + loginName.Replace(".", "_") + "." + Events.GetSubscriberName(value) + ".counter");
					ContactAddedDelegateTable.AddHandler(loginName,value);
				}
				else
				{
					diagnosticService.UpdateCounterIncrement("PresenceService.ContactAdded.Any." + Events.GetSubscriberName(value) + ".counter");
					ContactAddedDelegateTable.AddHandler(null,value);
				}
			}
			remove
			{
				diagnosticService.UpdateCounterDecrement("PresenceService.ContactAdded.counter");
				if (value.Target is IPresenceEventSubscriber)
				{
					string loginName = ((IPresenceEventSubscriber)value.Target).PresenceContactLoginName;
					if(loginName == null)
					{
						TContactAddedDelegateList.Remove(value);
						return;
					}
					diagnosticService.UpdateCounterDecrement("PresenceService.ContactAdded." + loginName.Replace(".", "_") + "." + Events.GetSubscriberName(value) + ".counter");
					ContactAddedDelegateTable.RemoveHandler(loginName,value);
				}
				else
				{
					diagnosticService.UpdateCounterDecrement("PresenceService.ContactAdded.Any." + Events.GetSubscriberName(value) + ".counter");
					ContactAddedDelegateTable.RemoveHandler(null,value);
				}
			}
		}
      
      
		/// <summary>
		/// This event fires when a contacts goes offline.  In AlwaysOn mode, any
		/// contact becoming unavailable will trigger this event.  In OnDemand mode, only
		/// contacts for which status has been requested through SubscribeToPresence
		/// will trigger this event.
		/// </summary>
		public event StatusChangeHandler ContactRemoved
		{
			add
			{
				diagnosticService.UpdateCounterIncrement("PresenceService.ContactRemoved.counter");
				if (value.Target is IPresenceEventSubscriber)
				{
					string loginName = ((IPresenceEventSubscriber)value.Target).PresenceContactLoginName;
					if(loginName == null)
					{
						TContactRemovedDelegateList.Add(value);
						return;
					}
					diagnosticService.UpdateCounterIncrement("PresenceService.ContactRemoved." + loginName.Replace(".", "_") + "." + Events.GetSubscriberName(value) + ".counter");
					ContactRemovedDelegateTable.AddHandler(loginName,value);
				}
				else
				{
					diagnosticService.UpdateCounterIncrement("PresenceService.ContactRemoved.Any." + Events.GetSubscriberName(value) + ".counter");
					ContactRemovedDelegateTable.AddHandler(null,value);
				}
			}
			remove
			{
				diagnosticService.UpdateCounterDecrement("PresenceService.ContactRemoved.counter");
				if (value.Target is IPresenceEventSubscriber)
				{
					string loginName = ((IPresenceEventSubscriber)value.Target).PresenceContactLoginName;
					if(loginName == null)
					{
						TContactRemovedDelegateList.Remove(value);
						return;
					}
					diagnosticService.UpdateCounterDecrement("PresenceService.ContactRemoved." + loginName.Replace(".", "_") + "." + Events.GetSubscriberName(value) + ".counter");
					ContactRemovedDelegateTable.RemoveHandler(loginName,value);
				}
				else
				{
					diagnosticService.UpdateCounterDecrement("PresenceService.ContactRemoved.Any." + Events.GetSubscriberName(value) + ".counter");
					ContactRemovedDelegateTable.RemoveHandler(null,value);
				}
			}
		}
      
		#endregion //public methods

		#region events
      
		/// <summary>
		/// This event fires when a status change occurs on behalf of the currently
		/// logged in user.  Separating this from ContactStatuschanged makes it a 
		/// little easier for UI-oriented clients.
		/// </summary>
		public event StatusChangeHandler MyStatusChanged
		{
			add
			{
				diagnosticService.UpdateCounterIncrement("PresenceService.MyStatusChanged.counter");
				if (value.Target is IPresenceEventSubscriber)
				{
					string loginName = ((IPresenceEventSubscriber)value.Target).PresenceContactLoginName;
					if(loginName == null)
					{
						TMyStatusChangedDelegateList.Add(value);
						return;
					}
					diagnosticService.UpdateCounterIncrement("PresenceService.MyStatusChanged." + loginName.Replace(".", "_") + "." + Events.GetSubscriberName(value) + ".counter");
					MyStatusChangedDelegateTable.AddHandler(loginName,value);
				}
				else
				{
					diagnosticService.UpdateCounterIncrement("PresenceService.MyStatusChanged.Any." + Events.GetSubscriberName(value) + ".counter");
					MyStatusChangedDelegateTable.AddHandler(null,value);
				}
			}
			remove
			{
				diagnosticService.UpdateCounterDecrement("PresenceService.MyStatusChanged.counter");
				if (value.Target is IPresenceEventSubscriber)
				{
					string loginName = ((IPresenceEventSubscriber)value.Target).PresenceContactLoginName;
					if(loginName == null)
					{
						TMyStatusChangedDelegateList.Remove(value);
						return;
					}
					diagnosticService.UpdateCounterDecrement("PresenceService.MyStatusChanged." + loginName.Replace(".", "_") + "." + Events.GetSubscriberName(value) + ".counter");
					MyStatusChangedDelegateTable.RemoveHandler(loginName,value);
				}
				else
				{
					diagnosticService.UpdateCounterDecrement("PresenceService.MyStatusChanged.Any." + Events.GetSubscriberName(value) + ".counter");
					MyStatusChangedDelegateTable.RemoveHandler(null,value);
				}
			}
		}
		private readonly DelegateTable ContactStatusChangedDelegateTable = new DelegateTable();
		private readonly DelegateTable ContactAddedDelegateTable = new DelegateTable();
		private readonly DelegateTable ContactRemovedDelegateTable = new DelegateTable();
		private readonly DelegateTable MyStatusChangedDelegateTable = new DelegateTable();
		private readonly ArrayList TContactStatusChangedDelegateList = new ArrayList();
		private readonly ArrayList TContactAddedDelegateList = new ArrayList();
		private readonly ArrayList TContactRemovedDelegateList = new ArrayList();
		private readonly ArrayList TMyStatusChangedDelegateList = new ArrayList();
		/// <summary>
		/// Returns the first WiredRed login name among the contact's messengers, or string.Empty
		/// when it has none.
		/// </summary>
		private static string GetWiredRedUID(IContact contact)
		{
			string messengerUID = string.Empty;
			foreach(IPresenceContact messenger in contact.Messengers)
			{
				if(messenger.PresenceProvider == PresenceProvider.WiredRed)
				{
					messengerUID = messenger.LoginName;
					break;
				}
			}
			return messengerUID;
		}
      
		#endregion //events


		#region utility methods

		private void LoadSubscriptions()
		{
			if(appSettings.OnDemandPresenceEnabled)
			{
				mode = PresenceMode.OnDemand;
			}
			else
			{
				mode = PresenceMode.AlwaysOn;
			}
         
			// Stored subscriptions are loaded only when the feature is available and the settings
			// select OnDemand. Otherwise the empty table from construction is kept.
			if(App.FeatureTable[(int)YAFeature.OnDemandPresence].Available && Mode == PresenceMode.OnDemand)
			{
				// The store entry is keyed by the full type name, matching SaveSubscriptions.
				// Anything that is not a Hashtable is treated as if nothing were stored.
				subscriptions = storeService[this.GetType().FullName + "::Subscriptions"] as Hashtable;
				if(subscriptions == null)
				{
					subscriptions = new Hashtable();
				}

				//remove every contact from the list that doesn't exist
				ArrayList contactsToBeDeleted = new ArrayList();
				foreach(string loginname in subscriptions.Keys)
				{
					contactsToBeDeleted.Add(loginname);
				}

				for(int i = 0; i < contactsToBeDeleted.Count; i++)
				{
					IContact[] contacts = contactsService.GetContactsByMessengerLoginName(contactsToBeDeleted[i] as string);
					if(contacts == null || contacts.Length == 0)
					{
						subscriptions.Remove(contactsToBeDeleted[i] as string);
					}
				}
			}
		}

		private void SaveSubscriptions()
		{
			// Pending shutdown unsubscriptions are applied only here, just before saving, so they
			// survive neither in memory nor in the store.
			foreach(string deferred in deferredUnsubscriptions.Keys)
			{
				subscriptions.Remove(deferred);
			}
         
			storeService[GetType().FullName + "::Subscriptions"] = subscriptions;
			// The mode is saved, but LoadSubscriptions reads the mode from the app settings, not
			// from this entry.
			storeService[GetType().FullName + "::PresenceMode"]  = this.Mode;
		}

		/// <summary>
		/// Registers the subscription with WiredRed.
		/// </summary>
		private void SubscribeSubscriptions()
		{
			foreach(string messengerUID in subscriptions.Keys)
			{
				SyriFen.Presence.WiredRedService.IWiredRedContact wrcontact =
					new SyriFen.Presence.WiredRedService.WiredRedContact(messengerUID);
				wrs.SubscribeForStatus(wrcontact);
			}

			RequestStatusForSubscriptions();
		}

		private void SubscribeToWiredRed()
		{
			if(this.Mode == PresenceMode.AlwaysOn)
			{
				RequestStatusForSubscriptions();
			}
			else
			{
				SubscribeSubscriptions();
			}
		}
		#endregion //utility methods


		#region IBootable Members

		void IBootable.Initialize()
		{
			lock(this)
			{
				if (!started)
				{
					storeService = (StoreService)App.ServiceRegistry.Lookup(typeof(StoreService).FullName);
					appSettings = (AppSettingsService)App.ServiceRegistry.Lookup(typeof(AppSettingsService).FullName);
					contactsService = (Contacts.ContactsService)App.ServiceRegistry.Lookup(typeof(Contacts.ContactsService).FullName);
					contactSynchronizer = (CorporateContactsSynchService)App.ServiceRegistry.Lookup(typeof(CorporateContactsSynchService).FullName);
					diagnosticService = (DiagnosticsUpdateService)App.ServiceRegistry.Lookup(typeof(DiagnosticsUpdateService).FullName);

					// Attached before Connect, so the current user can be subscribed once contacts
					// have been synchronized.
					contactSynchronizer.SynchronizingFinished += new EventHandler(this.OnContactSynchronizerSynchronizingFinished);

					// LoadSubscriptions must occur before connecting
					LoadSubscriptions();
					wrs.ConnectComplete += new WRS.ConnectCompleteHandler(this.OnConnectCompleted);
					wrs.ContactAdded += new StatusChangeHandler(this.OnContactAdded);
					wrs.ContactStatusChanged += new StatusChangeHandler(this.OnContactStatusChanged);
					wrs.MyStatusChanged += new StatusChangeHandler(this.OnMyStatusChanged);

					// The service is registered before Connect, so other services can find it from
					// inside connection callbacks.
					App.ServiceRegistry.Add(this.GetType().FullName, this);
					this.Connect();

					started = true;
				}
			}
		}

		void IBootable.Shutdown()
		{
			lock(this)
			{
				if (started)
				{
					started = false;

					App.ServiceRegistry.Remove(this.GetType().FullName);
					// Clearing the singleton makes the next Instance access build a new service
					// rather than return this shut-down one.
					instance = null;
               
					wrs.ConnectComplete -= new WRS.ConnectCompleteHandler(this.OnConnectCompleted);
					wrs.ContactAdded -= new StatusChangeHandler(this.OnContactAdded);
					wrs.ContactStatusChanged -= new StatusChangeHandler(this.OnContactStatusChanged);
					wrs.MyStatusChanged -= new StatusChangeHandler(this.OnMyStatusChanged);

					// The subscriptions are saved after the wrs handlers are detached, so no
					// incoming event can change them during the save.
					this.SaveSubscriptions();
					wrs.Shutdown();   
				}
			}
		}

		string IBootable.ID
		{
			get {return "Presence Service";}
		}

		#endregion

		#region online/offline event logic (example)
		/// <summary>
		/// Called when the connection to the WiredRed service has completed.
		/// </summary>
		/// <param name="sender">Event source.</param>
		/// <param name="succeeded">Whether the connection succeeded.</param>
		/// <param name="error">The error text, if any.</param>
		private void OnConnectCompleted(object sender, bool succeeded, string error)
		{
			lock(this)
			{
				if(Mode == PresenceMode.OnDemand)
				{
					// With AutoStatus off, only contacts subscribed explicitly in
					// SubscribeSubscriptions report their status.
					wrs.AutoStatus = false; //If we are in OD mode, then we set this value to false
				}
				else
				{
					wrs.AutoStatus = true; //else we set this value to true, and we get all the info
				}
				SubscribeToWiredRed();
			}
		}


		/// <summary>
		/// Moves each pending handler whose subscriber now has a login name into the table under
		/// that name. The index is stepped back after RemoveAt so the next entry is not skipped.
		/// The list must hold only delegates whose Target implements IPresenceEventSubscriber, or
		/// this throws.
		/// </summary>
		private static void UpdateTList(IList list, DelegateTable table)
		{
			for(int i=0;i<list.Count;i++)
			{
				IPresenceEventSubscriber subscriber = ((Delegate)list[i]).Target as IPresenceEventSubscriber;
				if(subscriber.PresenceContactLoginName != null)
				{
					table.AddHandler(subscriber.PresenceContactLoginName,(Delegate)list[i]);
					list.RemoveAt(i);
					i--;
				}
			}
		}


		private void OnContactStatusChanged(object sender, StatusChangeEventArgs args)
		{
			lock(this)
			{
				// Pending handlers are moved in before firing, so a subscriber whose login name
				// has just become known gets this event.
				UpdateTList(this.TContactStatusChangedDelegateList, this.ContactStatusChangedDelegateTable);
				if(Mode == PresenceMode.AlwaysOn)
				{
					Events.FireAsync(ContactStatusChangedDelegateTable[args.contact.LoginName],
						new object[]{sender, args});
				}
				else if(subscriptions.ContainsKey(args.contact.LoginName))
				{
					Events.FireAsync(ContactStatusChangedDelegateTable[args.contact.LoginName],
						new object[]{sender, args});
				}					
				// A contact going offline is also reported as removed, under the same mode rules.
				if(args.contact.PresenceStatus == PresenceStatus.offline &&
					(Mode == PresenceMode.AlwaysOn || subscriptions.ContainsKey(args.contact.LoginName)))
				{
					UpdateTList(this.TContactRemovedDelegateList, this.ContactRemovedDelegateTable);
					Events.FireAsync(ContactRemovedDelegateTable[args.contact.LoginName],
						new object[]{sender, args});
				}
			}
		}


		private void OnContactAdded(object sender, StatusChangeEventArgs args)
		{
			lock(this)
			{
				UpdateTList(this.TContactAddedDelegateList, this.ContactAddedDelegateTable);				
				
				if(Mode == PresenceMode.AlwaysOn)
				{
					Events.FireAsync(ContactAddedDelegateTable[args.contact.LoginName],
						new object[]{sender, args});
				}
				else if(subscriptions.ContainsKey(args.contact.LoginName))
				{
					Events.FireAsync(ContactAddedDelegateTable[args.contact.LoginName],
						new object[]{sender, args});
				}
			}
		}

		private void OnMyStatusChanged(object sender, StatusChangeEventArgs args)
		{
			lock(this)
			{
				UpdateTList(this.TMyStatusChangedDelegateList, this.MyStatusChangedDelegateTable);
				// The current user's own status is always forwarded, whatever the presence mode.
				Events.FireAsync(MyStatusChangedDelegateTable[args.contact.LoginName],
					new object[]{sender, args});
			}
		}
		#endregion //online/offline event logic (example)
      
		#region WRCS
		private void Connect()
		{
			//if we are running in teleworker mode, then we need a different ip/port combo
			if(appSettings.RunInTeleworkerMode)
			{
				// Teleworker mode points the client at a local endpoint instead of the configured
				// server.
				wrcs.SetServer("127.0.0.1", "35000");
			}

			wrcs.ConnectWiredRed(appSettings.WiredRedUID, appSettings.DPExtension,
				appSettings.SPExtension, appSettings.UserID, string.Empty,
				string.Empty);
			return;
		}
		#endregion WRCS

		private void OnContactSynchronizerSynchronizingFinished(object sender, System.EventArgs e)
		{
			this.SubscribeCurrentUserToPresence();
		}
	}
}

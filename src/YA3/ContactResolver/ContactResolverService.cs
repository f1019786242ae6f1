/*
 * Resolves telephone party numbers to contacts in the background and passes the results to
 * subscribed callbacks. ResolveParty keeps one Request per number in a shared Hashtable, collects
 * callbacks on it and starts a PIM index search. OnJobSearchComplete matches the finished job to
 * its request and filters the hits by phone number. It then falls back to a contacts-service
 * search if nothing matched, adds messenger, WiredRed and QuickConference data, and notifies the
 * callbacks. Access to requests and cache happens under lock(this), and a change of index settings
 * discards both.
 */
using System;
using System.Collections;
using System.Reflection;

using SyriFen.Framework;
using SyriFen.BootStrapper;
using SyriFen.Search.Engine;
using SyriFen.Search.PIMSearch;
using SyriFen.Library;
using SyriFen.Text;

namespace SyriFen.YA3.ContactResolver
{
	[Bootable(BootableType.Service)]
	[Prerequisite("SyriFen.DesktopAssistant.PIM.PIMServices")]
	[Prerequisite("SyriFen.Contacts.ContactsService")]
	[Prerequisite("SyriFen.YA3.AppSettingsService")]
    [Prerequisite("SyriFen.Presence.WiredRedService.WiredRedClientService")]
    [Prerequisite("SyriFen.YA3.QuickConference.QCSettingsService")]
    [Prerequisite("SyriFen.MSN.MSNMessengerService")]
	public class ContactResolverService : StandardService, SyriFen.BootStrapper.IBootable
	{
		#region Declarations

		private static ContactResolverService instance = null;
        private Presence.IMSNMessengerService	    messengerService;
        private Presence.WiredRedService.IWiredRedService wiredRedService;
		private SyriFen.Contacts.ContactsService	pimService;
		private SyriFen.PIMSearch.PIMIndexService pimIndexService = null;
		private IIndexParameters[]					pimIndexesParams = null;
		private AppSettingsService					appSettingsService;
		/// <summary>
		/// Pending and finished requests, keyed by the raw party number string; the whole table is
		/// replaced when index settings change.
		/// </summary>
		private Hashtable							requests;
		private ContactsCache						cache;
        private SyriFen.YA3.QuickConference.QCSettingsService qcSrv = null;

		#endregion Declarations

		#region Constructor

		private ContactResolverService()
		{
			requests	= new Hashtable();
			cache		= new ContactsCache();
		}

		/// <summary>
		/// Builds the phone-number pattern used by both the index search and the contacts search.
		/// Numbers no longer than InternalNumberLength are kept whole; longer ones become a leading
		/// * wildcard followed by the six-character tail from RightString. Asterisks in the number
		/// itself are escaped, so the prepended * is the only unescaped one. Example: with
		/// InternalNumberLength 4, "12*4" gives "12\*4".
		/// </summary>
		private string GetSearchNumber(string number)
		{
			if (number == null || number.Length == 0)
			{
				return "";
			}

			if (number.Length <= appSettingsService.InternalNumberLength)
			{
				return number.Replace("*", "\\*");
			}
			else
			{
				return "*" + StringTools.RightString(number, 6).Replace("*", "\\*");
			}

		}

		/// <summary>
		/// Creates the single instance lazily, under a lock on the type, so concurrent first calls
		/// share one object; the constructor is private.
		/// </summary>
		public static ContactResolverService Instance
		{
			get
			{
				lock(typeof(ContactResolverService))
				{
					if (instance == null)
					{
						instance = new ContactResolverService();
					}

					return instance;
				}
			}
		}
		#endregion // Constructor

        #region IBootable Members

        /// <summary>
        /// Looks up the required services, hooks the PIM and index-settings events, loads the index
        /// parameters and registers this service. The started flag makes repeat calls do nothing.
        /// </summary>
        void SyriFen.BootStrapper.IBootable.Initialize()
		{
			lock(this)
			{
				if (!started)
				{
					// AppSettings Service
					appSettingsService = (AppSettingsService)App.ServiceRegistry.Lookup(typeof(AppSettingsService).FullName);

					// Messenger Service
					messengerService = (SyriFen.Presence.IMSNMessengerService)App.ServiceRegistry.Lookup(typeof(SyriFen.MSN.MSNMessengerService).FullName);

					// IM Service
					SyriFen.Presence.WiredRedService.WiredRedClientService s = (SyriFen.Presence.WiredRedService.WiredRedClientService)Framework.App.ServiceRegistry.Lookup(typeof(SyriFen.Presence.WiredRedService.WiredRedClientService).FullName);
                    wiredRedService = s.WiredRedService;

                    // PIM Service
                    pimService       = (SyriFen.Contacts.ContactsService)App.ServiceRegistry.Lookup(typeof(SyriFen.Contacts.ContactsService).FullName);
					pimService.PIMChanged += new Contacts.PIMChangedEventHandler(OnPimServicePIMChanged);

					// PIM Index Service
					pimIndexService = (SyriFen.PIMSearch.PIMIndexService)App.ServiceRegistry.Lookup(typeof(SyriFen.PIMSearch.PIMIndexService).FullName);

					pimIndexService.PIMIndex.SearchTimeout = 30;  // sec

                    pimIndexService.PIMIndex.IndexSettingsChanged += new EventHandler(OnPIMIndexingServiceIndexSettingsChanged);

                    qcSrv = (SyriFen.YA3.QuickConference.QCSettingsService)App.ServiceRegistry.Lookup(typeof(SyriFen.YA3.QuickConference.QCSettingsService).FullName);

					// Must come after the pimIndexService lookup, because it reads the active
					// index through that service; it also resets cache and requests.
					OnPIMIndexingServiceIndexSettingsChanged(null, null);

					// Add myself to the registry
					App.ServiceRegistry.Add(this.GetType().FullName, this);

					started = true;
				}
			}
		}

		void SyriFen.BootStrapper.IBootable.Shutdown()
		{
			lock(this)
			{
				if (started)
				{
					// Remove myself from the registry
					App.ServiceRegistry.Remove(this.GetType().FullName);

					// Un-wire
					pimService.PIMChanged -= new Contacts.PIMChangedEventHandler(OnPimServicePIMChanged);
					pimIndexService.PIMIndex.IndexSettingsChanged -= new EventHandler(OnPIMIndexingServiceIndexSettingsChanged);

					started = false;
				}
			}
		}

        string SyriFen.BootStrapper.IBootable.ID
        {
            get { return "Contact Resolver Service"; }
        }

        #endregion // IBootable Members

		/// <summary>
		/// Returns the current Result for the number at once; when a search is started, callbacks
		/// get the final result later through NotifyClients. Each call refreshes the name and
		/// redirecting data from the party and adds the callback only once, so several callers for
		/// one number share one Request and one search.
		/// </summary>
		public Result ResolveParty(SyriFen.Telephony.Party party, ResolvedDelegate clientCallback)
		{
			// An empty number gets a detached Result with no Request: nothing is stored and no
			// callback will fire.
			if (party.Number == null || party.Number.Length == 0)
			{
				return new Result(party.Number, party.Name, party.RedirectingNumber, party.RedirectingName, null);
			}

			lock(this)
			{
				Request req = (Request) requests[party.Number];

				if (req == null)
				{
					req = new Request(party.Number, party.Name, party.RedirectingNumber, party.RedirectingName);
					requests[party.Number] = req;						
				}

				req.Result.SetName(party.Name);
				req.Result.SetRedirectingName(party.RedirectingName);
				req.Result.SetRedirectingNumber(party.RedirectingNumber);

				if(!req.Clients.Contains(clientCallback))
				{
					req.Clients.Add(clientCallback);
				}


				// A running search or an already resolved result is reused. The callback added
				// above is notified only if the search is still running.
				if(req.ResolvingInProgress ||  req.Result.Resolved)
				{
					return req.Result;
				}
				else
				{
                    SyriFen.Contacts.IContact[] entryCached = cache.GetEntry(party.Number);

					if(entryCached == null)
					{
						PIMFilter filter	= new PIMFilter();
						filter.PhoneNumber	= GetSearchNumber(party.Number);
					
						// AsyncPIMSearch on requestPIM
						req.SearchJobID = pimIndexService.PIMIndex.Search(PIMIndexesParams, filter, new SearchCompleteHandler(OnJobSearchComplete));
						
						// Marks the request busy so later calls for this number join it instead of
						// searching again; OnJobSearchComplete clears the flag once SearchJobID
						// matches.
						req.ResolvingInProgress = true;
					}
					else
					{
						// A cache hit resolves synchronously as a PIM result and NotifyClients is
						// not called, so the caller reads the returned Result.
						SetContactsInResult(req, entryCached, Contacts.ContactType.PIM);
						req.ResolvingInProgress = false;
					}

					return req.Result;
				}
			}
		}

		/// <summary>
		/// Removes the callback from every request. Requests left with no callbacks are dropped
		/// from the table and the cache, their chooser dialog is hidden asynchronously and their
		/// Result is disposed. Does nothing while not started.
		/// </summary>
		public void Unsubscribe(ResolvedDelegate clientCallback)
		{
			lock(this)
			{
				if (!started)
				{
					return;
				}

				// Removals are collected first because changing the Hashtable while enumerating
				// its Values throws.
				ArrayList unsubscribeTo = new ArrayList();

				foreach(Request request in requests.Values)
				{
					request.Clients.Remove(clientCallback);

					if(request.Clients.Count == 0)
					{
						unsubscribeTo.Add(request);
					}
				}

				foreach(Request request in unsubscribeTo)
				{
					requests.Remove(request.Number);
					cache.RemoveEntry(request.Number);
					
					Events.FireAsync(new System.Windows.Forms.MethodInvoker(request.Result.HideContactChooserDialog));

					request.Result.Dispose();
				}
			}
		}

		/// <summary>
		/// Walks the requests to find the one whose SearchJobID equals the finished job's. Only
		/// that request gets contacts, the fallback and enrichment searches, and a notification. A
		/// completion whose job is no longer in requests, for example after a settings reset,
		/// notifies nobody.
		/// </summary>
		private void OnJobSearchComplete(ISearchResults result)
		{
			lock(this)
            {
                Request req = null;

				foreach(Object o in requests.Values)
				{
					req = o as Request;

					// Check length of number to see if it is internal.
					bool isInternalNumber = (req.Number.Length <= appSettingsService.InternalNumberLength);

					// Filter results
					ArrayList filteredResults = new ArrayList();

					// Keeps each contact at most once, at its first matching phone. Internal
					// numbers compare their ParseTargetNumber forms exactly; external ones use
					// PhoneNumbersMatch.
					foreach(Contacts.IContact contact in result.Items)
					{
						foreach(Contacts.IPhone phone in contact.Phones)
						{
							if (isInternalNumber)
							{
								if (SyriFen.Text.StringTools.ParseTargetNumber(phone.Number) == SyriFen.Text.StringTools.ParseTargetNumber(req.Number))
								{
									filteredResults.Add(contact);
									break;
								}
							}
							else if (SyriFen.Text.StringTools.PhoneNumbersMatch(phone.Number, req.Number))
							{
								filteredResults.Add(contact);
								break;
							}
						}
					}

					if (req.SearchJobID == result.SearchJobID)
					{
						// Contacts are set only on an OK completion; an empty match list resolves
						// with ContactType.Unspecified.
						if (result.CompletionCode == SearchCompletionCode.OK)
						{
                            SyriFen.Contacts.IContact[] resultsContacts = new Contacts.Contact[filteredResults.Count];

                            filteredResults.CopyTo(resultsContacts, 0);

							if(resultsContacts.Length == 0)
							{
								SetContactsInResult(req, new Contacts.IContact[0], Contacts.ContactType.Unspecified);
							}
							else
							{
								SetContactsInResult(req, resultsContacts, Contacts.ContactType.PIM);
							}
						}

						if (filteredResults.Count == 0)
						{
							SearchPCL(req);
						}

						SearchMessenger(req);
						SearchWiredRed(req);
                        SearchQCEntries(req);
						req.Result.SetResolved(true);
						break;
					}

					req = null;
				}

				// req is the request whose job ID matched, or null when none matched, so no
				// unrelated request is marked idle and notified.
				if (req != null)
				{
					req.ResolvingInProgress = false;
					NotifyClients(req);
				}
			}
		}

        /// <summary>
        /// When a resolved result has no contacts and an empty SwitchName, the name of the last
        /// dialed QuickConference meeting becomes the display name. This depends on Resolved having
        /// been set already by SetContactsInResult or SearchPCL, since SetResolved in
        /// OnJobSearchComplete runs after this method.
        /// </summary>
        private void SearchQCEntries(Request req)
        {
            if (req.Result.Resolved
                && req.Result.Contacts.Length == 0 
                && req.Result.SwitchName == String.Empty
                &&  qcSrv != null)
            {
                SyriFen.YA3.QuickConference.QCMeeting meeting = qcSrv.LastDialedQCMeeting;

                if (meeting != null)
                {
                    req.Result.SetName(meeting.Name);
                }
            }
        }
		#region Searches

		/// <summary>
		/// Stores a one-element array with the active index's parameters, or an empty array when
		/// GetPIMIndex finds none. Either way the field ends up non-null, so PIMIndexesParams stops
		/// reloading it.
		/// </summary>
		private void GetPIMIndexingParams()
		{
			lock (this)
			{
				string myPIMIndex = pimIndexService.PIMIndex.ActivePIMIndex;

				if (myPIMIndex == null || myPIMIndex.Length <= 0)
				{
					this.pimIndexesParams = new IIndexParameters[0];
				}

				IIndexParameters idx = pimIndexService.PIMIndex.GetPIMIndex(myPIMIndex);

				if (idx != null)
				{
					this.pimIndexesParams = new IIndexParameters[] { idx };
				}
				else
				{
					this.pimIndexesParams = new IIndexParameters[0];
				}
			}
		}

		/// <summary>
		/// Reloads the index parameters and replaces the cache and the request table with empty
		/// ones, so searches still running at this point complete without notifying anyone.
		/// </summary>
		private void OnPIMIndexingServiceIndexSettingsChanged(object sender, EventArgs e)
		{
			lock(this)
			{
				GetPIMIndexingParams();

				cache		= new ContactsCache();

				// The application will need to force the request resolution again.
				requests	= new Hashtable();
			}
		}

		/// <summary>
		/// Loads the parameters on first use. Re-entering lock(this) from ResolveParty is allowed
		/// because Monitor locks are reentrant.
		/// </summary>
		private IIndexParameters[] PIMIndexesParams
		{
			get
			{
				if(pimIndexesParams == null)
				{
					OnPIMIndexingServiceIndexSettingsChanged(null, null);
				}

				return pimIndexesParams;
			}
		}

		/// <summary>
		/// Queues each subscribed callback with the Result through FireAsync. This runs under the
		/// lock, which the other changes to the client list also take.
		/// </summary>
		internal void NotifyClients(Request req)
		{
			lock(this)
			{
				foreach(ResolvedDelegate callback in req.Clients)
				{
					SyriFen.Library.Events.FireAsync(callback, new object[] {req.Result});
				}
			}
		}

		/// <summary>
		/// Attaches an MSN or LCS presence contact for the single selected contact. Skipped for
		/// null, multiple-match or empty results, and for contact types other than PIM, Unspecified
		/// and Personal.
		/// </summary>
		internal void SearchMessenger(Request req)
		{
			if (req == null)
			{
				return;
			}

			if (req.Result.MultipleMatches)
			{
				return;
			}

			if (req.Result.Contacts.Length > 0)
			{
				if (req.Result.ContactType == Contacts.ContactType.PIM || req.Result.ContactType == Contacts.ContactType.Unspecified || req.Result.ContactType == Contacts.ContactType.Personal)
				{
					SyriFen.Contacts.IPresenceContact contact = messengerService.MatchMessengerContact(req.Result.SelectedContact, SyriFen.Contacts.PresenceProvider.MSN);

					if (contact != null)
					{
						req.Result.SetMessengerContact(contact);
					}

					// LCS is checked after MSN, so an LCS match replaces an MSN one.
					contact = messengerService.MatchMessengerContact(req.Result.SelectedContact, SyriFen.Contacts.PresenceProvider.LCS);

					if (contact != null)
					{
						req.Result.SetMessengerContact(contact);
					}
				}
			}
		}

		/// <summary>
		/// For a single Personal match, attaches a WiredRed contact found first through the default
		/// WiredRed messenger. Failing that, it uses the first WiredRed messenger entry whose login
		/// name the WiredRed service knows. The matched contact's DisplayName is overwritten with
		/// the name from ContactDisplaySettingsService.
		/// </summary>
		internal void SearchWiredRed(Request req)
		{
			if (req == null)
			{
				return;
			}

			if (req.Result.MultipleMatches)
			{
				return;
			}

			if (req.Result.Contacts.Length > 0)
			{
				if (req.Result.ContactType == Contacts.ContactType.Personal)
				{
					Services.ContactDisplaySettingsService cds = (Services.ContactDisplaySettingsService)App.ServiceRegistry.Lookup(typeof(Services.ContactDisplaySettingsService).FullName);

					if (req.Result.SelectedContact.GetDefaultMessenger(SyriFen.Contacts.PresenceProvider.WiredRed) != null)
					{
						SyriFen.Presence.WiredRedService.IWiredRedContact wiredRedContact = wiredRedService.GetContactByLoginName(req.Result.SelectedContact.GetDefaultMessenger(SyriFen.Contacts.PresenceProvider.WiredRed).LoginName) as SyriFen.Presence.WiredRedService.IWiredRedContact;

						if (wiredRedContact != null)
						{
							wiredRedContact.DisplayName = cds.DisplayName(req.Result.SelectedContact);

							req.Result.SetWiredRedContact(wiredRedContact);

							return;
						}
					}

					foreach(Contacts.IPresenceContact contact in req.Result.SelectedContact.Messengers)
					{
						if (contact.PresenceProvider == SyriFen.Contacts.PresenceProvider.WiredRed)
						{
							SyriFen.Presence.WiredRedService.IWiredRedContact wiredRedContact = wiredRedService.GetContactByLoginName(contact.LoginName) as SyriFen.Presence.WiredRedService.IWiredRedContact;
							if (wiredRedContact != null)
							{
								wiredRedContact.DisplayName = cds.DisplayName(req.Result.SelectedContact);

								req.Result.SetWiredRedContact(wiredRedContact);

								break;
							}
						}
					}
				}
			}	
		}

		/// <summary>
		/// Fallback search through the contacts service, using a filter contact whose only phone
		/// carries the GetSearchNumber pattern. One hit keeps that contact's own type; several hits
		/// are stored as Unspecified; no hit just marks the result resolved.
		/// </summary>
		private void SearchPCL(Request req)
		{
			Contacts.IContactFilter filter		= new Contacts.ContactFilter();
			Contacts.IContact contact			= new Contacts.Contact();
			contact.Phones						= new SyriFen.Contacts.IPhone[] { new Contacts.Phone("*", GetSearchNumber(req.Number))};
			filter.Contact						= contact;
			SyriFen.Contacts.IContact[] contacts = pimService.GetContacts(filter);

			if(contacts.Length == 0)
			{
				req.Result.SetResolved(true);
			}
			else if(contacts.Length == 1)
			{
				SetContactsInResult(req, contacts, contacts[0].ContactType);
			}
			else
			{
				SetContactsInResult(req, contacts, Contacts.ContactType.Unspecified);
			}
		}

		#endregion // Searches

		/// <summary>
		/// Selects a contact only when exactly one is present; two contacts, for example, leave
		/// SelectedContact null. Computed fields are cleared after contacts, selection and type are
		/// set, and the result is then marked resolved.
		/// </summary>
		private static void SetContactsInResult(Request req, SyriFen.Contacts.IContact[] contacts, Contacts.ContactType contactType)
		{
			req.Result.SetContacts(contacts);

			if (req.Result.Contacts.Length == 1)
			{
				req.Result.SetSelectedContact(req.Result.Contacts[0]);
			}
			else
			{
				req.Result.SetSelectedContact(null);			
			}

			req.Result.SetContactType(contactType);

			req.Result.ClearComputedFields();

			req.Result.SetResolved(true);
		}

		#region Service Events


		/// <summary>
		/// On contact updates, clears the computed fields of requests whose key equals one of an
		/// updated contact's phone numbers. The break limits this to at most one request per
		/// contact. Matching is exact string equality, so a number stored in another format misses.
		/// </summary>
		private void OnPimServicePIMChanged(object sender, Contacts.PIMChangedEventArgs args)
		{
			if (args.Operation == Contacts.Operation.UpdateContact)
			{
				Contacts.IContact[] updatedContacts = pimService.GetContactsByIdsFromMem(args.IDs);

				foreach (Contacts.IContact contact in updatedContacts)
				{
					foreach (Contacts.IPhone phone in contact.Phones)
					{
						Request req = requests[phone.Number] as Request;

						if (req != null)
						{
							req.Result.ClearComputedFields();
							break;
						}
					}
				}
			}
		}
		#endregion // Service Events
    }
}

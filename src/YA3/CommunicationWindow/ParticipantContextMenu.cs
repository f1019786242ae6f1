/*
 * Builds the right-click menu for a participant row in a communication window from a resolved
 * contact Result. Depending on feature flags, presence and subscription state, it offers chat,
 * email, messenger chat, collaboration or video, knowledge management, add or copy to personal
 * contacts, and contact information. Populate clears and rebuilds the items on every call and
 * stores the Result in a field that every click handler reads later. Most handlers look up
 * ActionListService and run a named action. The menu is passed to the window through
 * InitializeMenu only when at least one item was added.
 */
using System;
using System.Resources;
using System.Windows.Forms;
using SyriFen.Collaboration;
using SyriFen.Contacts;
using SyriFen.Controls;
using SyriFen.Framework;
using SyriFen.MSN;
using SyriFen.Presence.WiredRedService;
using SyriFen.YA3.Services;
using SyriFen.YA3.ContactResolver;
using SyriFen.YA3.Shutters.ContactShutter;

using SyriFen.Library;

namespace SyriFen.YA3.CommunicationWindow {
	/// <summary>
	/// Summary description for ParticipantContextMenu
	/// </summary>
	public class ParticipantContextMenu : ContextMenu {

        #region Data
		/// <summary>
		/// Resolved once in the constructor; Populate uses it to test whether the first contact is
		/// subscribed, which gates the chat and collaboration items.
		/// </summary>
		private readonly PresenceService presenceService;
		/// <summary>
		/// Set only when Populate receives a non-null Result; the click handlers read it without a
		/// null check.
		/// </summary>
		private Result result;
        #endregion Data

        #region Constructor
		/// <summary>
		/// Constructor
		/// </summary>
		public ParticipantContextMenu() {
			presenceService = (PresenceService) App.ServiceRegistry.Lookup(typeof(PresenceService).FullName);
			}
        #endregion Constructor

        #region Methods
		/// <summary>
		/// Inserts an email item at the given position when the contact has a default email, and
		/// returns whether it did. A contact with several addresses gets a submenu: the default
		/// first, marked as the default item, then the others in array order. Example: three
		/// addresses with the default at index 2 give the order 2, 0, 1.
		/// </summary>
		private bool AddEmailItem(Menu menu, int position, IContact contact) {
			if (contact == null) return false;
			bool addedEmailMenuItem = false;
			MenuFormMenuItem emailMenuItem = null;
			if (contact.DefaultEmail != null) {
				emailMenuItem = new MenuFormMenuItem(LocalizationHelper.LoadString ("email", ResourceHelper.GetResourceManager()));
				menu.MenuItems.Add (position, emailMenuItem);
				addedEmailMenuItem = true;
				}
			if (addedEmailMenuItem) {
				// With one address the parent item itself sends to the default address and has no
				// submenu.
				if (contact.Emails.Length < 2) emailMenuItem.Click += new EventHandler(OnEmailDefault);
				else {
					int i = 0;
					MenuFormMenuItem mfmi;
					for (; i < contact.Emails.Length; i++) {
						// The break keeps the default address from being added more than once in
						// this pass.
						if (contact.Emails[i] == contact.DefaultEmail) {
							mfmi = new MenuFormMenuItem(contact.Emails[i].Email);
							mfmi.DefaultItem = true;
							mfmi.Click += new EventHandler(OnEmailSubitem);
							emailMenuItem.MenuItems.Add(mfmi);
							break;
							}
						}
					// The second pass adds every non-default address and keeps their original
					// order.
					i = 0;
					for (; i < contact.Emails.Length; i++) {
						if (contact.Emails[i] != contact.DefaultEmail) {
							mfmi = new MenuFormMenuItem(contact.Emails[i].Email);
							mfmi.Click += new EventHandler(OnEmailSubitem);
							emailMenuItem.MenuItems.Add(mfmi);
							}
						}
					}
				}
			return addedEmailMenuItem;
			}

		/// <summary>
		/// Populate
		/// </summary>
		public void Populate(CommunicationWindow comWnd, AppSettingsService appSettingsSvc, Result theResult) {
			// Clearing happens before the modal check, so an open modal dialog leaves an empty
			// menu rather than stale items.
			MenuItems.Clear();

			if (comWnd.HasModalDialog) return;
			bool hadItem = false;
			// A null Result leaves the menu empty and the stored Result unchanged, and
			// InitializeMenu is not called.
			if (theResult != null) {
				result = theResult;
				MenuItem mi;
				// Every item, including contact information below, requires a single match, so a
				// Result with multiple matches yields no items.
				if (!theResult.MultipleMatches) {
					int pos = 0;
					bool isSubscribed = false;
					IContact contact; 
					// Without contacts isSubscribed stays false, which suppresses the chat and
					// collaboration items.
					if (theResult.Contacts != null && theResult.Contacts.Length > 0) {
						contact = theResult.Contacts[0];
						isSubscribed = presenceService.AreSubscribed(new IContact[] {contact});
						}
					if (App.FeatureTable[(int)YAFeature.Chat].Enabled && result.WiredRedContact != null) {
						if (result.WiredRedContact.IsOnline && result.WiredRedContact.ChatEnabled) {
							if (isSubscribed) {
								hadItem = true;
								// Moves the email insertion point to 1 so that email follows chat;
								// otherwise email goes at position 0.
								pos = 1;
								mi = new MenuFormMenuItem(LocalizationHelper.LoadString("chat", ResourceHelper.GetResourceManager()));
								MenuItems.Add(mi);
								mi.Click += new EventHandler(OnChatMenuItemClick);
								}
							}
						}
					// Contacts is dereferenced here without a null check, and the email item is
					// built from SelectedContact rather than Contacts[0].
					if (theResult.Contacts.Length > 0 && AddEmailItem(this, pos, theResult.SelectedContact)) hadItem = true;
					// The MSN and Office Communicator chat items are appended after email, each
					// only while its presence provider is online.
					MSNMessengerService messengerService = ParticipantRow.MsnMessengerService as MSNMessengerService;
					if (messengerService != null) {
						if (messengerService.PresenceProviderIsOnline(PresenceProvider.MSN) && result.MsnMessengerContact != null) {
							hadItem = true;
							mi = new MenuFormMenuItem(LocalizationHelper.LoadString("msnchat", ResourceHelper.GetResourceManager()));
							MenuItems.Add(mi);
							mi.Click += new EventHandler(OnMsnChatMenuItemClick);
							}
						if (messengerService.PresenceProviderIsOnline(PresenceProvider.LCS) && result.LcsMessengerContact != null) {
							hadItem = true;
							mi = new MenuFormMenuItem(LocalizationHelper.LoadString("officecommunicatorchat", ResourceHelper.GetResourceManager()));
							MenuItems.Add(mi);
							mi.Click += new EventHandler(OnLcsChatMenuItemClick);
							}
						}

					// One item serves both features: it is labelled as collaboration when Collab
					// is enabled and as video otherwise. Both labels start the same
					// StartCollaboration action.
					if (App.FeatureTable[(int)YAFeature.Collab].Enabled || App.FeatureTable[(int)YAFeature.Video].Enabled) {
						if (!result.MultipleMatches) {
							if (result.SelectedContact != null) {
								if (isSubscribed && result.WiredRedContact != null && result.WiredRedContact.IsOnline && CollaborationTools.GetCollaborationContact(result.SelectedContact) != null) {
									string startCollabString;
									if (App.FeatureTable[(int)YAFeature.Collab].Enabled)
										startCollabString = LocalizationHelper.LoadString("startCollaboration", ResourceHelper.GetResourceManager());
									else startCollabString = LocalizationHelper.LoadString("startVideo", ResourceHelper.GetResourceManager());
									MenuFormMenuItem startCollabMenuItem = new MenuFormMenuItem(startCollabString);
									startCollabMenuItem.Click += new EventHandler(OnStartCollabMenuItemClick);
									this.MenuItems.Add(startCollabMenuItem);
									hadItem = true;
									}
								}
							}
						}

					// Knowledge management is offered only for a contact that ContactExisted finds
					// in the personal store.
					if (App.FeatureTable[(int)YAFeature.KnowledgeManagement].Enabled && result.SelectedContact != null)
						if (ContactExisted (theResult.SelectedContact)) {
							mi = new MenuFormMenuItem (LocalizationHelper.LoadString ("knowledgemanagement", ResourceHelper.GetResourceManager ()));
							MenuItems.Add (mi);
							mi.Click += new EventHandler (OnViewAssociatedDocuments);
							hadItem = true;
							}

					// The contacts item appears for a selected Person, PIM or Personal contact, or
					// when the Result has no contacts at all. A separator is added only if earlier
					// items exist.
					if ((result.Contacts.Length >= 1 && result.SelectedContact != null && (result.SelectedContact.ContactType == ContactType.Person || result.SelectedContact.ContactType == ContactType.PIM || result.SelectedContact.ContactType == ContactType.Personal)) || result.Contacts.Length == 0) {
						if (hadItem) {
							mi = new MenuFormMenuItem ("-");
							MenuItems.Add (mi);
							}
						MenuItem.MenuItemCollection menuItems = PCLContextMenus.GetCommonContactItems();
						// Index 5 of the shared common items is cloned, so changing the text does
						// not touch the shared collection. The label reads copy when the contact
						// already exists and add otherwise, including when SelectedContact is
						// null.
						mi = menuItems[5].CloneMenu();
						if (ContactExisted (result.SelectedContact))
							mi.Text = LocalizationHelper.LoadString("copytopersonalcontacts", ResourceHelper.GetResourceManager());
						else
							mi.Text = LocalizationHelper.LoadString("addtopersonalcontacts", ResourceHelper.GetResourceManager());
						MenuItems.Add (mi);
						hadItem = true;
						}
					}
				// Contact information depends on Contacts[0] existing, not on SelectedContact.
				if (result.Contacts.Length > 0 && !result.MultipleMatches && ContactExisted (result.Contacts[0])) {
					if (hadItem) {
						mi = new MenuFormMenuItem ("-");
						MenuItems.Add(mi);
						}
					mi = new MenuFormMenuItem (LocalizationHelper.LoadString ("contactinformation", ResourceHelper.GetResourceManager()));
					MenuItems.Add (mi);
					mi.Click += new EventHandler (OnContactInformationMenuItemClick);

					}
				if (MenuItems.Count > 0) comWnd.InitializeMenu (this);
				}
			}

		/// <summary>
		/// Uses one of three checks: a Personal contact is looked up by ID; a contact with an empty
		/// foreign key is tested for membership in the personal group; otherwise a foreign-key
		/// query must return exactly one contact. Zero or duplicate matches both give false.
		/// </summary>
		private static bool ContactExisted (IContact contact) {
			if (contact == null) return false;
			ContactsService service = (ContactsService) App.ServiceRegistry.Lookup(typeof(ContactsService).FullName);
			if (contact.ContactType == ContactType.Personal) return service.ContactExists(contact.ID);
			if (contact.ForeignKey.Length == 0) return service.IsContactInPersonalGroup(contact);
			IContactFilter filter = new ContactFilter();
			filter.Contact.ForeignKey = contact.ForeignKey;
			IContact[] contacts = service.GetContacts(filter);
			return contacts != null && contacts.Length == 1;
			}

		/// <summary>
		/// The provider check ensures that only an MSN-provided contact is sent to the shared
		/// ChatMessengerContact action.
		/// </summary>
		private void OnMsnChatMenuItemClick(object sender, EventArgs e) {
			if (result.MsnMessengerContact != null) {
				if (result.MsnMessengerContact.PresenceProvider == PresenceProvider.MSN) {
					ActionListService actionListSvc = (ActionListService)App.ServiceRegistry.Lookup(typeof(ActionListService).FullName);
					actionListSvc.ExecuteAction("ChatMessengerContact", this, new object[] {result.MsnMessengerContact});
					}
				}
			}

		/// <summary>
		/// Mirrors the MSN handler but requires an LCS-provided contact.
		/// </summary>
		private void OnLcsChatMenuItemClick(object sender, EventArgs e) {
			if (result.LcsMessengerContact != null) {
				if (result.LcsMessengerContact.PresenceProvider == PresenceProvider.LCS) {
					ActionListService actionListSvc = (ActionListService)App.ServiceRegistry.Lookup(typeof(ActionListService).FullName);
					actionListSvc.ExecuteAction("ChatMessengerContact", this, new object[] {result.LcsMessengerContact});
					}
				}
			}

		/// <summary>
		/// Presence is checked again at click time because the contact may have gone offline since
		/// the menu was built.
		/// </summary>
		private void OnChatMenuItemClick(object sender, EventArgs e) {
			if (result.WiredRedContact != null) {
				if (result.WiredRedContact.IsOnline) {
					WiredRedClientService service = (WiredRedClientService) App.ServiceRegistry.Lookup(typeof(WiredRedClientService).FullName);
					WiredRedService wiredRedSvc = service.WiredRedService;
					wiredRedSvc.CreateChatSession(new IWiredRedContact[] {result.WiredRedContact});
					}
				}
			}

		/// <summary>
		/// Shows the chooser dialog for multiple matches; otherwise it passes the whole Result to
		/// ShowContactDetails.
		/// </summary>
		private void OnContactInformationMenuItemClick(object sender, EventArgs e) {
			if (result.MultipleMatches) result.ShowContactChooserDialog();
			else {
				ActionListService actionListSvc = (ActionListService)App.ServiceRegistry.Lookup(typeof(ActionListService).FullName);
				actionListSvc.ExecuteAction("ShowContactDetails", this, new object[] { result });
				}
			}

		private void OnEmailDefault(object sender, EventArgs e) {
			if (!result.MultipleMatches) {
				if (result.SelectedContact != null && result.SelectedContact.DefaultEmail != null) {
					Email(result.SelectedContact.DefaultEmail.Email);
					}
				}
			}

		/// <summary>
		/// The address is read back from the item text, which works because the submenu items are
		/// labelled with the raw address.
		/// </summary>
		private void OnEmailSubitem(object sender, EventArgs e) {
			MenuItem menuItem = sender as MenuItem;
			if (menuItem != null) {
				string emailAddress = menuItem.Text;
				Email(emailAddress);
				}
			}

		private void OnStartCollabMenuItemClick(object sender, EventArgs e) {
			if (!result.MultipleMatches) {
				if (result.SelectedContact != null) {
					ActionListService actionListSvc = (ActionListService)App.ServiceRegistry.Lookup(typeof(ActionListService).FullName);;
					AppSettingsService appSettingsSvc = (AppSettingsService)App.ServiceRegistry.Lookup(typeof(AppSettingsService).FullName);
					// Default settings are built from the stored collaboration user name, with two
					// empty strings and false.
					CollaborationSettings collabSettings = CollaborationSettingsFactory.CreateDefaultCollaborationSettings(appSettingsSvc.CollabUserName, string.Empty, string.Empty, false);
					actionListSvc.ExecuteAction("StartCollaboration", this, new object[] { collabSettings, new IContact[] {result.SelectedContact}, true, null});
					}
				}
			}

		/// <summary>
		/// Null or empty addresses are ignored, so no LaunchEmail action runs for them.
		/// </summary>
		private void Email(string emailAddress) {
			if (emailAddress != null && emailAddress.Length > 0) {
				ActionListService actionListSvc = (ActionListService)App.ServiceRegistry.Lookup(typeof(ActionListService).FullName);
				actionListSvc.ExecuteAction("LaunchEmail", this, new object[] { emailAddress });
				}
			}

		/// <summary>
		/// Passes SelectedContact as it is; Populate added this item only when that contact was
		/// non-null.
		/// </summary>
		private void OnViewAssociatedDocuments(object sender, EventArgs e) {
			ActionListService actionListSvc = (ActionListService)App.ServiceRegistry.Lookup(typeof(ActionListService).FullName);
			actionListSvc.ExecuteAction("ShowKMWindow", this, new object[] { result.SelectedContact });
			}
		#endregion Methods
		}
	}

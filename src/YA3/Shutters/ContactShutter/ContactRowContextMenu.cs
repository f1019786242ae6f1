using System;

using System.Windows.Forms;
using SyriFen.Contacts;
using SyriFen.Controls;
using SyriFen.Collaboration;
using SyriFen.Framework;
using SyriFen.Library;
using SyriFen.Presence.WiredRedService;
using SyriFen.YA3.Services;
using SyriFen.YA3.Services.DialService;
using SyriFen.MSN;
using System.Resources;

namespace SyriFen.YA3.Shutters.ContactShutter
{   
    /// <summary>
    /// Context menu for contact rows. The single-row and multi-row PopulateContextMenu overloads
    /// build different item sets, and both insert items at a running position so later items follow
    /// earlier ones.
    /// </summary>
    public class ContactRowContextMenu : ContextMenu
    {
        private ActionListService actionlistservice;
        private DialService dialservice;
        private readonly AppSettingsService appSettingsService;		
        private readonly PresenceService presenceService;		
        private readonly OfflineService offlineService;		
        private readonly MSNMessengerService msn;
        private readonly bool presenceAvailable;
        private readonly ResourceManager resourceManager;
        
#region MenuItems

        /// <summary>
        /// Services are resolved once at construction. presenceAvailable is read from the feature
        /// table here, so a later change to that feature does not reach this menu instance.
        /// </summary>
        public ContactRowContextMenu()
            : base()
        {	
			resourceManager = ResourceHelper.GetResourceManager();
			appSettingsService = (AppSettingsService)App.ServiceRegistry.Lookup(typeof(AppSettingsService).FullName);
			presenceService = (PresenceService)App.ServiceRegistry.Lookup(typeof(PresenceService).FullName);
			offlineService = (OfflineService)App.ServiceRegistry.Lookup(typeof(OfflineService).FullName);
        	presenceAvailable = App.FeatureTable[(int)YAFeature.Presence].Available;
			msn = App.ServiceRegistry.Lookup(typeof(MSNMessengerService).FullName) as MSNMessengerService;
        }


        /// <summary>
        /// Create a call menu item and add it to the context menu. This method returns
        /// false if there aren't any phone numbers to dial. 
        /// </summary>
        /// <param name="position">The position in the menu to insert
        /// the call item</param>
        /// <param name="online">Indicates if the rest of the context menu 
        /// should be populated with online features</param>
        /// <param name="contactItem">The associated ContactItem</param>
        /// <returns>True if a call item should be added. False otherwise.</returns>
        private bool AddCallItem(int position, 
            bool online, 
            ContactTreeContactItem contactItem)
        {
            bool retval = false;
            IContact currentcontact = contactItem.pimContact;

            // Create the main call item
			MenuFormMenuItem callmenuitem = null;
            // The call item needs a default phone as well as an online state. A contact whose
            // phones all lack a default gets no call menu at all.
            if (online && currentcontact.DefaultPhone != null)
            {
                string resourceKey = "call";
                callmenuitem = CreateMenuItem(resourceKey, null);
                callmenuitem.DefaultItem = true;
                MenuItems.Add(position, callmenuitem);
                retval = true;
            }

            // Create the element submenu items
            if (retval)
            {
                foreach (IPhone phone in currentcontact.Phones)
                {
                    // Labels longer than 20 characters are cut and given "...". Every header ends
                    // in ": " or " : ", and OnCallSubitem depends on that, because it parses the
                    // number from the text after the last ':' plus one space.
                    string headertext = phone.Label.Length > 20 ? 
                        phone.Label.Substring(0, 20) + "...: " :
                        phone.Label + " : "; 

                    MenuFormMenuItem phonesubitem = new MenuFormMenuItem(headertext + phone.Number);
                    
                    // The first account code is appended straight after the number with no
                    // separator. OnCallSubitem rebuilds the same concatenation to match the phone,
                    // so these two must stay in step.
                    if (phone.AccountCodes.Length > 0)
					{
						phonesubitem.Text += phone.AccountCodes[0].Number;
					}
                    
                    phonesubitem.Click += new EventHandler(this.OnCallSubitem);

                    // The default phone is inserted at index 0, so it always heads the submenu
                    // whatever its place in Phones.
                    if (phone == currentcontact.DefaultPhone)
                    {
                        phonesubitem.DefaultItem = true;
                        callmenuitem.MenuItems.Add(0, phonesubitem);
                    }

                    else
                    {
                        callmenuitem.MenuItems.Add(phonesubitem);
                    }
                }
            }

            return retval;
        }


        /// <summary>
        /// Create an email menu item and add it to the context menu. This method returns
        /// false if there aren't any email addresses to send mail to. 
        /// </summary>
        /// <param name="position">The position in the menu to insert
        /// the email item</param>
        /// <param name="contactItem">The ContactItem associated with this row</param>
        /// <returns>True if an email item should be added. False otherwise.</returns>
        private bool AddEmailItem(int position, ContactTreeContactItem contactItem)
        {
            bool retval = false;
            IContact currentcontact = contactItem.pimContact;

            // Create the main email item
            MenuFormMenuItem emailmenuitem = null;
            if (currentcontact.DefaultEmail != null)
            {
                emailmenuitem = CreateMenuItem("email", null);
                this.MenuItems.Add(position, emailmenuitem);
                retval = true;
            }

            // Create the element submenu items
            if (retval)
            {
                // With zero or one address, clicking the parent item sends to the default. With
                // two or more, each address gets a subitem and the parent has no click handler.
                if (currentcontact.Emails.Length < 2)
                {
                    emailmenuitem.Click += new EventHandler(OnEmailDefault);
                }

                else
                {
                    for (int index = 0; index < currentcontact.Emails.Length; index++)
                    {
                        MenuFormMenuItem emailsubitem = new MenuFormMenuItem(currentcontact.Emails[index].Email);
                        emailsubitem.Click += new EventHandler(this.OnEmailSubitem);

                        // These are two separate equality tests, so an address is added either at
                        // the top as the default or appended after it, never both.
                        if (currentcontact.Emails[index] == currentcontact.DefaultEmail)
                        {
                            emailsubitem.DefaultItem = true;
                            emailmenuitem.MenuItems.Add(0, emailsubitem);
                        }

                        if (currentcontact.Emails[index] != currentcontact.DefaultEmail)
                        {
                            emailmenuitem.MenuItems.Add(emailsubitem);
                        }
                    }
                }
            }

            return retval;
        }

        /// <summary>
        /// Multi-selection email. The item appears if at least one selected contact has a non-empty
        /// default address. Rows that are not contact items are ignored.
        /// </summary>
        private bool AddEmailItem(int position, PCLRowData[] rows)
        {
            bool retval = false;

            foreach (PCLRowData row in rows)
            {
                ContactTreeContactItem currentItem = row.Data as ContactTreeContactItem;
                if (currentItem == null)
                    continue;

                if (currentItem.pimContact.DefaultEmail != null)
                {
                    if (currentItem.pimContact.DefaultEmail.Email.Length > 0)
                    {
                        retval = true;
                    }
                }
            }

            if (!retval)
            {
                return false;
            }

            string resourceKey = "email";
			MenuItem item = CreateMenuItem(resourceKey, new EventHandler(OnEmailDefault));

            MenuItems.Add(position, item);
            return true;
        }


        /// <summary>
        /// Create a collab menu item and add it to the context menu.		
        /// </summary>
        /// <param name="position">The position in the menu to insert
        /// the collab item</param>
        /// <param name="row">The row the menu is shown for</param>
        /// <returns>True if a collab item should be added. False otherwise.</returns>
        private bool AddCollabItem(int position, PCLRowData row)
        {
            return AddCollabItem(position, new PCLRowData[] { row } );
        }

        /// <summary>
        /// Either feature, collaboration or video bridge, enables the item. The collaboration
        /// wording wins when both are enabled.
        /// </summary>
        private bool AddCollabItem(int position, PCLRowData[] rows)
        {
            if (!(App.FeatureTable[(int)YAFeature.Collab].Enabled || App.FeatureTable[(int)YAFeature.Video].Enabled))
            {
                return false;
            }

            bool retval = false;
            if (CanCollaborate(rows))
            {
                string resourceKey = App.FeatureTable[(int)YAFeature.Collab].Enabled ? "startCollaboration" : "startVideo";
                MenuFormMenuItem collabmenuitem = this.CreateMenuItem(resourceKey, new EventHandler(OnCollabItemClick));

                MenuItems.Add(position, collabmenuitem);
                retval = true;
            }

            return retval;
        }

        /// <summary>
        /// True as soon as one selected contact is online through WiredRed and has a collaboration
        /// contact. An empty selection gives false.
        /// </summary>
        private static bool CanCollaborate(PCLRowData[] rows)
        {
            foreach (PCLRowData row in rows)
            {
                ContactTreeContactItem currentItem = row.Data as ContactTreeContactItem;
                if (currentItem == null || currentItem.pimContact == null)
                    continue;

                IWiredRedContact wc = row.GetWiredRedContact();
                if (wc != null && wc.IsOnline)
                {
                    IPresenceContact ipc = CollaborationTools.GetCollaborationContact(currentItem.pimContact);
                    if (ipc != null)
                        return true;
                }
            }
            return false;
        }


        /// <summary>
        /// Create a chat menu item and add it to the context menu. Also verifies
        /// that the row that was selected is subscribed to presence. 
        /// </summary>
        /// <param name="position">The position in the menu to insert
        /// the chat item</param>
        /// <param name="online">Indicates if the rest of the context menu 
        /// should be populated with online features</param>
        /// <param name="contactItem">The associated ContactItem</param>
        /// <returns>True if a chat item should be added. False otherwise.</returns>
        private bool AddChatItem(int position, 
            bool online, 
            ContactTreeContactItem contactItem)
        {
            bool retval = false;

            // Single-row chat also requires an existing presence subscription. The multi-row
            // overload checks only CanChatToThisContact.
            if (online && contactItem.CanChatToThisContact)
            {
                // check the presence subscription
                bool subscribed = presenceService.AreSubscribed(new IContact[] { contactItem.pimContact });
                if (subscribed)
                {
                    string resourceKey = "chat";
                    MenuFormMenuItem chatitemmenuitem = CreateMenuItem(resourceKey, new EventHandler(OnChatItemClick));

                    MenuItems.Add(position, chatitemmenuitem);
                    retval = true;
                }
            }

            return retval;
        }

        private bool AddChatItem(int position,
            bool online,
            PCLRowData[] rows)
        {
            if (!online)
            {
                return false;
            }

            bool retval = false;
            foreach (PCLRowData row in rows)
            {
                ContactTreeContactItem currentItem = row.Data as ContactTreeContactItem;
                if (currentItem == null)
                    continue;

                if(currentItem.CanChatToThisContact)
                {
                    retval = true;
                    break;
                }
            }

            if(!retval)
            {
                return false;
            }

            // add the menuitem
            string resourceKey = "chat";
            MenuFormMenuItem chatitemmenuitem = CreateMenuItem(resourceKey, new EventHandler(OnChatItemClick));

            MenuItems.Add(position, chatitemmenuitem);
            return true;
        }

        /// <summary>
        /// Create an MSN chat menu item and add it to the context menu.
        /// </summary>
        /// <param name="position">The position in the menu to insert
        /// the chat item</param>
        /// <param name="contactItem">The associated ContactItem</param>
        /// <returns>True if a chat item should be added. False otherwise.</returns>
        private bool AddMsnChatItem(int position,
            ContactTreeContactItem contactItem)
        {
            bool retval = false;
            // msn is obtained with 'as' in the constructor, so it may be null if that service is
            // not registered. It is still dereferenced here whenever CanMsnChatToThisContact is
            // true.
            if (contactItem.CanMsnChatToThisContact &&
                msn.PresenceProviderIsOnline(PresenceProvider.MSN))
            {
                string resourceKey = "msnchat";
                MenuFormMenuItem chatitemmenuitem = this.CreateMenuItem(resourceKey, new EventHandler(OnMsnItemClick));

                MenuItems.Add(position, chatitemmenuitem);
                retval = true;
            }

            return retval;
        }


        private bool AddLcsChatItem(int position,
            ContactTreeContactItem contactItem)
        {
            bool retval = false;
            if (contactItem.CanLcsChatToThisContact &&
                msn.PresenceProviderIsOnline(PresenceProvider.LCS))
            {
                string resourceKey = "officecommunicatorchat";
                MenuFormMenuItem chatitemmenuitem = this.CreateMenuItem(resourceKey, new EventHandler(OnLcsItemClick));

                MenuItems.Add(position, chatitemmenuitem);
                retval = true;
            }

            return retval;
        }


        /// <summary>
        /// Create a knowledge management menu item and add it to the context menu. 
        /// This method returns false if km is turned off. 
        /// </summary>
        /// <param name="position">The position in the menu to insert
        /// the km item</param>
        /// <returns>True if a km item should be added. False otherwise.</returns>
        private bool AddKMItem(int position)
        {
            if (App.FeatureTable[(int)YAFeature.KnowledgeManagement].Enabled)
            {
                string resourceKey = "knowledgemanagement";
                MenuFormMenuItem kmitemmenuitem  = CreateMenuItem(resourceKey, new EventHandler(OnKmItemClick));
                MenuItems.Add(position, kmitemmenuitem);

                return true;
            }

            return false;
        }

        
        /// <summary>
        /// Create and return a MenuItem with the given localized display text.
        /// </summary>
        /// <param name="resourceKey">The resource key to use for the item's text</param>
        /// <param name="onClickHandler">The item's click handler, or null</param>
        /// <returns>The new menu item</returns>
        private MenuFormMenuItem CreateMenuItem(string resourceKey, EventHandler onClickHandler)
        {
            MenuFormMenuItem menuitem = new MenuFormMenuItem(LocalizationHelper.LoadString(resourceKey, resourceManager));

			if (onClickHandler != null)
			{
				menuitem.Click += onClickHandler;
			}

            return menuitem;
        }
#endregion

#region IContextMenu

        /// <summary>
        /// Items are built in this order: feature actions, shutter-supplied items, separator,
        /// view-specific items, on-demand presence items, Properties. Properties always goes last.
        /// </summary>
        public void PopulateContextMenu(ContactShutter shutter, PCLRowData data, bool online, ViewType viewType, int numGroups)
        {
            // Only contact rows get a menu, and a row without a contact item produces an empty
            // one.
            if (!data.IsContact)
                return;

            ContactTreeContactItem contactItem = data.Data as ContactTreeContactItem;
            if (contactItem == null || contactItem.pimContact == null)
                return;

            // Get the common contact menu items
            this.actionlistservice = (ActionListService)App.ServiceRegistry.Lookup(typeof(ActionListService).FullName);
            MenuItemCollection CommonPIM = PCLContextMenus.GetCommonContactItems();

            bool itemAdded;
            bool allMenusDisabled = true;
            int itemPosition = 0;


			itemAdded = this.AddCallItem(itemPosition, online, contactItem);
			if (itemAdded)
			{
				itemPosition++;
				allMenusDisabled = false;
			}

			itemAdded = this.AddChatItem(itemPosition, online, contactItem);
			if (itemAdded)
			{
				itemPosition++;
				allMenusDisabled = false;
			}

			itemAdded = this.AddEmailItem(itemPosition, contactItem);
			if (itemAdded)
			{
				itemPosition++;
				allMenusDisabled = false;
			}

			itemAdded = this.AddMsnChatItem(itemPosition, contactItem);
			if (itemAdded)
			{
				itemPosition++;
				allMenusDisabled = false;
			}

			itemAdded = this.AddLcsChatItem(itemPosition, contactItem);
			if (itemAdded)
			{
				itemPosition++;
				allMenusDisabled = false;
			}

			itemAdded = this.AddCollabItem(itemPosition, data);
			if (itemAdded)
			{
				itemPosition++;
				allMenusDisabled = false;
			}

			itemAdded = this.AddKMItem(itemPosition);
			if (itemAdded)
			{
				itemPosition++;
				allMenusDisabled = false;
			}

			// Add any third party menus before Properties
			MenuForm form = shutter;
			if (form != null)
			{
				form.InitializeMenu(this);
			}

            // CommonPIM[0] is used as the separator throughout this method. It is skipped when no
            // feature action was added, so the menu never begins with a separator.
            if (!allMenusDisabled)
                this.MenuItems.Add(itemPosition++, CommonPIM[0].CloneMenu());


            // if this is corporate, then turn off some menu options
            if (viewType == ViewType.Corporate || viewType == ViewType.Search)
            {
                if (viewType == ViewType.Search)
                {
                    // In search results, only personal or imported contacts can be deleted.
                    if (contactItem.pimContact.ContactType == ContactType.Personal ||
                        contactItem.pimContact.ContactType == ContactType.PIM)
                    {
                        this.MenuItems.Add(itemPosition++, CommonPIM[(int)PCLCommonMenu.DeleteContacts].CloneMenu());
                        this.MenuItems.Add(itemPosition++, CommonPIM[0].CloneMenu());
                    }
                }

                MenuItem addToGroup = CommonPIM[(int)PCLCommonMenu.AddToGroup].CloneMenu();
                // For corporate contacts, Add To Group is relabelled as adding to personal
                // contacts.
                if (contactItem.pimContact.ContactType == ContactType.Corporate)
                {
                    addToGroup.Text = LocalizationHelper.LoadString("addtopersonalcontacts", resourceManager);
                }

                this.MenuItems.Add(itemPosition++, addToGroup);
                this.MenuItems.Add(itemPosition++, CommonPIM[0].CloneMenu());
            }

            else if (viewType == ViewType.Personal)
            {
                this.MenuItems.Add(itemPosition++, CommonPIM[(int)PCLCommonMenu.RelatedGroups].CloneMenu());
                this.MenuItems.Add(itemPosition++, CommonPIM[(int)PCLCommonMenu.DeleteContacts].CloneMenu());
                this.MenuItems.Add(itemPosition++, CommonPIM[0].CloneMenu());

                this.MenuItems.Add(itemPosition++, CommonPIM[(int)PCLCommonMenu.FilterAdd].CloneMenu());

                if (numGroups > 0)
                {
                    this.MenuItems.Add(itemPosition++, CommonPIM[(int)PCLCommonMenu.AddToGroup].CloneMenu());
                    this.MenuItems.Add(itemPosition++, CommonPIM[(int)PCLCommonMenu.RemoveFromGroup].CloneMenu());
                }
                this.MenuItems.Add(itemPosition++, CommonPIM[0].CloneMenu());
            }


            // Turn off ondemand features if necessary...
            if (contactItem.pimContact.ContactType == ContactType.Corporate && viewType != ViewType.Search)
            {
                // ... we are trying to subscribe to ourselves
                bool isMyselfSubscribeAttempt = false;
                if (contactItem.pimContact.GetDefaultMessenger(PresenceProvider.WiredRed) != null)
                {
                    // This detects whether the contact is the signed-in WiredRed user, so that the
                    // user is never offered a subscription to themselves.
                    if (appSettingsService.WiredRedUID == contactItem.pimContact.GetDefaultMessenger(PresenceProvider.WiredRed).LoginName)
                        isMyselfSubscribeAttempt = true;
                }

                if (presenceAvailable &&
                    presenceService.Mode == PresenceMode.OnDemand &&
                    !isMyselfSubscribeAttempt &&
                    !offlineService.GetOffline())
                {
                    // A subscribed contact is offered unsubscribe only. An unsubscribed contact is
                    // offered subscribe plus refresh.
                    if (presenceService.AreSubscribed(new IContact[] { contactItem.pimContact }))
                    {
                        this.MenuItems.Add(itemPosition++, CommonPIM[(int)PCLCommonMenu.PresenceUnsubscribe].CloneMenu());
                    }
                    else
                    {
                        this.MenuItems.Add(itemPosition++, CommonPIM[(int)PCLCommonMenu.PresenceSubscribe].CloneMenu());
                        this.MenuItems.Add(itemPosition++, CommonPIM[(int)PCLCommonMenu.PresenceRefresh].CloneMenu());
                    }

                    this.MenuItems.Add(itemPosition++, CommonPIM[0].CloneMenu());
                }
            }

            this.MenuItems.Add(itemPosition, CommonPIM[(int)PCLCommonMenu.Properties].CloneMenu());
        }
        
		/// <summary>
		/// Multi-row menu. If any row is not a contact the method returns before adding anything,
		/// so mixed selections get an empty menu.
		/// </summary>
		public void PopulateContextMenu(ContactShutter shutter, PCLRowData[] rows, bool online, ViewType viewType, int numGroups)
		{
			bool addedAnyCommands = false;

			// collect the subscription state of the selected contacts
			bool allsubscribed = true;
			bool nonesubscribed = true;
			bool addOnDemandMenuItems = false;
			foreach (PCLRowData row in rows)
			{
				if (!row.IsContact)
					return;

				// Only corporate contacts with a WiredRed messenger that is not the signed-in user
				// count towards the subscription state. Other rows leave allsubscribed and
				// nonesubscribed unchanged.
				if (appSettingsService.OnDemandPresenceEnabled)
				{
					ContactTreeContactItem item = row.Data as ContactTreeContactItem;
					if (item != null && item.pimContact != null && item.pimContact.ContactType == ContactType.Corporate)
					{
						if (item.pimContact.GetDefaultMessenger(PresenceProvider.WiredRed) != null &&
							appSettingsService.WiredRedUID != item.pimContact.GetDefaultMessenger(PresenceProvider.WiredRed).LoginName)
						{
							addOnDemandMenuItems = true;
							allsubscribed = allsubscribed && presenceService.AreSubscribed(new IContact[] { item.pimContact });
							// For example, of three counted contacts with one subscribed,
							// allsubscribed and nonesubscribed both end false, so the menu offers
							// unsubscribe, subscribe and refresh.
							nonesubscribed = nonesubscribed && !presenceService.AreSubscribed(new IContact[] { item.pimContact });
						}
					}
				}
			}

			// Get the common contact menu items
			this.actionlistservice = (ActionListService)App.ServiceRegistry.Lookup(typeof(ActionListService).FullName);
			MenuItemCollection CommonPIM = PCLContextMenus.GetCommonContactItems();

			bool itemAdded;
			bool anyItemAdded = false;
			int itemPosition = 0;
			itemAdded = this.AddChatItem(itemPosition, online, rows);
			if (itemAdded)
			{
				itemPosition++;
				anyItemAdded = true;
			}

			itemAdded = this.AddEmailItem(itemPosition, rows);
			if (itemAdded)
			{
				itemPosition++;
				anyItemAdded = true;
			}

			itemAdded = this.AddCollabItem(itemPosition, rows);
			if(itemAdded)
			{
				itemPosition++;
				anyItemAdded = true;
			}

			// Add any third party menus before Properties
			MenuForm form = shutter;
			if (form != null)
			{
				form.InitializeMenu(this);
			}

			// addedAnyCommands is true only when the last item added is this trailing separator.
			// Any later item clears it, and the final RemoveAt then removes only that dangling
			// separator.
			if (anyItemAdded)
			{
				this.MenuItems.Add(itemPosition++, CommonPIM[(int)PCLCommonMenu.Separator].CloneMenu());

				addedAnyCommands = true;
			}

            // if this is corporate, then turn off some menu otions
			if (viewType == ViewType.Corporate)
			{
				MenuItem addToGroup = CommonPIM[(int)PCLCommonMenu.AddToGroup].CloneMenu();
				addToGroup.Text = LocalizationHelper.LoadString("addtopersonalcontacts", resourceManager);
				this.MenuItems.Add(itemPosition++, addToGroup);
				addedAnyCommands = false;
			}

            else if (viewType == ViewType.Personal)
            {
				MenuItem delete = CommonPIM[(int)PCLCommonMenu.DeleteContacts].CloneMenu();
				delete.Text = LocalizationHelper.LoadString("deletecontacts", resourceManager);
				this.MenuItems.Add(itemPosition++, delete);
				addedAnyCommands = false;
			
				if (numGroups > 0)
                {
                    this.MenuItems.Add(itemPosition++, CommonPIM[(int)PCLCommonMenu.Separator].CloneMenu());
                    this.MenuItems.Add(itemPosition++, CommonPIM[(int)PCLCommonMenu.AddToGroup].CloneMenu());
                    this.MenuItems.Add(itemPosition++, CommonPIM[(int)PCLCommonMenu.RemoveFromGroup].CloneMenu());
                    addedAnyCommands = false;
                }
            }

			// the subscription menu items are only shown for up to 20 rows
			if (presenceAvailable && addOnDemandMenuItems && presenceService.Mode == PresenceMode.OnDemand &&
                rows.Length <= 20 && !offlineService.GetOffline())
            {
				// A separator is added before the presence items unless the menu is still empty or
				// already ends in the trailing separator.
				if (!addedAnyCommands && itemPosition != 0)
				{
					this.MenuItems.Add(itemPosition++, CommonPIM[(int)PCLCommonMenu.Separator].CloneMenu());
				}

				if (allsubscribed)
                {
                    this.MenuItems.Add(itemPosition++, CommonPIM[(int)PCLCommonMenu.PresenceUnsubscribe].CloneMenu());
                }

				else if (nonesubscribed)
                {
					this.MenuItems.Add(itemPosition++, CommonPIM[(int)PCLCommonMenu.PresenceSubscribe].CloneMenu());
					this.MenuItems.Add(itemPosition++, CommonPIM[(int)PCLCommonMenu.PresenceRefresh].CloneMenu());
                }

				else
				{
					this.MenuItems.Add(itemPosition++, CommonPIM[(int)PCLCommonMenu.PresenceUnsubscribe].CloneMenu());
					this.MenuItems.Add(itemPosition++, CommonPIM[(int)PCLCommonMenu.PresenceSubscribe].CloneMenu());
					this.MenuItems.Add(itemPosition++, CommonPIM[(int)PCLCommonMenu.PresenceRefresh].CloneMenu());
				}

				addedAnyCommands = false;
            }

            if (addedAnyCommands)
            {
                // This removes the trailing separator when nothing follows it.
                this.MenuItems.RemoveAt(this.MenuItems.Count - 1);
            }
		}
        #endregion

		/// <summary>
		/// This finds the row through the item's owning context menu and its SourceControl. It
		/// returns null when the source is not a PCLRowItem.
		/// </summary>
		private static PCLRowItem GetRowFromSender(object sender)
		{
			MenuItem activesubmenuitem = (MenuItem)sender;

			ContextMenu contextMenu = activesubmenuitem.GetContextMenu();

			return contextMenu.SourceControl as PCLRowItem;
		}

        #region Private Event Handling

        /// <summary>
        /// This method is called when we're right-clicking contact(s) to call someone.
        /// </summary>
        private void OnCallSubitem(object sender, EventArgs e)
        {
            //This method is called when the user right-clicks a contact in the PCL and 
            //chooses a phone number to dial from the "Call" sub-menu. 

            MenuItem activesubmenuitem = (MenuItem)sender;
            PCLRowItem row = GetRowFromSender(sender);

            PCLRowData prd = row.Data as PCLRowData;
            IContact contact = null;
            if (prd != null)
            {
                if (prd.IsContact)
                {
                    ContactTreeContactItem treeitem = prd.Data as ContactTreeContactItem;
                    if (treeitem != null && treeitem.pimContact != null)
                    {
                        contact = treeitem.pimContact;
                    }
                }
            }

            if (activesubmenuitem != null)
            {
                // extract the phone number from the menu item text
                string phonenumber = activesubmenuitem.Text.Substring
                    (activesubmenuitem.Text.LastIndexOf(":") + 2);

                // find the phone matching that number
                IPhone phone = null;

                foreach (IPhone cp in contact.Phones)
                {
                    string phonenum = cp.Number;
                    if (cp.AccountCodes.Length > 0)
                    {
                        phonenum += cp.AccountCodes[0].Number;
                    }

                    if (phonenum == phonenumber)
                    {
                        phone = cp;
                        break;
                    }
                }

                // phone stays null if no phone's rebuilt text matches, and it is passed to Call in
                // that state.
                Call(phone, contact);
            }
        }

        private void Call(IPhone phone, IContact contact)
        {
            if (this.dialservice == null)
            {
                this.dialservice = (DialService)App.ServiceRegistry.Lookup(typeof(DialService).FullName);
            }

            IDialHandler handler;
            // The edit dialog appears only when PrepareToDial returns true. Dial runs in both
            // cases, using the edited number when the dialog was shown.
            if (this.dialservice.PrepareToDial(contact, phone, out handler))
            {
                handler.EditedNumber = this.dialservice.ShowEditPhoneDialog(handler.EditedNumber);
            }
            this.dialservice.Dial(handler);
        }
        
		private static void OnEmailDefault(object sender, EventArgs e)
		{
			PCLRowItem row = GetRowFromSender(sender);
			if (row != null)
			{
				row.EmailDefault();
			}
		}

        /// <summary>
        /// Invokes the Launch Email Action on the selected contact.
        /// </summary>
        private void OnEmailSubitem(object sender, EventArgs e)
        {
			MenuItem activesubmenuitem = (MenuItem)sender;

			if (activesubmenuitem != null)
			{
				string selectedemail = activesubmenuitem.Text;
				if (selectedemail != null && selectedemail.Length > 0)
				{
					// The subitem's text is the address itself, as set in AddEmailItem, so it is
					// passed on unchanged.
					this.actionlistservice.ExecuteAction("LaunchEmail", this, new object[] { selectedemail });
				}
			}
        }

        /// <summary>
        /// Invokes the Launch MSN Chat action on the selected user...
        /// </summary>
        private static void OnMsnItemClick(object sender, EventArgs e)
        {
			PCLRowItem row = GetRowFromSender(sender);
			if (row != null)
			{
				row.StartMsnChat();
			}
        }

        private static void OnLcsItemClick(object sender, EventArgs e)
        {
			PCLRowItem row = GetRowFromSender(sender);
			if (row != null)
			{
				row.StartLcsChat();
			}
        }

        /// <summary>
        /// Invokes the Launch Chat action on the selected user...
        /// </summary>
        private static void OnChatItemClick(object sender, EventArgs e)
        {
			PCLRowItem row = GetRowFromSender(sender);
			if (row != null)
			{
				row.StartWiredRedChat();
			}
        }

        /// <summary>
        /// Invokes the Launch KM action on the selected user...
        /// </summary>
        private static void OnKmItemClick(object sender, EventArgs e)
        {
			PCLRowItem row = GetRowFromSender(sender);
			if (row != null)
			{
				row.SearchKM();
			}
        }

        /// <summary>
        /// Invokes the LaunchCollaboration action on the selected user...
        /// </summary>
        private static void OnCollabItemClick(object sender, EventArgs e)
        {
			PCLRowItem row = GetRowFromSender(sender);
			if (row != null)
			{
				row.StartCollaboration();
			}
        }
        #endregion
    }
}

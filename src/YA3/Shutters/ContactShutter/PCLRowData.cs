/*
 * Wraps one contact-tree node, either a contact or a group, as a list-view row with selection,
 * focus and a key built from contact and group IDs. The first constructor call looks up four
 * services into static fields and throws if any lookup fails. Contact rows expose their stored
 * contact and find its WiredRed, MSN or LCS messenger account, updating the node's can-chat flags
 * as a side effect. Focusing a contact row pushes its default phone to a quick-connect display
 * through the action list.
 */
using System;
using SyriFen.Controls.ListViewControl;
using SyriFen.Contacts;
using SyriFen.Framework;
using SyriFen.Library;
using SyriFen.Presence.WiredRedService;
using SyriFen.YA3.Services;
using System.Text;
using SyriFen.Text;

namespace SyriFen.YA3.Shutters.ContactShutter
{
	public class PCLRowData : IRowData
	{
		private SyriFen.Controls.ListViewControl.ListViewTreeNode data;
		private bool isSelected;
		private bool isFocused;
		/// <summary>
		/// Contact ID, then ":" and the parent group's ID when the contact sits under a group with
		/// a pimGroup; for a group row, just the group's ID.
		/// </summary>
		private string primaryKey;

        private string label = "";
        /// <summary>
        /// Shared by all rows; filled by the first constructor call and reused afterward.
        /// </summary>
        private static ActionListService ActionList;
		private static IWiredRedService MyWiredRedService;
		private static SyriFen.Presence.IMSNMessengerService MsnMessengerService;
		private static ContactDisplaySettingsService ContactDisplayService;

		public bool IsContact;
		public bool IsSearchResult;
		public bool EditGroupName;

        public string AdvisoryMessage;

        private bool isContextMenuShowing;

		public PCLRowData(ListViewTreeNode entry)
		{
			// Each lookup runs only while its static is still null, so normally only the first row
			// pays for it. A failed lookup throws and leaves the later statics unset, so the next
			// row retries them.
			if (ActionList == null)
			{
				ActionList = (ActionListService)App.ServiceRegistry.Lookup(typeof(ActionListService).FullName);
				if (ActionList == null)
				{
					throw new ApplicationException("Could not find ActionListService.");
				}
			}

			if (MsnMessengerService == null)
			{
				// Looked up under the concrete MSN service's type name but used through the
				// interface.
				MsnMessengerService = (SyriFen.Presence.IMSNMessengerService)App.ServiceRegistry.Lookup(typeof(SyriFen.MSN.MSNMessengerService).FullName);
				if (MsnMessengerService == null)
				{
					throw new ApplicationException("Lookup of MSN Messenger service failed");
				}
			}

			if (MyWiredRedService == null)
			{
				WiredRedClientService presenceSvc = (WiredRedClientService)App.ServiceRegistry.Lookup(typeof(WiredRedClientService).FullName);
				if (presenceSvc == null)
				{
					throw new ApplicationException("Lookup of presence service failed");
				}
				MyWiredRedService = presenceSvc.WiredRedService;
			}

			if (ContactDisplayService == null)
			{
				ContactDisplayService = (ContactDisplaySettingsService)App.ServiceRegistry.Lookup(typeof(ContactDisplaySettingsService).FullName);
				if (ContactDisplayService == null)
				{
					throw new ApplicationException("Lookup of ContactDisplaySettingService failed");
				}
			}

			this.data = entry;

			// Any node that is not a group, including null, counts as a contact.
			if (this.data is ContactTreeGroupItem)
			{
				this.IsContact = false;
			}
			else
			{
				this.IsContact = true;
			}
            
			this.SetPrimaryKey();
		}

		#region Operational Functions
		private void SetPrimaryKey()
		{
			// Contact 42 under group 7 gives "42:7", and a contact with no group parent gives
			// "42". A contact row whose node is not a ContactTreeContactItem gets an empty key.
			StringBuilder buffer = new StringBuilder(10);

			if (this.IsContact)
			{
				ContactTreeContactItem item = this.data as ContactTreeContactItem;
				if (item != null)
				{
					ContactTreeGroupItem parent_group = item.parent as ContactTreeGroupItem;
					buffer.Append(item.pimContact.ID);

					if (parent_group != null && parent_group.pimGroup != null)
					{
						buffer.Append(":");
						buffer.Append(parent_group.pimGroup.ID);
					}
				}
			}
            else
            {
				buffer.Append(((ContactTreeGroupItem)this.data).pimGroup.ID);
			}

			this.primaryKey = buffer.ToString();
		}

		public IContact GetContact()
		{
			ContactTreeContactItem item;

			if(this.IsContact && this.data != null)
			{
				item = this.data as ContactTreeContactItem;

				if(item != null)
				{
					return item.pimContact;
				}
			}

			return null;
		}

		public IWiredRedContact GetWiredRedContact()
		{
            IPresenceContact im_acct = null;
			IContact contact = this.GetContact();

			// In on-demand presence mode a contact that is not yet subscribed returns null before
			// any account lookup.
			PresenceService pservice = (PresenceService)App.ServiceRegistry.Lookup(typeof(PresenceService).FullName);
			if(contact != null && pservice.Mode == PresenceMode.OnDemand)
			{
				if(pservice.AreSubscribed(new IContact[] {contact}) == false)
				{
					return null;
				}
			}

			// Uses the first WiredRed account in the contact's messenger list. When the contact
			// has no default WiredRed messenger, the chat flag is left unchanged.
			if(contact != null && contact.GetDefaultMessenger(PresenceProvider.WiredRed) != null)
			{				
				foreach(IPresenceContact tmpContact in contact.Messengers)
				{
					if(tmpContact.PresenceProvider == PresenceProvider.WiredRed)
					{
						im_acct = tmpContact;
						break;
					}
				}

				if (im_acct != null)
				{
					// The WiredRed contact's display name is overwritten with the name the display
					// settings choose.
					IWiredRedContact wiredRedContact = MyWiredRedService.GetContactByLoginName(im_acct.LoginName) as IWiredRedContact;
					
					if(wiredRedContact != null)
					{
						((IPresenceContact)wiredRedContact).DisplayName = PCLRowData.ContactDisplayService.DisplayName(contact);
					}

					// Chat is allowed only when the contact has chat enabled, is online and the
					// service's chat feature is on; the result is stored on the tree node for
					// later callers.
					if (wiredRedContact != null && wiredRedContact.ChatEnabled && wiredRedContact.IsOnline && MyWiredRedService.ChatFeatureEnabled)
					{
						((ContactTreeContactItem)this.data).CanChatToThisContact = true;
					}
					else
					{
						((ContactTreeContactItem)this.data).CanChatToThisContact = false;
					}
					
					return wiredRedContact;
				}
                else
                {
                    ((ContactTreeContactItem)this.data).CanChatToThisContact = false;
                }
			}

            return null;
		}

        public IPresenceContact GetMessengerContact(PresenceProvider presenceProvider)
        {
			IPresenceContact im_acct = null;
			IContact contact = this.GetContact();

			if (contact == null)
			{
				return null;
			}

			// The MSN service matches the account for either provider. Only MSN and LCS update a
			// flag; any other provider leaves both flags unchanged.
			im_acct = MsnMessengerService.MatchMessengerContact(contact, presenceProvider);

			if(im_acct != null)
			{
				switch(presenceProvider)
				{
					case PresenceProvider.MSN:
						((ContactTreeContactItem)this.data).CanMsnChatToThisContact = true;
						break;
					case PresenceProvider.LCS:
						((ContactTreeContactItem)this.data).CanLcsChatToThisContact = true;
						break;
				}
			}
			else
			{
				ContactTreeContactItem item = this.data as ContactTreeContactItem;

				if(item != null)
				{
					switch(presenceProvider)
					{
						case PresenceProvider.MSN:
							item.CanMsnChatToThisContact = false;
							break;
						case PresenceProvider.LCS:
							item.CanLcsChatToThisContact = false;
							break;
					}
				}
			}

			return im_acct;
        }

		public void StartWiredRedFileTransfer(string[] files)
		{
			IWiredRedContact imAcct = this.GetWiredRedContact();
            
			// Relies on the chat flag that GetWiredRedContact has just set.
			if(imAcct != null && ((ContactTreeContactItem)this.data).CanChatToThisContact)
			{
				ActionList.ExecuteAction("DoFileTransfer", this, new object[]{null, new IWiredRedContact[]{imAcct}, files});
			}
		}
        #endregion

		#region Accessors
		public object Data
        {
            get
            {
                return this.data;
            }

            set
            {
                // Any value that is not a tree node is stored as null. IsContact is
                // recomputed, so the key is built with the new kind.
                this.data = value as ListViewTreeNode;
                this.IsContact = !(this.data is ContactTreeGroupItem);
                this.SetPrimaryKey();
            }
        }

        public bool IsSelected
        {
            get
            {
                return this.isSelected;
            }
            set
            {
                this.isSelected = value;
            }
        }

        public string PrimaryKey
        {
            get
            {
                return this.primaryKey;
            }
        }

        public bool IsFocused
        {
            get
            {
                return this.isFocused;
            }

            set
            {
                // Only a change from unfocused to focused updates the quick-connect display;
                // setting focus again on a focused row does nothing extra. A contact set on
                // YAComboBoxControl takes precedence over this row's contact.
                if(!this.isFocused)
				{
                    if(value)
					{
                        IContact contact;
                        if (YAComboBoxControl.Contact != null)
                        {
                            contact = YAComboBoxControl.Contact;
                        }
                        else
                        {
                            contact = this.GetContact();
                        }

                        if(contact != null)
						{
                            
                            // With a valid default phone the display gets that phone with the
                            // contact as source; otherwise an empty string is sent with this row
                            // as source.
                            if (contact.DefaultPhone != null && PhoneParser.IsValidPhone(contact.DefaultPhone.Number))
							{
								ActionList.ExecuteActionOnMyThread("SetQuickConnectDisplay", contact, new object[]{contact.DefaultPhone, null, false});
							}
							else
							{
								ActionList.ExecuteActionOnMyThread("SetQuickConnectDisplay", this, new object[]{string.Empty, null, false});
							}
						}
                    }
                }

                this.isFocused = value;
            }
        }

        public string Label
        {
            get
            {
                // Recomputed on every read from the display settings or the group name, so the
                // stored field is only overwritten, never read back.
                if(this.IsContact)
                {
                    this.label = ContactDisplayService.DisplayName(((ContactTreeContactItem)this.data).pimContact);
                }
                else
                {
					this.label = ((ContactTreeGroupItem)this.data).pimGroup.Name;
				}

                return this.label;
            }
            set
            {
                // Only group rows can be renamed; assigning a label to a contact row is ignored.
                if(!this.IsContact)
                {
                    ((ContactTreeGroupItem)this.data).pimGroup.Name = value;
                }
            }
        }

        /// <summary>
        /// The row itself is the drag payload when it holds data; assignments are ignored.
        /// </summary>
        public object DragData
        {
            get
            {
                if(this.data == null)
				{
                    return null;
                }

                return this;
            }
            set
            {
            }
        }

        /// <summary>
        /// Group rows are kept out of multi-selection.
        /// </summary>
        public bool ExcludeFromMultiSelect
        {
            get
            {
                return !this.IsContact;
            }
            set
            {
            }
        }

        public bool IsContextMenuShowing
        {
            get
            {
                return this.isContextMenuShowing;
            }
            
            set
            {
                this.isContextMenuShowing = value;
            }
        }
        #endregion
    }
}

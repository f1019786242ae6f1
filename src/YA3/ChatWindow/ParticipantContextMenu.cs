using System;
using System.Windows.Forms;

using SyriFen.BootStrapper;
using SyriFen.Contacts;
using SyriFen.Controls;
using SyriFen.Framework;
using SyriFen.Library;
using SyriFen.MSN;
using SyriFen.YA3.Services.DialService;

namespace SyriFen.YA3.ChatWindow
{
	/// <summary>
	/// This class builds and handles menus displayed over rows in the participant list
	/// </summary>
	public class ParticipantContextMenu
	{
		#region local variables

		/// a reference to yafw's Action List Service
		private readonly ActionListService actionlistservice;

		/// a reference to ya3's dial service
		private readonly DialService dialservice;

		/// a reference to this menu
		private static ParticipantContextMenu instance;

		#endregion
		#region public methods

		/// <summary>
		/// Populates the given context menu with appropriate items for the given participant
		/// </summary>
		/// <param name="window">the chat window associated with the menu</param>
		/// <param name="menu">the menu to populate</param>
		/// <param name="participantData">the participant about whom to display the menu</param>
		public static void PopulateContextMenu(ChatWindow window, ContextMenu menu, ParticipantRowData participantData)
		{
			//create the singleton, if need be
			if (instance == null) instance = new ParticipantContextMenu();

			// Without an OfflineService the participant is treated as online, so online only items
			// still appear.
			bool online = true;
			OfflineService os = App.ServiceRegistry.Lookup(typeof(OfflineService).FullName) as OfflineService;
			if (os != null)
				online = !os.GetOffline();

			//populate the menu with the initial new elements and track whether new items were added
			bool itemAdded=false;// ...for phone calls
			bool emailAdded=false;// ...for email communication
			bool msnAdded=false;// ...for msn chat communication
			bool lcsAdded=false;// ...for lcs chat communication
			bool kmAdded=false;// ...for KM links
			// Each helper inserts at itemNumber, which only advances when an item was added, so
			// the items appear in the order call, email, MSN chat, LCS chat, knowledge management
			// with no gaps.
			int itemNumber = 0;
			itemAdded = instance.AddCallItem(menu,itemNumber,online,participantData);
			if (itemAdded) itemNumber++;
			emailAdded = instance.AddEmailItem(menu, itemNumber, participantData);
			if (emailAdded) itemNumber++;
			msnAdded = instance.AddMsnItem(menu,itemNumber,online,participantData);
			if (msnAdded) itemNumber++;
			lcsAdded = instance.AddLcsItem(menu,itemNumber,online,participantData);
			if (lcsAdded) itemNumber++;
			// No increment is needed after the last helper; later items are appended at the end
			// instead.
			kmAdded = instance.AddKmItem(menu, itemNumber, participantData);

			//if the contact is nonexistent then we cannot edit contact information.
			if (participantData.Contact.ContactType != ContactType.Unspecified)
			{
				//add a horizontal bar separator if needed
				if(itemAdded || emailAdded || msnAdded || lcsAdded || kmAdded)
					menu.MenuItems.Add(new SyriFen.Controls.MenuFormMenuItem("-"));

				//create the edit dialog menu item
				SyriFen.Controls.MenuFormMenuItem contactinfoMenuItem = new SyriFen.Controls.MenuFormMenuItem(SyriFen.Library.LocalizationHelper.LoadString("contactinformation",ResourceHelper.GetResourceManager()));
				// The handler is bound to the shared instance; the clicked row is recovered from
				// the menu's source control rather than stored.
				contactinfoMenuItem.Click += new EventHandler(instance.OnEditContact);
				menu.MenuItems.Add(contactinfoMenuItem);
			}

			//initialize any disabled items and other bookkeeping
			window.InitializeMenu(menu);
		}

		#endregion
		#region constructors

		/// <summary>
		/// construct the ParticipantContextMenu; isolate this to create a singleton.
		/// </summary>
		private ParticipantContextMenu()
		{
			this.actionlistservice = App.ServiceRegistry.Lookup(typeof(ActionListService).FullName) as ActionListService;
			// The menu instance is a lazily created singleton, so a missing service throws on the
			// first populate call and no instance is kept, letting a later call retry.
			if (this.actionlistservice == null) throw new Exception("Could not find the Action List Service.");
			this.dialservice = App.ServiceRegistry.Lookup(typeof(DialService).FullName) as DialService;
			if (this.dialservice == null) throw new Exception("Could not find the Dial Service");
		}

		#endregion

		#region menu item helpers

		private bool AddCallItem(Menu menu, int position, bool online, ParticipantRowData participant)
		{
			bool added = false;
			IContact contact = participant.Contact;
			SyriFen.Controls.MenuFormMenuItem phoneMenuItem = null;

			//add the make a phone call item if appropriate
			if (online && contact.DefaultPhone != null)
			{
				//make the initial menu item
				phoneMenuItem = new SyriFen.Controls.MenuFormMenuItem(LocalizationHelper.LoadString("call",ResourceHelper.GetResourceManager()));
				phoneMenuItem.DefaultItem = true;
				menu.MenuItems.Add(position, phoneMenuItem);
				added = true;
			}

			//if the item was added then add its subitems
			if (added)
			{
				//if there is only one phone number then attach the singular action
				if (contact.Phones.Length < 2)
				{
					phoneMenuItem.Click += new EventHandler(OnCallDefault);
				}

				//...otherwise we need to make a list of possible phone options. (add the default option first)
				else
				{
					for (int i=0; i<contact.Phones.Length; i++)
					{
						// The default phone is matched by reference, so it must be the same object
						// held in Phones to be listed first.
						if (contact.Phones[i] == contact.DefaultPhone)
						{
							// Subitem text has the form "label: number"; OnCallSubitem parses this
							// exact format, so the two must change together.
							SyriFen.Controls.MenuFormMenuItem subitem = new SyriFen.Controls.MenuFormMenuItem(contact.Phones[i].Label + ": " + contact.Phones[i].Number);
							subitem.DefaultItem = true;
							subitem.Click += new EventHandler(OnCallSubitem);
							phoneMenuItem.MenuItems.Add(subitem);
							break;
						}
					}
					
					// add the remaining phone numbers
					for (int i=0; i<contact.Phones.Length; i++)
					{
						if (contact.Phones[i] != contact.DefaultPhone)
						{
							SyriFen.Controls.MenuFormMenuItem subitem = new SyriFen.Controls.MenuFormMenuItem(contact.Phones[i].Label + ": " + contact.Phones[i].Number);
							subitem.Click += new EventHandler(OnCallSubitem);
							phoneMenuItem.MenuItems.Add(subitem);
						}
					}
				}
			}

			return added;
		}

		private bool AddEmailItem(Menu menu, int position, ParticipantRowData participant)
		{
			bool added = false;
			IContact contact = participant.Contact;
			MenuFormMenuItem emailMenuItem = null;
			if (contact.DefaultEmail != null)
			{
				emailMenuItem = new SyriFen.Controls.MenuFormMenuItem(LocalizationHelper.LoadString("email",ResourceHelper.GetResourceManager()));
				menu.MenuItems.Add(position, emailMenuItem);
				added = true;
			}

			//write the menu item if appropriate
			if (added)
			{
				//...and make appropriate changes if there is only one outbox to use
				if (contact.Emails.Length < 2)
				{
					emailMenuItem.Click += new EventHandler(OnEmailDefault);
				}
				else
				{
					for (int i=0; i<contact.Emails.Length; i++)
					{
						if (contact.Emails[i] == contact.DefaultEmail)
						{
							// The bare address is the text, because OnEmailSubitem passes the menu
							// text straight to the email action.
							SyriFen.Controls.MenuFormMenuItem subitem = new SyriFen.Controls.MenuFormMenuItem(contact.Emails[i].Email);
							subitem.DefaultItem = true;
							subitem.Click += new EventHandler(OnEmailSubitem);
							emailMenuItem.MenuItems.Add(subitem);
							break;
						}
					}
					
					for (int i=0; i<contact.Emails.Length; i++)
					{
						if (contact.Emails[i] != contact.DefaultEmail)
						{
							SyriFen.Controls.MenuFormMenuItem subitem = new SyriFen.Controls.MenuFormMenuItem(contact.Emails[i].Email);
							subitem.Click += new EventHandler(OnEmailSubitem);
							emailMenuItem.MenuItems.Add(subitem);
						}
					}
				}
			}
			return added;
		}

		private bool AddMsnItem(Menu menu, int position, bool online, ParticipantRowData participant)
		{
			bool added = false;

			// get msn messenger's status
			SyriFen.MSN.MSNMessengerService msnMessenger = ParticipantRowItem.MsnMessengerService as SyriFen.MSN.MSNMessengerService;
			if(msnMessenger != null)
				online = msnMessenger.PresenceProviderIsOnline(PresenceProvider.MSN);
			
			if (online && participant.MsnMessengerContact != null)
			{
				// Create Chat MenuItem for MSN
				SyriFen.Controls.MenuFormMenuItem msnMenuItem = new SyriFen.Controls.MenuFormMenuItem(LocalizationHelper.LoadString("msnchat",ResourceHelper.GetResourceManager()));
				msnMenuItem.Click += new EventHandler(msnItem_Click);
				menu.MenuItems.Add(position, msnMenuItem);
				added = true;
			}
			return added;
		}

		private bool AddLcsItem(Menu menu, int position, bool online, ParticipantRowData participant)
		{
			bool added = false;

			// get msn messenger's status
			SyriFen.MSN.MSNMessengerService msnMessenger = ParticipantRowItem.MsnMessengerService as SyriFen.MSN.MSNMessengerService;
			if(msnMessenger != null)
				online = msnMessenger.PresenceProviderIsOnline(PresenceProvider.LCS);
			

			if (online && participant.LcsMessengerContact != null)
			{
				// Create Chat MenuItem for LCS
				SyriFen.Controls.MenuFormMenuItem lcsMenuItem = new SyriFen.Controls.MenuFormMenuItem(LocalizationHelper.LoadString("officecommunicatorchat",ResourceHelper.GetResourceManager()));
				lcsMenuItem.Click += new EventHandler(lcsItem_Click);
				menu.MenuItems.Add(position, lcsMenuItem);
				added = true;
			}
			return added;
		}

		private bool AddKmItem(Menu menu, int position, ParticipantRowData participant)
		{
			bool added = false;
			if (participant.Contact != null)
			{
				SyriFen.Controls.MenuFormMenuItem kmMenuItem = new SyriFen.Controls.MenuFormMenuItem(SyriFen.Library.LocalizationHelper.LoadString("knowledgemanagement",ResourceHelper.GetResourceManager()));
				kmMenuItem.Click +=new EventHandler(kmItem_Click);
				menu.MenuItems.Add(position, kmMenuItem);
				added = true;
			}
			return added;
		}

		#endregion

		private static ParticipantRowItem GetRowFromSender(object sender)
		{
			MenuItem mi = sender as MenuItem;
			if (mi != null)
			{
				// Submenu items belong to the same context menu, so the clicked row is found the
				// same way for top level and nested items.
				ContextMenu menu = mi.GetContextMenu();
				return menu.SourceControl as ParticipantRowItem;
			}
			else
			{
				return null;
			}
		}

		#region click-handling methods

		private void OnCallDefault(object sender, EventArgs e)
		{
			ParticipantRowItem row = GetRowFromSender(sender);
			if (row != null)
			{
				ParticipantRowData pData = row.Data as ParticipantRowData;
				if(pData != null && pData.Contact != null && pData.Contact.DefaultPhone != null) {
					Call(pData.Contact.DefaultPhone, pData.Contact);	
				}
			}
		}

		private void OnCallSubitem(object sender, EventArgs e)
		{
			MenuItem mi = sender as MenuItem;
			ParticipantRowItem row = GetRowFromSender(sender);
			// Unlike the other handlers, row is used without a null check.
			ParticipantRowData pData = row.Data as ParticipantRowData;
			if (pData != null)
			{
				IContact clickedContact = pData.Contact;
				if (mi != null)
				{
					// Splits at the last colon, skipping the colon and the following space; "Work:
					// 555" gives label "Work" and number "555".
					string phoneNumber = mi.Text.Substring(mi.Text.LastIndexOf(':')+2);
					string phoneLabel = mi.Text.Substring(0, mi.Text.LastIndexOf(':'));
					IPhone foundPhone = null;
					foreach (IPhone phone in clickedContact.Phones)
					{
						// The menu text holds only Number, without account codes, so Number alone is
						// compared.
						if ((phone.Label == phoneLabel) && (phone.Number == phoneNumber))
						{
							foundPhone = phone;
							break;
						}
					}
					Call(foundPhone, clickedContact);
				}
			}
		}

		private void Call(IPhone phone, IContact contact)
		{
			IDialHandler dialHandler;
			// When PrepareToDial returns true the user may edit the number before dialling;
			// dialling happens in either case.
			if (dialservice.PrepareToDial(contact, phone, out dialHandler))
			{
				dialHandler.EditedNumber = dialservice.ShowEditPhoneDialog(dialHandler.EditedNumber);
			}
			dialservice.Dial(dialHandler);
		}

		private void OnEmailDefault(object sender, EventArgs e)
		{
			ParticipantRowItem row = GetRowFromSender(sender);
			if (row != null)
			{
				ParticipantRowData pData = row.Data as ParticipantRowData;
				if(pData != null && pData.Contact != null && pData.Contact.DefaultEmail != null) {
					Email(pData.Contact.DefaultEmail.Email);	
				}
			}
		}

		private void OnEmailSubitem(object sender, EventArgs e)
		{
			MenuItem mi = sender as MenuItem;
			if (mi != null)
			{
				string email = mi.Text;
				Email(email);
			}
		}

		private void Email(string emailAddress)
		{
			// Empty or null addresses are ignored rather than passed to the email action.
			if (emailAddress != null && emailAddress.Length > 0)
			{
				actionlistservice.ExecuteAction("LaunchEmail",this, new object[]{emailAddress});
			}
		}

		private void msnItem_Click(object sender, EventArgs e)
		{
			ParticipantRowItem row = GetRowFromSender(sender);
			if (row != null)
			{
				ParticipantRowData pData = row.Data as ParticipantRowData;
				// Start Msn IM session
				if(pData != null && pData.MsnMessengerContact != null) {
					actionlistservice.ExecuteAction("ChatMessengerContact", this, new object[]{pData.MsnMessengerContact}); 
				}
			}
		}


		private void lcsItem_Click(object sender, EventArgs e)
		{
			ParticipantRowItem row = GetRowFromSender(sender);
			if (row != null)
			{
				ParticipantRowData pData = row.Data as ParticipantRowData;
				// Start Lcs IM session
				if(pData != null && pData.LcsMessengerContact != null) {
					actionlistservice.ExecuteAction("ChatMessengerContact", this, new object[]{pData.LcsMessengerContact}); 
				}
			}
		}

		private void OnEditContact(object sender, EventArgs e)
		{
			ParticipantRowItem row = GetRowFromSender(sender);
			if (row != null)
			{
				ParticipantRowData pData = row.Data as ParticipantRowData;
				if(pData == null) {
					return;
				}
				IContact contact = pData.Contact;
				if(contact == null) {
					return;
				}
				actionlistservice.ExecuteAction("EditContact", this, new object[]{contact}); 
			}
		}

		private void kmItem_Click(object sender, EventArgs e)
		{
			ParticipantRowItem row = GetRowFromSender(sender);
			if (row != null)
			{
				ParticipantRowData pData = row.Data as ParticipantRowData;
				// Show the knowledge management window for the contact
				if(pData != null && pData.Contact != null) {
					actionlistservice.ExecuteAction("ShowKMWindow", this, new object[]{pData.Contact}); 
				}
			}
		}

		#endregion
	}
}

/*
 * Shows one favorite phone number, email address or instant-messenger login of a contact as a menu
 * item with a fixed height. The constructor builds the visible text from the contact's name or
 * company name plus the favorite's label and value. It also wires a right-click menu that either
 * removes the favorite or opens the contact for editing. A click on the item acts according to the
 * favorite type: phones go through the dial service, messenger entries are resolved to a presence
 * contact and opened in a chat, and email values launch mail through the action list service.
 */
using System;
using System.Text;
using System.Windows.Forms;

using SyriFen.Framework;


using SyriFen.YA3.Services;

using SyriFen.Contacts;

using SyriFen.KMUserInterface;
using SyriFen.Library;

using SyriFen.YA3.Services.DialService;
using static SyriFen.Framework.App;
using m = SyriFen.YA3.Messages;

using SyriFen.Presence;
using SyriFen.MSN;

namespace SyriFen.YA3
{
	internal class FavoriteToolStripMenuItem : System.Windows.Forms.ToolStripMenuItem, System.IComparable
	{
		private readonly string label;
		private readonly string value;
		private readonly FavoriteType type;
		private readonly IContact contact;
		private bool disposed;
		private static readonly ContactDisplaySettingsService ContactDisplayService;
		private readonly System.Resources.ResourceManager resourceManager;

		static FavoriteToolStripMenuItem()
		{
			// The service is looked up once and shared by every item. It can be null, and
			// BuildFavoriteLabel checks for that before using it.
			ContactDisplayService = (ContactDisplaySettingsService)ServiceRegistry.Lookup(typeof(ContactDisplaySettingsService).FullName);
		}

		public FavoriteType FavoriteType
		{
			get { return type; }
		}

		public FavoriteToolStripMenuItem(string favLabel, string favValue, FavoriteType favType, IContact contact)
		{
			resourceManager = ResourceHelper.GetResourceManager();
			label = favLabel;
			value = favValue;
			type = favType;
			this.contact = contact;

			// special case item?
			if (FavoriteType.SpecialCaseItem == type)
			{
				// Special-case items show the raw label and are disabled so they cannot be
				// clicked. Only the other types get the contact-based label.
				this.Text = favLabel;
				this.Enabled = false;
			}
			else
			{
				this.Text = BuildFavoriteLabel();
			}

			// Auto sizing is turned off so that the 18-pixel height is kept. The current width is
			// left as it is.
			this.AutoSize = false;
			this.Size = new System.Drawing.Size(this.Size.Width, 18);
			this.Padding = new Padding(3, 0, 0, 0);
			InitializeContextMenu();
		}

		private void InitializeContextMenu()
		{
			ContextMenuStrip contextMenu = new ContextMenuStrip();

			ToolStripMenuItem deleteMenuItem = new ToolStripMenuItem(LocalizationHelper.LoadString("remove", this.resourceManager));
			contextMenu.Items.Add(deleteMenuItem);
			deleteMenuItem.Click += OnDeleteMenuItemClick;

			ToolStripMenuItem editMenuItem = new ToolStripMenuItem(LocalizationHelper.LoadString("edit", this.resourceManager));
			contextMenu.Items.Add(editMenuItem);
			editMenuItem.Click += OnEditMenuItemClick;
			// The lambda captures the local menu, so each item owns its own context menu. The menu
			// appears at the cursor when the right button is released.
			MouseUp += (sender, e) => { if (e.Button == MouseButtons.Right) contextMenu.Show(Cursor.Position); };
		}

		/// <summary>
		/// If either name is empty, the two names are joined with no separator, so first "Ann" and
		/// an empty last name give "Ann". The display service formats the name only when both names
		/// exist and the service was found. If the name part is still empty, the company name is
		/// used. The label and value are always appended, giving for example "Acme (work:
		/// 5551234)".
		/// </summary>
		private string BuildFavoriteLabel()
		{
			StringBuilder s = new StringBuilder(64);

			/*	
			 *	REQ0000606: 
			 *	If a favorite has an empty first and last name,
			 *	display the company name instead.
			 */
      		
			string firstName = this.contact.FirstName == null ? string.Empty : this.contact.FirstName;
			string lastName = this.contact.LastName == null ? string.Empty : this.contact.LastName;
			
			if (firstName.Length == 0 || lastName.Length == 0)
			{
      			   s.Append(firstName);
      			   s.Append(lastName);
			}
			else if (FavoriteToolStripMenuItem.ContactDisplayService != null)
			{
			   s.Append(FavoriteToolStripMenuItem.ContactDisplayService.DisplayName(this.contact));
			}

			if (s.Length == 0 && !String.IsNullOrEmpty(this.contact.CompanyName))
			{
			   s.Append(this.contact.CompanyName);
			}
			
			s.AppendFormat(" ({0}: {1})", this.label, this.value);
			return s.ToString();
		}

		private IPhone SearchPhone()
		{
			// A phone matches when its label equals the favorite's label and the value equals its
			// number, with the first account code appended if that code is non-empty. For example,
			// number 5551234 with account code 99 matches the value 555123499. The method returns
			// null when no phone matches.
			IPhone[] phones = this.contact.Phones;
			for (int i = 0; i < phones.Length; i++)
			{
				string phoneStr = phones[i].Number;
				if (phones[i].AccountCodes != null && phones[i].AccountCodes.Length > 0 && phones[i].AccountCodes[0].Number.Length > 0)
				{
					phoneStr = phoneStr + phones[i].AccountCodes[0].Number;
				}
				
				if( this.label == phones[i].Label && this.value == phoneStr)
				{
					return phones[i];
				}
			}
			return null;
		}

		protected override void OnClick(EventArgs e)
		{
			ActionListService service = (ActionListService)ServiceRegistry.Lookup(typeof(ActionListService).FullName);
            
            if (FavoriteType.PhoneNumber == this.type)
			{
				if (this.value != null && this.value.Length > 0)
				{
					// This is a quick dial.
					IDialHandler dialer;
					DialService dialService = (DialService)ServiceRegistry.Lookup(typeof(DialService).FullName);
					// When PrepareToDial returns true, the user can edit the number first. Dial
					// runs on both outcomes, using whatever EditedNumber holds.
					if (dialService.PrepareToDial(this.contact, this.SearchPhone(), out dialer))
					{
						dialer.EditedNumber = dialService.ShowEditPhoneDialog(dialer.EditedNumber);
					}
					// Power user says: just go!
					dialService.Dial(dialer);
				}
			}
			else if (this.FavoriteType == FavoriteType.InstantMessengerMSN || this.FavoriteType == FavoriteType.InstantMessengerLCS)
			{
                IMSNMessengerService msnMessenger = (IMSNMessengerService)ServiceRegistry.Lookup(typeof(MSNMessengerService).FullName);
				// The favorite type picks the presence provider: MSN for InstantMessengerMSN and
				// LCS otherwise. No chat opens when no presence contact matches the login value.
				IPresenceContact messengerContact = msnMessenger.GetContactByPresenceInfo(this.value, this.FavoriteType == FavoriteType.InstantMessengerMSN ? PresenceProvider.MSN : PresenceProvider.LCS);				
				if (null != messengerContact)
				{
					service.ExecuteAction("ChatMessengerContact", this, new object[] { messengerContact });
				}
			}
			else if (this.FavoriteType == FavoriteType.EmailAddress)
			{
				if (this.value != null && this.value.Length > 0)
				{
					service.ExecuteAction("LaunchEmail", this, new object[] { this.value });
				}
			}
		}

		private void OnDeleteMenuItemClick(object sender, System.EventArgs e)
		{
			// Only the first entry that is already a favorite and matches the label and value has
			// its flag cleared. The contact is saved afterwards even when nothing matched.
			ContactsService contactsService = (ContactsService)ServiceRegistry.Lookup(typeof(ContactsService).FullName);
			switch (this.type)
			{
				case FavoriteType.PhoneNumber:
					{
						IPhone[] phones = this.contact.Phones;
						for (int i = 0; i < phones.Length; i++)
						{
							// The value is built as in SearchPhone, except that the first account
							// code is appended whenever one exists, even if it is empty.
							if (this.contact.Phones[i].Favorite && this.label == phones[i].Label && this.value == phones[i].Number + (phones[i].AccountCodes != null && phones[i].AccountCodes.Length > 0 ? phones[i].AccountCodes[0].Number : ""))
							{
								this.contact.Phones[i].Favorite = false;
								break;
							}
						}
					}
					break;
				case FavoriteType.EmailAddress:
					{
						IEmail[] emails = this.contact.Emails;
						for (int i = 0; i < emails.Length; i++)
						{
							if (this.contact.Emails[i].Favorite && this.label == emails[i].Label && this.value == emails[i].Email)
							{
								this.contact.Emails[i].Favorite = false;
								break;
							}
						}
					}
					break;
				case FavoriteType.InstantMessengerMSN:
				case FavoriteType.InstantMessengerLCS:
					{
						IPresenceContact[] presences = this.contact.Messengers;
						for (int i = 0; i < presences.Length; i++)
						{
							if (this.contact.Messengers[i].Favorite)
							{
								// MSN favorites skip entries from other providers, and LCS
								// favorites skip MSN entries. This way a login name used with both
								// providers clears only the entry of the matching kind.
								if (this.type == FavoriteType.InstantMessengerMSN && presences[i].PresenceProvider != PresenceProvider.MSN)
								{
									continue;
								}
								else if (this.type == FavoriteType.InstantMessengerLCS && presences[i].PresenceProvider == PresenceProvider.MSN)
								{
									continue;
								}
								if (this.label == presences[i].Label && this.value == presences[i].LoginName)
								{
									this.contact.Messengers[i].Favorite = false;
									break;
								}
							}
						}
					}
					break;
			}
			((ContactManager)contactsService).UpdateContact(this.contact);
		}
	
		private void OnEditMenuItemClick(object sender, EventArgs e)
		{
			ActionListService actionList = (ActionListService)ServiceRegistry.Lookup(typeof(ActionListService).FullName);
			actionList.ExecuteAction("EditContact", this, new object[] { this.contact } );
		}
		
		#region IDisposable Members
		protected override void Dispose(bool disposing)
		{
			if (!disposed)
			{
				disposed = true;
			}
			base.Dispose(disposing);
		}
		#endregion


		#region IComparable Members
		/// <summary>
		/// Items are ordered by their displayed text using the current culture's string comparison.
		/// Any object that is not a favorite item, including null, gets -1, so this item sorts
		/// before it.
		/// </summary>
		public int CompareTo(object obj)
		{
			FavoriteToolStripMenuItem item = obj as FavoriteToolStripMenuItem;
			if( null == item)
			{
				return -1;
			}
			return this.Text.CompareTo(item.Text);	
		}

		#endregion
	}
}

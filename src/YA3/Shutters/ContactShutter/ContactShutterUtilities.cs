using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;
using SyriFen.Contacts;
using SyriFen.Controls;
using SyriFen.Controls.ListViewControl;
using SyriFen.Library;
using SyriFen.Presence;
using SyriFen.Presence.WiredRedService;
using SyriFen.Text;

namespace SyriFen.YA3.Shutters.ContactShutter
{
	/// <summary>
	/// Helpers shared by the contact lists; the contacts service is looked up once when the class
	/// is first used.
	/// </summary>
	public static class ContactShutterUtilities
	{
		private static readonly ContactsService PimService;

		#region Static Constructor

		static ContactShutterUtilities()
		{
			PimService = (ContactsService) SyriFen.Framework.App.ServiceRegistry.Lookup( typeof(ContactsService).FullName );
		}
		#endregion

		#region ConvertAddressBookItemsToContacts

		/// <summary>
		/// Converts an ICollection of IAddressBookItems to an ArrayList of IContacts
		/// </summary>
		/// <param name="items">An ICollection of IAddressBookItems</param>
		/// <returns>An ArrayList of IContacts</returns>
		public static ArrayList ConvertAddressBookItemsToContacts(ICollection items)
		{
			// Sized to the input count; null entries are skipped, so the result can be shorter,
			// and an empty input gives an empty list.
			ArrayList arrayList = new ArrayList(items.Count);

			foreach (SyriFen.PIM.IAddressBookItem abItem in items)
			{
				if (abItem != null)
				{
					IContact contact = new Contact();

					// The following is a fix because PIM now uses the ContactType enum to differentiate contacts,
					// instead of use the AddressBookItem's Permanent member variable.
					// Even though Permanent is ignored in places, set it anyway.
					if (abItem.Permanent)
						contact.ContactType = ContactType.PIM;
					else
						contact.ContactType = ContactType.Global;

					contact.PIMType = abItem.PIMType;

					contact.ForeignKey = abItem.ForeignKey;

					contact.CompanyName = abItem.CompanyName;
					contact.Address = abItem.Address;

					// Because with the Exchange version of AddressBookItem, the FirstName etc. are automatically set
					// along with the Name.
					if ((abItem.FirstName.Length == 0) && (abItem.MiddleName.Length == 0) &&
						(abItem.LastName.Length == 0) && (abItem.Name != null) &&
						(abItem.Name.Length > 0))
					{
						// Expects a list of at least three strings: first, middle and last.
						ArrayList fml = StringTools.ParseNameToFirstMiddleLast(abItem.Name);

						contact.FirstName = (string) fml[0];
						contact.MiddleName = (string) fml[1];
						contact.LastName = (string) fml[2];
					}
					else
					{
						contact.FirstName = abItem.FirstName;
						contact.MiddleName = abItem.MiddleName;
						contact.LastName = abItem.LastName;
					}
					// The email, phone and messenger collections are assigned, not copied, so both
					// objects share them.
					contact.Emails = abItem.Emails;
					contact.DefaultEmail = abItem.DefaultEmail;
					contact.Phones = abItem.Phones;
					contact.DefaultPhone = abItem.DefaultPhone;
					contact.Messengers = abItem.Messengers;

					// The details come from the PIM as the contact does, so the PIM synchronisation
					// updates them in place instead of keeping them as the user's own beside its copies.
					foreach (IPhone phone in contact.Phones)
						phone.ContactType = contact.ContactType;
					foreach (IEmail email in contact.Emails)
						email.ContactType = contact.ContactType;
					foreach (IPresenceContact messenger in contact.Messengers)
						messenger.ContactType = contact.ContactType;

					arrayList.Add(contact);
				}
			}

			return arrayList;
		}
		#endregion

		/// <summary>
		/// Returns the groups holding the contact in the order of PimService.Groups; ids with no
		/// matching group are dropped.
		/// </summary>
		public static IGroup[] GetGroupsByContact(IContact contact)
		{
			List<IGroup> groups = new List<IGroup>();
			// Copied into a list so Contains can be used while walking the groups.
			List<int> groupIds = new List<int>(PimService.GetGroupIdsForContact(contact));
			foreach (IGroup group in PimService.Groups)
			{
				if (groupIds.Contains(group.ID))
				{
					groups.Add(group);
				}
			}
			return groups.ToArray();
		}
	}
}

/*
 * Exposes an address book entry both as a PIM item and as a read-only contact. Subclasses fill the
 * protected fields, and the explicit contact members read those fields back, while every setter
 * throws NotSupportedException. Name comes from DisplayName, and the default email and phone are
 * resolved against the stored arrays. ToString flattens phone numbers, email addresses, messenger
 * logins and names into one space-separated string. The arrays and strings start empty, so the
 * getters and ToString can iterate without null checks unless a subclass assigns null.
 */
using System;
using System.Collections;

namespace SyriFen.PIM.BaseClasses {

	using ItemChangedEventHandler = SyriFen.PIM.ItemChangedEventHandler;
	using ContactChangedEventHandler = SyriFen.Contacts.ContactChangedEventHandler;
    using SyriFen.Application;

	internal abstract class BaseAddressBookItem : BaseItem,
		IAddressBookItem, SyriFen.Contacts.IContact {

		public sealed override string ToString() {

			// Each entry is added as its label and then its value, so a phone labelled Home with
			// number 123 contributes "Home 123" ahead of the names; 32 is only the starting
			// capacity.
			ArrayList list = new ArrayList(32);

			foreach(SyriFen.Contacts.IPhone phone in Phones) {
				list.Add(phone.Label);
				list.Add(phone.Number);
			}

			foreach(SyriFen.Contacts.IEmail email in Emails) {
				list.Add(email.Label);
				list.Add(email.Email);
			}

			foreach (SyriFen.Contacts.IPresenceContact presenceContact in Messengers) {
				list.Add(presenceContact.Label);
				list.Add(presenceContact.LoginName);
            }

			list.Add(Name);
			list.Add(FirstName);
			list.Add(MiddleName);
			list.Add(LastName);
			list.Add(CompanyName);
			
			// ToArray(typeof(string)) needs every element to be a string or null; String.Join
			// writes null elements as empty text, so a missing name leaves an extra space rather
			// than failing.
			return String.Join(" ", (string[]) list.ToArray(typeof(string)));
		}

		public sealed override string Name {
			get {
				return DisplayName;
			}
		}

		public sealed override ItemType ItemType {
			get {
				return ItemType.AddressBookItem;
			}
		}

		/// <summary>
		/// The contact members are implemented explicitly so they can pass the protected fields
		/// through under the same names; a caller holding the contact interface can read these
		/// values but never assign them.
		/// </summary>
		SyriFen.Contacts.IEmail[] SyriFen.Contacts.IContact.Emails {
			get {
				return Emails;
			}
			set { throw new NotSupportedException(); }
		}

		SyriFen.Contacts.IPhone[] SyriFen.Contacts.IContact.Phones {
			get {
				return Phones;
			}
			set { throw new NotSupportedException(); }
		}

		string SyriFen.Contacts.IContact.FirstName { 
			get {
				return FirstName;
			}
			set { throw new NotSupportedException(); }
		}

		string SyriFen.Contacts.IContact.CompanyName { 
			get {
				return CompanyName;
			}
			set { throw new NotSupportedException(); }
		}

		public SyriFen.Contacts.ContactType ContactType {
			get {
				return SyriFen.Contacts.ContactType.PIM;
			}
			set { throw new NotSupportedException(); }
		}

		string SyriFen.Contacts.IContact.Address { 
			get {
				return Address;
			}
			set { throw new NotSupportedException(); }
		}

		/// <summary>
		/// Address book entries carry no contact ID or account, so both read as -1; ForeignKey
		/// exposes the item ID instead.
		/// </summary>
		int SyriFen.Contacts.IContact.ID {
			get {
				return -1;
			}
			set { throw new NotSupportedException(); }
		}

		int SyriFen.Contacts.IContact.AccountId { 
			get {
				return -1;
			}
			set { throw new NotSupportedException(); }
		}

		bool SyriFen.Contacts.IContact.Friend { 
			get {
				return false;
			}
			set { throw new NotSupportedException(); }
		}

		string SyriFen.Contacts.IContact.PictureURL {
			get {
				return string.Empty;
			}
			set { throw new NotSupportedException(); }
		}

		/// <summary>
		/// Resolves the stored DefaultEmail to the matching element of Emails; the identifier here
		/// is the protected field, not this property. With Emails [a, b] and DefaultEmail equal to
		/// b, the result is b. If DefaultEmail is null or matches nothing, the result is a. With no
		/// emails, the result is null.
		/// </summary>
		SyriFen.Contacts.IEmail SyriFen.Contacts.IContact.DefaultEmail {
			get {
				if(Emails.Length > 0 && DefaultEmail != null) {
					foreach(SyriFen.Contacts.IEmail email in Emails) {
						if(email.Equals(DefaultEmail)) {
							return email;
						}
					}
				}
				if(Emails.Length > 0) {
					return Emails[0];
				}
				else {
					return null;
				}
			}
			set { throw new NotSupportedException(); }
		}

		SyriFen.Contacts.PIMType SyriFen.Contacts.IContact.PIMType {
			get {
				return PIMType;
			}
			set { throw new NotSupportedException(); }
		}

		/// <summary>
		/// Returns the first messenger whatever provider is passed, or null when there are none.
		/// </summary>
		public SyriFen.Contacts.IPresenceContact GetDefaultMessenger(SyriFen.Contacts.PresenceProvider presenceProvider) {

			if (Messengers.Length > 0) {
				return Messengers[0];
			}
			return null;
		}

		public void SetDefaultMessenger(SyriFen.Contacts.IPresenceContact presenceContact) {
			throw new NotSupportedException();
		}

		/// <summary>
		/// Uses the same resolution as DefaultEmail, over Phones and the DefaultPhone field: the
		/// matching phone, else the first phone, else null.
		/// </summary>
		SyriFen.Contacts.IPhone SyriFen.Contacts.IContact.DefaultPhone {
			get {
				if(Phones.Length > 0 && DefaultPhone != null) {
					foreach(SyriFen.Contacts.IPhone phone in Phones) {
						if(phone.Equals(DefaultPhone)) {
							return phone;
						}
					}
				}
				if(Phones.Length > 0) {
					return Phones[0];
				}
				else {
					return null;
				}
			}
			set { throw new NotSupportedException(); }
		}

		string SyriFen.Contacts.IContact.LastName { 
			get {
				return LastName;
			}
			set { throw new NotSupportedException(); }
		}

		string SyriFen.Contacts.IContact.MiddleName { 
			get {
				return MiddleName;
			}
			set { throw new NotSupportedException(); }
		}

		SyriFen.Contacts.IPresenceContact[] SyriFen.Contacts.IContact.Messengers {
			get {
				return Messengers;
			}
			set { throw new NotSupportedException(); }
		}

		public string ForeignKey {
			get {
				return ID;
			}
			set { throw new NotSupportedException(); }
		}

		/// <summary>
		/// The accessors are empty, so handlers are accepted and dropped and ContactChanged is
		/// never raised.
		/// </summary>
		public event ContactChangedEventHandler ContactChanged { add {} remove {} }

		protected string DisplayName = string.Empty;
		protected SyriFen.Contacts.IEmail[] Emails = new SyriFen.Contacts.IEmail[0];
		protected SyriFen.Contacts.IPhone[] Phones = new SyriFen.Contacts.IPhone[0];
		/// <summary>
		/// DefaultEmail, DefaultPhone and PIMType have no initial value; the default getters treat
		/// a null default as "use the first entry".
		/// </summary>
		protected SyriFen.Contacts.IEmail DefaultEmail;
		protected string FirstName = string.Empty;
		protected string CompanyName = string.Empty;
		protected string Address = string.Empty;
		protected SyriFen.Contacts.PIMType PIMType;
		protected SyriFen.Contacts.IPhone DefaultPhone;
		protected string LastName = string.Empty;
		protected string MiddleName = string.Empty;
		protected SyriFen.Contacts.IPresenceContact[] Messengers = new SyriFen.Contacts.IPresenceContact[0];
	}


}

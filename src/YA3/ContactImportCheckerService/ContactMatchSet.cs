using System;
using System.Collections;
using SyriFen.Contacts;

namespace SyriFen.YA3.ContactImportCheckerService {
	/// <summary>
	/// One imported contact with the existing contacts it is compared against: the existing
	/// contacts grouped by trimmed lower-case last name, and the PIM types seen per foreign key.
	/// </summary>
	public class ContactMatchSet {

		public enum Status {
			NoMatch,
			MatchesExisting,
			Bound
		}

		public Status StatusValue = Status.NoMatch;

		private readonly IGroup destinationGroup;
		private readonly IContact imported;
		private ArrayList contacts;
		private Hashtable existing;
		private Hashtable foreignKeys;

		public ContactMatchSet(IGroup destinationGroup, IContact imported, ArrayList existingContacts) {
			this.destinationGroup = destinationGroup;
			this.imported = imported;
			SetExistingContacts(existingContacts);
		}

		public IGroup DestinationGroup {
			get { return destinationGroup; }
		}

		public IContact Imported {
			get { return imported; }
		}

		/// <summary>
		/// Last name (trimmed, lower case) to the ArrayList of existing contacts with that name.
		/// </summary>
		public Hashtable Existing {
			get { return existing; }
		}

		/// <summary>
		/// Foreign key to the ArrayList of PIM types of the existing contacts that carry it.
		/// </summary>
		public Hashtable ForeignKeys {
			get { return foreignKeys; }
		}

		/// <summary>
		/// The existing contacts as given, in their original order.
		/// </summary>
		public ArrayList Contacts {
			get { return contacts; }
		}

		public void SetExistingContacts(ArrayList existingContacts) {
			contacts = existingContacts;
			existing = new Hashtable();
			foreignKeys = new Hashtable();
			foreach(IContact contact in existingContacts) {
				string last = (contact.LastName == null ? string.Empty : contact.LastName.Trim().ToLower());
				if(existing.ContainsKey(last) == false) {
					existing[last] = new ArrayList();
				}
				((ArrayList) existing[last]).Add(contact);

				if(contact.ForeignKey != null && contact.ForeignKey.Length > 0) {
					if(foreignKeys.ContainsKey(contact.ForeignKey) == false) {
						foreignKeys[contact.ForeignKey] = new ArrayList();
					}
					((ArrayList) foreignKeys[contact.ForeignKey]).Add(contact.PIMType);
				}
			}
		}
	}
}

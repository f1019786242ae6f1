// Stand-in for the ACT! SDK: Act.Framework.Contacts.ContactManager, the contacts of the logged-on database.
using System;
using Act.Shared.Collections;

namespace Act.Framework.Contacts
{
	public class ContactManager
	{
		private readonly ActFramework framework;

		internal ContactManager(ActFramework framework)
		{
			this.framework = framework;
		}

		public ContactList GetContacts(SortCriteria[] sortCriteria)
		{
			ContactList list;
			ActDatabase db = framework.Database;
			lock (db.Contacts) list = new ContactList(db.Contacts);
			if (sortCriteria != null)
				list.Sort(sortCriteria);
			return list;
		}

		public ContactList GetContactsByID(SortCriteria[] sortCriteria, params Guid[] contactIDs)
		{
			ContactList list = new ContactList();
			foreach (Contact contact in GetContacts(sortCriteria))
			{
				if (Array.IndexOf(contactIDs, contact.ID) >= 0)
					list.Add(contact);
			}
			return list;
		}

		/// <summary>
		/// The logged-on user's own contact record; null when the user has none.
		/// </summary>
		public Contact GetMyRecord()
		{
			ActDatabase db = framework.Database;
			lock (db.MyRecords)
			{
				Contact record;
				return db.MyRecords.TryGetValue(framework.CurrentUser, out record) ? record : null;
			}
		}

		public ContactFieldDescriptor GetContactFieldDescriptor(string name, bool isRealName)
		{
			return new ContactFieldDescriptor(name);
		}
	}
}

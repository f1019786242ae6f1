// Stand-in for the ACT! SDK: Act.Framework.Contacts.ContactList, a list of contacts.
using System.Collections.Generic;
using Act.Shared.Collections;

namespace Act.Framework.Contacts
{
	public class ContactList : List<Contact>
	{
		public ContactList()
		{
		}

		public ContactList(IEnumerable<Contact> contacts) : base(contacts)
		{
		}

		public void Sort(SortCriteria[] sortCriteria)
		{
			Sort(SortCriteria.Comparison<Contact>(sortCriteria));
		}
	}
}

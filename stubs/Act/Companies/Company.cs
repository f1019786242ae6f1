// Stand-in for the ACT! SDK: Act.Framework.Companies.Company, a company record and the contacts it holds.
using System.Collections.Generic;
using Act.Framework.Contacts;
using Act.Framework.MutableEntities;
using Act.Shared.Collections;

namespace Act.Framework.Companies
{
	public class Company : MutableEntity
	{
		/// <summary>
		/// The company's contacts, its linked contacts (fields kept in step) and its static members.
		/// </summary>
		public readonly List<Contact> Contacts = new List<Contact>();
		public readonly List<Contact> LinkedContacts = new List<Contact>();
		public readonly List<Contact> StaticContacts = new List<Contact>();

		public string Name
		{
			get { return Fields["TBL_COMPANY.NAME"] as string; }
			set { Fields["TBL_COMPANY.NAME"] = value; }
		}

		public ContactList GetContacts(SortCriteria[] sortCriteria)
		{
			return Sorted(Contacts, sortCriteria);
		}

		public ContactList GetLinkedContacts(SortCriteria[] sortCriteria)
		{
			return Sorted(LinkedContacts, sortCriteria);
		}

		public ContactList GetStaticContacts(SortCriteria[] sortCriteria)
		{
			return Sorted(StaticContacts, sortCriteria);
		}

		private static ContactList Sorted(List<Contact> contacts, SortCriteria[] sortCriteria)
		{
			ContactList list;
			lock (contacts) list = new ContactList(contacts);
			if (sortCriteria != null)
				list.Sort(sortCriteria);
			return list;
		}
	}
}

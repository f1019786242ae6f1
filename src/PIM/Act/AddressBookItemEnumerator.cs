/*
 * Walks an Act database's contacts first and then its companies, turning each raw Act object into
 * an address book item through the service only when it is reached. Both arrays are fetched once
 * in the constructor, so Reset replays the same snapshot rather than re-reading Act. Companies for
 * which HasContacts returns true are passed over, and enumeration ends at the first point where no
 * further item can be built.
 */
using System;
using System.Collections;

namespace SyriFen.PIM.Act
{
	class AddressBookItemEnumerator : IEnumerator
	{
		private readonly IFolder parent;
		private IItem currentItem;
		private readonly object[] contacts;
		private int contactIndex;
		private readonly int contactCount;
		private readonly object[] companies;
		private int companyIndex;
		private readonly int companyCount;
		private readonly object framework;
		private readonly IActServiceProvider service;

		public AddressBookItemEnumerator(IFolder parent, object frmwk, IActServiceProvider svc)
		{
			service = svc;
			this.parent = parent;
			framework =  frmwk;
			contacts = service.GetContacts(frmwk);
			contactCount = contacts.Length;
			contactIndex = -1;
			companies = service.GetCompanies(frmwk);
			companyCount = companies.Length;
			companyIndex = -1;
		}

		public void Reset()
		{
			contactIndex = -1;
			companyIndex = -1;
			currentItem = null;
		}

		/// <summary>
		/// Throws before the first MoveNext and after MoveNext has returned false, because
		/// currentItem is null at those points.
		/// </summary>
		public object Current
		{
            get
            {
                if(currentItem != null)
                {
                    return currentItem;
                }
                throw new InvalidOperationException();
            }
		}

		public bool MoveNext()
		{
			currentItem = GetNextItem();
			return !(currentItem == null);
		}

		/// <summary>
		/// Indexes start at -1 so the first call moves to element 0; contacts are exhausted before
		/// any company is considered.
		/// </summary>
		private IItem GetNextItem()
		{
			if(contactIndex < (contactCount-1))
			{
				contactIndex++;
				object item = contacts[contactIndex];
				return service.CreateAddressBookItem(parent, item, framework);
			}
			if(companyIndex < (companyCount-1))
			{
				object company = GetNextCompany();
				if(company != null)
				{
					return service.CreateAddressBookItem(parent, company, framework);
				}
			}
			return null;
		}

		/// <summary>
		/// Advances past companies for which HasContacts is true and returns the first one where it
		/// is false. For example, with companies A (has contacts) and B (none) and companyIndex -1,
		/// A is skipped and B is returned with companyIndex 1. If every remaining company has
		/// contacts, companyIndex ends at companyCount and null is returned, which ends
		/// enumeration.
		/// </summary>
		private object GetNextCompany()
		{
			companyIndex++;
			bool has_contacts = false;
			object company = companies[companyIndex];
			
			while(companyIndex < companyCount && !has_contacts)
			{
				company = companies[companyIndex];
				if(!service.HasContacts(company))
				{
					has_contacts = true;
				}
				else
				{
					companyIndex++;
				}
			}
			if(!has_contacts)
			{
				return null;
			}
			return company;
		}
	}
}

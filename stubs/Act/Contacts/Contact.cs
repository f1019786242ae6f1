// Stand-in for the ACT! SDK: Act.Framework.Contacts.Contact, a contact record.
using Act.Framework.MutableEntities;

namespace Act.Framework.Contacts
{
	public class Contact : MutableEntity
	{
		public Contact()
		{
		}

		internal Contact(System.Guid id) : base(id)
		{
		}

		public string FirstName
		{
			get { return Fields["TBL_CONTACT.FIRSTNAME"] as string; }
			set { Fields["TBL_CONTACT.FIRSTNAME"] = value; }
		}

		public string LastName
		{
			get { return Fields["TBL_CONTACT.LASTNAME"] as string; }
			set { Fields["TBL_CONTACT.LASTNAME"] = value; }
		}

		public string Company
		{
			get { return Fields["TBL_CONTACT.COMPANYNAME"] as string; }
			set { Fields["TBL_CONTACT.COMPANYNAME"] = value; }
		}

		public string FullName
		{
			get { return ((FirstName ?? string.Empty) + " " + (LastName ?? string.Empty)).Trim(); }
		}
	}
}

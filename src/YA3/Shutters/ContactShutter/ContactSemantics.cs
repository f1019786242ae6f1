/*
 * Classifies a contact once, at construction, from its type and foreign key; the read-only
 * properties only report those stored flags.
 */
using System;

using SyriFen.Contacts;

namespace SyriFen.YA3.Shutters.ContactShutter
{
	public class ContactSemantics
	{
		private readonly bool isPersonal;
		private readonly bool isImported;
		private readonly bool isSynchronized;

		public ContactSemantics() : 
			this(ContactType.Personal, String.Empty)
		{
		}

		public ContactSemantics(IContact contact) : 
			this(contact.ContactType, contact.ForeignKey)
		{
		}

		public ContactSemantics(ContactType contactType, string foreignKey)
		{
			this.isPersonal = (contactType == ContactType.Personal);
			this.isImported = (contactType == ContactType.PIM);
			// Only PIM contacts with a non-empty foreign key count as synchronized, so a Personal
			// contact with a key is not, and a PIM foreignKey must be non-null here.
			this.isSynchronized = this.isImported ? 
				foreignKey.Length > 0 : 
				false;
		}

		public bool IsPersonal
		{
			get { return this.isPersonal; }
		}

		public bool IsImported
		{
			get { return this.isImported; }
		}

		public bool IsSynchronized
		{
			get { return this.isSynchronized; }
		}

		/// <summary>
		/// Name and company are fixed exactly when the contact is synchronized.
		/// </summary>
		public bool IsNameFixed
		{
			get { return this.isSynchronized; }
		}

		public bool IsCompanyFixed
		{
			get { return this.isSynchronized; }
		}
	}
}

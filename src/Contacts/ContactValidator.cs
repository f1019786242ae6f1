/*
 * Static guard checks that throw ArgumentNullException or ArgumentException when a contact is
 * null, has no name, or has an ID outside the range an operation needs. Each array overload passes
 * its elements in order to the single-contact overload, so the first bad element stops the loop
 * and an empty array passes.
 */
using System;

namespace SyriFen.Contacts
{
	/// <summary>
	/// Provides various contact validation checks
	/// </summary>
	public class ContactValidator
	{
		/// <summary>
		/// Private, so the class is used only through its static members.
		/// </summary>
		private ContactValidator()
		{
		}

		public static void ValidateContactFields(IContact contact)
		{
			if( contact == null )
				throw new ArgumentNullException("contact", "Cannot be null");

			// must have a name
			if( contact.LastName.Length + contact.FirstName.Length + contact.MiddleName.Length == 0
				&& contact.CompanyName == string.Empty )
			{
				// A contact with only FirstName "Ann" passes; it fails only when all three name
				// parts and CompanyName are empty.
				throw new ArgumentException("LastName, CompanyName");
			}
		}
		public static void ValidateContactFields(IContact[] contacts)
		{
			if( contacts == null )
				throw new ArgumentNullException("contacts", "Cannot be null");

			foreach( IContact contact in contacts )
			{
				ValidateContactFields(contact);
			}
		}

		public static void ValidateContactIDForCreation(IContact contact)
		{
			if( contact == null )
				throw new ArgumentNullException("contact", "Cannot be null");

			// New contacts must carry a negative ID. An ID of 0 is rejected here and also by
			// ValidateContactID, so it is valid for neither.
			if( contact.ID >= 0 )
				throw new ArgumentException("The contact's ID must be less than 0", "contact");
		}
		public static void ValidateContactIDForCreation(IContact[] contacts)
		{
			if( contacts == null )
				throw new ArgumentNullException("contacts", "Cannot be null");
					
			foreach( IContact contact in contacts )
			{
				ValidateContactIDForCreation(contact);
			}
		}

		public static void ValidateContactID(IContact contact)
		{
			if( contact == null )
				throw new ArgumentNullException("contact", "Cannot be null");

			// Existing contacts need a positive ID: 7 passes, while 0 and -1 throw.
			if( contact.ID <= 0 )
				throw new ArgumentException("The contact's ID can not be less than or equal to 0", "contact");
		}
		public static void ValidateContactID(IContact[] contacts)
		{
			if( contacts == null )
				throw new ArgumentNullException("contacts", "Cannot be null");
			
			foreach( IContact contact in contacts )
			{
				ValidateContactID(contact);
			}
		}
	}
}

/*
 * Declares a delegate that turns an IContact into a display string, and numbers the contact fields
 * a contact search can be set to match against.
 */
using SyriFen.Contacts;
using System.Windows.Forms;

namespace SyriFen.Search.KMSearch
{
using SyriFen.Contacts;
using System.Windows.Forms;

	public delegate string KMToDisplayNameDelegate(SyriFen.Contacts.IContact c);
	public enum ContactSearchableFields : uint
	{
		FirstName = 0,
		LastName = 1,
		FirstNameLastName = 2,
		LastNameFirstName = 3,
		CompanyName = 4,
		PhoneNumber = 5,
		EmailAddress = 6,
		PersonalEmailAddress = 7,
		PersonalPhoneNumber = 8,
		MSNID = 9
	}

}

/*
 * Declares what a contact source offers: initialization, iteration, lookup by ID and showing a
 * contact.
 */
using SyriFen.Contacts;

namespace SyriFen.Search.PIMSearch
{
	using SyriFen.Contacts;

	public interface IContactDataSource
	{
		PIMContact GetNextContact();
		PIMContact GetContactByID(string id);
		bool Init();
		bool ShowContact(string Id);
	}

}

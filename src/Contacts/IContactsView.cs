namespace SyriFen.Contacts
{
	/// <summary>
	/// A set of contacts, readable as an array, through a cursor, or as a count.
	/// </summary>
	public interface IContactsView
	{
		IContact[]      GetContacts();
		IContactsCursor GetCursor();
		long            GetLength();
	}
}

using SyriFen.Contacts;

namespace SyriFen.PIM
{
	/// <summary>
	/// A contact held by a PIM: an item of its address book that also reads as an IContact.
	/// Its contact fields are read-only; the setters throw NotSupportedException.
	/// </summary>
	public interface IAddressBookItem : IItem, IContact
	{
	}
}

/*
 * Numbers the contact fields that can take precedence when ordering contacts.
 */
namespace SyriFen.Search.PIMSearch
{
	public enum PIMContactsSortingPrecedence : uint
	{
		Email = 0,
		FirstName = 1,
		LastName = 2,
		MiddleName = 3,
		PhoneNumber = 4
	}
}

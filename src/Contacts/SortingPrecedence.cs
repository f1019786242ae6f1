namespace SyriFen.Contacts
{
	/// <summary>
	/// Used in ContactFilter to enable the requester to specify a 
	/// more complex sort order than just on a property of a contact.
	/// </summary>
	public enum SortingPrecedence
	{
		/// <summary>
		/// Only sorting by last name is defined.
		/// </summary>
		LastName,
	}
}

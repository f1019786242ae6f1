namespace SyriFen.Contacts
{
	/// <summary>
	/// Helper interface for getting filtered Contact lists from the contact manager.
	/// </summary>
	public interface IContactFilter
	{
		IContact Contact
		{ get; set; }
		IGroup Group
		{ get; set; }
		bool Ascending
		{ get; set; }
		SortingPrecedence[] PrecedenceRules
		{ get; set; }
	}
}

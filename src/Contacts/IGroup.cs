/*
 * A named contact group with a type, a numeric ID and an owning account.
 */
namespace SyriFen.Contacts
{
	public interface IGroup
	{
		string Name	{set;get;}
		GroupType GroupType	 {set;get;}
		int ID {get; set;}
        int AccountId { get; set; }
	}
}

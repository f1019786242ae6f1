/*
 * An e-mail address with a label, a favorite flag and a contact type.
 */
namespace SyriFen.Contacts
{
	public interface IEmail
	{
		string Email			 {set;get;}
		string Label			 {set;get;}
		bool Favorite			 {set;get;}
		ContactType ContactType  {set;get;}
	}
}

/*
 * One phone number of a contact, with a label, favorite flag, type, account codes, parsed detail
 * and a dial type.
 */
namespace SyriFen.Contacts
{
	public interface IPhone
	{
		string Label			{set;get;}
		string Number			{set;get;}
		bool Favorite			{set;get;}
		ContactType ContactType {set;get;}
		IAccountCode[] AccountCodes {set;get;}
		IPhoneDetail Detail {set;get;}
		DialType DialType {set;get;}
    }
}

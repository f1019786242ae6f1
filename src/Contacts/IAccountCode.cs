/*
 * A labelled account code number, held in a phone entry's AccountCodes array.
 */
namespace SyriFen.Contacts
{
	public interface IAccountCode
	{
		string Label	 {set;get;}
		string Number	 {set;get;}
	}
}

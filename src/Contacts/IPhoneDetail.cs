/*
 * Extra parts of a phone number: context, extension kind, extension and a hashtable of parameters.
 */
using System.Collections;

namespace SyriFen.Contacts
{
	public interface IPhoneDetail
	{
		string PhoneContext {set;get;}
		ExtensionType ExtType  {set;get;}
		string Extension	 {set;get;}
		Hashtable Parameters  {set;get;}
	}
}

/*
 * A contact record holding names, address, company and foreign key. It also holds arrays of
 * phones, e-mails and presence logins, with a default phone and a default e-mail chosen from these
 * lists. ContactChanged notifies listeners.
 */
using System.Xml.Serialization;

namespace SyriFen.Contacts
{
	public interface IContact
	{
		void SetDefaultMessenger(IPresenceContact presenceContact);
        /// <summary>
        /// The getter picks a messenger by provider, while the setter takes only the presence
        /// contact, which carries its own PresenceProvider.
        /// </summary>
        IPresenceContact GetDefaultMessenger(PresenceProvider presenceProvider);
        
		int ID{get; set;}
		PIMType PIMType{get; set;}
		ContactType ContactType{get; set;}
		string FirstName{get; set;}
		string LastName{get; set;}
		string MiddleName{get; set;}
		string Address{get; set;}
		string ForeignKey{get; set;}
        string CompanyName { get; set; }
		IPhone[] Phones{get; set;}
		IEmail[] Emails{get; set;}
		IPresenceContact[] Messengers{get; set;}
		/// <summary>
		/// This is kept apart from Phones, and nothing in the interface forces it to be one of that
		/// array's entries.
		/// </summary>
		IPhone DefaultPhone{get; set;}
		IEmail DefaultEmail{get; set;}
		int AccountId{get; set;}
		bool Friend{get; set;}
		string PictureURL{get; set;}
        event ContactChangedEventHandler ContactChanged;
	}
}

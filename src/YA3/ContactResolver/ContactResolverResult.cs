/*
 * Carries one resolved contact as a number, a name and a presence contact, all fixed at
 * construction and exposed read-only.
 */
namespace SyriFen.YA3.ContactResolver
{
    public class ContactResolverResult
    {
        /// <summary>
        /// Readonly fields keep a result unchanged after it is constructed.
        /// </summary>
        readonly string number;
        readonly string name;
        readonly SyriFen.Contacts.IPresenceContact messengerContact;

        /// <summary>
        /// Values are stored as given, with no checks, so any of them may be null.
        /// </summary>
        public ContactResolverResult(string number, string name, SyriFen.Contacts.IPresenceContact messengerContact)
        {
            this.number = number;
            this.name = name;
            this.messengerContact = messengerContact;
        }

        public string Number
        {
            get
            {
                return this.number;
            }
        }

        public string Name
        {
            get
            {
                return this.name;
            }
        }

        public SyriFen.Contacts.IPresenceContact MessengerContact
        {
            get
            {
                return this.messengerContact;
            }
        }

    }
}

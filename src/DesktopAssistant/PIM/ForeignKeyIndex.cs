using SyriFen.Contacts;
using SyriFen.Framework;
using System.Collections.Generic;

namespace SyriFen.DesktopAssistant.PIM
{
	/// <summary>
	/// This class encapsulates the association of Foreign Keys (from Integration) with contact ID's (from PIM).
	/// It assumes unique foreign keys.
	/// </summary>
	public class ForeignKeyIndex : SideIndex
	{
		private readonly IContactManager contactManager;

        /// <summary>
        /// Created and updated contacts are reread. DestroyContact clears their keys, so a
        /// destroyed contact cannot be found by foreign key.
        /// </summary>
        private void OnChanged(object sender, PIMChangedEventArgs args)
        {
            switch (args.Operation)
            {
                case Operation.CreateContact:
                case Operation.UpdateContact:
                    IContact[] contacts = contactManager.GetContactsByIdsFromMem(args.IDs);
                    UpdateIndex(contacts);
                    break;
                case Operation.DestroyContact:
                    ClearIndex(args.IDs);
                    break;

                default:
                    break;
            }
        }

        private void UpdateIndex(IEnumerable<IContact> contacts)
        {
            foreach (IContact contact in contacts)
            {
                // An empty foreign key removes the contact's entry instead of indexing an empty
                // string.
                if (contact.ForeignKey.Length > 0)
                    Update(contact.ID, contact.ForeignKey);
                else
                    Update(contact.ID, null);
            }
        }

        private void ClearIndex(IEnumerable<int> idList)
        {
            foreach (int id in idList)
            {
                Update(id, null);
            }
        }


        public IContact RetrieveContact(string fk)
        {
            object o = Retrieve(fk);
            if (o != null)
            {
                // This class only stores contact IDs, which are ints, so the cast holds for
                // entries it added.
                int[] idArray = { (int)o };
                IContact[] contacts = contactManager.GetContactsByIdsFromMem(idArray);
                if (contacts.Length > 0)
                    return contacts[0];
            }

            return null;
        }

        public ForeignKeyIndex()
		{
			// Subscribes before the full load so that no change event is missed between the load
			// and the subscription.
			contactManager = (IContactManager)App.ServiceRegistry.Lookup("SyriFen.Contacts.ContactsService");
			contactManager.PIMChanged +=new PIMChangedEventHandler(OnChanged);
            UpdateIndex(contactManager.GetContacts(null));
        }
    }
}

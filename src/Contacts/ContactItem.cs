/*
 * Wraps a single contact as a leaf entry of the contact manager tree, tagged with the Contact item
 * type. Reading or writing its child collection throws ApplicationException.
 */
using System;

namespace SyriFen.Contacts
{
	[Serializable]
	public class ContactItem:ContactManagerItem
	{
		private IContact contact = new Contact();
		public IContact Contact{ get{ return contact; } set{ contact=value; } }
		public override SyriFen.Contacts.ContactManagerItemCollection ContactManagerItems
		{
			get{ throw new ApplicationException("Type "+GetType().FullName+" does not support having a ContactManagerItemCollection."); }
			set{ throw new ApplicationException("Type "+GetType().FullName+" does not support having a ContactManagerItemCollection."); }
		}
		public ContactItem(IContact contact):base(ContactManagerItemType.Contact)
		{ this.contact = contact; }
		public ContactItem():base(ContactManagerItemType.Contact)
		{ contact = new Contact(); }
	}
}

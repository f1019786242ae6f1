/*
 * Base node of the contact manager tree: each item has a type, Group or Contact, and a collection
 * of child items. Group items built with the type constructor get a collection using
 * ContactManagerComparer. That comparer returns 0 for two contact items or two group items with
 * equal IDs and -1 in every other case, so it signals matches but gives no ordering.
 */
using System;
using System.Collections;

namespace SyriFen.Contacts
{
	[Serializable]
	public class ContactManagerItem
	{
		public enum ContactManagerItemType
		{
			Group, 
			Contact};
		private ContactManagerItemCollection contactServiceItem = new ContactManagerItemCollection();
		internal ContactManagerItemType itemType = ContactManagerItemType.Contact;

		public ContactManagerItem()
		{
			itemType = ContactManagerItemType.Contact;
		}
		/// <summary>
		/// This constructor leaves itemType at its field default, Contact, even though it is given
		/// a child collection.
		/// </summary>
		public ContactManagerItem(ContactManagerItemCollection contactServiceItems)
		{ contactServiceItem=contactServiceItems; }
		public ContactManagerItem(ContactManagerItemType itemType)
		{
			this.itemType = itemType;
			if (this.itemType == ContactManagerItemType.Group)
			{
				ContactManagerItems = new ContactManagerItemCollection(new ContactManagerComparer());
			}
		}

		public ContactManagerItemType ItemType{ get{ return itemType; } }
		public virtual ContactManagerItemCollection ContactManagerItems
		{ get{ return contactServiceItem; } set{ contactServiceItem = value; } }

		[Serializable]
		private class ContactManagerComparer:IComparer
		{
			public int Compare(object x, object y)
			{
				if (x is ContactItem && y is ContactItem)
				{
					ContactItem xItem = x as ContactItem;
					ContactItem yItem = y as ContactItem;
					if (xItem.Contact.ID == yItem.Contact.ID)
					{
						return 0;
					}
					return -1;
				}
				else if (x is GroupItem && y is GroupItem)
				{
					GroupItem xItem = x as GroupItem;
					GroupItem yItem = y as GroupItem;
					if (xItem.Group.ID == yItem.Group.ID)
					{
						return 0;
					}
					return -1;
				}
				else
				{
					return -1;
				}
			}
		}
	}
}

/*
 * Holds the criteria for filtering and sorting contacts: a template contact, a group, a sort
 * direction and an ordered array of sorting precedence rules. The constructor gives each field a
 * value, and the Contact and Group setters reject null. Clone copies the contact and group through
 * ICloneable and copies the rules array.
 */
using System;

namespace SyriFen.Contacts
{
	public class ContactFilter:IContactFilter, ICloneable
	{
		private IContact contact;
		private IGroup group;
		private bool ascending;
		private SortingPrecedence[] precedenceRules;

		public ContactFilter()
		{
			contact = new Contact();
			group = new Group();
			ascending = true;
			precedenceRules = new SortingPrecedence[1];
		}
		IContact IContactFilter.Contact
		{
			get{ return contact;	}
			set
			{	
				if (value == null)
					throw new ArgumentNullException("Contact", "Contact cannot be set to null");
				contact = value;
			}
		}
		IGroup IContactFilter.Group
		{
			get{ return group; }
			set
			{
				if (value == null)
					throw new ArgumentNullException("Group", "Group cannot be set to null");
				group = value;
			}
		}
		bool IContactFilter.Ascending
		{
			get{ return ascending; }
			set{ ascending = value; }
		}
		SortingPrecedence[] IContactFilter.PrecedenceRules
		{
			// The getter returns a shallow copy, so a caller that reorders the result does not
			// change the filter.
			get{ return (SortingPrecedence[])precedenceRules.Clone(); }
			set
			{
				if (precedenceRules == null)
					throw new ArgumentNullException("precedenceRules", "The precedenceRules cannot be null");
				precedenceRules = value;
			}
		}
		object ICloneable.Clone()
		{
			ContactFilter clone = new ContactFilter();
			ICloneable clonable = contact as ICloneable;
			clone.contact = clonable.Clone() as IContact;
			clonable = group as ICloneable;
			clone.group = clonable.Clone() as IGroup;
			clone.ascending = ascending;
			clone.precedenceRules = precedenceRules.Clone() as SortingPrecedence[];
			return clone;
		}

	}
}

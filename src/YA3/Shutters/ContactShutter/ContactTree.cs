using System;
using System.Collections;
using SyriFen.Contacts;
using SyriFen.Controls;
using SyriFen.Controls.ListViewControl;
using SyriFen.Library;
using SyriFen.YA3.Services;

namespace SyriFen.YA3.Shutters.ContactShutter
{
	/// <summary>
	/// Maintains all the Contacts and Groups in the ContactShutter.
	/// Can be thought of as a Model.
	/// </summary>
	public class ContactTree : ListViewTree
	{
		public ContactTree(IGroup rootGroup) : base(new ContactTreeGroupItem(null, rootGroup))
		{

		}

		/// <summary>
		/// Determines was the highest number possible is for a new group name
		/// </summary>
		private int GetHighestNewGroupNumber(ListViewTreeBranch group, int highestSoFar)
		{
			string newGroupString = LocalizationHelper.LoadString("newgroup", ResourceHelper.GetResourceManager());

			ContactTreeGroupItem childBranch = group.firstChildBranch as ContactTreeGroupItem;

			while(childBranch != null)
			{
				// -1 means the name carries no usable number and never raises the maximum.
				int currentGroupNumber = -1;
					
				// The bare "new group" text counts as number 0, so the next suggestion gets a
				// suffix.
				if(childBranch.pimGroup.Name == newGroupString) 
					currentGroupNumber = 0;

				// Any name ending in a number counts, not only "new group" names; "Team 7" gives
				// 7.
				string[] groupNameParts = childBranch.pimGroup.Name.Split(' ');
				try
				{
					// A parse failure keeps the earlier value, so a bare "new group" stays 0.
					currentGroupNumber = int.Parse(groupNameParts[groupNameParts.Length - 1]);
				}
				catch {}

				if(currentGroupNumber > highestSoFar)
				{
					highestSoFar = currentGroupNumber;
				}

				// Recursive call to get all the subgroups
				highestSoFar = GetHighestNewGroupNumber(childBranch, highestSoFar);

				childBranch = childBranch.nextPeerBranch as ContactTreeGroupItem;
			}

			return highestSoFar;
		}

		/// <summary>
		/// Gets the group name that should show up for a new group
		/// </summary>
		public string GetNewGroupName()
		{
			// Starting from -1, an empty tree gives 0, which means the plain name without a
			// number.
			int number = GetHighestNewGroupNumber(rootBranchNode as ContactTreeGroupItem, -1) + 1;

			// With groups "New group" and "New group 2" the maximum is 2, so "New group 3" is
			// suggested.
			if(number == 0)
			{				
				return LocalizationHelper.LoadString("newgroup", ResourceHelper.GetResourceManager());
			}
			else
			{
				return LocalizationHelper.LoadString("newgroup", ResourceHelper.GetResourceManager()) + " " + number.ToString();
			}
		}

		/// <summary>
		/// Finds contact item with the same ID as the contact specified.
		/// </summary>
		/// <param name="contact">Contact to search for</param>
		/// <returns>ContactTreeContactItem with ids match, otherwise null</returns>
		public ContactTreeContactItem FindContact(IContact contact)
		{
			if(contact == null)
				return null;

			// Matches by contact ID, so any contact object with the same ID finds the same leaf.
			return FindLeaf(contact.ID) as ContactTreeContactItem;
		}	
		
		/// <summary>
		/// Finds group with the same ID as the contact specified.
		/// </summary>
		/// <param name="id">ID of group to search for</param>
		/// <returns>ContactTreeGroupItem with ids match, otherwise null</returns>
		public ContactTreeGroupItem FindGroup(int id)
		{
			return this.FindBranch(id) as ContactTreeGroupItem;
		}

	}


	/// <summary>
	/// ContactTreeLeaf, contact item for ContactTree.
	/// </summary>
	public class ContactTreeContactItem : ListViewTreeLeaf
	{
		public IContact pimContact;

		// had to make this public since the menu items were added in the wrong
		// conditional order as the context menu was appended to the tree contextmenu

		#region Private&Protected Members

		public bool CanChatToThisContact;
		public bool CanMsnChatToThisContact;
		public bool CanLcsChatToThisContact;

		#endregion

		#region Constructors

		/// <summary>
		/// Contact Item constructor.
		/// </summary>
		/// <param name="parent">Parent branch of this leaf</param>
		/// <param name="pimContact">PIM contact item corresponding to leaf</param>
		///
		public ContactTreeContactItem(ContactTreeGroupItem parent, IContact pimContact)
			: base(parent)
		{
			// The leaf ID is the contact ID, which is what FindContact searches on.
			ID = pimContact.ID;
			this.pimContact = pimContact;
		}
		#endregion
	}


	/// <summary>
	/// ContactTreeBranch, group item for ContactTree
	/// </summary>
	public class ContactTreeGroupItem : ListViewTreeBranch
	{
		#region Private Properties

		public IGroup pimGroup;

		// sorts the leafs in this branch

		protected class ContactComparator : IComparer
		{
			public int Compare( object a, object b )
			{
				// Both sides are cast to Contact; a list item that is not a Contact reaches
				// DisplayName as null.
				string aDisplayName = ContactDisplayService.DisplayName(a as Contact);
				string bDisplayName = ContactDisplayService.DisplayName(b as Contact);

				return aDisplayName.CompareTo(bDisplayName);
			}
		}

		private static ContactsService pimService;
		protected static AppSettingsService appSettingsService;
		private static ContactDisplaySettingsService ContactDisplayService;
		public GroupMenuItem GroupMenuItem;

		/// <summary>
		/// For some reason the listview's child branch must contain something and
		/// the contextmenu assigned to the child branch sill be displayed after
		/// all other contexts have been destroyed
		/// </summary>
		public MenuFormMenuItem SubItemArrowItem;

		#endregion

		#region Constructors

		/// <summary>
		/// ContactTreeBranch constructor
		/// </summary>
		/// <param name="parent">The parent branch of this branch</param>
		/// <param name="pimGroup">PIM group corresppending to this branch</param>
		public ContactTreeGroupItem(ListViewTreeBranch parent, IGroup pimGroup) : base(parent)
		{
			// The branch ID is the group ID, which FindGroup searches on.
			ID = pimGroup.ID;
			this.pimGroup = pimGroup;
			this.GroupMenuItem = new GroupMenuItem(this);
			this.SubItemArrowItem = new MenuFormMenuItem(""); // since we've disabled the childbranch because of a framework bug
			// The services are static and looked up by the first instance; every later branch
			// reuses them.
			if (pimService == null)
			{
				pimService = (ContactsService)SyriFen.Framework.App.ServiceRegistry.Lookup(typeof(ContactsService).FullName);
				if (pimService == null)
				{
					// Without the contacts service no leaves or child branches can be built, so
					// construction fails early.
					throw new System.ApplicationException("Could not find ContactsService.");
				}
			}

			if (appSettingsService == null)
			{
				appSettingsService = (AppSettingsService) SyriFen.Framework.App.ServiceRegistry.Lookup(typeof(AppSettingsService).FullName);
			}

			if (ContactDisplayService == null)
			{
				ContactDisplayService = (ContactDisplaySettingsService)SyriFen.Framework.App.ServiceRegistry.Lookup(typeof(ContactDisplaySettingsService).FullName);
				if (ContactDisplayService == null)
				{
					throw new ApplicationException("Lookup of ContactDisplaySettingService failed");
				}
			}
		}

		#endregion

		#region Implementation

		/// <summary>
		/// Returns the leaves of this branch
		/// </summary>
		/// <returns></returns>
		protected override System.Collections.ArrayList GetLeaves()
		{
			ArrayList contacts = pimService.GetContactsInGroup(pimGroup);

			// leafCount is set before the empty check, so an empty group reports zero.
			this.leafCount = contacts.Count;

			if(contacts.Count == 0)
			{
				return new ArrayList(0);
			}
			// Leaves are created in display-name order, so the tree shows contacts sorted by name.
			contacts.Sort(new ContactComparator());

			ArrayList leaves = new ArrayList(contacts.Count);
			for(int j = 0; j < contacts.Count; j++)
			{
				leaves.Add(new ContactTreeContactItem(this, contacts[j] as IContact));
			}
			
			return leaves;
		
		}

		/// <summary>
		/// Returns an ArrayList of the child branches
		/// </summary>
		/// <returns></returns>
		protected override System.Collections.ArrayList GetChildBranches()
		{
			IGroup[] grps = pimService.GetGroups(pimGroup);
            			
			if(grps.Length == 0)
			{
				return new ArrayList(0);
			}
			ArrayList branches = new ArrayList(grps.Length);
			for(int i = 0; i < grps.Length; i++)
			{
				// Each child builds its own menu item and, when asked, its own children, so the
				// tree is built recursively.
				branches.Add(new ContactTreeGroupItem(this, grps[i]));
			}
			return branches;
		}
		#endregion
	}


}

using System;
using System.Collections;
using System.Windows.Forms;
using SyriFen.Contacts;
using SyriFen.Controls;
using SyriFen.Controls.ListViewControl;
using SyriFen.Framework;
using static SyriFen.Framework.App;
using SyriFen.Library;
using SyriFen.Presence;

namespace SyriFen.YA3.Shutters.ContactShutter
{
	/// <summary>
	///	Controller for the corporate contacts tab.
	/// </summary>
	public class CorporateListViewController : ContactListViewController, IDisposable
	{
		private bool disposed = false;

		#region Constructor
		public CorporateListViewController() : base()
		{
			// Sets this as a corporate sublist
			ViewType = ViewType.Corporate;
		}
		#endregion

		#region Overrides

		protected override ListViewTree CreateTreeRoot()
		{
			// Root for creating the tree
			return new ContactTree(RootGroupCorporate);
		}

		// Builds the tree for drawing the control
		private void BuildTree()
		{
			GetTree();

			// Every branch the tree counts is taken as a user-created group.
			NumberOfUserCreatedGroups = theTree.numberOfBranches;
		}

		protected override string GetNewGroupName()
		{
			ContactTree tree = theTree as ContactTree;

			// Returns an empty string when the tree is not a ContactTree.
			if(tree == null)
				return string.Empty;

			return tree.GetNewGroupName();
		}

		protected override void OnContactCreated(object sender, EventArgs args)
		{
			ContactInformationWindow contactForm = sender as ContactInformationWindow;
			if(contactForm != null && contactForm.EditMode)
			{
				// Only edits are saved; newly created contacts are not stored by this list.
				pimService.UpdateContact(contactForm.Contact);
			}
		}

		/// <summary>
		/// Copies a group to a group.
		/// The source group can be from any source(list or tree)
		/// but the destination group must be a pim group
		/// This won't be possible until corporate GAB really exists.
		/// </summary>
		/// <param name="group">The group to copy</param>
		/// <param name="destGroup">The group to copy it to</param>
		protected override void CopyGroupToGroup(IGroup group, IGroup destGroup)
		{
		}

		protected override void MoveGroupToGroup(IGroup sourceGroup, IGroup destGroup)
		{
		}
		#endregion

		#region Public Routines
		/// <summary>
		/// Redraws the list view control
		/// </summary>
		public override void InitializeView()
		{
			// Fix to B8466.  All mouse behavior is lost if InitializeView starts at non-zero TopRow
			TopRow = 0;

			ClearSelected();
			ClearFocused();
			// Selection and focus are cleared before rebuilding so none refer to rows of the old
			// tree.
			BuildTree();
		}

		/// <summary>
		/// Updates the control (called from ContactShutter while lock is held)
		/// </summary>
		public override void Update()
		{
			// The tree is rebuilt before the view is refreshed so the view draws the new rows.
			BuildTree();
			UpdateView();
			View.Control.Parent.Refresh();
		}

		/// <summary>
		/// Adds a group
		/// </summary>
		/// <param name="parent">parent group - null => root</param>
		public override void AddGroup(IGroup parent)
		{
		}

		public override void DeleteGroup(IGroup group)
		{
		}

		public override void DeleteContacts(Hashtable groupsToContacts)
		{
		}

		/// <summary>
		/// Copys contacts from the contactList to a group
		/// </summary>
		/// <param name="contacts">Contacts to copy</param>
		/// <param name="destPimGroup">Group destination</param>
		public override void CopyContactsToGroup(IContact[] contacts, IGroup destPimGroup)
		{			
			if(destPimGroup == null)
			{
				// A null destination means the personal root, not the corporate one.
				destPimGroup = RootGroupPersonal;
			}
			base.CopyContactsToGroup(contacts, destPimGroup);
		}

		public override void MoveContactsToGroup(Hashtable groupsToContacts, IGroup destGroup)
		{
		}
		#endregion

		#region Properties

		/// <summary>
		/// Total contacts in this list.
		/// </summary>
		public int TotalContacts 
		{
			get
			{
				return theTree.TotalLeaves;
			}
		}
		#endregion

		public void SetPersonalListController(PCLViewController controller)
		{
		}

		public void UpdateGroup(PCLRowItem row)
		{
		}

		public System.Collections.ArrayList CollapsedGroupIds 
		{
			get
			{
				return theTree.CollapsedBranchIds;
			}

			set
			{
				theTree.CollapsedBranchIds = value;
			}
		}


		public void AddContactToSelectedGroup(IContact contact)
		{
		}


		#region IDisposable Members

		override public void Dispose()
		{
			if(!disposed)
			{
				// The flag only marks the first call; base.Dispose runs on every call.
				disposed = true;
			}
			base.Dispose();
		}
		#endregion
	}
}

using System;
using System.Collections;

using SyriFen.Database;

namespace SyriFen.Contacts
{
	/// <summary>
	/// Generic interface for a contact database manager.  This is implemented by
	/// the ContactManager class to provide an API to the corporate
	/// directory.
	/// </summary>
	public partial interface IContactManager
	{
		#region Manager Control

		/// <summary>
		/// Configures and starts the database manager using the provided database
		/// settings.
		/// </summary>
		/// <param name="dbSettings">The DB settings to use to connect to the PIM database.</param>
		void SetDatabase( DbSettings dbSettings );

		/// <summary>
		/// Retrieves to current "last update" DateTime of the data. If the function 
		/// that changed the data also provide the same LastUpdate datetime, then there
		/// is no need to requery the data again. 
		/// </summary>
		DateTime LastUpdate { get; }

		/// <summary>
		/// Returns the current AccountID the ContactManager is using.
		/// </summary>
		int AccountId { get; set; }

		#endregion

		#region Get Operations

		/// <summary>
		/// Retrieves a list of all groups.
		/// </summary>
		ArrayList Groups { get; }

		/// <summary>
		/// Retrieves a list of all contacts in a specific group.
		/// </summary>
		/// <param name="group">
		/// The group containing the list of contacts, or <c>null</c> to specify the
		/// root group.
		/// </param>
		ArrayList GetContactsInGroup( IGroup group );

		/// <summary>
		/// Resolves a list of contact IDs into a list of contacts from already-
		/// cached data.
		/// </summary>
		/// <param name="ids">An array of <c>int</c> IDs for contacts.</param>
		/// <returns>
		/// An array of corresponding contacts.  Non-existent IDs are skipped.
		/// </returns>
		IContact[] GetContactsByIdsFromMem( int[] ids );

		/// <summary>
		/// Resolves a list of group IDs into a list of groups from already-
		/// cached data.
		/// </summary>
		/// <param name="ids">An array of <c>int</c> IDs for groups.</param>
		/// <returns>
		/// An array of corresponding groups.  Non-existent IDs are skipped.
		/// </returns>
		IGroup[] GetGroupsByIdsFromMem( int[] ids );

		/// <summary>
		/// Returns all Presence contacts of a given provider type.
		/// </summary>
		/// <param name="type">The PresenceProvider type.</param>
		IPresenceContact[] GetPresenceContactsByProviderTypeFromMem( PresenceProvider type );

		/// <summary>
		/// Retrieves a list of child groups for a given group.
		/// </summary>
		/// <param name="group">
		/// The parent group, or <c>null</c> to specify the root group.
		/// </param>
		IGroup[] GetGroups( IGroup group );

		/// <summary>
		/// Retrieves a list of contacts that match the given filter.
		/// </summary>
		/// <param name="filter">The filter used to narrow the search results.</param>
		IContact[] GetContacts( IContactFilter filter );

		/// <summary>
		/// Retrieves a list of contacts that contains favorite phone numbers.
		/// </summary>
		IContact[] GetFavoriteContacts();

		/// <summary>
		/// Retrieves a list of contacts that match the provided Messenger login name.
		/// </summary>
		/// <param name="name">The login name of the Messenger contact.</param>
		IContact[] GetContactsByMessengerLoginName( string name );

		/// <summary>
		/// Determines whether a contact is in the personal group.
		/// </summary>
		bool IsContactInPersonalGroup( IContact contact );
		
		#endregion

		#region Create Operations

		/// <summary>
		/// Creates a new contact in the database, but does not add the contact to any
		/// group.
		/// </summary>
		/// <param name="contact">The new contact.</param>
		void CreateContact( IContact contact );

		/// <summary>
		/// Creates a new contact in the database, and optionally adds the contact
		/// to a group.
		/// </summary>
		/// <param name="contact">The new contact.</param>
		/// <param name="parentGroup">
		/// The group where the new contact will be added, or <c>null</c> to specify
		/// the root group.
		/// </param>
		void CreateContact( IContact contact, IGroup parentGroup );

		/// <summary>
		/// Creates a new contact in the database, and optionally adds the contact
		/// to a group.
		/// </summary>
		/// <param name="contact">The new contact.</param>
		/// <param name="parentGroup">
		/// The group where the new contact will be added, or <c>null</c> to specify
		/// the root group.
		/// </param>
		/// <param name="opContext">The operational context of the create action.</param>
		void CreateContact( IContact contact, IGroup parentGroup, OperationContext opContext );

		/// <summary>
		/// Creates multiple new contacts in the database, but does not add these
		/// contacts to any group; each new contact with be added in the default
		/// list <c>CONTACTS</c>.
		/// </summary>
		/// <param name="contacts">The list of new contacts.</param>
		void CreateContacts( IContact[] contacts );

		/// <summary>
		/// Creates multiple new contacts in the database, and add them to a group.
		/// </summary>
		/// <param name="contacts">The list of new contacts.</param>
		/// <param name="parentGroup">
		/// The group where the new contact will be added, or <c>null</c> to specify
		/// the root group.
		/// </param>
		void CreateContacts( IContact[] contacts, IGroup parentGroup );

		/// <summary>
		/// Creates multiple new contacts in the database, and add them to a group.
		/// </summary>
		/// <param name="contacts">The list of new contacts.</param>
		/// <param name="parentGroup">
		/// The group where the new contact will be added, or <c>null</c> to specify
		/// the root group.
		/// </param>
		/// <param name="opContext">The operational context of the create action.</param>
		void CreateContacts( IContact[] contacts, IGroup parentGroup, OperationContext opContext );

		#endregion

		#region Update Operations

		/// <summary>
		/// Updates a contact in the database.
		/// </summary>
		/// <param name="contact">The contact to update.</param>
		void UpdateContact( IContact contact );

		/// <summary>
		/// Updates a contact in the database.
		/// </summary>
		/// <param name="contact">The contact to update.</param>
		void UpdateContact( IContact contact, OperationContext opContext );

		/// <summary>
		/// Updates a list of contacts in the database.
		/// </summary>
		/// <param name="contacts">The list of contacts to update.</param>
		void UpdateContacts( IContact[] contacts );

		/// <summary>
		/// Updates a list of contacts in the database.
		/// </summary>
		/// <param name="contacts">The list of contacts to update.</param>
		void UpdateContacts( IContact[] contacts, OperationContext opContext );
		
		#endregion

		#region Destroy Operations

		/// <summary>
		/// Removes all contact entries that is not member of any group.
		/// </summary>
		void DeleteContactsWithNoParents();

		/// <summary>
		/// Removes a contact from the database; the contact will no longer be found
		/// under any group.
		/// </summary>
		/// <param name="contact">The contact to remove.</param>
		void DestroyContact( IContact contact );

		/// <summary>
		/// Removes a list of contacts from the database; the contacts will no longer be
		/// found under any group.
		/// </summary>
		/// <param name="contacts">The list of contacts to remove.</param>
		void DestroyContacts( IContact[] contacts );

		/// <summary>
		/// Removes a list of contacts from the database; the contacts will no longer be
		/// found under any group.
		/// </summary>
		/// <param name="contacts">The list of contacts to remove.</param>
		/// <param name="opContext">The operational context of the destroy action.</param>
		void DestroyContacts( IContact[] contacts, OperationContext opContext );

		#endregion

		#region Group Membership Operations

		/// <summary>
		/// Adds an existing contact to a group, so that the contact will appear
		/// under the group.
		/// </summary>
		/// <param name="contact">The existing contact to add to the group.</param>
		/// <param name="group">
		/// The group where the contact will be added, or <c>null</c> to specify
		/// the root group.
		/// </param>
		void AddContactToGroup( IContact contact, IGroup group );

		/// <summary>
		/// Adds an existing contact to a group, so that the contact will appear
		/// under the group.
		/// </summary>
		/// <param name="contact">The existing contact to add to the group.</param>
		/// <param name="group">
		/// The group where the contact will be added, or <c>null</c> to specify
		/// the root group.
		/// </param>
		/// <param name="opContext">The operational context of the Add-to-group action.</param>
		void AddContactToGroup( IContact contact, IGroup group, OperationContext opContext );

		/// <summary>
		/// Adds a list of existing contacts to a group, so that the contacts will
		/// appear under the group.
		/// </summary>
		/// <param name="contacts">The list of existing contacts to add to the group.</param>
		/// <param name="group">
		/// The group where the contacts will be added, or <c>null</c> to specify
		/// the root group.
		/// </param>
		void AddContactsToGroup( IContact[] contacts, IGroup group );

		/// <summary>
		/// Adds a list of existing contacts to a group, so that the contacts will
		/// appear under the group.
		/// </summary>
		/// <param name="contacts">The list of existing contacts to add to the group.</param>
		/// <param name="group">
		/// The group where the contacts will be added, or <c>null</c> to specify
		/// the root group.
		/// </param>
		/// <param name="opContext">The operational context of the Add-to-group action.</param>
		void AddContactsToGroup( IContact[] contacts, IGroup group, OperationContext opContext );

		/// <summary>
		/// Moves a contact from a source group to a destination group.
		/// </summary>
		/// <param name="contact">The contact to move.</param>
		/// <param name="srcGroup">
		/// The source group, or <c>null</c> to specify the root group.
		/// </param>
		/// <param name="dstGroup">
		/// The destination group, or <c>null</c> to specify the root group.
		/// </param>
		void MoveContact( IContact contact, IGroup srcGroup, IGroup dstGroup );

		/// <summary>
		/// Moves a contact from a source group to a destination group.
		/// </summary>
		/// <param name="contact">The contact to move.</param>
		/// <param name="srcGroup">
		/// The source group, or <c>null</c> to specify the root group.
		/// </param>
		/// <param name="dstGroup">
		/// The destination group, or <c>null</c> to specify the root group.
		/// </param>
		/// <param name="opContext">The operational context of the Move-to-group action.</param>
		void MoveContact( IContact contact, IGroup srcGroup, IGroup dstGroup, OperationContext opContext );

		/// <summary>
		/// Moves a list of contacts from a source group to a destination group.
		/// </summary>
		/// <param name="contacts">The list of contacts to move.</param>
		/// <param name="srcGroup">
		/// The source group, or <c>null</c> to specify the root group.
		/// </param>
		/// <param name="dstGroup">
		/// The destination group, or <c>null</c> to specify the root group.
		/// </param>
		void MoveContacts( IContact[] contacts, IGroup srcGroup, IGroup dstGroup );

		/// <summary>
		/// Moves a list of contacts from a source group to a destination group.
		/// </summary>
		/// <param name="contacts">The list of contacts to move.</param>
		/// <param name="srcGroup">
		/// The source group, or <c>null</c> to specify the root group.
		/// </param>
		/// <param name="dstGroup">
		/// The destination group, or <c>null</c> to specify the root group.
		/// </param>
		/// <param name="opContext">The operational context of the Move-to-group action.</param>
		void MoveContacts( IContact[] contacts, IGroup srcGroup, IGroup dstGroup, OperationContext opContext );

		/// <summary>
		/// Removes a contact from a group; the contact will no longer be found under
		/// that group
		/// </summary>
		/// <param name="contact">The contact to remove from a group.</param>
		/// <param name="group">
		/// The group where the contact will be removed from, or <c>null</c> to specify
		/// the root group.
		/// </param>
		void RemoveContactFromGroup( IContact contact, IGroup group );

		/// <summary>
		/// Removes a contact from a group; the contact will no longer be found under
		/// that group
		/// </summary>
		/// <param name="contact">The contact to remove from a group.</param>
		/// <param name="group">
		/// The group where the contact will be removed from, or <c>null</c> to specify
		/// the root group.
		/// </param>
		/// <param name="opContext">The operational context of the Remove-from-group action.</param>
		void RemoveContactFromGroup( IContact contact, IGroup group, OperationContext opContext );

		/// <summary>
		/// Removes a list of contacts from a group; the contact will no longer be found
		/// under that group
		/// </summary>
		/// <param name="contacts">The list of contacts to remove from a group.</param>
		/// <param name="group">
		/// The group where the contact will be removed from, or <c>null</c> to specify
		/// the root group.
		/// </param>
		void RemoveContactsFromGroup( IContact[] contacts, IGroup group );

		/// <summary>
		/// Removes a list of contacts from a group; the contact will no longer be found
		/// under that group
		/// </summary>
		/// <param name="contacts">The list of contacts to remove from a group.</param>
		/// <param name="group">
		/// The group where the contact will be removed from, or <c>null</c> to specify
		/// the root group.
		/// </param>
		/// <param name="opContext">The operational context of the Remove-from-group action.</param>
		void RemoveContactsFromGroup( IContact[] contacts, IGroup group, OperationContext opContext );

		#endregion

		#region Create/Update/Move/Delete Group Operations

		/// <summary>
		/// Creates a new group and adds it under a specified parent group.
		/// </summary>
		/// <param name="group">The new group to create.</param>
		/// <param name="parentGroup">
		/// The parent group of the new group, or <c>null</c> to specify the root
		/// group.
		/// </param>
		/// <returns>
		/// The new group object which is permanently added to the database.
		/// </returns>
		IGroup CreateGroup( IGroup group, IGroup parentGroup );

		/// <summary>
		/// Creates a new group and adds it under a specified parent group.
		/// </summary>
		/// <param name="group">The new group to create.</param>
		/// <param name="parentGroup">
		/// The parent group of the new group, or <c>null</c> to specify the root
		/// group.
		/// </param>
		/// <param name="opContext">The operational context of the create action.</param>
		/// <returns>
		/// The new group object which is permanently added to the database.
		/// </returns>
		IGroup CreateGroup( IGroup group, IGroup parentGroup, OperationContext opContext );

		/// <summary>
		/// Updates an existing group.
		/// </summary>
		/// <param name="group">
		/// The updated group.  The <c>GroupId</c> of this group must be that of an
		/// existing group.
		/// </param>
		void UpdateGroup( IGroup group );

		/// <summary>
		/// Updates an existing group.
		/// </summary>
		/// <param name="group">
		/// The updated group.  The <c>GroupId</c> of this group must be that of an
		/// existing group.
		/// </param>
		/// <param name="opContext">The operational context of the update action.</param>
		void UpdateGroup( IGroup group, OperationContext opContext );

		/// <summary>
		/// Moves a group to another group.
		/// </summary>
		/// <param name="group">
		/// The group to move.  The <c>GroupId</c> of this group must be that of an
		/// existing group.
		/// </param>
		/// <param name="dstGroup">
		/// The new parent group of <c>group</c>, or <c>null</c> to specify the root
		/// group.
		/// </param>
		void MoveGroup( IGroup group, IGroup dstGroup );

		/// <summary>
		/// Moves a group to another group.
		/// </summary>
		/// <param name="group">
		/// The group to move.  The <c>GroupId</c> of this group must be that of an
		/// existing group.
		/// </param>
		/// <param name="dstGroup">
		/// The new parent group of <c>group</c>, or <c>null</c> to specify the root
		/// group.
		/// </param>
		/// <param name="opContext">The operational context of the move action.</param>
		void MoveGroup( IGroup group, IGroup dstGroup, OperationContext opContext );

		/// <summary>
		/// Removes a group; the group will no longer be found under any parent group.
		/// Nothing will happen if the group being removed does not exist.
		/// </summary>
		/// <param name="group">
		/// The group to remove.  The <c>GroupId</c> of this group must be that of an
		/// existing group.
		/// </param>
		void DestroyGroup( IGroup group );

		/// <summary>
		/// Removes a group; the group will no longer be found under any parent group.
		/// Nothing will happen if the group being removed does not exist.
		/// </summary>
		/// <param name="group">
		/// The group to remove.  The <c>GroupId</c> of this group must be that of an
		/// existing group.
		/// </param>
		/// <param name="opContext">The operational context of the destroy action.</param>
		void DestroyGroup( IGroup group, OperationContext opContext );

		/// <summary>
		/// Removes a list of groups; the groups will no longer be found under any
		/// parent group.
		/// </summary>
		/// <param name="groups">
		/// The list of groups to remove.  The <c>GroupId</c> of this group must be
		/// that of an existing group.
		/// </param>
		void DestroyGroups( IGroup[] groups );

		/// <summary>
		/// Removes a list of groups; the groups will no longer be found under any
		/// parent group.
		/// </summary>
		/// <param name="groups">
		/// The list of groups to remove.  The <c>GroupId</c> of this group must be
		/// that of an existing group.
		/// </param>
		/// <param name="opContext">The operational context of the destroy action.</param>
		void DestroyGroups( IGroup[] groups, OperationContext opContext );

		#endregion

		#region Global Events

		/// <summary>
		/// A delegate called whenever changes occur to the contacts in the PIM.
		/// </summary>
		event PIMChangedEventHandler PIMChanged;

		#endregion
	}
}

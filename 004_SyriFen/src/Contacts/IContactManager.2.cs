using System;
using System.Collections;
using SyriFen.Database;

namespace SyriFen.Contacts
{
    /// <summary>
    /// Marked non-CLS-compliant so the interface is not held to CLS rules.
    /// </summary>
    [System.CLSCompliant(false)]
	public interface IContactManager
	{
		event PIMChangedEventHandler PIMChanged;
 		DateTime LastUpdate {get;}
 		ArrayList Groups {get;}
        int AccountId{get; set;}
        
		/// <summary>
		/// Points the manager at a database before any contact or group operation.
		/// </summary>
		void SetDatabase(DbSettings settings);
        ArrayList GetContactsInGroup(IGroup group);
		IContact[] GetContactsByIdsFromMem(int[] ids);
		IGroup[] GetGroups(IGroup group);
		int[] GetGroupIdsForContact(IContact c);
		IGroup[] GetGroupsByIdsFromMem(int[] ids);
		void CreateContact(IContact contact);
		void CreateContact(IContact contact, IGroup parentGroup);
		/// <summary>
		/// Overloads taking OperationContext let handlers tell sync writes apart from user edits.
		/// </summary>
		void CreateContact(IContact contact, IGroup parentGroup, OperationContext opContext);
		void CreateContacts(IContact[] contacts);
		void CreateContacts(IContact[] contacts, IGroup parentGroup);
		void CreateContacts(IContact[] contacts, IGroup parentGroup, OperationContext opContext);
		void UpdateContact(IContact contact);
		void UpdateContact(IContact contact, OperationContext opContext);
		void UpdateContacts(IContact[] contacts);
		void UpdateContacts(IContact[] contacts, OperationContext opContext);
		/// <summary>
		/// Removes contacts left without any parent group, such as after group deletion.
		/// </summary>
		void DeleteContactsWithNoParents();
		void DestroyContact(IContact contact);
		void DestroyContact(IContact contact, OperationContext opContext);
		void DestroyContacts(IContact[] contacts);
		void DestroyContacts(IContact[] contacts, OperationContext opContext);
		void AddContactToGroup(IContact contact, IGroup group);
		void AddContactToGroup(IContact contact, IGroup group, OperationContext opContext);
		void AddContactsToGroup(IContact[] contacts, IGroup group);
		void AddContactsToGroup(IContact[] contacts, IGroup group, OperationContext opContext);
		/// <summary>
		/// Moving needs the source group because a contact can belong to several groups.
		/// </summary>
		void MoveContact(IContact contact, IGroup srcGroup, IGroup dstGroup);
		void MoveContact(IContact contact, IGroup srcGroup, IGroup dstGroup, OperationContext opContext);
		void MoveContacts(IContact[] contacts, IGroup srcGroup, IGroup dstGroup);
		void MoveContacts(IContact[] contacts, IGroup srcGroup, IGroup dstGroup, OperationContext opContext);
		void RemoveContactFromGroup(IContact contact, IGroup group);
		void RemoveContactFromGroup(IContact contact, IGroup group, OperationContext opContext);
		void RemoveContactsFromGroup(IContact[] contacts, IGroup group);
		void RemoveContactsFromGroup(IContact[] contacts, IGroup group, OperationContext opContext);
		/// <summary>
		/// Returns the created group, which may carry values assigned on creation.
		/// </summary>
		IGroup CreateGroup(IGroup group, IGroup parentGroup);
		IGroup CreateGroup(IGroup group, IGroup parentGroup, OperationContext opContext);
		void UpdateGroup(IGroup group);
		void UpdateGroup(IGroup group, OperationContext opContext);
		void MoveGroup(IGroup group, IGroup dstGroup);
		void MoveGroup(IGroup group, IGroup dstGroup, OperationContext opContext);
		void DestroyGroup(IGroup group);
		void DestroyGroup(IGroup group, OperationContext opContext);
		void DestroyGroups(IGroup[] groups);
		void DestroyGroups(IGroup[] groups, OperationContext opContext);
		IContact[] GetContacts(IContactFilter filter);
		IContact[] GetFavoriteContacts();
		IContact[] GetContactsByMessengerLoginName(string name);
		bool IsContactInPersonalGroup(IContact contact);
		void Reload();
		/// <summary>
		/// Returns the parent group id for the given group.
		/// </summary>
		int GetParentGroupId(IGroup group);
	}
}

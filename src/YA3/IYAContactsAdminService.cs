/*
 * Declares contact administration: separate sink subscriptions for contact changes and group
 * changes, and writes and removals of contacts under a parent group. It also reads groups,
 * contacts, or a ContactManagerItem tree, either whole or below a given root group.
 */
using SyriFen.Contacts;

namespace SyriFen.YA3 
{
    /// <summary>
    /// Interface for the Contacts administration service that gets and updates contacts
    /// </summary>
    public interface IYAContactsAdminService 
    {
        void SubscribeToContactChanges(YAContactsAdminContactsEventSink sink);

        void UnSubscribeToContactChanges(YAContactsAdminContactsEventSink sink);

        void SubscribeToGroupChanges(YAContactsAdminGroupsEventSink sink);

        void UnSubscribeToGroupChanges(YAContactsAdminGroupsEventSink sink);

        /// <summary>
        /// SetContacts returns an int array, while RemoveContacts and DestroyContacts return
        /// nothing.
        /// </summary>
        int[] SetContacts(IContact[] contacts, IGroup parentGroup);
        
        /// <summary>
        /// RemoveContacts takes a parent group and DestroyContacts does not, so the two are
        /// separate operations and not overloads.
        /// </summary>
        void RemoveContacts(IContact[] contacts, IGroup parentGroup);

        void DestroyContacts(IContact[] contacts);
        
        ContactManagerItem GetContactsTree();

        ContactManagerItem GetContactsTree(IGroup rootGroup);

        IGroup[] GetGroups();

        IContact[] GetContacts();
    }
}

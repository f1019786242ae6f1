using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using SyriFen.Application;
using SyriFen.Contacts;
using SyriFen.CorporateDirectory;
using static SyriFen.Framework.App;

namespace SyriFen.YA3.Services.CorporateContactsSynchronizer
{
  public class Synchronizer
  {
    private readonly ContactsService contactsService;

    public Synchronizer()
    {
      contactsService =
        (ContactsService)ServiceRegistry.Lookup(typeof(ContactsService).FullName);
    }

    public void Synchronize(IGroup oldTreeRoot, IContactMembership[] memberships)
    {
      // The new tree is built from the directory memberships alone. Its root carries no group
      // until the old root is attached below, so every top-level group is created under or matched
      // against the existing root.
      GroupNode newTreeRoot = BuildGroupsTree(memberships);

      // Set the GroupNode.Group field to boot strap the tree
      newTreeRoot.Group = oldTreeRoot;

      // First do the groups
      SynchGroups(oldTreeRoot, newTreeRoot.ChildrenGroups);

      // THEN we can delete the contacts that don't have parents
      contactsService.DeleteContactsWithNoParents();

      // Then do the contacts
      ArrayList contactsToAdd = SynchContacts(memberships);

      // Then add the contacts to the right group add contacts
      // This group add is different from our SynchMovedContacts()
      CreateNewContacts(contactsToAdd, newTreeRoot.ChildrenGroups);

      // Then move the contacts between the groups
      SynchMovedContacts(newTreeRoot);
    }

    /// <summary>
    /// Recursively matches the new children to the old group's subgroups by name. Matches are
    /// reused, missing names are created and unmatched old subgroups are destroyed. Each
    /// GroupNode.Group is set here, and later steps look groups up through it.
    /// </summary>
    private void SynchGroups(IGroup oldGroupsRoot, IDictionary newGroupsRoot)
    {
      // If there is nothing on the new root destroy it
      if (newGroupsRoot == null)
      {
        // A null child table destroys the old group itself, not just its children.
        if (oldGroupsRoot != null)
        {
          contactsService.DestroyGroup(oldGroupsRoot);
        }

        return;
      }

      // Put the old groups in a table for easy lookup.
      Hashtable oldNamedGroups = new Hashtable();
      IGroup[] oldGroups = contactsService.GetGroups(oldGroupsRoot);
      foreach (IGroup group in oldGroups)
      {
        // Group names are assumed unique among siblings. With duplicates, the later group wins the
        // slot and the earlier one is neither matched nor destroyed.
        oldNamedGroups[group.Name] = group;
      }

      // Iterate over the new groups tree
      foreach (string newGroupName in newGroupsRoot.Keys)
      {
        GroupNode newGroup = (GroupNode)newGroupsRoot[newGroupName];
        IGroup oldGroup = (IGroup)oldNamedGroups[newGroupName];

        if (oldGroup != null)
        {// If there is a group with this name
          // Set the group// later we will move a contact to a different subgroup
          newGroup.Group = oldGroup;

          // As well as remove the group from the hash table
          // so anything left in the table will be destroyed.
          oldNamedGroups.Remove(newGroupName);
        }
        else
        {// If there is no group with this name in the tree create one
          // An ID of -1 marks a group that is not yet stored.
          oldGroup = new Group(-1, newGroupName, GroupType.Personal);
          contactsService.CreateGroup(oldGroup, oldGroupsRoot, OperationContext.DontCare);
          newGroup.Group = oldGroup;
        }

        // Recurses with the matched or newly created group as the old root for this node's
        // children.
        SynchGroups(oldGroup, newGroup.ChildrenGroups);
      }

      // Destroy any old groups that are left over
      if (oldNamedGroups.Count > 0)
      {
        IGroup[] groupsToDestroy = new IGroup[oldNamedGroups.Count];
        oldNamedGroups.Values.CopyTo(
          groupsToDestroy, 0);
        contactsService.DestroyGroups(groupsToDestroy);
      }
    }

    /// <summary>
    /// Builds a name-keyed tree from every parent path of every membership. Each leaf node holds
    /// the contacts placed there, keyed by messenger login name. For example, paths
    /// {"Sales","East"} and {"Sales","West"} produce one "Sales" node with two children. An empty
    /// path attaches the contact to the root node itself.
    /// </summary>
    private static GroupNode BuildGroupsTree(IEnumerable<IContactMembership> memberships)
    {
      GroupNode rootNode = new GroupNode(new Group(), new Hashtable());

      foreach (IContactMembership membership in memberships)
      {
        foreach (string[] path in membership.Parents)
        {
          GroupNode currentGroupNode = rootNode;

          for (int i = 0; i < path.Length; i++)
          {
            string groupName = path[i];

            GroupNode child = (GroupNode)currentGroupNode.ChildrenGroups[groupName];
            if (child == null)
            {
              child = new GroupNode(new Group(), new Hashtable());
              currentGroupNode.ChildrenGroups[groupName] = child;
            }

            currentGroupNode = child;
          }

          // Contacts without a non-empty WiredRed login name still create their group path, but
          // they are not stored on any node.
          IPresenceContact presenceContact = GetWiredRedMessengerContact(membership.Contact.Messengers);
          // sanity check: is this a WiredRed messenger?
          if ((presenceContact != null) && (presenceContact.LoginName != null) && (presenceContact.LoginName.Length > 0))
          {
            // store contact
            if (currentGroupNode.Contacts == null)
            {
              currentGroupNode.Contacts = new Hashtable();
            }

            // we prefer to keep first one
            if (!currentGroupNode.Contacts.ContainsKey(presenceContact.LoginName))
            {
              currentGroupNode.Contacts[presenceContact.LoginName] = membership.Contact;
            }
          }
        }
      }

      return rootNode;
    }

    /// <summary>
    /// Updates and removes the corporate contacts in the database and
    /// returns the memberships whose contacts must be added.
    /// </summary>
    private ArrayList SynchContacts(IEnumerable<IContactMembership> memberships)
    {
      ArrayList contactsToUpdate = new ArrayList();
      ArrayList contactsToAdd = new ArrayList();

      IContactFilter filter = new ContactFilter();
      IContact contact = new Contact();
      contact.ContactType = ContactType.Corporate;
      filter.Contact = contact;

      // Gather all corporate contacts currently in database
      IContact[] currentContacts = contactsService.GetContacts(filter);

      // opitimized O(m+n)
      Hashtable currentContactsTable = new Hashtable();

      // all corresponding contacts should have a valid
      // presencecontact, therefore this check is straightforward
      foreach (IContact currentContact in currentContacts)
      {
        IPresenceContact presenceContact = GetWiredRedMessengerContact(currentContact.Messengers);
        bool validContact = (presenceContact != null) && (presenceContact.LoginName != null) &&
                            (presenceContact.LoginName.Length > 0);

        if (!validContact)
        {
          Log.LogInfo("CorporateContactsSynchronizer",
                      "Removing corporate contact (" + currentContact.FirstName + " " + currentContact.LastName +
                      ") because of missing IPresenceContact.LoginName");
          // A stored corporate contact without a login name can never be matched, so it is
          // destroyed immediately.
          contactsService.DestroyContact(currentContact);

          continue;
        }

        // Only the first stored contact per login name survives. Later duplicates are destroyed so
        // matching stays one-to-one.
        if (currentContactsTable.ContainsKey(presenceContact.LoginName))
        {
          Log.LogInfo("CorporateContactsSynchronizer",
                      "Removing corporate contact (" + currentContact.FirstName + " " + currentContact.LastName +
                      ") because a contacts with the same IPresenceContact.LoginName (" + presenceContact.LoginName +
                      ") has already been encountered in db.");
          contactsService.DestroyContact(currentContact);

          continue;
        }

        currentContactsTable[presenceContact.LoginName] = currentContact;
      }

      Hashtable loginNames = new Hashtable();
      foreach (IContactMembership member in memberships)
      {
        IContact contactToAdd = member.Contact;
        IPresenceContact presenceContact = GetWiredRedMessengerContact(contactToAdd.Messengers);
        bool validContact = (presenceContact != null) && (presenceContact.LoginName != null) &&
                            (presenceContact.LoginName.Length > 0);

        if (!validContact)
        {
          Log.LogMsg("ContactsSynchronizer",
                     "Ignoring corporate contact (" + contactToAdd.FirstName + " " + contactToAdd.LastName +
                     ") because of missing IPresenceContact.LoginName");
          continue;
        }

        // This assumes that each corporate contact only has 1 "corporate" login name
        if (!loginNames.ContainsKey(presenceContact.LoginName))
        {
          // -1 marks the contact as new. CreateNewContacts relies on this to choose between
          // creating a contact and only adding it to a group. A matched contact gets the stored ID
          // right after.
          member.Contact.ID = -1;
          loginNames[presenceContact.LoginName] = true;

          IContact oldContact = (IContact)currentContactsTable[presenceContact.LoginName];
          if (oldContact != null)
          {
            // OK, we found this contact currently in the database
            contactToAdd.ID = oldContact.ID;

            // Assimilating the old contact
            MigrateContactFields(oldContact, contactToAdd);

            // If this contact is not the same, it must be updated
            if (!(oldContact.Equals(contactToAdd)))
            {
              contactsToUpdate.Add(contactToAdd);
            }
          }
          else
          {
            // Otherwise this is a brand new contact to this tree
            contactsToAdd.Add(member);
          }

          // Removing the match leaves only stored contacts that no longer appear in the directory,
          // and those are destroyed below.
          currentContactsTable.Remove(presenceContact.LoginName);
        }
      }

      // We will destroy any contacts left in this table.
      int nbContactsToRemove = currentContactsTable.Count;
      if (currentContactsTable.Count > 0)
      {
        ICollection valuesCollection = currentContactsTable.Values;
        IContact[] array = new IContact[currentContactsTable.Keys.Count];
        valuesCollection.CopyTo(array, 0);

        contactsService.DestroyContacts(array);
      }

      if (contactsToUpdate.Count > 0)
      {
        IContact[] array = new IContact[contactsToUpdate.Count];
        contactsToUpdate.CopyTo(array);

        contactsService.UpdateContacts(array);
      }

      // The counts are logged before any contacts are created, so ToAdd is the number of new
      // memberships, not of contacts stored.
      Log.LogInfo("ContactsSynchronizer", "Synchronizing contacts: (ToAdd, ToRemove, ToUpdate)=(" + contactsToAdd.Count + ", " +
                                          nbContactsToRemove + ", " + contactsToUpdate.Count + ")");

      return contactsToAdd;
    }

    /// <summary>
    /// Contacts are grouped by their full path so that each target group is resolved once and its
    /// contacts are written in one batch per group. A contact with several parent paths lands in
    /// several bags. It is created in the first bag processed, because CreateContacts is expected
    /// to assign its ID. In later bags it is only added to the group.
    /// </summary>
    private void CreateNewContacts(ArrayList contactsToAdd, Hashtable currentGroupsTree)
    {
      if (contactsToAdd.Count <= 0)
      {
        return;
      }

      // First loop through all new contacts so we group the ones
      // that go in separate groups. This way we can save on getting the group
      // and maybe do a batch insert
      Hashtable groupedContacts = new Hashtable();
      foreach (IContactMembership member in contactsToAdd)
      {
        foreach (string[] path in member.Parents)
        {
          // The joined name is only a grouping key. The lookup uses the original path kept in the
          // bag.
          string fullName = BuildFullGroupName(path);

          ContactsBag contactsBag = (ContactsBag)groupedContacts[fullName];

          if (contactsBag == null)
          {
            contactsBag = new ContactsBag(new ArrayList(), path);
            groupedContacts[fullName] = contactsBag;
          }

          contactsBag.Contacts.Add(member.Contact);
        }
      }

      // Then create the contacts with their groups
      foreach (ContactsBag contactsBag in groupedContacts.Values)
      {
        IGroup group = GetGroupFromFullGroupName(
          contactsBag.FullGroupName, currentGroupsTree);

        ArrayList contactsToCreate = new ArrayList();
        ArrayList contactsToAddInGroupTable = new ArrayList();

        foreach (IContact c in contactsBag.Contacts)
        {
          // -1 means the contact is not yet stored. This check sees IDs changed by an earlier
          // CreateContacts call in this loop.
          if (c.ID == -1)
          {
            contactsToCreate.Add(c);
          }
          else
          {
            contactsToAddInGroupTable.Add(c);
          }
        }

        if (contactsToCreate.Count > 0)
        {
          contactsService.CreateContacts(
            (IContact[])contactsToCreate.ToArray(typeof(IContact)), group);
        }

        if (contactsToAddInGroupTable.Count > 0)
        {
          contactsService.AddContactsToGroup(
            (IContact[])contactsToAddInGroupTable.ToArray(typeof(IContact)), group);
        }
      }
    }

    /// <summary>
    /// Walks the tree depth-first and makes each stored group hold exactly the contacts the
    /// directory assigns to it. Contacts without a valid login, or no longer listed here, are
    /// removed from the group. Listed contacts that are missing from it are added.
    /// </summary>
    private void SynchMovedContacts(GroupNode rootNode)
    {
      if (rootNode == null)
      {
        return;
      }

      ArrayList movedContactsWithoutValidStand = new ArrayList();
      ArrayList contactsToDestroy = new ArrayList();

      // This is a table of login names to IContact.
      Hashtable contactsInGroupLoginNames = new Hashtable();

      // This is the actual group.
      IGroup actualGroup = rootNode.Group;
      ArrayList contactsInGroup = contactsService.GetContactsInGroup(actualGroup);
      foreach (IContact c in contactsInGroup)
      {
        IPresenceContact wiredRedMessengerContact = GetWiredRedMessengerContact(c.Messengers);

        // Contacts in the group with no usable login cannot be matched to the directory, so they
        // are removed from this group.
        if (wiredRedMessengerContact == null ||
            (wiredRedMessengerContact.LoginName == null ||
             wiredRedMessengerContact.LoginName.Length <= 0))
        {
          // The stands are flawed, we can consider this one for removal.
          movedContactsWithoutValidStand.Add(c);
        }
        else
        {
          contactsInGroupLoginNames[wiredRedMessengerContact.LoginName] = c;
        }
      }

      // This is the new group (from the corporate directory).
      if (rootNode.Contacts != null)
      {
        foreach (string loginName in rootNode.Contacts.Keys)
        {
          // A login already in the group stays. Removing it from the table keeps it out of the
          // removal list built below.
          if (contactsInGroupLoginNames.ContainsKey(loginName))
          {
            // The user is good, he exists in the actual group.
            contactsInGroupLoginNames.Remove(loginName);
          }
          else
          {
            // The user must be moved here.
            IContact member = rootNode.Contacts[loginName] as IContact;
            // Despite the list's name, the contacts collected here are added to this group, not
            // destroyed.
            contactsToDestroy.Add(member);
          }
        }
      }

      // The contacts in this table must be removed from this group.
      foreach (IContact temp in contactsInGroupLoginNames.Values)
      {
        movedContactsWithoutValidStand.Add(temp);
      }

      if (movedContactsWithoutValidStand.Count > 0)
      {
        contactsService.RemoveContactsFromGroup(
          (IContact[])movedContactsWithoutValidStand.ToArray(typeof(IContact)), rootNode.Group);
      }

      // A failed add is logged and swallowed, so the remaining subgroups are still processed.
      try
      {
        // Group Add
        if (contactsToDestroy.Count > 0)
        {
          contactsService.AddContactsToGroup(
            (IContact[])contactsToDestroy.ToArray(typeof(IContact)), rootNode.Group);
        }
      } catch (Exception ex)
      {
        Log.LogException("CorporateContactsSynchronizer", ex);
      }

      foreach (GroupNode childNode in rootNode.ChildrenGroups.Values)
      {
        SynchMovedContacts(childNode);
      }
    }

    /// <summary>
    /// Joins the path with "_", so {"Sales","East"} becomes "Sales_East". An empty path gives an
    /// empty string.
    /// </summary>
    private static string BuildFullGroupName(IEnumerable<string> path)
    {
      StringBuilder name = new StringBuilder();
      
      foreach (string groupname in path)
      {
        if (name.Length > 0)
        {
          name.Append("_");
        }
        name.Append(groupname);
      }
      return name.ToString();
    }

    /// <summary>
    /// Follows the path through the node tree. It returns null for an empty path or when any step
    /// is missing, and otherwise returns the IGroup assigned in SynchGroups.
    /// </summary>
    private static IGroup GetGroupFromFullGroupName(IEnumerable<string> fullGroupName, Hashtable currentGroupsTree)
    {
      GroupNode currentGroupNode = null;
      Hashtable current = currentGroupsTree;

      foreach (string name in fullGroupName)
      {
        currentGroupNode = (GroupNode)current[name];
        if (currentGroupNode == null)
        {
          return null;
        }
        current = currentGroupNode.ChildrenGroups;
      }

      if (currentGroupNode == null)
      {
        return null;
      }

      return currentGroupNode.Group;
    }

    /// <summary>
    /// Returns the first WiredRed messenger, or null when the list is null or has none.
    /// </summary>
    private static IPresenceContact GetWiredRedMessengerContact(IEnumerable<IPresenceContact> messengers)
    {
      if (messengers == null)
      {
        return null;
      }

      foreach (IPresenceContact messenger in messengers)
      {
        if (messenger.PresenceProvider == PresenceProvider.WiredRed)
        {
          return messenger;
        }
      }

      return null;
    }

    /// <summary>
    /// Merges user data from the stored contact into the incoming directory contact. Corporate
    /// entries come from the directory, and private entries from the stored contact are appended
    /// after them. Favourite flags on corporate entries are copied when the label and value match.
    /// Defaults are kept if they were private, otherwise the first entry is used.
    /// </summary>
    private static void MigrateContactFields(IContact oldContact, IContact newContact)
    {
      ArrayList phones = new ArrayList(oldContact.Phones.Length);
      phones.AddRange(newContact.Phones);
      bool isDefaultPhone = false;
      foreach (IPhone phone in oldContact.Phones)
      {
        if (phone.ContactType == ContactType.Personal)
        {
          phones.Add(phone);
          if (oldContact.DefaultPhone == phone)
          {
            isDefaultPhone = true;
          }
        }
        else if (phone.Favorite)
        {
          // This is just for cases where the corporate version of the contact
          // was marked favorite. When the contact synchs again we need to 
          // keep the favorites attribute. Could cause problems down the road though.
          foreach (IPhone newPhone in newContact.Phones)
          {
            if (phone.Label.Equals(newPhone.Label) &&
              phone.Number.Equals(newPhone.Number))
            {
              newPhone.Favorite = true;
              break;
            }
          }
        }
      }
      newContact.Phones = (IPhone[])phones.ToArray(typeof(IPhone));
      // The stored default is kept only if it was a private phone. Otherwise the directory's
      // default is used, or the first phone if the directory gives none.
      if (isDefaultPhone)
      {
        newContact.DefaultPhone = oldContact.DefaultPhone;
      }
      else if ((newContact.Phones.Length > 0) && (newContact.DefaultPhone == null))
      {
        newContact.DefaultPhone = newContact.Phones[0];
      }

      ArrayList emails = new ArrayList(oldContact.Emails.Length);
      emails.AddRange(newContact.Emails);
      // This flag is reused to track the default e-mail.
      isDefaultPhone = false;
      foreach (IEmail email in oldContact.Emails)
      {
        if (email.ContactType == ContactType.Personal)
        {
          emails.Add(email);
          if (oldContact.DefaultEmail == email)
          {
            isDefaultPhone = true;
          }
        }
        else if (email.Favorite)
        {
          // This is just for cases where the corporate version of the contact
          // was marked favorite. When the contact synchs again we need to 
          // keep the favorites attribute. Could cause problems down the road though.
          foreach (IEmail newEmail in newContact.Emails)
          {
            if (email.Label.Equals(newEmail.Label) &&
              email.Email.Equals(newEmail.Email))
            {
              newEmail.Favorite = true;
              break;
            }
          }
        }
      }
      newContact.Emails = (IEmail[])emails.ToArray(typeof(IEmail));
      if (isDefaultPhone)
      {
        newContact.DefaultEmail = oldContact.DefaultEmail;
      }
      else if ((newContact.Emails.Length > 0) && (newContact.DefaultEmail == null))
      {
        newContact.DefaultEmail = newContact.Emails[0];
      }

      // Defaults are tracked per presence provider because a contact has one default messenger for
      // each provider.
      ArrayList messengers = new ArrayList(oldContact.Messengers.Length);
      messengers.AddRange(newContact.Messengers);
      Hashtable defaultMessening = new Hashtable();
      foreach (IPresenceContact messenger in oldContact.Messengers)
      {
        if (messenger.ContactType == ContactType.Personal)
        {
          messengers.Add(messenger);
          if (oldContact.GetDefaultMessenger(messenger.PresenceProvider) == messenger)
          {
            defaultMessening.Add(messenger.PresenceProvider, messenger);
          }
        }
        else if (messenger.Favorite)
        {
          // This is just for cases where the corporate version of the contact
          // was marked favorite. When the contact synchs again we need to 
          // keep the favorites attribute. Could cause problems down the road though.
          foreach (IPresenceContact newMessenger in newContact.Messengers)
          {
            if (messenger.Label.Equals(newMessenger.Label) &&
              messenger.LoginName.Equals(newMessenger.LoginName) &&
              messenger.PresenceProvider.Equals(newMessenger.PresenceProvider))
            {
              newMessenger.Favorite = true;
              break;
            }
          }
        }
      }
      newContact.Messengers = (IPresenceContact[])messengers.ToArray(typeof(IPresenceContact));
      foreach (IPresenceContact messenger in newContact.Messengers)
      {
        // A private messenger that was the default for its provider becomes the default again.
        // Otherwise the first messenger of a provider with no default becomes it.
        if (defaultMessening[messenger.PresenceProvider] == messenger)
        {
          newContact.SetDefaultMessenger(messenger);
        }
        else if (newContact.GetDefaultMessenger(messenger.PresenceProvider) == null)
        {
          newContact.SetDefaultMessenger(messenger);
        }
      }
    }

    /// <summary>
    /// One node of the directory tree. ChildrenGroups maps a group name to a GroupNode. Contacts
    /// maps a login name to an IContact and stays null until a contact is placed here. Group is
    /// filled in by SynchGroups.
    /// </summary>
    class GroupNode
    {
      public IGroup Group;
      public readonly Hashtable ChildrenGroups;
      public Hashtable Contacts;

      public GroupNode(IGroup group, Hashtable childrenGroups)
      {
        Group = group;
        ChildrenGroups = childrenGroups;
      }
    }

    /// <summary>
    /// Contacts bound for one group path. FullGroupName holds the path segments, not the joined
    /// name.
    /// </summary>
    class ContactsBag
    {
      public readonly ArrayList Contacts;
      public readonly string[] FullGroupName;

      public ContactsBag(ArrayList contacts, string[] fullGroupName)
      {
        Contacts = contacts;
        FullGroupName = fullGroupName;
      }
    }
  }
}

/*
 * Controls the personal contact list view. It builds and refreshes a contact tree rooted at the
 * personal root group, adds contacts only when the store does not already hold a match, and
 * handles drag-and-drop onto the list. The constructor subscribes to contacts-service changes and
 * registers three action handlers, and Dispose removes them, so each instance should be disposed
 * when it is no longer used. HandleDragEnter classifies a drag, sets its effect and may keep
 * importable data in dragBuffer. HandleDragDrop then moves or copies rows within the list, turns a
 * call log entry into a contact, or hands other data to a nested adapter. The adapter runs one
 * import at a time on a background thread behind a progress form.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.Threading;
using System.Windows.Forms;

using SyriFen.Application;
using SyriFen.Branding;
using SyriFen.Contacts;
using SyriFen.Controls;
using SyriFen.Controls.ListViewControl;
using SyriFen.Framework;
using App = SyriFen.Framework.App;
using static SyriFen.Framework.App;
using SyriFen.Library;
using SyriFen.PIM;
using SyriFen.PIM.DragAndDrop;
using SyriFen.PIMFramework.Services;
using SyriFen.YA3.Calllog;
using SyriFen.YA3.ContactImportCheckerService;
using SyriFen.Text;
using ListViewControl = SyriFen.Controls.ListViewControl;


namespace SyriFen.YA3.Shutters.ContactShutter 
{
    /// <summary>
    /// Personal-list variant of the contact list controller. It adds duplicate checks on add and
    /// drop and wraps group and contact operations with tree rebuilds.
    /// </summary>
    public class PCLViewController : ContactListViewController, IDisposable 
    {
        #region add/remove contacts

        /// <summary>
        /// Row that a drag last focused. HandleDragLeave clears focus only when this is set, so
        /// focus moved by a drag is undone when the drag leaves.
        /// </summary>
        private ListViewControl.IRowData lastFocused;

        /// <summary>
        /// Should we suppress auto-expansion of a contact's property groups when a 
        /// new contact is added to the list?  If so, set this variable to true BEFORE 
        /// the AddContact method is invoked.
        /// </summary>
        public static bool SuppressContactExpansion;

        /// <summary>
        /// Import data found by PIMSynchronizerService.CanImportContacts during drag enter.
        /// HandleDragDrop imports it directly when it is an IItem array. Drag enter and drag leave
        /// reset it to null, and so do the call log and import drop paths.
        /// </summary>
        private object dragBuffer;

        #endregion

        #region root group tracking

        /// <summary>
        /// Full type name used as the data-format key for rows dragged within this list. Both drag
        /// enter and drop test the data object against it to tell internal drags from external
        /// ones.
        /// </summary>
        private readonly string rowDataTypeName = typeof(PCLRowData).FullName;

        #endregion

        #region delegates

        private delegate IRowData ExpandToAndSelectBranch_Delegate(int branchId);
        private delegate IRowData ExpandToAndSelectLeafInBranch_Delegate(int branchId, int leafId);
        private delegate IRowData ExpandToAndSelectLeaf_Delegate(int leafId);

        #endregion

        #region constructor & load

        /// <summary>
        /// Every action name registered here is unregistered by name in Dispose, so a name added
        /// here must also be removed there.
        /// </summary>
        public PCLViewController() : base()
        {
            ViewType = ViewType.Personal;

            // get the contacts service, and subscribe for changes
            pimService = (ContactsService)App.ServiceRegistry.Lookup(typeof(ContactsService).FullName);
            // When no contacts service is found, the view gets no change notifications. Dispose
            // repeats the same null check before unsubscribing.
            if (pimService != null)
            {
                pimService.PIMChanged += OnPIMChanged;
            }

            // subscribe to action messages
            SyriFen.Framework.ActionListService.Instance.RegisterAction("ActImportContacts", ActImportContactsActionHandler);
            SyriFen.Framework.ActionListService.Instance.RegisterAction("AddContactWithInitInfo", AddContactHandler);
            SyriFen.Framework.ActionListService.Instance.RegisterAction("CreateContact", AddContactHandler);
        }

        /// <summary>
        /// Serves both the add-with-info and the create action. args[0] is the contact. An optional
        /// args[1] names the target group; a missing second argument, or one that is not an IGroup,
        /// passes a null group to AddContact.
        /// </summary>
        private void AddContactHandler(object initiator, params object[] args)
        {
            IContact contact = args[0] as IContact;
            AddContact( contact, args.Length > 1 ? args[1] as IGroup : null );
        }

        /// <summary>
        /// Imports a list passed by the ActImportContacts action into the personal root group. A
        /// null, non-list or empty first argument does nothing. Because the adapter allows one
        /// import at a time, this call is dropped while another import is running.
        /// </summary>
        private void ActImportContactsActionHandler(object initiator, params object[] args)
        {
            IList contacts = args[0] as IList;
            if (contacts != null && contacts.Count > 0)
            {
                ContactImportCheckerAdapter.ImportWithProgressDisplay(
                    contacts, this, ContactListViewController.RootGroupPersonal);
            }
        }

        #endregion

        #region Creation and destruction

        /// <summary>
        /// Roots the tree at the personal root group, so every group and contact shown here hangs
        /// below it.
        /// </summary>
        protected override ListViewTree CreateTreeRoot()
        {
            return new ContactTree(RootGroupPersonal);
        }

        #endregion

        #region IListViewController members

        /// <summary>
        /// Builds the tree and requests a drawing update
        /// </summary>
        private void BuildTree()
        {
            // Runs first so the branch count and the groups menu below are taken from the tree
            // that GetTree produces.
            GetTree();
            NumberOfUserCreatedGroups = theTree.numberOfBranches;
            // The groups menu is rebuilt from the root branch. If that root is not a
            // ContactTreeGroupItem, the cast passes null.
            PCLContextMenus.BuildGroupsMenu(theTree.rootBranchNode as ContactTreeGroupItem);
        }

        /// <summary>
        /// Full refresh: rebuilds the tree, redraws the view, then repaints the view's parent
        /// control. It touches controls, which is why CopyContactsToGroup posts it to the UI thread
        /// rather than calling it directly.
        /// </summary>
        public override void Update()
        {
            BuildTree();
            UpdateView();

            // The parent control is repainted, not just the list, so the view's control must have
            // a parent when this runs.
            View.Control.Parent.Refresh();
        }

        #endregion

        #region Overridden ContactListView methods

        /// <summary>
        /// Returns true when a stored contact with the same name (restricted to targetPimGroup when
        /// one is given) already holds every phone, email and messenger of the candidate. The name
        /// filter narrows the search, and ContactHasInfo does the detailed comparison against each
        /// result.
        /// </summary>
        private bool ContactExistsWithMatchingInfo(IContact contact, IGroup targetPimGroup)
        {
            // build parameters from stuff we're looking for
            IContactFilter filter = new ContactFilter();
            filter.Contact = new Contact();

            // if first name blank, have to parse out last name
            if (contact.FirstName.Length == 0)
            {
                // An empty first name means the whole name sits in LastName, as the call log drop
                // builds it. The name is split and the parts are read at indices 0, 1 and 2 as
                // first, middle and last, so the filter can match contacts stored with separate
                // name parts.
                ArrayList parsedName = StringTools.ParseNameToFirstMiddleLast(contact.LastName);
                filter.Contact.FirstName = parsedName[0] as string;
                filter.Contact.MiddleName = parsedName[1] as string;
                filter.Contact.LastName = parsedName[2] as string;
            }
            else
            {
                filter.Contact.LastName = contact.LastName;
                filter.Contact.FirstName = contact.FirstName;
                filter.Contact.MiddleName = contact.MiddleName;
            }

            if (targetPimGroup != null)
            {
                filter.Group = targetPimGroup;
            }

            // grab any contacts matching our filter criteria
            IContact[] contacts = pimService.GetContacts(filter);

            // One result and several results are handled alike: the first stored contact that
            // holds all the candidate's info makes the result true. No result, or none that holds
            // everything, gives false.
            if (contacts.Length == 1)
            {
                IContact currentContact = contacts[0];
                if (ContactHasInfo(currentContact, contact, false ))
                {
                    return true;
                }
            }
            else if (contacts.Length > 1)
            {
                foreach (IContact currentContact in contacts)
                {
                    if (ContactHasInfo(currentContact, contact, false ))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Returns true when contactA already holds every phone, email address and messenger login
        /// of contactB, so B's info is a subset of A's. With checkOnlyPIMData set, only B's items
        /// of type Personal are required. A contactB with no items returns true.
        /// </summary>
        private static bool ContactHasInfo(IContact contactA, IContact contactB, bool checkOnlyPIMData)
        {
            // Phones are collected as whole objects, and Contains compares them with their Equals.
            // Emails and messengers are collected and compared by their address or login string.
            ArrayList monikersA = new ArrayList(contactA.Phones.Length);
            ArrayList emailsA = new ArrayList(contactA.Emails.Length);
            ArrayList messengersA = new ArrayList(contactA.Messengers.Length);

            foreach (IPhone phone in contactA.Phones)
            {
                monikersA.Add(phone);
            }
            foreach (IEmail email in contactA.Emails)
            {
                emailsA.Add(email.Email);
            }
            foreach (IPresenceContact messenger in contactA.Messengers)
            {
                messengersA.Add(messenger.LoginName);
            }

            // compare info in B to A
            foreach (IPhone phone in contactB.Phones)
            {
                // With checkOnlyPIMData false, every phone of B must be found in A. With it true,
                // a B phone of another contact type is skipped even when A lacks it. The email and
                // messenger loops below follow the same rule.
                if ((!checkOnlyPIMData) || (phone.ContactType == ContactType.Personal))
                {
                    if (!monikersA.Contains(phone))
                    {
                        return false;
                    }
                }
            }
            foreach (IEmail email in contactB.Emails)
            {
                if ((!checkOnlyPIMData) || (email.ContactType == ContactType.Personal))
                {
                    if (!emailsA.Contains(email.Email))
                    {
                        return false;
                    }
                }
            }
            foreach (IPresenceContact messenger in contactB.Messengers)
            {
                if ((!checkOnlyPIMData) || (messenger.ContactType == ContactType.Personal))
                {
                    if (!messengersA.Contains(messenger.LoginName))
                    {
                        return false;
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Leaves group naming to the contact tree, and returns an empty string when the tree is
        /// not a ContactTree.
        /// </summary>
        protected override string GetNewGroupName()
        {
            ContactTree tree = theTree as ContactTree;
            if (tree != null)
            {
                return tree.GetNewGroupName();
            }		
            return string.Empty;
        }

        /// <summary>
        /// After the base handling, contactAdded chooses between a full Update, which rebuilds the
        /// tree, and a plain redraw of the existing tree.
        /// </summary>
        protected override void OnContactCreated(object sender, EventArgs args)
        {
            base.OnContactCreated(sender, args);

            if (contactAdded)
            {
                Update();
            }
            else
            {
                UpdateView();
            }
        }

        #endregion

        #region Overridden ContactListViewController methods
	
        /// <summary>
        /// Shows the wait cursor during the copy, then rebuilds the tree so the copied group
        /// appears before the arrow cursor returns.
        /// </summary>
        protected override void CopyGroupToGroup(IGroup group, IGroup destGroup)
        {
            Cursor.Current = Cursors.WaitCursor;

            base.CopyGroupToGroup(group, destGroup);
            Update();

            Cursor.Current = Cursors.Arrow;
        }

        /// <summary>
        /// Wraps the base move in a wait cursor. Unlike the copy, this method does not call Update
        /// itself.
        /// </summary>
        protected override void MoveGroupToGroup(IGroup sourceGroup, IGroup destGroup)
        {
            Cursor.Current = Cursors.WaitCursor;
            base.MoveGroupToGroup(sourceGroup, destGroup);
            Cursor.Current = Cursors.Arrow;
        }

        /// <summary>
        /// Resets scrolling, selection and focus before rebuilding, so the view starts at the top
        /// with nothing selected. Unlike Update, it neither redraws nor repaints.
        /// </summary>
        public override void InitializeView()
        {
            // first, reset the data
            TopRow = 0;
            ClearSelected();
            ClearFocused();

            BuildTree();
        }

        /// <summary>
        /// Deleting a group changes the branch structure, so the tree and the groups menu are
        /// rebuilt under a wait cursor.
        /// </summary>
        public override void DeleteGroup(IGroup group)
        {
            Cursor.Current = Cursors.WaitCursor;
            base.DeleteGroup(group);
            Update();
            Cursor.Current = Cursors.Arrow;
        }

        /// <summary>
        /// The tree is rebuilt after the base deletion so removed contacts disappear from the list.
        /// </summary>
        public override void DeleteContacts(Hashtable groupsToContacts)
        {
            base.DeleteContacts(groupsToContacts);
            Update();
        }

        /// <summary>
        /// A null destination means the personal root group, the same fallback that
        /// MoveContactsToGroup uses.
        /// </summary>
        public override void CopyContactsToGroup(IContact[] contacts, IGroup destPimGroup)
        {
            if (destPimGroup == null)
            {
                destPimGroup = RootGroupPersonal;
            }
            base.CopyContactsToGroup(contacts, destPimGroup);

            // Update is posted to the UI thread because this method can be called from the
            // drag-drop worker thread. It goes through the panel, which has a window wherever it
            // shows; the shutter's own form has none while the panel is docked.
            ContactShutter.DockablePanel.BeginInvoke(
                (MethodInvoker) delegate
                                    {
                                        Update();
                                    }
                );
        }

        /// <summary>
        /// A null destination falls back to the personal root group. No Update is posted here,
        /// unlike the copy.
        /// </summary>
        public override void MoveContactsToGroup(Hashtable groupsToContacts, IGroup destGroup)
        {
            if (destGroup == null)
            {
                destGroup = RootGroupPersonal;
            }
            base.MoveContactsToGroup(groupsToContacts, destGroup);
        }

        /// <summary>
        /// Rebuilds after the base update so changes to the group show in the tree and the groups
        /// menu.
        /// </summary>
        public override void UpdateGroup(IGroup group)
        {
            base.UpdateGroup(group);
            Update();
        }

        #endregion

        #region Properties

        /// <summary>
        /// Counts leaves of the current tree, so the value reflects the last build rather than the
        /// store.
        /// </summary>
        public int TotalContacts
        {
            get { return theTree.TotalLeaves; }
        }

        /// <summary>
        /// Reads and writes the tree's list of collapsed branch ids directly. Setting it replaces
        /// the list the tree uses.
        /// </summary>
        public ArrayList CollapsedGroupIds
        {
            get { return theTree.CollapsedBranchIds;}
            set { theTree.CollapsedBranchIds = value; }
        }
			
        #endregion

        #region Operaions for adding/editing/deleting contacts
       	
        /// <summary>
        /// Adds contact to targetGroup unless the store already has a match. In that case the
        /// "already included" message is shown, or an open one is brought forward, and nothing is
        /// added. Personal contacts are matched by foreign key; others are turned into personal
        /// contacts and matched on their whole data.
        /// </summary>
        public void AddContactToSelectedGroup(IContact contact, IGroup targetGroup)
        {
            // The service is looked up again here, replacing the field that the constructor set.
            pimService = (ContactsService)App.ServiceRegistry.Lookup(typeof(ContactsService).FullName);

            // check for dups
            if (contact.ContactType == ContactType.Personal)
            {
                IContactFilter checkForDupsParams = new ContactFilter();
                checkForDupsParams.Contact = new Contact();
                checkForDupsParams.Contact.ContactType = ContactType.Personal;
                // Only ContactType and ForeignKey are set on the filter contact, so the search
                // matches personal contacts with the same foreign key.
                checkForDupsParams.Contact.ForeignKey = contact.ForeignKey;

                IContact[] matchingContacts = pimService.GetContacts(checkForDupsParams);

                if (matchingContacts.Length > 0)
                {
                    // Only one message box is kept. An open box is brought forward instead of
                    // opening another, and OnMessageBoxClosed clears the field when it closes.
                    if(messageBox != null)
                    {
                        messageBox.BringToFront();
                        messageBox.Activate();
                    }
                    else
                    {
                        messageBox = MessageHelper.ShowMessage("contactimport","noupdatenecessary", "importedinfoalreadyincluded", null, ResourceHelper.GetResourceManager());
                        messageBox.ShowInTaskbar = true;
                        messageBox.Closed += OnMessageBoxClosed;
                    }
                    return;
                }

                // A personal contact that passed the check has its ID set to -1 before AddContact.
                // The non-personal branch below keeps the contact's ID.
                contact.ID = -1;
            }
            else
            {
                // The caller's contact is switched to Personal before the check, so it stays
                // changed even when the add is refused. The whole contact then serves as the
                // filter.
                contact.ContactType = ContactType.Personal;

                IContactFilter checkForDupsParams = new ContactFilter();
                checkForDupsParams.Contact = contact;

                IContact[] matchingContacts = pimService.GetContacts(checkForDupsParams);

                if (matchingContacts.Length > 0)
                {
                    if (messageBox != null)
                    {
                        messageBox.BringToFront();
                        messageBox.Activate();
                    }
                    else
                    {
                        messageBox = MessageHelper.ShowMessage("contactimport", "noupdatenecessary",
                            "importedinfoalreadyincluded", null, ResourceHelper.GetResourceManager());
                        messageBox.ShowInTaskbar = true;
                        messageBox.Closed += OnMessageBoxClosed;
                    }
                    return;
                }
            }

            // add the contact
            AddContact(contact, targetGroup);
        }

        /// <summary>
        /// Picks the target group from the selection. If the first selected row is a group row, its
        /// group is used. A contact row, a non-PCL row or an empty selection leaves the personal
        /// root group.
        /// </summary>
        public void AddContactToSelectedGroup(IContact contact)
        {
            List<IRowData> rows = GetSelectedRows();
            var targetPimGroup = ContactListViewController.RootGroupPersonal;
            if ((rows.Count > 0) && (rows[0] as PCLRowData != null))
            {
                PCLRowData selectedRowData = (PCLRowData)rows[0];

                if ((selectedRowData != null) && (!selectedRowData.IsContact))
                {
                    ContactTreeGroupItem targetBranch = selectedRowData.Data as ContactTreeGroupItem;
                    if (targetBranch != null)
                    {
                        targetPimGroup = targetBranch.pimGroup;
                    }
                }
            }

            AddContactToSelectedGroup(contact, targetPimGroup);
        }

        #endregion

        #region Drag and Drop methods

        /// <summary>
        /// Acts on a drop once the base class declines it. The target group comes from the row
        /// under the cursor: a contact row's parent group, a group row's own group, or the personal
        /// root when there is no row or no group item. Internal row drags go to
        /// HandleDragDropWithinPeopleShutter, call log entries become a new personal contact, and
        /// anything else goes to the import adapter.
        /// </summary>
        public override bool HandleDragDrop(DragEventArgs e, PCLRowData theRowData) 
        {
            // let the base class handle the drop first
            if (base.HandleDragDrop(e, theRowData))
                return true;

            IGroup targetPimGroup = RootGroupPersonal;
            if ((theRowData != null) && (theRowData.Data != null))
            {
                ContactTreeGroupItem targetGroup;
                ContactTreeContactItem contact = theRowData.Data as ContactTreeContactItem;

                // If a contact row's parent is not a group item, targetGroup ends up null and the
                // root group is kept.
                if (theRowData.IsContact && (contact != null))
                {
                    targetGroup = contact.parent as ContactTreeGroupItem;
                }
                else
                {
                    targetGroup = theRowData.Data as ContactTreeGroupItem;
                }

                if (targetGroup != null)
                {
                    targetPimGroup = targetGroup.pimGroup;
                }
            }

            // The format tests run in order: internal rows first, then call log entries, and only
            // other data reaches the importer.
            if (e.Data.GetDataPresent(rowDataTypeName,false)) 
            {
                // this is a drag from within the people shutter
                return HandleDragDropWithinPeopleShutter(e, theRowData, targetPimGroup);
            }
            else if (e.Data.GetDataPresent(typeof(CallLogEntry2).FullName, false))
            {
                ICallLogEntry2 entry = (ICallLogEntry2)e.Data.GetData(typeof(CallLogEntry2).FullName);

                // create a contact
                IContact newContact = new Contact();
                newContact.ContactType = ContactType.Personal;
                // Only LastName is set from the entry's name. When FirstName is empty,
                // ContactExistsWithMatchingInfo splits this name into parts for matching.
                string name = entry.Name;
                newContact.LastName = name;

                string number = entry.DialableNumber;
                string accountCode;
                // The single phone is labelled with the localized "phone" string.
                string locationType = LocalizationHelper.LoadString("phone", ResourceHelper.GetResourceManager());
                // pull out account code if any
                StringTools.ParseNumber(out number, out accountCode, number);

                // create a list of one phone
                Phone[] newPhonesList = new Phone[1];
                // ParseNumber above has split the dialable number into the number and an account
                // code. The code is attached only when it is not empty, and the phone also becomes
                // the default phone.
                newPhonesList[0] = new Phone(locationType, number);
                newPhonesList[0].ContactType = ContactType.Personal;
                if (accountCode.Length > 0)
                {
                    newPhonesList[0].AccountCodes = new IAccountCode[] { new AccountCode(accountCode) };
                }
                newContact.Phones = newPhonesList;
                newContact.DefaultPhone = newPhonesList[0];

                // When the target group already has a same-named contact holding this phone, the
                // "already included" message is shown instead of adding a duplicate.
                if (ContactExistsWithMatchingInfo (newContact, targetPimGroup))
                {
                    if(messageBox != null)
                    {
                        messageBox.BringToFront();
                        messageBox.Activate();
                    }
                    else
                    {
                        messageBox = MessageHelper.ShowMessage("contactimport", "noupdatenecessary", "importedinfoalreadyincluded", null, ResourceHelper.GetResourceManager());
                        messageBox.ShowInTaskbar = true;
                        messageBox.Closed += OnMessageBoxClosed;
                    }
                }
                else
                {
                    // add the contact
                    AddContact(newContact, targetPimGroup);
                }
            }
            else
            {
                // Data kept during drag enter is imported when it is an IItem array. Otherwise the
                // drag event itself is passed, and the adapter reads its data on the worker
                // thread.
                if ((dragBuffer != null) && (dragBuffer is IItem[]))
                    ContactImportCheckerAdapter.ImportWithProgressDisplay( dragBuffer, this, targetPimGroup );
                else
                    ContactImportCheckerAdapter.ImportWithProgressDisplay(e, this, targetPimGroup);
            }

            // Cleared after the call log and import paths. The internal-drag return above leaves
            // the buffer as it is.
            dragBuffer = null;

            // Every drop that reaches here returns true; an internal drag returns whatever
            // HandleDragDropWithinPeopleShutter gives.
            return true;
        }

        /// <summary>
        /// This function handles a drag and drop from within the people shutter. It processes the
        /// drop based on whether it is a move or a copy 
        /// </summary>
        private bool HandleDragDropWithinPeopleShutter(DragEventArgs e, IRowData theRowData, IGroup targetPimGroup)
        {
            // The shutter's selected rows, not only the dragged one, are moved or copied. Contacts
            // already in the target group are skipped. If any group row is selected, the last one
            // found becomes the source and the contacts are ignored.
            ContactTreeGroupItem souceGroup = null;
            List<IRowData> targetRows = ContactShutter.GetSelectedRows();
            // groupToContact maps each source group to an ArrayList of its selected contacts, the
            // shape MoveContactsToGroup takes; contacts holds the same items flat for copying.
            // Example: c1 and c2 from group A and c3 from B give {A:[c1,c2], B:[c3]} and a list of
            // three.
            Hashtable groupToContact = new Hashtable(targetRows.Count);
            List<IContact> contacts = new List<IContact>(targetRows.Count);
            foreach (IRowData target in targetRows)
            {
                var targetData = target as PCLRowData;
                if (targetData.IsContact)
                {
                    // this is the guy we dragged
                    ContactTreeContactItem sourceContact = target.Data as ContactTreeContactItem;
                    if (sourceContact != null)
                    {
                        ContactTreeGroupItem parentGroup = sourceContact.parent as ContactTreeGroupItem;

                        // if it isn't in the same group, then we can move it, otherwise it's a noop
                        if ((parentGroup != null) && (parentGroup.pimGroup != targetPimGroup))
                        {
                            // add to our hash table
                            if (!groupToContact.ContainsKey(parentGroup.pimGroup))
                            {
                                groupToContact[parentGroup.pimGroup] = new ArrayList();
                            }

                            ArrayList contactList = groupToContact[parentGroup.pimGroup] as ArrayList;
                            if (contactList != null)
                            {
                                contactList.Add(sourceContact.pimContact);
                            }
                            contacts.Add(sourceContact.pimContact);
                        }
                    }
                }
                else
                {
                    // it's a group, save the reference
                    souceGroup = target.Data as ContactTreeGroupItem;
                }
            }

            if (souceGroup == null)
            {
                if (contacts.Count > 0)
                {
                    // moving a contact
                    if ((e.Effect & DragDropEffects.Copy) == DragDropEffects.Copy)
                    {
                        // get the array of contacts
                        IContact[] contactArray = contacts.ToArray();

                        // The copy runs through the delegate's BeginInvoke on a thread-pool
                        // thread, so the drop returns at once. CopyContactsToGroup then posts its
                        // Update back to the UI thread.
                        MethodInvoker del = delegate() { CopyContactsToGroup(contactArray, targetPimGroup); };

                        // call back the copy
                        del.BeginInvoke(null, null);
                    }
                    else
                    {
                        // The move also runs asynchronously, with the group-to-contacts map
                        // captured by the delegate.
                        MethodInvoker del = delegate() 
                                                {
                                                    MoveContactsToGroup(
                                                        groupToContact, targetPimGroup);
                                                };

                        // call back the move
                        del.BeginInvoke(null, null);
                    }
                }
            }
            else
            {
                // if it's the same group, do nothing
                if (souceGroup.pimGroup == targetPimGroup)
                    return true;

                // if the target is the same as where it's already, do nothing
                if ((theRowData != null) && (theRowData.Data is ContactTreeGroupItem) &&
                    (souceGroup.parent == (theRowData.Data as ContactTreeGroupItem)))
                    return true;

                // A selected group dropped into one of its own subgroups (the dragged row, which
                // DragEnter checked, may be another selected row) would be copied into itself
                // without end, so nothing is done
                ListViewTreeNode overNode = (theRowData == null) ? null : theRowData.Data as ListViewTreeNode;
                // The branch under the cursor is the group row's own branch, or the contact row's
                // parent. With no row there is no branch, and the nesting test is skipped.
                ListViewTreeBranch overBranch = (overNode as ListViewTreeBranch) ?? ((overNode == null) ? null : overNode.parent);
                if ((overBranch != null) && souceGroup.IsParentOf(overBranch))
                    return true;
			
                // we're dragging a group
                if ((e.Effect & DragDropEffects.Copy) == DragDropEffects.Copy)
                {
                    // copy the group to the new group
                    CopyGroupToGroup(souceGroup.pimGroup, targetPimGroup);
                }
                else
                {
                    // we're moving
                    MoveGroupToGroup(souceGroup.pimGroup, targetPimGroup);
                }
            }
		
            // Returns false after the contact or group work is started, or when there were no
            // contacts to handle. It returns true only for the skipped group drops above.
            return false;
        }
        /// <summary>
        /// Detaches itself and forgets the message box, so the next duplicate or error opens a new
        /// one.
        /// </summary>
        void OnMessageBoxClosed(object sender, EventArgs e)
        {
            if (messageBox != null)
            {
                messageBox.Closed -= OnMessageBoxClosed;
                messageBox = null;
            }
        }

        /// <summary>
        /// Sets the drop effect when a drag enters a row, and returns true whenever the base class
        /// declines. For internal drags it sets None for drops that would change nothing or put a
        /// group under itself, and otherwise picks Copy or Move. For external data it accepts call
        /// log entries, importable PIM data and registered drag sources.
        /// </summary>
        public override bool HandleDragEnter(DragEventArgs e, PCLRowData theRowData) 
        {
            // Cleared first; CanImportContacts below may fill it again for the drop.
            dragBuffer = null;

            if (base.HandleDragEnter(e, theRowData))
                return true;

            ContactTreeGroupItem overTarget = null;
            // overTarget is set only when the row under the cursor is a group row.
            if ((theRowData != null) && (theRowData.Data != null) && (!theRowData.IsContact))
            {
                overTarget = theRowData.Data as ContactTreeGroupItem;
            }

            if (e.Data.GetDataPresent(rowDataTypeName,false)) 
            {
                PCLRowData sourceRowData = e.Data.GetData(rowDataTypeName) as PCLRowData;

                // Over a group row, the effect is set to None for a group that IsParentOf the
                // target and for a contact dropped onto its current parent. Each refusal also
                // keeps focus on the source row.
                if ( (overTarget != null) && ( sourceRowData != null ) && (sourceRowData.Data != null) ) 
                {
                    if (!sourceRowData.IsContact)
                    {
                        // if group to group drag or contact group to parent group drag
                        ContactTreeGroupItem sourceGroup = sourceRowData.Data as ContactTreeGroupItem;
                        if ((sourceGroup != null) && (sourceGroup.IsParentOf(overTarget)))
                        {
                            e.Effect = DragDropEffects.None;
                            if (!sourceRowData.IsFocused)
                            {
                                SetFocused(sourceRowData);
                            }
                            return true;
                        }
                    }
                    else
                    {
                        // if contact to group drag
                        ContactTreeContactItem contact = sourceRowData.Data as ContactTreeContactItem;
                        if ((contact != null) && (contact.parent == overTarget))
                        {
                            e.Effect = DragDropEffects.None;
                            if (!sourceRowData.IsFocused)
                            {
                                SetFocused(sourceRowData);
                            }
                            return true;
                        }
                    }
                } 
                else if ( (overTarget == null) && (theRowData != null) && (sourceRowData != null) &&
                    ( sourceRowData.Data != null) ) 
                {
                    // if group to contacts drag or contact group to parent group drag
                    ContactTreeContactItem overTargetContact = theRowData.Data as ContactTreeContactItem;
                    if (!sourceRowData.IsContact)
                    {
                        ContactTreeGroupItem sourceGroup = sourceRowData.Data as ContactTreeGroupItem;
                        if ((sourceGroup != null) && (overTargetContact != null) && 
                            ( sourceGroup.IsParentOf(overTargetContact.parent) || (sourceGroup == overTargetContact.parent) ) )
                        {
                            e.Effect = DragDropEffects.None;
                            if (!sourceRowData.IsFocused)
                            {
                                SetFocused(sourceRowData);
                            }
                            return true;
                        }
                    }
                    else
                    {
                        // if contacts to contacts drag
                        ContactTreeContactItem sourceContact = sourceRowData.Data as ContactTreeContactItem;
                        if ((sourceContact != null) && (overTargetContact != null))
                        {
                            ContactTreeGroupItem sourceGroup = sourceContact.parent as ContactTreeGroupItem; 
                            ContactTreeGroupItem targetGroup = overTargetContact.parent as ContactTreeGroupItem;

                            // If either contact has no group parent, the effect is left unchanged
                            // and true is returned.
                            if (sourceGroup == null || targetGroup == null)
                            {
                                return true;
                            }

                            if (sourceGroup.pimGroup == targetGroup.pimGroup)
                            {
                                e.Effect = DragDropEffects.None;
                                if (!sourceRowData.IsFocused)
                                {
                                    SetFocused(sourceRowData);
                                }
                                return true;
                            }
                        }
                    }
                }

                // drag to blank space of contacts tree to remove from any group
                if (theRowData == null && sourceRowData != null && sourceRowData.IsContact)
                {
                    // A drop on empty space targets the root group, so a contact already directly
                    // in the root is refused.
                    ContactTreeContactItem sourceContact = sourceRowData.Data as ContactTreeContactItem;
                    if (sourceContact != null)
                    {
                        ContactTreeGroupItem parentGroup = sourceContact.parent as ContactTreeGroupItem ;
                        if (parentGroup != null && parentGroup.pimGroup == ContactListViewController.RootGroupPersonal)
                        {
                            e.Effect = DragDropEffects.None;
                            if (!sourceRowData.IsFocused)
                            {
                                SetFocused(sourceRowData);
                            }
                            return true;
                        }
                    }                
                }

                // Bit 8 of KeyState is the Ctrl key, which turns a move into a copy. Mono's X11
                // drop target leaves KeyState 0, so there the Ctrl key held is read instead.
                if ( (e.KeyState & 8) == 8 || (Type.GetType("Mono.Runtime") != null && (Control.ModifierKeys & Keys.Control) == Keys.Control) ) 
                {
                    // if control key is pressed
                    e.Effect = DragDropEffects.Copy;
                } 
                else if (theRowData == null && sourceRowData != null && !View.Control.Visible)
                {
                    // A drop on empty space while the view's control is hidden becomes a copy
                    // rather than a move.
                    e.Effect = DragDropEffects.Copy;
                }
                else 
                {
                    e.Effect = DragDropEffects.Move;
                }
                // Focus follows the row under the cursor and is remembered, so HandleDragLeave can
                // clear it.
                if ( (theRowData != null) && (!theRowData.IsFocused) ) 
                {
                    SetFocused(theRowData);
                    lastFocused = theRowData;
                }
            } 
            else if (e.Data.GetDataPresent(typeof(ContactDragData))) 
            {
                // Contact drag data only moves focus; no effect is set here.
                if (theRowData != null) 
                {
                    SetFocused(theRowData);
                    lastFocused = theRowData;
                }
            } 
            else if (e.Data.GetDataPresent(typeof(CallLogEntry2))) 
            {
                // Call log entries are always copied, since the drop creates a new contact from
                // them.
                e.Effect = DragDropEffects.Copy;				
            } 
            else if (PIMSynchronizerService.CanImportContacts(e.Data, out dragBuffer))
            {
                // CanImportContacts also stores the parsed data in dragBuffer for HandleDragDrop.
                e.Effect = DragDropEffects.Copy;				
            } 
            else 
            {
                // Other data is offered to a registered drag source, and its required effect is
                // used. A failure in its HandleDragEnter is logged and shown in the single message
                // box, but the effect stays set and focus still moves.
                IDragSource theSource = DragSourceManager.GetSourceFromEvent(e);
                if (theSource != null) 
                {
                    e.Effect = theSource.RequiredEffect;

                    try 
                    {
                        theSource.HandleDragEnter();
                    } 
                    catch (Exception exc) 
                    {

                        Log.LogException("PCL", exc);

                        string title = LocalizationHelper.LoadString("drop", ResourceHelper.GetResourceManager());
                        string msgTitle = LocalizationHelper.LoadString("erroruppercase", ResourceHelper.GetResourceManager());
                        if(messageBox != null)
                        {
                            messageBox.BringToFront();
                            messageBox.Activate();
                        }
                        else
                        {
                            messageBox = MessageBoxForm.ShowMessage( title, msgTitle, exc.Message, exc.StackTrace, string.Empty);
                            messageBox.ShowInTaskbar = true;
                            messageBox.Closed += OnMessageBoxClosed;
                        }
                    }
                    if (theRowData != null) 
                    {
                        SetFocused(theRowData);
                        lastFocused = theRowData;
                    }
                } 
                else 
                {
                    // Nothing recognised, so the drop is refused.
                    e.Effect = DragDropEffects.None;
                }
            }
		
            return true;
        }

        /// <summary>
        /// Resets the buffer and undoes any focus that a drag set over this list.
        /// </summary>
        public override void HandleDragLeave() 
        {
            dragBuffer = null;
            if (lastFocused != null) 
            {
                ClearFocused();
                lastFocused = null;
            }
        }

        #endregion

        #region IDisposable Members

        private bool disposed = false;
        /// <summary>
        /// Unsubscribes and unregisters only on the first call, guarded by the disposed flag.
        /// base.Dispose runs on every call.
        /// </summary>
        public override void Dispose()
        {
            if (!disposed)
            {
                disposed = true;  // so we don't get a second untegistration below

                // unsubscribe from changes of the contacts service
                if (pimService != null)
                {
                    pimService.PIMChanged -= OnPIMChanged;
                }

                // unregister action handlers:
                SyriFen.Framework.ActionListService.Instance.UnregisterAction("ActImportContacts");
                SyriFen.Framework.ActionListService.Instance.UnregisterAction("AddContactWithInitInfo");
                SyriFen.Framework.ActionListService.Instance.UnregisterAction("CreateContact");
            }
            base.Dispose();
        }

        #endregion
		
        #region ContactImportCheckerAdapter

        /// <summary>
        /// Singleton that runs one contact import at a time. ImportWithProgressDisplay stores the
        /// source, view and target group on the instance under synchObject and starts Execute on a
        /// background thread. Execute releases them and clears the active flag when it ends, and
        /// calls made in the meantime are dropped.
        /// </summary>
        private class ContactImportCheckerAdapter
        {
            private static ContactImportCheckerAdapter instance = null;
            private static readonly object synchObject = new object();
            /// <summary>
            /// Created lazily on first access; the constructor is private, so this is the only
            /// instance.
            /// </summary>
            public static ContactImportCheckerAdapter Instance
            {
                get
                {
                    lock (typeof(ContactImportChecker))
                    {
                        if (instance == null)
                        {
                            instance = new ContactImportCheckerAdapter();
                        }
                        return instance;
                    }
                }
            }

            private ContactImportCheckerAdapter()
            {
            }

            public static void ImportWithProgressDisplay(object o, PCLViewController parent, IGroup targetPimGroup)
            {
                lock (synchObject)
                {
                    // While an import is running this call returns without importing, and nothing
                    // queues it.
                    if (Instance.active)
                    {
                        // skip this - there is a dialog up showing import progress
                        return;
                    }
                    Instance.active = true;
                    // The source kind is chosen in order: a drag event, an IItem array, any other
                    // array, or else a warning and rejection. An array whose elements are not
                    // IAddressBookItem becomes null, and Execute then finds no contacts.
                    if (o is DragEventArgs)
                    {
                        instance.e = o as DragEventArgs;
                    }
                    else if (o is IItem[])
                    {
                        Instance.draggedItems = o as IItem[];
                    }
                    else if (o is Array)
                    {
                        Instance.contacts = o as IAddressBookItem[];
                    }
                    else
                    {
                        Log.LogWarning("ContactImportCheckerAdapter", "Attempted drag and drop from unsupported PIM");
                        Instance.active = false;
                        return;
                    }

                    Instance.parent = parent ;

                    Instance.targetPimGroup = targetPimGroup;
                    try
                    {
                        // The worker is a background thread, so it does not keep the process
                        // alive. If starting it throws, active is reset before rethrowing so later
                        // imports are not blocked.
                        new Thread(Execute) { IsBackground = true }.Start();
                        
                    }
                    catch (Exception )
                    {
                        Instance.active = false;
                        throw;
                    }
                }
            }

            private IAddressBookItem[] contacts;
            private DragEventArgs e;
            private IItem[] draggedItems;
            private PCLViewController parent;
            private IGroup targetPimGroup;
            private bool active = false;
            /// <summary>
            /// Runs on the worker thread. It opens a progress form that gets the view's Update as a
            /// callback, reads contacts from whichever source was stored, converts them and hands
            /// them to ContactImportChecker for the target group. Cancelling in the form, or ending
            /// with no contacts, returns early.
            /// </summary>
            private static void Execute()
            {
                ContactImportProgressForm form = null;
                try
                {
                    form = new ContactImportProgressForm(Instance.parent.Update);

                    // first get the contacts from the transfer
                    IAddressBookItem[] newContacts = null;
                    string message ;


                    if (instance.e != null)
                    {
                        newContacts = PIMSynchronizerService.GetContacts(Instance.e.Data, form);
                        if (((IImportController)form).Cancel)
                        {
                            return;
                        }
                    }
                    else if (Instance.draggedItems != null)
                    {
                        newContacts = PIMSynchronizerService.GetContacts(Instance.draggedItems, form);
                        if (((IImportController)form).Cancel)
                        {
                            return;
                        }
                    }
                    else if (Instance.contacts != null)
                    {
                        // A plain contact list needs no reading, so the status shows the count at
                        // 100 of 100 straight away. For example, 12 contacts are formatted into
                        // the localized "xcontacts" text.
                        message = LocalizationHelper.LoadString("xcontacts", ResourceHelper.GetResourceManager());
                        message = string.Format(message, Instance.contacts.Length);
                        ((IImportController)form).Status = new ImportStatus(message, 100, 100);
                        newContacts = Instance.contacts;
                    }
                    if (newContacts == null)
                    {
                        return;
                    }

                    ((IImportController)form).Status = new ImportStatus(false);
                    // convert to ArrayList of IContacts
                    ArrayList convertedContacts = ContactShutterUtilities.ConvertAddressBookItemsToContacts(newContacts);

                    // process the imports
                    if (convertedContacts != null)
                    {
                        ContactImportChecker.Instance.ProcessImports(convertedContacts, Instance.targetPimGroup, true) ;
                    }
                    else
                    {
                        Log.LogWarning("ContactImportCheckerAdapter", "Attempted drag and drop from unsupported PIM");
                    }

                }
                catch (Exception exc)
                {
                    Log.LogException("ContactImportCheckerAdapter", exc);
                }
                finally
                {
                    // The finally block runs on every exit, including cancel and early returns, so
                    // stored data is released, the form is closed and active is cleared. When the
                    // form has a window handle, Close goes through Invoke so it runs on the thread
                    // that owns that handle.
                    Instance.CleanUp();
                    if (form != null)
                    {
                        if (form.IsHandleCreated)
                        {
                            form.Invoke(new MethodInvoker(form.Close));
                        }
                        else
                        {
                            form.Close();
                        }
                    }
                    Instance.active = false;
                }
            }

            /// <summary>
            /// Drops the references to the source data, the view and the group, so the singleton
            /// does not keep them alive between imports.
            /// </summary>
            private void CleanUp()
            {
                contacts = null;
                e = null;
                draggedItems = null;
                targetPimGroup = null;
                parent = null;
            }
        }

        #endregion
    }
}

/*
 * Keeps contacts imported from PIM address books in step with their source items. Initialize
 * starts a background full pass that syncs every PIM contact, or makes it personal, or deletes it,
 * and attaches a Monitor to each live source item. Later item changes then flow through
 * Update(contact, item). PIMChanged events from the contacts service add monitors or drop them as
 * contacts are created, retyped or destroyed. Imports from drag data run either on the caller's
 * thread or as ImportJobs queued to one worker thread that reports progress through an
 * IImportController. The started flag is set last in Initialize and cleared first in Shutdown, so
 * the loops stop early; Shutdown then tears down the monitors, the job worker and the singleton in
 * turn.
 */
using System;
using System.Collections;
using System.Threading;
using SyriFen.Application;
using SyriFen.BootStrapper;
using SyriFen.PIMFramework;
using SyriFen.Controls;
using SyriFen.Contacts;
using SyriFen.DesktopAssistant.PIM;
using SyriFen.Framework;
using static SyriFen.Framework.App;
using SyriFen.Library;
using SyriFen.PIM;
using SyriFen.Search;
using System.Windows.Forms;
using OutlookPIM = SyriFen.PIM;

namespace SyriFen.PIMFramework.Services
{
	/// <summary>
	/// This class updates contacts that are imported from PIM systems.
	/// </summary>
	[SyriFen.BootStrapper.Prerequisite("SyriFen.DesktopAssistant.PIM.PIMServices")]
	[SyriFen.BootStrapper.Bootable(BootableType.Service)]
    [SyriFen.BootStrapper.Prerequisite("SyriFen.Contacts.ContactsService")]
    public class PIMSynchronizerService : StandardService, IBootable
    {
        /// <summary>
        /// Tag for most log calls here; the batch-write failures in the full pass log under
        /// "PIMSync" instead.
        /// </summary>
        private const string LogContext = "PIMSyncrhonizerService";
		/// <summary>
		/// Singleton created lazily by Instance and reset to null by Shutdown, so a later Instance
		/// access builds a fresh, unstarted service.
		/// </summary>
		private static PIMSynchronizerService instance;
        /// <summary>
        /// Runs the full sync pass. Shutdown calls PollStop on it, and the pass polls Interrupted
        /// to stop early.
        /// </summary>
        private readonly Library.InterruptableMethodInvoker invoker = new Library.InterruptableMethodInvoker();
        /// <summary>
        /// Set in Initialize and cleared in Shutdown, so the methods that use it must run in
        /// between.
        /// </summary>
        private SyriFen.Contacts.IContactManager contactsService;
        /// <summary>
        /// Maps a contact ID to its Monitor, with at most one monitor per ID; every access locks
        /// pool.SyncRoot.
        /// </summary>
        private readonly Hashtable pool = new Hashtable();
        
        /// <summary>
        /// These static wrappers forward unchanged to SyncTools, so callers reach the sync
        /// operations through the service type.
        /// </summary>
        public static void MakeContactPersonal(SyriFen.Contacts.IContact contact)
        {
            SyncTools.MakeContactPersonal(contact);
        }

        public static void SyncContactEMail(SyriFen.Contacts.IContact target, SyriFen.Contacts.IContact source)
        {
            SyncTools.SyncContactEMail(target, source);
        }

        public static void SyncContactPhone(SyriFen.Contacts.IContact target, SyriFen.Contacts.IContact source)
        {
            SyncTools.SyncContactPhone(target, source);
        }

        public static void SyncContactMessengers(SyriFen.Contacts.IContact target, SyriFen.Contacts.IContact source)
        {
            SyncTools.SyncContactMessengers(target, source);
        }

        public static void SyncContactInfo(SyriFen.Contacts.IContact target, SyriFen.Contacts.IContact source)
        {
            SyncTools.SyncContactInfo(target, source);
        }

        public static void SyncContact(SyriFen.Contacts.IContact target, SyriFen.Contacts.IContact source)
        {
            SyncTools.SyncContact(target, source);
        }

        public static OutlookPIM.IAddressBookItem SyncContact(SyriFen.Contacts.IContact contact)
        {
            // Only PIM contacts that carry a foreign key have a source item to read from, so
            // anything else yields null without opening a view.
            if (contact.ContactType != ContactType.PIM)
                return null;

            if (contact.ForeignKey.Length < 1)
                return null;

            OutlookPIM.IAddressBookItem item;
            using (OutlookPIM.PIMView view = new OutlookPIM.PIMView())
            {
                item = view.GetObject(contact.ForeignKey) as OutlookPIM.IAddressBookItem;
                if (item != null)
                    SyncContact(contact, item);
            }
            // The caller gets the source item back and can tell from it whether the key still
            // resolved; null means no sync took place.
            return item;
        }

        /// <summary>
        /// The ImportContacts overloads go through Instance, so they create the singleton if it
        /// doesn't exist yet. Only the controller overload queues work; the others import on the
        /// calling thread.
        /// </summary>
        public static bool ImportContacts(IEnumerable items, SyriFen.Contacts.IGroup group)
        {
            return Instance.Import(items, group);
        }
        public static bool ImportContacts(IDataObject data, SyriFen.Contacts.IGroup group)
        {
            return Instance.Import(data, group);
        }

        public static bool ImportContacts(IDataObject data, SyriFen.Contacts.IGroup group, IImportController controller)
        {
            return Instance.Import(data, group, controller);
        }

        /// <summary>
        /// Decides by the first element only: true when it is an address book item, false when it
        /// is not or the collection is empty. For example [item, "text"] gives true and ["text",
        /// item] gives false.
        /// </summary>
        public static bool CanImportContacts(ICollection items)
        {
            foreach (object item in items)
            {
                if (!(item is OutlookPIM.IAddressBookItem))
                    break;

                return true;
            }

            return false;
        }

        /// <summary>
        /// sourceData is filled only when the dragged data is a collection; for a single object it
        /// stays null.
        /// </summary>
        public static bool CanImportContacts(IDataObject dragdata, out object sourceData)
        {
            return CanImport(dragdata, out sourceData);
        }

		private PIMSynchronizerService()
		{
			// A new instance starts unstarted; only Initialize turns the flag on.
			started = false;
		}

        /// <summary>
        /// Reads the drag data through a short-lived view, then returns null instead of collecting
        /// items while the service is not started.
        /// </summary>
        public static OutlookPIM.IAddressBookItem[] GetContacts(IDataObject data, IImportController importer)
        {
            object value;
            using (OutlookPIM.PIMView view = new OutlookPIM.PIMView())
                value = view.GetObject(data);

            return instance.started ? GetContacts(value, importer) : null;
        }

        /// <summary>
        /// Synchronous import: items are read and written on the caller's thread, with no progress
        /// reporting and no cancel.
        /// </summary>
        private bool Import(IDataObject data, SyriFen.Contacts.IGroup group)
        {
            using (OutlookPIM.PIMView view = new OutlookPIM.PIMView())
                return Import(GetContacts(view.GetObject(data), null), group);
        }

        /// <summary>
        /// Queues the import and returns at once, so true means the job was queued, not that any
        /// contact was written. The drag data is resolved here on the caller's thread; collecting
        /// items and writing contacts happen later on the worker.
        /// </summary>
        private bool Import(IDataObject data, SyriFen.Contacts.IGroup group, IImportController controller)
        {
            object value = null;

            if (CanImportContacts(data, out value))
            {
                ImportJob job = new ImportJob();
                job.Service = this;
                job.Controller = controller;
                using (OutlookPIM.PIMView view = new OutlookPIM.PIMView())
                {
                    // The value from CanImportContacts is replaced by a fresh read, so the job
                    // always holds the resolved object, even when sourceData was left null for a
                    // single item.
                    value = view.GetObject(data);
                    job.Data = value;
                }
                job.Group = group;

                // Enqueue and Set happen under the queue lock, so the worker either sees the job
                // on its next check or is woken by the event.
                lock (Jobs.SyncRoot)
                {
                    Jobs.Enqueue(job);
                    JobsWaiter.Set();
                }

                return true;
            }

            return false;
        }

	    /// <summary>
	    /// Each item is matched by foreign key to an existing contact or gets a new one. Contacts
	    /// whose ID is -1 are collected for CreateContacts in the group. Stored contacts go to
	    /// UpdateContacts only when syncing changed them compared with the clone taken before.
	    /// </summary>
	    private bool Import(IEnumerable items, SyriFen.Contacts.IGroup group)
		{
		    ArrayList ins = new ArrayList();
		    ArrayList upd = new ArrayList();
		    bool finished = false;

		    foreach (OutlookPIM.IAddressBookItem item in items)
		    {
		        SyriFen.Contacts.IContact target = GetTargetContact(item, group);
		        try
		        {
		            // The clone is taken before syncing so the Equals check below can tell whether
		            // anything changed; unchanged contacts cause no write.
		            SyriFen.Contacts.IContact copy = (SyriFen.Contacts.IContact)((ICloneable)target).Clone();
		            SyncContact(target, item);

		            if (target.ID != -1)
		            {
		                if (!copy.Equals(target))
		                    upd.Add(target);
		            }
		            else
		                ins.Add(target);
		        }
		        catch (Exception e)
		        {
		            // A failure on one item is logged, and that item is left out of both lists
		            // while the rest still import.
		            Log.LogException(LogContext, e);
		        }
		        // finished turns true once any item has been enumerated, even one whose sync
		        // failed, so only an empty sequence returns false.
		        finished = true;
		    }

		    // Inserts are written before updates, each kind in a single call.
		    if (ins.Count > 0)
		    {
		        SyriFen.Contacts.IContact[] c = (SyriFen.Contacts.IContact[]) ins.ToArray(typeof (SyriFen.Contacts.IContact));
		        this.contactsService.CreateContacts(c, group);
		    }

		    if (upd.Count > 0)
		    {
		        SyriFen.Contacts.IContact[] c = (SyriFen.Contacts.IContact[]) upd.ToArray(typeof (SyriFen.Contacts.IContact));
		        this.contactsService.UpdateContacts(c);
		    }

		    return finished;
		}

        private static bool CanImport(IDataObject dragdata, out object sourceData)
        {
            sourceData = null;
            try
            {
                object data;
                using (OutlookPIM.PIMView view = new OutlookPIM.PIMView())
                    data = view.GetObject(dragdata);
                
                // A collection is handed back as sourceData and checked through CanImportContacts.
                // Any other result is wrapped in a one-element array so the same first-element
                // test applies.
                if (data is ICollection)
                {
                    sourceData = data;
                    return CanImportContacts((ICollection) data);
                }

                return CanImportContacts(new object[] {data});
            }
            catch (OutlookPIM.OutlookEx.ProfileException)
            {
                // A wrong PIM profile shows the shared warning box instead of being logged; any
                // other failure is logged. Both cases report false.
                ShowProfileException();
            }
            catch (Exception e)
            {
                Log.LogException(LogContext, e);
            }

            return false;
        }
        
        /// <summary>
        /// One queued import. It acts as its own IImportController for GetContacts, so cancellation
        /// comes either from its Cancel flag, which Shutdown sets, or from the caller's controller.
        /// Status updates pass straight through to the caller's controller.
        /// </summary>
        private class ImportJob : IImportController
        {
            public PIMSynchronizerService Service;
            public object Data;
            public SyriFen.Contacts.IGroup Group;
            public IImportController Controller;

            /// <summary>
            /// Reports a running status before importing and a finished status afterwards. The
            /// finished status is sent even when collection was cancelled or the service stopped
            /// and items is null.
            /// </summary>
            public void Execute()
            {
                ICollection items = PIMSynchronizerService.GetContacts(this.Data, this);
                if (items != null)
                {
                    Controller.Status = new ImportStatus(false);
                    Service.Import(items, Group);
                }
                Controller.Status = new ImportStatus(true);
            }

            ImportStatus IImportController.Status
            {
                set { Controller.Status = value; }
            }

            bool IImportController.Cancel
            {
                get { return Cancel || Controller.Cancel; }
            }

            public bool Cancel;
        }

        /// <summary>
        /// Collects address book items from a resolved drag object: the elements of a collection
        /// that are address book items, plus the object itself when it is one. Returns null when
        /// the controller cancels or a running service stops mid-loop. An exception is logged, and
        /// the items gathered so far are returned.
        /// </summary>
        public static OutlookPIM.IAddressBookItem[] GetContacts(object data, IImportController ctrl)
        {
            ArrayList items = new ArrayList();
            try
            {
                if (data is ICollection)
                {
                    ICollection collection = (ICollection)data;
                    int count = collection.Count;

                    int done = 0;
                    foreach (object entry in collection)
                    {
                        if (ctrl != null && ctrl.Cancel)
                            return null;

                        // Checked only when a singleton exists; without one, the loop runs to the
                        // end.
                        if (instance != null && !instance.started)
                            return null;

                        // done counts every entry, skipped ones included, so progress reads
                        // against the whole collection. With 10 entries where the 3rd is an item,
                        // its status shows 3 of 10.
                        done++;
                        if (entry is OutlookPIM.IAddressBookItem)
                        {
                            items.Add(entry);
                            if (ctrl != null)
                                ctrl.Status = new ImportStatus(((OutlookPIM.IAddressBookItem)entry).Name, done, count);
                        }
                    }
                }

                if (data is OutlookPIM.IAddressBookItem)
                    items.Add(data);
            }
            catch (Exception e)
            {
                Log.LogException(LogContext, e);
            }

            return (OutlookPIM.IAddressBookItem[])items.ToArray(typeof(OutlookPIM.IAddressBookItem));
        }

        /// <summary>
        /// Reuses the contact already indexed under the source's foreign key and makes sure it also
        /// belongs to group. Otherwise it returns a new Contact for Import to create.
        /// </summary>
        private SyriFen.Contacts.IContact GetTargetContact(SyriFen.Contacts.IContact source, SyriFen.Contacts.IGroup group)
        {
            SyriFen.Contacts.IContact ct = PIMServices.FKIndex.RetrieveContact(source.ForeignKey);
            if (ct != null)
            {
                SyriFen.Contacts.IContactFilter filter = new SyriFen.Contacts.ContactFilter();
                filter.Contact.ID = ct.ID;
                filter.Group = group;

                // The filter matches this contact's ID within group, so an empty result means the
                // contact is not yet in that group.
                if (this.contactsService.GetContacts(filter).Length == 0)
                    this.contactsService.AddContactToGroup(ct, group);
                return ct;
            }
            return new SyriFen.Contacts.Contact();
        }

        /// <summary>
        /// Follows one source item for one contact: the item's Changed events run Update on the
        /// owning service. OnChange and Shutdown lock on the contact, so Shutdown waits for any
        /// update in progress before it clears the fields.
        /// </summary>
        internal class Monitor
        {
            private PIMSynchronizerService Updater;
            private SyriFen.Contacts.IContact Contact;
            private OutlookPIM.IAddressBookItem Item;

            private void OnChange(OutlookPIM.IAddressBookItem item)
            {
                lock (Contact)
                {
                    if (Updater != null)
                    {
                        // The latest item is kept as the monitored one before the update runs.
                        Item = item;
                        Updater.Update(Contact, Item);
                    }
                }
            }

            /// <summary>
            /// Handler for the item's Changed event; items that are not address book items are
            /// ignored.
            /// </summary>
            private void OnChange(object sender, OutlookPIM.ItemChangedEventArgs e)
            {
                OutlookPIM.IAddressBookItem item = e.Item as OutlookPIM.IAddressBookItem;
                if (item != null)
                    OnChange(item);
            }

            public Monitor(PIMSynchronizerService updater, SyriFen.Contacts.IContact contact, OutlookPIM.IAddressBookItem item)
            {
                Updater = updater;
                Contact = contact;
                Item = item;

                Item.Changed += new OutlookPIM.ItemChangedEventHandler(OnChange);
            }

            public void Shutdown()
            {
                try
                {
                    lock (Contact)
                    {
                        // A new delegate for the same method and target removes the one added in
                        // the constructor, because delegate equality compares target and method.
                        Item.Changed -= new OutlookPIM.ItemChangedEventHandler(OnChange);
                        Updater = null;
                        Contact = null;
                        Item = null;
                    }
                }
                catch (Exception e)
                {
                    // Errors while detaching are logged, so one failing monitor doesn't stop the
                    // caller's loop over the pool.
                    Log.LogException(LogContext, e);
                }
            }
        }

        /// <summary>
        /// A monitor is added only when the contact ID has none. A second call for the same ID
        /// keeps the existing monitor and ignores the new item.
        /// </summary>
        private void AddMonitor(SyriFen.Contacts.IContact contact, OutlookPIM.IAddressBookItem item)
        {
            Monitor monitor;

            lock (this.pool.SyncRoot)
            {
                monitor = (Monitor) this.pool[contact.ID];
                if (monitor == null)
                {
                    monitor = new Monitor(this, contact, item);
                    this.pool.Add(contact.ID, monitor);
                }
            }
        }

        /// <summary>
        /// The monitor is removed and shut down under the pool lock, so a concurrent AddMonitor
        /// never finds a monitor that is being shut down. An unknown ID does nothing.
        /// </summary>
        private void RemoveMonitor(int id)
        {
            Monitor monitor;

            lock (this.pool.SyncRoot)
            {
                monitor = (Monitor) this.pool[id];
                if (monitor != null)
                {
                    this.pool.Remove(id);
                    monitor.Shutdown();
                }
            }
        }

        /// <summary>
        /// Handler for the contacts service's PIMChanged event. started is checked before the
        /// switch and inside each loop, so a Shutdown stops processing mid-batch.
        /// </summary>
        private void OnChange(object sender, PIMChangedEventArgs args)
        {
            if (!started)
                return;

            switch (args.Operation)
            {
                case Operation.CreateContact:
                {
                    // Only newly created PIM contacts with a foreign key that still resolves get
                    // a monitor. A failed lookup is logged and skips just that contact.
                    using (OutlookPIM.PIMView view = new OutlookPIM.PIMView())
                    {
                        // Contacts are read from memory by the IDs in the event, and one view
                        // serves every lookup in the batch.
                        foreach (SyriFen.Contacts.IContact contact in contactsService.GetContactsByIdsFromMem(args.IDs))
                        {
                            if (!started)
                                return;

                            if (contact.ContactType == ContactType.PIM && contact.ForeignKey.Length > 0)
                            {
                                try
                                {
                                    OutlookPIM.IAddressBookItem item = view.GetObject(contact.ForeignKey) as OutlookPIM.IAddressBookItem;
                                    if (item != null)
                                        AddMonitor(contact, item);
                                }
                                catch (Exception e)
                                {
                                    Log.LogException(LogContext, e);
                                }
                            }
                        }
                    }
                    break;
                }
                case Operation.UpdateContact:
                    foreach (SyriFen.Contacts.IContact contact in contactsService.GetContactsByIdsFromMem(args.IDs))
                    {
                        if (!started)
                            return;

                        // A contact whose type changed away from PIM no longer follows its source, so
                        // its monitor is dropped.
                        if (contact.ContactType != ContactType.PIM)
                            this.RemoveMonitor(contact.ID);
                    }
                    break;

                // Destroyed contacts are handled by ID alone, with no read from the contacts
                // service.
                case Operation.DestroyContact:
                {
                    foreach (int id in args.IDs)
                    {
                        if (!started)
                            return;

                        this.RemoveMonitor(id);
                    }
                    break;
                }
            }
        }

        /// <summary>
        /// Applies one monitored change. A live source is synced into the contact, which is written
        /// only if the sync changed something. A missing or deleted source makes the contact
        /// personal when the user added data to it, and otherwise destroys it.
        /// </summary>
        private void Update(SyriFen.Contacts.IContact target, OutlookPIM.IAddressBookItem source)
        {

            if (source.Exists && !source.Deleted)
            {
                SyriFen.Contacts.IContact alternative = (SyriFen.Contacts.IContact)((ICloneable)target).Clone();
                SyncContact(target, source);
                if (!alternative.Equals(target))
                    this.contactsService.UpdateContact(target, SyriFen.Contacts.OperationContext.DontCare);
            }
            else
            {
                if (IsContactEdited(target))
                {
                    MakeContactPersonal(target);
                    this.contactsService.UpdateContact(target, SyriFen.Contacts.OperationContext.DontCare);
                }
                else
                {
                    this.contactsService.DestroyContact(target, SyriFen.Contacts.OperationContext.DontCare);
                }
            }
        }

        /// <summary>
        /// True when any phone, email or messenger entry is marked Personal. A contact with no such
        /// entries, or with no entries at all, counts as unedited.
        /// </summary>
        private static bool IsContactEdited(SyriFen.Contacts.IContact contact)
        {
            foreach (SyriFen.Contacts.IPhone phone in contact.Phones)
                if (phone.ContactType == SyriFen.Contacts.ContactType.Personal)
                    return true;

            foreach (SyriFen.Contacts.IEmail mail in contact.Emails)
                if (mail.ContactType == SyriFen.Contacts.ContactType.Personal)
                    return true;


            foreach (SyriFen.Contacts.IPresenceContact presence in contact.Messengers)
                if (presence.ContactType == SyriFen.Contacts.ContactType.Personal)
                    return true;


            return false;
        }

        /// <summary>
        /// Entry point of the background sync thread. The pass runs through the invoker so Shutdown
        /// can interrupt it.
        /// </summary>
        private void StartUpdate()
        {
            this.invoker.Execute(new Library.InterruptableMethod(Update));
        }

        /// <summary>
        /// Full pass over every PIM contact. Changes are collected first and written in batches
        /// afterwards.
        /// </summary>
        private void Update(Library.InterruptableMethodInvoker invoker)
        {
            Log.LogInfo(LogContext, "Starting PIM synchronization");

            SyriFen.Contacts.IContactFilter filter = new SyriFen.Contacts.ContactFilter();
            // Only PIM contacts are loaded, and they come back grouped by foreign key.
            filter.Contact.ContactType = ContactType.PIM;
            ArrayList upd = new ArrayList(1000);
            ArrayList del = new ArrayList(1000);

            using (OutlookPIM.PIMView view = new OutlookPIM.PIMView())
            {
                foreach (Partition partition in GetContactsAndPartition(filter))
                {
                    foreach (SyriFen.Contacts.IContact target in partition.Items)
                    {
                        if (invoker.Interrupted)
                        {
                            Log.LogInfo(LogContext, "Finished PIM synchronization - interrupted");
                            return;
                        }

                        // Finds the PIM source by the lower-cased PIMType name. When that source's
                        // application is not installed, the contact is kept as personal instead of
                        // being checked against its item. An unknown type, which gives a null
                        // source, still goes on to the item lookup.
                        PIMViewSource source = PIMViewSource.Find(target.PIMType.ToString().ToLower());
                        if (source != null && !source.Application.IsInstalled)
                        {
                            MakeContactPersonal(target);
                            upd.Add(target);
                            continue;
                        }

                        try
                        {
                            OutlookPIM.IAddressBookItem source2 = view.GetObject(target.ForeignKey) as OutlookPIM.IAddressBookItem;
                            // A null, missing or deleted item leads to the same choice between
                            // personal and deleted as in Update(contact, item).
                            if (source2 != null && source2.Exists && !source2.Deleted)
                            {
                                SyriFen.Contacts.IContact copy = (SyriFen.Contacts.IContact)((ICloneable)target).Clone();
                                SyncContact(target, source2);
                                if (!copy.Equals(target))
                                    upd.Add(target);
                             
                                try
                                {
                                    // A monitor is requested for every live item, changed or not,
                                    // so later edits are followed. AddMonitor keeps an existing
                                    // one, and a failure here only skips the monitor.
                                    AddMonitor(target, source2);
                                }
                                catch (Exception e)
                                {
                                    Log.LogException(LogContext, e);
                                }

                            }
                            else
                            {
                                if (IsContactEdited(target))
                                {
                                    MakeContactPersonal(target);
                                    upd.Add(target);
                                }
                                else
                                    del.Add(target);
                            }
                        }
                        catch (GeneralFailureException e)
                        {
                            // A general failure ends the current partition, and the pass moves on
                            // to the next one; a PIMException only skips the current contact.
                            Log.LogWarning(LogContext, e.Message);
                            break;
                        }
                        catch (PIMException e)
                        {
                            Log.LogWarning(LogContext, e.Message);
                        }
                        catch (Exception e)
                        {
                            Log.LogException(LogContext, e);
                        }
                    }
                }
            }

            // Writes happen after the scan, updates before deletions, in batches of at most 30. An
            // interrupt stops before the next batch, and a failing batch is logged while the
            // others go on.
            foreach (SyriFen.Contacts.IContact[] c in Split(upd, 30, typeof(SyriFen.Contacts.IContact)))
            {
                if (invoker.Interrupted)
                {
                    Log.LogInfo(LogContext, "Finished PIM synchronization - interrupted");
                    return;
                }
                try
                {
                    this.contactsService.UpdateContacts(c);
                }
                catch (Exception e)
                {
                    Log.LogException("PIMSync", e);
                }
            }

            foreach (SyriFen.Contacts.IContact[] c in Split(del, 30, typeof(SyriFen.Contacts.IContact)))
            {
                if (invoker.Interrupted)
                {
                    Log.LogInfo(LogContext, "Finished PIM synchronization - interrupted");
                    return;
                }
                try
                {
                    this.contactsService.DestroyContacts(c);
                }
                catch (Exception e)
                {
                    Log.LogException("PIMSync", e);
                }
            }

            // ForceUpdate runs only when the pass completes; interrupted passes return before
            // reaching it.
            Log.LogInfo(LogContext, "Finished PIM synchronization");
            ((SyriFen.Contacts.IContactsService)this.contactsService).ForceUpdate();
        }

        /// <summary>
        /// Cuts items into typed arrays of at most max elements, so callers can cast each piece to
        /// the element array type. For 65 items and max 30 it reserves (64/30)+1 = 3 slots and
        /// yields pieces of 30, 30 and 5. An empty list gives an empty array, so the loops over it
        /// do nothing.
        /// </summary>
        private static ICollection Split(ArrayList items, int max, Type type)
        {
            if (items.Count <= 0)
                return new object[0];

            ArrayList ret = new ArrayList((items.Count-1)/max + 1);
            for (int index = 0; index < items.Count; index += max)
            {
                int count = items.Count-index;
                if (count > max)
                    count = max;

                Array value = Array.CreateInstance(type, count);
                items.CopyTo(index, value, 0, count);
                ret.Add(value);
            }

            return ret;
        }
        /// <summary>
        /// Gets all contacts matching supplied criteria and partitions them according to 
        /// their ForeignKey.
        /// </summary>
        /// <param name="f">Contact filter.</param>
        /// <returns>Array of partitions.</returns>
        private Partition[] GetContactsAndPartition(SyriFen.Contacts.IContactFilter f)
        {
            SyriFen.Contacts.IContact[] contacts = this.contactsService.GetContacts(f);
            string[] keys = new string[contacts.Length];
            for (int i = 0; i < contacts.Length; ++i)
            {
                SyriFen.Contacts.IContact item = contacts[i];
                string fk = item.ForeignKey;
                // Null and empty foreign keys are both passed as null, with keys[i] lined up with
                // contacts[i].
                keys[i] = fk != null && fk.Length > 0 ? fk : null;
            }

            return Partition.Create(keys, contacts);
        }

		/// <summary>
		/// Creation is locked on the type so concurrent first calls share one instance. After
		/// Shutdown the next call creates a new instance, which needs Initialize before it does any
		/// work.
		/// </summary>
		public static PIMSynchronizerService Instance 
		{
			get
			{
				lock(typeof(PIMSynchronizerService)) 
				{
					if (instance == null)
                        instance = new PIMSynchronizerService();

					return instance;
				}
			}
		}
		public string ID 
		{ 
			get 
			{ 
				return "PIM Synchronization"; 
			}
		}
		/// <summary>
		/// Order matters here. ImportWorker locks Jobs at once, so the queue and event are created
		/// before its thread starts. started is set last, so OnChange and GetContacts do nothing
		/// until everything is in place. The sync thread starts before the queue exists and does
		/// not use it.
		/// </summary>
		public void Initialize()
		{
			this.contactsService = (SyriFen.Contacts.IContactManager) ServiceRegistry.Lookup("SyriFen.Contacts.ContactsService");
			this.contactsService.PIMChanged += new SyriFen.Contacts.PIMChangedEventHandler(OnChange);

            Thread updaterThread = new Thread(new ThreadStart(this.StartUpdate));
            updaterThread.Name = "PIM Sync";
            updaterThread.IsBackground = true;
            updaterThread.Start();

            this.Jobs = new Queue();
            this.JobsWaiter = new AutoResetEvent(false);

            this.JobsWorker = new Thread(new ThreadStart(this.ImportWorker));
            this.JobsWorker.IsBackground = true;
            this.CurrentJob = null;
            this.JobsWorker.Start();

            started = true;
		}
        /// <summary>
        /// Stops in order: clears started so handlers and collection loops quit, interrupts the
        /// sync pass, unsubscribes, shuts down every monitor, then ends the import worker.
        /// </summary>
        public void Shutdown()
        {
            this.started = false;
            this.invoker.PollStop();

            this.contactsService.PIMChanged -= new SyriFen.Contacts.PIMChangedEventHandler(OnChange);

            lock (this.pool.SyncRoot)
            {
                foreach (Monitor monitor in this.pool.Values)
                    monitor.Shutdown();
                pool.Clear();
            }

            lock (this.Jobs.SyncRoot)
            {
                // The running job is cancelled through its own flag and the queued jobs are
                // dropped. A plain object is queued as a stop marker: the worker's as-cast yields
                // null for it, and the worker leaves its loop. Set wakes a worker that is waiting
                // on an empty queue.
                if (this.CurrentJob != null)
                    this.CurrentJob.Cancel = true;

                this.Jobs.Clear();
                this.Jobs.Enqueue(new object());
                this.JobsWaiter.Set();
            }

            // Waits for the worker to return, including any running job finishing its Execute,
            // before closing the event the worker waits on.
            this.JobsWorker.Join();
            this.JobsWaiter.Close();

            // Clearing the singleton lets Instance create a new service later.
            instance = null;
            this.contactsService = null;
            this.Jobs = null;
            this.JobsWorker = null;
            this.JobsWorker = null;
            this.CurrentJob = null;

            // Closes a warning box still open from ShowProfileException.
            if (profileExceptionMessage != null)
                profileExceptionMessage.Close();
        }

        /// <summary>
        /// Holds pending ImportJob objects and, at shutdown, the stop marker; guarded by
        /// Jobs.SyncRoot.
        /// </summary>
        private Queue Jobs;
        private AutoResetEvent JobsWaiter;
        private Thread JobsWorker;
        /// <summary>
        /// The job the worker is running. It is set under the queue lock so Shutdown can cancel it.
        /// </summary>
        private ImportJob CurrentJob;

        /// <summary>
        /// The single consumer of Jobs. Each job runs outside the lock, so callers can queue more
        /// in the meantime. On an empty queue the worker waits on the auto-reset event; a Set that
        /// came between the empty check and WaitOne stays signaled, so that job is not missed.
        /// </summary>
        private void ImportWorker()
        {
            for (;;)
            {
                lock (this.Jobs.SyncRoot)
                {
                    if (this.Jobs.Count > 0)
                    {
                        this.CurrentJob = this.Jobs.Dequeue() as ImportJob;
                        if (this.CurrentJob == null)
                            break;
                    }
                    else
                        this.CurrentJob = null;
                }

                if (this.CurrentJob != null)
                    this.CurrentJob.Execute();
                else
                    this.JobsWaiter.WaitOne();
            }
        }

        /// <summary>
        /// The warning box currently shown for a profile error, or null when none is open.
        /// </summary>
        private static SyriFen.Controls.MessageBoxForm profileExceptionMessage;

        /// <summary>
        /// Shows at most one warning box at a time. A repeated error brings the open box to the
        /// front instead of opening another, and only the first occurrence is logged.
        /// </summary>
        public static void ShowProfileException()
        {
            if (profileExceptionMessage == null)
            {
                Log.LogWarning("PIMSynchronizerService", "Caught ProfileException.");
                profileExceptionMessage = SyriFen.Controls.MessageHelper.ShowMessage
                    ("warninguppercase", "warninguppercase", "outlook_wrong_profile", null, "Outlook.html",
                     SyriFen.DesktopAssistant.PIM.ResourceHelper.GetResourceManager());
                profileExceptionMessage.Closed += new EventHandler(mb_Closed);
            }
            else
                profileExceptionMessage.BringToFront();
        }

        /// <summary>
        /// When the box closes, it is disposed and the field is cleared, so the next profile error
        /// shows a new box.
        /// </summary>
        private static void mb_Closed(object sender, System.EventArgs e)
        {
            if (profileExceptionMessage != null)
            {
                profileExceptionMessage.Dispose();
                profileExceptionMessage = null;
            }
        }
    }
}

/*
 * A lazily created single instance subscribes to contact events raised by the Act PIM source and
 * routes each event by its update flag. Updates re-sync contacts already stored under the same
 * foreign key, while imports are handed to the "ActImportContacts" action. StartListening and
 * StopListening share the listening flag, so repeated calls to either do nothing.
 */
using System.Collections;
using System.Collections.Generic;
using SyriFen.Application;
using SyriFen.PIM;
using SyriFen.PIM.Act;
using SyriFen.Contacts;
using SyriFen.Framework;
using static SyriFen.Framework.App;
using SyriFen.PIMFramework.Services;

namespace SyriFen.DesktopAssistant.PIM
{
    public class ACTPluginHelper
    {
        /// <summary>
        /// Created on first access and reused for every later call.
        /// </summary>
        public static ACTPluginHelper Instance {
            get {
                if (instance == null)
                    instance = new ACTPluginHelper();
                return instance;
            }
        }

        private static ACTPluginHelper instance;
        /// <summary>
        /// Guards against attaching the handler twice, which would make each event run twice.
        /// </summary>
        private bool listening;

        public void StartListening() {
            if (listening)
                return;

            Log.LogInfo("ACTPluginHelper", "Started listening for plug-in events");

            // If the Act source is not an IActPIMSource, no handler is attached, yet listening
            // still becomes true.
            IActPIMSource source = PIMSources.Act as IActPIMSource;
            if (source != null)
                source.ActUpdateContacts += ActUpdateContacts ;

            listening = true;
        }

        public void StopListening() {
            if (!listening)
                return;

            Log.LogInfo("ACTPluginHelper", "Stopped listening for plug-in events");

            IActPIMSource source = PIMSources.Act as IActPIMSource;
            if (source != null)
                source.ActUpdateContacts -= ActUpdateContacts ;

            listening = false;
        }

        private void ActUpdateContacts(ActContactsEventArgs args) {
            if (args.IsUpdate)
                HandleActUpdate(args.AddressBookItems);
            else
                HandleActImport(args.AddressBookItems);
        }

        /// <summary>
        /// If the contacts service is not registered, the whole batch is dropped. Each item must
        /// also be an IContact, or the cast throws.
        /// </summary>
        private static void HandleActUpdate(IList addressBookItems) {
            IContactManager service = (IContactManager)ServiceRegistry.Lookup("SyriFen.Contacts.ContactsService");
            if (service == null)
                return;

            foreach (IAddressBookItem item in addressBookItems) {
                IContactFilter filter = new ContactFilter();
                filter.Contact.ForeignKey = ((IContact)item).ForeignKey;

                IContact[] contacts = service.GetContacts(filter);
                if (contacts != null && contacts.Length > 0) {
                    // Only the first match is synced, but every match found is written back.
                    PIMSynchronizerService.SyncContact(contacts[0]);
                    service.UpdateContacts(contacts, OperationContext.DontCare);
                }
            }
        }

        private void HandleActImport(ICollection addressBookItems) {
            Log.LogInfo("ACTPluginHelper", "Import from ACT: " + addressBookItems.Count + " contacts");

            // The whole collection goes to the action as its single argument, with this helper as
            // the caller.
            ActionListService.Instance.ExecuteAction("ActImportContacts", this, new object[] { addressBookItems });
        }
    }
}

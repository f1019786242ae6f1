/*
 * Builds a Windows Address Book entry from a cell array: its id, modification date, names, email
 * list and phone list. Viewing, the root folder and change-handler registration are all delegated
 * to the PIMSource given at construction. The existence flag starts true and is changed only
 * through the explicit IWABItem.Exists setter, which also drives CanDisplay.
 */
using System;
using System.Collections;
using SyriFen.PIM.BaseClasses;
using MAPISharp;

namespace SyriFen.PIM.WAB
{
    class AddressBookItem : BaseAddressBookItem, IWABItem, IItem
    {
        private bool exists = true;
        private PIMSource source;
        private byte[] entryid;

        /// <summary>
        /// Adds a phone only when the tag holds a non-empty string.
        /// </summary>
        static void AddPhone (ArrayList phones,
            string label, MAPICell[] cells, int tag)
        {
            string number = (string) Tools.Find (cells, tag, "");

            if (number != null && number.Length > 0)
                phones.Add (new SyriFen.Contacts.Phone (label, number));
        }

        void GetPhones (MAPICell[] cells)
        {
            // Reads twenty numbers in a fixed label order; the capacity of 20 matches that count.
            ArrayList phones = new ArrayList (20);

            AddPhone (phones, LabelStrings.AssistantPhone, cells, 
                MAPITag.PR_ASSISTANT_TELEPHONE_NUMBER);
            AddPhone (phones, LabelStrings.BusinessPhone, cells,
                MAPITag.PR_BUSINESS_TELEPHONE_NUMBER);
            AddPhone (phones, LabelStrings.AltBusinessPhone, cells,
                MAPITag.PR_BUSINESS2_TELEPHONE_NUMBER);
            AddPhone (phones, LabelStrings.BusinessFax, cells,
                MAPITag.PR_BUSINESS_FAX_NUMBER);
            AddPhone (phones, LabelStrings.CallbackPhone, cells,
                MAPITag.PR_CALLBACK_TELEPHONE_NUMBER);
            AddPhone (phones, LabelStrings.CarPhone, cells,
                MAPITag.PR_CAR_TELEPHONE_NUMBER);
            AddPhone (phones, LabelStrings.CompanyPhone, cells,
                MAPITag.PR_COMPANY_MAIN_PHONE_NUMBER);
            AddPhone (phones, LabelStrings.HomePhone, cells,
                MAPITag.PR_HOME_TELEPHONE_NUMBER);
            AddPhone (phones, LabelStrings.AltHomePhone, cells,
                MAPITag.PR_HOME2_TELEPHONE_NUMBER);
            AddPhone (phones, LabelStrings.HomeFax, cells,
                MAPITag.PR_HOME_FAX_NUMBER);
            AddPhone (phones, LabelStrings.ISDN, cells,
                MAPITag.PR_ISDN_NUMBER);
            AddPhone (phones, LabelStrings.MobilePhone, cells,
                MAPITag.PR_MOBILE_TELEPHONE_NUMBER);
            AddPhone (phones, LabelStrings.OtherPhone, cells,
                MAPITag.PR_OTHER_TELEPHONE_NUMBER);
            AddPhone (phones, LabelStrings.OtherFax, cells,
                MAPITag.PR_PRIMARY_FAX_NUMBER);
            AddPhone (phones, LabelStrings.Pager, cells,
                MAPITag.PR_PAGER_TELEPHONE_NUMBER);
            AddPhone (phones, LabelStrings.PrimaryPhone, cells,
                MAPITag.PR_PRIMARY_TELEPHONE_NUMBER);
            AddPhone (phones, LabelStrings.RadioPhone, cells,
                MAPITag.PR_RADIO_TELEPHONE_NUMBER);
            AddPhone (phones, LabelStrings.Telex, cells,
                MAPITag.PR_TELEX_NUMBER);
            AddPhone (phones, LabelStrings.TTY, cells,
                MAPITag.PR_TTYTDD_PHONE_NUMBER);
            AddPhone (phones, LabelStrings.IPPhone, cells, 
                Constants.PR_IP_PHONE);

            Phones = (SyriFen.Contacts.IPhone[]) 
                phones.ToArray (typeof (SyriFen.Contacts.IPhone));
        }

        void GetEmails (MAPICell[] cells)
        {
            // The contact's address list comes first, and PR_CONTACT_DEFAULT_ADDRESS_INDEX
            // defaults to -1, which means no default was given.
            string[] names = (string[]) Tools.Find (cells, 
                MAPITag.PR_CONTACT_EMAIL_ADDRESSES, null);

            int index = (int) Tools.Find (cells, 
                MAPITag.PR_CONTACT_DEFAULT_ADDRESS_INDEX, -1);

            if (names == null)
            {
                // this is probably a distribution list
                string email = (string) Tools.Find (cells,
                    MAPITag.PR_EMAIL_ADDRESS, null);

                // With neither a list nor a single address, Emails is left as it was.
                if (email == null)
                {
                    // this is probably a meeting attendee
                    return;
                }
                else
                {
                    names = new string[] { email };
                }
            }

            Emails = new SyriFen.Contacts.IEmail[names.Length];

            // outlook starts email name list at 1
            for (int i = 0; i < names.Length; i++)
            {
                string label = LabelStrings.EMail;
                string email = names[i];

                // The second address is labelled LabelStrings.EMail followed by " 2", the third by
                // " 3", and so on.
                if (i > 0)
                    label = label + " " + (i + 1);

                Emails[i] = new SyriFen.Contacts.Email (label, email);
            }

            // Moves the default address to the front by swapping it with the first entry, and each
            // label moves with its address. With three addresses and index 2, Emails[0] becomes
            // the one labelled with " 3" and Emails[2] the plain one. An index out of range keeps
            // the order.
            if (index >= 0 && index < Emails.Length)
            {
                SyriFen.Contacts.IEmail e0 = Emails[0];
                SyriFen.Contacts.IEmail e1 = Emails[index];

                Emails[0] = e1;
                Emails[index] = e0;
            }
        }

        public AddressBookItem (PIMSource source,
            MAPICell[] cells)
        {
            this.source = source;

            entryid = (byte[]) Tools.Find (cells, MAPITag.PR_ENTRYID, null);

            // set inherited properties
            ID = Tools.BuildID (entryid);
            Date = (DateTime) Tools.Find (cells, 
                MAPITag.PR_LAST_MODIFICATION_TIME, DateTime.MinValue);
            DisplayName = (string) Tools.Find (cells, 
                MAPITag.PR_DISPLAY_NAME, "");
            FirstName = (string) Tools.Find (cells, 
                MAPITag.PR_GIVEN_NAME, "");
            MiddleName = (string) Tools.Find (cells, 
                MAPITag.PR_MIDDLE_NAME, "");
            LastName = (string) Tools.Find (cells, 
                MAPITag.PR_SURNAME, "");
            CompanyName = (string) Tools.Find (cells,
                MAPITag.PR_COMPANY_NAME, "");

            // get email address
            GetEmails (cells);
            GetPhones (cells);
        }

        public override bool CanDisplay
        {
            get { return Exists; }
        }        

        public override bool Deleted
        {
            get { return false; }
        }

        public override bool Display ()
        {
            source.View (entryid);
            return true;
        }

        public override bool Exists
        {
            get { return exists; }
        }

        public override IFolder Folder
        {
            // Throws if the source is not a BasePIMSource, and gives null if the root object is
            // not an IFolder.
            get { return ((BasePIMSource) source).GetObject (WellKnownObject.RootFolder) as IFolder; }
        }

        public override event ItemChangedEventHandler Changed
        {
            // Handlers are registered on the source together with this item rather than stored
            // here.
            add { source.AddHandler (this, value); }
            remove { source.RemoveHandler (this, value); }
        }

        bool IWABItem.Exists
        {
            get { return exists; }
            // Set through the interface only; setting it to false also makes CanDisplay false.
            set { exists = value; }
        }
    }
}

/*
 * Static helpers for the MAPI layer. They hex-encode binary ids, log MAPI errors and look up
 * property values in cell arrays. Sort orders a cell array by tag so that Find can binary-search
 * it, so any array must be sorted before Find reads it. GetInterestingTags and GetCustomTags
 * together build the column set to fetch, and GetCustomTags also returns a TagMap that Translate
 * uses to rename resolved named properties to the fixed tags that GetEMail reads. GetItem chooses
 * an item class from the object type and the message class.
 */
using System;
using System.Globalization;
using System.Collections;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using MAPISharp;
using SyriFen.Application;
using SyriFen.PIM;
using SyriFen.PIM.BaseClasses;
using SyriFen.Contacts;

namespace SyriFen.PIM.OutlookEx
{
    class Tools
    {
        /// <summary>
        /// Extra property tags that are not taken from MAPITag; both join the column set in
        /// GetInterestingTags so that FullyQualify and GetEMail can read them.
        /// </summary>
        private const int PR_INET_ADDRESS = 0x39FE001F;
        private const int PR_INET_HOST = 0x6656001F;

        /// <summary>
        /// Maps each boxed MAPIError constant value to the constant's name; it is filled once by
        /// the static constructor and only read afterwards.
        /// </summary>
        private static readonly Hashtable ErrorMap;

        // private because this class is heavily static
        private Tools ()
        {
        }

        static Tools ()
        {
            ErrorMap = new Hashtable ();

            // build the mapping between the MAPI error code value and 
            // the MAPISharp constant that contains this value
            FieldInfo[] infos = typeof (MAPIError).GetFields ();
         
            foreach (FieldInfo info in infos)
            {
                // GetValue(null) reads the static field. Hashtable.Add throws on a duplicate key,
                // so two constants sharing one value would make the type initializer fail.
                ErrorMap.Add (info.GetValue (null), info.Name);
            }
        }

        public static string GetErrorString (int error)
        {
            // The Hashtable indexer yields null for a missing key, and the boxed int key only
            // matches constants stored as int.
            string str = (string) ErrorMap[error];

            return str ?? "";
        }

        /// <summary>
        /// Writes each byte as two uppercase hex digits with no separator, so {0x0A, 0xFF} becomes
        /// "0AFF".
        /// </summary>
        public static string EncodeBinary (byte[] data)
        {
            if (data == null)
                throw new ArgumentNullException ("data");

            StringBuilder sb = new StringBuilder ();

            foreach (byte b in data)
            {
                sb.Append (b.ToString ("X2", CultureInfo.InvariantCulture));
            }

            return sb.ToString ();
        }

        /// <summary>
        /// Converts one hex digit in either case; any other character counts as 0.
        /// </summary>
        static byte Hex (char ch)
        {
            if (ch >= '0' && ch <= '9')
                return (byte) (ch - '0');
            if (ch >= 'A' && ch <= 'F')
                return (byte) (ch - 'A' + 0xA);
            if (ch >= 'a' && ch <= 'f')
                return (byte) (ch - 'a' + 0xA);
            return 0;
        } 

        public static byte[] DecodeBinary (string str)
        {
            if (str == null)
                throw new ArgumentNullException ("str");

            byte b = 0;
            byte[] bytes = new byte[str.Length >> 1];

            // Every character shifts the previous nibble up and writes the result, so each byte is
            // written twice and keeps only its last two digits: "0A1B" gives 0x00, then 0x0A, then
            // 0xA1, then 0x1B, ending as {0x0A, 0x1B}.
            for (int i = 0; i < str.Length; i++)
            {
                b <<= 4;
                b |= Hex (str[i]);
                bytes[i >> 1] = b;
            }

            return bytes;
        }

        public static void Warn (string msg)
        {
            SyriFen.Application.Log.LogWarning ("SyriFen.PIM.OutlookEx", msg);
        }

        /// <summary>
        /// Not-found, access and network errors become warnings, an HResult of 0 is dropped, and
        /// everything else is logged as info text plus the full exception.
        /// </summary>
        public static void Log (MAPIException ex)
        {
            string text;

            if (ex.HResult == MAPIError.MAPI_E_NOT_FOUND ||
                ex.HResult == MAPIError.MAPI_E_UNKNOWN_ENTRYID ||
                ex.HResult == MAPIError.MAPI_E_INVALID_ENTRYID)
            {
                // the entry no longer exists, this may be
                // normal operation, during synchronization
                Warn ("Entry Unfound Error: " +
                    ex.Message);
            }
            else if (ex.HResult == MAPIError.MAPI_E_NO_ACCESS)
            {
                // the user doesn't have permissions, could just
                // be a group folder, not something that should be
                // worried about.
                Warn ("Authorization Error: " +
                    ex.Message);
            }
            else if (ex.HResult == MAPIError.MAPI_E_NETWORK_ERROR)
            {
                // The user might just be offline.
                Warn ("Network Error: " +
                    ex.Message);
            }
            else if (ex.HResult == 0)
            {
                // ignore MAPI errors with no error result
                return;
            }
            else
            {
                // for all other errors something more severe has occurred
                text = String.Format (CultureInfo.InvariantCulture,
                    "{0:X8} ({1}): {2}", ex.HResult,
                    GetErrorString (ex.HResult), ex.Message);

                if (text != null)
                    SyriFen.Application.Log.LogInfo ("SyriFen.PIM.OutlookEx", text);

                SyriFen.Application.Log.LogException ("SyriFen.PIM.OutlookEx", ex);
            }
        }

        public static void Log (Exception ex)
        {
            SyriFen.Application.Log.LogException ("SyriFen.PIM.OutlookEx", ex);
        }

        /// <summary>
        /// Orders cells by ascending tag, which is the order Find's binary search needs.
        /// </summary>
        public static void Sort (MAPICell[] cells)
        {
            Array.Sort (cells, new CellSorter ());
        }

        /// <summary>
        /// Binary-searches the sorted cells for the tag. A missing cell, or one whose value is
        /// null, yields defval.
        /// </summary>
        public static object Find (MAPICell[] cells, int tag, 
            object defval)
        {
            int index = -1;

            // A string property may be stored as either its Unicode or its ANSI tag, so the
            // Unicode form is tried first and the ANSI form second.
            if (MAPITag.IsString (tag))
            {
                if (index < 0)
                {
                    index = Array.BinarySearch (cells, 
                        MAPITag.ToUnicode (tag), 
                        new CellFinder ());
                }

                if (index < 0)
                {
                    index = Array.BinarySearch (cells, 
                        MAPITag.ToAnsi (tag), 
                        new CellFinder ());
                }
            }
            else if (index < 0)
            {
                index = Array.BinarySearch (cells, tag, 
                    new CellFinder ());
            }

            // return the matching cell if it has a non-empty value
            if (index >= 0)
            {
                MAPICell cell = cells[index];

                if (cell.Value != null)
                    return cell.Value;
            }

            // not found
            return defval;
        }

        public static IItem GetItem (RootFolder root, MAPICell[] cells)
        {
            // The default is a boxed 0 so the int cast still works when the tag is absent, and a
            // mail user returns before the message class is looked at.
            int type = (int) Find (cells, MAPITag.PR_OBJECT_TYPE, 0);

            if (type == MAPIObjectType.MailUser)
            {
                return new AddressBookItem (root, cells);
            }

            string cls = (string) Find (cells, MAPITag.PR_MESSAGE_CLASS, "");

            // truncate the case off ... we want to use the switch construct, and 
            // can't do that on something with reg-exps.
            cls = System.Text.RegularExpressions.Regex.Replace (cls, @"^(IPM\.\w*).*", "$1");

            switch (cls)
            {
                case "IPM.Appointment":
                    return new CalendarItem (root, cells);

                case "IPM.Contact":
                    return new AddressBookItem (root, cells);

                case "IPM.Note":
                    return new MailboxItem (root, cells);

                case "IPM.Task":
                    return new ScheduleItem (root, cells);

                case "IPM.StickyNote":
                    return new NotepadItem (root, cells);

                case "IPM.Journal":
                    return new JournalItem (root, cells);

                default:
                    return new Item (root, cells);
            }
        }

        // helper class for sorting a cell array by tag number
        class CellSorter : IComparer
        {
            /// <summary>
            /// Compares two cells by tag, ascending.
            /// </summary>
            public int Compare (object x, object y)
            {
                MAPICell a = (MAPICell) x;
                MAPICell b = (MAPICell) y;

                return a.Tag.CompareTo (b.Tag);
            }
        }

        class CellFinder : IComparer
        {
            /// <summary>
            /// Array.BinarySearch passes the array element first and the searched value second, so
            /// x is a cell and y is the boxed int tag.
            /// </summary>
            public int Compare (object x, object y)
            {
                MAPICell a = (MAPICell) x;
                int b = (int) y;

                return a.Tag.CompareTo (b);
            }
        }

        public static ICollection EmptyCollection
        {
            // Returns a new empty array on each read.
            get { return new object[] {}; }
        }

        // basic tags found in every object
        public static int[] StandardTags
        {
            get
            {
                // Builds a new array on each read, so callers may change it freely.
                TagCollection tags = new TagCollection ();

                tags.Add (MAPITag.PR_OBJECT_TYPE);
                tags.Add (MAPITag.PR_ENTRYID);
                tags.Add (MAPITag.PR_PARENT_ENTRYID);
                tags.Add (MAPITag.PR_STORE_ENTRYID);
                tags.Add (MAPITag.PR_DISPLAY_NAME);
                tags.Add (MAPITag.PR_CONTAINER_CLASS);
                tags.Add (MAPITag.PR_CONTAINER_FLAGS);
                tags.Add (MAPITag.PR_SUBFOLDERS);
                tags.Add (MAPITag.PR_DISPLAY_TYPE);

                return tags.ToArray ();
            } 
        }

        // dispose list of objects that contain MAPI COM references
        public static void Dispose (params object[] items)
        {
            // Skips null entries and objects that are not IDisposable.
            IDisposable disposable;

            foreach (object item in items)
            {
                disposable = item as IDisposable;

                if (disposable != null)
                    disposable.Dispose ();
            }
        }

        // the current mail profile
        public static string GetProfile (IMAPISession session)
        {
            // Walks the session's status table and returns the display name of the first row whose
            // resource type is SubSystem, or null if no row matches.
            IMAPITable table = null;

            try
            {
                // get status table
                table = session.GetStatusTable ();

                // retrieve some of the table's properties
                TagCollection tags = new TagCollection ();

                tags.Add (MAPITag.PR_DISPLAY_NAME);
                tags.Add (MAPITag.PR_RESOURCE_TYPE);
                table.SetColumns (tags.ToArray ());

                foreach (MAPIRow row in new RowEnumerator (table))
                {
                    string name = (string) Find (row.Cells, 
                        MAPITag.PR_DISPLAY_NAME, "");
                    int type = (int) Find (row.Cells,
                        MAPITag.PR_RESOURCE_TYPE, 0);

                    // is this the profile??
                    if (type == MAPIResourceType.SubSystem)
                        return name;
                }
            }
            finally
            {
                // Runs when the loop returns early as well, so the table is always released.
                Dispose (table);
            }

            return null;
        }

        public static TagCollection GetInterestingTags ()
        {
            // Returns a new collection each call, which GetCustomTags may then extend.
            TagCollection tags = new TagCollection ();
            // properties we need to lookup items in containers
            tags.Add (MAPITag.PR_ENTRYID);
            tags.Add (MAPITag.PR_PARENT_ENTRYID);
            // properties we need to sort custom and regular tags
            tags.Add (MAPITag.PR_MESSAGE_CLASS);
            tags.Add (MAPITag.PR_OBJECT_TYPE);
            // properties we need to lookup item data
            tags.Add (MAPITag.PR_SENDER_ENTRYID);
            // common properties we would like to see ... no need for
            // a getter and setter
            tags.Add (MAPITag.PR_DISPLAY_NAME);
            tags.Add (MAPITag.PR_SUBJECT);
            tags.Add (MAPITag.PR_GIVEN_NAME);
            tags.Add (MAPITag.PR_MIDDLE_NAME);
            tags.Add (MAPITag.PR_SURNAME);
            tags.Add (MAPITag.PR_NORMALIZED_SUBJECT);
            tags.Add (MAPITag.PR_ASSISTANT_TELEPHONE_NUMBER);
            tags.Add (MAPITag.PR_BUSINESS_TELEPHONE_NUMBER);
            tags.Add (MAPITag.PR_BUSINESS2_TELEPHONE_NUMBER);
            tags.Add (MAPITag.PR_BUSINESS_FAX_NUMBER);
            tags.Add (MAPITag.PR_CALLBACK_TELEPHONE_NUMBER);
            tags.Add (MAPITag.PR_CAR_TELEPHONE_NUMBER);
            tags.Add (MAPITag.PR_COMPANY_MAIN_PHONE_NUMBER);
            tags.Add (MAPITag.PR_HOME_TELEPHONE_NUMBER);
            tags.Add (MAPITag.PR_HOME2_TELEPHONE_NUMBER);
            tags.Add (MAPITag.PR_HOME_FAX_NUMBER);
            tags.Add (MAPITag.PR_ISDN_NUMBER);
            tags.Add (MAPITag.PR_MOBILE_TELEPHONE_NUMBER);
            tags.Add (MAPITag.PR_OTHER_TELEPHONE_NUMBER);
            tags.Add (MAPITag.PR_PRIMARY_FAX_NUMBER);
            tags.Add (MAPITag.PR_PAGER_TELEPHONE_NUMBER);
            tags.Add (MAPITag.PR_PRIMARY_TELEPHONE_NUMBER);
            tags.Add (MAPITag.PR_RADIO_TELEPHONE_NUMBER);
            tags.Add (MAPITag.PR_TELEX_NUMBER);
            tags.Add (MAPITag.PR_TTYTDD_PHONE_NUMBER);
            tags.Add (MAPITag.PR_ADDRTYPE);
            tags.Add (MAPITag.PR_EMAIL_ADDRESS);
            tags.Add (MAPITag.PR_ORIGINAL_DISPLAY_NAME);
            tags.Add (PR_INET_ADDRESS);
            tags.Add (PR_INET_HOST);
            tags.Add (MAPITag.PR_START_DATE);
            tags.Add (MAPITag.PR_END_DATE);
            tags.Add (MAPITag.PR_CREATION_TIME);
            tags.Add (MAPITag.PR_LAST_MODIFICATION_TIME);
            tags.Add (MAPITag.PR_MESSAGE_DELIVERY_TIME);
            tags.Add (MAPITag.PR_CLIENT_SUBMIT_TIME);
            tags.Add (MAPITag.PR_COMPANY_NAME);
            tags.Add (MAPITag.PR_BODY);
            return tags;
        }

        private static void Add (IList list, string guid, int id, int tag)
        {
            // CoTag is the fixed tag that Translate later gives to the property once it has been
            // resolved.
            MAPITagName name = new MAPITagName (guid, id, tag);

            name.CoTag = tag;
            list.Add (name);
        }

        /// <summary>
        /// Resolves a fixed set of named properties on prop, appends each resolved tag to tags and
        /// maps it to its CoTag; if a MAPIException occurs, the error is logged and an empty map is
        /// returned.
        /// </summary>
        public static TagMap GetCustomTags (TagCollection tags, 
            IMAPIProp prop, bool create)
        {
            string propset;
            ArrayList list = new ArrayList ();

            propset = "00062004-0000-0000-c000-000000000046"; 
            // For example, id 0x8083 is paired with CoTag 0x8002001F, one of the two tags that
            // GetEMail(cells, 0) reads after Translate.
            Add (list, propset, 0x8080, unchecked((int)0x8001001F));
            Add (list, propset, 0x8082, unchecked((int)0x8000001F));
            Add (list, propset, 0x8083, unchecked((int)0x8002001F));
            Add (list, propset, 0x8084, unchecked((int)0x8003001F));
            Add (list, propset, 0x8090, unchecked((int)0x8011001F));
            Add (list, propset, 0x8092, unchecked((int)0x8010001F));
            Add (list, propset, 0x8093, unchecked((int)0x8012001F));
            Add (list, propset, 0x8094, unchecked((int)0x8013001F));
            Add (list, propset, 0x80A0, unchecked((int)0x8021001F));
            Add (list, propset, 0x80A2, unchecked((int)0x8020001F));
            Add (list, propset, 0x80A3, unchecked((int)0x8022001F));
            Add (list, propset, 0x80A4, unchecked((int)0x8023001F));

            propset = "00062002-0000-0000-c000-000000000046"; 
            Add (list, propset, 0x8208, unchecked((int)0x8040001F));

            propset = "00062004-0000-0000-c000-000000000046"; 
            Add (list, propset, 0x8062, unchecked((int)0x8041001F));

            propset = "48862a09-f786-0114-0281-000000000000"; 
            // Its CoTag 0x8042101F is the multi-valued list that GetEMail falls back to when the
            // per-index tags are absent.
            Add (list, propset, 0x10052, unchecked((int) 0x8042101F));
            MAPITagName[] names = 
                (MAPITagName[]) list.ToArray (typeof (MAPITagName));

            try
            {
                // Fills in each name's Tag and Complete in place; create is passed straight
                // through.
                prop.GetTagsFromNames (names, create);

                TagMap map = new TagMap (16);

                foreach (MAPITagName name in names)
                {
                    // Names that could not be resolved are left out of both the column set and the
                    // map.
                    if (name.Complete)
                    {
                        tags.Add (name.Tag);
                        map.Add (name.Tag, name.CoTag);
                    }
                }

                // The map is sorted before it is returned, and Translate reads it through its
                // indexer.
                map.Sort ();
                return map;
            }
            catch (MAPIException ex)
            {
                Tools.Log (ex);
            }

            return new TagMap (0);
        }

        /// <summary>
        /// Returns the address unchanged if it starts with "/" or already contains "@". Otherwise
        /// it appends the PR_INET_HOST value when present, so "abc" with host "host" gives
        /// "abc@host". The email argument must not be null.
        /// </summary>
        public static string FullyQualify (MAPICell[] cells, string email)
        {
            if (email.StartsWith ("/"))
                return email;

            if (email.IndexOf ("@") >= 0)
                return email;

            string host = (string) Find (cells, PR_INET_HOST, null);

            if (host == null)
                return email;

            // form a fully qualified name
            return email + "@" + host;
        }
       

        /**
        * Return the Email Address in the Cell Array
        */
        public static IEmail GetEMail (MAPICell[] cells)
        {
            // Each later Find passes the earlier result as its default, so PR_INET_ADDRESS wins
            // over PR_ORIGINAL_DISPLAY_NAME, which wins over PR_EMAIL_ADDRESS.
            int type = (int) Find (cells, MAPITag.PR_OBJECT_TYPE, 0);

            string name = LabelStrings.EMail;
            string email = null;

            // mailuser email
            email = (string) Find (cells, MAPITag.PR_EMAIL_ADDRESS, email);

            // distlist name
            email = (string) Find (cells, MAPITag.PR_ORIGINAL_DISPLAY_NAME, email);

            // contact email
            email = (string) Find (cells, PR_INET_ADDRESS, email);

            // An address is only returned for a mail user; any other object type yields null even
            // when an address was found.
            if (email == null || email.Length <= 0 ||
                type != MAPIObjectType.MailUser)
                return null;

            // return the data
            email = FullyQualify (cells, email);

            IEmail item = new Email (name, email);
            item.ContactType = ContactType.PIM;

            return item;
        }

        /**
        * Returns the Email Address in the given index of the Multi-Valued Prop
        */
        public static IEmail GetEMail (MAPICell[] cells, int index)
        {
            // start off with a default name
            string name = LabelStrings.EMail;
            string email = null;

            // Indexes 0 to 2 each read two fixed tags, with the second winning when present; other
            // indexes go straight to the list below.
            switch (index)
            {
                case 0:
                    email = (string) Find (cells, 
                        unchecked((int) 0x8002001F), email);
                    email = (string) Find (cells, 
                        unchecked((int) 0x8003001F), email);
                    break;
                case 1:
                    email = (string) Find (cells, 
                        unchecked((int) 0x8012001F), email);
                    email = (string) Find (cells, 
                        unchecked((int) 0x8013001F), email);
                    break;
                case 2:
                    email = (string) Find (cells, 
                        unchecked((int) 0x8022001F), email);
                    email = (string) Find (cells, 
                        unchecked((int) 0x8023001F), email);
                    break;
            }

            if (email == null)
            {
                // otherwise look for the address in the multi-valued list
                string[] emails = (string[]) Find (cells, 
                    unchecked((int) 0x8042101F), null);

                if (emails != null && index < emails.Length)
                {
                    email = emails[index];

                    // remove the label
                    Match match = Regex.Match (email, ": *(.*)");

                    if (match.Success)
                        email = match.Groups[1].Value;
                }
            }

            if (email == null || email.Length <= 0)
                return null;

            // if we are beyond the first email, add a sequence
            if (index > 0)
                name = name + " " + (index + 1).ToString (CultureInfo.InvariantCulture);

            // return the data
            email = FullyQualify (cells, email);

            // For index 1 the label is LabelStrings.EMail followed by " 2", and for index 2 it is
            // followed by " 3".
            IEmail item = new Email (name, email);
            item.ContactType = ContactType.PIM;

            return item;
        }

        public static IEmail GetRecipient (MAPICell[] cells)
        {
            // Uses the same address precedence as GetEMail(cells) but takes the name from
            // PR_DISPLAY_NAME and does not check the object type.
            string name = (string) Find (cells, 
                MAPITag.PR_DISPLAY_NAME, "");
            string address = null;

            address = (string) Find (cells, MAPITag.PR_EMAIL_ADDRESS, address);
            address = (string) Find (cells, MAPITag.PR_ORIGINAL_DISPLAY_NAME, address);
            address = (string) Find (cells, PR_INET_ADDRESS, address);

            if (address == null || address.Length <= 0)
                return null;

            // return the data
            address = FullyQualify (cells, address);

            IEmail item = new Email (name, address);
            item.ContactType = ContactType.PIM;

            return item;
        }

        public static void Translate (MAPICell[] cells, TagMap map)
        {
            // Rewrites tags in place, which can break the tag order, so the array must be sorted
            // again before Find reads it.
            for (int i = 0; i < cells.Length; i++)
            {
                int tag = cells[i].Tag;

                // map[tag] defaults to the given tag
                cells[i].Tag = map[tag];
            }
        }

        /// <summary>
        /// Opens the entry, reads the standard tags, sorts them and returns PR_STORE_ENTRYID, or
        /// null if it is absent; the opened object is disposed in every case.
        /// </summary>
        public static byte[] GetStoreID (IMAPISession session, byte[] entryid)
        {
            IMAPIProp prop = null;

            try
            {
                prop = (IMAPIProp) session.OpenEntry (entryid,
                    typeof (IMAPIProp));

                MAPICell[] cells = prop.GetProps (StandardTags);

                Sort (cells);

                object value = Find (cells, MAPITag.PR_STORE_ENTRYID, null);

                return (byte[]) value;
            }
            finally
            {
                Dispose (prop);
            }
        }

        /// <summary>
        /// Visits the folder tree depth-first, touching only each folder's Folders collection; a
        /// null collection or folder stops that branch.
        /// </summary>
        public static void WalkTree (ICollection folders)
        {
            if (folders == null)
                return;

            foreach (IFolder folder in folders)
            {
                WalkTree (folder);
            }
        }

        public static void WalkTree (IFolder folder)
        {
            if (folder == null)
                return;

            WalkTree (folder.Folders);
        }
    }
}

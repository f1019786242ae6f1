/*
 * Holds the Notes field, view and form names and the messages used across the integration, plus
 * version-dependent tables that SetVersion builds from a session. Until SetVersion runs,
 * LabelsToFieldsTable and DefaultNotes8Labels are empty, NotesVersionMajor is "Unsupported" and
 * ContactViewType is empty, so SetVersion has to run before contacts are loaded or address book
 * folders are built. AddressBookItem walks LabelsToFieldsTable to read each label item and its
 * value item, and falls back to DefaultNotes8Labels when a label is blank on Notes 8.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Domino;
using SyriFen.Application;

namespace SyriFen.PIM.LotusNotes
{
	internal class Constants
	{
		#region constants

		#region Field Name for Journal,Calendar or Schedule
		public const string Body = "Body";
		public const string Subject = "Subject";
		public const string STARTDATETIME = "STARTDATETIME";
		public const string Location = "Location";
		public const string ScheduleViewKey = "($ToDo)";
		public const string AssignedTo = "AssignedTo";
		public const string Schedules = "Schedules";
		#endregion

		#region AddressBook defaults
		public const string FirstName = "FirstName";
		public const string LastName = "LastName";
		public const string MiddleInitial = "MiddleInitial";
		public const string CompanyName = "CompanyName";
		public const string MailAddress = "MailAddress";
		public const string Mail8Address = "InternetAddress";
		public const string Email = "Email";
		public const string AddressBooks = "AddressBooks";
		public const string Domino_Directory = "Domino Directory";
		public const string Personal = "Personal";
		public const string PersonalDirectory = "Personal Directory";
		public const string PeopleViewType = "$People";
		public const string DefaultEmail = "PrimaryPick";
		public const string DefaultPhone = "PrimaryPickP";
		#endregion

		#region journal Defaults
		public const string JournalFile = "journal.nsf";
		public const string All_Documents = "All Documents";
		public const string DiaryDate = "DiaryDate";
		public const string Categories = "Categories";
		public const string Journal = "Journal";
		public const string From = "From";
		#endregion

		#region email Defaults
		public const string SendTo = "SendTo";
		public const string Mailboxes = "Mailboxes";
		public const string Mailbox = "Mailbox";
		public const string DeliveredDate = "DeliveredDate";
		public const string DisplayStatus = "DisplayStatus";
		#endregion
		
		#region Calendar Defaults
		public const string CalendarDateTime = "CalendarDateTime";
		public const string CalendarViewKey = "($Meetings)";
		public const string Calendars = "Calendars";
		public const string Calendar = "Calendar";
		public const string RequiredAttendees = "RequiredAttendees";
		public const string Chair = "Chair";
		#endregion
		public const string LogContext = "SyriFen.PIM.LotusNotes";
		public const string NotesAppPathRegKey = @"Software\Microsoft\Windows\CurrentVersion\App Paths\notes.exe";
		public const string NotesSettingsRegKey = @"Software\Lotus\Notes";
		public const string SourceName = "lotusnotes";
		public const string FormType = "Form";
		public const string PersonType = "Person";
		public const string names_nsf = "names.nsf";
		public const string Locations = "Locations";
		public const string converter_log_level = "converter_log_level";
		public const string ConverterLogLevelValue = "10";
		public const string PathKeyName ="Path";
        #region Notes ini properties

        public const string Name = "Name";
        public const string Names = "NAMES";
        public const string Group = "Group";
        public const string MailServer = "MailServer";
        public const string MailFile = "MailFile";
        public const string MailType = "MailType";
        #endregion

        #region Form Names
        /// <summary>
        /// These prefixes match the text placed before a document ID when item IDs are built, such
        /// as "AddressBookEntry/" for address book entries.
        /// </summary>
        public const string JournalEntryForm = "JournalEntry/";
        public const string ScheduleEntryForm = "ScheduleEntry/";
        public const string PersonEntryForm = "AddressBookEntry/";
        public const string CalendarEntryForm = "CalendarEntry/";
        public const string EmailEntryForm = "EmailEntry/";
        public const string AddressBookForm = "AddressBooks/";
        #endregion
        #endregion

		#region string fields for table
		//hash table to lookup for field label
		public static Hashtable LabelsToFieldsTable;
		

        /// <summary>
        /// Maps a Notes 8 label item name to a localized label used when that label item is empty
        /// on a document. Keys must be spelled exactly as in LabelsToFieldsTable, because the
        /// lookup uses the same key and the default comparer is case-sensitive.
        /// </summary>
        public static Dictionary<string, string> DefaultNotes8Labels;
		#endregion

		/// <summary>
		/// Indexes 0 and 1 are the values NotesVersionMajor takes for releases 7 and 8, and index 2
		/// is the fallback. Other code compares against "8" directly, so changing these strings
		/// changes what counts as Notes 8.
		/// </summary>
		public static string[] SupportedVersionSubstrings = {"7", "8", "Unsupported"};
		/// <summary>
		/// Static field initializers run in textual order, so this line relies on
		/// SupportedVersionSubstrings being declared above it. If the array were moved below, it
		/// would still be null here and the type initializer would fail.
		/// </summary>
		private static string notesVersionMajor = SupportedVersionSubstrings[2];
        public static string NotesVersionMajor
		{
			get
			{
				return notesVersionMajor;
			}
		}

		/// <summary>
		/// Keeps this text until a session reports its version; a failed query leaves it unchanged.
		/// </summary>
		private static string notesVersion = "Unknown Version";
		public static string NotesVersion
		{
			get
			{
				return notesVersion;
			}
		}
		public static readonly string FolderName;
		/// <summary>
		/// Set by SetVersion; AddressBookItemFolder opens the personal address book view by this
		/// name, so the value is empty before SetVersion runs.
		/// </summary>
		public static string ContactViewType = string.Empty;
		/// <summary>
		/// The version tables refer to these names by position; for example, index 4 is
		/// OfficePhoneNumber. Reordering or inserting entries silently remaps labels to different
		/// fields.
		/// </summary>
		public static string[] PhoneEmailFields = {
													  "MiscPhone1",
													  "MiscPhone2",
													  "MiscPhone3",
													  "OfficeFAXPhoneNumber",
													  "OfficePhoneNumber",
													  "PersPager",
													  "CellPhoneNumber",
													  "HomeFAXPhoneNumber",
													  "PhoneNumber",
													  "PhoneNumber_6"
												  };
		public static string[] BuiltinMailboxViewNames ={
															"($INBOX)",
															"($DRAFTS)",
															"($SENT)",
															"($TRASH)",
															"($Follow-up)"
														};
		


		public const string Could_not_initialize_Notes = "Could not initialize Notes.";
		public const string Unsupported_Notes_Version = "This is an unsupported version of Notes.";
		public const string Unable_to_copy_file = "Unable to copy file";
		public const string This_method_is_not_implemented_for_Lotus_Notes = "This method is not implemented for Lotus Notes.";
		public const string A_general_error_occurred_or_the_password_was_incorrect = "A general error occurred or the password was incorrect.";
		public const string nlsxbe_dll_error = "nlsxbe.dll not available or not registered.";
		public const string NotesNotInstalledError = "Lotus Notes is not installed!";
		public const string RegistrySecurityError = "Current user does not have read access to the Local Machine registry hive.";
		public const string PIM = "PIM";
		public const string CantFindNotes = "Unable to find Notes application.";
		public const string RegistrationError = "Problem creating a new notes session. Possibly the nlsxbe.dll is not registered. Registering dll.";
		public const string CantDragGroups = "Dragging groups is not supported.";
		public const string CantDragThis = "Cannot drag {0} items in Notes 6.";
		public const string AttachmentError = "Cannot initialize Attachment object because parameter 'item' is null.";
		public const string NotesSessionPopulateError = "A problem has occurred in Lotus Notes Integration period. Information from Lotus Notes may not be available.";
		public const string MailslotName = "SyriFen.Mailslot.LotusNotesSync";

		/// <summary>
		/// Only creates the empty tables and sets the folder name; their contents depend on the
		/// Notes release and are written by SetVersion.
		/// </summary>
		static Constants()
		{
			//initialize static members
			LabelsToFieldsTable = new Hashtable();
			DefaultNotes8Labels = new Dictionary<string, string>();
			FolderName = "Lotus Notes";
		}
		/// <summary>
		/// Reads the release text from the session, reduces it to a major version, then fills both
		/// label tables and the contact view name for that version. It can run again with another
		/// session: LabelsToFieldsTable is cleared first, and DefaultNotes8Labels entries are
		/// overwritten key by key.
		/// </summary>
		public static void SetVersion(NotesSession session)
		{
			//find notes version
			if (session == null)
				return;
			// Like a null session above, a failing version query returns before anything else
			// changes, leaving the tables as they were, which is empty on a first call.
			try
			{
				notesVersion = ((ISession) session).NotesVersion;
			}
			catch(Exception ex)
			{
                Log.LogException("Constant",ex);
				//do nothing
				return;
			}

			// These are plain substring tests: text containing "Release 7" gives "7", text
			// containing "Release 8.0" gives "8", and any other text gives "Unsupported".
			if (notesVersion.IndexOf("Release 7") != -1)
			{
				notesVersionMajor = SupportedVersionSubstrings[0]; //7
			}
			else if (notesVersion.IndexOf("Release 8.0") != -1)
			{
				notesVersionMajor = SupportedVersionSubstrings[1]; //8
			}
			else
			{
				notesVersionMajor = SupportedVersionSubstrings[2]; //bad version
			}
			

			// This table is filled for every version, not only 8, but AddressBookItem consults it
			// only when the major version is "8". Where a key is assigned twice, the later
			// assignment wins.
			DefaultNotes8Labels["PhLabel_5"] = PimResources.GetString("homephone");
			DefaultNotes8Labels["PhLabel_4"] = PimResources.GetString("pager");
			DefaultNotes8Labels["ELabel4"] = PimResources.GetString("altemail");
			DefaultNotes8Labels["PHLabel_2"] = PimResources.GetString("businessfax");
			DefaultNotes8Labels["PHLabel_1"] = PimResources.GetString("businessphone");
			DefaultNotes8Labels["ELabel2"] = PimResources.GetString("persemail");
			DefaultNotes8Labels["ELabel3"] = PimResources.GetString("assistant");
			DefaultNotes8Labels["PhoneLabel_5"] = PimResources.GetString("mobilephone");
			DefaultNotes8Labels["ELabel1"] = PimResources.GetString("businessphone");
			DefaultNotes8Labels["ELabel2"] = PimResources.GetString("persemail");
			DefaultNotes8Labels["PhLabel_6a"] = PimResources.GetString("homefax");
			DefaultNotes8Labels["PhLabel_3"] = PimResources.GetString("mobilephone");
			DefaultNotes8Labels["Elabel5"] = PimResources.GetString("persemail");
			//initialize datastructures
            if (notesVersionMajor.Equals(SupportedVersionSubstrings[1]))
            {
                //8.
                LabelsToFieldsTable.Clear();
                // Each entry pairs a label item with the item that holds its value, for example
                // PHLabel_1 with PhoneEmailFields[4], OfficePhoneNumber. On Notes 8 the loader
                // treats a pair as an email when its key starts with "E", so keys for email
                // entries need that first letter and phone keys must not have it.
                LabelsToFieldsTable["ELabel1"] = "email_1";
                LabelsToFieldsTable["ELabel2"] = PhoneEmailFields[0];
                LabelsToFieldsTable["ELabel3"] = PhoneEmailFields[1];
                LabelsToFieldsTable["ELabel4"] = PhoneEmailFields[2];
                LabelsToFieldsTable["Elabel5"] = "email_5";
                LabelsToFieldsTable["PHLabel_1"] = PhoneEmailFields[4];
                LabelsToFieldsTable["PHLabel_2"] = PhoneEmailFields[3];
                LabelsToFieldsTable["PhLabel_3"] = PhoneEmailFields[6];
                LabelsToFieldsTable["PhLabel_4"] = PhoneEmailFields[9];
                LabelsToFieldsTable["PhLabel_5"] = PhoneEmailFields[8];
                LabelsToFieldsTable["PhLabel_6a"] = PhoneEmailFields[7];
                LabelsToFieldsTable["PhLabel_7"] = PhoneEmailFields[5];
                LabelsToFieldsTable["PhLabel_8"] = "PhoneNumber_8";
                LabelsToFieldsTable["PhLabel_9"] = "PhoneNumber_9";
                LabelsToFieldsTable["PhLabel_10"] = "PhoneNumber_10";
            }
            else
            {
                //7.
                LabelsToFieldsTable.Clear();
                // This mapping is used for "7" and for "Unsupported" alike. In that case the
                // loader decides between email and phone by checking whether the value is a valid
                // email address, so the Internet Address pair yields an email only when its value
                // passes that check.
                LabelsToFieldsTable["MiscLabel1"] = PhoneEmailFields[0];
                LabelsToFieldsTable["MiscLabel2"] = PhoneEmailFields[1];
                LabelsToFieldsTable["MiscLabel3"] = PhoneEmailFields[2];
                LabelsToFieldsTable["PhoneLabel_1"] = PhoneEmailFields[4];
                LabelsToFieldsTable["PhoneLabel_2"] = PhoneEmailFields[8];
                LabelsToFieldsTable["PhoneLabel_3"] = PhoneEmailFields[3];
                LabelsToFieldsTable["PhoneLabel_4"] = PhoneEmailFields[7];
                LabelsToFieldsTable["PhoneLabel_6"] = PhoneEmailFields[9];
                LabelsToFieldsTable["PhoneLabel_5"] = PhoneEmailFields[6];
                LabelsToFieldsTable["PersPagerLabel"] = PhoneEmailFields[5];
                LabelsToFieldsTable["Internet Address"] = Mail8Address;
            }
			// "Contacts" is used only for release 7; release 8 and unsupported versions get "My
			// Contacts". C# == on strings compares contents, so this matches the "7" string by
			// value.
			ContactViewType = (notesVersionMajor == SupportedVersionSubstrings[0])?"Contacts":"My Contacts";
		}
	}
}

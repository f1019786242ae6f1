/*
 * Builds a calendar entry from one row of property cells, taking subject, body, start date and
 * location, and resolving the organizer and recipients through the shared RootFolder. The three
 * entry IDs are read first because the Root lookups and the later Deleted, Display and Folder
 * calls depend on them.
 */
using System;

using MAPISharp; // add reference to "MAPISharp.dll"

using SyriFen.PIM.BaseClasses;

namespace SyriFen.PIM.OutlookEx
{
	/// <summary>
	/// Summary description for CalendarItem.
	/// </summary>
	internal class CalendarItem : BaseCalendarItem
	{
		public CalendarItem ( RootFolder root, MAPICell [] cells )
		{
			Root = root;
			EntryID = (byte []) Tools.Find ( cells, MAPITag.PR_ENTRYID, null );
			ParentEntryID = (byte []) Tools.Find ( cells, MAPITag.PR_PARENT_ENTRYID, null );
			SenderEntryID = (byte []) Tools.Find ( cells, MAPITag.PR_SENDER_ENTRYID, null );

			Content = (string) Tools.Find ( cells, MAPITag.PR_BODY, "" );
			// A missing start date becomes DateTime.MinValue, not the base class value.
			Date = (System.DateTime) Tools.Find ( cells, MAPITag.PR_START_DATE, System.DateTime.MinValue );
			Location = (string) Tools.Find ( cells, CustomTag.PR_LOCATION, "" );
			// Needs SenderEntryID, and the next line needs EntryID, so these lookups must follow
			// the ID reads above.
			Organizer = Root.GetOriginator ( SenderEntryID );
			Recipients = Root.GetRecipients ( EntryID );
			Subject = (string) Tools.Find ( cells, MAPITag.PR_SUBJECT, "" );

			ID = Root.BuildID ( this, EntryID );
		}

		private RootFolder Root;
		private byte [] EntryID;
		private byte [] ParentEntryID;
		private byte [] SenderEntryID;

		#region Members

		public override bool CanDisplay
		{
			get
			{
				return true;
			}
		}

		public override bool Deleted
		{
			get
			{
				return Root.IsGraveyard ( ParentEntryID );
			}
		}

		public override bool Display ()
		{
			return Root.Display ( EntryID );
		}

		/// <summary>
		/// Unlike AddressBookItem, this reports true even when the entry ID was missing.
		/// </summary>
		public override bool Exists
		{
			get
			{
				return true;
			}
		}

		public override IFolder Folder
		{
			get
			{
				return Root.GetFolder ( ParentEntryID );
			}
		}

		#endregion
	}
}

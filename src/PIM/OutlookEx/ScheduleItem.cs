/*
 * Builds a schedule item from MAPI property cells. A missing body or subject becomes an empty
 * string, and a missing submit time becomes DateTime.MinValue. Recipients, ID, folder, deleted
 * state and display are all handled by the RootFolder that created it.
 */
using System;
using SyriFen.PIM.BaseClasses;
using MAPISharp;

namespace SyriFen.PIM.OutlookEx
{
	internal class ScheduleItem : BaseScheduleItem
	{
		RootFolder Root;

		public ScheduleItem( RootFolder root, MAPICell[] cells )
		{
			Root = root;

			EntryID = (byte[])Tools.Find( cells, MAPITag.PR_ENTRYID, null );
			ParentEntryID = (byte[])Tools.Find( cells, MAPITag.PR_PARENT_ENTRYID, null );

			Content = (string)Tools.Find( cells, MAPITag.PR_BODY, "" );
			Date = (DateTime)Tools.Find( cells, MAPITag.PR_CLIENT_SUBMIT_TIME, DateTime.MinValue );
			// Opens the message again to read its recipient table, so each construction costs
			// another MAPI call.
			Recipients = Root.GetRecipients( EntryID );
			Subject = (string)Tools.Find( cells, MAPITag.PR_SUBJECT, "" );
			ID = Root.BuildID( this, EntryID );
		}

		byte[] EntryID;
		byte[] ParentEntryID;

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
				// An item counts as deleted when its parent is the store's wastebasket.
				return Root.IsGraveyard( ParentEntryID );
			}
		}

		public override bool Display()
		{
			return Root.Display( EntryID );
		}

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
				return Root.GetFolder( ParentEntryID );
			}
		}
	}
}

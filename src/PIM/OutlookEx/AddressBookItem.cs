/*
 * Builds an address book entry from one row of property cells, copying names, company, street
 * address, the modification time, e-mails, phones and an instant-messaging alias. The constructor
 * must set the simple fields first, because GetMessengers reads DisplayName and Root.BuildID
 * receives the finished object. Afterwards, deletion, display, folder lookup and change
 * notification are all passed to the shared RootFolder, using the stored entry and parent IDs.
 */
using System;

using MAPISharp; // add reference to "MAPISharp.dll"

using SyriFen.Contacts;
using SyriFen.PIM.BaseClasses;

namespace SyriFen.PIM.OutlookEx
{
	/// <summary>
	/// Summary description for AddressBookItem.
	/// </summary>
	internal class AddressBookItem : BaseAddressBookItem
	{
		/// <summary>
		/// Null results are dropped, so the resulting Emails array holds only found addresses.
		/// </summary>
		static private void AddEmail ( System.Collections.ArrayList emails, IEmail email )
		{
			if ( email != null )
			{
				emails.Add ( email );
			}
		}
		
		/// <summary>
		/// Always tries indexes 0, 1 and 2, then keeps going for as long as the last lookup
		/// returned an address. Example: hits at 0 and 2 and a miss at 3 give four calls and two
		/// e-mails.
		/// </summary>
		private void GetEmails ( MAPICell [] cells )
		{
			System.Collections.ArrayList emails = new System.Collections.ArrayList ();

			IEmail email = null;

			int i = 0;

			do
			{
				email = Tools.GetEMail ( cells, i++ );
				AddEmail ( emails, email );
			}
			while ( email != null || i < 3 );

			// The indexless lookup is tried only when all the indexed slots came back empty.
			if ( emails.Count <= 0 ) // try PR_EMAIL_ADDRESS
			{
				AddEmail ( emails, Tools.GetEMail ( cells ) );
			}

			Emails = (IEmail[]) emails.ToArray ( typeof ( IEmail ) );
		}

		/// <summary>
		/// Missing tags fall back to "", so both null and empty numbers are skipped and no Phone is
		/// made for them.
		/// </summary>
		private static void AddPhone ( System.Collections.ArrayList phones, string label, MAPICell [] cells, int tag )
		{
			string number = (string) Tools.Find ( cells, tag, "" );

			if ( number != null && number.Length > 0 )
			{
				phones.Add ( new Phone ( label, number ) );
			}
		}

		private void GetPhones ( MAPICell [] cells )
		{
			// The capacity of 20 covers the 19 calls below, and their order sets the order of the
			// Phones array.
			System.Collections.ArrayList phones = new System.Collections.ArrayList ( 20 );

			AddPhone ( phones, LabelStrings.AssistantPhone, cells, MAPITag.PR_ASSISTANT_TELEPHONE_NUMBER );
			AddPhone ( phones, LabelStrings.BusinessPhone, cells, MAPITag.PR_BUSINESS_TELEPHONE_NUMBER );
			AddPhone ( phones, LabelStrings.AltBusinessPhone, cells, MAPITag.PR_BUSINESS2_TELEPHONE_NUMBER );
			AddPhone ( phones, LabelStrings.BusinessFax, cells, MAPITag.PR_BUSINESS_FAX_NUMBER );
			AddPhone ( phones, LabelStrings.CallbackPhone, cells, MAPITag.PR_CALLBACK_TELEPHONE_NUMBER );
			AddPhone ( phones, LabelStrings.CarPhone, cells, MAPITag.PR_CAR_TELEPHONE_NUMBER );
			AddPhone ( phones, LabelStrings.CompanyPhone, cells, MAPITag.PR_COMPANY_MAIN_PHONE_NUMBER );
			AddPhone ( phones, LabelStrings.HomePhone, cells, MAPITag.PR_HOME_TELEPHONE_NUMBER );
			AddPhone ( phones, LabelStrings.AltHomePhone, cells, MAPITag.PR_HOME2_TELEPHONE_NUMBER );
			AddPhone ( phones, LabelStrings.HomeFax, cells, MAPITag.PR_HOME_FAX_NUMBER );
			AddPhone ( phones, LabelStrings.ISDN, cells, MAPITag.PR_ISDN_NUMBER );
			AddPhone ( phones, LabelStrings.MobilePhone, cells, MAPITag.PR_MOBILE_TELEPHONE_NUMBER );
			AddPhone ( phones, LabelStrings.OtherPhone, cells, MAPITag.PR_OTHER_TELEPHONE_NUMBER );
			AddPhone ( phones, LabelStrings.OtherFax, cells, MAPITag.PR_PRIMARY_FAX_NUMBER );
			AddPhone ( phones, LabelStrings.Pager, cells, MAPITag.PR_PAGER_TELEPHONE_NUMBER );
			AddPhone ( phones, LabelStrings.PrimaryPhone, cells, MAPITag.PR_PRIMARY_TELEPHONE_NUMBER );
			AddPhone ( phones, LabelStrings.RadioPhone, cells, MAPITag.PR_RADIO_TELEPHONE_NUMBER );
			AddPhone ( phones, LabelStrings.Telex, cells, MAPITag.PR_TELEX_NUMBER );
			AddPhone ( phones, LabelStrings.TTY, cells, MAPITag.PR_TTYTDD_PHONE_NUMBER );

			Phones = (IPhone[]) phones.ToArray ( typeof ( IPhone ) );
		}

		private void GetMessengers ( MAPICell [] cells )
		{
			string alias = (string) Tools.Find ( cells, CustomTag.PR_IM_ADDRESS, "" );

			// With no alias, Messengers keeps the value it already had.
			if ( alias.Length <= 0 )
			{
				return;
			}

			// DisplayName must already be set here, which is why the constructor calls this after
			// the name fields.
			IPresenceContact contact = new PresenceContactBase ( DisplayName, alias, PresenceProvider.MSN );

			contact.ContactType = ContactType.PIM;

			Messengers = new IPresenceContact [] { contact };
		}

		public AddressBookItem ( RootFolder root, MAPICell [] cells )
		{
			Root = root;
			EntryID = (byte []) Tools.Find ( cells, MAPITag.PR_ENTRYID, null );
			ParentEntryID = (byte []) Tools.Find ( cells, MAPITag.PR_PARENT_ENTRYID, null );

			// When the cell is missing, the default is the current Date, so the base class value
			// stays.
			Date = (System.DateTime) Tools.Find ( cells, MAPITag.PR_LAST_MODIFICATION_TIME, Date );
			DisplayName = (string) Tools.Find ( cells, MAPITag.PR_DISPLAY_NAME, "" );
			FirstName = (string) Tools.Find ( cells, MAPITag.PR_GIVEN_NAME, "" );
			MiddleName = (string) Tools.Find ( cells, MAPITag.PR_MIDDLE_NAME, "" );
			LastName = (string) Tools.Find ( cells, MAPITag.PR_SURNAME, "" );
			CompanyName = (string) Tools.Find ( cells, MAPITag.PR_COMPANY_NAME, "" );
			Address = (string) Tools.Find ( cells, MAPITag.PR_STREET_ADDRESS, "" );

			PIMType = PIMType.Outlook;

			GetEmails ( cells );
			GetPhones ( cells );
			GetMessengers ( cells );

			// fix to ensure we have a last name by using the display name.
			if ( FirstName.Length + MiddleName.Length + LastName.Length <= 0 )
			{
				LastName = DisplayName;
			}

			// Built last, so BuildID sees this item with every field already filled in.
			ID = Root.BuildID ( this, EntryID );
		}

		private RootFolder Root;
		private byte [] EntryID;
		private byte [] ParentEntryID;

		#region AbstractAddressBookItem Members

		public override bool CanDisplay
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// An item counts as deleted when its parent folder is the deleted-items folder known to
		/// Root.
		/// </summary>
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
		/// Subscriptions are kept by Root under this item's ID, so adding and removing must use the
		/// same handler.
		/// </summary>
		public override event ItemChangedEventHandler Changed
		{
			add
			{
				Root.Advise ( ID, EntryID, value );
			}
			remove
			{
				Root.Ignore ( ID, value );
			}
		}

		public override bool Exists
		{
			get
			{
				// EntryID is null only when the row had no PR_ENTRYID cell.
				return ( EntryID != null );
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

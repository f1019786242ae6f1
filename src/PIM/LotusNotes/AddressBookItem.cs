using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using Act.Shared.Collections;
using Domino;
using SyriFen.Application;
using SyriFen.Contacts;
using SyriFen.PIM.BaseClasses;
using SyriFen.Text;
using SyriFen.Utilities;

namespace SyriFen.PIM.LotusNotes
{
    internal class AddressBookItem : BaseAddressBookItem
    {
        private readonly IFolder parent;
        private bool deleted;
        private readonly bool permanent;
        private string notesUrl;
        private ItemChangedEventHandler changed;

        public AddressBookItem(string name, string company, ArrayList emails, ArrayList phones)
        {
            // Builds an item not tied to any Notes document; the parsed name list is read as
            // first, middle, last by position.
            IList nameArray = ContactParser.ParseNameToFirstMiddleLast(name);
            FirstName = nameArray[0] as string;
            MiddleName = nameArray[1] as string;
            LastName = nameArray[2] as string;
            CompanyName = company;
            Phones = phones.ToArray(typeof(IPhone)) as IPhone[];
            Emails = emails.ToArray(typeof(IEmail)) as IEmail[];
            // Every item built this way gets the same "Unknown" ID, so the ID cannot tell such
            // items apart.
            ID = PIMID.BuildID(Constants.SourceName, "Unknown");
            permanent = false;
        }

        public AddressBookItem(NotesDocument doc, IFolder parent, bool deleted)
        {
            this.deleted = deleted;
            this.parent = parent;
            PIMType = PIMType.LotusNotes;
            LoadFromNotesDocument(doc);
            // The ID is built after loading and depends only on the document, so a refresh keeps
            // the same ID and pool key.
            ID = PIMID.BuildID(Constants.SourceName, "AddressBookEntry/" + Tools.GetID(doc));
            permanent = true;
        }

        #region helper functions
        #region string util functions

        public static string RightStr(string s, int length)
        {
            length = Math.Max(0, length);
            // Clamps a negative length to zero, and returns the whole string when length exceeds
            // it, so no argument range throws; e.g. ("12345", 3) gives "345" and ("12", 5) gives
            // "12".
            return s.Substring(Math.Max(0, s.Length - length), Math.Min(s.Length, length));
        }

        #endregion
        #endregion

		/// <summary>
		/// See the base class for a description of this member.
		/// </summary>
		public override bool Permanent
		{ 
			get
			{
				return permanent;
			}
		}

		/// <summary>
		/// See the base class for a description of this member.
		/// </summary>
		public override bool CanDisplay
		{
			get
			{
				return true;
			}
		}

		/// <summary>
		/// See the base class for a description of this member.
		/// </summary>
		public override bool Deleted
		{
			get
			{
				return false;
			}
		}

		/// <summary>
		/// See the base class for a description of this member.
		/// </summary>
		public override bool Display()
		{
			// Only "notes:" URLs are handed to the shell, so the Notes client opens them rather
			// than another handler.
			if(notesUrl != null && notesUrl.Length != 0 && notesUrl.StartsWith("notes:", StringComparison.OrdinalIgnoreCase))
			{
				Process.Start("rundll32.exe", "url.dll,FileProtocolHandler " + notesUrl);
				return true;
			}

			return false;
		}

		/// <summary>
		/// See the base class for a description of this member.
		/// </summary>
		public override bool Exists
		{
			get
			{
				return !deleted;
			}
		}
		
		/// <summary>
		/// See the base class for a description of this member.
		/// </summary>
		public override IFolder Folder
		{
			get
			{
				return parent;
			}
		}
        
        #region implement event handler

        public override event ItemChangedEventHandler Changed
		{
			add
			{
				changed += value;

				//add to the item pool
				string lowerID;
			    // The pool is keyed by the lower-cased ID, so adding and removing must use the
			    // same invariant-culture case folding.
			    lock(LotusNotesEventListener.Instance.ItemPool.SyncRoot)
				{
					//add only if not already in the item pool
					lowerID = ID.ToLower(CultureInfo.InvariantCulture);
					// Only the first subscriber registers this instance; an item already pooled
					// under the same ID is left in place.
					if(!LotusNotesEventListener.Instance.ItemPool.Contains(lowerID))
					{
						LotusNotesEventListener.Instance.ItemPool[lowerID] = this;
					}
				}
			}
			remove
			{
				changed -= value;

				//remove from the item pool if there isn't anyone listening to the item anymore
				if(changed == null)
				{
                    lock (LotusNotesEventListener.Instance.ItemPool.SyncRoot)
					{
						string lowerID = ID.ToLower(CultureInfo.InvariantCulture);
						if(ReferenceEquals(LotusNotesEventListener.Instance.ItemPool[lowerID], this))
						{
							LotusNotesEventListener.Instance.ItemPool.Remove(lowerID);
						}
					}
				}
			}
		}
        #endregion



        private void LoadFromNotesDocument(NotesDocument document)
		{
			if(document == null)
			{
				return;
			}

			// The version is read from Constants, so SetVersion must run first, or the Notes 8
			// branches are never taken.
			bool notes8 = Constants.NotesVersionMajor.Equals("8");

			//Load basic person properties
			FirstName = Tools.GetItemValue(document, "FirstName");
			LastName = Tools.GetItemValue(document, "LastName");
			MiddleName = Tools.GetItemValue(document, "MiddleInitial");
			CompanyName = Tools.GetItemValue(document, "CompanyName");
			notesUrl = document.NotesURL;
            

			//Setup contact info
			ArrayList tempPhoneList = new ArrayList();
			ArrayList tempEmailList = new ArrayList();
			string emailAddress = string.Empty;       
			// On Notes 8 the "MailAddress" field is skipped; e-mail comes only from the label
			// table.
			if(!notes8)
			{
				emailAddress = Tools.GetItemValue(document, "MailAddress");
			}
            
			if(!string.IsNullOrEmpty(emailAddress))
			{
				IEmail email = new Email(PimResources.GetString("email"), emailAddress);
				tempEmailList.Add(email);
			}

			//get telephone numbers / email addresses
			foreach(DictionaryEntry entry in Constants.LabelsToFieldsTable)
			{
				string fieldLabel = entry.Key as string;
				string fieldName = entry.Value as string;
				string label = Tools.GetItemValue(document, fieldLabel);
				string value = Tools.GetItemValue(document, fieldName);
				// Fields with no value are skipped, so an empty number never becomes a phone or
				// e-mail entry.
				if(value.Length <= 0) continue;
				if(label.Length == 0)
				{
					//display name is blank, default to responding field name
					//if on Notes 8, default to hardcoded value
                    if (notes8 && Constants.DefaultNotes8Labels.ContainsKey(fieldLabel))
                    {
						label = Constants.DefaultNotes8Labels[fieldLabel];
					}
					else
					{
						label = fieldName;
					}
				}
				// On Notes 8, labels starting with "E" count as e-mail, whatever the value; on
				// other versions the value itself is checked, and anything else becomes a phone.
				if((notes8 && fieldLabel != null && fieldLabel.StartsWith("E")) || (!notes8 && AddressValidator.IsValidEmail(value)))
				{
					tempEmailList.Add(new Email(label, value));
				}
				else
				{
					tempPhoneList.Add(new Phone(label, value));
				}
			}
			if (Constants.NotesVersionMajor.Equals("8"))
			{
				//notes 8 contains a section for setting the default email and phone, load that if it is there
				string item = Tools.GetItemValue(document, "PrimaryPick");
				if(item != null && item != string.Empty)
				{
					// Keeps the text between the first "(" and ")", e.g. "Work (Business)" gives
					// "Business"; if either bracket is missing, the text is used as it is.
					int open = item.IndexOf('('), close = item.IndexOf(')');
					if(open >= 0 && close > open) item = item.Substring(open + 1, close - open - 1);
					foreach(IEmail email in tempEmailList)
					{
						// The default is matched by label text, so it only works when the label
						// resolved above equals the text in brackets.
						if(email.Label == item)
						{
							DefaultEmail = email;
							break;
						}
					}
				}
				item = Tools.GetItemValue(document, "PrimaryPickP");
				if(item != null && item != string.Empty)
				{
					int open = item.IndexOf('('), close = item.IndexOf(')');
					if(open >= 0 && close > open) item = item.Substring(open + 1, close - open - 1);
					foreach(IPhone phone in tempPhoneList)
					{
						if(phone.Label == item)
						{
							DefaultPhone = phone;
							break;
						}
					}
				}
			}

			//add online presence
			string sametimeName = Tools.GetItemValue(document, "SametimeLogin");
			if(sametimeName.Length > 0) Messengers = new IPresenceContact[]{new PresenceContactBase("Messenger", sametimeName, PresenceProvider.MSN)};

			//add all flattened strings
			Phones = tempPhoneList.ToArray(typeof(IPhone)) as IPhone[];
			Emails = tempEmailList.ToArray(typeof(IEmail)) as IEmail[];

			//other fields
			DisplayName = FirstName + " " + LastName;
		}

		private void RefreshOnChanged(bool isDeleted)
		{
			//refresh (unless we have been deleted)
			if(isDeleted)
			{
				deleted = true;
				return;
			}

            PIMSource source = PIMSources.LotusNotes as PIMSource;
            if (source == null) return;

		    // The lookup key is this item's own ID, so an item built from a name with no document
		    // gets that shared "Unknown" ID here.
		    NotesDocument document = source.GetDocument(ID, true);

			LoadFromNotesDocument(document);
		}

		public void FireChanged(bool isDeleted)
		{
			// Only refreshes when someone is listening; the event is raised asynchronously, after
			// the item has reloaded.
			if(changed != null)
			{
				RefreshOnChanged(isDeleted);

			    ItemChangedEventHandler handler;
			    // Copies the delegate so a handler removed concurrently does not change the
			    // invocation list being raised.
			    handler = changed;
			    Events.RaiseAsync(handler, this, new ItemChangedEventArgs(this));
			}
		}
	}
}

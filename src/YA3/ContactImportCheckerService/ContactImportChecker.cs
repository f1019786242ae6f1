using System;
using System.Collections;
using System.Windows.Forms;

using SyriFen.Contacts;
using SyriFen.Framework;
using SyriFen.Library;

namespace SyriFen.YA3.ContactImportCheckerService
{
	/// <summary>
	/// Saves imported contacts into a group of the contact list. An import that matches no
	/// existing contact is created, one whose foreign key is already known for its PIM type is
	/// ignored, and one that matches existing contacts by name asks the user through the
	/// ImportDialog whether to add, merge, replace or skip it. A summary follows the import.
	/// ProcessImports runs on the caller's (worker) thread; the dialogs run on the main UI thread.
	/// </summary>
	public class ContactImportChecker
	{
		#region Delegates
		public delegate void ShowAgainDelegate(bool showAgain);
		public delegate void AddContactDelegate(IContact imported);
		public delegate void MergeContactDelegate(IContact imported, IContact existing);
		public delegate void ReplaceContactDelegate(IContact imported, IContact existing, bool applyToAll);
		public delegate void SkipImportsDelegate();
		public delegate void OperationCompleteDelegate();
		private delegate void ShowDialogDelegate(Form dialog);
		#endregion

		#region Fields
		private const string ShowSummaryStoreKey = "ContactImportChecker.ShowSummary";

		private static ContactImportChecker instance;
		private readonly object importLock = new object();

		/// <summary>
		/// Called on the import thread before the first dialog of an import is shown, so the
		/// caller can hide a progress window that would cover it.
		/// </summary>
		public OperationCompleteDelegate hideImportContactsFormDelegate;

		/// <summary>
		/// Raised asynchronously once an import has ended, after the summary has been closed.
		/// </summary>
		public event EventHandler endImportProcess;

		private bool isAborted;
		private bool replaceAll;
		private IGroup group;
		private ArrayList existingContacts;
		private ContactsService contactsService;
		private int ignored;
		private int created;
		private int replaced;
		private int merged;
		#endregion

		private ContactImportChecker()
		{
		}

		public static ContactImportChecker Instance
		{
			get
			{
				lock (typeof(ContactImportChecker))
				{
					if (instance == null)
					{
						instance = new ContactImportChecker();
					}
					return instance;
				}
			}
		}

		/// <summary>
		/// Set to stop the import that is running; the contacts not yet processed count as
		/// cancelled.
		/// </summary>
		public bool IsAborted
		{
			get { lock (this) { return isAborted; } }
			set { lock (this) { isAborted = value; } }
		}

		/// <summary>
		/// Imports the contacts into the group. With showSummary the import summary is shown at the
		/// end unless the user turned it off.
		/// </summary>
		public void ProcessImports(ArrayList contacts, IGroup group, bool showSummary)
		{
			lock (importLock)
			{
				IsAborted = false;
				replaceAll = false;
				ignored = created = replaced = merged = 0;
				this.group = group;
				contactsService = (ContactsService)App.ServiceRegistry.Lookup(typeof(ContactsService).FullName);
				existingContacts = new ArrayList(contactsService.GetContactsInGroup(group));

				bool dialogShown = false;
				int processed = 0;
				int cancelled = 0;
				foreach (IContact imported in contacts)
				{
					if (IsAborted)
					{
						break;
					}
					processed++;

					ContactMatchSet matches = ContactComparer.GetMatches(new ContactMatchSet(group, imported, existingContacts));
					switch (matches.StatusValue)
					{
						case ContactMatchSet.Status.Bound:
							ignored++;
							break;
						case ContactMatchSet.Status.NoMatch:
							OnAddContact(imported);
							break;
						case ContactMatchSet.Status.MatchesExisting:
							if (replaceAll)
							{
								OnReplaceContact(imported, (IContact)matches.Contacts[0], true);
								break;
							}
							if (!dialogShown && hideImportContactsFormDelegate != null)
							{
								hideImportContactsFormDelegate();
							}
							dialogShown = true;

							int handled = created + merged + replaced;
							ImportDialog dialog = (ImportDialog)App.MainUIThread.Execute(new CreateImportDialogDelegate(CreateImportDialog),
								matches.Contacts, imported, contacts.Count > 1);
							App.MainUIThread.Execute(new ShowDialogDelegate(ShowDialog), dialog);
							// Skip and cancel save nothing: skip ignores this contact, cancel
							// stops the import with this contact.
							if (created + merged + replaced == handled)
							{
								if (IsAborted)
									cancelled++;
								else
									ignored++;
							}
							break;
					}
				}

				// Contacts left when the import was cancelled are counted as cancelled.
				cancelled += contacts.Count - processed;

				if (showSummary && ShowSummary)
				{
					ImportSummaryDialog summary = (ImportSummaryDialog)App.MainUIThread.Execute(new CreateSummaryDialogDelegate(CreateSummaryDialog),
						ignored, created, replaced, merged, cancelled, contacts.Count);
					App.MainUIThread.Execute(new ShowDialogDelegate(ShowDialog), summary);
				}

				existingContacts = null;
				this.group = null;

				if (endImportProcess != null)
				{
					Events.FireAsync(endImportProcess, this, EventArgs.Empty);
				}
			}
		}

		#region Dialogs
		private delegate ImportDialog CreateImportDialogDelegate(ArrayList existing, IContact imported, bool multiple);
		private delegate ImportSummaryDialog CreateSummaryDialogDelegate(int ignored, int created, int replaced, int merged, int cancelled, int total);

		private ImportDialog CreateImportDialog(ArrayList existing, IContact imported, bool multiple)
		{
			ImportDialog dialog = new ImportDialog(existing, imported, multiple);
			dialog.SubscribeToAddContact(new AddContactDelegate(OnAddContact));
			dialog.SubscribeToMergeContact(new MergeContactDelegate(OnMergeContact));
			dialog.SubscribeToReplaceContact(new ReplaceContactDelegate(OnReplaceContact));
			dialog.SubscribeToSkipImports(new SkipImportsDelegate(OnSkipImports));
			dialog.SubscribeToOperationComplete(new OperationCompleteDelegate(OnOperationComplete));
			return dialog;
		}

		private ImportSummaryDialog CreateSummaryDialog(int ignored, int created, int replaced, int merged, int cancelled, int total)
		{
			ImportSummaryDialog dialog = new ImportSummaryDialog(ignored, created, replaced, merged, cancelled, total);
			dialog.SubscribeToShowAgain(new ShowAgainDelegate(OnShowAgain));
			dialog.SubscribeToOperationComplete(new OperationCompleteDelegate(OnOperationComplete));
			return dialog;
		}

		private static void ShowDialog(Form dialog)
		{
			if (!dialog.IsDisposed)
			{
				dialog.ShowDialog();
			}
		}

		/// <summary>
		/// Whether the summary is shown after an import; kept in the store service.
		/// </summary>
		private static bool ShowSummary
		{
			get
			{
				StoreService store = (StoreService)App.ServiceRegistry.Lookup(typeof(StoreService).FullName);
				if (store == null || store[ShowSummaryStoreKey] == null)
				{
					return true;
				}
				return (bool)store[ShowSummaryStoreKey];
			}
		}

		private void OnShowAgain(bool showAgain)
		{
			StoreService store = (StoreService)App.ServiceRegistry.Lookup(typeof(StoreService).FullName);
			if (store != null)
			{
				store[ShowSummaryStoreKey] = showAgain;
			}
		}

		private void OnOperationComplete()
		{
		}
		#endregion

		#region Import actions
		private void OnAddContact(IContact imported)
		{
			contactsService.CreateContact(imported, group);
			existingContacts.Add(imported);
			created++;
		}

		/// <summary>
		/// Keeps the existing contact and adds what the import has that it lacks: empty name,
		/// company and address fields, and phones, e-mail addresses and messengers not yet listed.
		/// </summary>
		private void OnMergeContact(IContact imported, IContact existing)
		{
			if (IsEmpty(existing.FirstName)) existing.FirstName = imported.FirstName;
			if (IsEmpty(existing.MiddleName)) existing.MiddleName = imported.MiddleName;
			if (IsEmpty(existing.LastName)) existing.LastName = imported.LastName;
			if (IsEmpty(existing.CompanyName)) existing.CompanyName = imported.CompanyName;
			if (IsEmpty(existing.Address)) existing.Address = imported.Address;
			if (IsEmpty(existing.PictureURL)) existing.PictureURL = imported.PictureURL;

			ArrayList phones = new ArrayList(existing.Phones ?? new IPhone[0]);
			foreach (IPhone phone in imported.Phones ?? new IPhone[0])
			{
				bool found = false;
				foreach (IPhone p in phones)
				{
					if (p.Number == phone.Number)
					{
						found = true;
						break;
					}
				}
				if (!found)
				{
					phones.Add(phone);
				}
			}
			existing.Phones = (IPhone[])phones.ToArray(typeof(IPhone));

			ArrayList emails = new ArrayList(existing.Emails ?? new IEmail[0]);
			foreach (IEmail email in imported.Emails ?? new IEmail[0])
			{
				bool found = false;
				foreach (IEmail e in emails)
				{
					if (string.Compare(e.Email, email.Email, true) == 0)
					{
						found = true;
						break;
					}
				}
				if (!found)
				{
					emails.Add(email);
				}
			}
			existing.Emails = (IEmail[])emails.ToArray(typeof(IEmail));

			ArrayList messengers = new ArrayList(existing.Messengers ?? new IPresenceContact[0]);
			foreach (IPresenceContact messenger in imported.Messengers ?? new IPresenceContact[0])
			{
				if (!messengers.Contains(messenger))
				{
					messengers.Add(messenger);
				}
			}
			existing.Messengers = (IPresenceContact[])messengers.ToArray(typeof(IPresenceContact));

			if (existing.DefaultPhone == null) existing.DefaultPhone = imported.DefaultPhone;
			if (existing.DefaultEmail == null) existing.DefaultEmail = imported.DefaultEmail;

			contactsService.UpdateContact(existing);
			merged++;
		}

		/// <summary>
		/// Overwrites the existing contact with the imported one, keeping its identity and group
		/// memberships. With applyToAll the later imports that match existing contacts are
		/// replaced without asking.
		/// </summary>
		private void OnReplaceContact(IContact imported, IContact existing, bool applyToAll)
		{
			existing.FirstName = imported.FirstName;
			existing.MiddleName = imported.MiddleName;
			existing.LastName = imported.LastName;
			existing.CompanyName = imported.CompanyName;
			existing.Address = imported.Address;
			existing.PictureURL = imported.PictureURL;
			existing.ForeignKey = imported.ForeignKey;
			existing.PIMType = imported.PIMType;
			existing.Phones = imported.Phones;
			existing.Emails = imported.Emails;
			existing.Messengers = imported.Messengers;
			existing.DefaultPhone = imported.DefaultPhone;
			existing.DefaultEmail = imported.DefaultEmail;

			contactsService.UpdateContact(existing);
			replaced++;
			replaceAll = applyToAll;
		}

		/// <summary>
		/// Cancel in the dialog: this contact and the rest are not imported.
		/// </summary>
		private void OnSkipImports()
		{
			IsAborted = true;
		}

		private static bool IsEmpty(string s)
		{
			return s == null || s.Trim().Length == 0;
		}
		#endregion
	}
}

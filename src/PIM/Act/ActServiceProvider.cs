/*
 * Adapts the Act framework to the PIM layer: it looks up contacts, companies and activities in Act
 * databases and turns them into AddressBookItem, ScheduleItem and CalendarItem objects built from
 * plain strings, email lists and phone lists. Callers pass Act objects typed as object, and each
 * method casts them to ActFramework, Contact, Company or Activity, so a wrong type throws
 * InvalidCastException. Field values are read by field name through descriptors in GetContactValue
 * and GetCompanyValue, which turn any failure into an empty string, so the builders see empty
 * fields rather than errors. Log-on and log-off calls run under the en-US culture, and the
 * caller's culture is restored afterwards. It also reports the installed Act version from the
 * registry and the install folder.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Threading;

namespace SyriFen.PIM.Act
{
	using global::Act.Framework;
	using global::Act.Framework.Activities;
	using global::Act.Framework.CalendarDelegates;
	using global::Act.Framework.Companies;
	using global::Act.Framework.Contacts;
	using global::Act.Framework.Entities;
	using global::Act.Framework.MutableEntities;
	using global::Act.Framework.Phones;
	using global::Act.Shared.Collections;
	using Microsoft.Win32;
	using IEmail = Contacts.IEmail;
	using Email = Contacts.Email;
	using IPhone = Contacts.IPhone;
	using Phone = Contacts.Phone;
	using IPresenceContact = Contacts.IPresenceContact;
	using PresenceContactBase = Contacts.PresenceContactBase;

	class ActServiceProvider : IActServiceProvider
	{
		/// <summary>
		/// Guards GetObject only; no other method takes this lock.
		/// </summary>
		private readonly object sync;

		public ActServiceProvider()
		{
			sync = new object();
		}

		/// <summary>
		/// Builds the organizer's email from the contact whose ID equals the organizer's Key,
		/// searched across the Act source's databases, with the address taken from the business
		/// email field. The Key text must parse as a GUID, because FindContact passes it to new
		/// Guid. When no contact matches, both name and address are empty strings rather than null.
		/// </summary>
		private static IEmail GetEmail(CalendarDelegateGrantor organizer)
		{
			Database database = null;
			string contactID = organizer.Key.ToString();
			IActPIMSource source = (IActPIMSource)PIMSources.Act;
			Contact contact = FindContact(source.Databases, contactID, ref database);
			string name;
			string address;
			if(contact != null)
			{
				name = contact.FullName;
				address = GetContactValue("TBL_CONTACT.BUSINESS_EMAIL", contact,
					(ActFramework)database.Framework);
			}
			else
			{
				name = string.Empty;
				address = string.Empty;
			}
			IEmail organizer_email = new Email(name, address);
			return organizer_email;
		}
		/// <summary>
		/// Resolves an ID to an address book item, trying contacts before companies, so a contact
		/// wins if both match. The database set by the successful lookup supplies the framework
		/// used to build the item, which gets no parent folder. Returns null when neither lookup
		/// matches.
		/// </summary>
		public object GetObject(string id, DatabaseCollection databases)
		{
			Database database = null;
			object obj;
			lock(sync)
			{
				obj = FindContact(databases, id, ref database);
				if(obj == null)
				{
					obj = FindCompany(databases, id, ref database);
				}
				if(obj != null)
				{
					return CreateAddressBookItem(null, obj, database.Framework);
				}
				return null;
			}
		}
		/// <summary>
		/// Searches databases in order and returns the first contact with the given ID, setting
		/// database to the one it came from; on a miss database is left as passed in. Databases
		/// whose Framework is not an ActFramework are skipped, and a null list from the framework
		/// ends the whole search with null even if later databases remain. A non-GUID id makes new
		/// Guid throw FormatException.
		/// </summary>
		private static Contact FindContact(DatabaseCollection databases, string id, ref Database database)
		{
			
			foreach(Database db in databases)
			{
				ActFramework framework;
				if(null != (framework = db.Framework as ActFramework))
				{
					ContactList list = framework.Contacts.GetContactsByID(null, new Guid(id));
					if(null == list)
					{
						return null;
					}
					if(list.Count > 0)
					{
						database = db;
						return list[0];
					}
				}
			}
			return null;
		}
		/// <summary>
		/// Loads every company of each database and compares ID.ToString() with id by exact string
		/// equality, so the text must match the Guid's default formatting. As in FindContact, a
		/// null list ends the search and database is set only on a hit.
		/// </summary>
		private static Company FindCompany(DatabaseCollection databases, string id, ref Database database)
		{
			foreach(Database db in databases)
			{
				ActFramework framework;
				if(null != (framework = db.Framework as ActFramework))
				{
					CompanyList list = framework.Companies.GetCompanies(null);
					if(null == list)
					{
						return null;
					}
					for(int i = 0; i < list.Count; i++)
					{
						Company comp = list[i];
						if(comp.ID.ToString() == id)
						{
							database = db;
							return comp;
						}
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Schedule items take their date from the activity's end time, while CreateCalendarItem
		/// uses the start time; the RTF details are reduced to plain text and the activity's
		/// contacts become the recipients.
		/// </summary>
		public IScheduleItem CreateScheduleItem(IFolder parent, object activity)
		{
			Activity act = (Activity)activity;
			string subject = act.EventName;
			string content = Tools.RtfToText(act.Details);
			DateTime date = act.EndTime;
			bool exists = act.ExistsInDB;
			string id =	act.ActivityId.ToString() ;
			IEmail[] recipients = GetRecipients(act);

			return new ScheduleItem(parent, subject, content, date, exists, id, recipients);
		}

		/// <summary>
		/// Calendar items also carry an organizer, resolved through GetEmail by looking up the
		/// organizer's contact record.
		/// </summary>
		public ICalendarItem CreateCalendarItem(IFolder parent, object activity)
		{
			Activity act = (Activity)activity;
			string subject = act.EventName;
			string content = Tools.RtfToText(act.Details);
			DateTime date = act.StartTime;
			bool exists = act.ExistsInDB;
			string id = act.ActivityId.ToString();
			IEmail[] attendees = GetRecipients(act);
			IEmail organizer = GetEmail(act.Organizer);
			
			return new CalendarItem(parent, subject, content, date, exists, id, attendees, organizer);
		}
		/// <summary>
		/// Dispatches on the runtime type: anything that is not a Contact is cast to Company, so
		/// any other type throws InvalidCastException.
		/// </summary>
		public IAddressBookItem CreateAddressBookItem(IFolder parent, object contact, object framework)
		{
			if(contact is Contact)
			{
				return CreateAddressBookItem(parent, (Contact)contact, (ActFramework)framework);
			}
			return CreateAddressBookItem(parent, (Company)contact, (ActFramework)framework);
		}
		public bool IsLicensed()
		{
			return true;
		}

		/// <summary>
		/// Reads InstallPath under HKLM\SOFTWARE\ACT\Install and probes the install folder for
		/// act&lt;N&gt;.exe from N = 10 down to 7, returning the highest N found as a string. For
		/// example, if only act9.exe exists, act10.exe is missed, act9.exe is found and "9" is
		/// returned. A missing key, an empty path or no matching file gives an empty string.
		/// </summary>
		public string GetActVersion()
		{
			RegistryKey act = Registry.LocalMachine.OpenSubKey(ACT_KEY);
			if(act == null)
			{
				return string.Empty;
			}
			string path = act.GetValue("InstallPath").ToString();
			if(path.Length == 0)
			{
				return string.Empty;
			}
			// The loop stops before PRE_VERSION, so version 6 and below are never reported.
			for(int ver = 10; ver > PRE_VERSION; ver--)
			{
				string exec = ACT_EXE + ver + EXE_EXT;
				if(System.IO.File.Exists(System.IO.Path.Combine(path, exec)))
				{
					return ver.ToString();
				}
			}
			return string.Empty;
		}

		public bool IsLoggedOn(object framework)
		{
			ActFramework act = (ActFramework)framework;
			return act.IsLoggedOn;
		}

		/// <summary>
		/// Switches both the thread culture and the UI culture to en-US around the framework's
		/// LogOn; the finally block restores the caller's cultures even when LogOn throws.
		/// </summary>
		public void LogOn(object framework, string fileName, string userName, string password)
		{
			CultureInfo cur = Thread.CurrentThread.CurrentCulture;
			CultureInfo cur_ui = Thread.CurrentThread.CurrentUICulture;
			try
			{
				Thread.CurrentThread.CurrentCulture = ENG_CULTURE;
				Thread.CurrentThread.CurrentUICulture = ENG_CULTURE;
				ActFramework act = (ActFramework)framework;
				act.LogOn(fileName, userName, password);
			}
			finally
			{
				Thread.CurrentThread.CurrentCulture = cur;
				Thread.CurrentThread.CurrentUICulture = cur_ui;
			}
		}

		/// <summary>
		/// Same culture handling as the three-argument overload, with a host name passed through to
		/// the framework's LogOn.
		/// </summary>
		public void LogOn(object framework, string userName, string password, string fileName, string hostName)
		{
			CultureInfo cur = Thread.CurrentThread.CurrentCulture;
			CultureInfo cur_ui = Thread.CurrentThread.CurrentUICulture;
			try
			{
				Thread.CurrentThread.CurrentCulture = ENG_CULTURE;
				Thread.CurrentThread.CurrentUICulture = ENG_CULTURE;
				ActFramework act = (ActFramework)framework;
				act.LogOn(userName, password, fileName, hostName);
			}
			finally
			{
				Thread.CurrentThread.CurrentCulture = cur;
				Thread.CurrentThread.CurrentUICulture = cur_ui;
			}
		}

		/// <summary>
		/// Uses the same en-US switch and restore as the LogOn overloads.
		/// </summary>
		public void LogOff(object framework)
		{
			CultureInfo cur = Thread.CurrentThread.CurrentCulture;
			CultureInfo cur_ui = Thread.CurrentThread.CurrentUICulture;
			try
			{
				Thread.CurrentThread.CurrentCulture = ENG_CULTURE;
				Thread.CurrentThread.CurrentUICulture = ENG_CULTURE;
				ActFramework act = (ActFramework)framework;
				act.LogOff();
			}
			finally
			{
				Thread.CurrentThread.CurrentCulture = cur;
				Thread.CurrentThread.CurrentUICulture = cur_ui;
			}
		}

		public object CreateFramework(string name)
		{
			return new ActFramework();
		}

		/// <summary>
		/// Copies the framework's company list into a plain object array, which
		/// AddressBookItemEnumerator indexes directly; GetContacts does the same for contacts.
		/// </summary>
		public object[] GetCompanies(object framework)
		{
			CompanyList companies = ((ActFramework)framework).Companies.GetCompanies(null);
			object[] abis = new object[companies.Count];
			for(int i = 0; i < companies.Count; i++)
			{
				abis[i] = companies[i];
			}
			return abis;
		}

		public object[] GetContacts(object framework)
		{
			ContactList contacts = ((ActFramework)framework).Contacts.GetContacts(null);
			int count = contacts.Count;
			object[] abis = new object[count];
			for(int i = 0; i < count; i++)
			{
				abis[i] = contacts[i];
			}
			return abis;
		}

		/// <summary>
		/// Returns the activities for the contact record given by GetMyRecord, with
		/// FirstInstanceRestriction.All passed unchanged to the framework.
		/// </summary>
		public object[] GetActivities(object framework)
		{
			Contact contact = ((ActFramework)framework).Contacts.GetMyRecord();
			
			ActivityList activities = ((ActFramework)framework).Activities.GetActivitiesForContact(contact, FirstInstanceRestriction.All);
			int count = activities.Count;
			object[] acts = new object[count];
			for(int i = 0; i < count; i++)
			{
				acts[i] = activities[i];
			}
			return acts;
		}

		/// <summary>
		/// A company counts as having contacts if any of its plain, linked or static contact lists
		/// is non-empty; evaluation stops at the first non-empty list.
		/// </summary>
		public bool HasContacts(object company)
		{
		
			return (((Company)company).GetContacts(null).Count > 0 ||
				((Company)company).GetLinkedContacts(null).Count > 0 ||
				((Company)company).GetStaticContacts(null).Count > 0);
		}

		/// <summary>
		/// A null argument gives false; a non-Activity object throws InvalidCastException at the
		/// cast.
		/// </summary>
		public bool IsScheduleItem(object act)
		{
			Activity activity = (Activity)act;
			return (activity != null && activity.TypeId == (int)Constants.ActTypes.SCHEDULED);
		}

		/// <summary>
		/// Returns true when the activity's kind differs from the requested one: with isSchedule
		/// true a scheduled activity gives false and any other gives true, and the reverse when
		/// isSchedule is false.
		/// </summary>
		public bool Filter(object act, bool isSchedule)
		{
			if(isSchedule)
			{
				return !IsScheduleItem(act);
			}
			return IsScheduleItem(act);
		}

		/// <summary>
		/// Maps each activity contact to an Email of display name and address in list order; an
		/// activity with no contacts yields an empty array, not null.
		/// </summary>
		private static IEmail[] GetRecipients(ActivityBase activity)
		{
			ArrayList recipients = new ArrayList();
			for(int i = 0; i < activity.ActivityContacts.Count; ++i)
			{
				ActivityContact contact = activity.ActivityContacts[i];
				recipients.Add(new Email(contact.DisplayName, contact.EmailAddress));
			}
			return (IEmail[])recipients.ToArray(typeof(IEmail));
		}

		/// <summary>
		/// Companies have no person names, emails or messengers, so those are empty strings and
		/// empty arrays; only name, ID and phones come from Act.
		/// </summary>
		private static IAddressBookItem CreateAddressBookItem(IFolder parent, Company company, ActFramework frmwk)
		{
			IPhone[] numbers = GetCompanyPhones(company, frmwk);
			string firstName = string.Empty;
			string middleName = string.Empty;
			string lastName = string.Empty;
			string companyName = company.Name;
			string id = company.ID.ToString();
			IAddressBookItem abi = new AddressBookItem(firstName, middleName, lastName, companyName, id, numbers, new IEmail[0], new IPresenceContact[0], parent);
			return abi;
		}

		/// <summary>
		/// The middle name has no direct property and is read through the field descriptor, so it
		/// is an empty string when absent or unreadable.
		/// </summary>
		private static IAddressBookItem CreateAddressBookItem(IFolder parent, Contact contact, ActFramework frmwk)
		{
			IPhone[] numbers = GetContactPhones(contact, frmwk);
			IEmail[] emails = GetEmails(contact, frmwk);
			IPresenceContact[] messengers = GetMessengers(contact, frmwk);
			
			string firstName = contact.FirstName;
			string middleName = GetContactValue("TBL_CONTACT.MIDDLENAME", contact, frmwk);
			string lastName = contact.LastName;
			string companyName = contact.Company;
			string id = contact.ID.ToString();
			IAddressBookItem abi = new AddressBookItem(firstName, middleName, lastName, companyName, id, numbers, emails, messengers, parent);
			return abi;
		}

		/// <summary>
		/// At most one presence entry is produced, from the instant-message field, and it is always
		/// tagged with the MSN provider.
		/// </summary>
		private static IPresenceContact[] GetMessengers(Contact contact, ActFramework frmwk)
		{
			ArrayList presenceContacts = new ArrayList();
			string im = GetContactValue("TBL_CONTACT.INSTANTMSGID", contact, frmwk);
			if(im.Length > 0)
			{
				IPresenceContact presence = new PresenceContactBase(PimResources.GetString("imaddress"),im,SyriFen.Contacts.PresenceProvider.MSN);
				presenceContacts.Add(presence);
			}
			return presenceContacts.ToArray(typeof(IPresenceContact)) as IPresenceContact[];
		}
		
		/// <summary>
		/// Personal email is added before business email and each is skipped when empty, so the
		/// result holds zero, one or two entries.
		/// </summary>
		private static IEmail[] GetEmails(Contact contact, ActFramework frmwk)
		{
			ArrayList emails = new ArrayList();
			string email = GetContactValue("TBL_CONTACT.PERSONAL_EMAIL", contact, frmwk);
			if(email != null && email.Length > 0)
			{
				emails.Add(new Email(PimResources.GetString("persemail"), email));
			}
			email = GetContactValue("TBL_CONTACT.BUSINESS_EMAIL", contact, frmwk);
			if(email != null && email.Length > 0)
			{
				emails.Add(new Email(PimResources.GetString("email"), email));
			}
			return (IEmail[])emails.ToArray(typeof(IEmail));
		}

		/// <summary>
		/// Each entry of Constants.CompanyFieldTable pairs a resource key (Key, used for the label)
		/// with an Act field name (Value). A non-empty number gets its extension appended, e.g. a
		/// number 555-0100 with suffix 12 is stored as 555-0100|12.
		/// </summary>
		private static IPhone[] GetCompanyPhones(Company company, ActFramework frmwk)
		{
			ArrayList numbers = new ArrayList();
			foreach(DictionaryEntry entry in Constants.CompanyFieldTable)
			{
				string lookFor = (string)entry.Value;
				string number = GetCompanyValue(lookFor, company, frmwk);
				if(number != null && number.Length > 0)
				{
					string lookupKey = (string)entry.Key;
					string label = PimResources.GetString(lookupKey);
					number += GetCompanyExtension(lookFor, company, frmwk);
					numbers.Add(new Phone(label, number));
				}
			}
			return (IPhone[])numbers.ToArray(typeof(IPhone));
		}

		/// <summary>
		/// Only field names containing _PHONE have an extension: the suffix field name is made by
		/// replacing _PHONE with _SUFFIX, and a non-empty suffix is returned prefixed with |; any
		/// other name returns an empty string.
		/// </summary>
		private static string GetCompanyExtension(string value, Company company, ActFramework frmwk)
		{
			string ext=string.Empty;
			if(value.IndexOf("_PHONE") != -1)
			{
				string lookFor = value.Replace("_PHONE","_SUFFIX");
				string number = GetCompanyValue(lookFor, company, frmwk);
				if(number.Length > 0)
				{
					ext = "|"+number;
				}
			}
			return ext;
			
		}
		/// <summary>
		/// Contact phones differ from company phones in two ways: each number is prefixed with the
		/// country code from GetPhoneCountryCode, and an extension becomes its own Phone entry,
		/// labelled with the extension resource and placed right after its number.
		/// </summary>
		private static IPhone[] GetContactPhones(Contact contact, ActFramework frmwk)
		{
			ArrayList numbers = new ArrayList();
			foreach(DictionaryEntry entry in Constants.ContactFieldTable)
			{
				string lookFor = (string)entry.Value;
				string number = GetContactValue(lookFor, contact, frmwk);
				if(number != null && number.Length > 0)
				{
					string cc = GetPhoneCountryCode(contact, number, frmwk);
					// With a country code of 1 and a number of 5550100 the stored number is
					// 15550100; an empty code leaves the number as read.
					number = cc + number;
					string lookupKey = (string)entry.Key;
					string label = PimResources.GetString(lookupKey);
					numbers.Add(new Phone(label, number));
					
					//  add extension if such 
					string ext = string.Empty;
					
					ext = GetContactExtension(lookFor, contact, frmwk);
					
					if(!string.IsNullOrEmpty(ext))
					{
						string extKey = PimResources.GetString("extension");
						numbers.Add(new Phone(extKey, ext));

					}	
				}
			}
			return (IPhone[])numbers.ToArray(typeof(IPhone));
		}

		/// <summary>
		/// Same _PHONE to _SUFFIX lookup as GetCompanyExtension, but returns the raw suffix without
		/// a | separator.
		/// </summary>
		private static string GetContactExtension(string value, Contact contact, ActFramework frmwk)
		{
			string ext=string.Empty;
			if(value.IndexOf("_PHONE") != -1)
			{
				string lookFor = value.Replace("_PHONE","_SUFFIX");
				string number = GetContactValue(lookFor, contact, frmwk);
				if(number.Length > 0)
				{
					ext = number;
				}
				
			}
			return ext;
		}
		/// <summary>
		/// Parses the number string in the context of the contact and reads its COUNTRYCODE field;
		/// any exception is written to the console and yields an empty string, so the number is
		/// then stored without a prefix.
		/// </summary>
		private static string GetPhoneCountryCode(MutableEntity contact, string phone, ActFramework sessn)
		{
			try
			{
				PhoneNumber p = sessn.PhoneManager.GetPhoneNumberFromString(phone, contact);
				PhoneNumberFieldDescriptor cc = sessn.PhoneManager.GetPhoneNumberFieldDescriptor(
					"COUNTRYCODE");
				object value = cc.GetValue(p);
				string valStr = value.ToString();
				return valStr;
			}
			catch(Exception ex)
			{
				Console.WriteLine(ex.Message);
				return string.Empty;
			}

		}

		/// <summary>
		/// Looks up the descriptor by field name and returns the value as text; a null value or any
		/// exception gives an empty string.
		/// </summary>
		private static string GetContactValue(string lookfor, Contact contact, ActFramework sessn)
		{
			try
			{
				ContactFieldDescriptor descriptor = sessn.Contacts.GetContactFieldDescriptor(lookfor, true);
				object val = descriptor.GetValue(contact);
				if(val != null)
				{
					string ret = val.ToString();
					return ret;
				}
				return string.Empty;
			}
			catch
			{
				return string.Empty;
			}
		}
		/// <summary>
		/// Company counterpart of GetContactValue that also maps a null ToString result to an empty
		/// string.
		/// </summary>
		private static string GetCompanyValue(string lookfor, Company company, ActFramework sessn)
		{
			try
			{
				CompanyFieldDescriptor descriptor = sessn.Companies.GetCompanyFieldDescriptor(lookfor, true);
				object val = descriptor.GetValue(company);
				if(val == null)
				{
					return string.Empty;
				}
				string ret = val.ToString();
				return ret ?? string.Empty;
			}
			catch
			{
				return string.Empty;
			}
		}
		/// <summary>
		/// Registry path under HKEY_LOCAL_MACHINE whose InstallPath value GetActVersion reads.
		/// </summary>
		private const string ACT_KEY = "SOFTWARE\\ACT\\Install";
		/// <summary>
		/// Exclusive lower bound of the version probe in GetActVersion.
		/// </summary>
		private const int PRE_VERSION = 6;
		private const string ACT_EXE = "act";
		private const string EXE_EXT = ".exe";
		/// <summary>
		/// Culture applied for the duration of LogOn and LogOff calls.
		/// </summary>
		private static readonly CultureInfo ENG_CULTURE = new CultureInfo("en-US", true);
	}
}

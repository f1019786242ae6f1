// Stand-in for MessengerAPI.MessengerClass (Windows Messenger automation). Windows Messenger cannot
// run here; the messenger holds its services and contact list as plain objects a test or the host
// fills, answers the calls from them and raises the events when they change; InstantMessage opens the
// conversation window (ConversationWindow.cs). It starts with what the
// messengers data file (Messengers.txt beside the program) gives for its library (MessengerAPI here;
// CommunicatorAPI and MSNMessenger for the messengers of stubs/Messengers), one tab-separated line each:
//   library  service  service-id  service-name  my-signin-name  my-friendly-name  status
//   library  contact  service-id  signin-name  friendly-name  status
// with status a MISTATUS name without its MISTATUS_ prefix (ONLINE, BUSY, AWAY, OFFLINE, ...).
using System;
using System.Collections.Generic;
using System.IO;

namespace MessengerAPI
{
	public delegate void DMessengerEvents_OnMyStatusChangeEventHandler(int hr, MISTATUS mMyStatus);
	public delegate void DMessengerEvents_OnContactStatusChangeEventHandler(object pMContact, MISTATUS mStatus);
	public delegate void DMessengerEvents_OnContactListAddEventHandler(int hr, object pMContact);
	public delegate void DMessengerEvents_OnContactListRemoveEventHandler(int hr, object pMContact);
	public delegate void DMessengerEvents_OnContactFriendlyNameChangeEventHandler(int hr, object pMContact, string bstrPrevFriendlyName);

	public class MessengerClass
	{
		private readonly IMessengerContacts contacts = new IMessengerContacts();
		private readonly IMessengerServices services = new IMessengerServices();
		private MISTATUS myStatus = MISTATUS.MISTATUS_OFFLINE;

		/// <summary>
		/// Every contact the messenger was asked to mail or message, in order.
		/// </summary>
		public readonly List<object> MailedContacts = new List<object>();
		public readonly List<object> MessagedContacts = new List<object>();

		public event DMessengerEvents_OnMyStatusChangeEventHandler OnMyStatusChange;
		public event DMessengerEvents_OnContactStatusChangeEventHandler OnContactStatusChange;
		public event DMessengerEvents_OnContactListAddEventHandler OnContactListAdd;
		public event DMessengerEvents_OnContactListRemoveEventHandler OnContactListRemove;
		public event DMessengerEvents_OnContactFriendlyNameChangeEventHandler OnContactFriendlyNameChange;

		public MessengerClass()
			: this("MessengerAPI")
		{
		}

		public MessengerClass(string library)
		{
			string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Messengers.txt");
			if (!File.Exists(file))
				return;
			Dictionary<string, string> serviceNames = new Dictionary<string, string>();
			foreach (string line in File.ReadAllLines(file))
			{
				string[] f = line.Split('\t');
				if (f[0] != library || f.Length < 6)
					continue;
				MISTATUS status = (MISTATUS)Enum.Parse(typeof(MISTATUS), "MISTATUS_" + f[f.Length - 1].Trim(), true);
				if (f[1] == "service" && f.Length >= 7)
				{
					IMessengerService service = new IMessengerService(f[2], f[3], f[4], f[5]);
					service.MyStatus = myStatus = status;
					serviceNames[f[2]] = f[3];
					services.Add(service);
				}
				else if (f[1] == "contact")
				{
					IMessengerContact contact = new IMessengerContact(f[3], f[4], f[2], serviceNames.ContainsKey(f[2]) ? serviceNames[f[2]] : f[2]);
					contact.Status = status;
					AddContact(contact);
				}
			}
		}

		public object MyContacts
		{
			get { return contacts; }
		}

		public object Services
		{
			get { return services; }
		}

		/// <summary>
		/// Setting the status sets it on every service and raises OnMyStatusChange.
		/// </summary>
		public MISTATUS MyStatus
		{
			get { return myStatus; }
			set
			{
				myStatus = value;
				foreach (IMessengerService service in services)
					service.MyStatus = value;
				DMessengerEvents_OnMyStatusChangeEventHandler handler = OnMyStatusChange;
				if (handler != null)
					handler(0, value);
			}
		}

		/// <summary>
		/// Finds a contact of the list by sign-in name and service; null when there is none.
		/// </summary>
		public object GetContact(string bstrSigninName, string bstrServiceId)
		{
			foreach (IMessengerContact contact in contacts)
			{
				if (string.Equals(contact.SigninName, bstrSigninName, StringComparison.OrdinalIgnoreCase) &&
					(string.IsNullOrEmpty(bstrServiceId) || contact.ServiceId == bstrServiceId))
					return contact;
			}
			return null;
		}

		public void SendMail(object vContact)
		{
			lock (MailedContacts) MailedContacts.Add(vContact);
		}

		public void InstantMessage(object vContact)
		{
			lock (MessagedContacts) MessagedContacts.Add(vContact);
			IMessengerContact contact = (IMessengerContact)vContact;
			string me = "Me";
			foreach (IMessengerService service in services)
				if (service.ServiceId == contact.ServiceId)
					me = service.MyFriendlyName;
			new ConversationWindow(me, contact).Show();
		}

		public void AddService(IMessengerService service)
		{
			services.Add(service);
		}

		public void AddContact(IMessengerContact contact)
		{
			contacts.Add(contact);
			contact.Owner = this;
			DMessengerEvents_OnContactListAddEventHandler handler = OnContactListAdd;
			if (handler != null)
				handler(0, contact);
		}

		public void RemoveContact(IMessengerContact contact)
		{
			if (!contacts.Remove(contact))
				return;
			DMessengerEvents_OnContactListRemoveEventHandler handler = OnContactListRemove;
			if (handler != null)
				handler(0, contact);
		}

		internal void ContactStatusChanged(IMessengerContact contact)
		{
			DMessengerEvents_OnContactStatusChangeEventHandler handler = OnContactStatusChange;
			if (handler != null)
				handler(contact, contact.Status);
		}

		internal void ContactFriendlyNameChanged(IMessengerContact contact, string previous)
		{
			DMessengerEvents_OnContactFriendlyNameChangeEventHandler handler = OnContactFriendlyNameChange;
			if (handler != null)
				handler(0, contact, previous);
		}
	}
}

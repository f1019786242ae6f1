// Stand-in for MessengerAPI.MessengerClass (Windows Messenger automation). Windows Messenger cannot
// run here; the messenger holds its services and contact list as plain objects a test or the host
// fills, answers the calls from them and raises the events when they change.
using System;
using System.Collections.Generic;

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

/*
 * Adapts the MSNMessenger client object to the application's IMessengerClass interface. The
 * constructor creates the client, subscribes five handlers and caches its services collection; the
 * handlers re-raise the public events, converting statuses through MSNMessengerService, and the
 * status, addition and removal handlers drop any result code other than zero. Removals are
 * forwarded only for contacts that map to the MSN provider, while successful additions are
 * forwarded at once with no provider check. LiveMessengerContact and LiveMessengerService wrap
 * single contacts and services, and Dispose releases the COM objects.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

using MSNMessenger;

namespace SyriFen.MSN
{
	/// <summary>
	/// Summary description for LiveMessengerClass.
	/// </summary>
	internal class LiveMessengerClass: IMessengerClass, IDisposable
	{
		/// <summary>
		/// Created in the constructor and released and cleared by Dispose; every member reads
		/// through it, so the members expect Dispose not to have run yet.
		/// </summary>
		MSNMessenger.Messenger messenger;
		/// <summary>
		/// Cached in the constructor; the Services getter fetches it again from messenger if it has
		/// been cleared.
		/// </summary>
		MSNMessenger.IMessengerServices messengerServices;

		public LiveMessengerClass()
		{
			messenger = new MSNMessenger.MessengerClass();
			messenger.OnMyStatusChange += new DMessengerEvents_OnMyStatusChangeEventHandler(messenger_OnMyStatusChange);
			messenger.OnContactStatusChange += new DMessengerEvents_OnContactStatusChangeEventHandler(messenger_OnContactStatusChange);
			messenger.OnContactListAdd += new DMessengerEvents_OnContactListAddEventHandler(messenger_OnContactListAdd);
			messenger.OnContactListRemove += new DMessengerEvents_OnContactListRemoveEventHandler(messenger_OnContactListRemove);
			messenger.OnContactFriendlyNameChange += new DMessengerEvents_OnContactFriendlyNameChangeEventHandler(messenger_OnContactFriendlyNameChange);
			messengerServices = (MSNMessenger.IMessengerServices) messenger.Services;
		}

		#region IMessengerClass Members

		public event MyStatusChangeHandler OnMyStatusChange;

		public event ContactStatusChangeHandler OnContactStatusChange;

		public event ContactListAddHandler OnContactListAdd;

		public event ContactListRemoveHandler OnContactListRemove;

		public event ContactFriendlyNameChangeHandler OnContactFriendlyNameChange;

		public List<IMessengerContact> MyContacts
		{
			get
			{
				// Builds a fresh list on every read, so callers get a snapshot that does not
				// follow later list changes.
				List<IMessengerContact> l = new List<IMessengerContact>();

				MSNMessenger.IMessengerContacts oContacts = (MSNMessenger.IMessengerContacts) messenger.MyContacts;

				foreach (MSNMessenger.IMessengerContact oContact in oContacts)
				{
					l.Add(new LiveMessengerContact(oContact));
				}

				return l;
			}
		}

		public object GetContact(string bstrSigninName, string bstrServiceId)
		{
			return messenger.GetContact(bstrSigninName, bstrServiceId);
		}

		public List<IMessengerService> Services
		{
			get
			{
				List<IMessengerService> l = new List<IMessengerService>();

				if (messengerServices == null)
				{
					messengerServices = messenger.Services as MSNMessenger.IMessengerServices;
				}

				// Items are indexed from 0 to Count - 1; an item that is not a service makes the
				// as-cast yield null, which the LiveMessengerService constructor rejects. Each
				// read creates new disposable wrappers.
				for (int n = 0; n < messengerServices.Count; n++)
				{
					l.Add(new LiveMessengerService(messengerServices.Item(n) as MSNMessenger.IMessengerService));
				}

				return l;
			}
		}

		public void SendMail(object vContact)
		{
			messenger.SendMail(vContact);
		}

		public void InstantMessage(object vContact)
		{
			messenger.InstantMessage(vContact);
		}

		public MISTATUS MyStatus
		{
			get
			{
				// Casts between the two MISTATUS enums by numeric value, so their member values
				// must match.
				return (MISTATUS)messenger.MyStatus;
			}
			set
			{
				messenger.MyStatus = (MSNMessenger.MISTATUS)value;
			}
		}

		private void messenger_OnMyStatusChange(int hr, MSNMessenger.MISTATUS mMyStatus)
		{
			// Only a zero hr (S_OK) is forwarded; failed changes are dropped.
			if (OnMyStatusChange != null && hr == 0)
				OnMyStatusChange(MSNMessengerService.ToMISTATUSW((MISTATUS)mMyStatus));	
		}

		private void messenger_OnContactFriendlyNameChange(int hr, object pMContact, string bstrPrevFriendlyName)
		{			
			// hr is passed through unfiltered here, so subscribers also see failed name changes.
			if (OnContactFriendlyNameChange != null)
				OnContactFriendlyNameChange(hr, pMContact, bstrPrevFriendlyName);	
		}

		private void messenger_OnContactListRemove(int hr, object pMContact)
		{
			if (OnContactListRemove != null && hr == 0)
			{
				// The wrapper supplies the service name and id that pick the provider; removals
				// for other providers are ignored, and subscribers get the wrapper and provider.
				IMessengerContact c = MSNMessengerService.CreateContactForObject(pMContact);
				SyriFen.Contacts.PresenceProvider type = MSNMessengerService.ServiceNameToPresenceProvider(c.ServiceName, c.ServiceId);
				if (type == SyriFen.Contacts.PresenceProvider.MSN)
					OnContactListRemove(c, type);	
			}
		}

		private void messenger_OnContactListAdd(int hr, object pMContact)
		{
			// Every successful addition is forwarded with the raw object, whatever provider the
			// contact belongs to and whatever its status.
			if (OnContactListAdd != null && hr == 0)
				OnContactListAdd(pMContact);	
		}

		private void messenger_OnContactStatusChange(object pMContact, MSNMessenger.MISTATUS mStatus)
		{
			// No result code comes with this event, so every change is forwarded once a subscriber
			// exists.
			if (OnContactStatusChange != null)
				OnContactStatusChange(pMContact, MSNMessengerService.ToMISTATUSW((MISTATUS)mStatus));			
		}
		#endregion

		#region IDisposable Members

		/// <summary>
		/// Releases the client's services collection and the client object once; later calls do
		/// nothing because the fields are cleared.
		/// </summary>
		public void Dispose()
		{
			// The services collection is released before the client it was taken from.
			if (messengerServices != null)
			{
				Marshal.ReleaseComObject(messengerServices);

				messengerServices = null;
			}
			if (messenger != null)
			{
				Marshal.ReleaseComObject(messenger);

				messenger = null;
			}
		}

		#endregion
	}

	/// <summary>
	/// Every property reads or writes the wrapped client contact on each access; ToObject returns
	/// that contact itself.
	/// </summary>
	internal class LiveMessengerContact: IMessengerContact
	{
		MSNMessenger.IMessengerContact contact;

		public LiveMessengerContact(MSNMessenger.IMessengerContact contact)
		{
			if (contact == null)
				throw new ArgumentNullException("contact");

			this.contact = contact;
		}

		#region IMessengerContact Members

		public bool Blocked
		{
			get
			{
				return contact.Blocked;
			}
			set
			{
				contact.Blocked = value;
			}
		}

		public bool CanPage
		{
			get
			{
				return contact.CanPage;
			}
		}

		public string FriendlyName
		{
			get
			{
				return contact.FriendlyName;
			}
		}

		public bool IsSelf
		{
			get
			{
				return contact.IsSelf;
			}
		}

		public string ServiceId
		{
			get
			{
				return contact.ServiceId;
			}
		}

		public string ServiceName
		{
			get
			{
				return contact.ServiceName;
			}
		}

		public string SigninName
		{
			get
			{
				return contact.SigninName;
			}
		}

		public MISTATUSW Status
		{
			get
			{
				// The client status is cast by number to the local MISTATUS, then converted with
				// ToMISTATUSW, matching the statuses the events report.
				return MSNMessengerService.ToMISTATUSW((MISTATUS)contact.Status);
			}
		}
		#endregion

		#region IMessengerContact Members

		public object ToObject()
		{
			return contact;
		}
		#endregion
	}

	internal class LiveMessengerService: IMessengerService, IDisposable
	{
		MSNMessenger.IMessengerService service;

		public LiveMessengerService(MSNMessenger.IMessengerService service)
		{
			if (service == null)
				throw new ArgumentNullException("service");

			this.service = service;
		}

		#region IMessengerService Members

		public string MyFriendlyName
		{
			get
			{
				return service.MyFriendlyName;
			}
		}

		public string MySigninName
		{
			get
			{
				return service.MySigninName;
			}
		}

		public MISTATUS MyStatus
		{
			get
			{
				return (MISTATUS)service.MyStatus;
			}
		}

		public string ServiceId
		{
			get
			{
				return service.ServiceId;
			}
		}

		public string ServiceName
		{
			get
			{
				return service.ServiceName;
			}
		}

		#endregion

		#region IDisposable Members

		public void Dispose()
		{
			if (service != null)
			{
				Marshal.ReleaseComObject(service);

				service = null;
			}
		}

		#endregion
	}

}

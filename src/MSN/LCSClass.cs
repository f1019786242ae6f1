/*
 * Adapts the Communicator client object to the application's IMessengerClass interface. The
 * constructor creates the client, subscribes five private handlers and caches its services
 * collection. Each handler re-raises the matching public event, converting statuses through
 * MSNMessengerService; the handlers that receive a result code drop any non-zero one, except the
 * friendly-name handler, which forwards it. Contact additions and removals pass on only for the
 * LCS presence provider, and an addition whose status is still unknown is raised later from a pool
 * thread. LCSContact and LCSService wrap single client objects, and Dispose releases the client's
 * COM objects.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;

using CommunicatorAPI;

namespace SyriFen.MSN
{
	/// <summary>
	/// Summary description for LCSClass.
	/// </summary>
	internal class LCSClass: IMessengerClass, IDisposable
	{
		/// <summary>
		/// Created in the constructor and released and cleared by Dispose; every member reads
		/// through it, so the members expect Dispose not to have run yet.
		/// </summary>
		CommunicatorAPI.Messenger messenger;
		/// <summary>
		/// Cached from messenger.Services in the constructor; the Services getter fetches it again
		/// if it has been cleared.
		/// </summary>
		CommunicatorAPI.IMessengerServices messengerServices;

		public LCSClass()
		{
			messenger = new CommunicatorAPI.MessengerClass();
			// The handlers stay subscribed for the object's whole life; Dispose releases the
			// client without removing them.
			messenger.OnMyStatusChange += new DMessengerEvents_OnMyStatusChangeEventHandler(messenger_OnMyStatusChange);
			messenger.OnContactStatusChange += new DMessengerEvents_OnContactStatusChangeEventHandler(messenger_OnContactStatusChange);
			messenger.OnContactListAdd += new DMessengerEvents_OnContactListAddEventHandler(messenger_OnContactListAdd);
			messenger.OnContactListRemove += new DMessengerEvents_OnContactListRemoveEventHandler(messenger_OnContactListRemove);
			messenger.OnContactFriendlyNameChange += new DMessengerEvents_OnContactFriendlyNameChangeEventHandler(messenger_OnContactFriendlyNameChange);
			messengerServices = (CommunicatorAPI.IMessengerServices) messenger.Services;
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
				// Builds a fresh list on every read, so callers get a snapshot and changes to the
				// list do not reach the client.
				List<IMessengerContact> l = new List<IMessengerContact>();

				CommunicatorAPI.IMessengerContacts oContacts = (CommunicatorAPI.IMessengerContacts) messenger.MyContacts;

				foreach (CommunicatorAPI.IMessengerContact oContact in oContacts)
				{
					l.Add(new LCSContact(oContact));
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
					messengerServices = messenger.Services as CommunicatorAPI.IMessengerServices;
				}

				// Items are indexed from 0 to Count - 1; a null or non-service item makes the
				// as-cast yield null, which the LCSService constructor rejects with
				// ArgumentNullException. Each read creates new wrappers, each of which releases
				// its COM object when disposed.
				for (int n = 0; n < messengerServices.Count; n++)
				{
					l.Add(new LCSService(messengerServices.Item(n) as CommunicatorAPI.IMessengerService));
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
				// Converts between the two MISTATUS enums by numeric value, so both must keep the
				// same member values.
				return (MISTATUS)messenger.MyStatus;
			}
			set
			{
				messenger.MyStatus = (CommunicatorAPI.MISTATUS)value;
			}
		}

		private void messenger_OnMyStatusChange(int hr, CommunicatorAPI.MISTATUS mMyStatus)
		{
			// An hr of 0 (S_OK) marks a successful change; any other result is dropped, as is the
			// event when nobody subscribes.
			if (OnMyStatusChange != null && hr == 0)
				OnMyStatusChange(MSNMessengerService.ToMISTATUSW((MISTATUS)mMyStatus));	
		}

		private void messenger_OnContactFriendlyNameChange(int hr, object pMContact, string bstrPrevFriendlyName)
		{			
			// Unlike the other handlers, hr is passed through unfiltered, so subscribers also see
			// failed name changes.
			if (OnContactFriendlyNameChange != null)
				OnContactFriendlyNameChange(hr, pMContact, bstrPrevFriendlyName);	
		}

		private void messenger_OnContactListRemove(int hr, object pMContact)
		{
			if (OnContactListRemove != null && hr == 0)
			{
				// The raw object is wrapped so its service name and id can pick the presence
				// provider; removals for other providers are ignored, and subscribers get the
				// wrapper and provider rather than the raw object.
				IMessengerContact c = MSNMessengerService.CreateContactForObject(pMContact);
				SyriFen.Contacts.PresenceProvider type = MSNMessengerService.ServiceNameToPresenceProvider(c.ServiceName, c.ServiceId);
				if (type == SyriFen.Contacts.PresenceProvider.LCS)
					OnContactListRemove(c, type);	
			}
		}

		private void messenger_OnContactListAdd(int hr, object pMContact)
		{
			if (OnContactListAdd != null && hr == 0)
			{
				IMessengerContact c = MSNMessengerService.CreateContactForObject(pMContact);
				SyriFen.Contacts.PresenceProvider type = MSNMessengerService.ServiceNameToPresenceProvider(c.ServiceName, c.ServiceId);
				if (type == SyriFen.Contacts.PresenceProvider.LCS)
				{	
					if (c.Status == MISTATUSW.MISTATUS_UNKNOWN)
					{
						// some hacky thing happening here
						// if the status is MISTATUS_UNKNOWN, then we
						// want to wait until we have the
						// contact's status to do anything with him.  
						ThreadPool.QueueUserWorkItem(new WaitCallback(OnContactListAddLCSDelayed), pMContact);
					}
					else
					{
						// A known status raises the event at once, with the raw client object
						// rather than a wrapper.
						OnContactListAdd(pMContact);	
					}
				}
			}
		}

		private void messenger_OnContactStatusChange(object pMContact, CommunicatorAPI.MISTATUS mStatus)
		{
			// This event carries no result code, so every change is forwarded once a subscriber
			// exists.
			if (OnContactStatusChange != null)
				OnContactStatusChange(pMContact, MSNMessengerService.ToMISTATUSW((MISTATUS)mStatus));			
		}

		private void OnContactListAddLCSDelayedImpl(object pMContact)
		{
			// Checked again because subscribers may have changed during the delay.
			if (OnContactListAdd != null)
				OnContactListAdd(pMContact);	
		}

		private void OnContactListAddLCSDelayed(object pMContact)
		{	
			// give a wait for the contact to get updated...
			// what we want at this point is that we get the contact's status.
			// we should be waiting for the contact's status to be updated...
			System.Threading.Thread.Sleep(100);

			// After the fixed 100 ms wait the status is not checked again; the event is raised
			// through the shared synchronizing object, with pMContact as the single argument that
			// WaitCallback takes.
			MSNMessengerService.synchronizingObject.Invoke(new WaitCallback(OnContactListAddLCSDelayedImpl), new object[] { pMContact });
		}
		#endregion

		#region IDisposable Members

		/// <summary>
		/// Releases the client's services collection and the client object once; later calls do
		/// nothing because the fields are cleared.
		/// </summary>
		public void Dispose()
		{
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
	/// Every property reads or writes the wrapped client contact on each access, so values follow
	/// the client.
	/// </summary>
	internal class LCSContact: IMessengerContact
	{
		CommunicatorAPI.IMessengerContact contact;

		public LCSContact(CommunicatorAPI.IMessengerContact contact)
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
				// The client status is cast to the local MISTATUS by number, then converted with
				// ToMISTATUSW, as the class's events report statuses.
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

	/// <summary>
	/// Owns the service reference it wraps; Dispose releases it once and clears the field.
	/// </summary>
	internal class LCSService : IMessengerService, IDisposable
	{
		CommunicatorAPI.IMessengerService service;

		public LCSService(CommunicatorAPI.IMessengerService service)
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

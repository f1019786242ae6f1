// Stand-in for MessengerAPI.IMessengerContacts (Windows Messenger automation): the contact list.
using System.Collections;
using System.Collections.Generic;

namespace MessengerAPI
{
	public class IMessengerContacts : IEnumerable
	{
		private readonly List<IMessengerContact> contacts = new List<IMessengerContact>();

		public int Count
		{
			get { lock (contacts) return contacts.Count; }
		}

		public object Item(int Index)
		{
			lock (contacts) return contacts[Index];
		}

		internal void Add(IMessengerContact contact)
		{
			lock (contacts) contacts.Add(contact);
		}

		internal bool Remove(IMessengerContact contact)
		{
			lock (contacts) return contacts.Remove(contact);
		}

		public IEnumerator GetEnumerator()
		{
			lock (contacts) return contacts.ToArray().GetEnumerator();
		}
	}
}

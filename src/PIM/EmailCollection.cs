/*
 * Read-only view over an IList of IEmail entries, typed through the Email alias. Every member
 * forwards to the wrapped list, which is kept by reference and never copied.
 */
using System;
using System.Collections;
using Email=SyriFen.Contacts.IEmail;
namespace SyriFen.PIM
{
  	public class EmailCollection : ICollection
	{
		readonly IList Emails;
		public EmailCollection(IList emails)
		{
			Emails = emails;
		}
		public void CopyTo(Email[] array, int index)
		{
			Emails.CopyTo(array, index);
		}
		public Email this[int index]
		{
			get
			{
				// An element that is not an IEmail makes this cast throw InvalidCastException.
				return (Email)Emails[index];
			}
		}
		#region ICollection Members
		public bool IsSynchronized
		{
			get { return Emails.IsSynchronized; }
		}
		public int Count
		{
			get { return Emails.Count; }
		}
		public void CopyTo(Array array, int index)
		{
			Emails.CopyTo(array, index);
		}
		public object SyncRoot
		{
			get { return Emails.SyncRoot; }
		}
		#endregion
		#region IEnumerable Members
		public IEnumerator GetEnumerator()
		{
			return Emails.GetEnumerator();
		}
		#endregion
	}
}

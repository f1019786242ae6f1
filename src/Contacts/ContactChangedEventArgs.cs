using System;

namespace SyriFen.Contacts
{
	/// <summary>
	/// Lists the phones, e-mails or messengers added to and removed from a contact.
	/// </summary>
	public class ContactChangedEventArgs : EventArgs
	{
		private readonly object[] added;
		private readonly object[] removed;

		public ContactChangedEventArgs(IPhone[] added, IPhone[] removed)
		{
			this.added = (added == null) ? new IPhone[0] : added;
			this.removed = (removed == null) ? new IPhone[0] : removed;
		}
		public ContactChangedEventArgs(IEmail[] added, IEmail[] removed)
		{
			this.added = (added == null) ? new IEmail[0] : added;
			this.removed = (removed == null) ? new IEmail[0] : removed;
		}
		public ContactChangedEventArgs(IPresenceContact[] added, IPresenceContact[] removed)
		{
			this.added = (added == null) ? new IPresenceContact[0] : added;
			this.removed = (removed == null) ? new IPresenceContact[0] : removed;
		}

		/// <summary>
		/// The entries added; an array of IPhone, IEmail or IPresenceContact.
		/// </summary>
		public object[] Added { get { return added; } }
		/// <summary>
		/// The entries removed; an array of the same type as Added.
		/// </summary>
		public object[] Removed { get { return removed; } }
	}
}

using System;

namespace SyriFen.Presence 
{
	/// <summary>
	/// Event argument for status changed event.
	/// </summary>
	public class StatusChangeEventArgs : System.EventArgs
	{
		/// <summary>
		/// The contact whose status changed, assigned by whoever raises the event.
		/// </summary>
		public SyriFen.Contacts.IPresenceContact contact;
	}
}

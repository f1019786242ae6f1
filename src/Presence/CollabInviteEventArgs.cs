/*
 * Passes an invite response to event handlers: the session URL, the collaboration type and the
 * contact, set once at construction and read-only afterwards.
 */
using System;
using SyriFen.Contacts;
using SyriFen.Presence.WiredRedService;

namespace SyriFen.Presence 
{

	/// <summary>
	/// Event argument for CollabInviteResponse event. 
	/// </summary>
	public class CollabInviteEventArgs : System.EventArgs
	{
		string collabSessionUrl = "";
		IWiredRedContact contact = null;
		CollaborationType collaborationType;

		public CollabInviteEventArgs(string collabSessionUrl, CollaborationType collaborationType, IWiredRedContact contact)
		{
			// Stored as given, so a null URL argument replaces the empty default with null.
			this.collabSessionUrl = collabSessionUrl;
			this.contact = contact;
			this.collaborationType = collaborationType;
		}

		public string CollabSessionUrl
		{
			get
			{
				return collabSessionUrl;
			}
		}
		public IWiredRedContact Contact
		{
			get
			{
				return contact;
			}
		}
		public CollaborationType CollaborationType
		{
			get
			{
				return collaborationType;
			}
		}
	}
}

using System;
using System.Runtime.Serialization;
using System.Xml.XPath;
using System.Xml.Serialization;

namespace SyriFen.MSN
{
	/// <summary>
	/// A MSN contact
	/// </summary>
	[Serializable]
	public class MSNContact : SyriFen.Contacts.PresenceContactBase, ICloneable, ISerializable 
	{
		private MISTATUSW msnStatus;
		/// <summary>
		/// Default constructor
		/// </summary>
		public MSNContact()
		{
		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="label">The label for the contact</param>
		/// <param name="loginName">The login name for the contact</param>
		/// <param name="type">The type for the contact</param>
		public MSNContact(string label, string loginName, SyriFen.Contacts.PresenceProvider type) : base(label, loginName, type, SyriFen.Contacts.PresenceStatus.nostatus, String.Empty, false)
		{ }

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="label">The label for the contact</param>
		/// <param name="loginName">The login name for the contact</param>
		/// <param name="type">The type for the contact</param>
		/// <param name="favorite">A boolean to indicate whether or not this is a favorite.</param>
		public MSNContact(string label, string loginName, SyriFen.Contacts.PresenceProvider type, bool favorite) : base(label, loginName, type, SyriFen.Contacts.PresenceStatus.nostatus, String.Empty, favorite)
		{ }

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="label">The label for the contact</param>
		/// <param name="loginName">The login name for the contact</param>
		/// <param name="type">The type for the contact</param>
		/// <param name="status">The status of the contact</param>
		/// <param name="displayName">Display name for the contact</param>
		/// <param name="isSelf">A boolean to indicate whether or not this is yourself.</param>
		public MSNContact(string label, string loginName, SyriFen.Contacts.PresenceProvider type, SyriFen.Contacts.PresenceStatus status, string displayName, bool isSelf) :
			base(label, loginName, type, status, displayName, false, isSelf)
		{ }

		/// <summary>
		/// The client's own status value, kept separately from the provider-neutral status in the
		/// base class.
		/// </summary>
		public MISTATUSW MSNStatus
		{
			get { return msnStatus; }
			set { msnStatus = value; }
		}
		#region ToString
		/// <summary>
		/// ToString
		/// </summary>
		/// <returns>LoginName</returns>
		public override string ToString()
		{
			// Returns the login name rather than the label, so lists and lookups built on ToString
			// use the sign-in identity.
			return this.loginName;
		}
		#endregion

		#region ICloneable implementation

		/// <summary>
		/// Copies fields one by one; isSelf is not copied, so a clone never reports itself as self.
		/// Any field added to the class must be added here as well.
		/// </summary>
		public object Clone()
		{
			MSNContact clone = new MSNContact();

			clone.label = this.label;
			clone.loginName = this.loginName;
			clone.displayName = this.displayName;
			clone.type = this.type;
			clone.status = this.status;
			clone.favorite = this.favorite;
			clone.contactType = this.contactType;
			clone.MSNStatus = this.MSNStatus;
			
			return clone;
		}
		#endregion

		#region ISerializable implementation
		/// <summary>
		/// The key names written here must match those read in the serialization constructor;
		/// renaming one breaks reading data stored earlier.
		/// </summary>
		public void GetObjectData(System.Runtime.Serialization.SerializationInfo info, StreamingContext context)
		{
			info.AddValue("label", this.label);
			info.AddValue("loginName", this.loginName);
			info.AddValue("type", this.type);
			info.AddValue("status", this.status);
			info.AddValue("displayName", this.displayName);
			info.AddValue("favorite", this.favorite);
			info.AddValue("isSelf", this.isSelf);
			info.AddValue("contactType", this.contactType);
			info.AddValue("msnStatus", this.MSNStatus);
		}

		/// <summary>
		/// Reads back every key written by GetObjectData, and throws if any one is absent, so all
		/// nine must be present.
		/// </summary>
		protected MSNContact (SerializationInfo info, StreamingContext context)
		{
			this.label = info.GetString("label");
			this.loginName = info.GetString("loginName");
			this.type = (SyriFen.Contacts.PresenceProvider) info.GetValue("type", typeof(SyriFen.Contacts.PresenceProvider));
			this.status = (SyriFen.Contacts.PresenceStatus) info.GetValue("status", typeof(SyriFen.Contacts.PresenceStatus));
			this.displayName = info.GetString("displayName");
			this.favorite = info.GetBoolean("favorite");
			this.isSelf = info.GetBoolean("isSelf");
			this.contactType = (SyriFen.Contacts.ContactType) info.GetValue("contactType", typeof(SyriFen.Contacts.ContactType));
			// The status is stored with its enum type and cast back on reading.
			this.MSNStatus = (MISTATUSW) info.GetValue("msnStatus", typeof(MISTATUSW));
		}
		#endregion
	}
}

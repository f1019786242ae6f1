/*
 * Represents one WiredRed presence contact, adding telephony status, a status message and a chat
 * flag to the shared contact base. Its UID is the base loginName, and equality and hashing both
 * depend on it. Serialization writes and reads a fixed set of named fields, so GetObjectData and
 * the deserialization constructor must stay in step.
 */
using System;
using System.Runtime.Serialization;
using SyriFen.Contacts;

namespace SyriFen.Presence.WiredRedService
{
	[Serializable]
	public class WiredRedContact : PresenceContactBase, IWiredRedContact
	{
		private TelephonyStatus	m_teleStatus = TelephonyStatus.Unknown;
		private string				m_statusMessage = "";
		private bool				chatEnabled;

		/// <summary>
		/// Deserialisation constructor. The presence status is not stored and always starts as
		/// offline. chatEnabled is not stored either.
		/// </summary>
		public WiredRedContact(SerializationInfo info, StreamingContext context)
		{
			this.favorite = info.GetBoolean("favorite");
			this.label = info.GetString("label");
			this.type = PresenceProvider.WiredRed;
			this.status = PresenceStatus.offline;

			this.displayName = info.GetString("displayName");
			this.loginName = info.GetString("loginName");
			this.m_statusMessage = info.GetString("m_statusMessage");
			this.m_teleStatus = (TelephonyStatus)info.GetValue("m_teleStatus", typeof(TelephonyStatus));

			this.contactType = (ContactType) info.GetValue("contactType", typeof (ContactType));
		}

		/// <summary>
		/// Sets only the UID and the provider; label, display name and status keep their defaults.
		/// </summary>
		public WiredRedContact(string uID)
		{
			loginName	= uID;
			type		= PresenceProvider.WiredRed;
		}

		/// <summary>
		/// The uID overwrites the loginName passed to the base here and in the next two
		/// constructors, so the loginName argument does not survive.
		/// </summary>
		public WiredRedContact(string uID, string label, string loginName, PresenceProvider type)
			: base(label, loginName, type, PresenceStatus.offline, "", false)
		{
			this.loginName = uID;
		}

		public WiredRedContact(string uID, string label, string loginName, PresenceProvider type, bool favorite)
			: base(label, loginName, type, PresenceStatus.offline, "", favorite)
		{
			this.loginName = uID;
		}

		public WiredRedContact(string uID, string label, string loginName, PresenceProvider type, PresenceStatus status, string displayName)
			: base(label, loginName, type, status, displayName, false)
		{
			this.loginName = uID;
		}

		#region Properties
		public override string ToString()					{return DisplayName;}
		public TelephonyStatus TelephonyStatus
		{
			get{				return m_teleStatus;}
			set{m_teleStatus	= value;}
		}

		public string UID
		{
			get{			
				return loginName;
			}
		}

		public string StatusMessage
		{
			get{			return m_statusMessage;}
			set{m_statusMessage	= value;}
		}

		/// <summary>
		/// Any status other than offline and nostatus counts as online.
		/// </summary>
		public bool IsOnline
		{
			get
			{
				return 	(this.status != PresenceStatus.offline) &&
						(this.status != PresenceStatus.nostatus);
			}
		}
		
		public bool ChatEnabled
		{
			get{			return chatEnabled;}
			set{chatEnabled	= value;}
		}
		#endregion

		/// <summary>
		/// Equal only when the base comparison passes and both UIDs match; GetHashCode uses the UID
		/// alone, so contacts that are equal here get the same hash.
		/// </summary>
		public override bool Equals(object obj)
		{
			if(base.Equals(obj))
			{
				WiredRedContact c = (WiredRedContact) obj;
				if(c.UID.CompareTo(this.UID) == 0) return true;
			}
			return false;
		}

		public override int GetHashCode()
		{
			return this.UID.GetHashCode();
		}

		#region Conversion
		/// <summary>
		/// Copies the stored fields but not status or chatEnabled, which keep the defaults from the
		/// single-UID constructor.
		/// </summary>
		public object Clone()
		{
			WiredRedContact e = new WiredRedContact(loginName);
			e.favorite		= favorite;
			e.label			= label;
			e.type			= type;
			e.displayName	= displayName;
			e.contactType	= contactType;

			e.loginName				= loginName;   
			e.m_statusMessage		= m_statusMessage;
			e.m_teleStatus			= m_teleStatus;

			return e;
		}

		/// <summary>
		/// The key names written here must match the ones the deserialization constructor reads.
		/// </summary>
		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("favorite", favorite);
			info.AddValue("label", label);
			info.AddValue("m_teleStatus", m_teleStatus);
			info.AddValue("m_statusMessage", m_statusMessage);
			info.AddValue("displayName", displayName);
			info.AddValue("loginName", loginName);
			info.AddValue("contactType", contactType);
		}
		#endregion
	}
}

using System;

namespace SyriFen.Contacts
{
	/// <summary>
	/// A messenger entry of a contact: login name and label for one presence provider. Provider
	/// services derive from it and fill the protected fields directly.
	/// </summary>
	[Serializable]
	public class PresenceContactBase:IPresenceContact, ICloneable
	{
		protected string label = "";
		protected string loginName = "";
		protected string displayName = "";
		protected PresenceProvider type = PresenceProvider.Unknown;
		protected PresenceStatus status = PresenceStatus.nostatus;
		protected bool favorite;
		protected ContactType contactType = ContactType.Unspecified;
		protected bool isSelf;

		public PresenceContactBase() {}
		public PresenceContactBase(string label, string loginName, PresenceProvider type)
			: this(label, loginName, type, PresenceStatus.nostatus, "", false) {}
		public PresenceContactBase(string label, string loginName, PresenceProvider type, bool favorite)
			: this(label, loginName, type, PresenceStatus.nostatus, "", favorite) {}
		public PresenceContactBase(string label, string loginName, PresenceProvider type, PresenceStatus status, string displayName, bool favorite)
			: this(label, loginName, type, status, displayName, favorite, false) {}
		public PresenceContactBase(string label, string loginName, PresenceProvider type, PresenceStatus status, string displayName, bool favorite, bool isSelf)
		{
			((IPresenceContact) this).Label = label;
			((IPresenceContact) this).LoginName = loginName;
			((IPresenceContact) this).DisplayName = displayName;
			this.type = type;
			this.status = status;
			this.favorite = favorite;
			this.isSelf = isSelf;
		}

		public string LoginName
		{
			get{ return loginName; }
			set{ loginName = NotNull(value).Substring(0, Math.Min(NotNull(value).Length, Limits.LoginName)); }
		}
		/// <summary>
		/// Falls back to the login name while no display name is known.
		/// </summary>
		public string DisplayName
		{
			get{ return (displayName == null || displayName.Length == 0) ? loginName : displayName; }
			set{ displayName = NotNull(value).Substring(0, Math.Min(NotNull(value).Length, Limits.DisplayName)); }
		}
		public bool Favorite
		{
			get{ return favorite; }
			set{ favorite = value; }
		}
		public string Label
		{
			get{ return label; }
			set{ label = NotNull(value).Substring(0, Math.Min(NotNull(value).Length, Limits.Label)); }
		}
		public PresenceProvider PresenceProvider
		{
			get{ return type; }
			set{ type = value; }
		}
		public PresenceStatus PresenceStatus
		{
			get{ return status; }
			set{ status = value; }
		}
		public ContactType ContactType
		{
			get{ return contactType; }
			set{ contactType = value; }
		}
		public bool IsSelf
		{
			get{ return isSelf; }
		}

		private static string NotNull(string s)
		{
			return (s == null) ? "" : s;
		}

		/// <summary>
		/// Entries of the same class are equal when provider, login name, label, favourite flag and
		/// contact type match; the presence status is not compared.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj == null || GetType() != obj.GetType())
				return false;
			PresenceContactBase other = (PresenceContactBase) obj;
			return type == other.type && Object.Equals(loginName, other.loginName)
				&& Object.Equals(label, other.label) && favorite == other.favorite
				&& contactType == other.contactType;
		}
		/// <summary>
		/// Reference-based hash, as for Contact.
		/// </summary>
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}
		public override string ToString()
		{
			return DisplayName;
		}

		/// <summary>
		/// Orders by provider, then by login name ignoring case.
		/// </summary>
		public int CompareTo(object obj)
		{
			IPresenceContact other = obj as IPresenceContact;
			if (other == null)
				return 1;
			if (type != other.PresenceProvider)
				return ((int) type).CompareTo((int) other.PresenceProvider);
			return String.Compare(loginName, other.LoginName, true);
		}

		object ICloneable.Clone()
		{
			return MemberwiseClone();
		}
	}
}

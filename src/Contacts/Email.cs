using System;

namespace SyriFen.Contacts
{
	/// <summary>
	/// An e-mail address of a contact, with its label and favourite flag.
	/// </summary>
	[Serializable]
	public class Email:IEmail, ICloneable
	{
		private string email = "";
		private string label = "";
		private bool favorite;
		private ContactType contactType = ContactType.Unspecified;

		public Email() : this("", "", false) {}
		public Email(string label, string email) : this(label, email, false) {}
		public Email(string label, string email, bool favorite)
		{
			((IEmail) this).Label = label;
			((IEmail) this).Email = email;
			this.favorite = favorite;
		}

		string IEmail.Email
		{
			get{ return email; }
			set{ email = NotNull(value).Substring(0, Math.Min(NotNull(value).Length, Limits.Email)); }
		}
		public string Label
		{
			get{ return label; }
			set{ label = NotNull(value).Substring(0, Math.Min(NotNull(value).Length, Limits.Label)); }
		}
		public bool Favorite
		{
			get{ return favorite; }
			set{ favorite = value; }
		}
		public ContactType ContactType
		{
			get{ return contactType; }
			set{ contactType = value; }
		}

		private static string NotNull(string s)
		{
			return (s == null) ? "" : s;
		}

		public override bool Equals(object obj)
		{
			if (obj == null || GetType() != obj.GetType())
				return false;
			Email other = (Email) obj;
			return Object.Equals(email, other.email) && Object.Equals(label, other.label)
				&& favorite == other.favorite && contactType == other.contactType;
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
			return email;
		}

		public object Clone()
		{
			Email clone = new Email(label, email, favorite);
			clone.contactType = contactType;
			return clone;
		}
	}
}

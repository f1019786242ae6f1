using System;

namespace SyriFen.Contacts
{
	/// <summary>
	/// A phone number of a contact, with its label, favourite flag, account codes and dialing detail.
	/// </summary>
	[Serializable]
	public class Phone:IPhone, ICloneable
	{
		private string label = "";
		private string number = "";
		private bool favorite;
		private ContactType contactType = ContactType.Unspecified;
		private IAccountCode[] accountCodes = new IAccountCode[0];
		private IPhoneDetail detail;
		private DialType dialType = DialType.Phone;

		public Phone() : this("", "", false) {}
		public Phone(string label, string number) : this(label, number, false) {}
		public Phone(string label, string number, bool favorite)
		{
			((IPhone) this).Label = label;
			((IPhone) this).Number = number;
			this.favorite = favorite;
		}

		public string Label
		{
			get{ return label; }
			set{ label = NotNull(value).Substring(0, Math.Min(NotNull(value).Length, Limits.Label)); }
		}
		public string Number
		{
			get{ return number; }
			set{ number = NotNull(value).Substring(0, Math.Min(NotNull(value).Length, Limits.PhoneNumber)); }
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
		public IAccountCode[] AccountCodes
		{
			get{ return accountCodes; }
			set{ accountCodes = (value == null) ? new IAccountCode[0] : value; }
		}
		public IPhoneDetail Detail
		{
			get{ return detail; }
			set{ detail = value; }
		}
		public DialType DialType
		{
			get{ return dialType; }
			set{ dialType = value; }
		}

		private static string NotNull(string s)
		{
			return (s == null) ? "" : s;
		}

		public override bool Equals(object obj)
		{
			if (obj == null || GetType() != obj.GetType())
				return false;
			Phone other = (Phone) obj;
			if (!Object.Equals(label, other.label)) return false;
			if (!Object.Equals(number, other.number)) return false;
			if (favorite != other.favorite) return false;
			if (contactType != other.contactType) return false;
			if (dialType != other.dialType) return false;
			if (!Object.Equals(detail, other.detail)) return false;
			if (accountCodes.Length != other.accountCodes.Length) return false;
			for (int i = 0; i < accountCodes.Length; i++)
				if (!Object.Equals(accountCodes[i], other.accountCodes[i])) return false;
			return true;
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
			return number;
		}

		public object Clone()
		{
			Phone clone = new Phone(label, number, favorite);
			clone.contactType = contactType;
			clone.dialType = dialType;
			clone.accountCodes = (IAccountCode[]) accountCodes.Clone();
			if (detail is ICloneable)
				clone.detail = ((ICloneable) detail).Clone() as IPhoneDetail;
			else
				clone.detail = detail;
			return clone;
		}
	}
}

using System;
using System.Collections;

namespace SyriFen.Contacts
{
	/// <summary>
	/// Dialing detail of a phone: phone context, extension and extra "key=value" parameters.
	/// </summary>
	[Serializable]
	public class PhoneDetail:IPhoneDetail, ICloneable
	{
		private string phoneContext = "";
		private ExtensionType extType;
		private string extension = "";
		private Hashtable parameters = new Hashtable();

		public PhoneDetail() {}

		public string PhoneContext
		{
			get{ return phoneContext; }
			set{ phoneContext = (value == null) ? "" : value; }
		}
		public ExtensionType ExtType
		{
			get{ return extType; }
			set{ extType = value; }
		}
		public string Extension
		{
			get{ return extension; }
			set{ extension = (value == null) ? "" : value; }
		}
		public Hashtable Parameters
		{
			get{ return parameters; }
			set{ parameters = (value == null) ? new Hashtable() : value; }
		}

		public override bool Equals(object obj)
		{
			if (obj == null || GetType() != obj.GetType())
				return false;
			PhoneDetail other = (PhoneDetail) obj;
			if (!Object.Equals(phoneContext, other.phoneContext)) return false;
			if (extType != other.extType) return false;
			if (!Object.Equals(extension, other.extension)) return false;
			if (parameters.Count != other.parameters.Count) return false;
			foreach (object key in parameters.Keys)
				if (!Object.Equals(parameters[key], other.parameters[key])) return false;
			return true;
		}
		/// <summary>
		/// Reference-based hash, as for Contact.
		/// </summary>
		public override int GetHashCode()
		{
			return base.GetHashCode();
		}

		public object Clone()
		{
			PhoneDetail clone = new PhoneDetail();
			clone.phoneContext = phoneContext;
			clone.extType = extType;
			clone.extension = extension;
			clone.parameters = (Hashtable) parameters.Clone();
			return clone;
		}
	}
}

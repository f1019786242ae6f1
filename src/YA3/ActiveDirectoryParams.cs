/*
 * Holds a set of named string settings and four string-keyed tables that describe directory
 * connection details and attribute names, and round-trips them through ISerializable. Several
 * getters return a fixed name such as "givenName" or "sn" whenever their field is null or empty.
 * Equals and GetHashCode read through those getters, so an unset field and its fallback name
 * compare equal. On serialization the login name and password are written as TripleDES-encrypted
 * byte arrays made by Encode, and the deserializing constructor reverses this with Decode. That
 * constructor reads each entry on its own, so data missing some entries still loads, with
 * per-field fallbacks or null.
 */
using System;
using System.Security;
using System.Security.Permissions;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Collections;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

namespace SyriFen.YA3
{
	/// <summary>
	/// A concrete object.
	/// </summary>	
	[Serializable]
	public class ActiveDirectoryParams : IActiveDirectoryParams , ISerializable
	{
		/// <summary>
		/// The constructor fills this with a single "mail" to "Email" entry and fills phones with
		/// ten attribute-to-label pairs; messengers and communicators start empty.
		/// </summary>
		private Hashtable emails;
		private Hashtable phones;
		
		private Hashtable messengers;
		private Hashtable communicators;

		private string ldapPath, domainName,  firstName, lastName, middleName, address; 
		private string companyName, countryCode, deskPhone, deskPhoneModel, diallingPrefix; 
		private string domainLogin, extensionLength, language, registrationCode, softPhone; 
		private string switchIp, voiceMailNumber, groups, loginName, password, schemeID, label;
		private Guid guid;
		/// <summary>
		/// All strings start empty rather than null, and the two Create calls replace the empty
		/// email and phone tables made just above with prefilled ones.
		/// </summary>
		public ActiveDirectoryParams()
		{
			emails = new Hashtable();
			phones = new Hashtable();
			messengers = new Hashtable();
			communicators = new Hashtable();

			ldapPath = string.Empty; 
			domainName = string.Empty; 
			firstName = string.Empty; 
			lastName = string.Empty; 
			middleName = string.Empty;
			address = string.Empty;
			
			companyName = string.Empty; 
			countryCode = string.Empty; 
			deskPhone = string.Empty; 
			deskPhoneModel = string.Empty; 
			diallingPrefix = string.Empty;

			domainLogin = string.Empty;
			extensionLength = string.Empty; 
			language = string.Empty; 
			registrationCode = string.Empty; 
			softPhone = string.Empty; 

			switchIp = string.Empty; 
			voiceMailNumber = string.Empty; 
			groups = string.Empty;
			loginName = string.Empty; 
			password = string.Empty; 
			
			schemeID = string.Empty; 
			label = string.Empty;
			guid = Guid.NewGuid();
			
			CreateEmailsTable();
			CreatePhonesTable();
		}

		#region NameSpace parameters
		public string LdapPath
		{
			get { return ldapPath; }
			set { ldapPath = value; }
		}

		public string DomainName
		{
			get { return domainName; }
			set { domainName = value; }
		}

		public string LoginName
		{
			get { return loginName; }
			set { loginName = value; }
		}

		public string Password
		{
			get { return password; }
			set { password = value; }
		}
		
		public string SchemeID
		{
			get { return schemeID; }
			set { schemeID = value; }
		}
		public string Label
		{
			get { return label; }
			set { label = value; }
		}
		#endregion

		#region General parameters
		/// <summary>
		/// E.g. an unset first name reads as "givenName", and this cannot be told apart from a
		/// first name explicitly set to "givenName".
		/// </summary>
		public string FirstName
		{
			get 
			{
				if(firstName == null || firstName.Length == 0)
				{
					return "givenName";
				}
				return firstName;
			}
			set { firstName = value; }
		}
		public string MiddleName
		{
			get 
			{ 
				if(middleName == null || middleName.Length == 0)
				{
					return "initials";
				}
				return middleName; 
			}
			set { middleName = value; }
		}
		
		public string LastName
		{
			get
			{
				if(lastName == null || lastName.Length == 0)
				{
					return "sn";
				}
				return lastName;
			}
			set { lastName = value; }
		}
		public string Address
		{
			get{ return address; }
			set{ address = value; }
		}
		public string CompanyName
		{
			get{
				if(companyName == null || companyName.Length == 0)
				{
					return "company";
				}
				return companyName; 
			}
			set{ companyName = value; }
		}
		public Hashtable Phones
		{
			get { return phones; }
			set { phones = value; }
		}
		
		public Hashtable Emails
		{
			get { return emails; }
			set { emails = value; }
		}
		public Hashtable Messengers
		{
			get { return messengers; }
			set { messengers = value; }
		}
		
		public Hashtable Communicators
		{
			get { return communicators; }
			set { communicators = value; }
		}
		#endregion

		#region Agent parameters	
		public string CountryCode
		{
			get
			{
				if(countryCode == null || countryCode.Length == 0)
				{
					return "countryCode";
				}
				return countryCode;
			}
			set { countryCode = value; }
		}
		public string DeskPhone
		{
			get
			{
				if(deskPhone == null || deskPhone.Length == 0)
				{
					return "ipPhone";
				}
				return deskPhone;
			}
			set { deskPhone = value; }
		}
		public string DeskPhoneModel
		{
			get { return deskPhoneModel; }
			set { deskPhoneModel = value; }
		}
		public string DiallingPrefix
		{
			get { return diallingPrefix; }
			set { diallingPrefix = value; }
		}
		public string DomainLogin
		{
			get { return domainLogin; }
			set { domainLogin = value; }
		}
		public string ExtensionLength
		{
			get { return extensionLength; }
			set { extensionLength = value; }
		}
		public string Language
		{
			get { return language; }
			set { language = value; }
		}
		public string RegistrationCode
		{
			get { return registrationCode; }
			set { registrationCode = value; }
		}
		public string SoftPhone
		{
			get
			{
				if(softPhone == null || softPhone.Length == 0)
				{
					return "otherIpPhone";
				}
				return softPhone;
			}
			set { softPhone = value; }
		}
		/// <summary>
		/// Follows the same fallback pattern; an unset switch IP reads as
		/// "facsimileTelephoneNumber", which is also a key in the default phones table.
		/// </summary>
		public string SwitchIP
		{
			get
			{
				if(switchIp == null || switchIp.Length == 0)
				{
					return "facsimileTelephoneNumber";
				}
				return switchIp;
			}
			set { switchIp = value; }
		}
		public string VoiceMailNumber
		{
			get { return voiceMailNumber; }
			set { voiceMailNumber = value; }
		}
		public string Groups
		{
			get
			{
				if(groups == null || groups.Length == 0)
				{
					return "distinguishedName";
				}
				return groups;
			}
			set { groups = value; }
		}
		#endregion

	#region ISerializable Implementation
		/// <summary>
		/// Writes each field under its own name using the raw field values, not the getter
		/// fallbacks, so an unset first name is stored as empty. Only loginName and password pass
		/// through Encode and are stored as byte arrays; everything else, including the four
		/// tables, is stored as is.
		/// </summary>
		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue ("address", address);
			info.AddValue ("companyName", companyName);
			info.AddValue ("domainName", domainName);
			info.AddValue ("firstName", firstName);
			info.AddValue ("middleName", middleName);
			info.AddValue ("lastName", lastName);
			info.AddValue ("ldapPath", ldapPath);
			info.AddValue ("phones", phones);
			info.AddValue ("emails", emails);
			info.AddValue ("messengers", messengers);
			info.AddValue ("communicators", communicators);
			info.AddValue ("countryCode", countryCode);
			info.AddValue ("deskPhone", deskPhone);
			info.AddValue ("deskPhoneModel", deskPhoneModel);
			info.AddValue ("diallingPrefix", diallingPrefix);
			info.AddValue ("domainLogin", domainLogin);
			info.AddValue ("extensionLength", extensionLength);
			info.AddValue ("language", language);
			info.AddValue ("registrationCode", registrationCode);
			info.AddValue ("softPhone", softPhone);
			info.AddValue ("switchIp", switchIp);
			info.AddValue ("voiceMailNumber", voiceMailNumber);
			info.AddValue ("groups", groups);
			
			info.AddValue ("loginName", Encode(loginName),typeof(byte[]));
			info.AddValue ("password", Encode(password),typeof(byte[]));
			info.AddValue ("schemeID", schemeID);
			info.AddValue ("label",label);
			info.AddValue("guid",guid);
		}
    
		/// <summary>
		/// Each entry is read inside its own try, so a missing one raises a SerializationException
		/// that affects only that field. Fallbacks differ: address becomes empty, companyName
		/// "default", groups "distinguishedName", loginName empty, messengers and communicators new
		/// empty tables, and guid a new Guid. All other fields, phones and emails included, stay
		/// null, and the getters that have fallbacks then return their fixed names.
		/// </summary>
		protected ActiveDirectoryParams(SerializationInfo info, StreamingContext context)
		{
			try
			{
				address = info.GetString ("address");
			}
			catch(SerializationException)
			{
				address = string.Empty; 
			}
			try
			{
				companyName = info.GetString ("companyName");
			}
			catch(SerializationException)
			{
				companyName = "default"; 
			}
			try
			{
				domainName= info.GetString ("domainName");
			}
			catch(SerializationException)
			{
			}
			try
			{
				ldapPath = info.GetString ("ldapPath");
			}
			catch(SerializationException)
			{
			}
			try
			{
				firstName = info.GetString ("firstName");
			}
			catch(SerializationException)
			{
			}
			try
			{
				middleName = info.GetString ("middleName");
			}
			catch(SerializationException)
			{
			}
			try
			{
				lastName = info.GetString ("lastName");
			}
			catch(SerializationException)
			{
			}

			try
			{
				phones = (Hashtable)info.GetValue ("phones", typeof(Hashtable));
			}
			catch(SerializationException)
			{
			}

			try
			{
				emails = (Hashtable)info.GetValue ("emails", typeof(Hashtable));
			}
			catch(SerializationException)
			{
			}

			try
			{
				messengers = (Hashtable)info.GetValue ("messengers", typeof(Hashtable));
			}
			catch(SerializationException)
			{
				messengers = new Hashtable(); 
			}

			try
			{
				communicators = (Hashtable)info.GetValue ("communicators", typeof(Hashtable));
			}
			catch(SerializationException)
			{
				communicators = new Hashtable();
			}
			
			try
			{
				countryCode = info.GetString ("countryCode");
			}
			catch(SerializationException)
			{
			}
			try
			{
				deskPhone = info.GetString ("deskPhone");
			}
			catch(SerializationException)
			{
			}
			try
			{
				deskPhoneModel = info.GetString ("deskPhoneModel");
			}
			catch(SerializationException)
			{
			}
			try
			{
				diallingPrefix = info.GetString ("diallingPrefix");
			}
			catch(SerializationException)
			{
			}
			try
			{
				domainLogin = info.GetString ("domainLogin");
			}
			catch(SerializationException)
			{
			}
			try
			{
				extensionLength = info.GetString ("extensionLength");
			}
			catch(SerializationException)
			{
			}
			try
			{
				language = info.GetString ("language");
			}
			catch(SerializationException)
			{
			}
			try
			{
				registrationCode = info.GetString ("registrationCode");
			}	
			catch(SerializationException)
			{
			}
			try
			{
				softPhone = info.GetString ("softPhone");
			}	
			catch(SerializationException)
			{
			}
			try
			{
				switchIp = info.GetString ("switchIp");
			}
			catch(SerializationException)
			{
			}
			try
			{
				voiceMailNumber = info.GetString ("voiceMailNumber");
			}	
			catch(SerializationException)
			{
			}
			try
			{
				groups = info.GetString ("groups");
			}	
			catch(SerializationException)
			{
				groups = "distinguishedName"; 
			}
			// Only SerializationException is caught, so a stored value that fails to decrypt, or
			// that decodes to something other than a string, throws out of the constructor.
			try
			{
				loginName = Decode((byte[])info.GetValue ("loginName", typeof(byte[])));
			}
			catch(SerializationException)
			{
				loginName = string.Empty;
			}
			try
			{
				password = Decode((byte[])info.GetValue ("password", typeof(byte[])));
			}
			catch(SerializationException)
			{
			}
			try
			{
				schemeID = info.GetString ("schemeID");
			}
			catch(SerializationException)
			{
			}
			try
			{
				label = info.GetString ("label");
			}
			catch(SerializationException)
			{
			}
			try
			{
				guid = (Guid)info.GetValue("guid",typeof(Guid));
			}
			catch(SerializationException)
			{
				guid = Guid.NewGuid();
			}
		}
    #endregion ISerializable Implementation

		/// <summary>
		/// Keys are attribute names and values are their display labels; Add throws on a duplicate
		/// key, so each key appears once.
		/// </summary>
		private void CreatePhonesTable()
		{
			phones = new Hashtable();
			phones.Add("telephoneNumber", "General");
			phones.Add("otherTelephone", "General(2)");

			phones.Add("homePhone", "Home");
			phones.Add("otherHomePhone", "Home(2)");

			phones.Add("pager", "Pager");
			phones.Add("otherPager", "Pager(2)");

			phones.Add("mobile", "Mobile");
			phones.Add("otherMobile", "Mobile(2)");

			phones.Add("facsimileTelephoneNumber", "Fax");
			phones.Add("otherFacsimileTelephoneNumber","Fax(2)");
		}

		private void CreateEmailsTable()
		{
			emails = new System.Collections.Hashtable();
			emails.Add("mail", "Email");
		}
		
		/// <summary>
		/// Encode and Decode both use this key and the iv below, so a value encoded by one process
		/// decodes in any other running this class; changing either makes previously stored login
		/// names and passwords unreadable.
		/// </summary>
		private static readonly byte[] key = {
												 0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08, 
												 0x09, 0x0a, 0x0b, 0x0c, 0x0d, 0x0e, 0x0f, 0x10, 
												 0x11, 0x12, 0x13, 0x14, 0x15, 0x16, 0x17, 0x18};
		private static readonly byte[] iv  = {0x01, 0x02, 0x03, 0x04, 0x05, 0x06, 0x07, 0x08};
		
		/// <summary>
		/// Serializes the string with BinaryFormatter straight into a TripleDES CryptoStream over a
		/// memory buffer. FlushFinalBlock writes the last padded block before the streams are
		/// closed, and ToArray still works on the closed MemoryStream and returns the full
		/// ciphertext.
		/// </summary>
		private static byte[] Encode(string s)
		{
			System.Security.Cryptography.TripleDESCryptoServiceProvider des = 
				new TripleDESCryptoServiceProvider();
			
			ICryptoTransform encryptor = des.CreateEncryptor(key,iv);
			
			MemoryStream ms = new MemoryStream(1024);
			CryptoStream encStream = new CryptoStream(ms, encryptor, CryptoStreamMode.Write);
			BinaryFormatter bf = new BinaryFormatter();
			bf.Serialize(encStream,s);

			encStream.FlushFinalBlock();
			encStream.Close();

			ms.Close();
			return ms.ToArray();
		}

		/// <summary>
		/// Reverses Encode by decrypting while the BinaryFormatter reads, so the input must be a
		/// complete Encode output made with the same key and iv.
		/// </summary>
		private static string Decode(byte[] data)
		{
			TripleDESCryptoServiceProvider des = new TripleDESCryptoServiceProvider();

			ICryptoTransform decryptor = des.CreateDecryptor(key,iv);

			MemoryStream ms = new MemoryStream(data);
			CryptoStream stream = new CryptoStream(ms,decryptor,CryptoStreamMode.Read);
			
			BinaryFormatter bf = new BinaryFormatter();
			// The binder's BindToType always throws, so any payload that needs a type lookup
			// fails; a serialized string needs none, so Encode output reads back normally.
			bf.Binder = new StringOnlyBinder();
			string str = (string)bf.Deserialize(stream);
			return str;
		}

		private sealed class StringOnlyBinder : SerializationBinder
		{
			public override Type BindToType(string assemblyName, string typeName)
			{
				throw new SerializationException("Unexpected type in encoded value.");
			}
		}
		#region Equals
		/// <summary>
		/// Compares through the interface getters, so fallbacks apply on both sides; e.g. an empty
		/// firstName here equals "givenName" there. Each comparison calls Equals on this object's
		/// value, so a null getter result on this side throws NullReferenceException. Accepts any
		/// IActiveDirectoryParams, not only this class.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (!(obj is IActiveDirectoryParams)) 
			{
				return false;
			}
			IActiveDirectoryParams adp1 = this as IActiveDirectoryParams;
			IActiveDirectoryParams adp2 = obj as IActiveDirectoryParams;
			if(!adp1.Address.Equals(adp2.Address))
			{
				return false;
			}
			if(!adp1.CompanyName.Equals(adp2.CompanyName))
			{
				return false;
			}
			if(!adp1.CountryCode.Equals(adp2.CountryCode))
			{
				return false;
			}
			if(!adp1.DeskPhone.Equals(adp2.DeskPhone))
			{
				return false;
			}
			if(!adp1.DeskPhoneModel.Equals(adp2.DeskPhoneModel))
			{
				return false;
			}
			if(!adp1.DiallingPrefix.Equals(adp2.DiallingPrefix))
			{
				return false;
			}
			if(!adp1.DomainLogin.Equals(adp2.DomainLogin))
			{
				return false;
			}
			if(!adp1.DomainName.Equals(adp2.DomainName))
			{
				return false;
			}
			if(!adp1.ExtensionLength.Equals(adp2.ExtensionLength))
			{
				return false;
			}
			if(!adp1.FirstName.Equals(adp2.FirstName))
			{
				return false;
			}
			if(!adp1.Groups.Equals(adp2.Groups))
			{
				return false;
			}
			if(!adp1.Language.Equals(adp2.Language))
			{
				return false;
			}
			if(!adp1.LastName.Equals(adp2.LastName))
			{
				return false;
			}
			if(!adp1.LdapPath.Equals(adp2.LdapPath))
			{
				return false;
			}
			if(!adp1.MiddleName.Equals(adp2.MiddleName))
			{
				return false;
			}
			if(!adp1.RegistrationCode.Equals(adp2.RegistrationCode))
			{
				return false;
			}
			if(!adp1.SoftPhone.Equals(adp2.SoftPhone))
			{
				return false;
			}
			if(!adp1.SwitchIP.Equals(adp2.SwitchIP))
			{
				return false;
			}
			if(!adp1.VoiceMailNumber.Equals(adp2.VoiceMailNumber))
			{
				return false;
			}
			if(!adp1.Label.Equals(adp2.Label))
			{
				return false;
			}
			if(!adp1.LoginName.Equals(adp2.LoginName))
			{
				return false;
			}
			if(!adp1.Password.Equals(adp2.Password))
			{
				return false;
			}
			if(!adp1.SchemeID.Equals(adp2.SchemeID))
			{
				return false;
			}
			#region Compare tables
			
			// The four table pairs are queued side by side and dequeued two at a time, so the
			// enqueue order must keep this object's table directly before the other object's.
			Queue queue = new Queue();
			queue.Enqueue(adp1.Emails);
			queue.Enqueue(adp2.Emails);
			queue.Enqueue(adp1.Phones);
			queue.Enqueue(adp2.Phones);
			queue.Enqueue(adp1.Messengers);
			queue.Enqueue(adp2.Messengers);
			queue.Enqueue(adp1.Communicators);
			queue.Enqueue(adp2.Communicators);
			while(queue.Count > 0)
			{
				// Copying into a SortedList orders entries by key, so tables holding the same
				// pairs in a different insertion order compare equal; e.g. two default phone
				// tables match at all ten indexes. A null table throws here, and keys must be
				// comparable with the default comparer.
				SortedList sl1 = new SortedList(queue.Dequeue() as Hashtable);
				SortedList sl2 = new SortedList(queue.Dequeue() as Hashtable);
				if(sl1.Count != sl2.Count)
				{
					return false;
				}
				for(int i = 0; i < sl1.Count; i++)
				{
					if(!sl1.GetKey(i).Equals(sl2.GetKey(i)))
					{
						return false;
					}
					if(!sl1.GetByIndex(i).Equals(sl2.GetByIndex(i)))
					{
						return false;
					}
				}
			}
			#endregion
			return true;
		}
		#endregion
		/// <summary>
		/// Uses the three getters with fallbacks, which Equals also compares, so equal objects hash
		/// alike.
		/// </summary>
		public override int GetHashCode()
		{
			return FirstName.GetHashCode() ^ LastName.GetHashCode() ^ CompanyName.GetHashCode();
		}
	}
}

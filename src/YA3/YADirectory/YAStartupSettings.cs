/*
 * Holds one user's startup configuration: identity, phone extensions, switch address, names and a
 * set of feature flags. It is exposed only through explicit IYAStartupSettings properties. String
 * getters pass each field through StringTools.NotNull, and setters store values as given, except
 * the two extensions, which are trimmed. Objects are saved and restored through ISerializable:
 * GetObjectData writes every field under a fixed key, and the protected constructor reads the keys
 * back one at a time, keeping the parameterless constructor's defaults when a key is absent.
 * Equality and hashing use only the user ID and the two extensions.
 */
using System;
using System.Runtime.Serialization;
using SyriFen.Library;
using SyriFen.Text;

namespace SyriFen.YA3.YADirectory
{
	/// <summary>
	/// Summary description for YAStartupSettings.
	/// </summary>
	[Serializable]
	public class YAStartupSettings : IYAStartupSettings, ISerializable
	{
		#region Protected Data
		protected int id;
		protected int extensionlength;
		/// <summary>
		/// Kept within 2 to 12 by the setter and by deserialization, but left at 0 by both public
		/// constructors, since neither assigns it.
		/// </summary>
		protected int accountCodeLength;
		protected string countrycode;
		protected string language;
		protected string diallingprefix;
		protected string dpextension;
		protected string spextension;
		protected string dpmodel;
		protected string registrationcode;
		protected string switchip;
		protected string userid;
		protected string wrid;
		protected string voicemailnumber;
		protected string version;
		
		protected string firstname;
		protected string middlename;
		protected string lastname;
		
		protected bool professional;

		protected bool autoAnswerEnabled;
		protected bool callForwardingEnabled;
		
		protected bool msnEnabled;
		protected bool chatEnabled;
		protected bool dndEnabled;
		protected bool softPhoneEnabled;
		protected bool fromActiveDirectory;
		protected bool monitorUser;
		
		/// <summary>
		/// Assigned on construction and carried through serialization; neither Equals nor
		/// GetHashCode reads it.
		/// </summary>
		protected Guid guid;
		#endregion
		/// <summary>
		/// Every feature flag except fromActiveDirectory starts enabled and a fresh guid is drawn,
		/// while numeric fields stay 0 and strings stay null. The deserialization constructor
		/// chains here, so these are the values kept for any key missing from saved data.
		/// </summary>
		public YAStartupSettings()
		{
			autoAnswerEnabled = true;
			callForwardingEnabled = true;
			msnEnabled = true;
			chatEnabled = true;
			dndEnabled = true;
			softPhoneEnabled = true;
			fromActiveDirectory = false;
			monitorUser = true;			
			guid = Guid.NewGuid();
		}
		/// <summary>
		/// The defaults are set first through this(), then a null or blank userId is rejected with
		/// ArgumentException before any field is assigned. The extensions are stored exactly as
		/// passed, without the trimming that the interface setters apply.
		/// </summary>
		public YAStartupSettings(int id, string userId, string dpExtension, string spExtension, string switchIP)
			:this()
		{
			Validate("UserID", userId);
			this.id = id;
			this.userid = userId;
			this.dpextension = dpExtension;
			this.spextension = spExtension;
			this.switchip = switchIP;
		}

		#region IYAStartupSettings Members

		/// <summary>
		/// Every property is an explicit interface implementation, so it can be reached only
		/// through an IYAStartupSettings reference, not through a variable typed as
		/// YAStartupSettings.
		/// </summary>
		int IYAStartupSettings.ID
		{
			get
			{
				return id;
			}
			set
			{
				id = value;
			}
		}

		string IYAStartupSettings.ContryCode
		{
			get
			{
				return StringTools.NotNull(countrycode);
			}
			set
			{
				countrycode = value;
			}
		}

		string IYAStartupSettings.Language
		{
			get
			{
				return StringTools.NotNull(language);
			}
			set
			{
				language = value;
			}
		}

		string IYAStartupSettings.DiallingPrefix
		{
			get
			{
				return StringTools.NotNull(diallingprefix);
			}
			set
			{
				diallingprefix = value;
			}
		}

		string IYAStartupSettings.DPExtension
		{
			get
			{
				return StringTools.NotNull(dpextension);
			}
			set
			{
				// Trim is called on the value, so assigning null throws NullReferenceException;
				// for example, " 201 " is stored as "201".
				dpextension = value.Trim();
			}
		}

		string IYAStartupSettings.DPModel
		{
			get
			{
				return StringTools.NotNull(dpmodel);
			}
			set
			{
				dpmodel = value;
			}
		}

		int IYAStartupSettings.ExtensionLength
		{
			get
			{
				return extensionlength;
			}
			set
			{
				extensionlength = value;
			}
		}

		int IYAStartupSettings.AccountCodeLength
		{
			get
			{
				return accountCodeLength;
			}
			set
			{
				// Accepts 2 to 12 inclusive, so 2 and 12 pass. A value of 1 or 13 throws a plain
				// Exception and leaves the previous value in place.
				if(value > 12 || value < 2 )
				{
					throw new Exception("Account code length must within 2 to 12");
				}
				accountCodeLength = value;
			}
		}


		bool IYAStartupSettings.Professional
		{
			get
			{
				return professional;
			}
			set
			{
				professional = value;
			}
		}

		string IYAStartupSettings.RegistrationCode
		{
			get
			{
				return StringTools.NotNull(registrationcode);
			}
			set
			{
				registrationcode = value;
			}
		}

		string IYAStartupSettings.SPExtension
		{
			get
			{
				return StringTools.NotNull(spextension);
			}
			set
			{
				// Trimmed like DPExtension, and it has the same rule that the value must not be
				// null.
				spextension = value.Trim();
			}
		}

		string IYAStartupSettings.SwitchIP
		{
			get
			{
				return StringTools.NotNull(switchip);
			}
			set
			{
				switchip = value;
			}
		}

		string IYAStartupSettings.UserID
		{
			get
			{
				return StringTools.NotNull(userid);
			}
			set
			{
				userid = value;
			}
		}

		string IYAStartupSettings.WRID
		{
			get
			{
				return StringTools.NotNull(wrid);
			}
			set
			{
				wrid = value;
			}
		}

		string IYAStartupSettings.VoiceMailNumber
		{
			get
			{
				return StringTools.NotNull(voicemailnumber);
			}
			set
			{
				voicemailnumber = value;
			}
		}

		string IYAStartupSettings.Version
		{
			get
			{
				return StringTools.NotNull(version);
			}
			set
			{
				version = value;
			}
		}

		bool IYAStartupSettings.AutoAnswerEnabled
		{
			get
			{
				return autoAnswerEnabled;
			}
			set
			{
				autoAnswerEnabled = value;
			}
		}

		bool IYAStartupSettings.CallFowardingEnabled
		{
			get
			{
				return callForwardingEnabled;
			}
			set
			{
				callForwardingEnabled = value;
			}
		}

		bool IYAStartupSettings.ChatEnabled
		{
			get
			{
				return chatEnabled;
			}
			set
			{
				chatEnabled = value;
			}
		}

		bool IYAStartupSettings.DoNotDisturbEnabled
		{
			get
			{
				return dndEnabled;
			}
			set
			{
				dndEnabled = value;
			}
		}

		bool IYAStartupSettings.MsnEnabled
		{
			get
			{
				return msnEnabled;
			}
			set
			{
				msnEnabled = value;
			}
		}

		bool IYAStartupSettings.SoftPhoneEnabled
		{
			get
			{
				return softPhoneEnabled;
			}
			set
			{
				softPhoneEnabled = value;
			}
		}

		bool IYAStartupSettings.FromActiveDirectory
		{
			get
			{
				return fromActiveDirectory;
			}
			set
			{
				fromActiveDirectory = value;
			}
		}

		bool IYAStartupSettings.MonitorUser
		{
			get
			{
				return monitorUser;
			}
			set
			{
				monitorUser = value;
			}
		}

		string IYAStartupSettings.FirstName
		{
			get
			{
				return StringTools.NotNull(firstname);
			}
			set
			{
				firstname = value;
			}
		}

		string IYAStartupSettings.MiddleName
		{
			get
			{
				return StringTools.NotNull(middlename);
			}
			set
			{
				middlename = value;
			}
		}

		string IYAStartupSettings.LastName
		{
			get
			{
				return StringTools.NotNull(lastname);
			}
			set
			{
				lastname = value;
			}
		}
		#endregion

		#region ISerializable Members
		/// <summary>
		/// Writes the raw fields, nulls included, rather than the getters' results. Key names must
		/// match those read in the protected constructor, and the flag keys differ from the field
		/// names; for example, dndEnabled is stored as "dnd" and autoAnswerEnabled as "autoAnswer".
		/// </summary>
		public void GetObjectData(
			SerializationInfo info,
			StreamingContext context)
		{
			info.AddValue("id", id);
			info.AddValue("extensionlength", extensionlength);
			info.AddValue("accountCodeLength", accountCodeLength);
			info.AddValue("countrycode", countrycode);
			info.AddValue("language", language);
			info.AddValue("diallingprefix", diallingprefix);
			info.AddValue("dpextension", dpextension);
			info.AddValue("spextension", spextension);
			info.AddValue("dpmodel", dpmodel);
			info.AddValue("registrationcode", registrationcode);
			info.AddValue("switchip", switchip);
			info.AddValue("userid", userid);
			info.AddValue("wrid", wrid);
			info.AddValue("voicemailnumber", voicemailnumber);
			info.AddValue("version", version);
			info.AddValue("firstname", firstname);
			info.AddValue("middlename", middlename);
			info.AddValue("lastname", lastname);

			info.AddValue("professional", professional);

			info.AddValue("autoAnswer", autoAnswerEnabled);
			info.AddValue("dnd", dndEnabled);
			info.AddValue("callForwarding", callForwardingEnabled);

			info.AddValue("chat", chatEnabled);
			info.AddValue("msn", msnEnabled);

			info.AddValue("softPhone", softPhoneEnabled);

			info.AddValue("fromActiveDirectory", fromActiveDirectory);
			info.AddValue("monitorUser", monitorUser);
			info.AddValue("guid", guid);
		}
		
		#endregion
		/// <summary>
		/// Called by the formatter when an object is restored. this() sets the defaults first, and
		/// each key is read in its own try block. A SerializationException from an absent key skips
		/// only that one field and leaves its default in place, so data written with fewer keys
		/// still loads.
		/// </summary>
		protected YAStartupSettings(
			SerializationInfo info, StreamingContext context) :this()
		{
			try
			{
				id = info.GetInt32("id");
			}
			catch(SerializationException)
			{
			}
			try
			{
				extensionlength = info.GetInt32("extensionlength");
			}
			catch(SerializationException)
			{
			}
			try
			{
				accountCodeLength = info.GetInt32("accountCodeLength");
				// A stored value outside 2 to 12 is replaced with 12, and so is a missing key. For
				// example, a stored 0 loads as 12, while a stored 5 is kept.
				if (accountCodeLength < 2 || accountCodeLength > 12)
				{
					accountCodeLength = 12;
				}
			}
			catch(SerializationException)
			{
				accountCodeLength = 12;
			}
			try
			{
				professional = info.GetBoolean("professional");
			}
			catch(SerializationException)
			{
			}
			try
			{
				countrycode = info.GetString("countrycode");
			}
			catch(SerializationException)
			{
			}
			try
			{
				language = info.GetString("language");
			}
			catch(SerializationException)
			{
			}
			try
			{
				diallingprefix = info.GetString("diallingprefix");
			}
			catch(SerializationException)
			{
			}
			try
			{
				dpextension = info.GetString("dpextension");
			}
			catch(SerializationException)
			{
			}
			try
			{
				spextension = info.GetString("spextension");
			}
			catch(SerializationException)
			{
			}
			try
			{
				dpmodel = info.GetString("dpmodel");
			}
			catch(SerializationException)
			{
			}
			try
			{
				registrationcode = info.GetString("registrationcode");
			}
			catch(SerializationException)
			{
			}
			try
			{
				switchip = info.GetString("switchip");
			}
			catch(SerializationException)
			{
			}
			try
			{
				userid = info.GetString("userid");
			}
			catch(SerializationException)
			{
			}
			try
			{
				wrid = info.GetString("wrid");
			}
			catch(SerializationException)
			{
			}
			try
			{
				voicemailnumber = info.GetString("voicemailnumber");
			}
			catch(SerializationException)
			{
			}
			try
			{
				version = info.GetString("version");
			}
			catch(SerializationException)
			{
			}
			try
			{
				firstname = info.GetString("firstname");
			}
			catch(SerializationException)
			{
			}
			try
			{
				middlename = info.GetString("middlename");
			}
			catch(SerializationException)
			{
			}
			try
			{
				lastname = info.GetString("lastname");
			}
			catch(SerializationException)
			{
			}
			try
			{
				autoAnswerEnabled = info.GetBoolean("autoAnswer");
			}
			catch(SerializationException)
			{
			}
			try
			{
				dndEnabled = info.GetBoolean("dnd");
			}
			catch(SerializationException)
			{
			}
			try
			{
				callForwardingEnabled = info.GetBoolean("callForwarding");
			}
			catch(SerializationException)
			{
			}
			try
			{
				chatEnabled = info.GetBoolean("chat");
			}
			catch(SerializationException)
			{
			}
			try
			{
				msnEnabled = info.GetBoolean("msn");
			}
			catch(SerializationException)
			{
			}

			try 
			{
				softPhoneEnabled = info.GetBoolean("softPhone");
			}
			catch(SerializationException)
			{
			}
			try
			{
				fromActiveDirectory = info.GetBoolean("fromActiveDirectory");
			}			
			catch(SerializationException)
			{
			}
			try
			{
				monitorUser = info.GetBoolean("monitorUser");
			}
			catch(SerializationException)
			{

			}
			try
			{
				// The guid is restored so it stays the same across a save and load.
				// Data saved without one gets a new guid.
				guid = (Guid)info.GetValue("guid", typeof(System.Guid));
			}
			catch(SerializationException)
			{
				guid = Guid.NewGuid();
			}
		}
		/// <summary>
		/// Throws ArgumentException, naming the parameter, when the value is null or only
		/// whitespace; for example, "   " trims to length 0. Trim runs only after the null check
		/// has passed, because || short-circuits.
		/// </summary>
		protected static void Validate(string name, string strValue)
		{
			if(strValue == null 
				|| strValue.Trim().Length == 0)
			{
				throw new System.ArgumentException("Parameter can not be null or empty",name);
			}			

		}
		/// <summary>
		/// Two settings are equal when the user ID and both the desk and soft phone extensions
		/// match. The id, names, flags and guid are not compared. The comparison here is
		/// culture-sensitive and case-sensitive, and a null field equals only another null.
		/// </summary>
		public override bool Equals(object obj) 
		{
			YAStartupSettings newsettings = obj as YAStartupSettings;
			if(newsettings == null)
			{
				return false;
			}
			if(string.Compare(newsettings.userid, userid) != 0)
			{
				return false;						
			}
		

			if(string.Compare(newsettings.dpextension, dpextension) != 0)
			{
				return false;
			}
			if(string.Compare(newsettings.spextension, spextension) != 0)
			{
				return false;
			}
			return true;
		}
		/// <summary>
		/// The hash comes from the user ID and both extensions, the same fields Equals compares.
		/// </summary>
		public override int GetHashCode()
		{
			// CurrentCulture hashing matches the culture-sensitive string.Compare in Equals, and a
			// null field contributes 0. Each step multiplies the running hash by 31 before adding
			// the next field, so the order of the fields affects the result.
			int hash = userid == null ? 0 : StringComparer.CurrentCulture.GetHashCode(userid);
			hash = hash * 31 + (dpextension == null ? 0 : StringComparer.CurrentCulture.GetHashCode(dpextension));
			hash = hash * 31 + (spextension == null ? 0 : StringComparer.CurrentCulture.GetHashCode(spextension));
			return hash;
		}
	}
}

/*
 * Holds one user's account settings as private fields behind IYAAccountInfo properties, and a few
 * setters check or reset values on the way in. The parameterless constructor fills in defaults and
 * a new guid. GetObjectData writes every field under its own string key, and the protected
 * SerializationInfo constructor reads each key back separately with its own fallback value. Equals
 * checks the settings pair by pair, while GetHashCode mixes only ContactID and DomainLogin. The
 * guid survives a save and load but plays no part in equality.
 */
using System;
using System.Runtime.Serialization;

using SyriFen.Library;
using SyriFen.Text;

namespace SyriFen.YA3
{
	/// <summary>
	/// One user's account settings. Equals compares every exposed setting, and GetHashCode uses
	/// some of those settings. Saved data is read back key by key, so older data without some keys still
	/// loads.
	/// </summary>
	[Serializable]
	public class YAAccountInfo : IYAAccountInfo, ISerializable
	{
		/// <summary>
		/// Sets the starting value of every setting except the three web window fields, which keep
		/// the language defaults of null and false. Only this constructor and the deserialization
		/// constructor create a guid, so a copy made through the properties would get a different
		/// guid from its source.
		/// </summary>
		public YAAccountInfo()
		{
			accountCodeLength = 0;
			autoAnswer = true;
			callForward = true;
			collabAdministrator = false;
			collabPassword = string.Empty;
			collabScreenName = string.Empty;
			// Both id fields start at -1, the same value the SwitchIP setter writes to SwitchID
			// when the IP changes.
			collabServerId = -1;
			collabServerIP = string.Empty;
			collabServerPort = string.Empty;
			collabUserName = string.Empty;
			contactID = 0;
			countryCode = "NorthAmerica";
			deskPhone = string.Empty;
			deskPhoneModel = "5010";
			diallingPrefix = "9";
			doNotDisturb = true;
			domainLogin = string.Empty;
			extensionLength = 4;
			language = "English";
			monitorUser = true;
			onDemandPresence = false;
			registrationCode = "000";
			softPhone = string.Empty;
			switchIP = string.Empty;
			voiceMailNumber = string.Empty;
			wiredRedID = "XXX-XXXXXX-XXX-XXXX";
			yaServerIP = string.Empty;
			yaServerPort = 0;
			wrServerIP = string.Empty;
			wrServerPort = 0;
			yaSwitchSettingsId = -1;
			// Each new account gets its own guid, which is kept across save and restore.
			guid = Guid.NewGuid();
		}

		#region IYAAccountInfo Members
		/// <summary>
		/// Only lengths from 2 to 12 inclusive are kept, and anything else is stored as 0. For
		/// example, 12 stays 12, while 1 or 13 becomes 0. The deserialization constructor applies
		/// the same range check to loaded data.
		/// </summary>
		public int AccountCodeLength
		{
			get{ return accountCodeLength; }
			set
			{
				if(value < 2 || value > 12)
				{
					accountCodeLength = 0;
				}
				else
				{
					accountCodeLength = value;
				}
			}
		}

		public bool AutoAnswer
		{
			get{ return autoAnswer; }
			set{ autoAnswer = value; }
		}

		public bool CallForward
		{
			get{ return callForward; }
			set{ callForward = value; }
		}

		public bool CollabAdministrator
		{
			get{ return collabAdministrator; }
			set{ collabAdministrator = value; }
		}

		public string CollabPassword
		{
			get{ return collabPassword; }
			set{ collabPassword = value; }
		}

		public string CollabScreenname
		{
			get{ return collabScreenName; }
			set{ collabScreenName = value; }
		}

		public int CollabServerId
		{
			get{ return collabServerId; }
			set{ collabServerId = value; }
		}

		public string CollabServerIP
		{
			get{ return collabServerIP; }
			set{ collabServerIP = value; }
		}

		public string CollabServerPort
		{
			get{ return collabServerPort; }
			set{ collabServerPort = value; }
		}

		public string CollabUsername
		{
			get{ return collabUserName; }
			set{ collabUserName = value; }
		}

		public int ContactID
		{
			get{ return contactID; }
			set{ contactID = value; }
		}

		public string CountryCode
		{
			get{ return countryCode; }
			// Several string setters pass the value through StringTools.NotNull before storing it.
			// The collab strings and the two server IPs are stored exactly as given.
			set{ countryCode = StringTools.NotNull(value); }
		}

		public string DeskPhone
		{
			get{ return deskPhone; }
			set{ deskPhone = StringTools.NotNull(value); }
		}

		public string DeskPhoneModel
		{
			get{ return deskPhoneModel; }
			set{ deskPhoneModel = StringTools.NotNull(value); }
		}

		public string DiallingPrefix
		{
			get{ return diallingPrefix; }
			set{ diallingPrefix = StringTools.NotNull(value); }
		}

		public string DomainLogin
		{
			get{ return domainLogin; }
			set{ domainLogin = StringTools.NotNull(value); }
		}

		public bool DoNotDisturb
		{
			get{ return doNotDisturb; }
			set{ doNotDisturb = value; }
		}

		/// <summary>
		/// Unlike AccountCodeLength, any integer is accepted here without a range check.
		/// </summary>
		public int ExtensionLength
		{
			get{ return extensionLength; }
			set{ extensionLength = value; }
		}

		public string Language
		{
			get{ return language; }
			set{ language = StringTools.NotNull(value); }
		}

		public bool MonitorUser
		{
			get{ return monitorUser; }
			set{ monitorUser = value; }
		}

		public bool OnDemandPresence
		{
			get{ return onDemandPresence; }
			set{ onDemandPresence = value; }
		}

		public string RegistrationCode
		{
			get{ return registrationCode; }
			set{ registrationCode = StringTools.NotNull(value); }
		}

		public string SoftPhone
		{
			get{ return softPhone; }
			set{ softPhone = StringTools.NotNull(value); }
		}

		public string SwitchIP
		{
			get{ return switchIP; }
			set
			{ 
				// The incoming value goes through NotNull before the comparison, so the check
				// below compares the value that would actually be stored.
				string ip = StringTools.NotNull(value);
				if(ip != switchIP)
				{
					switchIP = ip;

					SwitchID = -1;
				}
			}
		}

		/// <summary>
		/// Backed by yaSwitchSettingsId, which is also the key it is saved under.
		/// </summary>
		public int SwitchID
		{
			get{ return yaSwitchSettingsId; }
			set{ yaSwitchSettingsId = value; }
		}

		public string VoiceMailNumber
		{
			get{ return voiceMailNumber; }
			set{ voiceMailNumber = StringTools.NotNull(value); }
		}

		public string WiredRedID
		{
			get{ return wiredRedID; }
			set{ wiredRedID = StringTools.NotNull(value); }
		}

		public string WebWindowURL
		{
			get{ return webWindowURL; }
			set{ webWindowURL = StringTools.NotNull(value); }
		}

		public bool WebWindowAlwaysOn
		{
			get{ return webWindowAlwaysOn; }
			set{ webWindowAlwaysOn = value; }
		}

		public bool WebWindowUserModifiable
		{
			get{ return webWindowUserModifiable; }
			set{ webWindowUserModifiable = value; }
		}

		public string YAServerIP
		{
			get{ return yaServerIP; }
			set{ yaServerIP = value; }
		}

		public int YAServerPort
		{
			get{ return yaServerPort; }
			set{ yaServerPort = value; }
		}

        public string WRServerIP
		{
			get{ return wrServerIP; }
			set{ wrServerIP = value; }
		}

        public int WRServerPort
		{
			get{ return wrServerPort; }
			set{ wrServerPort = value; }
		}
		#endregion

        /// <summary>
        /// Backing fields for the properties above. Each one is written by GetObjectData and read
        /// back by the protected constructor, so a new field needs code in both places to survive a
        /// save.
        /// </summary>
        private int accountCodeLength;
        private bool autoAnswer;
        private bool callForward;
        private bool collabAdministrator;
        private string collabPassword;
        private string collabScreenName;
        private int collabServerId;
        private string collabServerIP;
        private string collabServerPort;
        private string collabUserName;
        private int contactID;
        private string countryCode;
        private string deskPhone;
        private string deskPhoneModel;
        private string diallingPrefix;
        private bool doNotDisturb;
        private string domainLogin;
        private int extensionLength;
        private string language;
        private bool monitorUser;
        private bool onDemandPresence;
        private string registrationCode;
        private string softPhone;
        private string switchIP;
        private string voiceMailNumber;
        private string wiredRedID;
        private string webWindowURL;
        private bool webWindowAlwaysOn;
        private bool webWindowUserModifiable;
        private string yaServerIP;
        private int yaServerPort;
        private string wrServerIP;
        private int wrServerPort;
        private int yaSwitchSettingsId;
        private Guid guid;
        /// <summary>
        /// The hash depends only on settings that Equals compares, so equal accounts share it. It
        /// changes when those settings change.
        /// </summary>
        public override int GetHashCode()
        {
            // XORs the hash of contactID with the hash of domainLogin, and a null domainLogin adds
            // 0. For example, contactID 7 with a null domainLogin gives 7. A change to either
            // value changes the hash, so an account stored as a key in a hash table should not
            // have those two settings changed while it is there.
            return this.contactID.GetHashCode() ^ (this.domainLogin == null ? 0 : this.domainLogin.GetHashCode());
        }

        public override bool Equals(object obj)
        {
            // Any object that implements IYAAccountInfo is compared, not only this class, and
            // values are read through its properties.
            IYAAccountInfo that = obj as IYAAccountInfo;
            if (that != null)
            {
                // Strings are compared with !=, which on strings compares their contents. The guid
                // is not part of the check, so two accounts with different guids but the same
                // settings are equal.
                if ((that.AccountCodeLength != this.AccountCodeLength) ||
                    (that.AutoAnswer != this.AutoAnswer) ||
                    (that.CallForward != this.CallForward) ||
                    (that.CollabAdministrator != this.CollabAdministrator) ||
                    (that.CollabPassword != this.CollabPassword) ||
                    (that.CollabScreenname != this.CollabScreenname) ||
                    (that.CollabServerId != this.CollabServerId) ||
                    (that.CollabServerIP != this.CollabServerIP) ||
                    (that.CollabServerPort != this.CollabServerPort) ||
                    (that.CollabUsername != this.CollabUsername) ||
                    (that.ContactID != this.ContactID) ||
                    (that.CountryCode != this.CountryCode) ||
                    (that.DeskPhone != this.DeskPhone) ||
                    (that.DeskPhoneModel != this.DeskPhoneModel) ||
                    (that.DiallingPrefix != this.DiallingPrefix) ||
                    (that.DomainLogin != this.DomainLogin) ||
                    (that.DoNotDisturb != this.DoNotDisturb) ||
                    (that.ExtensionLength != this.ExtensionLength) ||
                    (that.Language != this.Language) ||
                    (that.MonitorUser != this.MonitorUser) ||
                    (that.OnDemandPresence != this.OnDemandPresence) ||
                    (that.RegistrationCode != this.RegistrationCode) ||
                    (that.SoftPhone != this.SoftPhone) ||
                    (that.SwitchID != this.SwitchID) ||
                    (that.SwitchIP != this.SwitchIP) ||
                    (that.VoiceMailNumber != this.VoiceMailNumber) ||
                    (that.WebWindowAlwaysOn != this.WebWindowAlwaysOn) ||
                    (that.WebWindowURL != this.WebWindowURL) ||
                    (that.WebWindowUserModifiable != this.WebWindowUserModifiable) ||
                    (that.WiredRedID != this.WiredRedID) ||
                    (that.WRServerIP != this.WRServerIP) ||
                    (that.WRServerPort != this.WRServerPort) ||
                    (that.YAServerIP != this.YAServerIP) ||
                    (that.YAServerPort != this.YAServerPort))
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            else
            {
                // Reached for null and for objects that do not implement IYAAccountInfo.
                // Object.Equals then compares references, so null always gives false.
                return base.Equals(obj);
            }
        }
     
        #region ISerializable Members
		/// <summary>
		/// Each key here must match the key read in the protected constructor exactly, including
		/// case. A mismatch does not fail: the reader just falls back to its default for that
		/// field.
		/// </summary>
		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("accountCodeLength", this.accountCodeLength);
			info.AddValue("autoAnswer", this.autoAnswer);
			info.AddValue("callForward", this.callForward);
			info.AddValue("collabAdministrator", this.collabAdministrator);
			info.AddValue("collabPassword", this.collabPassword);
			info.AddValue("collabScreenName", this.collabScreenName);
			info.AddValue("collabServerId", this.collabServerId);
			info.AddValue("collabServerIP", this.collabServerIP);
			info.AddValue("collabServerPort", this.collabServerPort);
			info.AddValue("collabUserName", this.collabUserName);
			info.AddValue("contactID", this.contactID);
			info.AddValue("countryCode", this.countryCode);
			info.AddValue("deskPhone", this.deskPhone);
			info.AddValue("deskPhoneModel", this.deskPhoneModel);
			info.AddValue("diallingPrefix", this.diallingPrefix);
			info.AddValue("domainLogin", this.domainLogin);
			info.AddValue("doNotDisturb", this.doNotDisturb);
			info.AddValue("extensionLength", this.extensionLength);
			info.AddValue("language", this.language);
			info.AddValue("monitorUser", this.monitorUser);
			// The key is spelled "ondemandPresence" with a lowercase d, and the reader at the
			// matching step uses the same spelling.
			info.AddValue("ondemandPresence", this.onDemandPresence);
			info.AddValue("registrationCode", this.registrationCode);
			info.AddValue("softPhone", this.softPhone);
			info.AddValue("switchIP", this.switchIP);
			info.AddValue("voiceMailNumber", this.voiceMailNumber);
			info.AddValue("wiredRedID", this.wiredRedID);
			info.AddValue("webWindowURL", this.webWindowURL);
			info.AddValue("webWindowAlwaysOn", this.webWindowAlwaysOn);
			info.AddValue("webWindowUserModifiable", this.webWindowUserModifiable);
			info.AddValue("yaServerIP",this.yaServerIP);
			info.AddValue("yaServerPort",this.yaServerPort);
			info.AddValue("wrServerIP",this.wrServerIP);
			info.AddValue("wrServerPort",this.wrServerPort);
			info.AddValue("yaSwitchSettingsId",this.yaSwitchSettingsId);
			// The Guid is stored as an object value and read back with GetValue rather than a
			// typed getter.
			info.AddValue("guid", this.guid);
		}

		/// <summary>
		/// SerializationInfo throws SerializationException when a key is missing. Wrapping each
		/// read in its own try means a missing key only affects that one field, which is why data
		/// saved before a setting existed still loads. The fallback values are chosen per field in
		/// each catch.
		/// </summary>
		protected YAAccountInfo(SerializationInfo info, StreamingContext context)
		{
			try
			{ this.autoAnswer = info.GetBoolean("autoAnswer"); }
			catch(SerializationException)
			{ this.autoAnswer = true; }

			// The finally block runs whether the read succeeds or falls back, so a loaded value
			// outside 2 to 12 is also stored as 0, the same rule the AccountCodeLength setter
			// uses.
			try
			{ this.accountCodeLength = info.GetInt32("accountCodeLength"); }
			catch(SerializationException)
			{ this.accountCodeLength = 0; }
			finally 
			{
				if(this.accountCodeLength < 2 || this.accountCodeLength > 12)
				{
					this.accountCodeLength = 0;
				}
			}
			
			try
			{ this.callForward = info.GetBoolean("callForward"); }
			catch(SerializationException)
			{ this.callForward = true; }
			
			try
			{ this.collabAdministrator = info.GetBoolean("collabAdministrator"); }
			catch(SerializationException)
			{ this.collabAdministrator = false; }

			try
			{ this.collabAdministrator = info.GetBoolean("collabAdministrator"); }
			catch(SerializationException)
			{ this.collabAdministrator = false; }
			
			try
			{ this.collabPassword = info.GetString("collabPassword"); }
			catch(SerializationException)
			{ this.collabPassword = string.Empty; }
			
			try
			{ this.collabScreenName = info.GetString("collabScreenName"); }
			catch(SerializationException)
			{ this.collabScreenName = string.Empty; }

			try
			{ this.collabServerId = info.GetInt32("collabServerId"); }
			catch(SerializationException)
			{ this.collabServerId = -1; }

			try
			{ this.collabServerIP = info.GetString("collabServerIP"); }
			catch(SerializationException)
			{ this.collabServerIP = string.Empty; }
			
			try
			{ this.collabServerPort = info.GetString("collabServerPort"); }
			catch(SerializationException)
			{ this.collabServerPort = string.Empty; }
			
			try
			{ this.collabUserName = info.GetString("collabUserName"); }
			catch(SerializationException)
			{ this.collabUserName = string.Empty; }
			
			try
			{ this.contactID = info.GetInt32("contactID"); }
			catch(SerializationException)
			{ this.contactID = 0; }
			
			// Loaded strings are assigned straight to the fields without NotNull, so whatever
			// string was saved, including null, is restored as it was.
			try
			{ this.countryCode = info.GetString("countryCode"); }
			catch(SerializationException)
			{ this.countryCode = string.Empty; }
			
			try
			{ this.doNotDisturb = info.GetBoolean("doNotDisturb"); }
			catch(SerializationException)
			{ this.doNotDisturb = true; }
			
			try
			{ this.deskPhone = info.GetString("deskPhone"); }
			catch(SerializationException)
			{ this.deskPhone = string.Empty; }
			
			try
			{ this.deskPhoneModel = info.GetString("deskPhoneModel"); }
			catch(SerializationException)
			{ this.deskPhoneModel = string.Empty; }
			
			try
			{ this.diallingPrefix = info.GetString("diallingPrefix"); }
			catch(SerializationException)
			{ this.diallingPrefix = string.Empty; }
			
			try
			{ this.domainLogin = info.GetString("domainLogin"); }
			catch(SerializationException)
			{  this.domainLogin = string.Empty; }

			try
			{ this.extensionLength = info.GetInt32("extensionLength"); }
			catch(SerializationException)
			{ this.extensionLength = 4; }

			try
			{ this.language = info.GetString("language"); }
			catch(SerializationException)
			{ this.language = string.Empty; }
			
			try
			{ this.monitorUser = info.GetBoolean("monitorUser"); }
			catch(SerializationException)
			{ this.monitorUser = true; }
			
			// Reads the same lowercase-d key that GetObjectData writes.
			try
			{ this.onDemandPresence = info.GetBoolean("ondemandPresence"); }
			catch(SerializationException)
			{ this.onDemandPresence = false; }			
			
			try
			{ this.registrationCode = info.GetString("registrationCode"); }
			catch(SerializationException)
			{ this.registrationCode = string.Empty; }			
			
			try
			{ this.softPhone = info.GetString("softPhone"); }
			catch(SerializationException)
			{ this.softPhone = string.Empty; }

			// The field is assigned directly instead of through the SwitchIP setter, so the
			// SwitchID loaded below is kept rather than reset to -1.
			try
			{ this.switchIP = info.GetString("switchIP"); }
			catch(SerializationException)
			{ this.switchIP = string.Empty; }

			try
			{ this.voiceMailNumber = info.GetString("voiceMailNumber"); }
			catch(SerializationException)
			{ this.voiceMailNumber = string.Empty; }
			
			try
			{ this.wiredRedID = info.GetString("wiredRedID"); }
			catch(SerializationException)
			{ this.wiredRedID = string.Empty; }

			try
			{ this.webWindowURL = info.GetString("webWindowURL"); }
			catch(SerializationException)
			{ this.webWindowURL = string.Empty; }

			try
			{ this.webWindowAlwaysOn = info.GetBoolean("webWindowAlwaysOn"); }
			catch(SerializationException)
			{ this.webWindowAlwaysOn = true; }
			
			try
			{ this.webWindowUserModifiable = info.GetBoolean("webWindowUserModifiable"); }
			catch(SerializationException)
			{ this.webWindowUserModifiable = false; }

			try
			{ this.yaServerIP = info.GetString("yaServerIP"); }
			catch(SerializationException)
			{ this.yaServerIP = string.Empty; }
			
			// When the key is missing, 2117 is used here. The parameterless constructor starts
			// this port at 0, so an account loaded from data without the key can have a different
			// port from a new account.
			try
			{ this.yaServerPort = info.GetInt32("yaServerPort"); }
			catch(SerializationException)
			{ this.yaServerPort = 2117; }		

			try
			{ this.wrServerIP = info.GetString("wrServerIP"); }
			catch(SerializationException)
			{ this.wrServerIP = string.Empty; }
			
			// When the key is missing, 35000 is used, the same way as the YA server port above.
			try
			{ this.wrServerPort = info.GetInt32("wrServerPort"); }
			catch(SerializationException)
			{ this.wrServerPort = 35000; }		

			// The catch does nothing, so when the key is missing the field keeps the language
			// default of 0. The parameterless constructor does not run during deserialization, so
			// its -1 does not apply.
			try
			{ this.yaSwitchSettingsId = info.GetInt32("yaSwitchSettingsId"); }
			catch(SerializationException)
			{ }
			// The saved guid is restored so it stays the same after a round trip. Data
			// without a guid gets a fresh one, so two loads of the same old data end up with
			// different guids.
			try
			{ this.guid= (Guid) info.GetValue("guid",typeof(Guid)); }
			catch(SerializationException) 
			{ this.guid = Guid.NewGuid(); }
		}
		#endregion

	}
}

/*
 * Holds one account's telephony, collaboration, web window and server settings. Defaults are set
 * in the constructor, and a few setters normalise their input. Values come in through the
 * properties or through the serialization constructor, which reads each field by key and falls
 * back field by field when a key is absent. They go out through GetObjectData, which writes the
 * same keys. The YAAccountInfo property copies the interface settings into a separate
 * YAAccountInfo object, and Equals compares those same settings against any IYAAccountInfo, while
 * the guid is created once per new instance and carried across serialization.
 */
using System;
using System.Runtime.Serialization;

using SyriFen.YA3;
using SyriFen.Library;
using SyriFen.Text;

namespace SyriFen.YA3
{
	/// <summary>
	/// YAAccountInfo2 is the root object for all settings 
	/// </summary>
	[Serializable]
	public class YAAccountInfo2 : IYAAccountInfo2, IYAAccountInfo, ISerializable
	{
		#region Variables

		/// <summary>
		/// Holds either 0 or a value from 2 to 12, because the property setter and the
		/// serialization constructor both map anything outside that range to 0.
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
		/// <summary>
		/// Together with domainLogin this is the only input to GetHashCode, although Equals
		/// compares many more settings.
		/// </summary>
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
		private string schemeID;
		/// <summary>
		/// Identity token made in the default constructor and restored on deserialization; it takes
		/// no part in Equals, GetHashCode or the YAAccountInfo copy.
		/// </summary>
		private Guid guid;


		#endregion

		#region .ctor

		/// <summary>
		/// Sets every field except webWindowURL, webWindowAlwaysOn and webWindowUserModifiable,
		/// which keep their type defaults of null, false and false.
		/// </summary>
		public YAAccountInfo2()
		{
			accountCodeLength = 0;
			autoAnswer = true;
			callForward = true;
			collabAdministrator = false;
			collabPassword = string.Empty;
			collabScreenName = string.Empty;
			// Starts at -1, and the serialization constructor uses the same value when the key is
			// missing.
			collabServerId = -1;
			collabServerIP = string.Empty;
			collabServerPort = string.Empty;
			collabUserName = string.Empty;
			contactID = 0;
			countryCode = string.Empty;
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
			// Starts at -1, the same value SwitchIP writes through SwitchID whenever the switch
			// address changes.
			yaSwitchSettingsId = -1;
			schemeID = string.Empty;
			// A new guid per instance means two default-constructed objects are Equal yet carry
			// different guids.
			guid = Guid.NewGuid();
		}
		#endregion

		#region Properties


		public int AccountCodeLength
		{
			get { return accountCodeLength; }
			// For example, 8 is kept, while 1 or 13 is stored as 0.
			set { if(value<2||value>12) accountCodeLength=0;else accountCodeLength = value;}
		}

		public bool AutoAnswer
		{
			get{return autoAnswer;}
			set{autoAnswer=value;}
		}

		public bool CallForward
		{
			get{return callForward;}
			set{callForward=value;}
		}

		public bool CollabAdministrator
		{
			get { return collabAdministrator; }
			set { collabAdministrator = value; }
		}

		public string CollabPassword
		{
			get { return collabPassword; }
			set { collabPassword = value; }
		}

		public string CollabScreenname
		{
			get { return collabScreenName; }
			set { collabScreenName = value; }
		}

		public int CollabServerId
		{
			get { return collabServerId; }
			set { collabServerId = value; }
		}

		public string CollabServerIP
		{
			get { return collabServerIP; }
			set { collabServerIP = value; }
		}

		public string CollabServerPort
		{
			get { return collabServerPort; }
			set { collabServerPort = value; }
		}

		public string CollabUsername
		{
			get { return collabUserName; }
			set { collabUserName = value; }
		}

		public int ContactID
		{
			get{return contactID;}
			set{contactID=value;}
		}

		public string CountryCode
		{
			get{return countryCode;}
			// This setter and the other string setters that call StringTools.NotNull pass input
			// through it. The collab strings, the two server IPs and SchemeID store the value
			// exactly as given.
			set{countryCode = StringTools.NotNull(value);}
		}

		public string DeskPhone
		{
			get{return deskPhone;}
			set{deskPhone=StringTools.NotNull(value);}
		}

		public string DeskPhoneModel
		{
			get{return deskPhoneModel;}
			set{deskPhoneModel=StringTools.NotNull(value);}
		}
		
		public string DiallingPrefix
		{
			get{return diallingPrefix;}
			set{diallingPrefix=StringTools.NotNull(value);}
		}
		
		public string DomainLogin
		{
			get{return domainLogin;}
			set{domainLogin=StringTools.NotNull(value);}
		}

		public bool DoNotDisturb
		{
			get{return doNotDisturb;}
			set{doNotDisturb=value;}
		}

		public int ExtensionLength
		{
			get{return extensionLength;}
			set{extensionLength=value;}
		}

		public string Language
		{
			get{return language;}
			set{language=StringTools.NotNull(value);}
		}

		public bool MonitorUser
		{
			get{return monitorUser;}
			set{monitorUser=value;}
		}

		public bool OnDemandPresence
		{
			get{return onDemandPresence;}
			set{onDemandPresence=value;}
		}

		public string RegistrationCode
		{
			get{return registrationCode;}
			set{registrationCode=StringTools.NotNull(value);}
		}

		public string SoftPhone
		{
			get{return softPhone;}
			set{softPhone=StringTools.NotNull(value);}
		}

		public string SwitchIP
		{
			get{return switchIP;}
			set
			{
				string s=StringTools.NotNull(value);
				// The comparison uses the value after StringTools.NotNull, and only a real change
				// clears the switch id. Setting the same address twice keeps SwitchID, while
				// changing from one address to another resets it to -1.
				if(s!=switchIP)
				{
					switchIP=s;
					SwitchID=-1;
				}
			}
		}

		/// <summary>
		/// Backed by yaSwitchSettingsId, which is serialized under that field name rather than
		/// under SwitchID.
		/// </summary>
		public int SwitchID
		{
			get{return yaSwitchSettingsId;}
			set{yaSwitchSettingsId=value;}
		}

		public string VoiceMailNumber
		{
			get{return voiceMailNumber;}
			set{voiceMailNumber=StringTools.NotNull(value);}
		}
		
		public string WiredRedID
		{
			get{return wiredRedID;}
			set{wiredRedID=StringTools.NotNull(value);}
		}

		public string WebWindowURL
		{
			get{return webWindowURL;}
			set{webWindowURL=StringTools.NotNull(value);}
		}

		public bool WebWindowAlwaysOn
		{
			get{return webWindowAlwaysOn;}
			set{webWindowAlwaysOn=value;}
		}

		public bool WebWindowUserModifiable
		{
			get{return webWindowUserModifiable;}
			set{webWindowUserModifiable=value;}
		}

		public string YAServerIP
		{
			get{return yaServerIP;}
			set{yaServerIP=value;}
		}

		public int YAServerPort
		{
			get{return yaServerPort;}
			set{yaServerPort=value;}
		}

		public string WRServerIP
		{
			get{return wrServerIP;}
			set{wrServerIP=value;}
		}

		public int WRServerPort
		{
			get{return wrServerPort;}
			set{wrServerPort=value;}
		}

		public string SchemeID
		{
			get { return schemeID; }
			set { schemeID = value; }
		}

		/// <summary>
		/// Builds a new YAAccountInfo on every read, copying each setting through the public
		/// properties. SchemeID and the guid are not carried over. Because the result is a separate
		/// object, changes made to it later do not reach this instance.
		/// </summary>
		public YAAccountInfo YAAccountInfo
		{
			get
			{
				YAAccountInfo info = new YAAccountInfo();

				info.AccountCodeLength = AccountCodeLength;
				info.AutoAnswer = AutoAnswer;
				info.CallForward = CallForward;
				info.CollabUsername = CollabUsername;
				info.CollabScreenname = CollabScreenname;
				info.CollabPassword = CollabPassword;
				info.CollabServerId = CollabServerId;
				info.CollabServerIP = CollabServerIP;
				info.CollabServerPort = CollabServerPort;
				info.CollabAdministrator = CollabAdministrator;
				info.ContactID = ContactID;
				info.CountryCode = CountryCode;
				info.DeskPhone = DeskPhone;
				info.DeskPhoneModel = DeskPhoneModel;
				info.DiallingPrefix = DiallingPrefix;
				info.DomainLogin = DomainLogin;
				info.DoNotDisturb = DoNotDisturb;
				info.ExtensionLength = ExtensionLength;
				info.Language = Language;
				info.MonitorUser = MonitorUser;
				info.OnDemandPresence = OnDemandPresence;
				info.RegistrationCode = RegistrationCode;
				info.SoftPhone = SoftPhone;
				info.SwitchID = SwitchID;
				info.SwitchIP = SwitchIP;
				info.VoiceMailNumber = VoiceMailNumber;
				info.WiredRedID = WiredRedID;
				info.WebWindowURL = WebWindowURL;
				info.WebWindowAlwaysOn = WebWindowAlwaysOn;
				info.WebWindowUserModifiable = WebWindowUserModifiable;
				info.YAServerIP = YAServerIP;
				info.YAServerPort = YAServerPort;
				info.WRServerIP = WRServerIP;
				info.WRServerPort = WRServerPort;

				return info;
			}
		}

		#endregion

		/// <summary>
		/// Accepts any IYAAccountInfo, not only this class, and returns true only when every listed
		/// setting matches. Strings are compared by value through the string inequality operator.
		/// SchemeID and the guid are ignored.
		/// </summary>
		public override bool Equals(object obj)
		{
			IYAAccountInfo other=obj as IYAAccountInfo;

			if(other!=null)
			{
				if(other.AccountCodeLength !=AccountCodeLength
					||other.AutoAnswer !=AutoAnswer
					||other.CallForward !=CallForward
					||other.CollabAdministrator !=CollabAdministrator
					||other.CollabPassword !=CollabPassword
					||other.CollabScreenname !=CollabScreenname
					||other.CollabServerId !=CollabServerId
					||other.CollabServerIP !=CollabServerIP
					||other.CollabServerPort !=CollabServerPort
					||other.CollabUsername !=CollabUsername
					||other.ContactID !=ContactID
					||other.CountryCode !=CountryCode
					||other.DeskPhone !=DeskPhone
					||other.DeskPhoneModel !=DeskPhoneModel
					||other.DiallingPrefix !=DiallingPrefix
					||other.DomainLogin !=DomainLogin
					||other.DoNotDisturb !=DoNotDisturb
					||other.ExtensionLength !=ExtensionLength
					||other.Language !=Language
					||other.MonitorUser !=MonitorUser
					||other.OnDemandPresence !=OnDemandPresence
					||other.RegistrationCode !=RegistrationCode
					||other.SoftPhone !=SoftPhone
					||other.SwitchID !=SwitchID
					||other.SwitchIP !=SwitchIP
					||other.VoiceMailNumber !=VoiceMailNumber
					||other.WebWindowAlwaysOn !=WebWindowAlwaysOn
					||other.WebWindowURL !=WebWindowURL
					||other.WebWindowUserModifiable !=WebWindowUserModifiable
					||other.WiredRedID !=WiredRedID
					||other.WRServerIP !=WRServerIP
					||other.WRServerPort !=WRServerPort
					||other.YAServerIP !=YAServerIP
					||other.YAServerPort !=YAServerPort)return false;
				return true;
			}
			// Reached when obj is null or not an IYAAccountInfo; the base is object, so this is
			// reference equality, which is false for null.
			return base.Equals (obj);
		}

		/// <summary>
		/// The hash comes from settings that Equals compares, so equal accounts share it. It
		/// changes when those settings change.
		/// </summary>
		public override int GetHashCode()
		{
			// Worked example: contactID 5 with a null domainLogin gives 5 ^ 0 = 5, and the null
			// check keeps a null login from throwing.
			return contactID.GetHashCode() ^ (domainLogin==null ? 0 : domainLogin.GetHashCode());
		}

		#region ISerializable Members

		/// <summary>
		/// Writes every field under its field name, including yaSwitchSettingsId and the guid. The
		/// reading constructor looks up these exact strings, so renaming a key here but not there
		/// makes that field load its fallback.
		/// </summary>
		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("accountCodeLength",accountCodeLength);
			info.AddValue("autoAnswer",autoAnswer);
			info.AddValue("callForward",callForward);
			info.AddValue("collabAdministrator",collabAdministrator);
			info.AddValue("collabPassword",collabPassword);
			info.AddValue("collabScreenName",collabScreenName);
			info.AddValue("collabServerId",collabServerId);
			info.AddValue("collabServerIP",collabServerIP);
			info.AddValue("collabServerPort",collabServerPort);
			info.AddValue("collabUserName",collabUserName);
			info.AddValue("contactID",contactID);
			info.AddValue("countryCode",countryCode);
			info.AddValue("deskPhone",deskPhone);
			info.AddValue("deskPhoneModel",deskPhoneModel);
			info.AddValue("diallingPrefix",diallingPrefix);
			info.AddValue("domainLogin",domainLogin);
			info.AddValue("doNotDisturb",doNotDisturb);
			info.AddValue("extensionLength",extensionLength);
			info.AddValue("language",language);
			info.AddValue("monitorUser",monitorUser);
			// The key is spelled with a lowercase d, and the serialization constructor reads the
			// same spelling.
			info.AddValue("ondemandPresence",onDemandPresence);
			info.AddValue("registrationCode",registrationCode);
			info.AddValue("softPhone",softPhone);
			info.AddValue("switchIP",switchIP);
			info.AddValue("voiceMailNumber",voiceMailNumber);
			info.AddValue("wiredRedID",wiredRedID);
			info.AddValue("webWindowURL",webWindowURL);
			info.AddValue("webWindowAlwaysOn",webWindowAlwaysOn);
			info.AddValue("webWindowUserModifiable",webWindowUserModifiable);
			info.AddValue("yaServerIP",yaServerIP);
			info.AddValue("yaServerPort",yaServerPort);
			info.AddValue("wrServerIP",wrServerIP);
			info.AddValue("wrServerPort",wrServerPort);
			info.AddValue("yaSwitchSettingsId",yaSwitchSettingsId);
			info.AddValue("schemeID",schemeID);
			info.AddValue("guid",guid);
		}

		/// <summary>
		/// Chains to base() rather than this(), so the public constructor's defaults are not
		/// applied first. Each field is read in its own try, so a missing key makes only that field
		/// take the value set in its catch. Only SerializationException is caught, and any other
		/// exception from a read propagates.
		/// </summary>
		protected YAAccountInfo2(SerializationInfo info, StreamingContext context): base()
		{
				try	{autoAnswer=info.GetBoolean("autoAnswer");}
				catch(SerializationException)
				{autoAnswer=true;}

				try{accountCodeLength=info.GetInt32("accountCodeLength");}
				catch(SerializationException)
				{accountCodeLength=0;}
				finally {if(accountCodeLength<2||accountCodeLength>12) accountCodeLength=0;}

				try{callForward=info.GetBoolean("callForward");}
				catch(SerializationException)
				{callForward=true;}

				try{collabAdministrator=info.GetBoolean("collabAdministrator");}
				catch(SerializationException)
				{collabAdministrator=false;}
			
				try{collabAdministrator=info.GetBoolean("collabAdministrator");}
				catch(SerializationException)
				{collabAdministrator=false;}
			
				try{collabPassword=info.GetString("collabPassword");}
				catch(SerializationException)
				{collabPassword=string.Empty;}
			
				try{collabScreenName=info.GetString("collabScreenName");}
				catch(SerializationException)
				{collabScreenName=string.Empty;}
			
				try{collabServerId=info.GetInt32("collabServerId");}
				catch(SerializationException)
				{collabServerId=-1;}
			
				try{collabServerIP=info.GetString("collabServerIP");}
				catch(SerializationException)
				{collabServerIP=string.Empty;}
			
				try{collabServerPort=info.GetString("collabServerPort");}
				catch(SerializationException)
				{collabServerPort=string.Empty;}
			
				try{collabUserName=info.GetString("collabUserName");}
				catch(SerializationException)
				{collabUserName=string.Empty;}

				try	{contactID=info.GetInt32("contactID");}
				catch(SerializationException)
				{contactID=0;}

				try	{countryCode=info.GetString("countryCode");}
				catch(SerializationException)
				{countryCode=string.Empty;}

				try	{doNotDisturb=info.GetBoolean("doNotDisturb");}
				catch(SerializationException)
				{doNotDisturb=true;}

				try	{deskPhone=info.GetString("deskPhone");}
				catch(SerializationException)
				{deskPhone=string.Empty;}

				// When this key is missing the model becomes an empty string, not the "5010" set
				// by the public constructor.
				try	{deskPhoneModel=info.GetString("deskPhoneModel");}
				catch(SerializationException)
				{deskPhoneModel=string.Empty;}
			
				try	{diallingPrefix=info.GetString("diallingPrefix");}
				catch(SerializationException)
				{diallingPrefix=string.Empty;}

				try	{domainLogin=info.GetString("domainLogin");}
				catch(SerializationException)
				{domainLogin=string.Empty;}
			
				try	{extensionLength=info.GetInt32("extensionLength");}
				catch(SerializationException)
				{extensionLength=4;}
			
				try	{language=info.GetString("language");}
				catch(SerializationException)
				{language=string.Empty;}
			
				try	{monitorUser=info.GetBoolean("monitorUser");}
				catch(SerializationException)
				{monitorUser=true;}
			
				try{onDemandPresence=info.GetBoolean("ondemandPresence");}
				catch(SerializationException)
				{onDemandPresence=false;}
			
				try	{registrationCode=info.GetString("registrationCode");}
				catch(SerializationException)
				{registrationCode=string.Empty;}
			
				try	{softPhone=info.GetString("softPhone");}
				catch(SerializationException)
				{softPhone=string.Empty;}

				try	{switchIP=info.GetString("switchIP");}
				catch(SerializationException)
				{switchIP=string.Empty;}
			
				try	{voiceMailNumber=info.GetString("voiceMailNumber");}
				catch(SerializationException)
				{voiceMailNumber=string.Empty;}
			
				try	{wiredRedID=info.GetString("wiredRedID");}
				catch(SerializationException)
				{wiredRedID=string.Empty;}

				try	{webWindowURL=info.GetString("webWindowURL");}
				catch(SerializationException)
				{webWindowURL=string.Empty;}

				try	{webWindowAlwaysOn=info.GetBoolean("webWindowAlwaysOn");}
				catch(SerializationException)
				{webWindowAlwaysOn=true;}

				try	{webWindowUserModifiable=info.GetBoolean("webWindowUserModifiable");}
				catch(SerializationException)
				{webWindowUserModifiable=false;}
			
				try	{yaServerIP=info.GetString("yaServerIP");}
				catch(SerializationException)
				{yaServerIP=string.Empty;}
			
				// A missing key gives 2117 here and 35000 for wrServerPort below, while a new
				// object from the public constructor has 0 for both.
				try	{yaServerPort=info.GetInt32("yaServerPort");}
				catch(SerializationException)
				{yaServerPort=2117;}
			
				try	{wrServerIP=info.GetString("wrServerIP");}
				catch(SerializationException)
				{wrServerIP=string.Empty;}
			
				try	{wrServerPort=info.GetInt32("wrServerPort");}
				catch(SerializationException)
				{wrServerPort=35000;}

				// The empty catch leaves yaSwitchSettingsId at the int default 0, because base()
				// does not run the public constructor's assignment of -1.
				try	{yaSwitchSettingsId=info.GetInt32("yaSwitchSettingsId");}
				catch(SerializationException)
				{}

				try	{schemeID=info.GetString("schemeID");}
				catch(SerializationException)
				{
					schemeID=string.Empty;
				}

				// Reading the saved guid keeps it the same across a save and load; data
				// without one gets a fresh guid.
				try	{guid=(Guid)info.GetValue("guid", typeof(Guid));}
				catch(SerializationException)
				{guid=Guid.NewGuid();}
		}
		#endregion
	}
}

using System;
using System.Data;
using System.IO;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Security.Principal;
using SyriFen.Database;

namespace SyriFen.YA3
{
	/// <summary>
	/// Serialization is custom through ISerializable, so every field must be written in
	/// GetObjectData and read in the protected constructor, or a clone or saved copy loses it.
	/// </summary>
	[Serializable()]
	public class YAServerSettings:IYAServerSettings, ICloneable, ISerializable
	{
		private string ipAddress = string.Empty;
		private IYAAccountInfo defaultAccount = new YAAccountInfo();
		private DbSettings dbSettings = null;
		private ILDAPSettings ldapSettings = null;
		private IElderix3300DirectorySettings[] elderix3300DirectorySettings = new IElderix3300DirectorySettings[]{};
		private IMiXMLServerSettings mixmlserverSettings = new MiXMLServerSettings();
		private IActiveDirectoryParams[] activeDirectorySettings;
		private string serverName = string.Empty;
		private int[] synchSwitchIDs = new int[]{};
		private YASyncType syncType = YASyncType.None;
		private bool multiServer = false;
		private string licensingServerIP = string.Empty;
		private int licensingServerPort = 0;

		public YAServerSettings()
		{
			activeDirectorySettings=null;
		}

		#region IYAServerSettings Members
		/// <summary>
		/// Interface to store information on the default account
		/// </summary>
		public IYAAccountInfo DefaultAccountInfo
		{
			get
			{
				return defaultAccount;
			}
			set
			{
				defaultAccount = value;
			}
		}
		public DbSettings DbSettings
		{
			get
			{
				return dbSettings;
			}
			set
			{
				dbSettings = value;
			}
		}
		/// <summary>
		/// IPAddress broacasted in order to identify youmail servers
		/// </summary>
		public string IPAddress
		{
			get
			{
				return ipAddress;
			}
			set
			{
				ipAddress = value;
			}
		}
		public ILDAPSettings LDAPSettings
		{
			get
			{
				// Created on first read so Equals and callers never see null, even after
				// deserializing a null value.
				if(ldapSettings==null)
				{
					ldapSettings = new LDAPSettings();
				}
				return ldapSettings;
			}
			set
			{
				ldapSettings = value;
			}
		}
		/// <summary>
		/// Interface to store information on a directory (most probably Elderix 3300 Directory)
		/// </summary>
		public IElderix3300DirectorySettings[] Elderix3300DirectorySettings
		{
			get
			{
				// An empty array replaces null so Length can be read without a check, as Equals
				// does.
				if(elderix3300DirectorySettings==null)
				{
					elderix3300DirectorySettings = new IElderix3300DirectorySettings[]{};
				}
				return elderix3300DirectorySettings;
			}
			set
			{
				elderix3300DirectorySettings = value;
			}
		}
		/// <summary>
		/// Interface to store information on the MiXML server
		/// </summary>
		public IMiXMLServerSettings MiXMLServerSettings
		{
			get
			{
				return mixmlserverSettings;
			}
			set
			{
				// Null is ignored so that Equals can call MiXMLServerSettings.Equals without a
				// null check.
				if(value!=null)
				{
					mixmlserverSettings = value;
				}
			}
		}
		public IActiveDirectoryParams[] ActiveDirectorySettings
		{
			get
			{
				if(activeDirectorySettings==null)
				{
					activeDirectorySettings = new IActiveDirectoryParams[]{};
				}
				return activeDirectorySettings;
			}
			set
			{
				activeDirectorySettings = value;
			}
		}
		/// <summary>
		/// Server Name 
		/// </summary>
		public string ServerName
		{
			get
			{
				return serverName;
			}
			set
			{
				serverName=value;
			}
		}
		/// <summary>
		/// List of switch IDs to sync
		/// </summary>
		public int[] SyncSwitchIDs
		{
			get
			{
				return synchSwitchIDs;
			}
			set
			{
				synchSwitchIDs = value;
			}
		}
		/// <summary>
		/// Type of data to sync
		/// </summary>
		public YASyncType SyncType
		{
			get
			{
				return syncType;
			}
			set
			{
				syncType = value;
			}
		}
		/// <summary>
		/// Use YAM Server
		/// </summary>
		public bool MultiServer
		{
			get
			{
				return multiServer;
			}
			set
			{
				multiServer = value;
			}
		}
		/// <summary>
		/// Ip Address or server name of the licensing server
		/// </summary>
		public string LicensingServerIP
		{
			get
			{
				return licensingServerIP;
			}
			set
			{
				licensingServerIP = value;
			}
		}

		/// <summary>
		/// Port of the licensing server
		/// </summary>
		public int LicensingServerPort
		{
			get
			{
				return licensingServerPort;
			}
			set
			{
				licensingServerPort = value;
			}
		}

		/// <summary>
		/// Guid used to distinguish server instances
		/// </summary>
		public string GUID
		{
			get
			{
				return guid;
			}
			set
			{
				guid = value;
			}
		}

		/// <summary>
		/// Port in which server is listening for client connections
		/// </summary>
		public int Port
		{
			get
			{
				return port;
			}
			set
			{
				port = value;
			}
		}

		/// <summary>
		/// Client port in which full database server gets server info
		/// </summary>
		public int ClientPort
		{
			get
			{
				return clientport;
			}
			set
			{
				clientport = value;
			}
		}

		#endregion


		#region Serializable implementation
		/// <summary>
		/// gets the object data
		/// </summary>
		/// <param name="info"></param>
		/// <param name="context"></param>
		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("defaultAccount",defaultAccount);
			info.AddValue("dbSettings",dbSettings);
			info.AddValue("ipAddress",ipAddress);
			info.AddValue("ldapSettings",ldapSettings);
			info.AddValue("elderix3300DirectorySettings",elderix3300DirectorySettings);
			info.AddValue("mixmlserverSettings",mixmlserverSettings);
			info.AddValue("activeDirectorySettings",activeDirectorySettings);
			info.AddValue("serverName",serverName);
			info.AddValue("synchSwitchIDs",synchSwitchIDs);
			info.AddValue("syncType",syncType);
			info.AddValue("multiServer",multiServer);
			info.AddValue("licensingServerIP",licensingServerIP);
			info.AddValue("licensingServerPort",licensingServerPort);
			info.AddValue("guid", guid);
			info.AddValue("port", port);
			info.AddValue("clientport", clientport);
		}
		/// <summary>
		/// Each field is read in its own try block so settings saved before a field existed still
		/// load; a missing field keeps the default set by the field initializer.
		/// </summary>
		protected YAServerSettings(SerializationInfo info, StreamingContext context):this()
		{
			//try with required defaultAccount is it is mandatory
			try
			{
				defaultAccount = (IYAAccountInfo)info.GetValue("defaultAccount", typeof(YAAccountInfo));
			}
			catch(SerializationException)
			{
			}

			//try with required dbSettings is it is mandatory
			try
			{
				dbSettings = (DbSettings)info.GetValue("dbSettings", typeof(DbSettings));
			}
			catch(SerializationException)
			{
			}

 
			//try with optional ip address
			try
			{
				ipAddress = info.GetString("ipAddress");
			}
			catch(SerializationException)
			{
			}

			//try with required ldap settings is it is mandatory
			try
			{
				ldapSettings = (ILDAPSettings)info.GetValue("ldapSettings", typeof(LDAPSettings));
			}
			catch(SerializationException)
			{
			}

			//try with optional YAElderix3300DirectorySettings settings
			try
			{
				elderix3300DirectorySettings = (IElderix3300DirectorySettings[])info.GetValue("elderix3300DirectorySettings", typeof(IElderix3300DirectorySettings[]));
			}
			catch(SerializationException)
			{
			}

			//try with optional ActiveDirectorySettings
			try
			{
				activeDirectorySettings = (IActiveDirectoryParams[])info.GetValue("activeDirectorySettings", typeof(IActiveDirectoryParams[]));
			}
			catch(SerializationException)
			{
			}

			//try with optional Server Name
			try
			{
				serverName = info.GetString("serverName");
			}
			catch(SerializationException)
			{
			}
			//try with optional SwitchIeds
			try
			{
				synchSwitchIDs = (int[])info.GetValue("synchSwitchIDs", typeof(int[]));
			}
			catch(SerializationException)
			{
			}
			//try with optional SyncType
			try
			{
				syncType = (YASyncType)info.GetValue("syncType", typeof(YASyncType));
			}
			catch(SerializationException)
			{
			}
			//try with optional MultiServer
			try
			{
				multiServer = info.GetBoolean("multiServer");
			}
			catch(SerializationException)
			{
			}
			//try with optional LicensingServerIP
			try
			{
				licensingServerIP = info.GetString("licensingServerIP");
			}
			catch(SerializationException)
			{
			}
			//try with optional LicensingServerPort
			try
			{
				licensingServerPort = info.GetInt32("licensingServerPort");
			}
			catch(SerializationException)
			{
			}

			//try with optional YAMiXMLServerSettings settings
			try
			{
				// This field is read last, yet the order of GetValue calls does not matter because
				// values are looked up by name.
				mixmlserverSettings = (IMiXMLServerSettings)info.GetValue("mixmlserverSettings", typeof(IMiXMLServerSettings));
			}
			catch(SerializationException)
			{
			}

			//try with optional GUID
			try
			{
				guid = info.GetString("guid");
			}
			catch(SerializationException)
			{
				// Reset explicitly so GUID is never null after loading older data, since
				// GetHashCode and Equals call methods on it.
				guid = String.Empty;
			}

			//try with optional Port
			try
			{
				port = info.GetInt32("port");
			}
			catch(SerializationException)
			{
				port = 0;
			}
			//try with optional ClientPort
			try
			{
				clientport = info.GetInt32("clientport");
			}
			catch(SerializationException)
			{
				clientport = 0;
			}
		}
		#endregion
 

		#region Object Override
		/// <summary>
		/// IYAServerSettings.Equals(object o)
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		public override bool Equals(object obj)
		{
			// Any IYAServerSettings implementation is accepted, so all comparisons go through the
			// interface properties rather than fields.
			if((obj is IYAServerSettings)==false)
				return false;

			IYAServerSettings _this = this;
			IYAServerSettings _obj = obj as IYAServerSettings;

			// Equal lengths plus containment treat the arrays as unordered, so the same entries in
			// a different order still compare equal.
			if(_this.ActiveDirectorySettings.Length!=_obj.ActiveDirectorySettings.Length)
				return false;

			System.Collections.ArrayList list = new System.Collections.ArrayList(_obj.ActiveDirectorySettings);
			foreach(IActiveDirectoryParams p in _this.ActiveDirectorySettings)
			{
				if(list.Contains(p)==false)
					return false;
			}

			// DbSettings is compared only when both sides have one; if either is null this check
			// passes.
			if(_this.DbSettings != null && _obj.DbSettings != null ) 
			{
				if(_this.DbSettings.Equals(_obj.DbSettings)==false)
					return false;
			}

			if(_this.DefaultAccountInfo.Equals(_obj.DefaultAccountInfo) == false) 
				return false;

			// IPAddress, ServerName and GUID must not be null here, or Equals throws.
			if(_this.IPAddress.Equals(_obj.IPAddress)==false)
				return false;

			if(_this.LicensingServerIP!=_obj.LicensingServerIP)
				return false;

			if(_this.LicensingServerPort!=_obj.LicensingServerPort)
				return false;

			if(_this.LDAPSettings.Equals(_obj.LDAPSettings) == false)
				return false;
			if(_this.Elderix3300DirectorySettings.Length!=_obj.Elderix3300DirectorySettings.Length)
				return false;

			list = new System.Collections.ArrayList(_obj.Elderix3300DirectorySettings);
			foreach(IElderix3300DirectorySettings p in _this.Elderix3300DirectorySettings)
			{
				if(list.Contains(p)==false)
					return false;
			}

			if(_this.MiXMLServerSettings.Equals(_obj.MiXMLServerSettings) == false)
				return false;

			if(_this.MultiServer.Equals(_obj.MultiServer)==false)
				return false;


			if(_this.ServerName.Equals(_obj.ServerName)==false)
				return false;

			// guid
			if(_this.GUID.Equals(_obj.GUID)==false)
				return false;
			
			// port
			if(_this.Port != _obj.Port)
				return false;

			// Switch IDs are sorted copies, so {3,1} equals {1,3}; duplicates count, so {1,1} does
			// not equal {1}.
			System.Collections.ArrayList list1 = new System.Collections.ArrayList(_this.SyncSwitchIDs);
			System.Collections.ArrayList list2 = new System.Collections.ArrayList(_obj.SyncSwitchIDs);
			list1.Sort();
			list2.Sort();
			if(list1.Count!=list2.Count)
				return false;

			for(int i = 0; i<list1.Count; i++)
			{
				if((int) list1[i]!=(int)list2[i])
					return false;
			}

			if(_this.SyncType.Equals(_obj.SyncType)==false)
				return false;
	
			return true;
		}
		/// <summary>
		/// Hashes only the guid, which Equals also compares, so equal objects always share a hash
		/// code.
		/// </summary>
		public override int GetHashCode()
		{
			return guid.GetHashCode();
		}

		#endregion

		#region ICloneable Members
		/// <summary>
		/// Clones this class with deep copy via serialization/deserialization
		/// </summary>
		/// <returns></returns>
		public object Clone()
		{
			// Binary round trip gives a deep copy: nested settings and arrays come back as new
			// instances, not shared references.
			MemoryStream ms = new MemoryStream();		

			BinaryFormatter f = new BinaryFormatter();
			f.Serialize(ms, this);
			MemoryStream ms1 = new MemoryStream(ms.ToArray());

			//return the instance
			return f.Deserialize(ms1);
		}

		// guid used to distinguish server instances
		[OptionalField]
		private string guid=""; 

		// port in which server is listening for client connections - full database server
		[OptionalField]
		private int port = 0;

		// client port in which full database server gets server info
		[OptionalField]
		private int clientport = 0;
		#endregion
	}
}

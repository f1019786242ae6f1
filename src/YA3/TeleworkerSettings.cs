/*
 * Holds one set of teleworker connection settings: an enabled flag, a DN, a gateway IP and four
 * server port strings, with the MAC derived from the DN on each read. Defaults come from the
 * "DefaultTWSettings" config section, or from fixed values when that section is absent. Setters
 * turn null into empty and trim the DN and gateway IP. Serialization writes each field by name,
 * and the deserializing constructor reads each one separately, so a missing or mistyped entry
 * leaves its empty default.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.Runtime.Serialization;
using System.Collections.Specialized;
using System.Configuration;

using SyriFen.Application;
using SyriFen.Library;
using SyriFen.MiSslTunnelLib;

namespace SyriFen.YA3
{
	[Serializable]
	public class TeleworkerSettings : IComparable, ICloneable, ISerializable
	{
		#region Private Members
		
		private bool	enabled;
		private string	dn;
		private string	mac;
		private string	gatewayIP;
		private string	yaServerPort;
		private string	telephonyServerPort;
		private string	presenceServerPort;
		private string	collabServerPort;

		#endregion Private Members

		#region Constructors

		public TeleworkerSettings()
		{
			// Get the config file default values
			NameValueCollection appSettings = ConfigurationManager.GetSection("DefaultTWSettings") as NameValueCollection;
			// When the section exists, any key missing from it leaves that string field null, and
			// the port getters return that null as is.
			if(appSettings != null)
			{
				string tmpEnabled = appSettings["DefaultTWEnabled"];

				try
				{
					// bool.Parse accepts "True" or "False" in any letter case; on failure only an
					// error is logged and enabled keeps its default of false.
					enabled = bool.Parse(tmpEnabled);
				}
				catch(System.FormatException fe)
				{
					Log.LogError("SslTunnelService", "The default .config file value for the entry 'DefaultTWEnabled' is not a valid TrueString or FalseString and cannot be parsed");
				}
				catch(System.ArgumentNullException ane)
				{
					Log.LogError("SslTunnelService", "The default .config file entry 'DefaultTWEnabled' is missing");
				}
				dn = appSettings["DefaultTWDN"];
				// mac is never read from config; CalcMAC always derives it from dn.
				mac = string.Empty;
				gatewayIP = appSettings["DefaultTWGatewayIP"];
				yaServerPort = appSettings["DefaultTWYAServerPort"];
				telephonyServerPort = appSettings["DefaultTWTelephonyServerPort"];
				presenceServerPort = appSettings["DefaultTWPresenceServerPort"];
				collabServerPort = appSettings["DefaultTWCollabServerPort"];
			}
			else
			{
				// Set these to empty (without the other options in the config file it's possible to have
				// the old/injected section not be loaded)
				enabled = false;
				dn = string.Empty;
				mac = string.Empty;
				gatewayIP = string.Empty;
				// These port defaults apply only when the whole section is missing, not when
				// single keys are absent.
				yaServerPort = "2114";
				telephonyServerPort = "2116";
				presenceServerPort = "35000";
				collabServerPort = "37000";
			}
		}

		#endregion Constructors

		#region Public Properties

		public bool Enabled
		{
			get { return enabled; }
			set { enabled = value; }
		}

		public string DN
		{
			get { return dn; }
			set
			{
				// For example, null is stored as "" and " 1234 " is stored as "1234".
				string tmpDN = value == null ? string.Empty : value;
				dn = tmpDN.Trim();
			}
		}

		public string MAC
		{
			// Recomputed on every read, which also overwrites the mac field; an empty DN gives an
			// empty MAC.
			get { return CalcMAC(); }
		}

		public string GatewayIP
		{
			// Returns empty when gatewayIP is null, which the constructor can leave when the config key
			// is absent.
			get { return gatewayIP == null ? string.Empty : gatewayIP.Trim(); }
			set { gatewayIP = value == null ? string.Empty : value.Trim(); }
		}

		public string YAServerPort
		{
			get { return yaServerPort; }
			set { yaServerPort = value == null ? string.Empty : value; }
		}

		public string TelephonyServerPort
		{
			get { return telephonyServerPort; }
			set { telephonyServerPort = value == null ? string.Empty : value; }
		}

		public string PresenceServerPort
		{
			get { return presenceServerPort; }
			set { presenceServerPort = value == null ? string.Empty : value; }
		}

		public string CollabServerPort
		{
			get { return collabServerPort; }
			set { collabServerPort = value == null ? string.Empty : value; }
		}
		
		#endregion Public Properties

		#region ICloneable Methods

			public object Clone()
			{
				// The new instance first loads the config defaults, and each line below then
				// overwrites them. A null source value reaches the setter, which stores empty. MAC
				// needs no copy because it follows from DN.
				TeleworkerSettings ts = new TeleworkerSettings();

				ts.Enabled				= this.Enabled;
				ts.DN					= this.DN == null				? null : this.DN.Clone().ToString();
				ts.GatewayIP			= this.GatewayIP == null		? null : this.GatewayIP.Clone().ToString();
				ts.YAServerPort			= this.YAServerPort == null		? null : this.YAServerPort.Clone().ToString();
				ts.TelephonyServerPort	= this.TelephonyServerPort == null ? null : this.TelephonyServerPort.Clone().ToString();
				ts.PresenceServerPort	= this.PresenceServerPort == null ? null : this.PresenceServerPort.Clone().ToString();
				ts.CollabServerPort		= this.CollabServerPort == null ? null : this.CollabServerPort.Clone().ToString();

				return ts;
			}

		#endregion ICloneable Methods

		#region ISerializable Methods

		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// The raw fields are written, so a field left null by the config constructor is stored
			// as null; mac is left out because it is derived.
			info.AddValue("Enabled", enabled);
			info.AddValue("DN", dn);
			info.AddValue("GatewayIP", gatewayIP);
			info.AddValue("YAServerPort", yaServerPort);
			info.AddValue("TelephonyServerPort", telephonyServerPort);
			info.AddValue("PresenceServerPort", presenceServerPort);
			info.AddValue("CollabServerPort", collabServerPort);
		}

		protected TeleworkerSettings(SerializationInfo info, StreamingContext context)
		{
			// Unlike the public constructor, this one does not consult the config file; each field
			// starts false or empty, and that value stays if its entry cannot be read.
			enabled					= false;
			dn						= gatewayIP	= yaServerPort = telephonyServerPort = presenceServerPort = collabServerPort = string.Empty;

			// Each value is read separately and all possible exceptions are caught;
			// the object will not be changed if the corresponding value doesn't exist in the serialized file.
			// This is done for all items in object

			try {enabled = info.GetBoolean("Enabled");} catch(System.InvalidCastException e) {}
			catch(System.Runtime.Serialization.SerializationException e) {}
			catch(System.ArgumentNullException e) {}

			string tmpDN;
			// A stored null is mapped to empty and trimmed, as in the DN setter. If CalcMAC throws
			// FileNotFoundException, dn has already been set and is kept.
			try {tmpDN = info.GetString("DN");
				 dn	= tmpDN == null ? string.Empty : tmpDN.Trim();
				 this.CalcMAC();
				} 
			catch(System.IO.FileNotFoundException fnfe) {}
			catch(System.InvalidCastException e) {}
			catch(System.Runtime.Serialization.SerializationException e) {}
			catch(System.ArgumentNullException e) {}

			// Unlike DN, these values are stored as read, so a serialized null stays null;
			// GatewayIP's getter still returns empty for it.
			try {gatewayIP = info.GetString("GatewayIP");} catch(System.InvalidCastException e) {}
			catch(System.Runtime.Serialization.SerializationException e) {}
			catch(System.ArgumentNullException e) {}

			try {yaServerPort = info.GetString("YAServerPort");} catch(System.InvalidCastException e) {}
			catch(System.Runtime.Serialization.SerializationException e) {}
			catch(System.ArgumentNullException e) {}

			try {telephonyServerPort = info.GetString("TelephonyServerPort");} catch(System.InvalidCastException e) {}
			catch(System.Runtime.Serialization.SerializationException e) {}
			catch(System.ArgumentNullException e) {}

			try {presenceServerPort = info.GetString("PresenceServerPort");} catch(System.InvalidCastException e) {}
			catch(System.Runtime.Serialization.SerializationException e) {}
			catch(System.ArgumentNullException e) {}

			try {collabServerPort = info.GetString("CollabServerPort");} catch(System.InvalidCastException e) {}
			catch(System.Runtime.Serialization.SerializationException e) {}
			catch(System.ArgumentNullException e) {}
		}

		#endregion ISerializable Methods

		#region Private Helper Methods
		
			private string CalcMAC()
			{
				// Clearing mac first means it stays empty if the library call below throws.
				mac = string.Empty;
				if(dn == null || dn.Length <= 0)
				{
					return string.Empty;
				}

				mac = MiSslTunnel.CalculateVirtualMAC(dn).ToLower();

				return mac;
			}

		#endregion Private Helper Methods

		#region IComparable

			public int CompareTo(object obj)
			{
				// A null argument or one of another type returns 1.
				if(obj == null || (obj is TeleworkerSettings) == false)
				{
					return 1;
				}

				TeleworkerSettings ts = obj as TeleworkerSettings;
				
				// The strings are compared by value with the string operator. Any difference in
				// them returns 1 in both directions: if a and b differ only in DN, a.CompareTo(b)
				// and b.CompareTo(a) both return 1.
				if( ts.DN != this.DN || ts.GatewayIP != this.GatewayIP ||
					ts.YAServerPort != this.YAServerPort || ts.TelephonyServerPort != this.TelephonyServerPort ||
					ts.PresenceServerPort != this.PresenceServerPort || ts.CollabServerPort != this.CollabServerPort )
				{
					return 1;
				}

				// Only a difference in Enabled alone gives -1, so the result tells a change in
				// connection data apart from a toggle of the flag.
				if(ts.Enabled != this.Enabled)
				{
					return -1;
				}

				return 0;
			}

		#endregion IComparable
	}
}

/*
 * Holds the connection settings for a switch, with defaults of empty strings, -1 for id and 16 for
 * noAnswerTime. Values are read and written through explicit IYASwitchSettings properties, which
 * store whatever they are given. GetObjectData and the protected constructor save and restore each
 * field under a fixed key, and the constructor keeps the defaults for absent keys. Identity rests
 * on id alone, and ToString returns the switch address field.
 */
using System;
using SyriFen.Library;
using SyriFen.Text;
using System.Runtime.Serialization;

namespace SyriFen.YA3
{
	/// <summary>
	/// Summary description for YASwitchSettings.
	/// </summary>
	[Serializable]
	public class YASwitchSettings : IYASwitchSettings, ISerializable
	{
		#region Protected Data
		protected string diallingPrefix;
		protected int extensionLength;
		protected int id;
		protected int noAnswerTime;
		protected string password;
		protected string registrationCode;
		protected string switchIP;
		protected string userName;
		protected string voiceMailNumber;
		protected string label;

		/// <summary>
		/// Private, unlike the other fields. Serialization writes and restores it, but neither
		/// Equals nor GetHashCode reads it.
		/// </summary>
		private Guid guid;
		#endregion
	#region Constructor
		/// <summary>
		/// An id of -1 is what Equals compares until an id is assigned, so any two settings still
		/// at -1 are equal whatever their other fields hold.
		/// </summary>
		public YASwitchSettings()
		{
			diallingPrefix = string.Empty;
			extensionLength = 0;
			id=-1;
			noAnswerTime=16;
			password=string.Empty;
			registrationCode=string.Empty;
			switchIP=string.Empty;
			userName = string.Empty;
			voiceMailNumber=string.Empty;
			label = string.Empty;
			guid = Guid.NewGuid();
		}
	#endregion
		#region IYASwitchSettings Members

		string IYASwitchSettings.DiallingPrefix
		{
			get
			{
				return StringTools.NotNull(diallingPrefix);
			}
			set
			{
				diallingPrefix = value;
			}
		}

		int IYASwitchSettings.ExtensionLength
		{
			get
			{
				return extensionLength;
			}
			set
			{
				extensionLength = value;
			}
		}

		int IYASwitchSettings.ID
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

		int IYASwitchSettings.NoAnswerTime
		{
			get
			{
				return noAnswerTime;
			}
			set
			{
				noAnswerTime = value;
			}
		}

		string IYASwitchSettings.Password
		{
			get
			{
				return StringTools.NotNull(password);
			}
			set
			{
				password = value;
			}
		}

		string IYASwitchSettings.RegistrationCode
		{
			get
			{
				return StringTools.NotNull(registrationCode);
			}
			set
			{
				registrationCode = value;
			}
		}

		string IYASwitchSettings.SwitchIP
		{
			get
			{
				return StringTools.NotNull(switchIP);
			}
			set
			{
				switchIP = value;
			}
		}

		string IYASwitchSettings.Username
		{
			get
			{
				return StringTools.NotNull(userName);
			}
			set
			{
				userName = value;
			}
		}

		string IYASwitchSettings.VoiceMailNumber
		{
			get
			{
				return StringTools.NotNull(voiceMailNumber);
			}
			set
			{
				voiceMailNumber = value;
			}
		}

		string IYASwitchSettings.Label
		{
			get
			{
				return StringTools.NotNull(this.label);
			}
			set
			{
				this.label = value;
			}
		}

		#endregion
		#region ISerializable Members

		/// <summary>
		/// Key names must match the ones read back in the protected constructor. The raw fields are
		/// written, so a null set through a property is saved as null.
		/// </summary>
		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("diallingPrefix",diallingPrefix);
			info.AddValue("extensionLength",extensionLength);
			info.AddValue("id",id);
			info.AddValue("noAnswerTime",noAnswerTime);
			info.AddValue("password",password);
			info.AddValue("registrationCode",registrationCode);
			info.AddValue("switchIP",switchIP);
			info.AddValue("userName", userName);
			info.AddValue("voiceMailNumber",voiceMailNumber);
			info.AddValue("label",label);
			info.AddValue("guid", guid);

		}
		#endregion
		/// <summary>
		/// this() runs first, so a key missing from older data leaves that field at its default;
		/// for example, with no "noAnswerTime" key the value stays 16, and with no "id" key it
		/// stays -1. Each read has its own try block, so one absent key does not stop the others
		/// from loading.
		/// </summary>
		protected YASwitchSettings(
			SerializationInfo info, StreamingContext context) :this()
		{
			try
			{
				this.diallingPrefix = info.GetString("diallingPrefix");
			}
			catch (SerializationException)
			{
			}
			try
			{
				this.extensionLength = info.GetInt32("extensionLength");
			}
			catch (SerializationException)
			{
			}
			try
			{
				this.id = info.GetInt32("id");
			}
			catch (SerializationException)
			{
			}
			try
			{
				this.noAnswerTime = info.GetInt32("noAnswerTime");
			}
			catch (SerializationException)
			{
			}
			try
			{
				this.password = info.GetString("password");
			}
			catch (SerializationException)
			{
			}
			try
			{
				this.registrationCode = info.GetString("registrationCode");
			}
			catch (SerializationException)
			{
			}
			try
			{
				switchIP = info.GetString("switchIP");
			}
			catch (SerializationException)
			{
			}
			try
			{
				userName = info.GetString("userName");
			}
			catch (SerializationException)
			{
			}
			try
			{
				voiceMailNumber = info.GetString("voiceMailNumber");
			}
			catch (SerializationException)
			{
			}
			try
			{
				label = info.GetString("label");
			}
			catch (SerializationException)
			{
			}
			try
			{
				// The guid is restored so it stays the same before and after a
				// save. Older data without it gets a new guid.
				guid = (Guid)info.GetValue("guid", typeof(System.Guid));
			}
			catch(SerializationException)
			{
				guid = Guid.NewGuid();
			}
		}

		/// <summary>
		/// Returns the raw field rather than the NotNull getter's result, so it can be null if a
		/// null address was set or restored.
		/// </summary>
		public override string ToString()
		{
			return switchIP;
		}
		/// <summary>
		/// Only id is compared, so two objects with different addresses, passwords or labels but
		/// the same id are equal.
		/// </summary>
		public override bool Equals(object obj) 
		{
			YASwitchSettings newsettings = obj as YASwitchSettings;
			if(newsettings == null)
			{
				return false;
			}
			if(newsettings.id != id)
			{
				return false;						
			}
			return true;
		}
		/// <summary>
		/// Hashes id alone so that the hash agrees with Equals.
		/// </summary>
		public override int GetHashCode()
		{
			return id.GetHashCode();
		}
	}
}

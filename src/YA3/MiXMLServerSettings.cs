/*
 * Holds a server address, port, requery interval and start-up time, with validation in the
 * property setters. The public constructors start from defaults and then route their arguments
 * through those setters, so invalid input throws ArgumentException during construction.
 * Deserialization instead writes fields directly and keeps defaults for missing entries without
 * validating them. Equality covers all four settings and the hash mirrors that, while the
 * identifier stays out of both.
 */
using System;
using SyriFen.Library;
using SyriFen.Text;
using System.Runtime.Serialization;

namespace SyriFen.YA3
{
	[Serializable]
	public class MiXMLServerSettings : IMiXMLServerSettings, ISerializable
	{
		private string ip;
		private string port;
		private TimeSpan interval;
		private DateTime startUpTime;
		private Guid guid;

		public MiXMLServerSettings()
		{
			// Defaults are assigned to the fields directly, so AddressValidator and
			// StringTools.IsValidPort never check them.
			this.ip = "0.0.0.0";
			this.port = "18000";
			this.interval = Elderix3300DirectorySettings.MinRequeryFrequency;
			this.startUpTime = DateTime.MinValue;
			this.guid = Guid.NewGuid();
		}
		public MiXMLServerSettings( string ip, string port ) : this()
		{
			this.ServerIP = ip;
			this.ServerPort = port;
		}
		public MiXMLServerSettings( string ip, string port, TimeSpan interval, DateTime startTime ) : this( ip, port )
		{
			// Interval must lie within one to ten days inclusive, or this constructor throws.
			this.Interval = interval;
			this.StartUpTime = startTime;
		}
		#region IMiXMLServerSettings Members
		public string ServerIP
		{
			get{ return ip; }
			set
			{
				if( AddressValidator.IsValidIP( value ) )
				{
					ip = value;
				}
				else
				{
					throw new ArgumentException( value + " is not a valid IP address" );
				}
			}
		}
		public string ServerPort
		{
			get{ return port; }
			set
			{
				if( StringTools.IsValidPort( value ) )
				{
					port = value;
				}
				else
				{
					throw new ArgumentException( value + " is not a valid port." );
				}
			}
		}
		public TimeSpan Interval
		{
			get{ return interval; }
			set
			{
				// Both ends are inclusive: exactly 1 or 10 days is accepted, while 12 days throws
				// with a message that begins with 12.
				if( value >= Elderix3300DirectorySettings.MinRequeryFrequency
					&& value <= Elderix3300DirectorySettings.MaxRequeryFrequency )
				{
					interval = value;
				}
				else
				{
					throw new ArgumentException( value.Days + " is out of the range (" + Elderix3300DirectorySettings.MinRequeryFrequency + "," + Elderix3300DirectorySettings.MaxRequeryFrequency+ ")!" );
				}
			}
		}
		public DateTime StartUpTime
		{
			get{ return startUpTime; }
			set{ startUpTime = value; }
		}
		#endregion

		#region ISerializable Members
		public void GetObjectData( SerializationInfo info, StreamingContext context )
		{
			info.AddValue( "ip", ip );
			info.AddValue( "port", port );
			info.AddValue( "interval", interval );
			info.AddValue( "startUpTime", startUpTime );
			info.AddValue( "guid", guid );
		}
		/// <summary>
		/// Fields are restored without the setters, so an address, port or interval outside the
		/// setter rules loads as stored; missing entries keep the defaults from this().
		/// </summary>
		protected MiXMLServerSettings( SerializationInfo info, StreamingContext context ) : this()
		{
			try
			{
				this.ip = info.GetString( "ip" );
			}
			catch( SerializationException )
			{}

			try
			{
				this.port = info.GetString( "port" );
			}
			catch( SerializationException )
			{}
			
			try
			{
				this.startUpTime = info.GetDateTime( "startUpTime" );
			}
			catch( SerializationException )
			{}

			try
			{
				this.interval = (TimeSpan)info.GetValue( "interval", typeof( TimeSpan ) );
			}
			catch( SerializationException )
			{}
			
			try
			{
				this.guid = (Guid)info.GetValue( "guid", typeof( Guid ) );
			}
			catch( SerializationException )
			{
				this.guid = Guid.NewGuid();
			}
		}
		#endregion

		public override bool Equals( object obj )
		{
			if( ! ( obj is IMiXMLServerSettings ) ) return false;

			IMiXMLServerSettings me = this;
			IMiXMLServerSettings other = obj as IMiXMLServerSettings;

			if( ! me.ServerIP.Equals( other.ServerIP ) ) return false;
			if( ! me.ServerPort.Equals( other.ServerPort ) ) return false;
			if( ! me.Interval.Equals( other.Interval ) ) return false;
			if( ! me.StartUpTime.Equals( other.StartUpTime ) ) return false;

			return true;
		}
		public override int GetHashCode()
		{
			// The null checks cover ip and port, because deserialization assigns them whatever
			// string was stored.
			return ( ip == null ? 0 : ip.GetHashCode() )
				^ ( port == null ? 0 : port.GetHashCode() )
				^ interval.GetHashCode()
				^ startUpTime.GetHashCode();
		}
	}
}

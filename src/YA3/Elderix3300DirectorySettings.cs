/*
 * Holds connection and requery-schedule settings in plain fields behind properties and persists
 * them through a custom ISerializable path. Writes go through properties that pass strings to
 * StringTools.NotNull and raise the requery interval to at least one day. The deserializing
 * constructor first runs the default constructor, then overwrites each field whose entry is
 * present, so data written without some entries still loads with defaults. Equality and hashing
 * compare the five strings and the interval, and leave out the start time and the identifier.
 */
using System;
using SyriFen.Library;
using SyriFen.Text;
using System.Runtime.Serialization;

namespace SyriFen.YA3
{
	[Serializable]
	public class Elderix3300DirectorySettings : IElderix3300DirectorySettings, ISerializable
	{
		/// <summary>
		/// Lower bound for the requery interval; the RequeryFrequency setter raises smaller values
		/// to it, and MiXMLServerSettings uses it as its inclusive minimum too.
		/// </summary>
		public static readonly TimeSpan MinRequeryFrequency = TimeSpan.FromDays( 1 );
		/// <summary>
		/// Only MiXMLServerSettings.Interval enforces this upper bound; RequeryFrequency in this
		/// class keeps values above it unchanged.
		/// </summary>
		public static readonly TimeSpan MaxRequeryFrequency = TimeSpan.FromDays( 10 );

		private string switchip;
		private string userid;
		private string password;
		private string mixmlserverip;
		private string mixmlserverport;
		private TimeSpan interval;
		private DateTime startTime;
		/// <summary>
		/// Serialized with the other fields and given a fresh value when a stream lacks it, but it
		/// takes no part in Equals or GetHashCode.
		/// </summary>
		private Guid guid;

		/// <summary>
		/// constructs the object with default values
		/// </summary>
		public Elderix3300DirectorySettings()
		{
			this.switchip = string.Empty;
			this.userid = string.Empty;
			this.password = string.Empty;
			this.mixmlserverip = string.Empty;
			this.mixmlserverport = string.Empty;
			this.interval = MinRequeryFrequency;
			// DateTime.MaxValue is the initial start time; the StartTime setter accepts any value
			// afterwards.
			this.startTime = DateTime.MaxValue;
			this.guid = Guid.NewGuid();
		}

		#region properties
		public string SwitchIP
		{
			get { return switchip; }
			set { switchip = StringTools.NotNull( value ); }
		}
		public string UserID
		{
			get { return userid; }
			set { userid = StringTools.NotNull( value ); }
		}
		public string Password
		{
			get { return password; }
			set { password = StringTools.NotNull( value ); }
		}
		public string MiXMLServerIP
		{
			get { return mixmlserverip; }
			set { mixmlserverip = StringTools.NotNull( value ); }
		}
		public string MiXMLServerPort
		{
			get { return mixmlserverport; }
			set { mixmlserverport = StringTools.NotNull( value ); }
		}
		public TimeSpan RequeryFrequency
		{
			get 
			{
				return interval;
			}
			set
			{
				// Clamps rather than throws: 6 hours is stored as one day, while 15 days is stored
				// as given.
				if( value < MinRequeryFrequency )
				{
					this.interval = MinRequeryFrequency;
				}
				else
				{
					this.interval = value;
				}
			}
		}
		public DateTime StartTime
		{
			get{ return startTime; }
			set{ startTime = value; }
		}
		#endregion

		#region ISerializable Members
		public void GetObjectData( SerializationInfo info, StreamingContext context )
		{
			info.AddValue( "switchip", switchip );
			info.AddValue( "userid", userid );
			info.AddValue( "password", password );
			info.AddValue( "mixmlserverip", mixmlserverip );
			info.AddValue( "mixmlserverport", mixmlserverport );
			info.AddValue( "interval", interval );
			info.AddValue( "startTime", startTime );
			info.AddValue( "guid", this.guid );
		}
		/// <summary>
		/// Chaining to this() gives every field its default first. SerializationInfo throws
		/// SerializationException for a missing name, and each empty catch keeps that default.
		/// Values are written to the fields directly, so the RequeryFrequency clamp is not applied
		/// on load.
		/// </summary>
		protected Elderix3300DirectorySettings( SerializationInfo info, StreamingContext context ) : this()
		{
			try
			{
				this.switchip = info.GetString( "switchip" );
			}
			catch( SerializationException )
			{}
			try
			{
				this.userid = info.GetString( "userid" );
			}
			catch( SerializationException )
			{}
			try
			{
				this.password = info.GetString( "password" );
			}
			catch( SerializationException )
			{}
			try
			{
				this.mixmlserverip = info.GetString( "mixmlserverip" );
			}
			catch( SerializationException )
			{}
			try
			{
				this.mixmlserverport = info.GetString( "mixmlserverport" );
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
				this.startTime = info.GetDateTime( "startTime" );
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

		public override int GetHashCode()
		{
			// Joining with newlines before hashing keeps the field boundaries, so IP "a" with port
			// "bc" hashes a different string than "ab" with "c". The fields used match those
			// compared in Equals.
			return ( mixmlserverip + "\n" + mixmlserverport + "\n" + password + "\n" + switchip + "\n" + userid ).GetHashCode()
				^ interval.GetHashCode();
		}
		public override bool Equals( object obj )
		{
			// Accepts any IElderix3300DirectorySettings implementation and compares through
			// interface properties, so the other object's own getters supply its values.
			if( !( obj is IElderix3300DirectorySettings ) ) return false;
            
			IElderix3300DirectorySettings me = this;
			IElderix3300DirectorySettings other = obj as IElderix3300DirectorySettings;

			if( ! me.MiXMLServerIP.Equals( other.MiXMLServerIP ) ) return false;
			if( ! me.MiXMLServerPort.Equals( other.MiXMLServerPort ) ) return false;
			if( ! me.Password.Equals( other.Password ) ) return false;
			if( ! me.RequeryFrequency.Equals( other.RequeryFrequency ) ) return false;
			if( ! me.SwitchIP.Equals( other.SwitchIP ) ) return false;
			if( ! me.UserID.Equals( other.UserID ) ) return false;

			return true;
		}
	}
}

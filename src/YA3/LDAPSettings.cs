/*
 * Holds directory lookup settings: attribute names as strings, four hashtables of extra attribute
 * mappings, a list of subordinate switches, a search scope and an identifier. All properties are
 * explicit ILDAPSettings implementations, so callers, and this class's own Equals and GetHashCode,
 * reach them through the interface. String getters pass fields through StringTools.NotNull, and
 * the communicator table and switch list getters substitute empty objects for null. Serialization
 * writes every field by name, and the deserializing constructor replaces each field that is
 * present, falling back to an empty value otherwise. Equality compares the strings, the search
 * scope, the switches in order and each hashtable's entries in sorted key order, and leaves out
 * the identifier.
 */
using System;
using System.Collections;
using SyriFen.Library;
using SyriFen.Text;
using System.Runtime.Serialization;

namespace SyriFen.YA3
{
	[Serializable]
	public class LDAPSettings : ILDAPSettings, ISerializable
	{
		private string deskPhoneProperty;
		private string domainLoginProperty;
		private Hashtable otherEMailProperties;
		private Hashtable otherMessengerProperties;
		private Hashtable otherPhoneProperties;
		/// <summary>
		/// Its getter also guards against null, creating an empty table on first read when this
		/// field holds null.
		/// </summary>
		[OptionalField]
		private Hashtable otherCommunicatorProperties;
		private string rootDirectoryPath;
		private string softPhoneProperty;
		private string[] subordinateSwitches;
		private string switchProperty;
		private string timeStampProperty;
		private SearchType searchType;
		/// <summary>
		/// Serialized and regenerated when absent on load; neither Equals nor GetHashCode uses it.
		/// </summary>
		[OptionalField]
		private Guid guid;

		public LDAPSettings()
		{
			deskPhoneProperty = string.Empty;
			domainLoginProperty = string.Empty;
			otherEMailProperties = new Hashtable();
			otherMessengerProperties = new Hashtable();
			otherPhoneProperties = new Hashtable();
			otherCommunicatorProperties = new Hashtable();
			rootDirectoryPath = string.Empty;
			softPhoneProperty = string.Empty;
			subordinateSwitches = new string[]{};
			switchProperty = string.Empty;
			timeStampProperty = string.Empty;
			// Subfolder is the default scope. It stays in place when a stream has no searchType
			// entry, because that catch block is empty.
			searchType = SearchType.Subfolder;
			guid = Guid.NewGuid();
		}

		#region ILDAPSettings Members
		string ILDAPSettings.DeskPhoneProperty
		{
			get { return StringTools.NotNull( deskPhoneProperty ); }
			set { deskPhoneProperty = value; }
		}
		string ILDAPSettings.DomainLoginProperty
		{
			get{ return StringTools.NotNull( domainLoginProperty ); }
			set{ domainLoginProperty = value; }
		}
		Hashtable ILDAPSettings.OtherEMailProperties
		{
			get{ return otherEMailProperties; }
			set{ otherEMailProperties = value; }
		}
		Hashtable ILDAPSettings.OtherMessengerProperties
		{
			get{ return otherMessengerProperties; }
			set{ otherMessengerProperties = value; }
		}
		Hashtable ILDAPSettings.OtherCommunicatorProperties
		{
			get
			{
				// Creates and keeps an empty table when the field is null, so this getter never
				// returns null and later reads see the same instance.
				if( otherCommunicatorProperties == null )
				{
					otherCommunicatorProperties = new Hashtable();
				}
				return otherCommunicatorProperties;
			}
			set{ otherCommunicatorProperties = value; }
		}
		Hashtable ILDAPSettings.OtherPhoneProperties
		{
			get{ return otherPhoneProperties; }
			set{ otherPhoneProperties = value; }
		}
		string ILDAPSettings.RootDirectoryPath
		{
			get{ return StringTools.NotNull( rootDirectoryPath ); }
			set{ rootDirectoryPath = value; }
		}
		string ILDAPSettings.SoftPhoneProperty
		{
			get{ return StringTools.NotNull( softPhoneProperty ); }
			set{ softPhoneProperty = value; }
		}
		string[] ILDAPSettings.SubordinateSwitches
		{
			get
			{ 
				// A null field yields a new empty array on each read without storing it. Otherwise
				// callers get the stored array itself, so changing its elements changes this
				// object.
				if( subordinateSwitches == null )
				{
					return new string[]{};
				}
				else
				{
					return subordinateSwitches; 
				}
			}
			set{ subordinateSwitches = value; }
		}
		string ILDAPSettings.SwitchProperty
		{
			get{ return StringTools.NotNull( switchProperty ); }
			set{ switchProperty = value; }
		}
		string ILDAPSettings.TimeStampProperty
		{
			get{ return StringTools.NotNull( timeStampProperty ); }
			set{ timeStampProperty = value; }
		}
		SearchType ILDAPSettings.SearchType
		{
			get{ return searchType; }
			set{ searchType = value; }
		}
		#endregion

		#region ISerializable Members
		public void GetObjectData( SerializationInfo info, StreamingContext context )
		{
			info.AddValue( "deskPhoneProperty", deskPhoneProperty );
			info.AddValue( "domainLoginProperty", domainLoginProperty );
			info.AddValue( "otherEMailProperties", otherEMailProperties );
			info.AddValue( "otherMessengerProperties", otherMessengerProperties );
			info.AddValue( "otherCommunicatorProperties", otherCommunicatorProperties );
			info.AddValue( "otherPhoneProperties", otherPhoneProperties );
			info.AddValue( "rootDirectoryPath", rootDirectoryPath );
			info.AddValue( "softPhoneProperty", softPhoneProperty );
			info.AddValue( "subordinateSwitches", subordinateSwitches );
			info.AddValue( "switchProperty", switchProperty );
			info.AddValue( "timeStampProperty", timeStampProperty );
			info.AddValue( "searchType", searchType );
			info.AddValue( "guid", guid );
		}

		/// <summary>
		/// this() runs first, so searchType keeps its default when its entry is absent; every other
		/// field gets an explicit empty fallback in its catch. SerializationInfo throws
		/// SerializationException for a missing name, which is what those catches handle. Values go
		/// straight into the fields, bypassing the getters' null handling.
		/// </summary>
		protected LDAPSettings( SerializationInfo info, StreamingContext context ) : this()
		{
			try
			{
				deskPhoneProperty = info.GetString( "deskPhoneProperty" );
			}
			catch( SerializationException )
			{
				deskPhoneProperty = string.Empty;
			}

			try
			{
				domainLoginProperty = info.GetString( "domainLoginProperty" );
			}
			catch( SerializationException )
			{
				domainLoginProperty = string.Empty;
			}
			
			try
			{
				otherEMailProperties = 
					(Hashtable)info.GetValue( "otherEMailProperties", typeof( Hashtable ) );
			}
			catch( SerializationException )
			{
				otherEMailProperties = new Hashtable();
			}

			try
			{
				otherMessengerProperties = 
					(Hashtable)info.GetValue( "otherMessengerProperties", typeof( Hashtable ) );
			}
			catch( SerializationException )
			{
				otherMessengerProperties = new Hashtable();
			}

			try
			{
				otherCommunicatorProperties = 
					(Hashtable)info.GetValue( "otherCommunicatorProperties", typeof( Hashtable ) );
			}
			catch( SerializationException )
			{
				otherCommunicatorProperties = new Hashtable();
			}

			try
			{
				otherPhoneProperties = 
					(Hashtable)info.GetValue( "otherPhoneProperties", typeof( Hashtable ) );
			}
			catch( SerializationException )
			{
				otherPhoneProperties = new Hashtable();
			}				

			try
			{
				rootDirectoryPath = info.GetString( "rootDirectoryPath" );
			}
			catch( SerializationException )
			{
				rootDirectoryPath = string.Empty;
			}
			
			try
			{
				softPhoneProperty = info.GetString( "softPhoneProperty" );
			}
			catch( SerializationException )
			{
				softPhoneProperty = string.Empty;
			}

			try
			{
				subordinateSwitches = 
					(string[])info.GetValue( "subordinateSwitches", typeof( string[] ) );
			}
			catch( SerializationException )
			{
				subordinateSwitches = new string[]{};
			}
			
			try
			{
				switchProperty = info.GetString( "switchProperty" );
			}
			catch( SerializationException )
			{
				switchProperty = string.Empty;
			}

			try
			{
				timeStampProperty = info.GetString( "timeStampProperty" );
			}
			catch( SerializationException )
			{
				timeStampProperty = string.Empty;
			}

			try
			{
				searchType = (SearchType)info.GetValue( "searchType", typeof( SearchType ) );
			}
			catch( SerializationException ){}

			try
			{
				guid = (Guid)info.GetValue( "guid", typeof( Guid ) );
			}
			catch( SerializationException )
			{
				guid = Guid.NewGuid();
			}
		}
		#endregion

		#region equal and hash code
		public override bool Equals( object obj )
		{
			if( ! (obj is ILDAPSettings) )
			{
				return false;
			}
			
			// Assigning to the interface type is needed to reach the explicitly implemented
			// properties from inside the class.
			ILDAPSettings me = this;
			ILDAPSettings other = obj as ILDAPSettings;
			
			if( ! me.DeskPhoneProperty.Equals( other.DeskPhoneProperty ) ) 
			{
				return false;
			}
			if( ! me.DomainLoginProperty.Equals( other.DomainLoginProperty ) ) 
			{
				return false;
			}
			if( ! me.RootDirectoryPath.Equals( other.RootDirectoryPath ) ) 
			{
				return false;
			}
			if( ! me.SoftPhoneProperty.Equals( other.SoftPhoneProperty ) ) 
			{
				return false;
			}
			if( ! me.SwitchProperty.Equals( other.SwitchProperty ) ) 
			{
				return false;
			}
			if( ! me.TimeStampProperty.Equals( other.TimeStampProperty ) ) 
			{
				return false;
			}
			// CompareTo on the enum compares the underlying values, so 0 means the same scope.
			if( me.SearchType.CompareTo( other.SearchType ) != 0 )
			{
				return false;
			}
			// ordinary array
			{
				// Copying both arrays into ArrayLists and comparing position by position makes
				// order significant: ["a","b"] and ["b","a"] are unequal.
				ArrayList lstMe = new ArrayList( me.SubordinateSwitches );
				ArrayList lstOther = new ArrayList( other.SubordinateSwitches );
				
				if( lstMe.Count != lstOther.Count )
				{
					return false;
				}
				for( int i = 0; i < lstMe.Count; i++ )
				{
					if( ! lstMe[ i ].Equals( lstOther[ i ] ) )
					{
						return false;
					}
				}
			}
			// hashtables list
			{
				// Tables are queued in this/other pairs so that each two Dequeue calls yield
				// matching tables; any change to the enqueue order must keep that alternation.
				Queue hasTableQueue = new Queue();
				hasTableQueue.Enqueue( me.OtherEMailProperties );
				hasTableQueue.Enqueue( other.OtherEMailProperties );
				hasTableQueue.Enqueue( me.OtherMessengerProperties );
				hasTableQueue.Enqueue( other.OtherMessengerProperties );
				hasTableQueue.Enqueue( me.OtherCommunicatorProperties );
				hasTableQueue.Enqueue( other.OtherCommunicatorProperties );
				hasTableQueue.Enqueue( me.OtherPhoneProperties );
				hasTableQueue.Enqueue( other.OtherPhoneProperties );

				while( hasTableQueue.Count > 0 )
				{
					// SortedList orders entries by key, so {b:2, a:1} and {a:1, b:2} compare equal
					// whatever the hashtable enumeration order. The keys within a table must be
					// mutually comparable for this copy to succeed.
					SortedList sortedListMe = new SortedList( hasTableQueue.Dequeue() as Hashtable );
					SortedList sortedListOther = new SortedList( hasTableQueue.Dequeue() as Hashtable );

					if( sortedListMe.Count != sortedListOther.Count )
					{
						return false;
					}
					for( int i = 0; i < sortedListMe.Count; i++ )
					{
						if( ! sortedListMe.GetKey( i ).Equals( sortedListOther.GetKey( i ) ) )
						{
							return false;
						}
						// Values are compared with their own Equals, so reference-type values
						// match only as far as their type defines equality.
						if( ! sortedListMe.GetByIndex( i ).Equals( sortedListOther.GetByIndex( i ) ) )
						{
							return false;
						}
					}
				}
			}

			// return true
			return true;
		}

		/// <summary>
		/// Hashes only the strings and the search type and leaves out the collections. This stays
		/// consistent with Equals, because objects that Equals treats as equal still share these
		/// members.
		/// </summary>
		public override int GetHashCode()
		{
			ILDAPSettings me = this;
			return me.DeskPhoneProperty.GetHashCode() ^ me.DomainLoginProperty.GetHashCode()
				^ me.RootDirectoryPath.GetHashCode() ^ me.SoftPhoneProperty.GetHashCode()
				^ me.SwitchProperty.GetHashCode() ^ me.TimeStampProperty.GetHashCode()
				^ me.SearchType.GetHashCode();
		}
		#endregion
	}
}

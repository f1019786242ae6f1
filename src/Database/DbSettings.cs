/*
 * Holds the connection parameters for either an Access file or a SQL Server database, plus a table
 * from assembly name to version string that records which callers have already updated the schema.
 * The setters for Database, Server and Username turn null into String.Empty, while Password and
 * Path store whatever they are given. TestSettings checks the parameters by opening and closing a
 * connection through DbTools.OpenDatabaseConnection, and SameSettings or Equals compare two
 * instances. The custom ISerializable pair writes and reads every field under fixed names, so the
 * version table persists along with the parameters.
 */
using System;
using System.Runtime.Serialization;
using System.Data.OleDb;
using System.Collections;
using System.Reflection;

namespace SyriFen.Database
{
	/// <summary>
	/// Holds settings for database access.
	/// </summary>
	[Serializable]
	public class DbSettings : ISerializable
	{
		/// <summary>
		/// 0 selects Access and 1 selects SQL Server; other values are stored, but SameSettings
		/// then compares only the type.
		/// </summary>
		private int dbtype;
		private string database;
		private string server;
		private string username;
		private string password;
		private string path;
		/// <summary>
		/// Filled by SetDBUpdateDone, read by DBNeedsSchemaUpdate and cleared by ResetVersion.
		/// </summary>
		private Hashtable assemblyNameToVersion;

		/// <summary>
		/// Default constructor. Creates default database settings -
		/// this means they are not valid.
		/// </summary>
		public DbSettings()
		{
			dbtype = 0;
			database = String.Empty;
			server = String.Empty;
			username = String.Empty;
			password = String.Empty;
			path = String.Empty;
			assemblyNameToVersion = new Hashtable();
		}
		
		/// <summary>
		/// Get or set the type of database. 0 is MS Access 1 is MS SQL Server.
		/// </summary>
		public int DBType
		{
			get
			{
				return this.dbtype;
			}
			
			set
			{
				this.dbtype = value;
			}
		}

		/// <summary>
		/// Gets or sets name of database. Only applies to MS SQL Server, not to MS Access.
		/// </summary>
		public string Database
		{
			get 
			{
				return this.database;
			}
			
			set
			{
				this.database = (value==null) ? String.Empty : value;
			}
		}

		/// <summary>
		/// Gets or sets name of database server. Only applies to MS SQL Server, not to MS Access.
		/// </summary>
		public string Server
		{
			get
			{
				return this.server;
			}
			
			set
			{
				this.server = (value==null) ? String.Empty : value;
			}
		}

		/// <summary>
		/// Gets or sets user name. Only applies to MS SQL Server, not to MS Access.
		/// </summary>
		public string Username
		{
			get
			{
				return this.username;
			}
			set
			{
				this.username = (value==null) ? String.Empty :  value;
				
			}
		}

		/// <summary>
		/// Gets or sets the password. Only applies to MS SQL Server, not to MS Access.
		/// </summary>
		public string Password
		{
			get
			{
				return this.password;
			}
			
			set
			{
				// Unlike Database, Server and Username, a null value is stored as is.
				this.password = value;
			}
		}
		
		/// <summary>
		/// Gets or sets the path to the database file. Only applies to MS Access, not MS SQL Server.
		/// </summary>
		public string Path
		{
			get
			{
				return this.path;
			}
			set
			{
				this.path = value;
			}
		}

		/// <summary>
		/// Returns true if the current calling assembly
		/// needs to update the schema for the current version, false otherwise.
		/// Only works when, for a specific assembly version, at least one connection
		/// to the database is made.
		/// </summary>
		/// <returns></returns>
		public bool DBNeedsSchemaUpdate()
		{
			try
			{
				// GetCallingAssembly names the assembly whose code called this method, so each
				// library that shares one settings object gets its own entry.
				Assembly calla = Assembly.GetCallingAssembly();
				string name = calla.GetName().Name;
		
		
				if(!this.assemblyNameToVersion.ContainsKey(name))
				{
					return true;
				}
				else
				{
					string curversion = this.assemblyNameToVersion[name] as string;
					if(curversion==null || curversion=="")
					{
						return true;
					}
					else if(curversion == calla.GetName().Version.ToString())
					{
						return false;
					}
				}
			}
			catch
			{
			}
			return true;
			
		}

		/// <summary>
		/// Call this after database schema was updated for the current version,
		/// so that DBNeedsSchemaUpdate() will return false after this call.
		/// </summary>
		public void SetDBUpdateDone()
		{
			try
			{
				Assembly calla = Assembly.GetCallingAssembly();
				string name = calla.GetName().Name;
				// Stores the calling assembly's version string, so a later change in that version
				// makes DBNeedsSchemaUpdate return true again.
				this.assemblyNameToVersion[name] = calla.GetName().Version.ToString();
			}
			catch
			{
			}
		}		



		/// <summary>
		/// Attepts to open a connection and immidately close it. Returns true if sucessful, false otherwise.
		/// </summary>
		/// <returns></returns>
		public bool TestSettings()
		{
			OleDbConnection conn = null;
			
			// First, check for existence of Access file in file system
			if(this.DBType == 0 && this.Path != null && this.Path.Length>0 && System.IO.File.Exists(this.Path)==false )
			{
				// Only an Access setting with a non-empty path is checked on disk; an empty path
				// or a SQL Server setting goes straight to the connection attempt.
				return false;
			}
			
			// Next, try to open it
			try
			{
				// Any exception from opening counts as failure; conn then stays null, so the
				// finally block closes only a connection that actually opened.
				conn = DbTools.OpenDatabaseConnection(this);
				return true;
			}
			catch (Exception)
			{
				return false;
			}
			finally
			{
				if(conn!=null)
				{
					conn.Close();
				}
			}
		}

		/// <summary>
		/// Compares this settings with a different one, return true if they are functionally the same.
		/// This can be used to compare settings before testing them, in case the settings are
		/// the same as what is currently in use.
		/// 
		/// Added in version 1.7
		/// </summary>
		/// <param name="settings"></param>
		/// <returns></returns>
		public bool SameSettings(DbSettings settings)
		{
			// DBType 0 compares only Path and DBType 1 compares only the four server fields. For
			// example, two Access settings with equal paths but different Server values count as
			// the same. settings must not be null, because its properties are read directly.
			if(DBType!=settings.DBType
				|| (DBType == 0 && Path != settings.Path)
				|| (DBType == 1 
				&& 
					(Server != settings.Server || Database != settings.Database 
					|| Password != settings.Password 
					|| Username != settings.Username)	)		
				)
			{
				return false;
			}
			
			return true;
		}
		
		/// <summary>
		/// Reset version information.
		/// </summary>
		public void ResetVersion()
		{
			// Replacing the table makes DBNeedsSchemaUpdate return true for every assembly until
			// each one calls SetDBUpdateDone again.
			assemblyNameToVersion = new Hashtable();
		}


		/// <summary>
		/// Part of the ISerializable impolementation. Used by the serializer
		/// to serializen an object of this type.
		/// </summary>
		/// <param name="info"> The info to be populated with serializable data</param>
		/// <param name="context"> The context for serialization (should not need this since this class marked as Serializable)</param>
		public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			// These key names must match the ones read by the deserialization constructor below.
			info.AddValue("dbtype",this.dbtype);
			info.AddValue("database",this.database);
			info.AddValue("server",this.server);
			info.AddValue("username",this.username);
			info.AddValue("password",this.password);
			info.AddValue("path", this.path);
			info.AddValue("versions", this.assemblyNameToVersion, typeof(Hashtable));
		}

		/// <summary>
		/// Protected constructor needed in order for the serializer to instantiate 
		/// and populate the object of this type at deserialization.
		/// </summary>
		/// <param name="info"> The info holding the serialized version of this object</param>
		/// <param name="context"> The context for deserialization (should need this since this class marked as Serializable)</param>
		protected DbSettings( SerializationInfo info, StreamingContext context)
		{
			try
			{
				// Each field is read in its own try block, so a stream that lacks one entry still
				// restores the others, and the missing field falls back to its default-constructor
				// value.
				this.dbtype =  info.GetInt32("dbtype");
			}
			catch(SerializationException)
			{
				this.dbtype = 0;
			}
			
			try
			{
				this.database =  info.GetString("database");
			}
			catch(SerializationException)
			{
				this.database = String.Empty;
			}

			try
			{
				this.server =  info.GetString("server");
			}
			catch(SerializationException)
			{
				this.server = String.Empty;
			}
			
			try
			{
				this.username =  info.GetString("username");
			}
			catch(SerializationException)
			{
				this.username = String.Empty;
			}
			
			try
			{
				this.password =  info.GetString("password");
			}
			catch(SerializationException)
			{
				this.password = String.Empty;
			}
			
			try
			{
				this.path =  info.GetString("path");
			}
			catch(SerializationException)
			{
				this.path = String.Empty;
			}
			
			
			try
			{
				// Catches every exception, not only SerializationException, and starts an empty
				// version table, which then reports that a schema update is needed.
				this.assemblyNameToVersion = (Hashtable) info.GetValue("versions",typeof(Hashtable));
			}
			catch
			{
				assemblyNameToVersion = new Hashtable();
			}
		
		}
	
		/// <summary>
		/// Returns true of two DbSettings objects are equal, meaning all fields are the same only.
		/// Two versions information objects are not taken into account when comparing.
		/// </summary>
		/// <param name="obj"></param>
		/// <returns></returns>
		public override bool Equals(object obj)
		{
			DbSettings f1 = this;
			DbSettings f2 = obj as DbSettings;
			if(f1!=null && f2==null)
			{
				return false;
			}
			else if(f1==null && f2!=null)
			{
				return false;
			}
			else if(f1==null && f2==null)
			{
				return true;
			}
			
			// All six fields are compared whatever the DBType, unlike SameSettings, and the
			// version table is ignored.
			if(f1.DBType != f2.DBType)
			{
				return false;
			}
			if(f1.Database != f2.Database)
			{
				return false;
			}
			if(f1.Server != f2.Server)
			{
				return false;
			}
			if(f1.Username != f2.Username)
			{
				return false;
			}
			if(f1.Password != f2.Password)
			{
				return false;
			}
			if(f1.Path != f2.Path)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Return hash code - simply uses the hash code of the object.
		/// </summary>
		public override int GetHashCode()
		{
			return base.GetHashCode ();
		}
		



	}
}

// Stand-in for the Jet database engine (Microsoft.JET.OLEDB.4.0), which Mono does not have: an .mdb
// named in an OLE DB connection string is kept as a SQLite database file at the same place.
using System;
using System.Collections;
using System.Data.Common;
using System.IO;
using Mono.Data.Sqlite;

namespace Stubs.OleDb
{
	internal static class JetFile
	{
		/// <summary>
		/// The database file an OLE DB connection string names; backslashes in it are folder separators.
		/// </summary>
		public static string PathOf(string connectionString)
		{
			Hashtable keys = Parse(connectionString);
			string provider = (string)keys["provider"];
			if (provider == null || !provider.StartsWith("Microsoft.JET.OLEDB", StringComparison.OrdinalIgnoreCase))
				throw new OleDbException("The provider '" + provider + "' is not registered on the local machine.");
			string path = (string)keys["data source"];
			if (path == null || path.Length == 0)
				throw new OleDbException("No data source is given in the connection string.");
			if (Path.DirectorySeparatorChar != '\\')
				path = path.Replace('\\', Path.DirectorySeparatorChar);
			return path;
		}

		/// <summary>
		/// Opens the database of an existing file, as Jet does; a missing file or one that is not a
		/// database is an error.
		/// </summary>
		public static SqliteConnection Open(string connectionString)
		{
			string path = PathOf(connectionString);
			if (!File.Exists(path))
				throw new OleDbException("Could not find file '" + path + "'.");
			SqliteConnection connection = new SqliteConnection("Data Source=" + path + ";Version=3");
			try
			{
				connection.Open();
				using (SqliteCommand check = new SqliteCommand("SELECT COUNT(*) FROM sqlite_master", connection))
					check.ExecuteScalar();
			}
			catch (SqliteException e)
			{
				connection.Dispose();
				throw new OleDbException("Unrecognized database format '" + path + "'.", e);
			}
			return connection;
		}

		/// <summary>
		/// Makes a new, empty database file.
		/// </summary>
		public static void Create(string connectionString)
		{
			string path = PathOf(connectionString);
			if (File.Exists(path))
				throw new OleDbException("Database already exists.");
			SqliteConnection.CreateFile(path);
		}

		private static Hashtable Parse(string connectionString)
		{
			Hashtable keys = new Hashtable();
			foreach (string part in (connectionString ?? string.Empty).Split(';'))
			{
				int eq = part.IndexOf('=');
				if (eq > 0)
					keys[part.Substring(0, eq).Trim().ToLowerInvariant()] = part.Substring(eq + 1).Trim();
			}
			return keys;
		}

		/// <summary>
		/// Jet has no 64-bit integers and stores a true Yes/No value as -1: values cross over in
		/// that form.
		/// </summary>
		public static object ToJet(object value)
		{
			if (value is long && (long)value >= int.MinValue && (long)value <= int.MaxValue)
				return (int)(long)value;
			return value;
		}

		public static object ToSqlite(object value)
		{
			if (value is bool)
				return (bool)value ? -1 : 0;
			return value;
		}

		/// <summary>
		/// Jet DDL that SQLite spells otherwise: "DROP INDEX name ON table".
		/// </summary>
		public static string Translate(string sql)
		{
			if (sql == null)
				return sql;
			string trimmed = sql.Trim();
			if (trimmed.StartsWith("DROP INDEX", StringComparison.OrdinalIgnoreCase))
			{
				int on = trimmed.IndexOf(" ON ", StringComparison.OrdinalIgnoreCase);
				if (on > 0)
					return trimmed.Substring(0, on);
			}
			return sql;
		}
	}
}

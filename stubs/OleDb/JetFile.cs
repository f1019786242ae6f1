// Stand-in for the Jet database engine (Microsoft.JET.OLEDB.4.0), which Mono does not have: an .mdb
// named in an OLE DB connection string is kept as a SQLite database file at the same place.
using System;
using System.Collections;
using System.Data.Common;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using Mono.Data.Sqlite;

namespace Stubs.OleDb
{
	internal static class JetFile
	{
		/// <summary>
		/// The text form Mono.Data.Sqlite stores a DateTime in, which #date# literals compare with.
		/// </summary>
		private const string DateFormat = "yyyy-MM-dd HH:mm:ss.FFFFFFF";

		static JetFile()
		{
			SqliteFunction.RegisterFunction(typeof(JetLike));
			SqliteFunction.RegisterFunction(typeof(JetDatePart));
		}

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
		/// Jet SQL that SQLite spells or answers otherwise: "text" and #date# literals, @name
		/// parameters (bound by position), qualified columns in UPDATE ... SET,
		/// index names (Jet's are per table, SQLite's per file), "DROP INDEX name ON table", and
		/// text columns that compare and sort without regard to case.
		/// </summary>
		public static string Translate(string sql)
		{
			if (sql == null)
				return sql;
			Match update = Regex.Match(sql, @"^\s*UPDATE\s+(\w+)\s", RegexOptions.IgnoreCase);
			string updated = update.Success ? update.Groups[1].Value : null;
			StringBuilder jet = new StringBuilder(sql.Length + 16);
			for (int i = 0; i < sql.Length; i++)
			{
				char c = sql[i];
				int start = i;
				if (c == '\'' || c == '"' || c == '[' || c == '#')
				{
					i = EndOf(sql, start);
					string quoted = sql.Substring(start, i - start + 1);
					DateTime date;
					if (c == '"')
						jet.Append("'").Append(quoted.Substring(1, quoted.Length - 2).Replace("\"\"", "\"").Replace("'", "''")).Append("'");
					else if (c != '#')
						jet.Append(quoted);
					else if (DateTime.TryParse(quoted.Trim('#'), CultureInfo.InvariantCulture, DateTimeStyles.None, out date))
						jet.Append("'").Append(date.ToString(DateFormat, CultureInfo.InvariantCulture)).Append("'");
					else
						throw new OleDbException("Syntax error in date in query expression '" + quoted + "'.");
				}
				else if (char.IsLetter(c) || c == '_' || c == '@')
				{
					while (i + 1 < sql.Length && (char.IsLetterOrDigit(sql[i + 1]) || sql[i + 1] == '_'))
						i++;
					string word = sql.Substring(start, i - start + 1);
					if (c == '@')
						jet.Append('?');
					else if (updated != null && i + 1 < sql.Length && sql[i + 1] == '.' && string.Equals(word, updated, StringComparison.OrdinalIgnoreCase))
						i++;
					else
						jet.Append(word);
				}
				else
					jet.Append(c);
			}
			string translated = jet.ToString();
			if (Regex.IsMatch(translated, @"^\s*(CREATE|ALTER)\s+TABLE\s", RegexOptions.IgnoreCase))
				return Regex.Replace(translated, @"(([(,]|\bADD|\bCOLUMN)\s*\w+\s+)(N?VARCHAR|N?CHAR|TEXT|MEMO)\b(\s*\(\s*\d+\s*\))?", "$0 COLLATE NOCASE", RegexOptions.IgnoreCase);
			translated = Regex.Replace(translated, @"^\s*(CREATE\s+(UNIQUE\s+)?INDEX)\s+(\w+)\s+ON\s+(\w+)", "$1 [$4.$3] ON $4", RegexOptions.IgnoreCase);
			return Regex.Replace(translated, @"^\s*(DROP\s+INDEX)\s+(\w+)\s+ON\s+(\w+)\s*$", "$1 [$3.$2]", RegexOptions.IgnoreCase);
		}

		/// <summary>
		/// Jet's "ALTER TABLE t ALTER COLUMN c type", which SQLite lacks (an older database's columns
		/// are widened so): the table is made anew with the column declared so, keeping its rows and
		/// indexes. False when the SQL is no such statement.
		/// </summary>
		public static bool AlterColumn(SqliteConnection connection, string sql)
		{
			Match alter = Regex.Match(Translate(sql), @"^\s*ALTER\s+TABLE\s+(\w+)\s+ALTER\s+COLUMN\s+(\w+)\s+(.*?)\s*$", RegexOptions.IgnoreCase | RegexOptions.Singleline);
			if (!alter.Success)
				return false;
			string table = alter.Groups[1].Value;
			ArrayList schema = new ArrayList();
			using (SqliteCommand read = new SqliteCommand("SELECT sql FROM sqlite_master WHERE tbl_name = ? AND sql IS NOT NULL ORDER BY type = 'index'", connection))
			{
				read.Parameters.Add(new SqliteParameter { Value = table });
				using (SqliteDataReader reader = read.ExecuteReader())
					while (reader.Read())
						schema.Add(reader.GetString(0));
			}
			if (schema.Count == 0)
				throw new OleDbException("The Microsoft Jet database engine cannot find the input table or query '" + table + "'.");
			schema[0] = Regex.Replace((string)schema[0], @"([(,]\s*)" + alter.Groups[2].Value + @"\s(\([^)]*\)|[^,()])*", "${1}" + alter.Groups[2].Value + " " + alter.Groups[3].Value, RegexOptions.IgnoreCase);
			using (SqliteTransaction transaction = connection.BeginTransaction())
			{
				Run(connection, "ALTER TABLE [" + table + "] RENAME TO [" + table + "$old]");
				Run(connection, (string)schema[0]);
				Run(connection, "INSERT INTO [" + table + "] SELECT * FROM [" + table + "$old]");
				Run(connection, "DROP TABLE [" + table + "$old]");
				for (int i = 1; i < schema.Count; i++)
					Run(connection, (string)schema[i]);
				transaction.Commit();
			}
			return true;
		}

		private static void Run(SqliteConnection connection, string sql)
		{
			using (SqliteCommand command = new SqliteCommand(sql, connection))
				command.ExecuteNonQuery();
		}

		/// <summary>
		/// The index of the character that closes the quoted text, bracketed name or #date#
		/// starting at start; a doubled quote inside quoted text stands for the quote.
		/// </summary>
		private static int EndOf(string sql, int start)
		{
			char close = sql[start] == '[' ? ']' : sql[start];
			bool doubles = close == '\'' || close == '"';
			int i = start + 1;
			for (; i < sql.Length; i++)
			{
				if (sql[i] != close)
					continue;
				if (doubles && i + 1 < sql.Length && sql[i + 1] == close)
					i++;
				else
					break;
			}
			return Math.Min(i, sql.Length - 1);
		}
	}
}

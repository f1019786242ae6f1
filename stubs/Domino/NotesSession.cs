// Stand-in for Domino.NotesSession (the Lotus Notes/Domino COM classes, Interop.Domino). Every session sees the same local data directory (LocalDatabases) and notes.ini (Environment), as sessions of one Notes client do.
// What this Notes client holds is read once from the data file DataFile (~/.config/Lotus/Notes/names.txt under Mono):
// "[session]" sets UserName, Password and Version; "[notes.ini]" lines are notes.ini variables; "[database FILE]" starts
// a database (Title=..., PrivateAddressBook=1 or PublicAddressBook=1); each "[document VIEW]" after it is a document of
// that database shown in the view VIEW, its lines "Item=value" its items. Databases and documents keep their IDs from run to
// run (a hash of the file and the document's place), so the client's links to them hold. Lines starting with '#' are comments.
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace Domino
{
	public class NotesSession : ISession
	{
		/// <summary>
		/// The databases this Notes client can open, local and on servers.
		/// </summary>
		public static readonly List<NotesDatabase> LocalDatabases = new List<NotesDatabase>();

		/// <summary>
		/// The notes.ini variables; user variables are kept with their leading "$".
		/// </summary>
		public static readonly Dictionary<string, string> Environment = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

		/// <summary>
		/// The user of the Notes ID, its password (null: none) and the client's release text.
		/// </summary>
		public static string UserName = "Notes User";
		public static string Password;
		public static string Version = "Release 8.5";

		public static readonly string DataFile = Path.Combine(System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData), "Lotus", "Notes", "names.txt");

		private bool initialized;

		static NotesSession()
		{
			if (!File.Exists(DataFile))
				return;
			string section = string.Empty;
			NotesDatabase database = null;
			NotesDocument document = null;
			foreach (string raw in File.ReadAllLines(DataFile))
			{
				string line = raw.Trim();
				if (line.Length == 0 || line.StartsWith("#"))
					continue;
				if (line.StartsWith("[") && line.EndsWith("]"))
				{
					section = line.Substring(1, line.Length - 2).Trim();
					document = null;
					if (section.StartsWith("database ", StringComparison.OrdinalIgnoreCase))
					{
						string file = section.Substring(9).Trim();
						database = new NotesDatabase(string.Empty, file, file);
						database.ReplicaID = StableID(file).Substring(0, 16);
						LocalDatabases.Add(database);
					}
					else if (section.StartsWith("document ", StringComparison.OrdinalIgnoreCase) && database != null)
					{
						string viewName = section.Substring(9).Trim();
						NotesView view = database.GetView(viewName) ?? database.CreateView(viewName);
						document = database.CreateDocument();
						document.UniversalID = StableID(database.FilePath + "/" + database.Documents.Count);
						view.Documents.Add(document);
					}
					continue;
				}
				int split = line.IndexOf('=');
				if (split < 0)
					continue;
				string name = line.Substring(0, split).Trim();
				string value = line.Substring(split + 1).Trim();
				if (document != null)
					document.ReplaceItemValue(name, value);
				else if (section.StartsWith("database ", StringComparison.OrdinalIgnoreCase))
				{
					if (name.Equals("Title", StringComparison.OrdinalIgnoreCase)) database.Title = value;
					else if (name.Equals("PrivateAddressBook", StringComparison.OrdinalIgnoreCase)) database.IsPrivateAddressBook = value == "1";
					else if (name.Equals("PublicAddressBook", StringComparison.OrdinalIgnoreCase)) database.IsPublicAddressBook = value == "1";
				}
				else if (section.Equals("notes.ini", StringComparison.OrdinalIgnoreCase))
					Environment[name] = value;
				else if (section.Equals("session", StringComparison.OrdinalIgnoreCase))
				{
					if (name.Equals("UserName", StringComparison.OrdinalIgnoreCase)) UserName = value;
					else if (name.Equals("Password", StringComparison.OrdinalIgnoreCase)) Password = value;
					else if (name.Equals("Version", StringComparison.OrdinalIgnoreCase)) Version = value;
				}
			}
		}

		/// <summary>
		/// The ID a database or document of the data file keeps from run to run: the hash of its place.
		/// </summary>
		private static string StableID(string place)
		{
			using (System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create())
				return BitConverter.ToString(md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(place))).Replace("-", string.Empty);
		}

		public string NotesVersion
		{
			get { return Version; }
		}

		public NotesName UserNameObject
		{
			get { return initialized ? new NotesName(UserName) : null; }
		}

		/// <summary>
		/// The address books among the databases, as an array; null before Initialize.
		/// </summary>
		public object AddressBooks
		{
			get
			{
				if (!initialized)
					return null;
				List<NotesDatabase> books = new List<NotesDatabase>();
				lock (LocalDatabases)
				{
					foreach (NotesDatabase db in LocalDatabases)
					{
						if (db.IsPrivateAddressBook || db.IsPublicAddressBook)
							books.Add(db);
					}
				}
				return books.ToArray();
			}
		}

		/// <summary>
		/// A null password uses the ID as it is (the client's own prompt or login); a wrong one fails.
		/// </summary>
		public void Initialize(object Password)
		{
			string given = Password as string;
			if (given != null && NotesSession.Password != null && given != NotesSession.Password)
				throw new COMException("Wrong Password. (Passwords are case sensitive - be sure to use correct upper and lower case.)");
			initialized = true;
		}

		/// <summary>
		/// Finds the database by server and file path; a missing one gives null, or a new empty
		/// database when CreateOnFail is true.
		/// </summary>
		public NotesDatabase GetDatabase(string Server, string DbFile, object CreateOnFail)
		{
			string server = Server ?? string.Empty;
			lock (LocalDatabases)
			{
				foreach (NotesDatabase db in LocalDatabases)
				{
					if (string.Equals(db.Server, server, StringComparison.OrdinalIgnoreCase) &&
						(string.Equals(db.FilePath, DbFile, StringComparison.OrdinalIgnoreCase) ||
						 string.Equals(db.FileName, DbFile, StringComparison.OrdinalIgnoreCase)))
						return db;
				}
				if (CreateOnFail is bool && (bool)CreateOnFail)
				{
					NotesDatabase created = new NotesDatabase(server, DbFile, DbFile);
					LocalDatabases.Add(created);
					return created;
				}
			}
			return null;
		}

		public string GetEnvironmentString(string Name, object IsSystem)
		{
			string key = IsSystem is bool && (bool)IsSystem ? Name : "$" + Name;
			lock (Environment)
			{
				string value;
				return Environment.TryGetValue(key, out value) ? value : string.Empty;
			}
		}

		public void SetEnvironmentVar(string Name, object Value, object IsSystem)
		{
			string key = IsSystem is bool && (bool)IsSystem ? Name : "$" + Name;
			lock (Environment) Environment[key] = Convert.ToString(Value);
		}
	}
}

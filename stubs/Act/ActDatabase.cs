// Stand-in for the ACT! SDK: an ACT! database (not an SDK class): the contacts, companies, activities and users a test or the host fills; ActFramework.LogOn opens it by file name.
// A database not published that way is read from its file, a plain data file: "[user NAME]" with Password=, and each
// "[contact]" a contact whose lines are its fields by real name (TBL_CONTACT.FIRSTNAME=..., TBL_CONTACT.BUSINESS_PHONE=...).
// Lines starting with '#' are comments. A contact's field set in one session is written to its line of the file, and
// every session on the file reads the contacts again once the file has changed, as ACT! keeps what is saved.
using System;
using System.Collections.Generic;
using System.IO;
using Act.Framework.Activities;
using Act.Framework.Companies;
using Act.Framework.Contacts;

namespace Act.Framework
{
	public class ActDatabase
	{
		private static readonly Dictionary<string, ActDatabase> databases = new Dictionary<string, ActDatabase>(StringComparer.OrdinalIgnoreCase);

		public readonly List<Contact> Contacts = new List<Contact>();
		public readonly List<Company> Companies = new List<Company>();
		public readonly List<Activity> Activities = new List<Activity>();
		/// <summary>
		/// User name to password, and user name to the user's own contact record ("My Record").
		/// </summary>
		public readonly Dictionary<string, string> Users = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		public readonly Dictionary<string, Contact> MyRecords = new Dictionary<string, Contact>(StringComparer.OrdinalIgnoreCase);

		public ActDatabase(string fileName, string hostName)
		{
			FileName = fileName;
			HostName = hostName ?? string.Empty;
		}

		public string FileName { get; private set; }

		public string HostName { get; private set; }

		/// <summary>
		/// The write time of the file when it was last read or written; null for a published database.
		/// </summary>
		private DateTime? fileTime;

		/// <summary>
		/// Makes the database available to LogOn under its file name.
		/// </summary>
		public static void Publish(ActDatabase database)
		{
			lock (databases) databases[database.FileName] = database;
		}

		internal static ActDatabase Find(string fileName, string hostName)
		{
			lock (databases)
			{
				ActDatabase database;
				if (fileName == null)
					return null;
				if (!databases.TryGetValue(fileName, out database))
				{
					if (!File.Exists(fileName))
						return null;
					database = Load(fileName);
					databases[fileName] = database;
				}
				database.Refresh();
				if (!string.IsNullOrEmpty(hostName) && !string.Equals(hostName, database.HostName, StringComparison.OrdinalIgnoreCase))
					return null;
				return database;
			}
		}

		/// <summary>
		/// Reads the contacts of the file again when another session has written it since.
		/// </summary>
		internal void Refresh()
		{
			if (fileTime == null || !File.Exists(FileName) || File.GetLastWriteTimeUtc(FileName) == fileTime.Value)
				return;
			ActDatabase read = Load(FileName);
			lock (Contacts)
			{
				Contacts.Clear();
				Contacts.AddRange(read.Contacts);
			}
			fileTime = read.fileTime;
		}

		/// <summary>
		/// Writes the field of the file's contact at that place: its line is replaced, or added
		/// under the contact's section.
		/// </summary>
		private void Save(int place, string name, object value)
		{
			List<string> lines = new List<string>(File.ReadAllLines(FileName));
			int contacts = 0, current = -1, at = lines.Count;
			for (int i = 0; i < lines.Count; i++)
			{
				string line = lines[i].Trim();
				if (line.StartsWith("[") && line.EndsWith("]"))
				{
					if (current == place)
					{
						at = i;
						break;
					}
					current = line.Substring(1, line.Length - 2).Trim().Equals("contact", StringComparison.OrdinalIgnoreCase) ? contacts++ : -1;
				}
				else if (current == place && line.Split('=')[0].Trim().Equals(name, StringComparison.OrdinalIgnoreCase))
				{
					lines.RemoveAt(i);
					at = i;
					break;
				}
			}
			lines.Insert(at, name + "=" + value);
			File.WriteAllLines(FileName, lines.ToArray());
			fileTime = File.GetLastWriteTimeUtc(FileName);
		}

		private static ActDatabase Load(string fileName)
		{
			ActDatabase database = new ActDatabase(fileName, null);
			database.fileTime = File.GetLastWriteTimeUtc(fileName);
			string user = null;
			Contact contact = null;
			foreach (string raw in File.ReadAllLines(fileName))
			{
				string line = raw.Trim();
				if (line.Length == 0 || line.StartsWith("#"))
					continue;
				if (line.StartsWith("[") && line.EndsWith("]"))
				{
					string section = line.Substring(1, line.Length - 2).Trim();
					user = null;
					contact = null;
					if (section.StartsWith("user ", StringComparison.OrdinalIgnoreCase))
					{
						user = section.Substring(5).Trim();
						database.Users[user] = string.Empty;
					}
					else if (section.Equals("contact", StringComparison.OrdinalIgnoreCase))
					{
						// Its ID is the hash of the file and its place there, the same on every read.
						using (System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create())
							contact = new Contact(new Guid(md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(fileName + "/" + database.Contacts.Count))));
						database.Contacts.Add(contact);
					}
					continue;
				}
				int split = line.IndexOf('=');
				if (split < 0)
					continue;
				string name = line.Substring(0, split).Trim();
				string value = line.Substring(split + 1).Trim();
				if (contact != null)
					contact.Fields[name] = value;
				else if (user != null && name.Equals("Password", StringComparison.OrdinalIgnoreCase))
					database.Users[user] = value;
			}
			for (int i = 0; i < database.Contacts.Count; i++)
			{
				Contact saved = database.Contacts[i];
				int place = i;
				saved.Fields.FieldChanged += delegate(string name) { database.Save(place, name, saved.Fields[name]); };
			}
			return database;
		}
	}
}

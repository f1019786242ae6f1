// Stand-in for the ACT! SDK: an ACT! database (not an SDK class): the contacts, companies, activities and users a test or the host fills; ActFramework.LogOn opens it by file name.
// A database not published that way is read from its file, a plain data file: "[user NAME]" with Password=, and each
// "[contact]" a contact whose lines are its fields by real name (TBL_CONTACT.FIRSTNAME=..., TBL_CONTACT.BUSINESS_PHONE=...).
// Lines starting with '#' are comments.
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
				if (!string.IsNullOrEmpty(hostName) && !string.Equals(hostName, database.HostName, StringComparison.OrdinalIgnoreCase))
					return null;
				return database;
			}
		}

		private static ActDatabase Load(string fileName)
		{
			ActDatabase database = new ActDatabase(fileName, null);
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
			return database;
		}
	}
}

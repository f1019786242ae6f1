// Stand-in for the ACT! SDK: an ACT! database (not an SDK class): the contacts, companies, activities and users a test or the host fills; ActFramework.LogOn opens it by file name.
using System;
using System.Collections.Generic;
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
				if (fileName == null || !databases.TryGetValue(fileName, out database))
					return null;
				if (!string.IsNullOrEmpty(hostName) && !string.Equals(hostName, database.HostName, StringComparison.OrdinalIgnoreCase))
					return null;
				return database;
			}
		}
	}
}

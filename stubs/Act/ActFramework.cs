// Stand-in for the ACT! SDK: Act.Framework.ActFramework, the session on one ACT! database.
using System;
using Act.Framework.Activities;
using Act.Framework.Companies;
using Act.Framework.Contacts;
using Act.Framework.Phones;

namespace Act.Framework
{
	public class ActFramework
	{
		private ActDatabase database;

		public ActFramework()
		{
			Contacts = new ContactManager(this);
			Companies = new CompanyManager(this);
			Activities = new ActivityManager(this);
			PhoneManager = new PhoneManager();
		}

		public ContactManager Contacts { get; private set; }

		public CompanyManager Companies { get; private set; }

		public ActivityManager Activities { get; private set; }

		public PhoneManager PhoneManager { get; private set; }

		public bool IsLoggedOn
		{
			get { return database != null; }
		}

		public string CurrentUser { get; private set; }

		internal ActDatabase Database
		{
			get
			{
				if (database == null)
					throw new InvalidOperationException("The framework is not logged on to a database.");
				database.Refresh();
				return database;
			}
		}

		public void LogOn(string databaseFile, string userName, string password)
		{
			LogOn(userName, password, databaseFile, null);
		}

		/// <summary>
		/// Opens the published database of that file (on that host, when one is given) as the user.
		/// </summary>
		public void LogOn(string userName, string password, string databaseFile, string hostName)
		{
			ActDatabase found = ActDatabase.Find(databaseFile, hostName);
			if (found == null)
				throw new ArgumentException("The database " + databaseFile + " was not found.", "databaseFile");
			string expected;
			lock (found.Users)
			{
				if (userName == null || !found.Users.TryGetValue(userName, out expected) || (expected ?? string.Empty) != (password ?? string.Empty))
					throw new UnauthorizedAccessException("The user name or password is not valid.");
			}
			database = found;
			CurrentUser = userName;
		}

		public void LogOff()
		{
			database = null;
			CurrentUser = null;
		}
	}
}

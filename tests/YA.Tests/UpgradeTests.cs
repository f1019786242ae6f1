using System;
using System.IO;
using System.Reflection;
using SyriFen.Contacts;
using SyriFen.Database;
using SyriFen.Library;
using SyriFen.YA;
using Xunit;

namespace YA.Tests
{
	public class UpgradeTests
	{
		[Fact]
		public void AnOlderDataFolderIsTakenOverWithItsContacts()
		{
			string root = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
			try
			{
				string old = Path.Combine(root, "YA4.1");
				DbTools.CreateDatabase(old, "ya.mdb");
				DbSettings settings = new DbSettings();
				settings.Path = Path.Combine(old, "ya.mdb");
				new ContactManager(settings).CreateContact(new Contact("Ada", "Lovelace"));
				Store store = new Store(Path.Combine(old, "ya.cfg"));
				store.Load();
				store["SyriFen.Framework.DatabaseStoreService"] = settings;
				store.Save();

				typeof(UpdateSettings).GetMethod("UpdateFrom", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { root, "4.1" });

				Store upgraded = new Store(Path.Combine(root, "YA", "ya.cfg"));
				upgraded.Load();
				DbSettings moved = (DbSettings)upgraded["SyriFen.Framework.DatabaseStoreService"];
				Assert.Equal(Path.Combine(root, "YA", "ya.mdb"), moved.Path);
				IContact[] contacts = new ContactManager(moved).GetContacts(new ContactFilter());
				Assert.Single(contacts);
				Assert.Equal("Lovelace", contacts[0].LastName);
			}
			finally
			{
				if (Directory.Exists(root))
					Directory.Delete(root, true);
			}
		}
	}
}

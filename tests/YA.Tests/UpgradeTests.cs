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
				// An older version's table: ContactManager's own column sizes, narrower than the client's.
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
				// Read as the client's contacts service reads it at start, which widens the older
				// table's columns to its own.
				ContactsService service = ContactsService.Instance;
				service.SetDatabase(moved);
				IContact[] contacts = service.GetContacts(new ContactFilter());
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

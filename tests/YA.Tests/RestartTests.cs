using System;
using System.IO;
using SyriFen.Contacts;
using SyriFen.Database;
using Xunit;

namespace YA.Tests
{
	public class RestartTests
	{
		[Fact]
		public void AContactStoredBeforeARestartIsListedAfterIt()
		{
			string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
			try
			{
				DbTools.CreateDatabase(folder, "ya.mdb");
				DbSettings settings = new DbSettings();
				settings.Path = Path.Combine(folder, "ya.mdb");
				new ContactManager(settings).CreateContact(new Contact("Ada", "Lovelace"));

				ContactManager restarted = new ContactManager(settings);

				IContact[] contacts = restarted.GetContacts(new ContactFilter());
				Assert.Single(contacts);
				Assert.Equal("Lovelace", contacts[0].LastName);
			}
			finally
			{
				if (Directory.Exists(folder))
					Directory.Delete(folder, true);
			}
		}
	}
}

using System;
using System.IO;
using SyriFen.Contacts;
using SyriFen.Database;
using Xunit;

namespace YA.Tests
{
	public class ContactManagerTests
	{
		[Fact]
		public void AContactStoredWithAPhoneNumberIsFoundByThatNumber()
		{
			string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
			try
			{
				DbTools.CreateDatabase(folder, "contacts.mdb");
				DbSettings settings = new DbSettings();
				settings.Path = Path.Combine(folder, "contacts.mdb");
				ContactManager manager = new ContactManager(settings);

				IContact contact = new Contact("Ada", "Lovelace");
				contact.Phones = new IPhone[] { new Phone("Work", "5551234") };
				manager.CreateContact(contact);

				IContactFilter filter = new ContactFilter();
				filter.Contact.Phones = new IPhone[] { new Phone("", "5551234") };
				IContact[] found = manager.GetContacts(filter);

				Assert.Single(found);
				Assert.Equal("Lovelace", found[0].LastName);
				Assert.Equal("5551234", found[0].Phones[0].Number);
			}
			finally
			{
				if (Directory.Exists(folder))
					Directory.Delete(folder, true);
			}
		}

		[Fact]
		public void GroupsAreListedByName()
		{
			string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
			try
			{
				DbTools.CreateDatabase(folder, "contacts.mdb");
				DbSettings settings = new DbSettings();
				settings.Path = Path.Combine(folder, "contacts.mdb");
				ContactManager manager = new ContactManager(settings);

				manager.CreateGroup(new Group("Suppliers"), null);
				manager.CreateGroup(new Group("Family"), null);

				IGroup[] groups = manager.GetGroups(null);

				Assert.Equal(new[] { "Family", "Suppliers" }, Array.ConvertAll(groups, g => g.Name));
			}
			finally
			{
				if (Directory.Exists(folder))
					Directory.Delete(folder, true);
			}
		}

		[Fact]
		public void AContactIsFoundByItsNumberWrittenWithSeparatorsAndByItsGroupNameInAnyCase()
		{
			string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
			try
			{
				DbTools.CreateDatabase(folder, "contacts.mdb");
				DbSettings settings = new DbSettings();
				settings.Path = Path.Combine(folder, "contacts.mdb");
				ContactManager manager = new ContactManager(settings);
				IGroup family = manager.CreateGroup(new Group("Family"), null);
				IContact contact = new Contact("Ada", "Lovelace");
				contact.Phones = new IPhone[] { new Phone("Work", "555-1234") };
				manager.CreateContact(contact, family);

				IContactFilter byNumber = new ContactFilter();
				byNumber.Contact.Phones = new IPhone[] { new Phone("", "5551234") };
				IContactFilter byGroup = new ContactFilter();
				byGroup.Group.Name = "FAMILY";

				Assert.Single(manager.GetContacts(byNumber));
				Assert.Single(manager.GetContacts(byGroup));
			}
			finally
			{
				if (Directory.Exists(folder))
					Directory.Delete(folder, true);
			}
		}

		[Fact]
		public void AContactMovedToAnotherGroupIsListedThereOnly()
		{
			string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
			try
			{
				DbTools.CreateDatabase(folder, "contacts.mdb");
				DbSettings settings = new DbSettings();
				settings.Path = Path.Combine(folder, "contacts.mdb");
				ContactManager manager = new ContactManager(settings);
				IGroup family = manager.CreateGroup(new Group("Family"), null);
				IGroup work = manager.CreateGroup(new Group("Work"), null);
				IContact contact = new Contact("Ada", "Lovelace");
				manager.CreateContact(contact, family);

				manager.MoveContact(contact, family, work);

				Assert.Equal(new[] { work.ID }, manager.GetGroupIdsForContact(contact));
			}
			finally
			{
				if (Directory.Exists(folder))
					Directory.Delete(folder, true);
			}
		}
	}
}

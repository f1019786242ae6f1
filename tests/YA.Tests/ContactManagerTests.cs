using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using SyriFen.BootStrapper;
using SyriFen.Contacts;
using SyriFen.Controls.ListViewControl;
using SyriFen.Database;
using SyriFen.Framework;
using SyriFen.YA3;
using SyriFen.YA3.Services;
using SyriFen.YA3.Shutters.ContactShutter;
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

		[Fact]
		public void AContactDraggedOntoAGroupOfTheContactPanelIsMovedThere()
		{
			InContactPanel(panel => Assert.Equal("Family", panel.DragContactOntoGroup("Lovelace", "Family")));
		}

		[Fact]
		public void AContactSearchForANumberThroughTheActionListListsTheContactOfThatNumberOnly()
		{
			InContactPanel(panel =>
			{
				Assert.Equal(new[] { "Ada Lovelace" }, panel.SearchByNumber("5551234"));
				Assert.Empty(panel.SearchByNumber("5559999"));
			});
		}

		[Fact]
		public void AFavouritePhoneWithAnAccountCodeRemovedFromTheFavouritesMenuIsAFavouriteNoMore()
		{
			InContactPanel(panel => Assert.False(panel.RemoveFavouritePhone("5551234", "99")));
		}

		private static void InContactPanel(Action<ContactPanel> test)
		{
			AppDomainSetup setup = new AppDomainSetup();
			setup.ApplicationBase = AppDomain.CurrentDomain.BaseDirectory;
			setup.ConfigurationFile = AppDomain.CurrentDomain.SetupInformation.ConfigurationFile;
			// The contact panel's services are singletons, so the client gets a domain of its own.
			AppDomain domain = AppDomain.CreateDomain("ContactPanel", null, setup);
			try
			{
				test((ContactPanel)domain.CreateInstanceAndUnwrap(typeof(ContactPanel).Assembly.FullName, typeof(ContactPanel).FullName));
			}
			finally
			{
				TestRun.Unload(domain);
			}
		}
	}

	/// <summary>The contact panel of a client, its services booted as the boot manager does.</summary>
	public class ContactPanel : MarshalByRefObject
	{
		/// <summary>
		/// Drags the personal contact over the group's row and drops it there, as the mouse does, and
		/// gives the names of the groups (the personal root, the group) the contact is then in.
		/// </summary>
		public string DragContactOntoGroup(string lastName, string groupName)
		{
			IGroup root = BootWithPersonalRoot();
			ContactsService contacts = ContactsService.Instance;
			IGroup group = contacts.CreateGroup(new Group(groupName), root);
			IContact contact = new Contact("Ada", lastName);
			contacts.CreateContact(contact, root);

			App.MainUIThread.Execute(new MethodInvoker(delegate
			{
				ContactShutter shutter = new ContactShutter();
				shutter.Init();
				shutter.Show();
				ListViewContainer view = (ListViewContainer)shutter.Controls.Find("personalListView", true)[0];
				IRowData contactRow = null, groupRow = null;
				for (int i = 0; i < view.Controller.RowCount; i++)
				{
					IRowData row = null;
					view.Controller.GetRowAt(i, ref row);
					if (row.Label == groupName)
						groupRow = row;
					else
						contactRow = row;
				}
				view.Controller.Select(contactRow);
				Control target = view.GetRowControl(groupRow).Control;
				System.Drawing.Point point = target.PointToScreen(new System.Drawing.Point(5, 5));
				DragEventArgs e = new DragEventArgs(new DataObject(contactRow.DragData), 0, point.X, point.Y, DragDropEffects.Copy | DragDropEffects.Move, DragDropEffects.None);
				foreach (string handler in new string[] { "OnDragEnter", "OnDragOver", "OnDragDrop" })
					typeof(Control).GetMethod(handler, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(target, new object[] { e });
			}));
			// The controller moves the contact on a thread of its own.
			for (int i = 0; i < 100 && Array.IndexOf(contacts.GetGroupIdsForContact(contact), root.ID) >= 0; i++)
				System.Threading.Thread.Sleep(100);
			string groups = string.Empty;
			foreach (IGroup held in new IGroup[] { root, group })
				if (Array.IndexOf(contacts.GetGroupIdsForContact(contact), held.ID) >= 0)
					groups += held.Name;
			return groups;
		}

		/// <summary>
		/// Asks the action list to search the contacts for the number, as the Call History's Contact
		/// search does, and gives the names the contact panel's search results then list. The first
		/// call boots the panel with one personal contact, Ada Lovelace of number 555-1234.
		/// </summary>
		public string[] SearchByNumber(string number)
		{
			if (shutter == null)
			{
				IContact contact = new Contact("Ada", "Lovelace");
				contact.Phones = new IPhone[] { new Phone("Work", "555-1234") };
				ContactsService.Instance.CreateContact(contact, BootWithPersonalRoot());
			}
			List<string> names = new List<string>();
			App.MainUIThread.Execute(new MethodInvoker(delegate
			{
				if (shutter == null)
				{
					shutter = new ContactShutter();
					shutter.Init();
					shutter.Show();
				}
				ActionListService.Instance.ExecuteAction("SearchContactsByPhoneNumber", this, new object[] { number });
				ListViewContainer view = (ListViewContainer)shutter.Controls.Find("searchListView", true)[0];
				for (int i = 0; i < view.Controller.RowCount; i++)
				{
					IRowData row = null;
					view.Controller.GetRowAt(i, ref row);
					names.Add(row.Label);
				}
			}));
			return names.ToArray();
		}

		/// <summary>
		/// Builds the main menu's favourites from a personal contact whose favourite phone has the
		/// account code, removes that favourite as its context menu's Remove does, and gives whether
		/// the contact's phone is still a favourite.
		/// </summary>
		public bool RemoveFavouritePhone(string number, string accountCode)
		{
			IContact contact = new Contact("Ada", "Lovelace");
			IPhone phone = new Phone("Work", number, true);
			phone.AccountCodes = new IAccountCode[] { new AccountCode(accountCode) };
			contact.Phones = new IPhone[] { phone };
			ContactsService.Instance.CreateContact(contact, BootWithPersonalRoot());
			App.MainUIThread.Execute(new MethodInvoker(delegate
			{
				MainMenuStrip menu = new MainMenuStrip();
				menu.RefreshFavouritesMenu(new IContact[] { contact });
				ToolStripMenuItem favourites = (ToolStripMenuItem)typeof(MainMenuStrip).GetField("favouritesMenuItem", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(menu);
				ToolStripItem favourite = favourites.DropDownItems[0];
				favourite.GetType().GetMethod("OnDeleteMenuItemClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(favourite, new object[] { favourite, EventArgs.Empty });
			}));
			IContactFilter filter = new ContactFilter();
			filter.Contact.LastName = "Lovelace";
			return ContactsService.Instance.GetContacts(filter)[0].Phones[0].Favorite;
		}

		private ContactShutter shutter;

		/// <summary>Boots the services and makes the personal contacts' root group, which it gives.</summary>
		private IGroup BootWithPersonalRoot()
		{
			SyriFen.Branding.AppBrand.Initialize("YA.brf");
			StoreService.StoreLocation = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString(), "store.dat");
			foreach (IBootable service in new IBootable[] { StoreService.Instance, OfflineService.Instance, AppSettingsService.Instance, LanguageService.Instance,
				ActionListService.Instance, DatabaseStoreService.Instance, ContactsService.Instance, SyriFen.Controls.Services.AppearanceService.Instance,
				SyriFen.Presence.WiredRedService.WiredRedClientService.Instance, AdvisoryMessageService.Instance, SyriFen.YA3.Services.CorporateContactsSynchronizer.CorporateContactsSynchService.Instance,
				DiagnosticsUpdateService.Instance, PresenceService.Instance, SyriFen.MSN.MSNMessengerService.Instance, ContactDisplaySettingsService.Instance })
				service.Initialize();
			// Working offline, as in demonstration mode: the panel does not wait for the corporate directory.
			OfflineService.Instance.SetOffline(this, true, false);
			ContactsService contacts = ContactsService.Instance;
			Group personal = new Group(Globals.PersonalContactsRootName);
			personal.GroupType = GroupType.Personal;
			return contacts.CreateGroup(personal, null, OperationContext.DontCare);
		}
	}
}

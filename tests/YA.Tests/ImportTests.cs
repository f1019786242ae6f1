using System;
using System.Collections;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using Act.Framework;
using Domino;
using SyriFen.Contacts;
using SyriFen.Database;
using SyriFen.DesktopAssistant.PIM;
using SyriFen.Framework;
using SyriFen.PIM;
using SyriFen.PIM.DragAndDrop;
using SyriFen.PIMFramework.Services;
using SyriFen.YA3;
using SyriFen.YA3.ContactImportCheckerService;
using SyriFen.YA3.Library;
using SyriFen.YA3.Shutters.ContactShutter;
using Xunit;

namespace YA.Tests
{
	public class ImportTests
	{
		// The Notes client of the Domino stand-in, installed.
		private class NotesClient : SyriFen.PIM.LotusNotes.INotesSessionProvider
		{
			public NotesSession Session { get { return new NotesSessionClass(); } }
			public bool IsInstalled { get { return true; } }
		}

		// Imports every contact of the source's folders into the personal contacts, as the contact
		// importer does: the folders are walked by ContactIterator, the address-book items turned
		// into contacts and handed to the import checker; with synchronise the next start's PIM
		// synchronisation runs over what was stored; returns the contacts found by the number.
		private static IContact[] ImportAndFind(IPIMSource source, string number, bool synchronise = false)
		{
			string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
			try
			{
				DbTools.CreateDatabase(folder, "contacts.mdb");
				DbSettings settings = new DbSettings();
				settings.Path = Path.Combine(folder, "contacts.mdb");
				ContactsService contacts = ContactsService.Instance;
				contacts.SetDatabase(settings);
				if (!App.ServiceRegistry.IsRegistered(typeof(ContactsService).FullName))
					App.ServiceRegistry.Add(typeof(ContactsService).FullName, contacts);
				Group personal = new Group(Globals.PersonalContactsRootName);
				personal.GroupType = GroupType.Personal;
				IGroup group = contacts.CreateGroup(personal, null, OperationContext.DontCare);

				source.Open();
				ContactIterator iterator = new ContactIterator();
				iterator.AddTask((IFolder)source.GetObject(WellKnownObject.RootFolder), true);
				ArrayList items = new ArrayList();
				for (object item = iterator.Dequeue(); item != null; item = iterator.Dequeue())
				{
					if (item is IAddressBookItem)
						items.Add(item);
				}
				iterator.Dispose();
				ContactImportChecker.Instance.ProcessImports(ContactShutterUtilities.ConvertAddressBookItemsToContacts(items), group, false);
				if (synchronise)
				{
					// The next start's PIM synchronisation: the pass the service starts is run to its
					// end on this thread (the invoker hands it over from the service's own thread).
					if (PIMViewSource.Find(source.Name) == null)
						new PIMViewSource(source).Add();
					PIMSynchronizerService sync = PIMSynchronizerService.Instance;
					sync.Initialize();
					typeof(PIMSynchronizerService).GetMethod("StartUpdate", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(sync, null);
					sync.Shutdown();
				}

				Assert.Single(contacts.GetContactsInGroup(group));
				IContactFilter filter = new ContactFilter();
				filter.Contact.Phones = new IPhone[] { new Phone("", number) };
				return contacts.GetContacts(filter);
			}
			finally
			{
				source.Close();
				if (Directory.Exists(folder))
					Directory.Delete(folder, true);
			}
		}

		[Fact]
		public void APersonOfTheNotesAddressBookIsImportedAndFoundByNumber()
		{
			NotesSession.Version = "Release 7.0.3";
			NotesDatabase book = new NotesDatabase(string.Empty, "names.nsf", "Personal Address Book");
			book.IsPrivateAddressBook = true;
			NotesDocument person = book.CreateDocument();
			person.ReplaceItemValue("FirstName", "Nora");
			person.ReplaceItemValue("LastName", "Notesworth");
			person.ReplaceItemValue("PhoneLabel_1", "Business");
			person.ReplaceItemValue("OfficePhoneNumber", "5552001");
			book.CreateView("Contacts").Documents.Add(person);
			lock (NotesSession.LocalDatabases)
				NotesSession.LocalDatabases.Add(book);
			try
			{
				IContact[] found = ImportAndFind(SyriFen.PIM.LotusNotes.TestFacility.CreateSource(new NotesClient()), "5552001");

				Assert.Equal("Notesworth", Assert.Single(found).LastName);
			}
			finally
			{
				lock (NotesSession.LocalDatabases)
					NotesSession.LocalDatabases.Remove(book);
			}
		}

		[Fact]
		public void AContactOfTheConfiguredActDatabaseIsImportedKeptByTheStartUpSynchronisationAndFoundByNumberOnce()
		{
			ActDatabase database = new ActDatabase("Contacts.pad", null);
			database.Users["Chris"] = "secret";
			Act.Framework.Contacts.Contact contact = new Act.Framework.Contacts.Contact();
			contact.FirstName = "Arthur";
			contact.LastName = "Actman";
			contact.Fields["TBL_CONTACT.BUSINESS_PHONE"] = "5553001";
			database.Contacts.Add(contact);
			ActDatabase.Publish(database);
			IPIMSource source = PIMSources.Act;
			// ACT! counts as installed when its install folder (registry) holds its program; the
			// test stands in for that check as the Notes test facility does.
			source.GetType().GetProperty("IsInstalled").SetValue(source, true, null);
			PIMConfig config = new PIMConfig();
			config["FileName"].Data = "Contacts.pad";
			config["UserName"].Data = "Chris";
			config["Password"].Data = "secret";
			source.Configuration = config;

			IContact[] found = ImportAndFind(source, "5553001", true);

			Assert.Equal("Actman", Assert.Single(found).LastName);
			Assert.Equal("5553001", Assert.Single(found[0].Phones).Number);
		}

		// A drag from the address book, registered as the client's start does, whose flat buffer is
		// no stream, so the entry is read from its text; the drop targets (dashboard, dial box) take
		// its numbers.
		[Fact]
		public void TheNumberOfAnAddressBookEntryDraggedAsTextEndingInANewLineReachesTheDropTarget()
		{
			DragSourceManager.RegisterDragSourceFactory(new AddressBookDragSourceFactory());
			DataObject data = new DataObject();
			data.SetData("WABFlatBuffer", "");
			data.SetData(DataFormats.Text, "Ada Lovelace\r\nBusiness: 555-1234\r\n");

			ArrayList numbers = DragTools.NumbersFromDragEventArgs(new DragEventArgs(data, 0, 0, 0, DragDropEffects.Copy, DragDropEffects.None));

			Assert.Equal("555-1234", ((IPhone)Assert.Single(numbers)).Number);
		}

		// An import of ten entries or fewer shows no progress window; its end still calls the
		// contact panel back and releases the form.
		[Fact]
		public void TheEndOfASmallImportCallsBackWithoutAProgressWindow()
		{
			int completed = 0;
			ContactImportProgressForm form = new ContactImportProgressForm(delegate { completed++; });
			IImportController controller = form;
			controller.Status = new ImportStatus("Ada Lovelace", 1, 1);
			controller.Status = new ImportStatus(true);

			Assert.Equal(1, completed);
			Assert.True(form.IsDisposed);
		}

		// The ACT! configuration window's OK stops listening for the plug-in, reopens the source and
		// listens again: the plug-in's window goes and comes back under the name the plug-in sends to.
		[Fact]
		public void AContactOfTheOutlookContactsFolderIsImportedAndFoundByNumber()
		{
			// Outlook's MAPI provider (MAPI32.DLL, whose stand-in is in libYAWin32.so) reads what the
			// store holds from Outlook's data file at logon, under XDG_CONFIG_HOME as Mono's
			// ApplicationData is.
			string config = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
			string oldConfig = Environment.GetEnvironmentVariable("XDG_CONFIG_HOME");
			Directory.CreateDirectory(Path.Combine(config, "Microsoft", "Outlook"));
			File.WriteAllText(Path.Combine(config, "Microsoft", "Outlook", "outlook.txt"),
				"[contact]\nFirstName=Olive\nLastName=Outlander\nBusinessTelephoneNumber=5554001\n");
			Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", config);
			try
			{
				IContact[] found = ImportAndFind(SyriFen.PIM.OutlookEx.TestFacility.CreateSource(MAPISharp.MAPI.Create()), "5554001");

				Assert.Equal("Outlander", Assert.Single(found).LastName);
			}
			finally
			{
				Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", oldConfig);
				Directory.Delete(config, true);
			}
		}
	}
}

using System;
using System.Collections;
using System.IO;
using System.Threading;
using SyriFen.Contacts;
using SyriFen.Search.Engine;
using SyriFen.Search.PIMSearch;
using Xunit;

namespace YA.Tests
{
	public class SearchTests
	{
		// A PIM address book of two contacts, read the way the program's PIM sources are read.
		private class AddressBook : PIMDataSource, IDataSourceFactory
		{
			private readonly Hashtable contacts = new Hashtable();
			private IEnumerator next;

			public AddressBook()
			{
				Add("ada", "Ada", "Lovelace", "555-1234");
				Add("alan", "Alan", "Turing", "555-9876");
			}

			private void Add(string id, string first, string last, string number)
			{
				PIMContact pimContact = new PIMContact(id);
				IContact contact = pimContact;
				contact.FirstName = first;
				contact.LastName = last;
				contact.Phones = new IPhone[] { new Phone("Work", number) };
				contacts[id] = pimContact;
			}

			public override bool Init() { next = contacts.Values.GetEnumerator(); return true; }
			public override PIMContact GetNextContact() { return next.MoveNext() ? (PIMContact)next.Current : null; }
			public override PIMContact GetContactByID(string id) { return (PIMContact)contacts[id]; }
			public override bool ShowContact(string id) { return false; }

			// PIMDataSource.Rewind calls GCTools.EmptyProcessWorkingSetSize, whose kernel32 call
			// Mono cannot bind (EntryPointNotFoundException), so every PIM index run ends in Error;
			// reported as a fault, left out here so that the engine's own job is what is tested.
			public override int Rewind() { return 0; }
			public IDataSource CreateDataSource(object parameters) { return this; }
		}

		[Fact]
		public void TheEngineIndexesARegisteredPimSourceAndFindsAContactByPhoneNumber()
		{
			string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
			try
			{
				DtsSearchEngine engine = new DtsSearchEngine();
				engine.Init();
				engine.RegisterDataSourceFactory("generic", new AddressBook());
				IIndexParameters[] indexes = { new IndexParameters(folder, "generic", null, null, null) };

				IndexingCompleteEventArgs indexed = null;
				ManualResetEvent indexDone = new ManualResetEvent(false);
				engine.IndexingComplete += delegate(object sender, IndexingCompleteEventArgs args) { indexed = args; indexDone.Set(); };
				engine.Index(indexes, null);
				Assert.True(indexDone.WaitOne(60000));
				Assert.Null(indexed.Exception);
				Assert.Equal(IndexingCompletionCode.Finish, indexed.CompletionCode);

				ISearchResults found = null;
				ManualResetEvent searchDone = new ManualResetEvent(false);
				PIMFilter filter = new PIMFilter();
				filter.PhoneNumber = "5551234";
				engine.Search(indexes, filter, delegate(ISearchResults results) { found = results; searchDone.Set(); });
				Assert.True(searchDone.WaitOne(60000));

				Assert.Null(found.Exception);
				Assert.Equal(SearchCompletionCode.OK, found.CompletionCode);
				PIMContact contact = Assert.IsType<PIMContact>(Assert.Single(found.Items));
				Assert.Equal("ada", contact.PimID);
				Assert.Equal("Lovelace", ((IContact)contact).LastName);
			}
			finally
			{
				if (Directory.Exists(folder))
					Directory.Delete(folder, true);
			}
		}

		[Fact]
		public void APimSourceRegisteredAgainAfterItsUnregisterCanBeUnregisteredAgainAndIsSavedOnce()
		{
			PIMIndex index = new PIMIndex(new PIMIndexSettings());
			index.RegisterPIMDataSource("generic", "Address book", null);
			index.UnregisterPIMDataSource("generic");
			index.RegisterPIMDataSource("generic", "Address book", null);

			index.UnregisterPIMDataSource("generic");

			Assert.Single(index.IndexSettings.IndexParameterArray);
		}
	}
}

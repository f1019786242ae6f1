using System;

using SyriFen.BootStrapper;
using SyriFen.Contacts;
using SyriFen.Framework;
using SyriFen.PIMSearch;
using SyriFen.Search.Engine;
using SyriFen.Search.KMSearch;
using SyriFen.YA3.Services;

namespace SyriFen.KMCore
{
	/// <summary>
	/// Boot service that owns the knowledge management index. The index settings are kept in the
	/// store under this type's full name and saved whenever they change or an indexing job ends.
	/// </summary>
	[Bootable(BootableType.Service)]
	[Prerequisite("SyriFen.Framework.StoreService")]
	[Prerequisite("SyriFen.Contacts.ContactsService")]
	[Prerequisite("SyriFen.DesktopAssistant.PIM.PIMServices")]
	[Prerequisite("SyriFen.YA3.Services.ContactDisplaySettingsService")]
	public class KMService : StandardService, IBootable
	{
		private static KMService instance = null;

		private StoreService storeService = null;
		private KMIndex kmIndex = null;

		private KMService()
		{
			started = false;
		}

		public static KMService Instance
		{
			get
			{
				lock(typeof(KMService))
				{
					if (instance == null)
					{
						instance = new KMService();
					}

					return instance;
				}
			}
		}

		/// <summary>
		/// The knowledge management index; null until the service has started.
		/// </summary>
		public KMIndex KMIndex
		{
			get { return kmIndex; }
		}

		#region IBootable Members

		public string ID
		{
			get { return "Knowledge Management Service"; }
		}

		public void Initialize()
		{
			lock(this)
			{
				if (!started)
				{
					string thisservice = this.GetType().FullName;

					storeService = (StoreService)App.ServiceRegistry.Lookup(typeof(StoreService).FullName);
					ContactsService contactsService = (ContactsService)App.ServiceRegistry.Lookup(typeof(ContactsService).FullName);
					PIMIndexService pimIndexService = (PIMIndexService)App.ServiceRegistry.Lookup(typeof(PIMIndexService).FullName);

					// Settings saved by an earlier run are restored; without them the defaults apply.
					KMIndexSettings settings = storeService[thisservice] as KMIndexSettings;
					if (settings == null)
					{
						settings = new KMIndexSettings();
					}

					kmIndex = new KMIndex(settings, pimIndexService.PIMIndex, contactsService);
					// Contacts found by a search are named the way the rest of the client names them.
					kmIndex.KMToDisplayName = new KMToDisplayNameDelegate(ContactDisplaySettingsService.Instance.DisplayName);
					kmIndex.KMSettingsChanged += new EventHandler(OnKMSettingsChanged);
					kmIndex.IndexingComplete += new IndexingCompleteEventHandler(OnIndexingComplete);

					App.ServiceRegistry.Add(thisservice, this);

					started = true;
				}
			}
		}

		public void Shutdown()
		{
			lock(this)
			{
				if (started)
				{
					kmIndex.KMSettingsChanged -= new EventHandler(OnKMSettingsChanged);
					kmIndex.IndexingComplete -= new IndexingCompleteEventHandler(OnIndexingComplete);
					SaveSettings();

					started = false;
				}
			}
		}

		#endregion

		private void SaveSettings()
		{
			storeService[this.GetType().FullName] = kmIndex.KMIndexSettings;
		}

		private void OnKMSettingsChanged(object sender, EventArgs e)
		{
			SaveSettings();
		}

		/// <summary>
		/// The index records the last indexing dates when a job ends; they are saved with the
		/// settings so the auto-indexing schedule carries over to the next start.
		/// </summary>
		private void OnIndexingComplete(object sender, IndexingCompleteEventArgs args)
		{
			SaveSettings();
		}
	}
}

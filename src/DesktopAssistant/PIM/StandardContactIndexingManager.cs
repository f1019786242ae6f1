/*
 * Adds storage to the indexing manager: settings are read from the store at construction, with
 * defaults from the natural locations when none are saved. They are written back when indexing
 * finishes and on every settings change. A change to the location list also restarts indexing. The
 * constructor registers a PIMIndexService over the index.
 */
using System;

using SyriFen.Library;
using SyriFen.Search.Engine;
using SyriFen.Branding;
using SyriFen.Framework;
using SyriFen.PIMSearch;

namespace SyriFen.DesktopAssistant.PIM
{
	public class StandardContactIndexingManager: ContactIndexingManager
	{
		private const string SettingsID="ContactIndexingSettings";
		
		private static IStore GetStore()
		{
			return (IStore)App.ServiceRegistry.Lookup("SyriFen.Framework.StoreService");
		}

		private static ContactIndexingSettings GetDefaultSettings()
		{
			ContactIndexingSettings sets=new ContactIndexingSettings();
			sets.TreeInfo=PIMTools.GetNaturalLocations();
			sets.Locations=PIMTools.ExtractLocations(sets.TreeInfo);
			return sets;
		}
		
		private static ContactIndexingSettings GetSavedSettings()
		{
			IStore store=GetStore();
			ContactIndexingSettings sets=(ContactIndexingSettings)store[SettingsID];
			// When nothing is saved, defaults come from the natural location tree and the
			// locations drawn from it.
			if (sets==null){
				return GetDefaultSettings();
			}
			return sets;
		}

		public void SaveSettings()
		{
			IStore store=GetStore();
			store[SettingsID]=Settings;
		}

		public StandardContactIndexingManager(): base(GetSavedSettings())
		{
			PIMIndexService pimService=new PIMIndexService(Index);
			App.ServiceRegistry.Add(pimService.GetType().FullName, pimService);
		}
		
		protected override void OnIndexingFinished()
		{
			// Settings are saved before Activity fires, so listeners see the stored schedule time.
			SaveSettings();
			base.OnIndexingFinished();
		}
		
		protected override void OnSettingsChanged(ContactIndexingSettings oldSettings)
		{
			SaveSettings();
			// Settings are saved on every change, but reindexing starts only when the location
			// lists differ.
			if (!PIMTools.CompareLocationLists(Settings, oldSettings)){
				StartIndexing();
			}
		}
	}
}

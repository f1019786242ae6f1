/*
 * Wraps a PIMIndex that indexes contacts from the locations listed in ContactIndexingSettings, and
 * raises an Activity event when indexing starts or finishes. The constructor builds the index,
 * registers this object as its data source factory and applies the settings. RealizeSettings
 * pushes the interval, time and locations into the index, and it runs again on every StartIndexing
 * and every settings change. When the index asks for a source, CreateDataSource hands back a
 * ContactIndexingSource built over the current locations.
 */
using System;

using SyriFen.Library;
using SyriFen.Contacts;
using SyriFen.Search.Engine;
using SyriFen.Search.PIMSearch;

namespace SyriFen.DesktopAssistant.PIM
{
	public class ContactIndexingManager: IDataSourceFactory, IDisposable
	{
		/// <summary>
		/// One name serves as the factory key, the data source key and the active index, so all
		/// three registrations point at this object.
		/// </summary>
		private const string DataSourceName="generic";
		
		private ContactIndexingSettings settings;
		private PIMIndex index;
		
		private EventHandler activity;
		
		private void OnIndexingStarted(object sender, EventArgs e)
		{
			Application.Log.LogInfo("ContactIndexingManager", "Started Indexing.");
			OnIndexingStarted();
		}
		
		private void OnIndexingFinished(object sender, IndexingCompleteEventArgs args)
		{
			Application.Log.LogInfo("ContactIndexingManager", "Finished Indexing.");
			// With a positive daily interval, the index's AutoIndexTime is copied back into the
			// settings, so saved settings follow the schedule the index keeps.
			if (settings.Interval.Days>0){
				settings.Time =index.AutoIndexTime;
			}
			OnIndexingFinished();
		}
		
		private void RealizeSettings()
		{
			// Auto indexing is switched off while the interval and time change, then switched on
			// only for an interval of at least one whole day and at least one location; a 12-hour
			// interval has Days 0 and leaves it off.
			index.AutoIndexEnabled=false;
			index.ActivePIMIndex=DataSourceName;
			index.AutoIndexInterval=settings.Interval;
			index.AutoIndexTime=settings.Time;
			index.AutoIndexEnabled=settings.Interval.Days>0 && settings.Locations.Count>0;
		}
		
		private void SetupIndex()
		{
			index=new PIMIndex(new PIMIndexSettings());
			index.RegisterDataSourceFactory(DataSourceName, this);
			index.RegisterPIMDataSource(DataSourceName, String.Empty, new Legacy.DataSourceParameters(DataSourceName));
			index.IndexingStarted+=new EventHandler(OnIndexingStarted);
			index.IndexingFinished+=new PIMIndex.IndexingFinishedHandler(OnIndexingFinished);
			RealizeSettings();
		}
		
		public ContactIndexingManager(ContactIndexingSettings settings)
		{
			if (settings==null)
				throw new ArgumentNullException("settings");

			this.settings=settings;
			SetupIndex();
		}

		public virtual void StartIndexing()
		{
			// Any running pass is cancelled and the settings are applied again, so the new pass
			// uses the current interval and locations.
			index.CancelIndexing();
			RealizeSettings();
			index.IndexActivePIM();
		}

		public virtual void StopIndexing()
		{
			index.CancelIndexing();
		}
		
		public bool IsIndexing 
		{
			get{ return index.IndexingNow; }
		}
		
		public PIMIndex Index {
			get { return index; }
		}
		
		public ContactIndexingSettings Settings
		{
			get{ return settings; }
			
			set
			{
				// The previous settings go to OnSettingsChanged so a subclass can compare old and
				// new.
				ContactIndexingSettings old=settings;
				settings = value;
				RealizeSettings();
				OnSettingsChanged(old);
			}
		}

		public void StoreSettings()
		{
		}

		public event EventHandler Activity
		{
			// Synchronized locks the instance, so concurrent subscribe and unsubscribe calls do
			// not lose handlers.
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
			add { this.activity += value; }
			[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)] 
			remove { this.activity -= value; }
		}
		
		protected virtual void OnSettingsChanged(ContactIndexingSettings oldSettings)
		{
		}
		
		protected virtual void OnIndexingStarted()
		{
			// Start and finish raise the same Activity event with empty args, so listeners must
			// read IsIndexing to tell them apart.
			Events.FireAsync(activity, this, new EventArgs());
		}
	
		protected virtual void OnIndexingFinished()
		{
			Events.FireAsync(activity, this, new EventArgs());
		}

		IDataSource IDataSourceFactory.CreateDataSource(object dataSourceParameters)
		{
			// A new source is built on each call from the current Locations, so a changed location
			// list takes effect on the next pass.
			return new ContactIndexingSource(index, settings.Locations);
		}

		public void Dispose()
		{
			index.CancelIndexing();
		}
	}
}

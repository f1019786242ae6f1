/*
 * Keeps a registry of data sources for the search engine it extends, keyed by type ID, picks one
 * as the active index, and runs that index on a schedule. Registering a source reuses index
 * parameters loaded from settings or creates defaults under the user data directory; unregistering
 * parks the entry so IndexSettings can still persist it. A 15-second timer checks whether
 * auto-indexing is enabled and due, pauses itself and indexes the active source; the engine's
 * IndexingComplete event moves the due time past now and restarts the timer. Shared state is
 * guarded by lockObj, and each settings change raises IndexSettingsChanged.
 */
using System;
using System.Threading;
using System.Collections;
using System.IO;
using SyriFen.Contacts;
using SyriFen.Utilities;
using SyriFen.Application;
using SyriFen.Application.BootStrapper;
using SyriFen.Search.Engine;

namespace SyriFen.Search.PIMSearch
{
	  [Bootable(BootableType.Service)]
	  [Prerequisite("SyriFen.Search.PIMSearch.PIMSearchService")]
	  
	  public class PIMIndex : DtsSearchEngine
	  {

		    #region Private variables
		    /// <summary>
		    /// Registered sources: type ID string to PIMIndexParameters, whose IndexParameters may
		    /// still be null just after registration.
		    /// </summary>
		    private readonly Hashtable indexes;
		    /// <summary>
		    /// Entries removed by UnregisterPIMDataSource, kept so IndexSettings still writes their
		    /// parameters out; registering the same type ID drops the entry again.
		    /// </summary>
		    private readonly Hashtable unregisteredIndexes;
		    /// <summary>
		    /// Parameters loaded from settings at construction; RegisterPIMDataSource looks here by
		    /// data source type ID before creating defaults. The constructor replaces the first
		    /// empty list with a copy of the settings array.
		    /// </summary>
		    private readonly System.Collections.ArrayList storedIndexParameters;
		    private readonly System.Threading.Timer autoIndexTimer;
		    /// <summary>
		    /// Guards the registries, the active index and the schedule fields; Monitor locks are
		    /// reentrant, so locked methods may call the locking property accessors.
		    /// </summary>
		    private readonly object lockObj = new object();
		    /// <summary>
		    /// Type ID used by IndexActivePIM; it can name a source that is no longer registered,
		    /// in which case ActivePIMIndex reads as empty.
		    /// </summary>
		    private string activePIMIndex = "";
		    /// <summary>
		    /// Timer due time and period in milliseconds, so the schedule is checked every 15
		    /// seconds.
		    /// </summary>
		    private readonly long timerPeriod = 15000;
		    /// <summary>
		    /// Step added to the due time after each run; zero leaves the due time unchanged.
		    /// </summary>
		    private System.TimeSpan autoIndexInterval;
		    /// <summary>
		    /// Next moment auto-indexing becomes due, compared against local DateTime.Now.
		    /// </summary>
		    private System.DateTime autoIndexTime;
		    private bool autoIndexEnabled;
		    #endregion

		    #region Constructors
		    /// <summary>
		    /// settings must be non-null with a non-null IndexParameterArray, which the ArrayList
		    /// copy requires. The timer starts here with its first check 15 s later, and
		    /// IndexingComplete is subscribed before base.Init.
		    /// </summary>
		    public PIMIndex(PIMIndexSettings settings)
		    {
			      indexes = new Hashtable();
			      unregisteredIndexes = new Hashtable();
			      storedIndexParameters = new System.Collections.ArrayList();
			      activePIMIndex = settings.ActiveIndex;
			      autoIndexEnabled = settings.AutoIndexEnabled;
			      autoIndexInterval = settings.AutoIndexInterval;
			      autoIndexTime = settings.AutoIndexTime;
			      storedIndexParameters = new ArrayList(settings.IndexParameterArray);
			      autoIndexTimer = new System.Threading.Timer(new System.Threading.TimerCallback(AutoIndexTimerCallBack), null, timerPeriod, timerPeriod);
			      base.IndexingComplete += new IndexingCompleteEventHandler(OnSearchServiceIndexingComplete);
			      base.Init();
		    }
		    /// <summary>
		    /// Shuts the base engine down when the garbage collector finalizes the object.
		    /// </summary>
		    ~PIMIndex()
		    {
			      base.Shutdown();
		    }
		    #endregion

		    #region Delegates

		    /// <summary>
		    /// Signature of IndexingFinished; the args come unchanged from the engine's
		    /// IndexingComplete.
		    /// </summary>
		    public delegate void IndexingFinishedHandler(object sender, IndexingCompleteEventArgs args);
		    #endregion

		    #region Special Accessors
		    /// <summary>
		    /// Builds a new settings object on each read. Both registered and parked entries are
		    /// included, so parameters of a source that is unregistered at save time are still
		    /// restored. The array holds the live IIndexParameters objects, not copies.
		    /// </summary>
		    public PIMIndexSettings IndexSettings
		    {
			      get
			      {
				        PIMIndexSettings settings = new PIMIndexSettings();
				        settings.ActiveIndex = this.activePIMIndex;
				        settings.AutoIndexEnabled = this.autoIndexEnabled;
				        settings.AutoIndexInterval = this.autoIndexInterval;
				        settings.AutoIndexTime = this.autoIndexTime;
				        ArrayList parameterList = new ArrayList(indexes.Count + unregisteredIndexes.Count);
				        parameterList.AddRange(indexes.Values);
				        parameterList.AddRange(unregisteredIndexes.Values);
				        ArrayList indexParameterArray = new ArrayList(parameterList.Count);
				        foreach (PIMIndexParameters pimParameters in parameterList)
				        {
					          indexParameterArray.Add(pimParameters.IndexParameters);
				        }
				        // ToArray with an element type yields a real IIndexParameters[]; a plain
				        // ToArray() would give object[] and the cast would throw
				        // InvalidCastException.
				        settings.IndexParameterArray = (IIndexParameters[])indexParameterArray.ToArray(typeof(Engine.IIndexParameters));
				        return settings;
			      }
		    }

		    /// <summary>
		    /// The getter hides an active ID that is not registered. The setter accepts only a
		    /// registered ID or the empty string, ignores any other value, and raises
		    /// IndexSettingsChanged even when the value is unchanged.
		    /// </summary>
		    public string ActivePIMIndex
		    {
			      get
			      {
				        string result;
				        lock (lockObj)
				        {
					          if (indexes.Contains(activePIMIndex))
					          {
						            result = activePIMIndex;
					          }
					          else
					          {
						            result = string.Empty;
					          }
				        }
				        return result;
			      }
			      set
			      {
				        lock (lockObj)
				        {
					          if (indexes.Contains(value))
					          {
						            activePIMIndex = value;
						            OnIndexSettingsChanged(EventArgs.Empty);
					          }
					          else
					          {
						            if (value == string.Empty)
						            {
							              activePIMIndex = string.Empty;
							              OnIndexSettingsChanged(EventArgs.Empty);
						            }
					          }
				        }
			      }
		    }
		    public TimeSpan AutoIndexInterval
		    {
			      get
			      {
				        TimeSpan returnValue;
				        lock (lockObj)
				        {
					          returnValue = autoIndexInterval;
				        }
				        return returnValue;
			      }
			      // Assigning the same value does nothing; a negative span throws, while zero is
			      // allowed.
			      set
			      {
				        lock (lockObj)
				        {
					          if (autoIndexInterval != value)
					          {
						            if (value.Ticks >= 0)
						            {
							              autoIndexInterval = value;
							              OnIndexSettingsChanged(EventArgs.Empty);
						            }
						            else
						            {
							              throw new System.ArgumentOutOfRangeException("value", "AutoIndexInterval can not less than 0");
						            }
					          }
				        }
			      }
		    }
		    public System.DateTime AutoIndexTime
		    {
			      get
			      {
				        System.DateTime returnValue;
				        lock (lockObj)
				        {
					          returnValue = autoIndexTime;
				        }
				        return returnValue;
			      }
			      // Any DateTime is accepted; a past value makes auto-indexing due on the next
			      // timer tick.
			      set
			      {
				        lock (lockObj)
				        {
					          if (autoIndexTime != value)
					          {
						            autoIndexTime = value;
						            OnIndexSettingsChanged(EventArgs.Empty);
					          }
				        }
			      }
		    }
		    public bool AutoIndexEnabled
		    {
			      get
			      {
				        bool returnValue;
				        lock (lockObj)
				        {
					          returnValue = autoIndexEnabled;
				        }
				        return returnValue;
			      }
			      set
			      {
				        lock (lockObj)
				        {
					          if (autoIndexEnabled != value)
					          {
						            autoIndexEnabled = value;
						            OnIndexSettingsChanged(EventArgs.Empty);
					          }
				        }
			      }
		    }
		    public bool IndexingNow
		    {
			      get
			      {
				        bool result;
				        lock (lockObj)
				        {
					          result = this.IndexingInProgress();
				        }
				        return result;
			      }
		    }
		    #endregion

		    #region Public methods
		    /// <summary>
		    /// Stores a clone, so later edits by the caller do not reach the index. The object must
		    /// implement ICloneable or the cast throws. An unknown type ID throws, and an entry
		    /// with null IndexParameters is skipped silently. In every case that does not throw,
		    /// the event is raised after the lock is released.
		    /// </summary>
		    public void SetPIMDataSourceParameters(IDataSourceParameters dataSourceParameters, string typeID)
		    {
			      if (dataSourceParameters.DataSourceTypeID != typeID)
			      {
				        throw new Exception("Datasource Type ID passed as a parameter must match Type ID in index parameters object.");
			      }
			      lock (lockObj)
			      {
				        if (indexes.Contains(typeID))
				        {
					          PIMIndexParameters indexParameters = indexes[typeID] as PIMIndexParameters;
					          if (indexParameters != null && indexParameters.IndexParameters != null)
					          {
						            indexParameters.IndexParameters.DataSourceParameters = (IDataSourceParameters)((ICloneable)dataSourceParameters).Clone();
					          }
				        }
				        else
				        {
					          throw new Exception("Datasource Type ID is not associated with an index.");
				        }
			      }
			      OnIndexSettingsChanged(EventArgs.Empty);
		    }
		    /// <summary>
		    /// Returns a clone of the stored data source parameters, or null when the type ID is
		    /// unknown or its parameters are not filled.
		    /// </summary>
		    public IDataSourceParameters GetPIMDataSourceParameters(string typeID)
		    {
			      lock (lockObj)
			      {
				        if (indexes.Contains(typeID))
				        {
					          PIMIndexParameters indexParameters = indexes[typeID] as PIMIndexParameters;
					          if (indexParameters != null && indexParameters.IndexParameters != null)
					          {
						            return (IDataSourceParameters)((ICloneable)indexParameters.IndexParameters.DataSourceParameters).Clone();
					          }
					          else
					          {
						            return null;
					          }
				        }
				        return null;
			      }
		    }
		    /// <summary>
		    /// Returns the stored parameters object itself, not a copy, so changes made through it
		    /// are also seen by IndexSettings.
		    /// </summary>
		    public IIndexParameters GetPIMIndex(string typeID)
		    {
			      lock (lockObj)
			      {
				        if (indexes.Contains(typeID))
				        {
					          PIMIndexParameters indexParameters = indexes[typeID] as PIMIndexParameters;
					          if (indexParameters != null)
					          {
						            return indexParameters.IndexParameters;
					          }
				        }
				        return null;
			      }
		    }
		    /// <summary>
		    /// Only registered type IDs are listed, in Hashtable order, which is not defined.
		    /// </summary>
		    public string[] EnumeratePIMDataSources()
		    {
			      lock (lockObj)
			      {
				        IDictionaryEnumerator enumerator = indexes.GetEnumerator();
				        ArrayList pimList = new ArrayList(indexes.Count);
				        while (enumerator.MoveNext())
				        {
					          pimList.Add(enumerator.Key);
				        }
				        return pimList.ToArray(typeof(string)) as string[];
			      }
		    }
		    /// <summary>
		    /// An empty active ID is a no-op. Otherwise any running indexing is cancelled first,
		    /// then IndexingStarted is raised and a one-element parameter array is passed to Index.
		    /// Because this reads the field and not ActivePIMIndex, an active ID that is no longer
		    /// registered looks up null and throws.
		    /// </summary>
		    public void IndexActivePIM()
		    {
			      lock (lockObj)
			      {
				        if (activePIMIndex == string.Empty)
				        {
					          return;
				        }
				        PIMIndexParameters indexParameters = indexes[activePIMIndex] as PIMIndexParameters;
				        if (indexParameters != null && indexParameters.IndexParameters != null)
				        {
					          if (this.IndexingInProgress())
					          {
						            this.CancelIndexing();
					          }
					          IndexParameters[] indexParams = new IndexParameters[1] { indexParameters.IndexParameters as IndexParameters };
					          OnIndexingStarted(EventArgs.Empty);
					          Index(indexParams, null);
				        }
				        else
				        {
					          throw new Exception("Active PIM cannot be indexed. Empty or uninitialized index parameters.");
				        }
			      }
		    }
		    /// <summary>
		    /// Builds a throwaway data source through the factory for typeID and asks it to test
		    /// the parameters, without touching the registry. Any exception, including a
		    /// non-PIMDataSource result, is logged and turns into false.
		    /// </summary>
		    public bool TestPIMDataSourceParameters(IDataSourceParameters dataSourceParameters, string typeID)
		    {
			      IDataSourceFactory factory = this.GetDataSourceFactory(typeID);
			      try
			      {
				        PIMDataSource dataSource = (factory.CreateDataSource(dataSourceParameters)) as PIMDataSource;
				        if (dataSource != null)
				        {
					          return dataSource.Test(dataSourceParameters);
				        }
				        else
				        {
					          throw new ApplicationException("Data source cannot be tested.");
				        }
			      }
			      catch (Exception e)
			      {
				        Log.LogError("PIMIndexingService", "TestPIMDataSourceParameters", e);
				        return false;
			      }
		    }
		    /// <summary>
		    /// Hashtable.Add throws ArgumentException if typeID is already registered, before
		    /// anything else changes. A parked entry is discarded, not reused: parameters come from
		    /// the startup list or from fresh defaults.
		    /// </summary>
		    public void RegisterPIMDataSource(string typeID, string displayName, IDataSourceParameters defaultDataSourceParameters)
		    {
			      lock (lockObj)
			      {
				        indexes.Add(typeID, new PIMIndexParameters(displayName, null));
				        unregisteredIndexes.Remove(typeID);

				        bool filled = false;
				        // Every stored item is checked, so when several share the type ID the last
				        // one wins.
				        foreach (object storedItem in storedIndexParameters)
				        {
					          IIndexParameters indexParams = storedItem as IIndexParameters;
					          if ((indexParams != null) && (indexParams.DataSourceParameters.DataSourceTypeID == typeID))
					          {
						            PIMIndexParameters pimParams = indexes[typeID] as PIMIndexParameters;
						            if (pimParams != null)
						            {
							              pimParams.IndexParameters = storedItem as IndexParameters;
						            }
						            filled = true;
					          }

				        }
				        // No stored match: the default index folder is Indexes under the user data
				        // directory, e.g. typeID "X" gives ...\Indexes\X; CreateDirectory does
				        // nothing if the folder exists.
				        if (filled == false)
				        {
					          DirectoryInfo directoryInfo = Directory.CreateDirectory(SyriFen.Application.Environment.UserDataDirectory + "\\Indexes");
					          IIndexParameters indexParams = new IndexParameters(directoryInfo.FullName + @"\" + typeID, typeID, defaultDataSourceParameters, null, null);
					          PIMIndexParameters pimParams = indexes[typeID] as PIMIndexParameters;
					          if (pimParams != null)
					          {
						            pimParams.IndexParameters = indexParams;
					          }
				        }
			      }
			      OnIndexSettingsChanged(EventArgs.Empty);
		    }
		    /// <summary>
		    /// An unknown type ID changes nothing but still raises IndexSettingsChanged. The active
		    /// ID is not cleared, so ActivePIMIndex reads empty until the source is registered
		    /// again.
		    /// </summary>
		    public void UnregisterPIMDataSource(string typeID)
		    {
			      lock (lockObj)
			      {
				        if (indexes.Contains(typeID))
				        {
					          unregisteredIndexes[typeID] = indexes[typeID];
					          indexes.Remove(typeID);
				        }
			      }
			      OnIndexSettingsChanged(EventArgs.Empty);
		    }
		    public string GetPIMDisplayName(string typeID)
		    {
			      lock (lockObj)
			      {
				        // The Hashtable indexer returns null for a missing key, so an unknown type
				        // ID yields an empty string.
				        PIMIndexParameters indexParameters = indexes[typeID] as PIMIndexParameters;
				        return (indexParameters != null) ? indexParameters.DisplayName : string.Empty;
			      }
		    }
		    #endregion

		    #region Private methods
		    /// <summary>
		    /// Runs on a timer thread every timerPeriod. The checks go through the locking
		    /// properties, and the ActivePIMIndex check keeps an unregistered active ID from
		    /// reaching IndexActivePIM. Example: enabled, due at 02:00, tick at 02:00:10 gives a
		    /// run.
		    /// </summary>
		    private void AutoIndexTimerCallBack(object o)
		    {
			      if (AutoIndexEnabled && System.DateTime.Now >= AutoIndexTime)
			      {
				        if (ActivePIMIndex != string.Empty)
				        {
					          // A due time of Timeout.Infinite stops further ticks while indexing
					          // runs; OnIndexingFinished restarts the timer.
					          autoIndexTimer.Change(Timeout.Infinite, timerPeriod);
					          IndexActivePIM();
				        }
			      }
		    }
		    #endregion

		    #region Member events
		    public event IndexingFinishedHandler IndexingFinished;
		    public event EventHandler IndexingStarted;
		    public event EventHandler IndexSettingsChanged;
		    #endregion

		    #region Event raisers
		    private void OnIndexingStarted(EventArgs e)
		    {
			      Utilities.Events.RaiseAsync(IndexingStarted, this, e);
		    }
		    /// <summary>
		    /// Called for every finished run, scheduled or manual.
		    /// </summary>
		    private void OnIndexingFinished(IndexingCompleteEventArgs e)
		    {
			      if (System.DateTime.Now >= AutoIndexTime)
			      {
				        if (AutoIndexInterval.Ticks > 0)
				        {
					          // The due time moves to the first step strictly after now. Example:
					          // due 02:00, interval 1 h, now 04:30: (2.5 h / 1 h) truncates to 2,
					          // plus 1 gives 3 steps, so the new due time is 05:00. The
					          // AutoIndexTime setter then raises IndexSettingsChanged.
					          long adder = (((System.DateTime.Now.Ticks - AutoIndexTime.Ticks) / AutoIndexInterval.Ticks) + 1) * AutoIndexInterval.Ticks;
					          AutoIndexTime = AutoIndexTime.AddTicks(adder);
				        }
			      }
			      // Resumes the 15-second checks paused by the callback; this also runs after a
			      // manual IndexActivePIM, where the timer was never paused.
			      autoIndexTimer.Change(timerPeriod, timerPeriod);
			      SyriFen.Utilities.Events.RaiseAsync(IndexingFinished, this, e);
		    }
		    private void OnIndexSettingsChanged(EventArgs e)
		    {
			      Utilities.Events.RaiseAsync(IndexSettingsChanged, this, e);
		    }
		    #endregion

		    #region event handlers
		    /// <summary>
		    /// Bridges the engine's IndexingComplete, subscribed in the constructor, to the
		    /// rescheduling and IndexingFinished logic.
		    /// </summary>
		    private void OnSearchServiceIndexingComplete(object sender, IndexingCompleteEventArgs args)
		    {
			      OnIndexingFinished(args);
		    }
		    #endregion
	  }
}

using System;
using System.Collections;
using System.IO;
using SyriFen.PIM.BaseClasses;
using SyriFen.Utilities;
using SyriFen.PIM.Threading;
using System.Threading;
using System.Runtime.Serialization;
using SyriFen.Application;

namespace SyriFen.PIM
{
	/// <summary>
	/// A ViewSource is a source of some kind of PIM data. ViewSources are
	/// used to access certain parts of a PIM view.
	/// For ex, Exchange would be a ViewSource.
	/// </summary>
	[Serializable]
	public sealed class PIMViewSource : PIMViewObject, ISerializable
	{
        /// <summary>
        /// Order matters: the checks "state &gt;= Opened" and "state &gt; Opened" rely on Opened
        /// and Closing being the two highest values.
        /// </summary>
        enum States
        {
            Idle = 0,
            Closed = 1,
            Opened = 2,
            Closing = 3
        }

        class AsyncResult : IAsyncResult
        {
            private PIMViewSource owner;
            private AsyncCallback callback;
            private object state;
            private bool complete;
            private bool completedSynchronously;
            private readonly ManualResetEvent waiter = new ManualResetEvent(false);

            public PIMViewSource Owner
            {
                get { return owner; }
                set { owner = value; }
            }
            public AsyncCallback Callback
            {
                get { return callback; }
                set { callback = value; }
            }
            /// <summary>
            /// Done runs once; later calls such as CancelClose after completion do nothing. The
            /// callback is raised asynchronously, so it never runs on the completing thread.
            /// </summary>
            public void Done()
            {
                if(!complete)
                {
                    if(callback != null)
                        Utilities.Events.RaiseAsync(callback, this);
                    waiter.Set();
                    complete = true;
                }
            }
            public void Dispose()
            {
                waiter.Close();
            }

            #region IAsyncResult Members

            public object AsyncState
            {
                get { return state;}
                set { state = value; }
            }

            public bool CompletedSynchronously
            {
                get {return completedSynchronously;}
                set { completedSynchronously = value; }
            }

            public WaitHandle AsyncWaitHandle
            {
                get {return waiter;}
            }

            public bool IsCompleted
            {
                get {return complete;}
            }

            #endregion
        }

		#region Ctors

		/// <summary>
		/// Connect to a given source instance.
		/// </summary>
		/// <param name="source">The source we should store in the new instance.</param>
		public PIMViewSource(IPIMSource source)
		{
			if(source == null)
				throw new ArgumentNullException("source");
			this.source = source;
		}

		/// <summary>
		/// Connect to a given source provider.
		/// </summary>
		/// <param name="factory">The factory that created the source.</param>
		/// <param name="name">A well-known source name supported by the factory,</param>
		public PIMViewSource(IPIMSourceFactory factory, string name)
		{
			if(factory == null)
				throw new ArgumentNullException("factory");
			if(name == null)
				throw new ArgumentNullException("name");
			this.factory = factory;
			source = factory.Create(name);
		}
		#endregion

		#region General

		/// <summary>
		/// The name of the source.
		/// </summary>
		public string Name
		{
			get {return source.Name;}
		}

		/// <summary>
		/// The display name of the source.
		/// </summary>
		public string DisplayName
		{
			get {return source.DisplayName;}
		}

		/// <summary>
		/// The ID of this source.
		/// </summary>
		/// <value>A string, unique among all sources, which identifies this source.</value>
		/// <remarks>
		/// The ID can be used with methods like PIMView.GetObject to get
		/// the object embodied by the ID.
		/// </remarks>
		public string ID
		{
			get {return PIMID.BuildID(this.Name, string.Empty);}
		}

		/// <summary>
		/// The factory that created this source.
		/// </summary>
		public IPIMSourceFactory Factory
		{
			get {return factory;}
		}
        #endregion

        #region Adding / removing sources

		/// <summary>
		/// Make this source active.
		/// </summary>
		public void Add()
        {
            lock(sync)
                if(!PIMViewObject.sources.Has(this))
                {
                    PIMViewObject.sources.Add(this);
                    PIMView.OnSourceAdded(this);
                }
        }

		/// <summary>
		/// Remove a given source. Remapping of ID's is not supported.
		/// </summary>
		/// <exception cref="SourceBusyException">The source is bound by at least one view.</exception>
        public void Remove()
        {
            lock(sync)
                if(PIMViewObject.sources.Has(this))
                {
                    if(!PIMView.IsSourceFree(this))
                        throw new SourceBusyException();
                    PIMViewObject.sources.Remove(this);
                    PIMView.OnSourceRemoved(this);
                }
        }
        #endregion

        #region Opening

        /// <summary>
        /// Runs inside the apartment; it records the failure in error instead of throwing, so Open
        /// can check the result on its own thread.
        /// </summary>
        void PerformOpen()
		{
			try
			{
				source.Open();
                error = null;
			}
			catch(PIMException ex)
			{
                Log.LogException("PIMViewSource", ex);
                error = ex;
			}
		}

		/// <summary>
		/// Open this source.
		/// </summary>
		/// <exception cref="SourceNotAvailableException">The source is not available.</exception>
        public void Open()
        {
            Open(true);
        }

		/// <summary>
		/// Open this source.
		/// </summary>
		/// <param name="retry">Indicate whether we should retry opening a source that was closed.</param>
		/// <exception cref="SourceNotAvailableException">The source could not be opened or was temporarily disabled or closing.</exception>
		/// <exception cref="SourceNotKnownException">The source is not known to the view system.</exception>
		public void Open(bool retry)
		{
            // A source must be added before it can be opened, so opening an unregistered source
            // throws SourceNotKnownException whatever its state.
            lock(sync)
            {
			    if(!PIMViewObject.sources.Has(this))
				    throw new SourceNotKnownException(this.ID);
			
			    switch(state)
                {
                    case States.Closed: 
                        if(retry)
                            goto default;
                        throw new SourceNotAvailableException(this.ID);

                    case States.Closing: 
                        throw new SourceNotAvailableException(this.ID);

                    case States.Opened: 
                        return;

                    case States.Idle:
                    default:
                        // A disallowed source is moved to Closed, so a later open with retry false
                        // throws at once without raising another failure event.
                        if(!allow)
                        {
                            PIMView.OnSourceOpenFailure(this, error);
                            state = States.Closed;
                            throw new SourceNotAvailableException(this.ID);
                        }
                        // A new apartment is created on every open attempt and is closed again
                        // when the open fails.
                        apartment = apartmentModel.Create(source.Name);
                        apartment.Invoke(new SimpleHandler(PerformOpen));
				        if(error != null)
				        {
					        PIMView.OnSourceOpenFailure(this, error);
					        state = States.Closed;
					        apartment.Close();
                            throw new SourceNotAvailableException(this.ID);
				        }
                        else
                        {
				            PIMView.OnSourceOpened(this);
                            state = States.Opened;
                        }
                        break;
                }
            }
        }
        #endregion

        #region Closing

        /// <summary>
        /// Called without taking the lock; every caller shown already holds sync.
        /// </summary>
        internal void FinishClosing()
        {
            if(state == States.Closing && PIMView.IsSourceFree(this))
                closeResult.Done();
        }

        void PerformClose()
        {
            source.Close();
        }

        internal void CloseNow()
        {
            // Only an Opened or Closing source has an apartment to close; an Idle or Closed source
            // just has its state set.
            if(state >= States.Opened)
            {
                apartment.Invoke(new SimpleHandler(PerformClose));
                apartment.Close();
            }
            state = States.Closed;
        }

        AsyncResult closeResult;
        
        /// <summary>
        /// Begin closing this source. The close completes once no view is bound to it.
        /// </summary>
        /// <exception cref="InvalidOperationException">This source is already closing.</exception>
        public IAsyncResult BeginClose(AsyncCallback callback, object state)
		{
            lock(sync)
            {
                // A second BeginClose while one is pending is rejected, because only one
                // closeResult can be tracked.
                if(this.state > States.Opened)
                    throw new InvalidOperationException();
                AsyncResult ar = new AsyncResult();
                ar.Owner = this;
                ar.Callback = callback;
                ar.AsyncState = state;
                if(this.state == States.Opened)
                    if(PIMView.IsSourceFree(this))
                    {
                        PIMView.OnSourceClosed(this);
                        CloseNow();
                        ar.CompletedSynchronously = true;
                        ar.Done();
                    }
                    else
                    {
                        // Bound views are told to release the source; the last Release or Reset
                        // completes the result through FinishClosing.
                        PIMView.OnSourceClosing(this);
                        this.state = States.Closing;
                        closeResult = ar;
                    }
                else
                {
                    // An Idle or Closed source has nothing to close, so the result completes at
                    // once and its state is left as it was.
                    ar.CompletedSynchronously = true;
                    ar.Done();
                }
                return ar;
            }
        }

        /// <exception cref="ArgumentNullException">The result is null.</exception>
        /// <exception cref="ArgumentException">Not an AsyncResult or from a different source.</exception>
        public void CancelClose(IAsyncResult result)
        {
            if(result == null)
                throw new ArgumentNullException("result");
            AsyncResult ar = result as AsyncResult;
            if(ar == null || ar.Owner != this)
                throw new ArgumentException("Wrong kind of AsyncResult.", "result");
            // Cancelling only completes the handle; EndClose then sees the source still bound,
            // reopens it and throws SourceBusyException.
            lock(sync)
                ar.Done();
        }

        public void EndClose(IAsyncResult result)
        {
            if(result == null)
                throw new ArgumentNullException("result");
            AsyncResult ar = result as AsyncResult;
            if(ar == null || ar.Owner != this)
                throw new ArgumentException("Wrong kind of AsyncResult.", "result");
            // EndClose blocks until the close completes or is cancelled, before it takes the lock.
            result.AsyncWaitHandle.WaitOne();
            lock(sync)
            {
                // release a dead handle
                ar.Dispose();
                // Only the result that is still pending changes state; results that completed
                // synchronously are just disposed.
                if(closeResult == result)
                {
                    closeResult = null;
                    if(PIMView.IsSourceFree(this))
                    {
                        PIMView.OnSourceClosed(this);
                        CloseNow();
                    }
                    else
                    {
                        PIMView.OnSourceOpened(this);
                        state = States.Opened;
                        throw new SourceBusyException();
                    }
                }
            }
        }
        #endregion

        #region Properties

		/// <summary>
		/// The configuration for the source.
		/// </summary>
		/// <exception cref="SourceBusyException">The source is opened or closing.</exception>
        public PIMConfig Configuration
        {
			get {return source.Configuration;}
			set
            {
                lock(sync)
                {
				    // Settings can change only while the source is Idle or Closed, never while it
				    // is open or closing.
				    if(state >= States.Opened)
                        throw new SourceBusyException();
				    source.Configuration = value;
                }
			}
		}

		/// <summary>
		/// The most recent error that happened while opening a source.
		/// </summary>
		public PIMException Error
		{
			get {return error;}
		}

		/// <summary>
		/// The underlying source. Use this when you connect to this source instance via remoting.
		/// </summary>
		public IPIMSource UnderlyingSource
		{
			get {return source;}
		}

		/// <summary>
		/// The PIM connection for the underlying source, if any.
		/// </summary>
		public IPIMApplication Application
		{
			get {return source.Application;}
		}
        #endregion

        #region Utilities

		/// <summary>
		/// Find a source based upon its name. Does not find sources based
		/// on their implementing factory.
		/// </summary>
		/// <param name="name">The name of the source</param>
		/// <returns>The source or <c>null</c> if none was found.</returns>
		/// <exception cref="ArgumentNullException">The name is <c>null</c>.</exception>
        public static PIMViewSource Find(string name)
        {
            if(name == null)
                throw new ArgumentNullException("name");
            return (PIMViewSource)PIMViewObject.sources[name];
        }

		/// <summary>
		/// Get a View source given its ID.
		/// </summary>
		/// <param name="id">The ID of the source.</param>
		/// <returns>The source or <c>null</c> if none was found.</returns>
        public static PIMViewSource Get(string id)
        {
            string sourceName, uniqueId;
            PIMID.ParseID(id, out sourceName, out uniqueId);
            return (PIMViewSource)PIMViewObject.sources[sourceName];
        }
        #endregion

        #region Collections

		/// <summary>
		/// Retrieve a collection of all sources known to the view system.
		/// </summary>
        public static ICollection All
        {
            get
            {
                lock(sync)
                    return new ArrayList(PIMViewObject.sources);
            }
        }
		
		/// <summary>
		/// Add a range of sources to the view system.
		/// </summary>
		/// <param name="theSources">A collection of sources.</param>
        public static void AddRange(ICollection theSources)
        {
            if(theSources == null)
                throw new ArgumentNullException();
            lock(sync)
                foreach(PIMViewSource source in theSources)
                    source.Add();
        }

		/// <summary>
		/// Add all of the default, registered sources.
		/// </summary>
        public static void AddDefaultSources()
        {
            // Sources whose name is already registered are skipped, so calling this again adds
            // only newly registered sources.
            lock(sync)
                foreach(IPIMSource isource in PIMRegistry.Sources)
                    if(PIMViewObject.sources[isource.Name] == null)
                    {
                        PIMViewSource psource = new PIMViewSource(isource);
                        psource.Add();
                    }
        }
        #endregion

        #region Flags

		/// <summary>
		/// Indicate whether a source is configured. Some sources cannot be opened
		/// until configuration properties are set, like user profiles and account information.
		/// </summary>
        public bool IsConfigured
        {
            get
            {
                lock(sync)
			        return source.IsConfigured;
            }
        }

		/// <summary>
		/// Get or set whether a source is allowed to be opened.
		/// </summary>
		/// <exception cref="SourceBusyException">The source is opened or closing.</exception>
        public bool Allow
        {
            get
            {
                lock(sync)
                    return allow;
            }
			set
            {
                lock(sync)
                {
				    if(state >= States.Opened)
                        throw new SourceBusyException();
                    allow = value;
                }
			}
		}

		/// <summary>
		/// Whether this source should automatically open when one of the views
		/// using it attempts to retrieve a PIM object.
		/// </summary>
		/// <exception cref="SourceBusyException">The source is opened or closing.</exception>
		/// <remarks>
		/// We should not explicitly open a source unless the client has configured it.
		/// Otherwise, a GetObject for a closed source or a GetAllObjects would open all
		/// sources, and open dialogs will appear for unconfigured sources, which is not
		/// the desired behavior.
		/// </remarks>
        public bool AutoOpen
        {
            get
            {
                lock(sync)
                    return state == States.Idle;
            }
            set
            {
                lock(sync)
                {
				    if(state >= States.Opened)
                        throw new SourceBusyException();
                    // AutoOpen is stored in the state itself: Idle means open on demand and Closed
                    // means open only when asked with retry.
                    state = value ? States.Idle : States.Closed;
                }
            }
        }

		/// <summary>
		/// Indicate whether this source is allowed and its application is installed.
		/// </summary>
        public bool IsEnabled
        {
            get
            {
                lock(sync)
                    return allow && source.Application != null && source.Application.IsInstalled;
            }
        }
        #endregion

        #region Instance Data

        States state = States.Idle;
        bool allow = true;
        /// <summary>
        /// The apartment model is read from the static default when the instance is created, so
        /// changing the default later leaves existing sources unchanged.
        /// </summary>
        IApartmentModel apartmentModel = defaultApartmentModel;
        IApartment apartment;
        static IApartmentModel defaultApartmentModel = new NeutralApartmentModel();

        /// <summary>
		/// The contained source.
		/// </summary>
		private readonly IPIMSource source;

		/// <summary>
		/// The factory that created the source or <c>null</c> if it was created
		/// directly.
		/// </summary>
		private readonly IPIMSourceFactory factory;

		/// <summary>
		/// The most recent error on this source.
		/// </summary>
		[NonSerialized] private PIMException error;

		/// <summary>
		/// Get or set the apartment model for the source.
		/// </summary>
		public IApartmentModel ApartmentModel
		{
			get {return apartmentModel;}
			set
            {
				if(value == null)
                    throw new ArgumentNullException("value");
                lock(sync)
                {
				    if(state >= States.Opened)
                        throw new SourceBusyException();
                    apartmentModel = value;
                }
            }
		}

		/// <summary>
		/// Get or set the default apartment model.
		/// </summary>
        /// <exception cref="ArgumentNullException">The value is <c>null</c>.</exception>
        public static IApartmentModel DefaultApartmentModel
		{
			get {return defaultApartmentModel;}
			set
            {
				if(value == null)
				    throw new ArgumentNullException("value");
                defaultApartmentModel = value;
            }
			
		}
        #endregion

        #region Serialization

		// Custom serialization to de-serialize and attach
		// to the up to date PIM registry.
        /// <exception cref="SerializationException">The source or factory is not registered.</exception>
        public PIMViewSource(SerializationInfo info, StreamingContext context)
		{
			string sourceName = info.GetString("SourceName");
			string factoryName = info.GetString("FactoryName");
			PIMConfig config = (PIMConfig)info.GetValue("Configuration", typeof(PIMConfig));
			// A source created by a factory is rebuilt from that factory; any other source is
			// looked up in the registry by name.
			if(factoryName != null)
			{
				factory = PIMRegistry.GetFactory(factoryName);
				if(factory != null)
					source = factory.Create(sourceName);
			}
			else
				source = PIMRegistry.GetSource(sourceName);

			if(source != null)
            {
				try
				{
					// A saved configuration that is rejected is only logged, so the source still
					// deserializes with its current settings.
					source.Configuration = config;
				}
				catch(PIMException ex)
				{
                    Log.LogException("PIMViewSource", ex);
				}
            }
			else
				throw new SerializationException("Cannot deserialize because the factory or source is not registered.");
		}

		/// <summary>
		/// Serializes the current instance.
		/// </summary>
		/// <param name="info">The serialization info.</param>
		/// <param name="context">The streaming context.</param>
        public void GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.AddValue("SourceName", this.source.Name);
			// A null factory name on save makes deserialization use the registry lookup by source
			// name.
			info.AddValue("FactoryName", this.factory == null ? null : this.factory.Name);
			info.AddValue("Configuration", this.source.Configuration);
		}
        #endregion
    }
}

/*
 * Runs dtSearch-style indexing and search work on background job objects and tracks them for this
 * engine. It also holds a sorted keyword list, a search timeout, a registry of data-source
 * factories and two event lists. Index starts at most one IndexJob at a time, and Search starts
 * any number of SearchJobs keyed by a fresh GUID. Each Cancel method picks its job under a lock
 * and cancels it after releasing that lock. OnIndexingProgress, OnIndexingComplete and
 * OnSearchingComplete take a job's outcome, clear the finished job and pass it on through
 * Events.RaiseAsync. Three monitors are used: dtsLockObj for the scalar state and index_job, and
 * each hashtable locked on itself.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Collections;
using System.Threading;

using SyriFen.Utilities;

using System.Diagnostics;

namespace SyriFen.Search.Engine
{
    /// <summary>
    /// Handler type that Index hands to the IndexJob together with the index parameters; it yields
    /// an ArrayList, the same type the Keywords property stores.
    /// </summary>
    public delegate ArrayList BuildKeywords();

    public partial class DtsSearchEngine : ISearchEngine, IDisposable
    {
        /// <summary>
        /// Backing delegates for the custom event accessors below; raisers copy them into a local
        /// before the null check so a concurrent remove cannot null them between check and call.
        /// </summary>
        private IndexingCompleteEventHandler IndexingCompleteHandle = null;
        private IndexingProgressEventHandler IndexingProgressHandle = null;

        /// <summary>
        /// Guards keywords, searchTimeout, initSearchThreadCallBack and index_job; the two
        /// hashtables are guarded by locking on themselves instead.
        /// </summary>
        private object dtsLockObj = new object();
        private ArrayList keywords = null;
        private InitSearchThreadHandler initSearchThreadCallBack = null;

        /// <summary>
        /// Timeout value for all searches
        /// </summary>
        private int searchTimeout = 10;

        /// <summary>
        /// The current or most recent index job; set to null after a non-abort completion and
        /// otherwise kept until the next Index call replaces it.
        /// </summary>
        private IndexJob index_job = null;

        /// <summary>
        /// Running search jobs keyed by job ID, guarded by locking the table itself; each job is
        /// removed once its thread has ended.
        /// </summary>
        private Hashtable searchThreadPool = new Hashtable();
        /// <summary>
        /// Maps a non-empty type ID string to its factory, guarded by locking the table itself;
        /// registering an existing ID overwrites the old entry.
        /// </summary>
        private Hashtable dsFactories = new Hashtable();

        /// <summary>
        /// Exposed through the ReaderWriterLock property for callers to coordinate with; no method
        /// in this class acquires it.
        /// </summary>
        private ReaderWriterLock myReaderWriterLock = new ReaderWriterLock();
        /// <summary>
        /// Static, so one lock is shared by every engine instance and handed out through
        /// StaticLock.
        /// </summary>
        private static ReaderWriterLock staticReaderWriterLock = new ReaderWriterLock();

        public DtsSearchEngine()
        {
            if (staticReaderWriterLock == null)
            {
                staticReaderWriterLock = new ReaderWriterLock();
            }
        }

        //Calls unmanaged initialization routine
        public void Init()
        {
            DtsSearchInterface.Init();
        }

        public void Shutdown()
        {
        }

        public ReaderWriterLock ReaderWriterLock
        {
            get
            {
                return myReaderWriterLock;
            }
        }

        public ReaderWriterLock StaticLock
        {
            get
            {
                return staticReaderWriterLock;
            }
        }

        public virtual void Dispose()
        {
        }

        public virtual ArrayList Keywords
        {
            get
            {
                // Returns the very list that isIn searches, not a copy, so a caller that edits it
                // can leave it unsorted; the lock only covers reading the reference.
                Monitor.Enter(dtsLockObj);
                try
                {
                    return keywords;
                }
                finally
                {
                    Monitor.Exit(dtsLockObj);
                }
            }
            set
            {
                // Only the first element is type-checked; BinarySearch in isIn needs every element
                // to compare as a string.
                int count = 0;
                // Example: {"b","a"} is stored sorted as {"a","b"}; an empty list gives count 0
                // and is stored as null; a list whose first item is an int throws before the lock
                // is taken.
                if (value != null && value.Count > 0)
                {
                    count = value.Count;
                    if (!(value[0] is string))
                    {
                        throw new ApplicationException("Expecting an array of strings");
                    }
                }

                Monitor.Enter(dtsLockObj);
                try
                {
                    // An empty or null list is stored as null, so isIn reports false for every
                    // word.
                    if (count == 0)
                    {
                        keywords = null;
                    }
                    else
                    {
                        keywords = value;
                        // The caller's list is stored and sorted in place, not copied; isIn's
                        // BinarySearch needs the sort, and later changes by the caller can break
                        // it.
                        value.Sort();
                    }
                }
                finally
                {
                    Monitor.Exit(dtsLockObj);
                }
            }
        }

        public int SearchTimeout
        {
            get
            {
                // Stored without any range check, so zero or negative values are accepted here.
                Monitor.Enter(dtsLockObj);
                try
                {
                    return searchTimeout;
                }
                finally
                {
                    Monitor.Exit(dtsLockObj);
                }
            }
            set
            {
                Monitor.Enter(dtsLockObj);
                try
                {
                    searchTimeout = value;
                }
                finally
                {
                    Monitor.Exit(dtsLockObj);
                }
            }
        }

        public virtual InitSearchThreadHandler InitSearchThreadCallBack
        {
            get
            {
                Monitor.Enter(dtsLockObj);
                try
                {
                    return initSearchThreadCallBack;
                }
                finally
                {
                    Monitor.Exit(dtsLockObj);
                }
            }
            set
            {
                Monitor.Enter(dtsLockObj);
                try
                {
                    initSearchThreadCallBack = value;
                }
                finally
                {
                    Monitor.Exit(dtsLockObj);
                }
            }
        }

        public virtual void CancelIndexing()
        {
            // When no job exists or it has finished, nothing is cancelled and no error is raised.
            Monitor.Enter(dtsLockObj);
            IndexJob threadToCancel = null;
            try
            {
                if (index_job != null && index_job.isRunning())
                {
                    threadToCancel = index_job;
                }
            }
            finally
            {
                Monitor.Exit(dtsLockObj);
            }

            // Cancel joins the worker thread, so it is called after dtsLockObj is released;
            // holding the lock would deadlock with OnIndexingComplete.
            if(threadToCancel != null)
                threadToCancel.Cancel();
        }

        public virtual bool IndexingInProgress()
        {
            // When a job exists its isRunning result is returned from inside the try, with finally
            // releasing the lock; with no job, retVal's false is returned.
            Monitor.Enter(dtsLockObj);
            bool retVal = false;
            try
            {
                if (index_job != null)
                    return index_job.isRunning();
            }
            finally
            {
                Monitor.Exit(dtsLockObj);
            }
            return retVal;
        }

        public virtual string Index(IIndexParameters[] indexes, BuildKeywords handler)
        {
            // The lock is held through Run so two concurrent Index calls cannot both pass the
            // running check; either exception still releases it through finally.
            Monitor.Enter(dtsLockObj);
            IndexJob tmp_job;
            string retVal;
            try
            {
                if (indexes == null)
                {
                    throw new ArgumentException("Expecting an array of IndexParameters.");
                }

                // Only one index job may run at a time; a finished job object is simply replaced.
                if (index_job != null && index_job.isRunning())
                {
                    throw new InvalidOperationException("An indexing job is currently running.");
                }

                // The GUID string goes both to the new job and back to the caller as the job's ID.
                retVal = Guid.NewGuid().ToString();
                tmp_job = new IndexJob(this, indexes, handler, retVal);
                index_job = tmp_job;
                tmp_job.Run();
            }
            finally
            {
                Monitor.Exit(dtsLockObj);
            }
            return retVal;
        }

        public virtual void CancelSearching(string job_id)
        {
            // An unknown ID or an already finished job is ignored; a null job_id makes
            // Hashtable.ContainsKey throw ArgumentNullException.
            Monitor.Enter(searchThreadPool);
            SearchJob threadToCancel = null;
            try
            {
                if (searchThreadPool.ContainsKey(job_id))
                {
                    // Only SearchJob instances are added to the pool, so this cast yields a job
                    // for any key found.
                    SearchJob t = searchThreadPool[job_id] as SearchJob;
                    if (t.isRunning())
                    {
                        threadToCancel = t;
                    }
                }
            }
            finally
            {
                Monitor.Exit(searchThreadPool);
            }
            // Called outside the pool lock because Cancel blocks until the search thread ends, and
            // the thread's completion path needs that lock.
            if (threadToCancel != null)
                threadToCancel.Cancel();
        }

        public virtual string Search(IIndexParameters[] indexes, ISearchFilter filter, SearchCompleteHandler onComplete)
        {
            // Validation happens under the pool lock, so a rejected call adds nothing to the pool;
            // onComplete may be null, in which case OnSearchingComplete raises nothing.
            Monitor.Enter(searchThreadPool);
            try
            {
                if (indexes == null)
                {
                    throw new ArgumentException("Expecting an array of IndexParameters.");
                }
                if (filter == null)
                {
                    throw new ArgumentException("Expecting a search filter.");
                }

                // A fresh GUID keeps Hashtable.Add from throwing on a duplicate key.
                string retVal =Guid.NewGuid().ToString();
                SearchJob tmp_job = new SearchJob(this, retVal, indexes, filter, onComplete);

                // Added before Run so OnSearchingComplete can always find the job under its ID.
                searchThreadPool.Add(retVal, tmp_job);

                tmp_job.Run();

                return retVal;
            }
            finally
            {
                Monitor.Exit(searchThreadPool);
            }
        }

        /// <summary>
        /// A null factory is accepted and stored, after which GetDataSourceFactory returns null for
        /// that ID just as for an unregistered one.
        /// </summary>
        public virtual void RegisterDataSourceFactory(string dataSourceTypeID, IDataSourceFactory dsf)
        {
            Monitor.Enter(dsFactories);

            try
            {
                if (dataSourceTypeID != null && dataSourceTypeID.Length > 0)
                {
                    dsFactories[dataSourceTypeID] = dsf;
                }
                else
                {
                    throw new ArgumentException("argument cannot be a null or an empty string",
                        "dataSourceTypeID");
                }
            }
            finally
            {
                Monitor.Exit(dsFactories);
            }
        }

        /// <summary>
        /// Unlike registering, which overwrites silently, removing an ID that is not present throws
        /// ApplicationException.
        /// </summary>
        public virtual void UnregisterDataSourceFactory(string dataSourceTypeID)
        {
            Monitor.Enter(dsFactories);

            try
            {
                if (dataSourceTypeID != null && dataSourceTypeID.Length > 0)
                {
                    if (!dsFactories.ContainsKey(dataSourceTypeID))
                    {
                        throw new ApplicationException("DataSourceFactory with type ID " + dataSourceTypeID +
                            " not registered");
                    }
                    dsFactories.Remove(dataSourceTypeID);
                }
                else
                {
                    throw new ArgumentException("argument cannot be a null or an empty string",
                        "dataSourceTypeID");
                }
            }
            finally
            {
                Monitor.Exit(dsFactories);
            }
        }

        /// <summary>
        /// The Hashtable indexer yields null for a missing key, so an unregistered ID returns null
        /// rather than throwing.
        /// </summary>
        public virtual IDataSourceFactory GetDataSourceFactory(string dataSourceTypeID)
        {
            Monitor.Enter(dsFactories);
            try
            {
                if (dataSourceTypeID != null && dataSourceTypeID.Length > 0)
                {
                    return dsFactories[dataSourceTypeID] as IDataSourceFactory;
                }
                else
                {
                    throw new ArgumentException("argument cannot be a null or an empty string",
                        "dataSourceTypeID");
                }
            }
            finally
            {
                Monitor.Exit(dsFactories);
            }
        }

        public virtual event IndexingCompleteEventHandler IndexingComplete
        {
            // Synchronized on an instance accessor locks the engine object itself, so concurrent
            // add and remove calls cannot lose each other's update to the backing delegate.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                IndexingCompleteHandle = (IndexingCompleteEventHandler)
            System.Delegate.Combine(IndexingCompleteHandle, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                IndexingCompleteHandle = (IndexingCompleteEventHandler)
            System.Delegate.Remove(IndexingCompleteHandle, value);
            }
        }

        /// <summary>
        /// Invokes the handlers synchronously on the calling thread, whereas OnIndexingComplete
        /// hands them to Events.RaiseAsync.
        /// </summary>
        [SpecialName]
        protected virtual void raise_IndexingComplete(object sender, IndexingCompleteEventArgs e)
        {
            IndexingCompleteEventHandler invocationList = IndexingCompleteHandle;
            if ((object)invocationList != null)
                invocationList(sender, e);
        }

        public virtual event IndexingProgressEventHandler IndexingProgress
        {
            // Same synchronized Combine and Remove pattern as IndexingComplete; removing the last
            // handler leaves the field null, which the raisers check for.
            [MethodImpl(MethodImplOptions.Synchronized)]
            add
            {
                IndexingProgressHandle = (IndexingProgressEventHandler)
            System.Delegate.Combine(IndexingProgressHandle, value);
            }
            [MethodImpl(MethodImplOptions.Synchronized)]
            remove
            {
                IndexingProgressHandle = (IndexingProgressEventHandler)
            System.Delegate.Remove(IndexingProgressHandle, value);
            }
        }

        [SpecialName]
        protected virtual void raise_IndexingProgress(object sender,
            IndexingProgressEventArgs e)
        {
            IndexingProgressEventHandler invocationList = IndexingProgressHandle;
            if ((object)invocationList != null)
                invocationList(sender, e);
        }

        /// <summary>
        /// Example: with keywords {"alpha","beta"}, isIn("Beta") searches "beta", gets index 1 and
        /// returns true; isIn("gamma") gets a negative index and returns false. With keywords null,
        /// any word returns false.
        /// </summary>
        public bool isIn(string wrd)
        {
            int	i = -1;
            Monitor.Enter(dtsLockObj);
            try
            {	
                if(keywords != null)
                {
                    // Lookups lower-case the word, so keywords must be stored lower-case to match.
                    i = keywords.BinarySearch(wrd.ToLower());
                }
            }
            finally
            {
                Monitor.Exit(dtsLockObj);
            }

            return ((i<0)?false:true);
        }

        public void OnIndexingProgress(int p, string id,string job_id)
        {
            // Read once into a local so the null check and the lock apply to one delegate
            // instance.
            IndexingProgressEventHandler ipt = IndexingProgressHandle;
            if(ipt != null)
            {
                // Locks the delegate instance; handlers added meanwhile make a new delegate that
                // this lock does not cover.
                Monitor.Enter(ipt);
                try
                {
                    // The argument array holds the sender, here 0, followed by the event args;
                    // OnIndexingComplete passes null as its sender.
                    Events.RaiseAsync(IndexingProgressHandle, 
                        new object[]{0, new IndexingProgressEventArgs(p, id, job_id)});
                }
                finally
                {
                    Monitor.Exit(ipt);
                }
            }
        }

        public void OnIndexingComplete(IndexingCompletionCode completionCode,
            string job_id, string[] indexNames, Exception e)
        {
            // On abort the job field is left alone, because CancelIndexing is still joining that
            // thread; it is replaced by the next Index call.
            if (completionCode != IndexingCompletionCode.Abort)
            {
                // Waits for the worker thread to end so IndexingInProgress reports false before
                // the job is cleared.
                index_job.Wait();

                Monitor.Enter(dtsLockObj);
                try
                {
                    index_job = null;
                }
                finally
                {
                    Monitor.Exit(dtsLockObj);
                }
            }

            // Raised for every completion code, Abort included, after any clearing of index_job
            // above.
            IndexingCompleteEventHandler ict = IndexingCompleteHandle;
            if(ict != null)
            {
                Monitor.Enter(ict);
                try
                {
                    Events.RaiseAsync(IndexingCompleteHandle,
                        new object[]{null, new IndexingCompleteEventArgs(completionCode, 
                        job_id, indexNames, e)});

                }
                finally
                {
                    Monitor.Exit(ict);
                }
            }
        }

        /// <summary>
        /// The job is found by result.SearchJobID, so the results must carry the ID that Search
        /// returned and added to the pool.
        /// </summary>
        public void OnSearchingComplete(ISearchResults result,
            SearchCompleteHandler onComplete)
        {
            Monitor.Enter(searchThreadPool);
            SearchJob sj = null;
            try
            {
                sj = searchThreadPool[result.SearchJobID] as SearchJob;
            }
            finally
            {
                Monitor.Exit(searchThreadPool);
            }

            Debug.Assert(sj != null);
            // Blocks until the search thread has returned, so the job is never removed while its
            // thread is alive.
            sj.Wait();

            // The pool lock is taken again rather than held across Wait, so other searches and
            // cancellations can use the pool while this one waits.
            Monitor.Enter(searchThreadPool);
            try
            {
                searchThreadPool.Remove(result.SearchJobID);
            }
            finally
            {
                Monitor.Exit(searchThreadPool);
            }

            // When onComplete is null the job is still removed from the pool, but no notification
            // is raised.
            if (onComplete != null)
                Events.RaiseAsync(onComplete, new object[] { result });						
        }
    }
}

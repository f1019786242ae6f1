/*
 * Runs indexing and searching on background threads and hands each outcome back to the engine
 * through asynchronous completion events. JobBase holds the worker thread, a cancel flag guarded
 * by a lock on the job object, and a progress value. IndexJob and SearchJob each create their
 * thread in the constructor, so Run must be called once after construction to start the work. Both
 * thread bodies first call the engine's thread initializer and then work through a
 * CdtSearchWrapper that receives the job itself. They clean up the wrapper if one was created and
 * then raise the engine's completion handler via Events.RaiseAsync.
 */
using System;
using System.Threading;

using SyriFen.Utilities;

namespace SyriFen.Search.Engine
{
    /// <summary>
    /// Signature of the engine callback raised when an indexing thread ends; the finally block in
    /// IndexThreadStart packs its arguments into an object array in exactly this order.
    /// </summary>
    internal delegate void IndexThreadFinishedHandler(IndexingCompletionCode completionCode,
        string job_id, string[] indexNames, Exception e);

    /// <summary>
    /// Signature of the engine callback raised when a search thread ends; it carries the results
    /// and the caller's own handler so the engine can pass the results on.
    /// </summary>
    internal delegate void SearchThreadFinishedHandler(ISearchResults result,
        SearchCompleteHandler onComplete);

    /// <summary>
    /// Shared lifecycle for one worker thread; subclasses must assign job_thread in their
    /// constructor, or Run throws on the null reference.
    /// </summary>
    abstract class JobBase
    {
        protected bool job_cancelled;
        protected System.Threading.Thread job_thread;
        /// <summary>
        /// Highest progress value accepted so far for the current index; -1 means none yet, so a
        /// first report of 0 still passes.
        /// </summary>
        protected int job_progress;

        public JobBase()
        {
            job_thread = null;
            job_cancelled = false;
            job_progress = -1;
        }

        /// <summary>
        /// Sets the flag under the lock and then blocks until the thread exits, however long the
        /// work takes to stop; if the thread never started or has already ended, the flag is left
        /// unset.
        /// </summary>
        public void Cancel()
        {
            // Copies the field to a local so the null check and the IsAlive check test the same
            // reference.
            System.Threading.Thread t = job_thread;
            if (t != null && t.IsAlive)
            {
                Monitor.Enter(this);
                try
                {
                    job_cancelled = true;
                }
                finally
                {
                    Monitor.Exit(this);
                }
                // Join runs after the lock is released so the worker can still take the lock in
                // isCancelled while the caller waits; joining inside the lock would deadlock.
                job_thread.Join();
            }
        }

        /// <summary>
        /// Reads the flag under the same lock Cancel writes it under, so the worker thread sees a
        /// value set from another thread.
        /// </summary>
        public bool isCancelled()
        {
            bool retVal = false;
            Monitor.Enter(this);
            try
            {
                retVal = job_cancelled;
            }
            finally
            {
                Monitor.Exit(this);
            }
            return retVal;
        }

        /// <summary>
        /// True only between thread start and exit; false before Run and after the work ends.
        /// </summary>
        public bool isRunning()
        {
            System.Threading.Thread t = job_thread;
            if (t != null && t.IsAlive)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Thread.Start may be called only once per thread; a second Run throws
        /// ThreadStateException.
        /// </summary>
        public void Run()
        {
            job_thread.Start();
        }

        /// <summary>
        /// The base ignores reports; IndexJob overrides this to forward rising values to the
        /// engine.
        /// </summary>
        public virtual void ReportProgress(int p) { }

        /// <summary>
        /// Returns at once if the thread has not started or has finished; otherwise blocks until it
        /// ends.
        /// </summary>
        public void Wait()
        {
            System.Threading.Thread t = job_thread;
            if (t != null && t.IsAlive)
            {
                job_thread.Join();
            }
        }
    }

    /// <summary>
    /// Indexes each given index in order on a background thread, optionally rebuilding the engine's
    /// keyword list first, and reports progress tagged with the index being built.
    /// </summary>
    class IndexJob : JobBase
    {
        private DtsSearchEngine isd;
        /// <summary>
        /// The index being built; ReportProgress reads it to tag events, and it stays null until
        /// the loop starts.
        /// </summary>
        private IIndexParameters current_index;
        private BuildKeywords buildkeywords_handler;
        private IIndexParameters[] indexes;
        private string job_id;

        public IndexJob(DtsSearchEngine isd, IIndexParameters[] indexes,
            BuildKeywords handler, string jobID)
        {
            this.isd = isd;
            this.indexes = indexes;
            current_index = null;
            buildkeywords_handler = handler;
            job_id = jobID;

            System.Threading.Thread t = new System.Threading.Thread(
                new System.Threading.ThreadStart(IndexThreadStart));
            base.job_thread = t;

            //the job must not cause the main application from exiting
            t.IsBackground = true;
        }

        /// <summary>
        /// Forwards only values greater than the last one, so reports of 5, 5, 3, 8 raise events
        /// for 5 and 8 only; while current_index is null the value is recorded but no event is
        /// sent.
        /// </summary>
        public override void ReportProgress(int p)
        {
            if (p > job_progress)
            {
                job_progress = p;

                IIndexParameters ip = current_index;
                if (ip != null)
                {
                    isd.OnIndexingProgress(p, ip.ID, job_id);
                }
            }

        }

        public void IndexThreadStart()
        {
            if (isd.InitSearchThreadCallBack != null)
            {
                isd.InitSearchThreadCallBack();
            }
            // The handler is captured at start, so the one raised at the end is whatever the
            // engine held when the thread began.
            IndexThreadFinishedHandler thread_finish_sig = isd.OnIndexingComplete;
            // Starts as Error so any exit that sets no other code, including an exception before
            // the loop, reports an error.
            IndexingCompletionCode retVal = IndexingCompletionCode.Error;

            Exception ex = null;

            CdtSearchWrapper wrapper = null;
            try
            {
                // Lower priority lets indexing give way to other threads of the application.
                System.Threading.Thread.CurrentThread.Priority =
                    System.Threading.ThreadPriority.BelowNormal;

                if (buildkeywords_handler != null)
                {
                    //Build the keywords
                    isd.Keywords = buildkeywords_handler();
                }
                // Cancellation is checked here once, after the keyword step and before the wrapper
                // exists; returning still runs the finally block, which reports Abort.
                if (job_cancelled)
                {
                    retVal = IndexingCompletionCode.Abort;
                    return;
                }

                wrapper = new CdtSearchWrapper(isd, this);

                foreach (IIndexParameters p in indexes)
                {
                    current_index = p;
                    // Resets progress so the next index's first report, even 0, passes the
                    // greater-than test in ReportProgress.
                    job_progress = -1;

                    retVal = wrapper.IndexFolders(p);

                    // Any code other than Finish ends the loop, skips later indexes and becomes
                    // the job's result; with an empty array the loop never runs and Error is
                    // reported.
                    if (retVal != IndexingCompletionCode.Finish)
                        break;
                }
            }
            catch (Exception e)
            {
                // An exception from keyword building, wrapper creation or indexing is reported as
                // Error with the exception attached.
                retVal = IndexingCompletionCode.Error;
                ex = e;
            }
            finally
            {
                if (wrapper != null)
                {
                    wrapper.cleanup();
                }

                // Names cover every requested index in request order, not only those actually
                // processed.
                string[] inames = Array.CreateInstance(typeof(string), indexes.Length)
                    as string[];

                for (int i = 0; i < indexes.Length; i++)
                {
                    inames[i] = (indexes[i] as IIndexParameters).ID;
                }

                // Runs whether the job finished, aborted or failed, with arguments in
                // IndexThreadFinishedHandler order.
                Events.RaiseAsync(thread_finish_sig,
                    new object[] { retVal, job_id, inames, ex });
            }
        }
    }

    /// <summary>
    /// Searches each index in order with one filter into one SearchResults, then passes the results
    /// and the caller's handler to the engine.
    /// </summary>
    class SearchJob : JobBase
    {
        DtsSearchEngine isd = null;
        string jobID;
        IIndexParameters[] indexes = null;
        ISearchFilter filter = null;
        SearchCompleteHandler onComplete = null;

        public SearchJob(DtsSearchEngine isd, string jobID, IIndexParameters[] indexes,
            ISearchFilter filter, SearchCompleteHandler onComplete)
        {
            this.isd = isd;
            this.indexes = indexes;
            this.filter = filter;
            this.onComplete = onComplete;
            this.jobID = jobID;

            System.Threading.Thread t = new System.Threading.Thread(
                new System.Threading.ThreadStart(SearchThreadStart));
            base.job_thread = t;

            //the job must not cause the main application from exiting
            t.IsBackground = true;
        }

        public void SearchThreadStart()
        {
            if (isd.InitSearchThreadCallBack != null)
            {
                isd.InitSearchThreadCallBack();
            }

            CdtSearchWrapper wrapper = null;
            // Stays Error when there are no indexes or the wrapper cannot be created.
            SearchCompletionCode retVal = SearchCompletionCode.Error;
            // One result object is shared across all indexes; the job ID ties it back to the
            // Search call.
            SearchResults results = new SearchResults(jobID);

            SearchThreadFinishedHandler thread_finish_sig = isd.OnSearchingComplete;

            try
            {
                wrapper = new CdtSearchWrapper(isd, this);

                foreach (IIndexParameters iip in indexes)
                {
                    retVal = wrapper.Search(iip, filter, results);

                    // The first code other than OK stops the loop and becomes the job's code.
                    if (retVal != SearchCompletionCode.OK)
                        break;
                }
            }
            catch (Exception e)
            {
                // retVal keeps its last value here, so if an earlier index returned OK the results
                // arrive with code OK and an exception set together.
                results.Exception = e;
            }
            finally
            {
                if (wrapper != null)
                {
                    wrapper.cleanup();
                }

                // Set in finally so the code is present however the loop ended.
                results.CompletionCode = retVal;

                Events.RaiseAsync(thread_finish_sig,
                    new object[]{results, onComplete});
            }
        }
    }
}

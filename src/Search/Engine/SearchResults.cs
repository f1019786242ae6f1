/*
 * Default result holder: an ArrayList gathers appended items, while the completion code, exception
 * and job ID are plain fields. SearchJob creates one per job, fills it across all indexes and sets
 * the code once the loop ends.
 */
using System;
using System.Collections;

namespace SyriFen.Search.Engine
{
    public class SearchResults : ISearchResults
    {
        private SearchCompletionCode code;
        private Exception last_error;
        private string job_id;

        private ArrayList result_list;

        /// <summary>
        /// Starts with code None, no exception and an empty list, so Items is an empty array rather
        /// than null before anything is added.
        /// </summary>
        public SearchResults(string job_id)
        {
            this.job_id = job_id;
            code = SearchCompletionCode.None;
            last_error = null;
            result_list = new ArrayList();
        }

        #region ISearchResults Members

        public virtual SearchCompletionCode CompletionCode
        {
            get
            {
                return code;
            }
            set
            {
                code = value;
            }
        }

        public virtual object[] Items
        {
            get
            {
                // ToArray builds a new array on each call, so a caller's array is not changed by
                // later appends, though the items themselves are shared.
                return result_list.ToArray();
            }
        }

        public virtual Exception Exception
        {
            get
            {
                return last_error;
            }
            set
            {
                last_error = value;
            }
        }

        public virtual string SearchJobID
        {
            get
            {
                return job_id;
            }
        }

        public virtual void AppendResult(object result_item)
        {
            // Items keep insertion order, and duplicates are kept.
            result_list.Add(result_item);
        }

        #endregion
    }
}

using System;
using System.Collections;

namespace SyriFen.Search.Engine
{
    public delegate void InitSearchThreadHandler();
	public interface ISearchEngine
	{
		/// <summary>
		/// can be null
		/// </summary>
		ArrayList Keywords
		{
			set;
			get;
		}

		/// <summary>
		/// Assign null to remove the initializer.
		/// </summary>
		InitSearchThreadHandler InitSearchThreadCallBack
		{
			set;
			get;
		}

		/// <summary>
		/// Cancels the previous indexing operation. If no indexing
		/// operation is in progress, no action is taken.
		/// </summary>
		void CancelIndexing();

		/// <summary>
		/// Returns a new job ID at once and indexes on a worker thread; completion comes through
		/// IndexingComplete, and the handler may be null.
		/// </summary>
		string Index(IIndexParameters[] indexes, BuildKeywords handler);

		/// <summary>
		/// Checks if indexing is in progress.
		/// </summary>
		bool IndexingInProgress();

		/// <summary>
		/// Cancels the searching operation. If no searching operation
		/// is in progress, no action is taken.
		/// </summary>
		void CancelSearching(string job_id);

		/// <summary>
		/// Returns the job ID used by CancelSearching; results arrive later through onComplete.
		/// </summary>
		string Search(IIndexParameters[] indexes, ISearchFilter filter, 
			SearchCompleteHandler onComplete);

		void RegisterDataSourceFactory(string dataSourceTypeID, IDataSourceFactory dsf);
		void UnregisterDataSourceFactory(string dataSourceTypeID);
		IDataSourceFactory GetDataSourceFactory(string dataSourceTypeID);

		event IndexingCompleteEventHandler IndexingComplete;
		event IndexingProgressEventHandler IndexingProgress;
	}
}

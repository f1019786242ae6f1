/*
 * Completion codes and event data for the end of an indexing job, holding the code, job ID, index
 * names and any exception IndexJob passes to the engine.
 */
using System;

namespace SyriFen.Search.Engine
{
	public enum IndexingCompletionCode
	{
		Error = 2,
		Abort = 1,
		Finish = 0
	};

	public delegate void IndexingCompleteEventHandler(object sender, IndexingCompleteEventArgs args);

	public class IndexingCompleteEventArgs : EventArgs
	{
		private IndexingCompletionCode code;
		private string job_id;
		private string[] index_names;
		private Exception exception;

		public IndexingCompleteEventArgs(IndexingCompletionCode completeCode, 
			string jobid, string[] indexNames, Exception e) 
		{
			code = completeCode;
			job_id = jobid;
			index_names = indexNames;
			exception = e;
		}

		/// <summary>
		/// Leaves every field at its default: the code reads as Finish, the zero value, and job ID,
		/// names and exception are null.
		/// </summary>
		public IndexingCompleteEventArgs()
		{
		}

		public IndexingCompletionCode CompletionCode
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

		public string JobID
		{
			get
			{
				return job_id;
			}
			set
			{
				job_id = value;
			}
		}

		public string[] IndexNames
		{
			get
			{
				return index_names;
			}
			set
			{
				index_names = value;
			}
		}

		public Exception Exception 
		{
			get
			{
				return exception;
			}
			set
			{
				exception = value;
			}
		}
	}
}

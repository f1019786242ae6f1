/*
 * Event data for indexing progress, holding the same three values IndexJob.ReportProgress passes
 * to the engine: progress, index ID and job ID.
 */
using System;

namespace SyriFen.Search.Engine
{
	public delegate void IndexingProgressEventHandler(object sender, IndexingProgressEventArgs args);

	public class IndexingProgressEventArgs : EventArgs
	{
		private int progress;
		private string index_id;
		private string job_id;

		/// <summary>
		/// IndexJob only sends a Number higher than its previous one for the same index.
		/// </summary>
		public IndexingProgressEventArgs(int Number, string ID, string jobID)
		{
			progress = Number;
			index_id = ID;
			job_id = jobID;
		}

		public IndexingProgressEventArgs()
		{
		}

		public int Progress
		{
			get
			{
				return progress;
			}
			set
			{
				progress = value;
			}
		}

		public string ID 
		{
			get
			{
				return index_id;
			}
			set
			{
				index_id = value;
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
	}
}

/*
 * Outcome of one search job: completion code, collected items, any exception and the owning job
 * ID.
 */
using System;

namespace SyriFen.Search.Engine
{
	public enum SearchCompletionCode
	{
		None = 0,
		OK,
		Abort,
		Error
	};

	public interface ISearchResults
	{
		SearchCompletionCode CompletionCode
		{
			get;
			set;
		}

		object[] Items
		{
			get;
		}

		Exception Exception
		{
			get;
			set;
		}

		string SearchJobID
		{
			get;
		}

		void AppendResult(object result_item);
	}
}

using System;

namespace SyriFen.YA3.Calllog
{
	/// <summary>
	/// The constraints and sort order of a call log query; the SQL properties return the queries
	/// built from them.
	/// </summary>
	public interface ICallLogFilter
	{
		bool Ascending { get; set; }

		string CallerName { get; set; }

		string CallerNumber { get; set; }

		string Id { get; set; }

		string DPExtension { get; set; }

		string SPExtension { get; set; }

		DateTime MaxDate { get; set; }

		DateTime MinDate { get; set; }

		SortOrder[] SortOrder { get; set; }

		/// <summary>
		/// A query counting the matching rows.
		/// </summary>
		string SQLCount { get; }

		/// <summary>
		/// A query selecting the matching rows in sort order.
		/// </summary>
		string SQLFilter { get; }

		CallType Type { get; set; }
	}
}

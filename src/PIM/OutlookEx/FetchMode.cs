namespace SyriFen.PIM.OutlookEx
{
	/// <summary>
	/// Specifies the fetch mode of the Outlook data source.
	/// </summary>
	public enum FetchMode
	{
		/// <summary>
		/// Fetches all records in a container.
		/// </summary>
		MultipleComplete,
		/// <summary>
		/// Fetches a single record in a container.
		/// </summary>
		SingleComplete
	}
}

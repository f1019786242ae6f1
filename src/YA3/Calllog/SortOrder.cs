namespace SyriFen.YA3.Calllog
{
	/// <summary>
	/// The call log columns a filter can sort by.
	/// </summary>
	public enum SortOrder
	{
		callid,
		calldate,
		calldatetime,
		callername,
		calltype,
		dialablenumber
	}
}

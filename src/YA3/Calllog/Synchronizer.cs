namespace SyriFen.YA3.Calllog
{
	/// <summary>
	/// Fetches from the server the call log entries logged since lastCallTime; run asynchronously
	/// so the client need not wait for the server.
	/// </summary>
	public delegate ICallLogEntry2[] Synchronizer(string callid, System.DateTime lastCallTime);
}

namespace SyriFen.Networking
{
	/// <summary>
	/// Settings that apply only to a BITS job.
	/// </summary>
	public interface IBitsJobSettings
	{
		/// <summary>
		/// Get/set the minimum retry delay, in seconds.
		/// </summary>
		int MinimumRetryDelay { get; set;}
		/// <summary>
		/// Get/set the timeout period for no progress checking, in seconds.
		/// </summary>
		int NoProgressTimeout {get; set;}
	}
}

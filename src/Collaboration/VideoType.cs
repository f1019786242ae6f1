namespace SyriFen.Collaboration
{
	/// <summary>
	/// Determines what layout the video is in.  
	/// </summary>
	public enum VideoType
	{
		/// <summary>
		/// None is the default value 0; the other modes set who gets video.
		/// </summary>
		None,
		/// <summary>
		/// The host controls who has video for the entire collaboration session.
		/// </summary>
		HostControlled, 
		/// <summary>
		/// Video always turned on for hosts and presenters.
		/// </summary>
		AlwaysOnHostsPresents, 
		/// <summary>
		/// Video always turned on for everyone.
		/// </summary>
		AlwaysOnEveryone
	}
}

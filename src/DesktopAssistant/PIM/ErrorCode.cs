namespace SyriFen.DesktopAssistant.PIM
{
	/// <summary>
	/// Error codes returned by the PIM provider.
	/// </summary>
	public enum ErrorCode
	{
		/// <summary>
		/// The provider couldn't do anything.
		/// </summary>
		Unknown,
		/// <summary>
		/// The PIM application is not available.
		/// </summary>
		ApplicationNotAvailable,
		/// <summary>
		/// The PIM application wasn't responding to the request.
		/// </summary>
		ApplicationNotResponding,
		/// <summary>
		/// The PIM application reported a failure.
		/// </summary>
		ApplicationFailure,
		/// <summary>
		/// There are no PIM applications installed.
		/// </summary>
		NoApplicationsInstalled,
		/// <summary>
		/// The user profile can't be used to do anything.
		/// </summary>
		UnusableProfile,
	} 
}

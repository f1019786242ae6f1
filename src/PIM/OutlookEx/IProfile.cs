namespace SyriFen.PIM.OutlookEx
{
	/// <summary>
	/// Encapsulates an Outlook user profile.
	/// </summary>
	public interface IProfile
	{
		/// <summary>
		/// Gets the name of the current profile.
		/// </summary>
		/// <value>
		/// The name of the current profile.
		/// </value>
		string Name
		{
			get;
		}

		/// <summary>
		/// Gets an indication whether the profile is the default profile.
		/// </summary>
		/// <value>
		/// <c>true</c> if the profile is the default profile, <c>false</c> if it is not the default profile.
		/// </value>
		bool Default
		{
			get;
		}

		/// <summary>
		/// Gets an indication whether the profile is protected by a password.
		/// </summary>
		/// <value>
		/// <c>true</c> if the profile is protected by a password, <c>false</c> if it is not protected by a password.
		/// </value>
		bool Password
		{
			// True when a password is needed, which is when ILogonAgent.ProfilePassword matters.
			get;
		}
	}
}

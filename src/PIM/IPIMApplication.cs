namespace SyriFen.PIM
{
	/// <summary>
	/// Encapsulates a PIM-provider application.
	/// </summary>
	public interface IPIMApplication
	{
		/// <summary>
		/// Gets a value indicating the category of the PIM application.
		/// </summary>
		/// <value>
		/// The category of the PIM application.
		/// </value>
		ApplicationCategory Category
		{
			// Tells a directory service apart from a personal information manager.
			get;
		}

		/// <summary>
		/// Whether the application is installed on this machine.
		/// </summary>
		bool IsInstalled
		{
			get;
		}

		/// <summary>
		/// Gets a value indicating whether the PIM application is the default
		/// (native) contact list.
		/// </summary>
		/// <value>
		/// <b>true</b> if the PIM application is the default (native) contact list,
		/// otherwise <b>false</b>.
		/// </value>
		bool IsDefaultContactList
		{
			get;
		}

		/// <summary>
		/// Gets a value indicating whether the PIM application is the default (native)
		/// system mailer.
		/// </summary>
		/// <value>
		/// <b>true</b> if the PIM application is the default (native) system mailer,
		/// otherwise <b>false</b>.
		/// </value>
		bool IsDefaultMailer
		{
			get;
		}

		/// <summary>
		/// Gets a value indicating whether the PIM application has folders.
		/// </summary>
		/// <value>
		/// <b>true</b> if the PIM application has folders,
		/// otherwise <b>false</b>.
		/// </value>
		bool HasFolders
		{
			// When false, the application does not expose a folder tree.
			get;
		}
	}
}

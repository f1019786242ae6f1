using System;
using System.Security.Principal;

namespace SyriFen.Licensing
{
	/// <summary>
	/// The user a client licence is issued to.
	/// </summary>
	public class UserInfo
	{
		private UserInfo()
		{
		}

		/// <summary>
		/// The logged-on user with domain (DOMAIN\user); a user that is not authenticated throws.
		/// </summary>
		public static string CurrentUserFullName
		{
			get
			{
				WindowsIdentity logonUser = WindowsIdentity.GetCurrent();

				if (!logonUser.IsAuthenticated)
					throw new System.Security.SecurityException("The user " + logonUser.Name + " is not authenticated.");

				return logonUser.Name;
			}
		}
	}
}

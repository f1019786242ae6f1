using System;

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
		/// The logged-on user, as the application names it (DOMAIN\user); a user that is not
		/// authenticated throws.
		/// </summary>
		public static string CurrentUserFullName
		{
			get { return SyriFen.Application.Environment.CurrentUserFullName; }
		}
	}
}

namespace SyriFen.CorporateDirectory
{
	/// <summary>
	/// Result of a login.
	/// </summary>
	public class LoginEventArgs
	{
		/// <summary>
		/// errorMessage is meaningful only when error is true.
		/// </summary>
		public bool error;
		public string errorMessage;

		public LoginEventArgs()
		{
		}
	}
}

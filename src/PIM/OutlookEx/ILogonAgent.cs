namespace SyriFen.PIM.OutlookEx
{
	/// <summary>
	/// Represents a class that will handle the logon operation.
	/// </summary>
	public interface ILogonAgent
	{
		/// <summary>
		/// Handles the querying of input from the logon process.
		/// </summary>
		void Query();

		/// <summary>
		/// Handles the event that logon is cancelled.
		/// </summary>
		void OnCancel();

		/// <summary>
		/// Handles the event that logon is successful.
		/// </summary>
		void OnLogon();

		/// <summary>
		/// Handles logon errors.
		/// </summary>
		/// <param name="error">The nature of the error.</param>
		/// <param name="code">The MAPI-defined code represeting the error.</param>
		/// <param name="msg">A textual description of the error.</param>
		void OnError( int error, string code, string msg );

		/// <summary>
		/// Gets an indication whether logon has been cancelled.
		/// </summary>
		/// <value>
		/// <c>true</c> if the user has cancelled logon, <c>false</c> if the user has not cancelled logon.
		/// </value>
		bool CancelLogon
		{
			// CancelLogon is checked after Query to decide whether to continue.
			get;
		}

		/// <summary>
		/// Gets the user selected profile.
		/// </summary>
		/// <value>
		/// The name of the user selected profile.
		/// </value>
		string ProfileName
		{
			get;
		}

		/// <summary>
		/// Gets the user supplied profile password.
		/// </summary>
		/// <value>
		/// The password of th user supplied profile password.
		/// </value>
		string ProfilePassword
		{
			// Password entered by the user for the chosen profile.
			get;
		}
	}
}

using System;

namespace SyriFen.ErrorReporting
{
	/// <summary>
	/// Encapsulates an error and its metadata to be sent to an error
	/// server.
	/// </summary>
	public class ErrorInfo
	{
		#region Private Fields
		/// <summary>
		/// Left null when the unhandled object is not an Exception.
		/// </summary>
		private Exception			exception;
		/// <summary>
		/// Both user fields are filled only when the user is prompted and does not cancel.
		/// </summary>
		private string				userEmail;
		private string				userDescription;
		#endregion

		public ErrorInfo()
		{}

		/// <summary>
		/// Gets and sets exception.
		/// </summary>
		public Exception Exception
		{
			get { return exception; }
			set { exception = value; }
		}

		/// <summary>
		/// Gets and sets userEmail.
		/// </summary>
		public string UserEmail
		{
			get { return userEmail; }
			set { userEmail = value; }
		}

		/// <summary>
		/// Gets and sets userDescription.
		/// </summary>
		public string UserDescription
		{
			get { return userDescription; }
			set { userDescription = value;}
		}
	}
}

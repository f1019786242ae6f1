using System;
using System.Runtime.Serialization;
using SyriFen.PIM.BaseClasses;

namespace SyriFen.PIM
{
	#region GeneralFailureException
	/// <summary>
	/// A <code>GeneralFailureExcetpion</code> is the exception that other
	/// exceptions will default to when CatchStatement returns false
	/// (indicating they should not expose implementation specifics
	/// to the client code).  GeneralFailureExceptions are also thrown
	/// when implementation errors occur.
	/// </summary>
	[ Serializable ]
	public class GeneralFailureException : PIMException
	{
		/// <summary>
		/// Without a message the shared general failure text is used.
		/// </summary>
		public GeneralFailureException() : base(ExceptionStrings.GeneralFailure)
		{}
		public GeneralFailureException(string msg) : base(msg)
		{}
		/// <summary>
		/// Wraps another exception under the general failure text, keeping it as the inner
		/// exception.
		/// </summary>
		public GeneralFailureException(Exception ex) : 
			base(ExceptionStrings.GeneralFailure, ex)
		{}
		public GeneralFailureException(string msg, Exception ex) : 
			base(msg, ex)
		{}
		/// <summary>
		/// Deserialization constructor; a derived class that adds fields must also serialize them.
		/// </summary>
		public GeneralFailureException(SerializationInfo info, StreamingContext context) :
			base(info, context)
		{}
	}
}
#endregion

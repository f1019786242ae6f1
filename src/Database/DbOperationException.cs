using System;
using System.Runtime.Serialization;

namespace SyriFen.Database
{
	/// <summary>
	/// Represents exceptions when doing Database Operations.
	/// </summary>
	[Serializable]
	public class DbOperationException : ApplicationException
	{
		/// <summary>
		/// Creates a new instance of the SyriFen.Database.DbOperationException class
		/// </summary>
		public DbOperationException()
		{
		}

		/// <summary>
		/// Initialize a new instance of the SyriFen.Database.DbOperationException class
		/// using a specific message to describe the exception
		/// </summary>
		/// <param name="message"> A String describing the exception</param>
		public DbOperationException( String message):base(message)
		{
			
		}

		/// <summary>
		/// Initializes a new instance of the SyriFen.Database.DbOperationException class
		/// using a specific message to describe the exception, as well as
		/// a reference to the inner exception that caused it
		/// </summary>
		/// <param name="message">A String describing the exception</param>
		/// <param name="innerException">A reference to the exception that caused the exception to be thrown</param>
		public DbOperationException(String message, Exception innerException):base(message, innerException)
		{
		}

		/// <summary>
		///  Initializes a new instance of DbOperationException class. Used when the class is deserialized.
		/// </summary>
		/// <param name="info"> The info related to the serialized DbOperationException object</param>
		/// <param name="context"> The context related to the serialized DbOperationException object</param>
		protected DbOperationException( SerializationInfo info, StreamingContext context):base(info,context)
		{
		}

	}
}

using System;
using System.Runtime.Serialization;

namespace SyriFen.PIM
{
	#region PIMException
	/// <summary>
	/// This is the base class for exceptions in the PIM.
	/// </summary>

	[ Serializable ]
	public abstract class PIMException : Exception
	{
		/// <summary>
		/// Abstract base for this application's exceptions, so callers can catch them all with one
		/// type.
		/// </summary>
		public PIMException()
		{}
		public PIMException(string message) : base(message)
		{}
		public PIMException(string message, Exception innerException) : 
			base(message, innerException)
		{}
		/// <summary>
		/// Needed so derived exceptions can be deserialized across boundaries.
		/// </summary>
		public PIMException(SerializationInfo info, StreamingContext context) :
			base(info, context)
		{}
	}
	#endregion
}

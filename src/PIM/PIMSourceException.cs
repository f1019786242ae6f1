/*
 * Abstract base for exceptions raised by PIM sources. Each constructor passes its arguments
 * straight to PIMException, including the constructor used for deserialization.
 */
using System;
using System.Runtime.Serialization;
namespace SyriFen.PIM
{
    [Serializable] public abstract class PIMSourceException : PIMException
	{
		protected PIMSourceException() {}
		protected PIMSourceException(string msg) : base(msg) {}
        protected PIMSourceException(string msg, Exception ex) : base(msg, ex) { }
		protected PIMSourceException(SerializationInfo info, StreamingContext context) : base(info, context) {}
	}
}

/*
 * General failure for a busy source. With no arguments it uses the stock busy message; otherwise
 * it forwards the message, inner exception or serialized state to the base class.
 */
using System;
using System.Runtime.Serialization;
namespace SyriFen.PIM
{
	[Serializable] public sealed class SourceBusyException : GeneralFailureException
	{
		public SourceBusyException() : base(BaseClasses.ExceptionStrings.SourceBusy) {}
		public SourceBusyException(string msg) : base(msg) {}
		public SourceBusyException(string msg, Exception ex) : base(msg, ex) { }
		public SourceBusyException(SerializationInfo info, StreamingContext context) : base(info, context) {}
	}
}

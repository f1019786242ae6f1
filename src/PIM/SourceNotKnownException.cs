/*
 * General failure for a source that is not known. The message is generic when no ID is given and
 * is formatted with the ID otherwise.
 */
using System;
using System.Runtime.Serialization;
using System.Globalization;
namespace SyriFen.PIM
{
	[Serializable] public sealed class SourceNotKnownException : GeneralFailureException
	{
		static string Format(string id)
		{
			// Invariant culture keeps the formatted text the same whatever the current thread's
			// culture is.
			return id == null ? BaseClasses.ExceptionStrings.SourceNotKnown : 
				string.Format(CultureInfo.InvariantCulture, BaseClasses.ExceptionStrings.SourceNotKnownInURL, id);
		}
		public SourceNotKnownException() : base(Format(null)) {}
		public SourceNotKnownException(string id) : base(Format(id)) {}
		public SourceNotKnownException(string msg, Exception ex) : base(msg, ex) { }
		public SourceNotKnownException(SerializationInfo info, StreamingContext context) : base(info, context) {}
	}
}

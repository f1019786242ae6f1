/*
 * General failure for a source that is not available. The message names the source's ID when one
 * is given.
 */
using System;
using System.Runtime.Serialization;
using System.Globalization;
namespace SyriFen.PIM
{
	[Serializable] public sealed class SourceNotAvailableException : GeneralFailureException
	{
		static string Format(string id)
		{
			// A null ID picks the generic message. Otherwise the URL variant is formatted with the
			// ID under invariant culture.
			return id == null ? BaseClasses.ExceptionStrings.SourceNotAvailable : 
				string.Format(CultureInfo.InvariantCulture, BaseClasses.ExceptionStrings.SourceNotAvailableInURL, id);
		}
		public SourceNotAvailableException() : base(Format(null)) {}
		public SourceNotAvailableException(string id) : base(Format(id)) {}
		public SourceNotAvailableException(string msg, Exception ex) : base(msg, ex) { }
		public SourceNotAvailableException(SerializationInfo info, StreamingContext context) : base(info, context) {}
	}
}

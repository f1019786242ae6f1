/*
 * Specific failure for an object that cannot be found. Its message is the generic not-found text,
 * or the URL variant formatted with the ID when one is given.
 */
using System;
using System.Runtime.Serialization;
using System.Globalization;
namespace SyriFen.PIM
{
	[Serializable] public sealed class ObjectNotFoundException : SpecificFailureException
	{
		static string Format(string id)
		{
			// Invariant culture keeps the formatted message the same whatever the current thread's
			// culture is.
			return id == null ? BaseClasses.ExceptionStrings.ObjectNotFound : 
				string.Format(CultureInfo.InvariantCulture, BaseClasses.ExceptionStrings.ObjectNotFoundInURL, id);
		}
		public ObjectNotFoundException() : base(Format(null)) {}
		public ObjectNotFoundException(string id) : base(Format(id)) {}
		public ObjectNotFoundException(string msg, Exception ex) : base(msg, ex) {}
		public ObjectNotFoundException(SerializationInfo info, StreamingContext context) : base(info, context) {}
	}
}

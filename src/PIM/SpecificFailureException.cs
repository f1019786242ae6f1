/*
 * Exception derived from PIMException, and the base of ObjectNotFoundException. The parameterless
 * and exception-only constructors fall back to the stock specific-failure message; the others
 * forward their arguments unchanged.
 */
using System;
using System.Runtime.Serialization;
namespace SyriFen.PIM
{
    [Serializable] public class SpecificFailureException : PIMException
    {
        public SpecificFailureException() : base(BaseClasses.ExceptionStrings.SpecificFailure) { }
        public SpecificFailureException(string msg) : base(msg) { }
        public SpecificFailureException(Exception ex) : base(BaseClasses.ExceptionStrings.SpecificFailure, ex) { }
        public SpecificFailureException(string msg, Exception ex) : base(msg, ex) { }
        public SpecificFailureException(SerializationInfo info, StreamingContext context) : base(info, context) { }
    }
}

using System;
using System.Runtime.Serialization;
using System.Collections;
using System.Text;

namespace SyriFen.Application.BootStrapper
{
    /// <summary>
    /// Exception raised when the boot manager fails to boot the application.
    /// </summary>
    [Serializable()]
    public class BootManagerException : System.Exception
    {
        /// <summary>
        /// Creates a new <see cref="BootManagerException"></see>
        /// instance with a message built up from the supplied message 
        /// and an exploded list of names in the supplied ArrayList.
        /// </summary>
        /// <param name="message">A message describing the exception</param>
        /// <param name="bootedBootables">An ArrayList of bootablenames that were booted</param>
        /// <param name="innerException">An Exception describing the issue</param>
        public BootManagerException(ArrayList bootedBootables, string message, Exception innerException) : base(MakeMessage(message, bootedBootables), innerException){}

        /// <summary>
        /// Creates a new <see cref="BootManagerException"></see> instance with a default message.
        /// </summary>
        public BootManagerException() : base(ResourceHelper.GetString("BootManagerException.BootManagerError")) {}
	
        /// <summary>
        /// Creates a new <see cref="BootManagerException"></see> instance with a specific message.
        /// </summary>
        /// <param name="message">A message describing the exception</param>
        public BootManagerException(string message) : base(message) {}

        /// <summary>
        /// Creates a new <see cref="BootManagerException"></see> instance with a specific message 
        /// and an inner Exception.
        /// </summary>
        /// <param name="message">A message describing the exception</param>
        /// <param name="innerException">An Exception describing the issue</param>
        public BootManagerException(string message, Exception innerException) : base(message, innerException){}

        /// <summary>
        /// Creates a new <see cref="BootManagerException"></see> instance using the provided 
        /// serialization information.
        /// </summary>
        /// <param name="info">The serialized object data</param>
        /// <param name="context">The source and destination of the serialization</param>
        protected BootManagerException(SerializationInfo info, StreamingContext context) : base(info, context){}

        /// <summary>
        /// Builds the exception message by exploding the list of booted bootables and
        /// appending it to the message.
        /// </summary>
        /// <param name="message">The message describing the error</param>
        /// <param name="bootedBootables">The names of the booted bootables</param>
        /// <returns>The combined message</returns>
        private static string MakeMessage(string message, ArrayList bootedBootables)
        {
            // A null message starts the builder empty, so the text then begins with the leading
            // space.
            StringBuilder messageBuilder = new StringBuilder(message);
            messageBuilder.Append(" ");
            // This label is fixed English text and is not taken from ResourceHelper like the
            // default message.
            messageBuilder.Append("Bootables successfully booted:");
            // Each element is cast to string, so a non-string entry throws InvalidCastException. A
            // null list throws while the constructor runs, so that exception is raised instead of
            // this one. An empty list leaves the label with no names after it.
            foreach(string bootedBootableName in bootedBootables)
            {
                // Putting the separator before each name leaves no trailing space. For example,
                // "Boot failed" with Db and Ui gives "Boot failed Bootables successfully booted:
                // Db Ui".
                messageBuilder.Append(" ");
                messageBuilder.Append(bootedBootableName);
            }
            return messageBuilder.ToString();
        }
    }
}

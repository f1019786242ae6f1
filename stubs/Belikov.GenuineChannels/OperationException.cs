// Stand-in for Belikov.GenuineChannels.OperationException (the Genuine Channels remoting library):
// the exception the library raises when a remote operation fails.
using System;
using System.Runtime.Serialization;

namespace Belikov.GenuineChannels
{
	[Serializable]
	public class OperationException : Exception
	{
		public OperationException()
		{
		}

		public OperationException(string message) : base(message)
		{
		}

		public OperationException(string message, Exception innerException) : base(message, innerException)
		{
		}

		protected OperationException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}
	}
}

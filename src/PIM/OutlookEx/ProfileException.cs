using System;
using System.Runtime.Serialization;

namespace SyriFen.PIM.OutlookEx
{
	/// <summary>
	/// Raised when Outlook data comes from, or needs, a mail profile other than the one the
	/// source is logged on to.
	/// </summary>
	[ Serializable ]
	public class ProfileException : PIMException
	{
		public ProfileException() : base( ExceptionStrings.DifferentProfile )
		{}
		public ProfileException(SerializationInfo info, StreamingContext context) :
			base(info, context)
		{}
	}
}

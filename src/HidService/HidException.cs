#region Using Directives

using System;

#endregion

namespace SyriFen.HidService
{
	/// <summary>
	/// Exception raised for HID device errors.
	/// </summary>
	internal class HidException : Exception
	{
		/// <summary>
		/// HidOpenFile rethrows this type unchanged and wraps every other failure in it, so callers
		/// only ever see this type.
		/// </summary>
		public HidException()
			: base()
		{
		}

		public HidException(string message)
			: base(message)
		{
		}

		public HidException(string message, Exception innerException)
			: base(message, innerException)
		{
		}
	}
}

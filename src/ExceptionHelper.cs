using System;

namespace SyriFen
{
	/// <summary>
	/// Argument and state checks that throw the matching exception. Messages named by a key are
	/// read from the SyriFen.Messages resources.
	/// </summary>
	public sealed class ExceptionHelper
	{
		private ExceptionHelper()
		{
		}

		public static void ThrowIfStringNullOrEmpty(string value, string paramName)
		{
			if (value == null)
				throw new ArgumentNullException(paramName);
			if (value.Length == 0)
				throw new ArgumentException("The string cannot be empty.", paramName);
		}

		public static void ThrowIfObjectNull(object value, string paramName)
		{
			if (value == null)
				throw new ArgumentNullException(paramName);
		}

		public static void ThrowInvalidOperationException(bool condition, string messageKey)
		{
			if (condition)
				throw new InvalidOperationException(ResourceHelper.GetString(messageKey));
		}

		public static void ThrowArgumentExceptionIfConditionTrue(bool condition, string messageKey)
		{
			if (condition)
				throw new ArgumentException(ResourceHelper.GetString(messageKey));
		}
	}
}

namespace SyriFen.YA3
{
	using System;

	/// <summary>
	/// Checks made before booting. A failed check throws, and MainClass.Start reports it as a
	/// start-up problem.
	/// </summary>
	public sealed class SanityChecker
	{
		private SanityChecker()
		{
		}

		/// <summary>
		/// Throws if the operating system version or the name of the logged-on user cannot be read.
		/// </summary>
		public static void CheckForOSandUser()
		{
			if (Environment.OSVersion == null || Environment.OSVersion.Version == null)
				throw new ApplicationException("Could not determine the operating system version.");

			if (string.IsNullOrEmpty(Environment.UserName))
				throw new ApplicationException("Could not determine the current user.");
		}
	}
}

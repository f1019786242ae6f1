using System.IO;
using System.Reflection;

namespace SyriFen.Library
{
	/// <summary>
	/// Facts about the running program's assemblies.
	/// </summary>
	public sealed class AssemblyTools
	{
		private AssemblyTools()
		{
		}

		/// <summary>
		/// The directory the program was started from.
		/// </summary>
		public static string ApplicationPath()
		{
			Assembly entry = Assembly.GetEntryAssembly();
			if (entry == null)
			{
				entry = Assembly.GetExecutingAssembly();
			}
			return Path.GetDirectoryName(entry.Location);
		}
	}
}

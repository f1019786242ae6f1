using System.IO;

namespace SyriFen.Library
{
	/// <summary>
	/// Windows helpers: user data directories, window and message calls.
	/// </summary>
	public sealed class Win32Utility
	{
		private Win32Utility()
		{
		}

		/// <summary>
		/// The program's directory in the roaming application data of the user
		/// (Application Data\company\product), created when missing.
		/// </summary>
		public static string RoamableUserDataDirectory
		{
			get
			{
				string path = Path.Combine(
					System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData),
					Path.Combine(System.Windows.Forms.Application.CompanyName, System.Windows.Forms.Application.ProductName));
				if (!Directory.Exists(path))
				{
					Directory.CreateDirectory(path);
				}
				return path;
			}
		}
	}
}

namespace SyriFen.Application
{
	using System;
	using System.IO;
	using System.Text;
	using System.Security.Principal;
	using System.Runtime.InteropServices;

	using Microsoft.Win32;

	/// <summary>
	/// Summary description for Environment.
	/// </summary>
	public sealed class Environment
	{
		private Environment()
		{
		}

		/// <summary>
		/// Gets the fully qualified name of the currently authenticated windows user
		/// </summary>
		public static string CurrentUserFullName
		{
			get
			{
				// Return the windows user name (Mono reports the logged-on user the same way on Unix)
				if (System.Environment.OSVersion.Platform == PlatformID.Win32NT || System.Environment.OSVersion.Platform == PlatformID.Unix) 
				{
					WindowsIdentity logonUser = WindowsIdentity.GetCurrent();
					
					if (!logonUser.IsAuthenticated)
					{
						throw new System.Security.SecurityException(string.Format(System.Globalization.CultureInfo.CurrentCulture,
							ResourceHelper.GetString("SecurityException.UserNotAuthenticated"),
							logonUser.Name));
					}

					return logonUser.Name;
				}
				else if (System.Environment.OSVersion.Platform == PlatformID.Win32Windows) 
				{
					try 
					{
						// This branch is used only on the older Win32Windows platform. A missing
						// key or value produces a null error that is caught, and an empty string
						// is returned.
						RegistryKey k = Registry.LocalMachine.OpenSubKey("System\\CurrentControlSet\\Services\\MSNP32\\NetworkProvider");
						return k.GetValue("AuthenticatingAgent").ToString() + "\\" + System.Environment.UserName;
					}
					catch 
					{
						return string.Empty;
					}
				}

					// we don't whether System.Environment.OSVersion.Platform win32s, Wince
				else
				{
					return string.Empty;
				}
			}
		}

		/// <summary>
		/// Gets the directory for storing user data, independent of
		/// user roaming
		/// </summary>
		public static string UserDataDirectory
		{
			get
			{
				// The result is cached after the first call. The cache is not locked, so two
				// threads on the first call may both compute and create the directory.
				if (userDataDirectory.Length == 0)
				{
					// If either the company or the product name is empty, the Windows Forms
					// default path is used instead.
					if (App.AppDataCompanyName != string.Empty && App.AppDataProductName != string.Empty)
					{
						userDataDirectory = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData);
						userDataDirectory = Path.Combine(userDataDirectory, App.AppDataCompanyName + Path.DirectorySeparatorChar + App.AppDataProductName);
					}
					else
					{
						userDataDirectory = System.Windows.Forms.Application.UserAppDataPath;

						// Ok, remove the lowest directory entry above userdatapath
						userDataDirectory = userDataDirectory.Substring(0, userDataDirectory.LastIndexOf(Path.DirectorySeparatorChar));

						// On "non-windows nt" environments, need to search for current logged on domain
						// (a Unix user's folder is already the user's own, as on NT)
						if (System.Environment.OSVersion.Platform != PlatformID.Win32NT && System.Environment.OSVersion.Platform != PlatformID.Unix) 
						{
							// On a platform other than NT, CurrentUserFullName can be empty, which
							// leaves the path unchanged.
							userDataDirectory = Path.Combine(userDataDirectory, CurrentUserFullName);
						}
					}

					if (!Directory.Exists(userDataDirectory))
					{
						Directory.CreateDirectory(userDataDirectory);
					}
				}

				return userDataDirectory;
			}
		}

		/// <summary>
		/// The full path (minus the program name) to the directory contain the application
		/// </summary>
		public static string ApplicationPath
		{
			get
			{
				string path = System.Windows.Forms.Application.ExecutablePath;

				string directory = Path.GetDirectoryName(path);

				// The result always ends with exactly one directory separator.
				if (directory.EndsWith(new String(Path.DirectorySeparatorChar, 1)))
				{
					return directory;
				}
				return directory + Path.DirectorySeparatorChar;
			}
		}

		/// <summary>
		/// The full path to the windows directory
		/// </summary>
		public static string WindowsDirectory
		{
			get
			{
				StringBuilder sb = new StringBuilder(256);
				// The buffer holds at most 256 characters. The return value is ignored, so a
				// longer path is not detected.
				NativeMethods.GetWindowsDirectory(sb, 256);

				return sb.ToString();
			}
		}

		/// <summary>
		/// Local class for storing the user data directory path
		/// so we don't need to re-find it all the time.
		/// </summary>
		private static string userDataDirectory = string.Empty;


		private class NativeMethods
		{
			private NativeMethods() {}

			[DllImport("kernel32.dll", EntryPoint="GetWindowsDirectory")]
			public static extern int GetWindowsDirectory(StringBuilder sb, int maxChars);
		}
	}
}

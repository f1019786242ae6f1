/*
 * Static file-system checks built on System.IO and the Win32 GetDriveType call. They read one
 * value from an INI-style text file and test whether a directory or file exists, can be written or
 * can be read. Each check catches its own exceptions and answers false, except IniGetValue and
 * FileSize, which can throw.
 */
using System;
using System.IO;
using System.Security.Permissions;
using System.Collections;
using System.Runtime.InteropServices;

namespace SyriFen.Library
{
	public class IOTools
	{

		/// <summary>
		/// Return codes of GetDriveType; only DRIVE_FIXED is tested in this class.
		/// </summary>
		public const int DRIVE_UNKNOWN = 0;     
		public const int DRIVE_NO_ROOT_DIR = 1;
		public const int DRIVE_REMOVABLE = 2;
		public const int DRIVE_FIXED = 3;
		public const int DRIVE_REMOTE = 4;
		public const int DRIVE_CDROM = 5;
		public const int DRIVE_RAMDISK = 6;

		[DllImport("kernel32.dll", CharSet = CharSet.Auto)]
		[return: MarshalAs(UnmanagedType.U4)]
		static extern int GetDriveType(string lpRootPathName);


		public IOTools()
		{

		}

		/// <summary>
		/// Read the iniarray for a key/value
		/// </summary>
		/// <returns></returns>
		public static string IniGetValue(string section, string key, string path)
		{
			if ( ! File.Exists(path) )
			{
				throw new System.ApplicationException( path + " does not exist.");
			}

			string result = "";
			// The section name is wrapped in brackets if they are missing, so "General" and
			// "[General]" find the same header.
			if ( section.IndexOf('[') != 0 )
			{
				section = '[' + section;
			}
			if ( section.LastIndexOf(']') != section.Length - 1)
			{
				section = section + ']';
			}

			using ( StreamReader iniStream = new StreamReader(path) )
			{
				string line;
				bool isSection = false;
			
				while ( (line = iniStream.ReadLine()) != null )
				{
					line = line.Trim();
				
					// Process Sections here
					if ( line.IndexOf("[") == 0)
					{
						// Headers match case-insensitively, and every header line resets
						// isSection, so keys are taken only from inside the requested section.
						if ( string.Compare(line.Trim(), section.Trim(), true) == 0 )
						{
							isSection = true;
						}
						else
						{
							isSection = false;
						}
					}
					else // Process Keys here
						if (line.IndexOf(key.Trim()) == 0 && (line.IndexOf("=") < 0 ? line : line.Substring(0, line.IndexOf("="))).Trim() == key.Trim())
					{
						// A key matches when the text before the first '=' trims to the key,
						// case-sensitively. A line with no '=' is compared whole.
						if ( isSection )
						{
							int index = line.IndexOf("=");
							// Everything after the first '=' is returned with leading spaces kept,
							// so "Name = Foo" gives " Foo". The first match wins; a missing key or
							// section gives the empty string.
							result = line.Substring(index + 1, line.Length - index - 1);

							return result;
						}
					}
				}

			}	

			return result;

		}

		public static bool DirectoryExists(string path)
		{
			bool result = false;

			try
			{
				if ( System.IO.Directory.Exists(path) )
				{
					result = true;
				}
			}
			catch
			{
			}

			return result;

		}
		
		public static bool LocalDirectoryExistsAndIsWritable(string path)
		{
			FileIOPermission perms = new FileIOPermission(PermissionState.None);
			bool returnValue = false;
			ArrayList localDrives = new ArrayList();

			try
			{
				// Only fixed drives join the permission list. If drives cannot be listed or none
				// are fixed, the answer is false.
				string [] logicalDrives = Directory.GetLogicalDrives();
				foreach( string s in logicalDrives )
				{
					int driveType = GetDriveType(s);
					if (driveType == DRIVE_FIXED)
						localDrives.Add(s);
				}
			}
			catch
			{
				// Do nothing - process is by default not allowed localdrives
			}
			if (localDrives.Count == 0) return false;

			perms.AddPathList( FileIOPermissionAccess.AllAccess, (string [])localDrives.ToArray(typeof(string)) );
			// PermitOnly limits file access in this frame to the fixed drives collected above, so
			// a path elsewhere fails inside the try and yields false.
			perms.PermitOnly();

			try
			{
				//if the directory exists
				if( System.IO.Directory.Exists( path ) ) 
				{
					// Writability is proven by creating, writing and deleting a file named ya.ya
					// in the directory. returnValue is set before the delete, so a failed delete
					// still reports true.
					var c = System.IO.File.Create(Path.Combine(path, "ya.ya"));
					c.WriteByte((byte) 'A');
					c.Flush();
					c.Close();
					returnValue = true;
					System.IO.File.Delete(Path.Combine(path, "ya.ya"));
					
				}
			}
			catch
			{
			}

			return returnValue;
		}

		public static bool FileExistsAndIsWritable(string path)
		{
			bool result = false;

			try
			{
				if ( System.IO.File.Exists(path) )
				{
					result = true;

					// The answer comes from attributes only; the file is never opened, so locks
					// and access rights are not checked.
					System.IO.FileAttributes attr = System.IO.File.GetAttributes(path);

					if ( (attr & FileAttributes.ReadOnly) != 0 ||
						(attr & FileAttributes.Offline) != 0 ||
						(attr & FileAttributes.Directory) != 0 )
					{
						result = false;
					}

				}
			}
			catch
			{
				result = false;
			}

			return result;
		}

		public static long FileSize(string path)
		{
            FileInfo fileInfo = new FileInfo(path);

            // FileInfo.Length throws for a missing file instead of returning zero.
            return fileInfo.Length;
		}

		public static bool FileExistsAndIsReadable(string path)
		{
			bool result = false;

			try
			{
				if ( System.IO.File.Exists(path) )
				{
					// If it exists, try and open it
					result = true;

					// Opening the file is the test itself: any exception, such as access denied or
					// a sharing lock, ends in false.
					System.IO.FileStream iniStream = System.IO.File.OpenRead(path);
		
					//Did it open?
					if ( ! iniStream.CanRead )
					{
						result = false;
					}

					iniStream.Close();
				}

			}
			catch
			{
				result = false;
			}

			return result;
		}

    }
}

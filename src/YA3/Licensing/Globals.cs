using System;

namespace SyriFen.YA3.Licensing
{
	/// <summary>
	/// Summary description for Globals.
	/// </summary>
	public class Globals
	{
		/// <summary>
		/// To specify the type of license.
		/// </summary>
		public enum LicenseTarget : int
		{
			YAClient = 0,
			YAServer = 1,
			YALicenseServer = 2
		}

		public static readonly string YAClientProductId = "YAClient";
		public static readonly string YALicensingServerProductId = "YALicensingServer";
		public static readonly string YAServerProductId = "YAServer";
		public static readonly string YAClientVersion = "3.0.0";
		public static readonly string YALicensingServerVersion = "3.0.0";
		public static readonly string YAServerVersion = "3.0.0";
		
		/// <summary>
		/// Gets the directory that contains the YAServer exe. Trailer backslash included.
		/// </summary>
		public static string ServerLicenseDirectory
		{ 
			get
			{
				// ExecutablePath is the path of the running process, so this gives the directory
				// of whichever exe loaded this library.
				string fullPath = System.Windows.Forms.Application.ExecutablePath;
				int last = fullPath.LastIndexOf( '\\' );
				if( last == -1 )
					return "";
				// The trailing backslash is kept, so C:\App\YAServer.exe gives C:\App\ and a file
				// name can be appended directly.
				fullPath = fullPath.Substring( 0, last + 1 );
				return fullPath;
			}
		}
	}
}

/*
 * Static checks on files and directories that report any error as false, plus a file size helper;
 * none of them keep state.
 */
using System.IO;
using System.Runtime;
using System.Windows.Forms;
using System.Web;

namespace SyriFen.Utilities {
	/// <summary>
	/// Various IO related utilities
	/// </summary>
	public sealed class IOTools {
		private IOTools() {}

		/// <summary>
		/// Query for Directory existence
		/// </summary>
		/// <param name="path">The directory to test</param>
		/// <returns>true, if it exists</returns>
		public static bool DirectoryExists(string path) {
			// Any exception from the check, such as one caused by a malformed path, is swallowed
			// and reported as false.
			bool result = false;
			try {
				if(Directory.Exists(path)) {
					result = true;
				}
			}
			catch {}
			return result;
		}

		/// <summary>
		/// Query for file existence and writeability of a file
		/// </summary>
		/// <param name="path">The file to test</param>
		/// <returns>true, if it exists or writable</returns>
		public static bool FileExistsAndIsWritable(string path) {
			bool result = false;
			try {
				// Writability is judged from attributes alone: an existing file counts as writable
				// unless it is read-only, offline or actually a directory. Permissions are not
				// tested and the file is not opened.
				if(File.Exists(path)) {
					result = true;
					FileAttributes attr = File.GetAttributes(path);

					// not writable if any of these bits are set
					if((attr & FileAttributes.ReadOnly) != 0 ||
						(attr & FileAttributes.Offline) != 0 ||
						(attr & FileAttributes.Directory) != 0
						) {
						result = false;
					}					
				}
			}
			catch {
				result = false;
			}
			return result;
		}

		/// <summary>
		/// Determine the size of a file
		/// </summary>
		/// <param name="path">File name to test</param>
		/// <returns>Number of bytes of the file</returns>
		public static long FileSize(string path) {
			// There is no exception handling here, so a missing file or a bad path throws to the
			// caller instead of giving a size.
			FileInfo fileInfo=new FileInfo(path);
			return fileInfo.Length;		
		}

		/// <summary>
		/// Query for file existence and read access of a file
		/// </summary>
		/// <param name="path">The file to test</param>
		/// <returns>true, if it exists or readable</returns>
		public static bool FileExistsAndIsReadable(string path) {
			bool result = false;
			try {
				if(File.Exists(path)) {
					result = true;
					// Readability is tested by actually opening the file; a permission or sharing
					// failure throws and is reported as false.
					FileStream stream = File.OpenRead(path);
					if(!stream.CanRead) {
						result = false;
					}
					stream.Close();
				}
			}
			catch {
				result = false;
			}
			return result;
		}

	}
}

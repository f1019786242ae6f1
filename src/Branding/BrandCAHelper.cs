/*
 * Turns a deserialized Brand into files in an installer folder: a strings.js of JavaScript
 * assignments, plus the contents of any FileElement values. GenerateScript keeps the last
 * "version" line of an existing strings.js. It then appends the statements queued through
 * AddJavascript before and after the mapped ones, and looks up each map entry's brand key in the
 * default language. Strings become escaped, chunked literals. FileElements are written next to the
 * script, and their file name is assigned instead. The queue lists are static and nothing here
 * clears them, so they accumulate across calls in one process.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Collections;
using System.Collections.Specialized;
using System.Text;

namespace SyriFen.Branding
{
	/// <summary>
	/// Utility methods for custom action (CA) dlls used when branding an MSI.
	/// 
	/// This class generates 2 files in the MSI install folder:  
	///		strings.js - contains the string branding elements in Javascript format. 
	///					 Used by the MSI's dialog boxes which are authored in HTML.
	///		other files - binary files extracted from the Brand object. Used in the 
	///					  MSI's dialog boxes (e.g. images).
	///	
	/// Custom actions must be small, so it uses only static methods.
	/// </summary>
	public class BrandCAHelper
	{
		#region variable declarations
		/// <summary>
		/// Statements are appended verbatim with no separator, so each must carry its own line
		/// breaks.
		/// </summary>
		private static ArrayList AfterStatements = new ArrayList();
		private static ArrayList BeforeStatements = new ArrayList();
		#endregion

		#region private methods
		#region AddSlash
		/// <summary>
		/// Adds a slash to the end of path if the path does not already
		/// end with a slash character.
		/// </summary>
		private static string AddSlash(string path)
		{
			if (!path.EndsWith(@"\"))
				return path + @"\";
			else
				return path;
		}
		#endregion

		#region BreakUpString
		/// <summary>
		/// Returns an array of strings.  Each string in the array will be
		/// pieceLength long, except possibly the last element of the
		/// array.  This array is used when creating the Javascript files
		/// to keep the lines short.
		/// </summary>
		private static string[] BreakUpString(string original, int pieceLength)
		{
			// Example: length 120 and piece length 50 give ceil(2.4) = 3 pieces of 50, 50 and 20;
			// an empty string gives zero pieces.
			int numPieces = (int) Math.Ceiling((double)original.Length/(double)pieceLength);

			string[] returnValue = new string[numPieces];

			for (int i = 0; i < returnValue.Length; i++)
			{
				// Only the last piece can be shorter than pieceLength.
				if ((i*pieceLength + pieceLength) > original.Length)
				{
					returnValue[i] = original.Substring(i*pieceLength,original.Length-(i*pieceLength));
				}
				else
				{
					returnValue[i] = original.Substring(i*pieceLength, pieceLength);
				}
			}

			return returnValue;
		}
		#endregion

		#region CreateJsStatement
		/// <summary>
		/// Create a single Javascript statement assigning the given
		/// variable to the given value.  During the process, any
		/// necessary escaping of the value must occur, and the value
		/// is split into quoted pieces joined with " +\r\n".
		/// </summary>
		private static void CreateJsStatement(string variableName, string value, StringBuilder script)
		{
			script.Append("\r\n");
			script.Append(variableName);

			//write the first line
			script.Append(" = ");

			// The split happens before escaping, so each piece covers 50 source characters and no
			// escape sequence is cut, though escaped pieces can be longer. Example: name = "Acme"
			// yields a line break then name = "Acme";
			string[] pieces = BreakUpString(value, 50);

			// An empty value still produces a valid empty-string literal.
			if (pieces.Length == 0)
				script.Append("\"\"");

			for (int i = 0; i < pieces.Length; i++)
			{
				if (i != 0)
				{
					script.Append(" +\r\n");
					// The indent is the name length plus the three characters of " = ", which
					// aligns continuation quotes under the first one.
					script.Append(new string(' ', variableName.Length + 3));
				}
				script.Append("\"");
				script.Append(GetEscapedString(pieces[i]));
				script.Append("\"");
			}
			script.Append(";");
		}
		#endregion

		#region GetEscapedString
		/// <summary>
		/// Replace carriage returns, newlines and quotes in original with
		/// properly escaped Javascript characters.
		/// </summary>
		private static string GetEscapedString(string original)
		{
			string retValue = original;
			// Backslashes are escaped first; otherwise the backslashes added for \r, \n and quotes
			// would be doubled.
			retValue = retValue.Replace(@"\", @"\\");
			retValue = retValue.Replace("\r", @"\r");
			retValue = retValue.Replace("\n", @"\n");
			retValue = retValue.Replace("\"", "\\\"");
			return retValue;
		}
		#endregion

		#region GetVersionString
		/// <summary>
		/// Searches for a line in the given file containing: "version".  
		/// Always returns the last line found in the file containing
		/// "version".  Returns an empty string if no line is found matching 
		/// those search criteria.
		/// 
		/// This function is used to check for who has had their way
		/// last with the strings.js file.
		/// </summary>
		private static string GetVersionString(string jscriptPath)
		{
			if (!File.Exists(jscriptPath))
				return string.Empty;

			using (StreamReader read = File.OpenText(jscriptPath))
			{
				string str;
				string returnValue = string.Empty;
				while ((str = read.ReadLine()) != null)
				{
					// The match is case-sensitive and the last match wins. The caller appends the
					// line with no break after it, so the next text shares its line unless it
					// starts with a break, as CreateJsStatement output does.
					if (str.IndexOf("version") != -1)
						returnValue = str;
				}

				return returnValue;
			}
		}
		#endregion

		#region WriteBinaryFile
		/// <summary>
		/// Write a binary file (e.g. an image file) given
		/// the full path to the file desired, and and array of bytes containing the
		/// binary data.
		/// </summary>
		private static bool WriteBinaryFile(string filePath, byte[] data)
		{
			try
			{
				// FileMode.Create truncates an existing file; any failure is reported as false
				// instead of being thrown.
				using (FileStream outputStream = new FileStream(filePath, FileMode.Create))
				{
					using (BinaryWriter brWriter = new BinaryWriter(outputStream))
					{
						brWriter.Write(data);
					}
				
					return true;
				}
			}
			catch
			{
				return false;
			}
		}
		#endregion

		#region WriteStringFile
		/// <summary>
		/// Writes a string into a file.
		/// Used to write the strings.js file.
		/// </summary>
		private static bool WriteStringFile(string jscriptPath, string script)
		{
			try
			{
				// CreateText replaces any existing file and writes UTF-8; failures return false.
				StreamWriter defaultsScript = System.IO.File.CreateText(jscriptPath);
				defaultsScript.Write(script);
				defaultsScript.Close();
				return true;
			}
			catch
			{
				return false;
			}
		}
		#endregion
		#endregion

		#region public methods
		/// <summary>
		/// The binder resolves types by name alone; the as cast returns null when the root object
		/// is not a Brand, and deserialization errors propagate.
		/// </summary>
		public static Brand GetBrandObject(byte[] data)
		{
			DeserializationBinder binder = new DeserializationBinder();

			IFormatter formatter = new BinaryFormatter();
			formatter.Binder = binder;
			
			System.IO.Stream stream = new MemoryStream(data);
			Brand brand = formatter.Deserialize(stream) as Brand;

			return brand;
		}

		/// <summary>
		/// When before is true, the statement is placed ahead of the mapped assignments.
		/// </summary>
		public static void AddJavascript(string statement, bool before)
		{
			if (before)
				BeforeStatements.Add(statement);
			else
				AfterStatements.Add(statement);
		}

		public static bool GenerateScript(System.Collections.Specialized.NameValueCollection map, SyriFen.Branding.Brand brand, string dest)
		{
			// brand.GetElement takes the 'value' of the NameValueCollection to get the value out of the brand
			// Map goes:  'Branded JS Lib Name' -> 'Brand Key Name'
			// Returns true on success, false on failure.

			string destPath = AddSlash(dest);

			string jscriptPath = destPath + "strings.js";

			// This is read before the file is overwritten at the end of this method.
			string versionString = GetVersionString(jscriptPath);

			bool returnValue = true;

			StringBuilder script = new StringBuilder();
			
			script.Append(versionString);
			
			foreach (string str in BeforeStatements)
			{
				script.Append(str);
			}

			foreach (string key in map.Keys)
			{
				object element;
				try
				{
					// An empty language code means only the default is returned, through Brand's
					// fallback. Any exception returns false before strings.js is written, and
					// files already written for earlier entries remain.
					element = brand.GetElement(map[key],string.Empty);
				}
				catch
				{
					return false;
				}

				// Missing keys, and values of other types such as images or colors, produce no
				// statement.
				if (element != null)
				{
					if (element is string)
					{
						string elementString = element as string;
						CreateJsStatement(key,elementString,script);
					}
					else if (element is FileElement)
					{
						try
						{	// This assumes that the contents of the file will be overwritten
							// by the installer.  
							FileElement fileElement = element as FileElement;
							if (fileElement == null)
								continue;

							string sourcePath = fileElement.SourceFilePath;
							// The name is the text after the last backslash, e.g. C:\art\logo.png
							// gives logo.png; with no backslash, LastIndexOf gives -1 and the
							// whole path is used.
							string fileName = sourcePath.Substring(sourcePath.LastIndexOf(@"\")+1);

							// A failed write makes the result false, but processing continues and
							// the assignment is still emitted.
							returnValue &= WriteBinaryFile(destPath + fileName, fileElement.FileContents);
							CreateJsStatement(key, fileName, script);
						}
						catch {} // this is non-critical.  Do nothing.
					}
				}
			}

			foreach (string str in AfterStatements)
			{
				script.Append(str);
			}

			// The script is written even after failed file writes; the result is true only if
			// every write succeeded.
			returnValue &= WriteStringFile(jscriptPath, script.ToString());
			return returnValue;
		}
		#endregion
	}

	#region Serialization Helper Classes
	internal sealed class DeserializationBinder : SerializationBinder 
	{
		public override Type BindToType(string assemblyName, string typeName)
		{
			// The assembly name is ignored; Type.GetType with a bare name searches only the
			// calling assembly and mscorlib and returns null otherwise.
			Type typeToDeserialize = Type.GetType(typeName);
			return typeToDeserialize;
		}
	}
	#endregion
}

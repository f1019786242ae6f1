/*
 * Treats plain files and folders as documents. It maps file extensions to DocumentType values,
 * fills in a Document's location, name, date and displayable flag from the file system, and opens
 * the document with the shell. Document reaches its static members by reflection. Its instance
 * members meet IDataSource with fixed or empty values. The factory and parameter classes let it be
 * created through the generic data source interfaces.
 */
namespace SyriFen.Search.KMSearch
{
    using System;
    using System.IO;
    using System.Collections;
    using System.Diagnostics;
    using System.Windows.Forms;

	using SyriFen.Application;
	using SyriFen.Search.Engine;

	#region Data Source class
	public class FileSystemDataSource : IDataSource
	{
		public static readonly string DataSourceTypeID = "FileSystem";

		/// <summary>
		/// Numbers the extensions consecutively from File_DOC in array order, so "doc" maps to
		/// File_DOC and "docx" to the value after it. These values are stored in the DOCUMENTTYPE
		/// column, so reordering supported_extensions changes what stored rows mean.
		/// </summary>
		private static void InitExtensionMap ()
		{
			lock (typeof (FileSystemDataSource))
			{
				if (extensionToDocType != null)
				{
					return;
				}
				extensionToDocType = new Hashtable ();
				uint doctype = (uint)DocumentType.File_DOC;
				foreach (string extension in supported_extensions)
				{
					extensionToDocType.Add (extension, (DocumentType) doctype++);
				}
			}
		}

		public static string GetExtensionFromType(DocumentType doctype)
		{
			if (extensionToDocType == null) 
			{
				InitExtensionMap ();
			}

			// Searches linearly and returns null for any type that no extension maps to.
			foreach (String extension in supported_extensions)
			{
				if ((DocumentType) extensionToDocType[extension] == doctype)
				{
					return extension;
				}
			}
			return null;
		}

		public static DocumentType GetDocumentType(string path)
		{
			if (extensionToDocType == null) 
			{
				InitExtensionMap ();
			}

			// Takes everything after the last dot, in lower case, so "C:\\x\\report.PDF" gives
			// "pdf". A path with no dot uses the whole path as its extension, and an unknown
			// extension gives File_Unsupported.
			int lastpos = path.LastIndexOf (".");
			string extension = path.Substring (lastpos + 1).ToLower ();
			if (extensionToDocType.Contains (extension))
			{
				return (DocumentType) extensionToDocType [extension];
			}

			else
			{
				return DocumentType.File_Unsupported;
			}
		}

		public static void CompleteDocument(Document d)
		{
			// first cache the file properties
			d.CanDisplay = System.IO.File.Exists(d.Path) || System.IO.Directory.Exists(d.Path);
			// Splits at the last backslash, so "C:\\docs\\a.txt" gives Location "C:\\docs\\" and
			// Name "a.txt".
			int lastpos = d.Path.LastIndexOf ("\\");
			d.Location = d.Path.Substring (0, lastpos + 1);
			d.Name = d.Path.Substring (lastpos + 1);

			// For an existing folder given with a trailing backslash, the name would be empty, so
			// the whole path becomes the name instead.
			if (d.Name == null || d.Name.Length == 0)
			{
				d.Name = d.Location;
				d.Location = "";
			}

			// The date is the last write time of the file or folder, or DateTime.MinValue when
			// neither exists.
			if (d.CanDisplay)
			{
				if (System.IO.File.Exists(d.Path))
				{
					d.Date = System.IO.File.GetLastWriteTime(d.Path);
				}
				else
				{
					d.Date = System.IO.Directory.GetLastWriteTime(d.Path);
				}
			}
			else 
			{
				d.Date = DateTime.MinValue;
			}
		}

		public static void ViewDocument(Document d)
		{
			try
			{
				ProcessStartInfo psi = new ProcessStartInfo ();
				psi.FileName = d.Path;
				psi.UseShellExecute = true;
				psi.ErrorDialog = true;
				// Mono opens no document by itself: on Unix the desktop's opener shows the file.
				if (System.Environment.OSVersion.Platform == PlatformID.Unix)
					System.Diagnostics.Process.Start("xdg-open", "\"" + d.Path + "\"");
				else
					System.Diagnostics.Process.Start(psi);
			}
			catch (System.Exception e)
			{
				// Win32Exception is swallowed without logging; every other exception is logged.
				if(!(e is System.ComponentModel.Win32Exception))
				{
					Log.LogException(typeof (FileSystemDataSource).FullName, e);
				}
			}
		}

		public static bool IsDropTarget(IDataObject data)
		{
			if( data.GetDataPresent(DataFormats.FileDrop))
				return true;
			return false;
		}

		public static string[] GetDropTargets(IDataObject data)
		{
			return (string[])data.GetData(DataFormats.FileDrop);
		}

		public FileSystemDataSource (object parameters) { }

		public string DocName { get { return null; } }
		public string DocDisplayName { get { return null; } }
		public DateTime DocModifiedDate { get { return DateTime.Now; } }
		public DateTime DocCreatedDate { get { return DateTime.Now; } }
		public string DocText { get { return null; } }
		public string DocFields { get { return ""; } }

		public int GetNextDoc ()
		{
			return 0;
		}

		public int Rewind ()
		{
			return 0;
		}

		/// <summary>
		/// Builds a Document with an empty id, and its constructor completes it from the file
		/// system immediately.
		/// </summary>
		public object GetDocumentFromID(string docFullName, string info)
		{
			DocumentType doctype = GetDocumentType(docFullName);
			return new Document(docFullName, "", doctype);
		}

		/// <summary>
		/// Id 0 marks a search result that has not been stored. Arguments of the wrong type become
		/// a null document or contact.
		/// </summary>
		public object AssociateDocumentToItem(object doc, object item, int score)
		{
			Association a = new Association();
			a.AssociationType = AssociationType.SearchResult;
			a.Document = doc as Document;
			a.Contact = item as Contacts.IContact;
			a.Id = 0;
			a.Score = score;
			return a;
		}

		public bool Init (string[] folders)
		{
			return true;
		}

		public void Close ()
		{
		}

		public bool AllowConcurrentAccess
		{
			get
			{
				return true;
			}
		}

        public bool InitSTA ( string[] folders )
        {
            return Init( folders );
        }

		#region Data Source Members
		private static Hashtable extensionToDocType = null;
		#endregion
		#region Data Source Parameters
	    
		/// <summary>
		/// The position of each entry fixes its DocumentType value: the 28 entries cover File_DOC
		/// through File_WSD.
		/// </summary>
		public static string[] supported_extensions =
			{"doc", "docx", "xls", "xlsx", "pdf",  "htm", "html",
			 "xml", "txt", "sam", "no-dbf", "no-dbt",
			 "no-mbx", "rtf", "dat", "wps", "no-dox",
			 "no-mm", "no-dbx", "eml", "no-zip", "ppt",
			 "wkb", "wri", "ws4", "ws5",
			 "ws6", "wsd"};

		#endregion
	}
	#endregion

	#region FileSystemDataSource Factory
	public class FileSystemDataSourceFactory : IDataSourceFactory
	{
		public IDataSource CreateDataSource (object dataSourceParameters)
		{
			return new FileSystemDataSource (dataSourceParameters);
		}
	}
	#endregion

	#region DataSourceParameters
	public class FileSystemDataSourceParameters : IDataSourceParameters
	{
		public string DataSourceTypeID
		{
			get
			{
				return FileSystemDataSource.DataSourceTypeID;
			}
		}

		public object Parameters
		{
			get
			{
				return null;
			}
		}

		public string[] Passwords
		{
			get 
			{
				return null;
			}

			set 
			{
				// ignore
			}
		}
	}
	#endregion
}

/*
 * Represents a found item by its path, id and type. Its location, name, date and displayable flag
 * are filled in by the data source class mapped to its type, which is reached by reflection
 * through a static table. InitTable must run before any uncached Document is built, because the
 * constructor completes the document through that table. Equality compares id, path and type.
 */
namespace SyriFen.Search.KMSearch
{
    using SyriFen.Application;
    using System;
    using System.Collections;
    using System.IO;
    using System.Reflection;

	#region Document class

	public class Document
	{
		private readonly string path;
		private readonly string id;
		private readonly DocumentType docType;

		private string location;
		private string name;
		private DateTime date;
		private bool candisplay;

		/// <summary>
		/// Maps each DocumentType to the data source class whose static CompleteDocument and
		/// ViewDocument methods are invoked for it.
		/// </summary>
		private static Hashtable docTypeToDataSource;

		// method to intialize docTypeToDataSource table - create here to avoid static property
		public static void InitTable ()
		{
			// Locks on the type and returns if the table already exists, so repeated or concurrent
			// calls build it only once.
			lock (typeof (Document))
			{
				if (docTypeToDataSource != null)
				{
					return;
				}
				docTypeToDataSource = new Hashtable ();
				// Unknown maps to null, so a Document of that type cannot be completed or viewed.
				docTypeToDataSource.Add (DocumentType.Unknown, null);
				docTypeToDataSource.Add (DocumentType.Outlook_Message, typeof (OutlookDataSource));
				docTypeToDataSource.Add (DocumentType.Outlook_Contact, typeof (OutlookDataSource));
				docTypeToDataSource.Add (DocumentType.Outlook_Appointment, typeof (OutlookDataSource));
				docTypeToDataSource.Add (DocumentType.Outlook_Note, typeof (OutlookDataSource));
				docTypeToDataSource.Add (DocumentType.Outlook_Task, typeof (OutlookDataSource));
				docTypeToDataSource.Add (DocumentType.Outlook_Log, typeof (OutlookDataSource));
				docTypeToDataSource.Add (DocumentType.Outlook_Unsupported, typeof (OutlookDataSource));

				// for file system data source document types 200-227
				for (uint doctype = (uint)DocumentType.File_DOC; doctype <= (uint)DocumentType.File_WSD; doctype++)
				{
					// Assumes the file types from File_DOC to File_WSD are consecutive values,
					// because each one is added in turn; FileSystemDataSource numbers its
					// extensions over the same range.
					docTypeToDataSource.Add ((DocumentType) doctype, typeof (FileSystemDataSource));
				}
				docTypeToDataSource.Add (DocumentType.File_Unsupported, typeof (FileSystemDataSource));
			}
		}

		// static function members
		private static void CompleteDocument (Document d)
		{
			System.Type datasourceType = docTypeToDataSource [d.docType] as System.Type;
			datasourceType.GetMethod ("CompleteDocument", 
				BindingFlags.Static | BindingFlags.Public);

			// Passes a null target because the method is static, with the document as its only
			// argument.
			datasourceType.InvokeMember (
				"CompleteDocument", 
				BindingFlags.Static | BindingFlags.Public | BindingFlags.InvokeMethod, 
				null, 
				null, 
				new object[] { d }
				);
		}

		private static void ViewDocument (Document d)
		{
			System.Type datasourceType = docTypeToDataSource [d.docType] as System.Type;
			datasourceType.GetMethod ("ViewDocument", 
				BindingFlags.Static | BindingFlags.Public);

			datasourceType.InvokeMember (
				"ViewDocument", 
				BindingFlags.Static | BindingFlags.Public | BindingFlags.InvokeMethod, 
				null, 
				null, 
				new object[] { d }
				);
		}

		/// <summary>
		/// When cached is true, completion is skipped and the caller must set Location, Name, Date
		/// and CanDisplay itself.
		/// </summary>
		public Document (string path, string id, DocumentType doctype, bool cached)
		{
			this.path = path;
			this.id = id;
			docType = doctype;

			// these ones have to be set by document completion routines
			location = null;
			name = null;
			date = DateTime.MinValue;
			candisplay = false;

			// only complete if docs table didn't contain the info for this doc
			if (!cached)
			{
				CompleteDocument (this);
			}
		}

		// public basic semantic - document completion routines may want to perform caching
		// as a seperate stage
		public Document (string path, string id, DocumentType doctype)
			: this (path, id, doctype, false)
		{ }

		public string Path
		{
			get
			{
				return path;
			}
		}

		public string Location
		{
			get
			{
				return location;
			}
			set
			{
				location = value;
			}
		}

		public string Name
		{
			get
			{
				// A document that cannot be displayed gets its name prefixed with the localized
				// "deleted" text in angle brackets, so a.txt becomes "<" plus that text plus
				// ">a.txt".
				if (!this.CanDisplay)
				{
					return "<" + ResourceHelper.GetString ("deleted") + ">" + name;
				}

				return name;
			}
			set
			{
				name = value;
			}
		}

		public string ID
		{
			get
			{
				return id;
			}
		}

		public DocumentType DocumentType
		{
			get
			{
				return docType;
			}
		}

		public DateTime Date
		{
			get
			{
				return date;
			}
			set
			{
				date = value;
			}
		}

		public bool CanDisplay
		{
			get
			{
				return candisplay;
			}
			set
			{
				candisplay = value;
			}
		}

		/// <summary>
		/// Does nothing when the document cannot be displayed. Errors from the viewer are logged,
		/// not thrown.
		/// </summary>
		public void Display ()
		{
			if (candisplay)
			{
				try
				{
					ViewDocument (this);
				}
				catch (System.Exception e)
				{
					Log.LogException ("Document", e);
				}
			}
		}

		#region Object implementation - need to compare ids, not actuall object references
		public override bool Equals (object o)
		{
			Document doc = o as Document;
			if (doc == null)
			{
				return false;
			}
			if (doc == this)
			{
				return true;
			}

			// For both id and path, null equals only null; two non-null values are compared as
			// strings.
			if (doc.id == null && id != null)
			{
				return false;
			}
			if (doc.id != null && id == null)
			{
				return false;
			}
			if (doc.id != null && id != null && !doc.id.Equals (id))
			{
				return false;
			}

			if (doc.path == null && path != null)
			{
				return false;
			}
			if (doc.path != null && path == null)
			{
				return false;
			}
			if (doc.path != null && path != null && !doc.path.Equals (path))
			{
				return false;
			}

			if (doc.docType != docType)
			{
				return false;
			}

			return true;
		}

		public override int GetHashCode ()
		{
			// Throws when id is null; the hash depends only on values compared by Equals.
			return docType.GetHashCode () ^ id.GetHashCode ();
		}

		#endregion
	}

	#endregion
}

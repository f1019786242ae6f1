/*
 * Exposes Outlook items to the search engine as indexable documents and turns stored IDs back into
 * Document objects. Indexing is pull-based: Init records the folder list, GetNextDoc lazily builds
 * an ItemIterator over those folders and advances the current item, and the Doc* properties read
 * that item until the next call. Rewind and Close dispose the iterator so the next pass starts
 * over. Each static helper opens its own short-lived PIMView to resolve an ID or drag data. The
 * nested Info class packs an item's name, date, folder path and type into an escaped
 * comma-separated string that travels in the document fields and is parsed back without opening a
 * view.
 */
using System;
using System.Collections;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using SyriFen.PIM;
using SyriFen.Contacts;
using SyriFen.Search;
using SyriFen.Search.Engine;
using System.Windows.Forms;

namespace SyriFen.Search.KMSearch {
	///<summary>
	/// Implementation of the IDataSource interface for the MS Outlook data source.
	///</summary>
	public class OutlookDataSource: IDataSource {
		public static readonly string DataSourceTypeID = "Outlook";

		private ItemIterator iterator;
		/// <summary>
		/// Item from the latest GetNextDoc; the Doc* properties read it, so they are meaningful
		/// only after GetNextDoc has returned 0.
		/// </summary>
		private IItem current;

		private static string FormatDate(IFormattable dt) {
			// The invariant short-date pattern lets GetDocumentFromID(id, infostr) parse the value
			// back with the same culture on any machine.
			return dt.ToString("d", CultureInfo.InvariantCulture);
		}

		/// <summary>
		/// Walks parent folders until Parent is null: an item Lunch in Calendar under Mailbox gives
		/// Mailbox\Calendar\Lunch. Objects that are neither items nor folders give an empty string.
		/// </summary>
		private static string GetFullPath(object o) {
			string path = String.Empty;
			IFolder parent;

			if (o is IItem) {
				IItem item = o as IItem;
				path = item.Name;
				parent = item.Folder;
			} else if (o is IFolder) {
				IFolder folder = o as IFolder;
				path = folder.Name;
				parent = folder.Parent;
			} else
				return path;

			while (parent != null) {
				path = parent.Name + "\\" + path;
				parent = parent.Parent;
			}

			return path;
		}

		private static DocumentType TranslateType(object item) {
				 // The first matching interface wins, so an object implementing several is
				 // classified by the earliest test.
				 if (item is IAddressBookItem) return DocumentType.Outlook_Contact;
			else if (item is ICalendarItem   ) return DocumentType.Outlook_Appointment;
			else if (item is IJournalItem    ) return DocumentType.Outlook_Log;
			else if (item is IMailboxItem    ) return DocumentType.Outlook_Message;
			else if (item is INotepadItem    ) return DocumentType.Outlook_Note;
			else if (item is IScheduleItem   ) return DocumentType.Outlook_Task;
			else                               return DocumentType.Outlook_Unsupported;
		}

		/// <summary>
		/// Gets the document type of the object pointed to by an ID
		/// </summary>
		/// <param name="id">The ID of an Outlook object</param>
		/// <returns>The document type</returns>
		public static DocumentType GetDocumentType(string id) {
			using (PIMView view = new PIMView()) {
				return TranslateType(view.GetObject(id));
			}
		}

		/// <summary>
		/// Completes the given document based on the attached ID
		/// </summary>
		public static void CompleteDocument(Document d) {
			using (PIMView view = new PIMView()) {
				try {
					IItem item = view.GetObject(d.ID) as IItem;
					if (item != null) {
						d.Name = item.Name;
						d.Location = item.Folder.Name;
						d.Date = item.Date;
						d.CanDisplay = true;
					} else {
						// Check if this is a folder
						int index = d.Path.LastIndexOf("\\");
						// Splits at the last backslash: Mailbox\Inbox gives name Inbox and
						// location Mailbox\ with the separator kept; with no backslash the index
						// is -1, so the name is the whole path and the location empty.
						string name = d.Path.Substring(index +1);
						string barePath = d.Path.Substring(0, d.Path.Length-name.Length);

						d.Name = name;
						d.Location = barePath;
						d.Date = DateTime.MinValue;
						d.CanDisplay = false;
					}
				} catch {
					// Any exception keeps whatever was assigned before it and fills only a
					// still-null Name or Location with N/A.
					if (d.Location == null) d.Location = "N/A";
					if (d.Name == null)     d.Name = "N/A";
				}
			}
		}

		public static bool IsInstalled() {
			PIMViewSource outlook = PIMViewSource.Find("outlook");
			return outlook != null && outlook.UnderlyingSource.Application.IsInstalled;
		}

		public static void ViewDocument(Document d) {
			using (PIMView view = new PIMView()) {
				IItem item = view.GetObject(d.ID) as IItem;
				if (item != null) item.Display();
			}
		}

		public static string ResolvePath(string id) {
			using (PIMView view = new PIMView()) {
				// FolderPart drops the recursion suffix for the lookup, and the suffix is
				// re-appended to the readable path; an ID that is not a folder gives an empty
				// string.
				string folderID = KMIndex.FolderPart(id);
				IFolder folder = view.GetObject(folderID) as IFolder;

				if (folder != null) {
					string path = GetFullPath(folder);
					if (id.EndsWith(KMIndex.RecursiveDirective))
						return path + KMIndex.RecursiveDirective;
					else
						return path;
				} else
					return String.Empty;
			}
		}

		public static bool IsDropTarget(IDataObject data) {
			return GetDropTargets(data).Length > 0;
		}

		public static string[] GetDropTargets(IDataObject dragdata) {
			using (PIMView view = new PIMView()) {
				ArrayList ids = new ArrayList();
				// A collection contributes its IItem members and skips the rest, a single item
				// contributes itself, anything else yields an empty array.
				object o = view.GetObject(dragdata);

				if (o is ICollection)
					foreach (object obj in ((ICollection) o)) {
						if (obj is IItem) {
							IItem item = (IItem) obj;
							ids.Add(item.ID);
						}
					}

				if (o is IItem) {
					IItem item = (IItem) o;
					ids.Add(item.ID);
				}

				return (string[]) ids.ToArray(typeof(string));
			}
		}

		public string DocName {
			get { return current.ID;     }
		}

		public string DocDisplayName {
			get { return current.Name; }
		}

		public DateTime DocModifiedDate {
			// Both dates report the moment of reading, not the item's date; the item date travels
			// inside DocFields.
			get { return DateTime.Now; }
		}

		public DateTime DocCreatedDate {
			get { return DateTime.Now; }
		}

		public string DocText {
			get { return current.ToString(); }
		}

		public string DocFields {
			get {
				Info info = new Info(current);
				StringBuilder sb = new StringBuilder();
				// One name/value pair, each null-terminated, then a closing null: Info\0<encoded
				// info>\0\0.
				sb.Append("Info");    sb.Append("\0");
				sb.Append(info.ToString());   sb.Append("\0");
				sb.Append("\0");              // Double null terminate
				return sb.ToString();
			
			}
		}

		public int GetNextDoc() {
			if (iterator == null)
				CreateIterator();

			// A null or non-IItem result ends the pass with -1.
			current = iterator.GetNext() as IItem;
			return (current == null) ? -1 : 0;
		}

		public int Rewind() {
			if (iterator != null) {
				// Clearing the iterator makes the next GetNextDoc rebuild it and restart from the
				// first folder.
				iterator.Dispose();
				iterator = null;
			}
			return 0;
		}

		public object GetDocumentFromID(string ID) {
			using (PIMView view = new PIMView()) {
				IItem item = view.GetObject(ID) as IItem;

				if (item != null)
					return new Document(GetFullPath(item), item.ID, TranslateType(item));
			}
			return null;
		}

		private string[] folders = new String[0];
		public bool Init(string[] folders) {
			// The list is read only when the iterator is next created, so an iterator in use keeps
			// its old folders until Rewind or Close.
			this.folders = folders ?? new String[0];
			return true;
		}

		public bool AllowConcurrentAccess {
			get { return true; }
		}

		public bool InitSTA(string[] folders) {
			return Init(folders);
		}

		private void CreateIterator() {
			iterator = new ItemIterator();
			foreach (string f in folders) {
				// Entries ending in the recursive directive also cover subfolders.
				bool recursive = f.EndsWith(KMIndex.RecursiveDirective);
				string folder = KMIndex.FolderPart(f);
				iterator.AddTask(folder, recursive);
			}
		}

		public void Close() {
			if (iterator != null) {
				iterator.Dispose();
				iterator = null;
			}
		}

		public object AssociateDocumentToItem(object doc, object item, int score) {
			Association a     = new Association();
			a.AssociationType = AssociationType.SearchResult;
			a.Document        = doc as Document;
			a.Contact         = item as IContact;
			a.Id              = 0;
			a.Score           = score;
			return a;
		}

		public object GetDocumentFromID(string id, string infostr) {
			if (infostr == null)
				return GetDocumentFromID(id);

			Info info = new Info(infostr);
			// Rebuilt from the stored string alone; if it could not be parsed, Date is empty and
			// DateTime.Parse throws.
			Document d = new Document(info.Location + "\\" + info.Name, id, info.Type, true);
			d.Name = info.Name;
			d.Location = info.Location;
			d.Date = DateTime.Parse(info.Date, CultureInfo.InvariantCulture);
			d.CanDisplay = true;
			return d;
		}

		#region Info
		/// <summary>
		/// Snapshot stored with each indexed item; ToString and the string constructor must keep
		/// the same field order.
		/// </summary>
		private class Info {
			public readonly string Name;
			public readonly string Date;
			public readonly string Location;
			public readonly DocumentType Type;

			public Info(IItem item) {
				this.Name     = item.Name;
				this.Date     = OutlookDataSource.FormatDate(item.Date);
				this.Location = OutlookDataSource.GetFullPath(item.Folder);
				this.Type     = OutlookDataSource.TranslateType(item);
			}

			private static string Decode(Match m) {
				// Turns the digits of an escape back into their character: \44\ becomes a comma.
				int value = Convert.ToInt32(m.Groups[1].Value);
				return Convert.ToChar(value).ToString();
			}

			private static string Decode(string str) {
				return Regex.Replace(str, @"\\(\d+)\\", new MatchEvaluator(Decode));
			}

			private static string Encode(Match m) {
				// Replaces a non-word character with its UTF-16 code between backslashes, so a
				// comma becomes \44\ and a backslash \92\; no comma reaches Split and no literal
				// backslash reaches Decode.
				int value = Convert.ToInt32(m.Value[0]);
				return String.Format(@"\{0}\", value);
			}

			private static string Encode(string str) {
				return Regex.Replace(str, @"\W", new MatchEvaluator(Encode));
			}

			private static DocumentType ToType(string str) {
				// An unknown name gives a null field, and the exception is absorbed by the string
				// constructor, leaving Type as Unknown.
				return (DocumentType) typeof(DocumentType).GetField(str).GetValue(null);
			}

			public Info(string infostr) {
				// A null string or fewer than four parts stops parsing at the failing field;
				// fields decoded before it keep their values, the rest keep these defaults.
				this.Name     = String.Empty;
				this.Date     = String.Empty;
				this.Location = String.Empty;
				this.Type     = DocumentType.Unknown;

				try {
					string[] items = infostr.Split(',');
                    int index = 0;

					this.Name     = Decode(items[index++]);
					this.Date     = Decode(items[index++]);
					this.Location = Decode(items[index++]);
					this.Type     = ToType(Decode(items[index]));
				} catch {
				}
			}

			public override string ToString() {
				string[] items = { Encode(Name), Encode(Date), Encode(Location), Encode(this.Type.ToString()) };
				return string.Join(",", items);
			}
		}
		#endregion
	}

	/// <summary>
	/// Outlook needs no parameters, so Parameters is null and assigned passwords are discarded.
	/// </summary>
	public class OutlookDataSourceParameters: IDataSourceParameters {		
		public string DataSourceTypeID {
			get {
				return OutlookDataSource.DataSourceTypeID;
			}
		} 
		
		public object Parameters {
			get {
				return null;
			}
	    }
		
		public string[] Passwords {
			get { return null; }
			set {}
		}
	}
}

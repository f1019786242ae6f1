// Stand-in for Domino.NotesDatabase (the Lotus Notes/Domino COM classes, Interop.Domino). Its documents and views are plain lists a test or the host fills.
using System;
using System.Collections.Generic;
using System.IO;

namespace Domino
{
	public class NotesDatabase : IDatabase
	{
		/// <summary>
		/// The documents (CreateDocument adds to them) and the views of the database.
		/// </summary>
		public readonly List<NotesDocument> Documents = new List<NotesDocument>();
		public readonly List<NotesView> ViewList = new List<NotesView>();

		private bool open;

		public NotesDatabase(string server, string filePath, string title)
		{
			Server = server ?? string.Empty;
			FilePath = filePath;
			Title = title;
			ReplicaID = Guid.NewGuid().ToString("N").Substring(0, 16).ToUpperInvariant();
		}

		public string Server { get; private set; }

		public string FilePath { get; private set; }

		public string FileName
		{
			get { return Path.GetFileName(FilePath.Replace('\\', '/')); }
		}

		public string Title { get; set; }

		public string ReplicaID { get; internal set; }

		public bool IsOpen
		{
			get { return open; }
		}

		public bool IsPrivateAddressBook { get; set; }

		public bool IsPublicAddressBook { get; set; }

		public object Views
		{
			get { lock (ViewList) return ViewList.ToArray(); }
		}

		public void Open()
		{
			open = true;
		}

		public NotesView GetView(string Name)
		{
			lock (ViewList)
			{
				foreach (NotesView view in ViewList)
				{
					if (string.Equals(view.Name, Name, StringComparison.OrdinalIgnoreCase))
						return view;
				}
			}
			return null;
		}

		/// <summary>
		/// Adds a view of the given name to the database and returns it.
		/// </summary>
		public NotesView CreateView(string name)
		{
			NotesView view = new NotesView(this, name);
			lock (ViewList) ViewList.Add(view);
			return view;
		}

		public NotesDocument GetDocumentByUNID(string Unid)
		{
			lock (Documents)
			{
				foreach (NotesDocument doc in Documents)
				{
					if (string.Equals(doc.UniversalID, Unid, StringComparison.OrdinalIgnoreCase))
						return doc;
				}
			}
			return null;
		}

		public NotesDocument CreateDocument()
		{
			NotesDocument doc = new NotesDocument(this);
			lock (Documents) Documents.Add(doc);
			return doc;
		}

		internal string NotesURL
		{
			get { return "notes://" + Server + "/" + ReplicaID; }
		}
	}
}

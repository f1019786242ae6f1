// Stand-in for Domino.NotesView (the Lotus Notes/Domino COM classes, Interop.Domino). The documents it shows are the list Documents.
using System;
using System.Collections.Generic;

namespace Domino
{
	public class NotesView : IView
	{
		/// <summary>
		/// The documents the view shows, in order.
		/// </summary>
		public readonly List<NotesDocument> Documents = new List<NotesDocument>();

		private readonly NotesDatabase parent;

		public NotesView(NotesDatabase parent, string name)
		{
			this.parent = parent;
			Name = name;
			UniversalID = Guid.NewGuid().ToString("N").ToUpperInvariant();
		}

		public string Name { get; private set; }

		public string UniversalID { get; private set; }

		public string NotesURL
		{
			get { return parent.NotesURL + "/" + UniversalID + "?OpenView"; }
		}

		public NotesViewEntryCollection AllEntries
		{
			get
			{
				lock (Documents) return new NotesViewEntryCollection(Documents.ToArray());
			}
		}
	}
}

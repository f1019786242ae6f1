// Stand-in for Domino.NotesViewEntryCollection (the Lotus Notes/Domino COM classes, Interop.Domino). The entries of a view when it was read.
namespace Domino
{
	public class NotesViewEntryCollection
	{
		private readonly NotesViewEntry[] entries;

		internal NotesViewEntryCollection(NotesDocument[] documents)
		{
			entries = new NotesViewEntry[documents.Length];
			for (int i = 0; i < documents.Length; i++)
				entries[i] = new NotesViewEntry(documents[i], i);
		}

		public int Count
		{
			get { return entries.Length; }
		}

		public NotesViewEntry GetFirstEntry()
		{
			return entries.Length > 0 ? entries[0] : null;
		}

		public NotesViewEntry GetNextEntry(NotesViewEntry Entry)
		{
			int next = Entry.Position + 1;
			return next < entries.Length ? entries[next] : null;
		}
	}
}

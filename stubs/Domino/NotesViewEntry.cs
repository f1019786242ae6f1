// Stand-in for Domino.NotesViewEntry (the Lotus Notes/Domino COM classes, Interop.Domino). One row of a view.
namespace Domino
{
	public class NotesViewEntry
	{
		internal NotesViewEntry(NotesDocument document, int position)
		{
			Document = document;
			Position = position;
		}

		internal int Position { get; private set; }

		public NotesDocument Document { get; private set; }
	}
}

// Stand-in for Domino.NotesName (the Lotus Notes/Domino COM classes, Interop.Domino). A user name of the session.
namespace Domino
{
	public class NotesName
	{
		public NotesName(string name)
		{
			Canonical = name;
		}

		public string Canonical { get; private set; }
	}
}

// Stand-in for Domino.NotesSessionClass (the Lotus Notes/Domino COM classes, Interop.Domino). The creatable session class.
namespace Domino
{
	public class NotesSessionClass : NotesSession
	{
	}
}

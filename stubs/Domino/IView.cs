// Stand-in for Domino.IView (the Lotus Notes/Domino COM classes, Interop.Domino). A view of a database.
namespace Domino
{
	public interface IView
	{
		string Name { get; }
		string UniversalID { get; }
		string NotesURL { get; }
		NotesViewEntryCollection AllEntries { get; }
	}
}
